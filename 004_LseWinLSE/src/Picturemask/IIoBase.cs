/*
 * Declares the common base of the picture-mask I/O elements: color scheme links for background,
 * hatch, frame and text, frame type and font scheme index, a server variable label, a summary
 * number, lock and output-only flags and bubble text. FillToolTip and RemoveToolTip have the WPF
 * mouse event handler shape, so they can be attached to mouse events directly. Merge takes another
 * IIoBase.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LseWin.LSE.Menus;
using LseWin.LSE.Messages;
using LseWin.LSE.Properties;
using LseWin.LSE.Project;

namespace LseWin.LSE.Picturemask
{
  public interface IIoBase : IPicBase
  {
    IColorSchemeLinkM ColorBackground { get; set; }
    IColorSchemeLinkM ColorHatch { get; set; }
    IColorSchemeLinkM ColorFrameTopLeft { get; set; }
    IColorSchemeLinkM ColorFrameBottomRight { get; set; }
    IColorSchemeLinkM ColorText { get; set; }
    void FillToolTip(object o, MouseEventArgs e);
    void RemoveToolTip(object o, MouseEventArgs e);
    void Merge(IIoBase src);
    byte FrameType { get; set; }
    byte IndexFontscheme { get; set; }
    IVarLabel Server { get; set; }
    bool LockOverload { get; set; }
    ushort Summary { get; set; }
    bool OnlyOutput { get; set; }
    IAnyPara NewBubbleText { get; set; }
  }
}
