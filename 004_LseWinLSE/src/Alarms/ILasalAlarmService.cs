/*
 * Contract for the alarm configuration store. Entries are reached by uint index, string label or
 * alarm number, and GetIndex and GetLabel convert between index and label. Both XChange overloads,
 * Add and AddAlarmPlc report success as bool.
 */
namespace LseWin.LSE.Alarms {
	using LseWin.LSE.Communication;
	using OnlineEvnofen.Lasal32;
	using LseWin.LSE.Miscellaneous;
	using LseWin.LSE.Picture;
	using LseWin.LSE.Functions;


	

	public interface ILasalAlarmService {
		ILasalAlarmConfig Get(uint index);
		ILasalAlarmConfig Get(string label);
		ILasalAlarmConfig GetByAlaNo(uint alano);
		uint GetIndex(string label);
		string GetLabel(uint index);
		uint GetAmount();
		bool XChange(uint index, ILasalAlarmConfig src);
		bool XChange(string label, ILasalAlarmConfig src);
		bool Add(ILasalAlarmConfig src);
		bool AddAlarmPlc(ILasalAlarmPlc plc);
	}
}
