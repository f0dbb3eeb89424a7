/*
 * Declares a progress reporter advanced by Run with a double step, which returns a bool, and ended
 * by Finish.
 */
namespace LseWin.LSE.Miscellaneous
{
  public interface ILasalProgressBar
  {
    bool Run(double step);
    void Finish();
  }
}
