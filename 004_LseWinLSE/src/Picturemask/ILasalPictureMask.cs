/*
 * Declares a picture mask with a room and loading through Overload and OverloadObject.
 * ElementStatic takes the picture, an integer offset, double dx/dy and a parent host and returns
 * an ILasalUIHost, with ElementDynamic and ElementEnd as its companion calls. It also offers edit
 * entry points, lookup of the IPicBase at a position, hook switching and hot-key lookup from a WPF
 * key event.
 */
using System.Windows.Input;
using LseWin.LSE.HotKeys;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Picture;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
  public interface ILasalPictureMask
  {
    ILasalRoom Room { get; }
    bool Overload(uint loader, uint summary);
    bool OverloadObject(uint soll, uint loader);
    ILasalUIHost ElementStatic(ILasalPicture picwin, int offx, int offy, double dx, double dy, ILasalUIHost parenthost);
    void ElementEnd();
    void ElementDynamic();
    /// <summary>
    /// Shifts by integer amounts, matching the integer offsets taken elsewhere.
    /// </summary>
    void AddXYOffset(int dx, int dy);
    ILasalPictureMask DeepCopy();
    bool FunctionEdit(uint varno, bool opentoucheditor);
    bool FunctionEditFirstInput(bool opentoucheditor);
    bool FunctionXChangeFirstInput(IIoBase act_io);
    IPicBase GetElementOfPicturemask(int posx, int posy);
    void Hook(bool state);
    ILasalHotKey GetHotkey(KeyEventArgs e);
  }
}
