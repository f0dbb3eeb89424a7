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
    Button = 5,

    P_INVALID = Unknown,
    VARIABLE = Variable,
    Picture = Screen,
    /// <summary>
    /// Project list entries: pictures (PRJ_Vis) and windows (PRJ_Lse).
    /// </summary>
    P_VISU = Screen,
    P_PROG = Window
  }
}
