/*
 * Editor kinds for OpenTouchEditor and StartTouchEditor, with six values from Numeric (0) to None
 * (5). Every later member is an alias of one of them.
 */
namespace LseWin.LSE.Project
{
  public enum TouchEditorType
  {
    Numeric = 0,
    Text = 1,
    Time = 2,
    Date = 3,
    IpAddress = 4,
    None = 5,

    ENUM_TOUCHEDIT_TYPE_NUMERIC = Numeric,
    ENUM_TOUCHEDIT_TYPE_STRING = Text,
    String = Text,
    ENUM_TOUCHEDIT_TYPE_TIME = Time,
    InputTime = Time,
    ENUM_TOUCHEDIT_TYPE_DATE = Date,
    ENUM_TOUCHEDIT_TYPE_IPADR = IpAddress,
    IP = IpAddress
  }
}
