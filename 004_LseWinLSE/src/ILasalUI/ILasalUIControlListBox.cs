/*
 * Declares a list-box control that derives from ILasalUIControl directly, not from the frame
 * contract, so it repeats the frame colors, theme and invert flag itself and takes its font
 * through LseFont.
 */
using System.Windows;
using System.Windows.Media;
using LseWin.LSE.FontList;
using LseWin.LSE.Themes;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIControlListBox : ILasalUIControl
  {
    ILasalFont LseFont { get; set; }
    Color ColorHatch { get; set; }
    Color ColorBackground { get; set; }
    Color ColorTopLeft { get; set; }
    Color ColorBottomRight { get; set; }
    bool ThemeInvert { get; set; }
    ILasalTheme Theme { get; set; }
  }
}
