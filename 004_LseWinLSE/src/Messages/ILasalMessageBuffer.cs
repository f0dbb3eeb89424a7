/*
 * Declares a message store set up with OnInitialized(size) and ended with OnEnd. It accepts
 * messages as objects, as type plus text, or as a setpoint change with current and old data and a
 * variable number, and returns them by index with two separate counts.
 */
namespace LseWin.LSE.Messages
{
  public interface ILasalMessageBuffer
  {
    bool IsInitialized { get; }
    void OnInitialized(uint size);
    void OnEnd();
    bool AddMessage(ILasalMessageBase src);
    bool AddMessage(LasalMessageType typ, string text);
    bool AddMessageSetpoint(object actdata, object olddata, uint varno);
    ILasalMessageBase GetMessage(uint index);
    uint GetAmount();
    uint GetCount();
  }

  public enum LasalMessageType
  {
    Alarm = 0,
    Error = 1,
    Info = 2,
    Setpoint = 3,
    FloppyDisc = 4,
    SYSTEM = 5,
    /// <summary>
    /// Alias of SYSTEM, so both names share the value 5 and compare equal.
    /// </summary>
    System = SYSTEM,
    DEBUG = 6,
    Warning = 7
  }
}
