/*
 * Common contract of picture-mask elements, which IPicButton, IPicCircle, IPicRectangle and
 * IPicText extend. It links each element to its room, attribute, check bit, state scheme, picture
 * and project, and holds the created UI control and the visibility and write-protection flags.
 * Paired Base… and Element… calls cover the static, dynamic and end steps.
 */
using System.Windows;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Picture;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.Picturemask
{
  public interface IPicBase
  {
    ILasalRoom Room
    {
      get;
      set;
    }

    ILseAttribute Attrib
    {
      get;
      set;
    }

    IChkBitLinkM Chkbit
    {
      get;
      set;
    }

    IStateSchemeLinkM Statescheme
    {
      get;
      set;
    }

    ILasalPicture Picture
    {
      get;
      set;
    }

    ILasalProject Project
    {
      get;
      set;
    }

    ILasalUIControl Element
    {
      get;
    }

    bool Writeprotected
    {
      get;
      set;
    }

    bool Visible
    {
      get;
      set;
    }

    void Merge(IPicBase src);
    IPicBase DeepCopy();
    /// <summary>
    /// Loader and summary arrive here as plain uint numbers, whereas ILasalProject's
    /// FunctionOverload counterparts take IVarLabel values.
    /// </summary>
    bool Overload(uint loader, uint summary);
    bool OverloadObject(uint soll, uint loader);
    bool BaseElementDynamic();
    void BaseElementEnd();
    /// <summary>
    /// Takes the same offset, scale and parent host as ElementStatic, but reports only a bool,
    /// while ElementStatic returns the created ILasalUIControl.
    /// </summary>
    bool BaseElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost);
    bool ElementDynamic(bool changed);
    void ElementEnd();
    ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost);
    void AddXYOffset(int dx, int dy);
    bool FunctionEdit(uint varno, bool opentoucheditor);
    bool FunctionEditFirstInput(bool opentoucheditor);
    void Hook(bool state);
    /// <summary>
    /// PositionInElement answers a hit test as bool, while GetElement returns the IPicBase found at
    /// the position.
    /// </summary>
    bool PositionInElement(int posx, int posy);
    IPicBase GetElement(int posx, int posy);
    void MakeToolTip(DependencyObject o, IVarLabel server, IAnyPara pany);
    void KillToolTip(DependencyObject o);
  }
}
