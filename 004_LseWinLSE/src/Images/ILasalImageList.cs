/*
 * Narrows the IArbitraryList lookups to ILasalImage, by uint index or by label.
 */
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Images
{
  public interface ILasalImageList: IArbitraryList
  {
    ILasalImage Get(uint index);
    ILasalImage Get(string label);
  }
}
