namespace LseWin.LSE.Project
{
  /// <summary>
  /// Tells IsAccess what kind of object asks for access; the numbers are fixed and must stay
  /// stable.
  /// </summary>
  public enum AccessWhoAmI
  {
    Unknown = 0,
    Variable = 1,
    UIControl = 2,
    Screen = 3,
    Window = 4,
    Button = 5
  }
}
