/*
 * Declares raw image data with width, height and a byte array, turned into an ImageSource either
 * as is or with a color, a hatch color and a byte parameter.
 */
using System.Windows.Media;

namespace LseWin.LSE.Images
{
  public interface ILasalImageData
  {
    ImageSource GetImageSource();
    ImageSource GetImageSource(Color color, Color colorhatch, byte colorcourse);
    int Height { get; }
    int Width { get; }
    byte[] Data { get; }
  }
}
