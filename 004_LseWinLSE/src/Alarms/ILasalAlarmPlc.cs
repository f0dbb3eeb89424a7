/*
 * Contract for an alarm PLC object: OnInitialized reports success as bool, OnChanged and OnEnd
 * return nothing, and Validate plus the three QuitAlarm calls each return bool.
 */
namespace LseWin.LSE.Alarms {
	using LseWin.LSE.Communication;
	using OnlineEvnofen.Lasal32;
	using LseWin.LSE.Properties;


	public interface ILasalAlarmPlc {
		bool OnInitialized();
		void OnChanged();
		void OnEnd();
		bool Validate(uint recordno);
		bool QuitAlarmAll();
		bool QuitAlarmSingle(uint alano);
		bool QuitAlarmGroup(uint group);
	}
}
