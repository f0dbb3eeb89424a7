/*
 * Declares the receiver contract for a PLC data queue. The queue is opened on a named class server
 * and station, read by index ranges, and handed single records through RecieveSingleRecord. The
 * same contract also carries alarm configuration, unregistered-alarm and QuitAlarm calls.
 * ILasalPlcReciever extends it with lifecycle callbacks, a Validation call and a raw command call.
 */
namespace LseWin.LSE.Communication {
	using OnlineEvnofen.Lasal32;
	using LseWin.LSE.Alarms;
	using LseWin.LSE.Project;
	using LseWin.LSE.Properties;
	using OnlineEvnofen;


	public interface ILasalDataQueueReceiver {
		uint ValidationIndex { get; }
		uint EntrySize { get; }
		uint EntryCount { get; }
		uint Version { get; }
		uint GetApplicationId();
		void RecieveSingleRecord(byte[] data, uint offset, uint index, bool overflow);
		bool Open(string plc_ClsServerName, uint plc_StationNumber, bool use_Validation, bool start_at_zero);
		bool Open(string plc_ClsServerName, uint plc_StationNumber, bool use_Validation);
		void Close();
		uint Read(uint startindex, uint no);
		bool ReadAllBuffered();
		uint ReadLoop(uint startindex, uint no);
		bool Validate(uint index);
		bool GetNumberOfEntriesInPlc(out uint no);
		/// <summary>
		/// The out values alano, mode and para have the same types as Alano, Mode and MemParameter
		/// on ILasalAlarmConfig.
		/// </summary>
		bool GetAlarmConfiguration(out uint alano, out uint mode, out IVarLabel[] para, SRLVarInfo lasalid, uint alarmserver_station, bool unreg);
		bool GetUnregisteredAlarms(uint[] mem_station);
		bool QuitAlarm(uint alano);
		bool QuitAlarmGroup(uint alagroup);
	}
	
	
	public interface ILasalPlcReciever : ILasalDataQueueReceiver {
		bool OnInitialized();
		void OnChanged();
		void OnEnd();
		void Validation(uint index);
		bool ExecuteNewInst(out IRESULT_Stream rx, ICMD_Stream tx);
	}
}
