namespace LseWin.LSE.Project
{
  /// <summary>
  /// Kind of on-screen editor; the value chooses the layout and the parsing of the input.
  /// </summary>
  public enum TouchEditorType
  {
    Numeric = 0,
    Text = 1,
    Time = 2,
    Date = 3,
    IpAddress = 4
  }
}
