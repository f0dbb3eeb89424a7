/*
 * Declares slider source data with range labels, a Reverse flag, and slider and background image
 * indexes.
 */
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
  public interface IIoSlider : IIoBase
  {
    IVarLabel ValMin { get; set; }
    IVarLabel ValMax { get; set; }
    bool Reverse { get; set; }
    uint IndexSliderImage { get; set; }
    uint IndexBackgroundImage { get; set; }
  }
}
