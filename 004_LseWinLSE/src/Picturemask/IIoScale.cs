/*
 * Declares scale source data: range and graduations as variable labels, graduation color links and
 * a background image index, which CreateScaleUIControl turns into an ILasalUIControlScale.
 */
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
  public interface IIoScale : IIoBase
  {
    IVarLabel ValMin { get; set; }
    IVarLabel ValMax { get; set; }
    IVarLabel Graduates { get; set; }
    IVarLabel SubGraduates { get; set; }
    IColorSchemeLink ColorGraduates { get; set; }
    IColorSchemeLink ColorSubGraduates { get; set; }
    uint IndexBackgroundImage { get; set; }
  }
}
