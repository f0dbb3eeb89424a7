/*
 * Declares image access by uint index or string label, conversion between index and label, a
 * count, and replacement or addition of images, each reporting success as bool.
 */
namespace LseWin.LSE.Images
{
  public interface ILasalImageService
  {
    ILasalImage Get(uint index);
    ILasalImage Get(string label);
    uint GetIndex(string label);
    string GetLabel(uint index);
    uint GetAmount();
    bool XChange(uint index, ILasalImage src);
    bool XChange(string label, ILasalImage src);
    bool Add(ILasalImage src);
  }
}
