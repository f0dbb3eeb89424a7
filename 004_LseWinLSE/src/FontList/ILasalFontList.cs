using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.FontList
{
  /// <summary>
  /// List of the project's fonts, reached by index or label.
  /// </summary>
  public interface ILasalFontList: IArbitraryList
  {
  }
}
