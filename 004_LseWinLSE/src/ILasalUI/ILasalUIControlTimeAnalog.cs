/*
 * Declares an analog clock control on the frame contract: hour, minute and second as doubles, a
 * color for each hand, and a background image.
 */
using System.Windows.Media;
using LseWin.LSE.Picturemask;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIControlTimeAnalog : ILasalUIControlFrame
  {
    double Second { get; set; }
    double Minute { get; set; }
    double Hour { get; set; }
    Color ColorSecond { get; set; }
    Color ColorMinute { get; set; }
    Color ColorHour { get; set; }
    ImageSource BackgroundImage { get; set; }
  }
}
