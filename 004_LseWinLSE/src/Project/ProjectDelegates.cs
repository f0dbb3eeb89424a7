/*
 * Delegate types for ILasalProject's events. Most take a sender and a specific event-args type.
 * OnProjectDelegate takes only the sender and also types the four callbacks of StartWindow and the
 * touch-editor calls. ProgressInPercentDelegate returns a bool from a percentage.
 */
namespace LseWin.LSE.Project
{
  public delegate void OnClickOutsideDelegate(object sender, ClickOutsideEventArgs e);
  public delegate void OnConnectionDelegate(object sender, ConnectionEventArgs e);
  public delegate void OnFunctionLseDelegate(object sender, FunctionLseEventArgs e);
  public delegate void OnInputOutOfRangeDelegate(object sender, InputOutOfRangeEventArgs e);
  public delegate void OnIsAccessDelegate(object sender, IsAccessEventArgs e);
  public delegate void OnLogMessageDelegate(object sender, LogMessageEventArgs e);
  public delegate void OnOpenTouchEditorDelegate(object sender, OpenTouchEditorEventArgs e);
  public delegate void OnProgressBarDelegate(object sender, ProgressBarEventArgs e);
  public delegate void OnProjectDelegate(object sender);
  public delegate void OnVariableChangeDelegate(object sender, VariableChangeEventArgs e);
  public delegate bool ProgressInPercentDelegate(double percent_done);
}
