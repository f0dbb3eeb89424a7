/*
 * States passed into and returned from ILasalProject.FunctionClickOutside. HasToClose is the zero
 * default.
 */
namespace LseWin.LSE.Project
{
  public enum ClickOutsideState
  {
    HasToClose = 0,
    OutsideActive = 1,
    OutsideInActive = 2
  }
}
