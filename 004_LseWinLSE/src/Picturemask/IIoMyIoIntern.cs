/*
 * Extends IIoBase with a TheUrge link, a virtual object name, a read-only MyIo view model and a
 * get-value delegate; the screen service builds it through CreateMyIoUIControl.
 */
using System.Windows;
using System.Windows.Controls;
using LseWin.LSE.Menus;
using LseWin.LSE.Messages;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
  public interface IIoMyIoIntern : IIoBase
  {
    ITheUrge TheUrge { get; set; }
    string VirtualObjectName { get; set; }
    IMyIoViewModel MyIoViewModel { get; }
    MyIoGetValueDelegate GetValueDelegate { get; set; }
  }
}
