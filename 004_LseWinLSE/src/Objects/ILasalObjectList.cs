using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Objects
{
  /// <summary>
  /// List of the project's objects, reached by index or label.
  /// </summary>
  public interface ILasalObjectList: IArbitraryList
  {
  }
}
