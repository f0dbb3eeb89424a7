/*
 * Declares a service that connects a rectangle given by two points to a hot-key code and returns a
 * uint hook id that DisConnect takes back, with open, close, online, offline, keep-alive and
 * offset-zoom calls.
 */
using System.Windows;
using LseWin.LSE.HotKeys;

namespace LseWin.LSE.Miscellaneous
{
  public interface ILasalHookService
  {
    void Open();
    void Close();
    void Online();
    void Offline();
    uint Connect(Point xy1, Point xy2, uint hotkeycode);
    void DisConnect(uint hookid);
    void KeepAlive();
    void SetOffsetZoom(Point xy, double zx, double zy);
  }
}
