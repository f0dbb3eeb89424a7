/*
 * Callback signature handing over one alarm's data with its configuration, station, index and an
 * overflow flag.
 */
namespace LseWin.LSE.Alarms
{
    public delegate void PlcAlarmRecieverDelegate(ILasalAlarmData plcdata, ILasalAlarmConfig lsedata, uint station, uint index, bool overflow);
}
