/*
 * Declares indicator source data: arc, range and graduations as variable labels, color scheme
 * links and a background image index. CreateIndicatorUIControl turns it into
 * ILasalUIControlIndicator, which holds such values as doubles and Colors.
 */
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
  public interface IIoIndicator : IIoBase
  {
    IVarLabel ArcStart { get; set; }
    IVarLabel ArcArc { get; set; }
    IVarLabel ValMin { get; set; }
    IVarLabel ValMax { get; set; }
    IVarLabel Graduates { get; set; }
    IVarLabel SubGraduates { get; set; }
    IColorSchemeLink ColorGraduates { get; set; }
    IColorSchemeLink ColorSubGraduates { get; set; }
    IColorSchemeLink ColorIndicator { get; set; }
    uint IndexBackgroundImage { get; set; }
  }
}
