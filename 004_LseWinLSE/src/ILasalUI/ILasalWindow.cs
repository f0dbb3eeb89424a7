/*
 * Declares a window bound to a project and a picture, with four OnProjectDelegate events that
 * match its four lifecycle methods (initialized, created, changed, end), keyboard focus queries,
 * and setters for position and size.
 */
using LseWin.LSE.Picture;
using LseWin.LSE.Project;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalWindow
  {
    ILasalProject Project { get; set; }
    ILasalPicture Picture { get; set; }
    event OnProjectDelegate EventOnInitialized;
    event OnProjectDelegate EventOnCreated;
    event OnProjectDelegate EventOnChanged;
    event OnProjectDelegate EventOnEnd;
    bool IsKeyboardFocusWithin { get; }
    bool Focus();
    void OnInitialized();
    void OnCreated();
    void OnChanged();
    void OnEnd();
    void SetNewPos(double dx, double dy);
    void SetNewSize(double fx, double fy);
  }
}
