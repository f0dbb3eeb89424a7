/*
 * Gives typed access to the project's alarm configurations by forwarding each call to
 * project.AlarmConfigList, mostly through its IArbitraryList view. Index and label lookups cast
 * the result back with `as`, so a member that is not an ILasalAlarmConfig comes back as null.
 * Registering an alarm PLC is the one call that goes to project.Alarm instead. The project
 * reference is set once in the constructor and read by every call.
 */
using System;
using LseWin.LSE.Project;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Alarms
{
    internal class LasalAlarmService : ILasalAlarmService
    {
        private LseWin.LSE.Project.ILasalProject project;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="main"></param>
        public LasalAlarmService(LseWin.LSE.Project.ILasalProject main)
        {
            project = main;
        }

        public ILasalAlarmConfig Get(UInt32 index)
        {
            // The `as` cast turns a found member of another type into null, the same result as a
            // missing index.
            return ((IArbitraryList)project.AlarmConfigList).Get(index) as ILasalAlarmConfig;
        }

        public ILasalAlarmConfig Get(string label)
        {
            return ((IArbitraryList)project.AlarmConfigList).Get(label) as ILasalAlarmConfig;
        }

        /// <summary>
        /// Alarm-number lookup is already typed on AlarmConfigList, so it needs no cast.
        /// </summary>
        public ILasalAlarmConfig GetByAlaNo(UInt32 alano)
        {
            return project.AlarmConfigList.GetByAlaNo(alano);
        }

        public UInt32 GetIndex(string label)
        {
            return ((IArbitraryList)project.AlarmConfigList).GetIndex(label);
        }

        public string GetLabel(UInt32 index)
        {
            return ((IArbitraryList)project.AlarmConfigList).GetLabel(index);
        }

        public UInt32 GetAmount()
        {
            return ((IArbitraryList)project.AlarmConfigList).GetAmount();
        }

        public Boolean XChange(UInt32 index, ILasalAlarmConfig src)
        {
            // The hard cast to IListMember throws InvalidCastException for a config that does not
            // implement it, unlike the `as` casts on the read side.
            return ((IArbitraryList)project.AlarmConfigList).XChange(index, (IListMember)src);
        }

        public Boolean XChange(string label, ILasalAlarmConfig src)
        {
            return ((IArbitraryList)project.AlarmConfigList).XChange(label, (IListMember)src);
        }

        public Boolean Add(ILasalAlarmConfig src)
        {
            return ((IArbitraryList)project.AlarmConfigList).Add((IListMember)src);
        }

        public Boolean AddAlarmPlc(ILasalAlarmPlc alarm_plc)
        {
            return project.Alarm.AddAlarmPlc(alarm_plc);
        }
    }
}
