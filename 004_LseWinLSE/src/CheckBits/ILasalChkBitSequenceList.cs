using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.CheckBits
{
  /// <summary>
  /// List of the project's compiled check bit sequences, reached by index or label.
  /// </summary>
  public interface ILasalChkBitSequenceList: IArbitraryList
  {
  }
}
