/*
 * Alarm record state codes with two alias names, and the lifecycle contract of the alarm
 * subsystem.
 */
namespace LseWin.LSE.Alarms {

	public enum AlarmDataState : ushort {
		Set,
		Reset,
		Quit,
		NewData,

		Fired = Set,
		Repaired = Reset,
	}


	public interface ILasalAlarm {
		void OnInitialized();
		void OnChanged();
		void OnEnd();
		bool AddAlarmPlc(ILasalAlarmPlc plc);
	}
}
