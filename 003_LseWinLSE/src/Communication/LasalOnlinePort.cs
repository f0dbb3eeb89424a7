/*
 * Manages one connection from the application to a controller. For the "INTERN" connection, Online
 * only marks the port local. Otherwise it opens an output channel through a ping, channel, timeout
 * and run-state sequence, then creates a refresh list whose callback forwards value changes to the
 * project's variable list. The fields online, intern and error gate almost every public method, so
 * controller calls go through the channel handle ocb or the refresh-list handle rlb only while
 * connected externally without error. KeepAlive counts failed run-state checks and sets error;
 * TryToReconnect then decides whether to resume or restart, and Offline releases both handles and
 * returns every field to its Init value.
 */
using System;
using System.Collections.Generic;
using LseWin.LSE.Project;
using OnlineEvnofen;
using LseWin.LSE.Miscellaneous;
using Lsl32 = OnlineEvnofen.Lasal32.Lasal32;
using CpState = OnlineEvnofen.Lasal32.CpState;
using CpReflist = OnlineEvnofen.Lasal32.CpReflist;
using CpCommand = OnlineEvnofen.Lasal32.CpCommand;
using CpTextFormat = OnlineEvnofen.Lasal32.CpTextFormat;
using CB_RLADD_FUNCTYPE = OnlineEvnofen.Lasal32.CB_RLADD_FUNCTYPE;
using SRLVarInfo = OnlineEvnofen.Lasal32.SRLVarInfo;
using ProjectInfo = OnlineEvnofen.Lasal32.ProjectInfo;
using DDeAttribute = OnlineEvnofen.Lasal32.DDeAttribute;
using _DDE_INFO = OnlineEvnofen.Lasal32._DDE_INFO;

namespace LseWin.LSE.Communication
{
  internal partial class LasalOnlinePort
  {
    /// <summary>
    /// When set, dynamic refresh-list additions are buffered in add_list and starting the dynamic
    /// list does nothing, until DoSuppressedList replays them.
    /// </summary>
    public bool SuppressDynamic { get; set; }

    /// <summary>
    /// Number of consecutive failed run-state checks KeepAlive tolerates; with 2, the third failure
    /// in a row sets error.
    /// </summary>
    private const uint ERROR_COUNT = 2;

    /// <summary>
    /// Dynamic refresh-list entries held back while SuppressDynamic is set; null when nothing is
    /// buffered.
    /// </summary>
    private List<RefListEntry> add_list;
    /// <summary>
    /// True for the "INTERN" connection, where no channel or refresh list exists and controller
    /// calls are refused.
    /// </summary>
    private bool intern;
    private string connection_string;
    /// <summary>
    /// Handle of the output channel opened by PerformOnlineTcpIp; 0 when none is open.
    /// </summary>
    private int ocb;
    /// <summary>
    /// Handle of the refresh list created in Online; 0 when offline or local.
    /// </summary>
    private int rlb;
    private bool online;
    /// <summary>
    /// Once set, external operations refuse until TryToReconnect clears it or Offline resets the
    /// port. Online also leaves it set after a failed attempt, so Offline has to run before another
    /// Online can succeed.
    /// </summary>
    private bool error;
    /// <summary>
    /// Consecutive failed run-state checks counted by KeepAlive; any successful check sets it back
    /// to 0.
    /// </summary>
    private uint errorcnt;
    public bool Error { get { return error; } }
    /// <summary>
    /// Callback delegate given to the refresh list on a successful Online; cleared by Init.
    /// </summary>
    private CB_RLADD_FUNCTYPE methptr;
    public uint PlcCrc { get; private set; }
    public CpState PlcState { get; private set; }
    public uint PlcLoaderVersion { get; private set; }
    private bool observe;
    /// <summary>
    /// Decides what KeepAlive returns at the moment it sets error: false while observing, true
    /// otherwise.
    /// </summary>
    public bool Observe { get { return observe; } set { observe = value; } }

    private readonly ILasalProject project;
    /// <summary>
    /// Value last sent with the onltimeout service command; kept between 60 and 10800.
    /// </summary>
    private int alive_timeout;

    public LasalOnlinePort(ILasalProject main)
    {
      errorcnt = 0;

      project = main;

      // Puts every connection field into its offline state; errorcnt is set only in the
      // constructor, not by Init.
      Init();
    }

    public bool IsLocal()
    {
      return intern;
    }

    /// <summary>
    /// Busy-waits on the wall clock instead of yielding the thread. Milliseconds are scaled to
    /// 100-nanosecond ticks, so 100 ms is 1,000,000 ticks.
    /// </summary>
    private void Sleep(uint time_in_ms)
    {
      long time = (long)time_in_ms * 10000;
      long timetics = DateTime.Now.Ticks;
      do
      {
      }
      while ((DateTime.Now.Ticks - timetics) < time);
    }

    /// <summary>
    /// Returns every connection field to its offline value; called by the constructor and by
    /// Offline after the handles are released. The reported state becomes Unshiftable and the alive
    /// timeout 60.
    /// </summary>
    private void Init()
    {
      intern = false;
      online = false;
      error = false;
      connection_string = null;
      ocb = 0;
      rlb = 0;
      methptr = null;
      observe = false;
      PlcState = CpState.Unshiftable;
      PlcCrc = 0;
      PlcLoaderVersion = 0;
      alive_timeout = 60;
    }

    /// <summary>
    /// Invoked by the refresh list when a variable changes; the signed value is reinterpreted as
    /// unsigned, so -1 arrives as 0xFFFFFFFF.
    /// </summary>
    public void RefListCallBack(uint dwCallbackData, uint dwAddr, uint dwVarID, int nData)
    {
      project.VariableList.CallbackDataChange(dwVarID, (uint)nData);
    }

    public bool ClearRefList(CpReflist reflist)
    {
      if (!error && online && !intern)
      {
        Lsl32.LslRefreshListClear(rlb, reflist);
        // Clearing also drops any buffered dynamic entries, so a later DoSuppressedList has
        // nothing to replay.
        add_list = null;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Replays the buffered dynamic entries into the real refresh list and starts it. The flag is
    /// cleared first; otherwise AddRefList would buffer each entry again into add_list while it is
    /// being enumerated, which makes the foreach throw.
    /// </summary>
    public void DoSuppressedList()
    {
      if (add_list != null)
      {
        SuppressDynamic = false;
        foreach (RefListEntry entry in add_list)
        {
          if (entry != null)
          {
            AddRefList(entry.VarNo, entry.VarInfo, entry.RefTime, CpReflist.Dynamic);
          }
        }
        StartRefList(CpReflist.Dynamic);
        add_list = null;
      }
    }

    public bool AddRefList(uint varno, SRLVarInfo varinfo, uint reftime, CpReflist reflist)
    {
      if (online && !error && !intern)
      {
        // While suppressed, dynamic entries are only recorded and reported as added; other lists
        // go straight to the controller.
        if (reflist == CpReflist.Dynamic && SuppressDynamic)
        {
          if (add_list == null)
          {
            add_list = new List<RefListEntry>(1000);
          }
          
          add_list.Add(new RefListEntry(varno, varinfo, reftime));
          
          return true;
        }
        return Lsl32.LslRefreshListAdd(rlb, ref varinfo, varno, reftime, reflist);
      }
      return false;
    }

    public bool StartRefList(CpReflist reflist)
    {
      if (!error && online && !intern)
      {
        // Starting the dynamic list is deferred to DoSuppressedList while suppression is on.
        if (reflist == CpReflist.Dynamic && SuppressDynamic)
        {
          return true;
        }
        Lsl32.LslRefreshListStart(rlb, reflist);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Queries the CPU state, stores it in PlcState as a side effect and treats a failed query as
    /// Unshiftable. Init, Run, StopByService and LoaderWait count as running; Stop, for example,
    /// returns false.
    /// </summary>
    private bool IsPlcRun()
    {
      CpState state;
      
      if(!Lsl32.GetCpuStatusH(ocb, out state))
      {
        state = CpState.Unshiftable;
      }

      PlcState = state;
      
      switch (state)
      {
        case CpState.Init:
        case CpState.Run:
        case CpState.StopByService:
        case CpState.LoaderWait:
          return true;
      }

      return false;
    }
    
    /// <summary>
    /// Locked together with Online and Offline so their state changes don't interleave. When local,
    /// offline or already in error it checks nothing and returns true.
    /// </summary>
    public bool KeepAlive()
    {
      lock (this)
      {
        if (online && !intern && !error)
        {
          if (IsPlcRun())
          {
            errorcnt = 0;
          }
          else
          {
            if (errorcnt >= ERROR_COUNT)
            {
              error = true;
              // The error flag is set either way; only in observe mode does the caller also get
              // false.
              return observe ? false : true;
            }
            errorcnt++;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Returns -1 unless there is an external connection without error.
    /// </summary>
    public int GetAliveTimeOut()
    {
      if (online && !intern && !error)
      {
        return alive_timeout;
      }
      return -1;
    }

    public bool SetAliveTimeOut(int time)
    {
      if (online && !intern && !error)
      {
        // Clamps the request before sending it, e.g. 30 becomes 60 and 20000 becomes 10800; the
        // stored value changes only if the command succeeds.
        if (time < 60) time = 60;
        if (time > 10800) time = 10800;

        if (Lsl32.ServiceProviderH(ocb, "EXEC set ip onltimeout " + time.ToString()))
        {
          alive_timeout = time;
          return true;
        }
      }
      return false;
    }


    /// <summary>
    /// Steps a state machine until the controller runs or login_delay milliseconds pass: ping (0 to
    /// 1), open a channel and bring it online (1 to 2), set the alive timeout (2 to 3), then wait
    /// for a running CPU state (3 to 255). Several steps can complete in one pass. Each pass that
    /// does not finish updates a progress bar, and a false result from it ends the attempt.
    /// </summary>
    private bool PerformOnlineTcpIp(string connection)
    {
      ILasalProgressBar pb = null;
      bool retval = true;
      uint status = 0; // 0.unpingable, 1.pingable, 255.running
      long login_delay = project.SetUpList.LoginDelay;
      long stc = project.TimeMS;

      do
      {
        // ===> ping
        if ((status == 0) && (Lsl32.LslPing(connection, 1000, null) == 0))
        {
          status = 1;
        }

        // ===> open output channel
        if (status == 1)
        {
          // A new channel is opened on every pass that reaches status 1; a failed one is closed again.
          ocb = Lsl32.OcbOpen();
          if (Lsl32.OnlineH(ocb, connection + ";RUNUC", 0, 0, 0, 0))
            status = 2;
          else
          {
            Lsl32.OcbClose(ocb);
            ocb = 0;
          }
        }

        // ===> ip-timer
        if (status == 2)
        {
          // Each successful login starts from the minimum timeout, replacing any earlier setting.
          alive_timeout = 60;
          Lsl32.ServiceProviderH(ocb, "EXEC set ip onltimeout " + alive_timeout.ToString());
          status = 3;
        }

        // The state is read again on every pass until the CPU is in one of the running states.
        if (status == 3)
        {
          if (IsPlcRun())
          {
            status = 255;
          }
        }

        // ===> has to be alive
        if (status == 255)
        {
          // Success also ends the loop; status 255 is checked again after it to pick the return
          // value.
          retval = false;
        }
        // ===> no timeout, else error and out
        else
        {
          // ===> timeout
          if (project.TimeDiffMS(stc) > login_delay)
          {
            // login_delay is compared with the milliseconds elapsed since the loop began.
            retval = false;
          }

          // ***> visualise progressbar
          if (retval)
          {
            // ===> show progressbar
            if (pb == null)
            {
              // Created lazily, so a login that succeeds on the first pass shows no progress bar.
              pb = new LasalProgressBar(project, "Online " + connection, login_delay);
            }
            // ===> still alive
            retval = pb.Run(project.TimeMS - stc);
          }
        }
          // ###> visualise progressbar

      } while (retval);
      
      //4. finish up

      if (pb != null)
      {
        pb.Finish();
      }

      // On failure an open channel is taken offline and closed, and the handle field is cleared.
      if (status != 255)
      {
        if (ocb != 0)
        {
          Lsl32.OfflineH(ocb);
          Lsl32.OcbClose(ocb);
        }
        ocb = 0;
        return false;
      }

      return true;
    }


    /// <summary>
    /// Locked with Offline and KeepAlive. A call while already online and free of error skips the
    /// block and returns true.
    /// </summary>
    public bool Online(string connection, uint callbackid)
    {
      lock (this)
      {
        if (!error && !online)
        {
          // error is raised up front and cleared only on success, so every failure path below
          // returns false.
          error = true;
          
          connection = (string)connection.Clone();
          // The local connection needs no controller; a fixed CRC and the Init state are reported
          // instead.
          if (connection.Equals("INTERN"))
          {
            error = false;
            intern = true;
            PlcCrc = 0x240270;
            PlcState = CpState.Init;
            PlcLoaderVersion = 0;
            online = true;
            methptr = null;
            rlb = 0;
            connection_string = connection;
            ocb = 0;
            return true;
          }

          if (PerformOnlineTcpIp(connection))
          {
            // The refresh list connects with the application id appended to the connection string,
            // while connection_string keeps the plain one.
            string connection1 = connection + ";ApplID=" + project.UserConfig.ApplicationId.ToString();

            CB_RLADD_FUNCTYPE func = new CB_RLADD_FUNCTYPE(RefListCallBack);
            
            int rl = 0;
            // Up to 3 creation attempts, 100 ms apart.
            for (uint j = 0; j < 3; j++)
            {
              rl = Lsl32.LslRefreshListCreateExt(connection1, 0, 0, 0, null, func, callbackid, 10000);
              if (rl != 0)
              {
                break;
              }
              Sleep(100);
            }
            
            if (rl != 0)
            {
              error = false;
              intern = false;

              uint crc = 0;
              // The CRC is read again up to 3 times while it reads 0; if every read gives 0,
              // PlcCrc stays 0 and the connection still succeeds.
              for (uint j = 0; j < 3; j++)
              {
                crc = Lsl32.GetDescCrc(ocb);
                if (crc != 0)
                {
                  break;
                }
                Sleep(100);
              }
              PlcCrc = crc;
              PlcLoaderVersion = Lsl32.GetLoaderVersion(ocb);

              online = true;
              methptr = func;
              rlb = rl;
              connection_string = connection;
              return true;
            }
            else
            {
              // Without a refresh list, the channel opened by PerformOnlineTcpIp is released again
              // and error stays set.
              Lsl32.OfflineH(ocb);
              Lsl32.OcbClose(ocb);
              ocb = 0;
            }
          }
        }
        return (error) ? false : true;
      }
    }

    /// <summary>
    /// Destroys the refresh list before taking the channel offline and closing it, then resets all
    /// fields including error. For a local port only the reset happens.
    /// </summary>
    public void Offline()
    {
      lock (this)
      {
        if (online && !intern)
        {
          Lsl32.LslRefreshListDestroy(rlb);
          Lsl32.OfflineH(ocb);
          Lsl32.OcbClose(ocb);
        }
        Init();
      }
    }
    
    /// <summary>
    /// Derived from the connection string's hash, so two ports with the same string give the same
    /// id; 0 when no connection string is set.
    /// </summary>
    public int GetID()
    {
      if (connection_string != null)
      {
        return connection_string.GetHashCode();
      }
      return 0;
    }

    /// <summary>
    /// A local port gets a local marker instead of a lookup. On every failure dst is a fresh
    /// default value.
    /// </summary>
    public bool GetVarInfo(out SRLVarInfo dst, byte[] varname)
    {
      if (online && !error)
      {
        dst = new SRLVarInfo();
        if (intern)
        {
          dst.SetLocal();
          return true;
        }
        else
        {
          if (Lsl32.LslRefreshListGetVarInfo(rlb, varname, ref dst))
          {
            return true;
          }
        }
      }
      dst = new SRLVarInfo();
      return false;
    }

    /// <summary>
    /// Either asks the controller to run the server's read method or reads 4 bytes directly at
    /// dwAddr plus 4.
    /// </summary>
    public bool ServerRead(out uint value, SRLVarInfo lasalid, bool call_read_method)
    {
      if (online && !error && !intern)
      {
        if (lasalid.IsValid())
        {
          if (call_read_method)
          {
            return Lsl32.CallReadMethodOfServerH(ocb, out value, lasalid.dwAddr);
          }
          else
          {
            return Lsl32.GetDataH(ocb, out value, lasalid.dwAddr + 4, 4);  
          }
        }
      }
      value = 0;
      return false;
    }

    public bool ServerListRead(out uint[] value, uint[] lasalid, uint no, bool call_read_method)
    {
      if (online && !error && !intern)
      {
        // Requests of more than 60 entries are refused without a call; the write list below allows
        // at most 30.
        if (lasalid != null && no <= 60)
        {
          if (call_read_method)
          {
            return Lsl32.CallReadMethodOfServerListH(ocb, out value, lasalid, no);
          }
          else
          {
            return Lsl32.CallReadMethodOfServerListH(ocb, out value, lasalid, no);
          }
        }
      }
      value = null;
      return false;
    }

    public bool ServerListWrite(uint[] lasalid, uint[] value, uint no)
    {
      if (online && !error && !intern)
      {
        if ((lasalid != null) && (no <= 30))
        {
          return Lsl32.CallWriteMethodOfServerListH(ocb, lasalid, value, no);
        }
      }
      return false;
    }

    public bool ServerWrite(uint value, SRLVarInfo lasalid, out bool modified_write)
    {
      if (online && !error && !intern)
      {
        if (lasalid.IsValid())
        {
          return Lsl32.CallWriteMethodOfServerH(ocb, value, lasalid.dwAddr, out modified_write);
        }
      }
      modified_write = false;
      return false;
    }
    
    public bool StringRead(out string text, SRLVarInfo lasalid)
    {
      if (online && !error && !intern)
      {
        if (lasalid.IsValid())
        {
          return Lsl32.ReadStringH(ocb, out text, lasalid.dwAddr);
        }
      }
      // A failed read returns the text "???" together with false.
      text = "???";
      return false;
    }
    
    public bool StringWrite(string text, SRLVarInfo lasalid, bool unicode)
    {
      if (online && !error && !intern)
      {
        if (lasalid.IsValid())
        {
          // unicode selects the U2 text format, otherwise U1.
          return Lsl32.WriteStringH(ocb, lasalid.dwAddr, text, (unicode) ? CpTextFormat.U2 : CpTextFormat.U1);
        }
      }
      return false;
    }

    /// <summary>
    /// Both streams have to be DataStream instances or the casts throw InvalidCastException. A
    /// command whose LASAL id is 0 is not sent.
    /// </summary>
    public bool Execute(IRESULT_Stream rx, ICMD_Stream tx)
    {
      if (online && !error && !intern)
      {
        if (tx.GetLasalID() != 0)
        {
          return Lsl32.ExecIprH(ocb, ((DataStream)tx).GetData(), ((DataStream)rx).GetData(), rx.GetSize());
        }
      }
      return false;
    }

    public bool Execute(IRESULT_Stream rx, byte[] tx)
    {
      if (online && !error && !intern)
      {
        return Lsl32.ExecIprH(ocb, tx, ((DataStream)rx).GetData(), rx.GetSize());
      }
      return false;
    }

    public bool IsExternConnected()
    {
      if (!intern && !error && online)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Acts only while in error on an external connection; otherwise it returns true with both
    /// flags false. If the last state read failed, a successful ping takes the port offline and
    /// sets restart so the caller can connect again, while a failed ping returns false and leaves
    /// error set.
    /// </summary>
    public bool TryToReconnect(out bool restart, out bool reconnect)
    {
      restart = false;
      reconnect = false;

      if (online && !intern && error)
      {
        bool check_alive = true;
        if (PlcState == CpState.Unshiftable)
        {
          int ret = Lsl32.LslPing(connection_string, 1000, null);
          if ( ret == 0)
          {
            Offline();
            restart = true;
            return true;
          }
          check_alive = false;
        }
        
        if (check_alive)
        {
          // error is cleared so KeepAlive actually queries the CPU. Success needs errorcnt back at
          // 0, meaning a running state was read, and then sets both reconnect and restart;
          // otherwise error is raised again.
          error = false;
          if (KeepAlive() && (errorcnt == 0))
          {
            uint crc = Lsl32.GetDescCrc(ocb);
            reconnect = true;
            if (PlcCrc == crc)
            {
              restart = true;
            }
            else
            {
              restart = true;
            }
            return true;
          }
          else
          {
            error = true;
          }
        }
        return false;
      }
      return true;
    }

    public void SendVisuReady()
    {
      if (IsExternConnected() && (PlcLoaderVersion >= 0x225C))
      {
        Lsl32.SendVisuReadyH(ocb);
      }
    }

    public bool ResetPlc()
    {
      if (IsExternConnected())
      {
        return Lsl32.SetCommandH(ocb, (byte)CpCommand.Reset);
      }
      return false;
    }

    public bool RestartPlc()
    {
      if (IsExternConnected())
      {
        return Lsl32.SetCommandH(ocb, (byte)CpCommand.Start);
      }
      return false;
    }

    /// <summary>
    /// Prefers the 4-byte global _RTOSVERSION read through the refresh list, reinterpreting its
    /// bytes as a uint in the host's byte order. If that read fails, it asks the channel directly.
    /// </summary>
    public unsafe uint GetLasalOsVersion()
    {
      if (IsExternConnected())
      {
        byte[] reply = GetGlobalData("_RTOSVERSION", 4);
        
        if ((reply != null) && (reply.Length >= 4))
        {
          fixed (byte* ptr = &reply[0])
          {
            return *((uint*)ptr);
          }
        }
        // fallback
        return (uint)Lsl32.GetLasalOsVersion(ocb);
      }
      return 0;
    }

    public ProjectInfo GetLasalProjectInfo()
    {
      if (IsExternConnected())
      {
        return Lsl32.GetProjectInfo(ocb);
      }
      return null;
    }

    /// <summary>
    /// Looks up the variable by name in the refresh list and copies size bytes of its data. Returns
    /// null if either step fails or there is no external connection.
    /// </summary>
    public byte[] GetGlobalData(string name, uint size)
    {
      if (IsExternConnected())
      {
        SRLVarInfo sRLVar = new SRLVarInfo();

        if (Lsl32.LslRefreshListGetVarInfo(rlb, name, ref sRLVar))
        {
          byte[] data = new byte[size];
          if (Lsl32.LslRefreshListGetData(rlb, ref sRLVar, data, (int)size))
          {
            return data;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Returns one value per requested address in a new array of dwCount entries, or null on
    /// failure.
    /// </summary>
    public uint[] GetDataListSpecial(uint[] pAddr, uint[] pLen, uint dwCount)
    {
      if (IsExternConnected())
      {
        uint[] anzahl = new uint[dwCount];

        if (anzahl != null)
        {
          if (Lsl32.LslGetDataListSpecialH(ocb, dwCount, pAddr, pLen, anzahl))
          {
            return anzahl;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Starts a controller-side directory search. The name comes back as bytes in a 512-byte buffer
    /// and is converted with StrCpy, and a negative handle counts as no match. FindNext continues
    /// the same search on the channel and FindClose ends it.
    /// </summary>
    public bool FindFirst(string namePattern, DDeAttribute include_mask, DDeAttribute exclude_mask, out ILasalDDeInfo info)
    {
      if (IsExternConnected())
      {
        _DDE_INFO ddinfo = new _DDE_INFO();
        byte[] fname = new byte[512];
        int phandle;

        if (Lsl32.LslFindFirstH(ocb, namePattern, include_mask, exclude_mask, out phandle, ref ddinfo, fname, (uint)fname.Length))
        {
          if (phandle >= 0)
          {
            string n;

            LasalStringLib.StrCpy(out n, fname);
            
            info = new LasalDDeInfo(n, ddinfo.CreateDateTime, ddinfo.ModifDateTime, ddinfo.FileSize, ddinfo.Attributes, project);
            return true;
          }
        }
      }
      info = null;
      return false;
    }

    public bool FindNext(out ILasalDDeInfo info)
    {
      if (IsExternConnected())
      {
        _DDE_INFO ddinfo = new _DDE_INFO();
        byte[] fname = new byte[300];
        int phandle;

        if (Lsl32.LslFindNextH(ocb, out phandle, ref ddinfo, fname, (uint)fname.Length))
        {
          if (phandle >= 0)
          {
            string n;
            LasalStringLib.StrCpy(out n, fname);
            info = new LasalDDeInfo(n, ddinfo.CreateDateTime, ddinfo.ModifDateTime, ddinfo.FileSize, ddinfo.Attributes, project);
            return true;
          }
        }
      }
      info = null;
      return false;
    }

    public bool FindClose()
    {
      int ret;

      if (IsExternConnected())
      {
        return Lsl32.LslFindCloseH(ocb, out ret);
      }
      return false;
    }

    /// <summary>
    /// Each nonzero slot i in the reply marks drive letter 'A' plus i. The letters are packed to
    /// the front of buf in place, which works because j never passes i; e.g. slots 0 and 2 set give
    /// {'A','C'}.
    /// </summary>
    public bool GetDriveList(out char[] list)
    {
      if (IsExternConnected())
      {
        uint[] buf = new uint[256];
        int result;
  
        if (Lsl32.LslGetDriveListShortH(ocb, buf, (uint)buf.Length, 1, out result) && (result >= 0))
        {
          int i;
          int j = 0;
          for (i = 0; i < buf.Length; i++)
          {
            if (buf[i] != 0)
            {
              buf[j] = (uint)('A' + i);
              j++;
            }
          }
          list = new char[j];
          for (i = 0; i < j; i++)
          {
            list[i] = (char)buf[i];
          }
          return true;
        }
      }
      list = null;
      return false;
    }

    private bool DeleteSingleFile(string dpne)
    {
      int ret;

      if (Lsl32.LslFileDeleteH(ocb, dpne, 0, out ret) && (ret >= 0))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// With one match, dpne itself is deleted. With several, dpne is treated as a pattern whose
    /// last path segment is replaced by each match's name, e.g. C:\LOG\*.TXT gives C:\LOG\A.TXT.
    /// Matches are deleted from last to first while the remaining count goes to the progress
    /// callback. Labels and subdirectories are skipped, and failed single deletes still leave the
    /// result true.
    /// </summary>
    public bool DeleteFile(string dpne, ProgressInPercentDelegate progress)
    {
      ILasalDDeInfo[] dinfos;
      int anzahl;

      if (IsExternConnected() && ReadDirectory(out anzahl, out dinfos, dpne, DDeAttribute.LabelName | DDeAttribute.Subdirectory))
      {
        if (anzahl == 1)
        {
          return DeleteSingleFile(dpne);
        }
        else if (anzahl > 0)
        {
          string p = dpne.Remove(dpne.LastIndexOf('\\'));
          ProgressFileTransfer pft = new ProgressFileTransfer(progress);
          p = p + '\\';
          while (anzahl > 0)
          {
            pft.DllCallback((uint)anzahl);
            anzahl--;
            ILasalDDeInfo info = dinfos[anzahl];
            if ((info != null) && (info.Name != null))
            {
              DeleteSingleFile(p + info.Name);
            }
          }
          if (pft != null)
          {
            pft.Finish();
          }
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Collects search results whose attributes share no bit with exclude_attrib. The array grows
    /// by 100 slots whenever it fills, so one free slot always remains, and anzahl gives how many
    /// slots are used. The search is closed only when FindFirst succeeded.
    /// </summary>
    private bool ReadDirectory(out int anzahl, out ILasalDDeInfo[] list, string dpne, DDeAttribute exclude_attrib)
    {
      list = null;
      anzahl = 0;
      ILasalDDeInfo info;

      if (FindFirst(dpne, DDeAttribute.None, DDeAttribute.None, out info))
      {
        list = new ILasalDDeInfo[100];

        do
        {
          if ((info.Attribute & exclude_attrib) == 0)
          {
            list[anzahl] = info;
            anzahl++;
            if (anzahl == list.Length)
            {
              ILasalDDeInfo[] temp = new ILasalDDeInfo[(list.Length + 100)];
              for (int i = 0; i < list.Length; i++)
              {
                temp[i] = list[i];
              }
              list = temp;
            }
          }
        }
        while (FindNext(out info));
        FindClose();
        return true;
      }
      return false;
    }

    private bool DeleteEmptyDirectory(string dp)
    {
      int ret;

      if (Lsl32.LslFileDeleteH(ocb, dp, 1, out ret) && (ret >= 0))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Deletes a directory tree depth first: lists everything under dp, recurses into
    /// subdirectories except . and .., deletes files, then removes dp itself with the third
    /// argument set to 1. Progress is reported only for the top level, and the result is always
    /// true.
    /// </summary>
    private bool DeleteDirectorySub(string dp, ProgressInPercentDelegate progress)
    {
      ILasalDDeInfo[] dinfos;
      int anzahl;

      if (!dp.EndsWith("\\"))
      {
        dp = dp + '\\';
      }
      if (ReadDirectory(out anzahl, out dinfos, dp + "*.*", DDeAttribute.LabelName))
      {
        ProgressFileTransfer pft = null;
        if ((progress != null) && (anzahl > 0))
        {
          pft = new ProgressFileTransfer(progress);
        }

        while (anzahl > 0)
        {
          if (pft != null)
          {
            pft.DllCallback((uint)anzahl);
          }
          anzahl--;
          ILasalDDeInfo info = dinfos[anzahl];

          if ((info != null) && (info.Name != null))
          {
            string n = dp + info.Name;
            if ((info.Attribute & DDeAttribute.Subdirectory) != 0)
            {
              if (!info.Name.Equals(".") && !info.Name.Equals(".."))
              {
                DeleteDirectorySub(n, null);
              }
            }
            else
            {
              DeleteSingleFile(n);
            }
          }
        }
        if (pft != null)
        {
          pft.Finish();
        }
      }
      // Runs even when listing fails, so removal of dp is still attempted.
      DeleteEmptyDirectory(dp);
      return true;
    }

    public bool DeleteDirectory(string dp, ProgressInPercentDelegate progress)
    {
      return IsExternConnected() && DeleteDirectorySub(dp, progress);
    }

    public bool MakeDirectory(string dp)
    {
      if (IsExternConnected())
      {
        // The mkdir command's result is not checked; whenever connected, the method returns true.
        Lsl32.ServiceProviderH(ocb, "EXEC mkdir " + dp);
        return true;
      }
      return false;
    }

    public bool CopyFile(string dpne_src, string dpne_dst, ProgressInPercentDelegate progress)
    {
      if (IsExternConnected())
      {
        bool ret;
        // The copy is one blocking call, so the progress object gets one fixed report and then
        // finishes. CopyDirectory differs only in passing true as the last argument.
        ProgressFileTransfer pft = new ProgressFileTransfer(progress);
        pft.DllCallback(0x64);
        ret = Lsl32.LslFileCopyH(ocb, dpne_src, dpne_dst, false);
        pft.Finish();
        return ret;
      }
      return false;
    }

    public bool CopyDirectory(string dp_src, string dp_dst, ProgressInPercentDelegate progress)
    {
      if (IsExternConnected())
      {
        bool ret;
        ProgressFileTransfer pft = new ProgressFileTransfer(progress);
        pft.DllCallback(0x64);
        ret = Lsl32.LslFileCopyH(ocb, dp_src, dp_dst, true);
        pft.Finish();
        return ret;
      }
      return false;
    }

    public bool GetDiskSpace(string drive, out ulong disc_space, out ulong free_space)
    {
      uint total, spd, spc, bps;
      int ret;

      // Each product is taken in 64 bits because total is widened to ulong before multiplying:
      // free is total*spd*bps and disc is total*spd*spc.
      if (IsExternConnected() && Lsl32.LslGetDiskSpaceH(ocb, drive, out total, out spd, out spc, out bps, 0, out ret) && (ret >= 0))
      {
        free_space = (ulong)total * spd * bps;
        disc_space = (ulong)total * spd * spc;
        return true;
      }
      free_space = 0;
      disc_space = 0;
      return false;
    }

    public bool RenameFileOrDirectory(string dpne_src, string dpne_dst)
    {
      int ret;

      if (IsExternConnected() && Lsl32.LslRenameFileDirH(ocb, dpne_src, dpne_dst, 0, out ret) && (ret >= 0))
      {
        return true;
      }
      return false;
    }

    public bool SendFileToPlc(string dpne, byte[] src, DDeAttribute attribut, ProgressInPercentDelegate progress)
    {
      if ((src != null) && (src.Length > 0) && IsExternConnected())
      {
        ProgressFileTransfer pft = new ProgressFileTransfer(progress);
        bool ret = Lsl32.FileSaveH(ocb, dpne, src, (uint)src.Length, pft.GetDllCallback(), attribut);
        pft.Finish();
        return ret;
      }
      return false;
    }

    /// <summary>
    /// The buffer is sized from GetFileInfo and read from offset 0. After a failed read, progress
    /// still finishes and null is returned.
    /// </summary>
    public byte[] LoadFileFromPlc(string dpne, ProgressInPercentDelegate progress)
    {
      uint size;
      uint ctime, mtime;
      DDeAttribute atribut;
      if (IsExternConnected() && (GetFileInfo(out size, out ctime, out mtime, out atribut, dpne)))
      {
        byte[] data = new byte[size];
        ProgressFileTransfer pft = new ProgressFileTransfer(progress);

        if (!Lsl32.FileLoadH(ocb, data, dpne, size, pft.GetDllCallback(), 0))
        {
          data = null;
        }
        pft.Finish();
        return data;
      }
      return null;
    }

    /// <summary>
    /// Like LoadFileFromPlc, but with a caller-given length and offset and no file info query.
    /// </summary>
    public byte[] LoadFilePartFromPlc(string dpne, uint offset, uint length, ProgressInPercentDelegate progress)
    {
      if (IsExternConnected())
      {
        byte[] data = new byte[length];
        ProgressFileTransfer pft = new ProgressFileTransfer(progress);

        if (!Lsl32.FileLoadH(ocb, data, dpne, length, pft.GetDllCallback(), offset))
        {
          data = null;
        }
        pft.Finish();
        return data;
      }
      return null;
    }

    /// <summary>
    /// Stops the CPU with Reset, downloads the project with progress and links modules. It then
    /// polls the CPU state until Stop (success), _AW_lobing_project_single (failure) or
    /// timeout_in_ms passes (failure). Only on success is the project saved and the CPU started
    /// again, and the result is that Start command's.
    /// </summary>
    public bool SendProjectToPlc(string project_name, byte[] single_lob_data, uint timeout_in_ms, ProgressInPercentDelegate progress)
    {
      bool ret = false;

      if (!intern && online && !error)
      {
        if (Lsl32.SetCommandH(ocb, (byte)CpCommand.Reset))
        {
          Sleep(100);

          ProgressFileTransfer pft = new ProgressFileTransfer(progress);

          Lsl32.LslLoadProjectSingleObjFileH(ocb, project_name, single_lob_data, pft.GetDllCallback());
          Sleep(200);
          pft.Finish();

          Lsl32.LinkModulesH(ocb);

          // Milliseconds are converted to 100 ns ticks, e.g. 5000 ms is 50,000,000 ticks.
          long timet = ((long)timeout_in_ms * 10000);
          long stc = DateTime.Now.Ticks;
          bool test = true;
          CpState cpstate;
          do
          {
            Lsl32.GetCpuStatusH(ocb, out cpstate);
            if ((cpstate == CpState._AW_lobing_project_single) || (cpstate == CpState.Stop))
            {
              test = false;
              ret = (cpstate != CpState._AW_lobing_project_single);
            }
            else if ((DateTime.Now.Ticks - stc) >= timet)
            {
              test = false;
            }
          }
          while (test);

          if (ret)
          {
            Lsl32.LslSaveH(ocb);
            Sleep(500);
            ret = Lsl32.SetCommandH(ocb, (byte)CpCommand.Start);
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// Stops the CPU, downloads the operating system image from file_name and boots it, with short
    /// pauses between steps; false if any step fails.
    /// </summary>
    public bool SendOpSysToPlc(string file_name)
    {
      if (Lsl32.SetCommandH(ocb, (byte)CpCommand.Reset))
      {
        Sleep(200);
        if (Lsl32.LslDownloadOSH(ocb, file_name, null, null))
        {
          Sleep(200);
          return Lsl32.LslBootOSImageH(ocb);
        }
      }
      return false;
    }
    
  }
}
