/*
 * Declares the base contract for framed controls: background, two frame-edge colors, a hatch
 * color, a theme with an invert flag, and GetPadding, which hands the padding back as an
 * ILasalRoom through an out parameter.
 */
using System.Windows.Media;
using LseWin.LSE.Picturemask;
using LseWin.LSE.Themes;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIControlFrame: ILasalUIControl
  {
    void GetPadding(out ILasalRoom padding);
    Color ColorBackground { get; set; }
    Color ColorTopLeft { get; set; }
    Color ColorBottomRight { get; set; }
    Color ColorHatch { get; set; }
    bool ThemeInvert { get; set; }
    ILasalTheme Theme { get; set; }
  }
}
