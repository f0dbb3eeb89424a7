/*
 * Declares the PLC communication layer as two contracts plus two read-only records.
 * ILasalCommunicationService is the outward surface. Every one of its members except
 * GetConnectionInfo has an identical signature on ILasalConnection. The connection also declares
 * reference lists, variable reads and writes, version queries, PLC reset and restart, and its own
 * lifecycle. Station-specific calls take a uint station number as their first argument and mostly
 * report success as bool, returning data through out parameters or arrays. ILasalConnectionInfo
 * describes one station's connection, and ILasalDDeInfo describes one file system entry found on a
 * station.
 */
namespace LseWin.LSE.Communication {
	using OnlineEvnofen;
	using OnlineEvnofen.Lasal32;
	using System;
	using LseWin.LSE.Miscellaneous;
	using LseWin.LSE.Project;
	using LseWin.LSE.Properties;


	public interface ILasalCommunicationService {
		bool Online(uint station);
		/// <summary>
		/// Unlike Online(uint), this overload takes a connection string and returns a uint rather
		/// than a bool, the same type as the station numbers the other calls take.
		/// </summary>
		uint Online(string connection);
		bool Offline(uint station);
		/// <summary>
		/// rx is an out parameter, so the implementation must assign it even on a false return;
		/// read it only after checking the result.
		/// </summary>
		bool Execute(uint station, out IRESULT_Stream rx, ICMD_Stream tx);
		/// <summary>
		/// Returns an array of IBuffer&lt;uint&gt;, while GetLocalStationNumberCollection returns a
		/// flat uint array.
		/// </summary>
		IBuffer<uint>[] GetStationNumberCollection();
		uint[] GetLocalStationNumberCollection();
		uint GetPlcCrc(uint station);
		CpState GetPlcState(uint station);
		/// <summary>
		/// The progress delegate is taken by the transfer, delete and copy calls, but not by
		/// MakeDirectory, RenameFileOrDirectory or GetFileInfoFromPlc.
		/// </summary>
		bool SendFileToPlc(uint stationnumber, string dpne, byte[] src, DDeAttribute attrib, ProgressInPercentDelegate progress);
		byte[] LoadFileFromPlc(uint stationnumber, string dpne, ProgressInPercentDelegate progress);
		/// <summary>
		/// Takes an offset and a length on top of what LoadFileFromPlc takes.
		/// </summary>
		byte[] LoadFilePartFromPlc(uint station, string dpne, uint offset, uint length, ProgressInPercentDelegate progress);
		/// <summary>
		/// All four results come back as out parameters; date and time are separate uints, as in
		/// ILasalDDeInfo.
		/// </summary>
		bool GetFileInfoFromPlc(uint stationnumber, string dpne, out uint length, out uint date, out uint time, out DDeAttribute attribute);
		int GetAliveTimeOut(uint station);
		bool SetAliveTimeOut(uint station, int timeout_second);
		bool AddPlcReceiver(ILasalPlcReciever receiver);
		ILasalConnectionInfo GetConnectionInfo(uint station);
		/// <summary>
		/// FindNext and FindClose take only the station, not a search handle. An implementation can
		/// therefore tell searches apart only per station, and a second FindFirst on the same
		/// station has nothing in the signature to keep it separate from the first.
		/// </summary>
		bool FindFirst(uint station, string namePattern, DDeAttribute include_mask, DDeAttribute exclude_mask, out ILasalDDeInfo info);
		bool FindNext(uint station, out ILasalDDeInfo info);
		bool FindClose(uint station);
		bool GetDriveList(uint station, out char[] list);
		bool DeleteFile(uint station, string dpne, ProgressInPercentDelegate progress);
		bool DeleteDirectory(uint station, string dp, ProgressInPercentDelegate progress);
		bool MakeDirectory(uint station, string dp);
		bool CopyFile(uint station, string dpne_src, string dpne_dst, ProgressInPercentDelegate progress);
		bool CopyDirectory(uint station, string dp_src, string dp_dst, ProgressInPercentDelegate progress);
		bool GetDiskSpace(uint station, string drive, out ulong disc_space, out ulong free_space);
		bool RenameFileOrDirectory(uint station, string dpne_src, string dpne_dst);
		/// <summary>
		/// dwCount is passed beside the two arrays rather than taken from their Length.
		/// </summary>
		uint[] GetDataListSpecial(uint station, uint[] pAddr, uint[] pLen, uint dwCount);
	}
	
	

	public interface ILasalConnection {
		bool Static { get; set; }
		bool SuppressDynamic { get; set; }
		uint GetMaxNumberOfStations();
		/// <summary>
		/// AddRefList, StartRefList and the station overload of ClearRefList act on one station and
		/// a caller-supplied CpReflist. The ClearRefList overload below takes no station and
		/// returns void, so it is the only reference-list call not bound to a station.
		/// </summary>
		bool AddRefList(uint station, uint varno, SRLVarInfo vari, uint reftime, CpReflist reflist);
		void ClearRefList(CpReflist reflist);
		bool ClearRefList(uint station, CpReflist reflist);
		bool Execute(uint station, out IRESULT_Stream rx, ICMD_Stream tx);
		/// <summary>
		/// Same as the ICMD_Stream overload but takes the request as raw bytes; the service exposes
		/// only the stream form.
		/// </summary>
		bool Execute(uint station, out IRESULT_Stream rx, byte[] tx);
		/// <summary>
		/// varname is a byte array, not a string, so the caller decides how the name is encoded.
		/// </summary>
		bool GetVarInfo(uint station, out SRLVarInfo dst, byte[] varname);
		void Offline();
		bool Offline(uint station);
		bool Online(uint station);
		uint Online(string connection);
		Object GetPortId(uint station);
		bool ServerRead(uint station, out uint value, SRLVarInfo lasalid, bool call_read_method);
		/// <summary>
		/// The count no is passed beside the id array, and the values come back through an out
		/// array.
		/// </summary>
		bool ServerListRead(uint station, out uint[] value, uint[] lasalid, uint no, bool call_read_method);
		bool ServerListWrite(uint station, uint[] lasalid, uint[] value, uint no);
		/// <summary>
		/// modified_write is an out flag reported in addition to the bool result.
		/// </summary>
		bool ServerWrite(uint station, uint value, SRLVarInfo lasalid, out bool modified_write);
		bool StartRefList(uint station, CpReflist reflist);
		bool StringRead(uint station, out string text, SRLVarInfo lasalid);
		/// <summary>
		/// StringWrite takes a unicode flag that StringRead lacks.
		/// </summary>
		bool StringWrite(uint station, string text, SRLVarInfo lasalid, bool unicode);
		/// <summary>
		/// OnInitialized, OnEnd and Run form the connection's own lifecycle, and OnInitialized is
		/// the only one of the three that returns a result.
		/// </summary>
		bool OnInitialized();
		void OnEnd();
		void Run();
		uint GetPlcCrc(uint station);
		uint GetLoaderVersion(uint station);
		uint GetLasalOsVersion(uint station);
		ProjectInfo GetLasalProjectInfo(uint station);
		byte[] GetGlobalData(uint station, string name, uint size);
		/// <summary>
		/// Without arguments this returns IBuffer&lt;uint&gt; arrays like the service; the overload
		/// below takes a station and returns a plain uint array.
		/// </summary>
		IBuffer<uint>[] GetStationNumberCollection();
		uint[] GetStationNumberCollection(uint station);
		uint[] GetLocalStationNumberCollection();
		bool IsLocal(uint station);
		bool SendFileToPlc(uint station, string dpne, byte[] src, DDeAttribute attrib, ProgressInPercentDelegate progress);
		byte[] LoadFileFromPlc(uint station, string dpne, ProgressInPercentDelegate progress);
		byte[] LoadFilePartFromPlc(uint station, string dpne, uint offset, uint length, ProgressInPercentDelegate progress);
		bool GetFileInfoFromPlc(uint station, string dpne, out uint length, out uint date, out uint time, out DDeAttribute attribute);
		void SendVisuReady();
		int GetAliveTimeOut(uint station);
		bool SetAliveTimeOut(uint station, int timeout_second);
		CpState GetPlcState(uint station);
		bool IsAnyExternStationConnected();
		bool AddPlcReceiver(ILasalPlcReciever receiver);
		bool FindFirst(uint station, string namePattern, DDeAttribute include_mask, DDeAttribute exclude_mask, out ILasalDDeInfo info);
		bool FindNext(uint station, out ILasalDDeInfo info);
		bool FindClose(uint station);
		bool GetDriveList(uint station, out char[] list);
		bool DeleteFile(uint station, string dpne, ProgressInPercentDelegate progress);
		bool DeleteDirectory(uint station, string dp, ProgressInPercentDelegate progress);
		bool MakeDirectory(uint station, string dp);
		bool CopyFile(uint station, string dpne_src, string dpne_dst, ProgressInPercentDelegate progress);
		bool CopyDirectory(uint station, string dp_src, string dp_dst, ProgressInPercentDelegate progress);
		bool GetDiskSpace(uint station, string drive, out ulong disc_space, out ulong free_space);
		bool RenameFileOrDirectory(uint station, string dpne_src, string dpne_dst);
		/// <summary>
		/// SendOpSysToPlc, ResetPlc and RestartPlc have no counterpart on
		/// ILasalCommunicationService.
		/// </summary>
		bool SendOpSysToPlc(uint station, string file_name);
		bool ResetPlc(uint station);
		bool RestartPlc(uint station);
		uint[] GetDataListSpecial(uint station, uint[] pAddr, uint[] pLen, uint dwCount);
	}
	
	
	
	/// <summary>
	/// Read-only view of one station's connection; among the members shown, only GetConnectionInfo
	/// on the service returns it.
	/// </summary>
	public interface ILasalConnectionInfo {
		uint Station { get; }
		string ConnectionString { get; }
		bool Observe { get; }
		bool IsExternConnection { get; }
	}
	
	
	
	/// <summary>
	/// Describes one entry returned by FindFirst or FindNext; creation and modification each keep
	/// date and time as separate uints.
	/// </summary>
	public interface ILasalDDeInfo {
		string Name { get; }
		uint TimeCreate { get; }
		uint DateCreate { get; }
		uint TimeModified { get; }
		uint DateModified { get; }
		uint Size { get; }
		DDeAttribute Attribute { get; }
	}
}
