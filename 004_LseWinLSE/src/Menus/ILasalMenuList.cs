using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Menus
{
  /// <summary>
  /// List of the project's popup menus, reached by index or label.
  /// </summary>
  public interface ILasalMenuList: IArbitraryList
  {
  }
}
