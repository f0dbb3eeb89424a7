/*
 * Declares analog clock source data: a background image index and color scheme links for hour,
 * minute and second.
 */
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
  public interface IIoTimeAnalog : IIoBase
  {
    uint IndexBackgroundImage { get; set; }
    IColorSchemeLink ColorHour { get; set; }
    IColorSchemeLink ColorMinute { get; set; }
    IColorSchemeLink ColorSecond { get; set; }
  }
}
