using System.Collections.Generic;
using LseWin.LSE.Project;

namespace LseWin.LSE.Alarms
{
    /// <summary>
    /// Registry of the controller alarm handlers (ILasalAlarmPlc) added by host or user code
    /// through LasalAlarmService; the project's OnInitialized, OnChanged and OnEnd go to each. A
    /// handler added after OnInitialized is initialized at once.
    /// </summary>
    internal class LasalAlarm : ILasalAlarm
    {
        private List<ILasalAlarmPlc> alarmplc;
        private bool initialized;

        public LasalAlarm(ILasalProject main)
        {
            alarmplc = new List<ILasalAlarmPlc>();
            initialized = false;
        }

        public bool AddAlarmPlc(ILasalAlarmPlc plc)
        {
            if (plc == null || alarmplc.Contains(plc))
            {
                return false;
            }
            alarmplc.Add(plc);
            if (initialized)
            {
                plc.OnInitialized();
            }
            return true;
        }

        public void OnInitialized()
        {
            initialized = true;
            foreach (ILasalAlarmPlc plc in alarmplc)
            {
                plc.OnInitialized();
            }
        }

        public void OnChanged()
        {
            foreach (ILasalAlarmPlc plc in alarmplc)
            {
                plc.OnChanged();
            }
        }

        public void OnEnd()
        {
            foreach (ILasalAlarmPlc plc in alarmplc)
            {
                plc.OnEnd();
            }
            initialized = false;
        }
    }
}
