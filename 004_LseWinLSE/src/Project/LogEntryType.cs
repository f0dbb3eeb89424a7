/*
 * Log levels for ILasalProject.AddLogEntry. The uppercase members are aliases sharing the three
 * values.
 */
namespace LseWin.LSE.Project
{
  public enum LogEntryType
  {
    Message = 0,
    Error = 1,
    Warning = 2,

    INFO = Message,
    ERROR = Error,
    LASAL_ERR = Error,
    WARNING = Warning
  }
}
