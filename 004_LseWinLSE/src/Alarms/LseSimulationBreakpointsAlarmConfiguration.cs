/*
 * Declares three contracts: the per-alarm configuration, the list that holds these configurations,
 * and the shape of one alarm record with number, state, time stamps and parameters. A
 * configuration is a list member with a label and an alarm number. The single configuration and
 * the list both declare a PrepaireData step that takes a data queue receiver and an array of
 * station numbers. Only the single-entry form has the extra unregistered-alarm flag.
 */
namespace LseWin.LSE.Alarms {
	using System.Collections.Generic;
	using LseWin.LSE.Communication;
	using OnlineEvnofen.Lasal32;
	using LseWin.LSE.Miscellaneous;
	using LseWin.LSE.Properties;

	
	
	public interface ILasalAlarmConfig : IListMember {
		string Label { get; }
		IVarLabel Link { get; }
		IChkBitLinkM ChkBit { get; }
		ushort Priority  { get; }
		ushort Group { get; }
		ushort UserConfig { get; }
		IAnyPara Text { get; }
		IAnyPara HelpText { get; }
		/// <summary>
		/// The eight colour links cover each combination of quit or not quit, active or passive,
		/// and foreground or background.
		/// </summary>
		IColorSchemeLink ColorActive { get; }
		IColorSchemeLink ColorActiveBackground { get; }
		IColorSchemeLink ColorPassive { get; }
		IColorSchemeLink ColorPassiveBackground { get; }
		IColorSchemeLink ColorQuitActive { get; }
		IColorSchemeLink ColorQuitActiveBackground { get; }
		IColorSchemeLink ColorQuitPassive { get; }
		IColorSchemeLink ColorQuitPassiveBackground { get; }
		IVarLabel[] MemParameter { get; }
		uint Alano { get; }
		uint Mode { get; }
		bool PrepaireData(ILasalDataQueueReceiver reciever, uint[] mem_station, bool is_unregalram);
	}



	public interface ILasalAlarmConfigList : IArbitraryList {
		List<ILasalAlarmConfig> PrepaireData(ILasalDataQueueReceiver reciever, uint[] mem_station);
		ILasalAlarmConfig GetByAlaNo(uint alano);
		bool AddUnregisteredAlarm(uint varno);
	}



	public interface ILasalAlarmData {
		uint Number { get; }
		uint Mode { get; }
		uint LasalDate { get; }
		uint LasalTime { get; }
		AlarmDataState State { get; }
		/// <summary>
		/// Group is uint here but ushort on ILasalAlarmConfig, so comparing the two widens the
		/// ushort implicitly and needs no cast.
		/// </summary>
		uint Group { get; }
		uint LasalId { get; }
		double[] Parameter { get; }
	}
}
