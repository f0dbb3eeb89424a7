/*
 * Declares a picture that reads its content from picture, global picture or window files or from
 * an object, is placed into a screen, dashboard, window or global-picture host, and exposes the
 * resulting ILasalUIHost. Its lifecycle calls match ILasalWindow's, with OnChanged taking a
 * visibility flag. Overload, OverloadObject, the edit methods and GetElementOfPicturemask repeat
 * ILasalPictureMask signatures, and OnKeyUpDown takes WPF key events with a press flag.
 */
using System.Windows.Input;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Picturemask;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picture
{
  public interface ILasalPicture
  {
    ISoftkey Softkey { get; set; }
    ILasalUIHost Host { get; }
    string Name { get; }
    IAnyThing Ima { get; set; }
    double Width { get; set; }
    double Height { get; set; }
    int XPos { get; set; }
    int YPos { get; set; }
    bool GlobalPicture{ get; set; }
    bool DisableTouchEditor { get; set; }
    void OnInitialized();
    void OnCreated();
    void OnChanged(bool is_visible);
    void OnEnd();
    bool ReadPictureFile(string dpne, uint picno, bool inclusive_globalmask);
    /// <summary>
    /// filecrc is passed by ref, so the call can replace the caller's value.
    /// </summary>
    bool ReadGlobalPictureFile(ref uint filecrc, string dpne, bool gs0000_file);
    bool ReadWindowFile(string dpne);
    /// <summary>
    /// Moves the picture's room to start at 0,0 and resizes the picture to it.
    /// </summary>
    void NormalizeSize();
    /// <summary>
    /// Uses the object (a picture mask of the object list) as the picture's mask.
    /// </summary>
    bool MakePictureFromObject(uint objno);
    void MakeScreenHost(ILasalUIHost targethost, uint softfloorno);
    void MakeDashBoardHost(int xoff, int yoff);
    void MakeWindowHost(uint softfloorno);
    void MakeGlobalPictureHost();
    bool SetSoftkeyFloor(uint floorno);
    uint GetSoftkeyFloor();
    bool Overload(uint loader, uint summary);
    bool OverloadObject(uint soll, uint loader);
    bool FunctionEdit(uint varno, bool opentoucheditor);
    bool FunctionEditFirstInput(bool opentoucheditor);
    bool FunctionXChangeFirstInput(IIoBase act_io);
    IPicBase GetElementOfPicturemask(int posx, int posy);
    bool OnKeyUpDown(KeyEventArgs e, bool press);
  }
}
