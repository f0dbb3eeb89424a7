// Stand-in for the functions of the PLC communication library OnlineEvnofen.Lasal32 (not in the
// repository). Only the functions the runtime's LasalOnlinePort calls, working against the
// in-memory SimulatedPlc of the connection string (no network). A channel (ocb) is bound to a PLC
// by OnlineH, a refresh list (rlb) by LslRefreshListCreateExt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace OnlineEvnofen.Lasal32
{
  public static class Lasal32
  {
    private class Channel
    {
      public SimulatedPlc Plc;
      public List<SimFileSystem.Entry> Found;
      public int FoundIndex;
    }

    internal class RefreshList
    {
      private class Entry
      {
        public uint VarNo;
        public uint Addr;
        public uint Last;
      }

      public SimulatedPlc Plc;
      public CB_RLADD_FUNCTYPE Callback;
      public uint CallbackData;
      private readonly List<Entry>[] lists = { new List<Entry>(), new List<Entry>() };
      private readonly bool[] started = new bool[2];

      private static int Index(CpReflist list)
      {
        return (list == CpReflist.Dynamic) ? 0 : 1;
      }

      /// <summary>A change is reported against the value the variable has when it is added.</summary>
      public void Add(uint varno, SimulatedPlc.Variable v, CpReflist list)
      {
        lock (this)
        {
          lists[Index(list)].Add(new Entry() { VarNo = varno, Addr = v.Addr, Last = v.Reported });
        }
      }

      public void Start(CpReflist list)
      {
        lock (this)
        {
          started[Index(list)] = true;
        }
      }

      public void Clear(CpReflist list)
      {
        lock (this)
        {
          lists[Index(list)].Clear();
          started[Index(list)] = false;
        }
      }

      private List<Entry> Snapshot(int i)
      {
        lock (this)
        {
          return started[i] ? new List<Entry>(lists[i]) : new List<Entry>();
        }
      }

      public void Report(SimulatedPlc.Variable v)
      {
        for (int i = 0; i < 2; i++)
        {
          foreach (Entry e in Snapshot(i))
          {
            if (e.Addr == v.Addr)
            {
              Report(e, v);
            }
          }
        }
      }

      private void Report(Entry e, SimulatedPlc.Variable v)
      {
        uint value = v.Reported;
        lock (this)
        {
          if (e.Last == value)
          {
            return;
          }
          e.Last = value;
        }
        if (Callback != null)
        {
          Callback(CallbackData, e.Addr, e.VarNo, (int)value);
        }
      }
    }

    private static readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
    private static readonly Dictionary<int, RefreshList> refreshLists = new Dictionary<int, RefreshList>();
    private static int nextHandle = 1;

    private static Channel GetChannel(int ocb)
    {
      lock (channels)
      {
        Channel c;
        channels.TryGetValue(ocb, out c);
        return c;
      }
    }

    /// <summary>The PLC of an online channel, null when offline or unreachable.</summary>
    private static SimulatedPlc Plc(int ocb)
    {
      Channel c = GetChannel(ocb);
      return (c != null && c.Plc != null && c.Plc.Reachable) ? c.Plc : null;
    }

    private static RefreshList GetList(int rlb)
    {
      lock (refreshLists)
      {
        RefreshList r;
        refreshLists.TryGetValue(rlb, out r);
        return (r != null && r.Plc.Reachable) ? r : null;
      }
    }

    private static string ToName(byte[] name)
    {
      if (name == null)
      {
        return null;
      }
      int len = Array.IndexOf(name, (byte)0);
      return Encoding.Latin1.GetString(name, 0, len < 0 ? name.Length : len);
    }

    // ---------------------------------------------------------------- channel, state

    public static int OcbOpen()
    {
      lock (channels)
      {
        int h = nextHandle++;
        channels.Add(h, new Channel());
        return h;
      }
    }

    public static bool OcbClose(int ocb)
    {
      lock (channels)
      {
        return channels.Remove(ocb);
      }
    }

    public static int LslPing(string connection, uint timeout_ms, byte[] reserved)
    {
      return SimulatedPlc.Get(connection).Reachable ? 0 : -1;
    }

    /// <summary>Binds the channel to the PLC; a PLC still initialising is put in Run.</summary>
    public static bool OnlineH(int ocb, string connection, uint p1, uint p2, uint p3, uint p4)
    {
      Channel c = GetChannel(ocb);
      SimulatedPlc plc = SimulatedPlc.Get(connection);
      if (c == null || !plc.Reachable)
      {
        return false;
      }
      c.Plc = plc;
      if (plc.State == CpState.Init)
      {
        plc.State = CpState.Run;
      }
      return true;
    }

    public static bool OfflineH(int ocb)
    {
      Channel c = GetChannel(ocb);
      if (c == null || c.Plc == null)
      {
        return false;
      }
      c.Plc = null;
      return true;
    }

    /// <summary>"EXEC set ip onltimeout n" and "EXEC mkdir dir".</summary>
    public static bool ServiceProviderH(int ocb, string command)
    {
      SimulatedPlc plc = Plc(ocb);
      if (plc == null || command == null)
      {
        return false;
      }
      const string timeout = "EXEC set ip onltimeout ";
      const string mkdir = "EXEC mkdir ";
      if (command.StartsWith(timeout, StringComparison.OrdinalIgnoreCase))
      {
        int t;
        if (int.TryParse(command.Substring(timeout.Length).Trim(), out t))
        {
          plc.AliveTimeout = t;
          return true;
        }
        return false;
      }
      if (command.StartsWith(mkdir, StringComparison.OrdinalIgnoreCase))
      {
        return plc.Files.MakeDirectory(command.Substring(mkdir.Length).Trim());
      }
      return false;
    }

    public static bool GetCpuStatusH(int ocb, out CpState state)
    {
      SimulatedPlc plc = Plc(ocb);
      state = (plc != null) ? plc.State : CpState.Unshiftable;
      return plc != null;
    }

    /// <summary>Reset stops the PLC, Start runs it.</summary>
    public static bool SetCommandH(int ocb, byte command)
    {
      SimulatedPlc plc = Plc(ocb);
      if (plc == null)
      {
        return false;
      }
      switch ((CpCommand)command)
      {
        case CpCommand.Reset:
          plc.State = CpState.Stop;
          return true;
        case CpCommand.Start:
          plc.State = CpState.Run;
          return true;
      }
      return false;
    }

    public static uint GetDescCrc(int ocb)
    {
      SimulatedPlc plc = Plc(ocb);
      return (plc != null) ? plc.GetDescriptorCrc() : 0;
    }

    public static uint GetLoaderVersion(int ocb)
    {
      SimulatedPlc plc = Plc(ocb);
      return (plc != null) ? plc.LoaderVersion : 0;
    }

    public static int GetLasalOsVersion(int ocb)
    {
      SimulatedPlc plc = Plc(ocb);
      return (plc != null) ? plc.OsVersion : 0;
    }

    public static ProjectInfo GetProjectInfo(int ocb)
    {
      return (Plc(ocb) != null) ? new ProjectInfo() : null;
    }

    public static bool SendVisuReadyH(int ocb)
    {
      SimulatedPlc plc = Plc(ocb);
      if (plc == null)
      {
        return false;
      }
      plc.VisuReady = true;
      return true;
    }

    // ---------------------------------------------------------------- refresh lists

    public static int LslRefreshListCreateExt(string connection, uint p1, uint p2, uint p3, byte[] reserved, CB_RLADD_FUNCTYPE callback, uint callbackData, uint timeout_ms)
    {
      SimulatedPlc plc = SimulatedPlc.Get(connection);
      if (!plc.Reachable)
      {
        return 0;
      }
      RefreshList list = new RefreshList() { Plc = plc, Callback = callback, CallbackData = callbackData };
      int h;
      lock (channels)
      {
        h = nextHandle++;
      }
      lock (refreshLists)
      {
        refreshLists.Add(h, list);
      }
      plc.AddRefreshList(list);
      return h;
    }

    public static bool LslRefreshListDestroy(int rlb)
    {
      RefreshList list;
      lock (refreshLists)
      {
        if (!refreshLists.TryGetValue(rlb, out list))
        {
          return false;
        }
        refreshLists.Remove(rlb);
      }
      list.Plc.RemoveRefreshList(list);
      return true;
    }

    public static bool LslRefreshListAdd(int rlb, ref SRLVarInfo info, uint varno, uint reftime, CpReflist reflist)
    {
      RefreshList list = GetList(rlb);
      SimulatedPlc.Variable v = (list != null) ? list.Plc.Find(info.dwAddr) : null;
      if (v == null)
      {
        return false;
      }
      list.Add(varno, v, reflist);
      return true;
    }

    public static bool LslRefreshListStart(int rlb, CpReflist reflist)
    {
      RefreshList list = GetList(rlb);
      if (list == null)
      {
        return false;
      }
      list.Start(reflist);
      return true;
    }

    public static bool LslRefreshListClear(int rlb, CpReflist reflist)
    {
      RefreshList list = GetList(rlb);
      if (list == null)
      {
        return false;
      }
      list.Clear(reflist);
      return true;
    }

    public static bool LslRefreshListGetVarInfo(int rlb, byte[] name, ref SRLVarInfo info)
    {
      return LslRefreshListGetVarInfo(rlb, ToName(name), ref info);
    }

    /// <summary>Resolves a label; an unknown one is created (value 0).</summary>
    public static bool LslRefreshListGetVarInfo(int rlb, string name, ref SRLVarInfo info)
    {
      RefreshList list = GetList(rlb);
      if (list == null || string.IsNullOrEmpty(name))
      {
        return false;
      }
      info.dwAddr = list.Plc.Find(name, true).Addr;
      info.dwSize = 4;
      info.dwType = 0;
      return true;
    }

    public static bool LslRefreshListGetData(int rlb, ref SRLVarInfo info, byte[] data, int size)
    {
      RefreshList list = GetList(rlb);
      SimulatedPlc.Variable v = (list != null) ? list.Plc.Find(info.dwAddr) : null;
      if (v == null || data == null || size < 0 || size > data.Length)
      {
        return false;
      }
      byte[] value = BitConverter.GetBytes(v.Value);
      Array.Clear(data, 0, size);
      Array.Copy(value, data, Math.Min(size, value.Length));
      return true;
    }

    // ---------------------------------------------------------------- values

    public static bool CallReadMethodOfServerH(int ocb, out uint value, uint addr)
    {
      SimulatedPlc plc = Plc(ocb);
      SimulatedPlc.Variable v = (plc != null) ? plc.Find(addr) : null;
      value = (v != null) ? v.Value : 0;
      return v != null;
    }

    public static bool GetDataH(int ocb, out uint value, uint addr, uint len)
    {
      SimulatedPlc plc = Plc(ocb);
      value = 0;
      return plc != null && plc.ReadMemory(addr, len, out value);
    }

    public static bool CallWriteMethodOfServerH(int ocb, uint value, uint addr, out bool modified)
    {
      SimulatedPlc plc = Plc(ocb);
      modified = false;
      return plc != null && plc.WriteByMethod(addr, value, out modified);
    }

    public static bool CallReadMethodOfServerListH(int ocb, out uint[] values, uint[] addrs, uint no)
    {
      values = null;
      if (addrs == null || no > addrs.Length)
      {
        return false;
      }
      uint[] res = new uint[no];
      for (uint i = 0; i < no; i++)
      {
        if (!CallReadMethodOfServerH(ocb, out res[i], addrs[i]))
        {
          return false;
        }
      }
      values = res;
      return true;
    }

    public static bool CallWriteMethodOfServerListH(int ocb, uint[] addrs, uint[] values, uint no)
    {
      if (addrs == null || values == null || no > addrs.Length || no > values.Length)
      {
        return false;
      }
      bool ok = true;
      for (uint i = 0; i < no; i++)
      {
        bool modified;
        ok &= CallWriteMethodOfServerH(ocb, values[i], addrs[i], out modified);
      }
      return ok;
    }

    public static bool ReadStringH(int ocb, out string text, uint addr)
    {
      SimulatedPlc plc = Plc(ocb);
      SimulatedPlc.Variable v = (plc != null) ? plc.Find(addr) : null;
      text = (v != null) ? v.Text : null;
      return v != null;
    }

    public static bool WriteStringH(int ocb, uint addr, string text, CpTextFormat format)
    {
      SimulatedPlc plc = Plc(ocb);
      return plc != null && plc.WriteString(addr, text, format);
    }

    /// <summary>Reads the value cells at pAddr[i] (pLen[i] bytes each) into result.</summary>
    public static bool LslGetDataListSpecialH(int ocb, uint count, uint[] pAddr, uint[] pLen, uint[] result)
    {
      SimulatedPlc plc = Plc(ocb);
      if (plc == null || pAddr == null || pLen == null || result == null || count > pAddr.Length || count > pLen.Length || count > result.Length)
      {
        return false;
      }
      for (uint i = 0; i < count; i++)
      {
        if (!plc.ReadMemory(pAddr[i], pLen[i], out result[i]))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Calls the method a command frame names ([u16 length][u32 lasal id][u16 function][data]) and
    /// writes the reply ([u16 length][payload]) into rx. Fails without a registered method.
    /// </summary>
    public static bool ExecIprH(int ocb, byte[] tx, byte[] rx, uint rxsize)
    {
      SimulatedPlc plc = Plc(ocb);
      if (plc == null || tx == null || rx == null || tx.Length < ICMD_Stream.HeaderSize)
      {
        return false;
      }
      uint len = (uint)(tx[0] | (tx[1] << 8));
      if (len < ICMD_Stream.HeaderSize || len > tx.Length)
      {
        return false;
      }
      uint lasalid = BitConverter.ToUInt32(tx, 2);
      uint function = BitConverter.ToUInt16(tx, 6);
      SimMethodHandler handler = plc.GetMethod(lasalid, function);
      if (handler == null)
      {
        return false;
      }
      byte[] request = new byte[len - ICMD_Stream.HeaderSize];
      Array.Copy(tx, ICMD_Stream.HeaderSize, request, 0, request.Length);
      byte[] reply = handler(request);
      if (reply == null || reply.Length + 2 > Math.Min(rxsize, (uint)rx.Length) || reply.Length + 2 > 0xFFFF)
      {
        return false;
      }
      DataStream.Put16(rx, 0, (uint)(reply.Length + 2));
      Array.Copy(reply, 0, rx, 2, reply.Length);
      return true;
    }

    // ---------------------------------------------------------------- files

    private static void Fill(SimFileSystem.Entry e, ref _DDE_INFO info, byte[] fname, uint fnamelen)
    {
      info.CreateDateTime = e.Created;
      info.ModifDateTime = e.Modified;
      info.FileSize = (uint)e.Data.Length;
      info.Attributes = e.Attributes;
      if (fname != null)
      {
        uint max = Math.Min(fnamelen, (uint)fname.Length);
        Array.Clear(fname, 0, (int)max);
        byte[] n = Encoding.Latin1.GetBytes(e.Name);
        Array.Copy(n, fname, Math.Min(n.Length, (int)max - 1));
      }
    }

    /// <summary>
    /// Starts a directory search; entries with an attribute of exclude are left out (the include
    /// mask is not needed by this stand-in: every entry is found).
    /// </summary>
    public static bool LslFindFirstH(int ocb, string pattern, DDeAttribute include, DDeAttribute exclude, out int handle, ref _DDE_INFO info, byte[] fname, uint fnamelen)
    {
      handle = -1;
      SimulatedPlc plc = Plc(ocb);
      if (plc == null)
      {
        return false;
      }
      Channel c = GetChannel(ocb);
      c.Found = plc.Files.Find(pattern).FindAll(e => (e.Attributes & exclude) == 0);
      c.FoundIndex = 0;
      return LslFindNextH(ocb, out handle, ref info, fname, fnamelen);
    }

    public static bool LslFindNextH(int ocb, out int handle, ref _DDE_INFO info, byte[] fname, uint fnamelen)
    {
      handle = -1;
      Channel c = GetChannel(ocb);
      if (Plc(ocb) == null || c.Found == null || c.FoundIndex >= c.Found.Count)
      {
        return false;
      }
      Fill(c.Found[c.FoundIndex], ref info, fname, fnamelen);
      handle = c.FoundIndex;
      c.FoundIndex++;
      return true;
    }

    public static bool LslFindCloseH(int ocb, out int ret)
    {
      Channel c = GetChannel(ocb);
      ret = (c != null && c.Found != null) ? 0 : -1;
      if (c != null)
      {
        c.Found = null;
      }
      return ret == 0;
    }

    /// <summary>Slot i of buf is non-zero when drive 'A'+i exists; result is the count.</summary>
    public static bool LslGetDriveListShortH(int ocb, uint[] buf, uint len, uint mode, out int result)
    {
      result = -1;
      SimulatedPlc plc = Plc(ocb);
      if (plc == null || buf == null)
      {
        return false;
      }
      uint max = Math.Min(len, (uint)buf.Length);
      Array.Clear(buf, 0, (int)max);
      result = 0;
      foreach (string d in plc.Files.Drives())
      {
        uint i = (uint)(d[0] - 'A');
        if (i < max)
        {
          buf[i] = 1;
          result++;
        }
      }
      return true;
    }

    /// <summary>mode 0 deletes a file, 1 an empty directory.</summary>
    public static bool LslFileDeleteH(int ocb, string path, uint mode, out int ret)
    {
      SimulatedPlc plc = Plc(ocb);
      bool ok = plc != null && ((mode == 0) ? plc.Files.DeleteFile(path) : plc.Files.DeleteEmptyDirectory(path));
      ret = ok ? 0 : -1;
      return ok;
    }

    public static bool LslFileCopyH(int ocb, string src, string dst, bool directory)
    {
      SimulatedPlc plc = Plc(ocb);
      if (plc == null)
      {
        return false;
      }
      bool isFile = plc.Files.GetFile(src) != null;
      return (isFile != directory) && plc.Files.Transfer(src, dst, true);
    }

    public static bool LslRenameFileDirH(int ocb, string src, string dst, uint mode, out int ret)
    {
      SimulatedPlc plc = Plc(ocb);
      bool ok = plc != null && plc.Files.Transfer(src, dst, false);
      ret = ok ? 0 : -1;
      return ok;
    }

    /// <summary>
    /// Drive geometry in the form the runtime multiplies out: total * spd * spc is the capacity,
    /// total * spd * bps the free space (one unit of one byte each).
    /// </summary>
    public static bool LslGetDiskSpaceH(int ocb, string drive, out uint total, out uint spd, out uint spc, out uint bps, uint mode, out int ret)
    {
      SimulatedPlc plc = Plc(ocb);
      total = spd = spc = bps = 0;
      ret = -1;
      if (plc == null || drive == null || !new List<string>(plc.Files.Drives()).Contains(drive.TrimEnd('\\').ToUpperInvariant()))
      {
        return false;
      }
      total = 1;
      spd = 1;
      spc = (uint)SimFileSystem.Capacity;
      bps = (uint)(SimFileSystem.Capacity - Math.Min(SimFileSystem.Capacity, plc.Files.Used()));
      ret = 0;
      return true;
    }

    private static void Progress(CB_PROGRESS_FUNCTYPE cb, uint done, uint total)
    {
      if (cb != null)
      {
        cb(total == 0 ? 100 : (uint)((ulong)done * 100 / total));
      }
    }

    public static bool FileSaveH(int ocb, string dpne, byte[] src, uint len, CB_PROGRESS_FUNCTYPE cb, DDeAttribute attrib)
    {
      SimulatedPlc plc = Plc(ocb);
      if (plc == null || !plc.Files.Save(dpne, src, len, attrib))
      {
        return false;
      }
      Progress(cb, len, len);
      return true;
    }

    public static bool FileLoadH(int ocb, byte[] dst, string dpne, uint len, CB_PROGRESS_FUNCTYPE cb, uint offset)
    {
      SimulatedPlc plc = Plc(ocb);
      SimFileSystem.Entry e = (plc != null) ? plc.Files.GetFile(dpne) : null;
      if (e == null || dst == null || len > dst.Length || (ulong)offset + len > (ulong)e.Data.Length)
      {
        return false;
      }
      Array.Copy(e.Data, offset, dst, 0, len);
      Progress(cb, len, len);
      return true;
    }

    // ---------------------------------------------------------------- project, operating system

    /// <summary>Loads a project image into a stopped PLC; LinkModulesH makes it the project.</summary>
    public static bool LslLoadProjectSingleObjFileH(int ocb, string name, byte[] lob, CB_PROGRESS_FUNCTYPE cb)
    {
      SimulatedPlc plc = Plc(ocb);
      if (plc == null)
      {
        return false;
      }
      if (plc.State != CpState.Stop || lob == null || lob.Length == 0)
      {
        plc.State = CpState._AW_lobing_project_single;
        return false;
      }
      plc.PendingProject = (byte[])lob.Clone();
      plc.ProjectName = name;
      plc.State = CpState.LoaderWait;
      Progress(cb, 1, 1);
      return true;
    }

    public static bool LinkModulesH(int ocb)
    {
      SimulatedPlc plc = Plc(ocb);
      if (plc == null)
      {
        return false;
      }
      bool ok = plc.PendingProject != null && plc.State == CpState.LoaderWait;
      plc.State = ok ? CpState.Stop : CpState._AW_lobing_project_single;
      return ok;
    }

    /// <summary>Stores the linked project on the PLC's drive.</summary>
    public static bool LslSaveH(int ocb)
    {
      SimulatedPlc plc = Plc(ocb);
      return plc != null && plc.PendingProject != null && plc.Files.Save("C:\\" + (plc.ProjectName ?? "PROJECT") + ".LOB", plc.PendingProject, (uint)plc.PendingProject.Length, DDeAttribute.None);
    }

    /// <summary>Takes an operating system image from a file of this machine.</summary>
    public static bool LslDownloadOSH(int ocb, string file, CB_PROGRESS_FUNCTYPE cb, byte[] reserved)
    {
      SimulatedPlc plc = Plc(ocb);
      if (plc == null || plc.State != CpState.Stop || file == null || !File.Exists(file))
      {
        return false;
      }
      plc.OsImage = File.ReadAllBytes(file);
      Progress(cb, 1, 1);
      return true;
    }

    public static bool LslBootOSImageH(int ocb)
    {
      SimulatedPlc plc = Plc(ocb);
      if (plc == null || plc.OsImage == null)
      {
        return false;
      }
      plc.State = CpState.Run;
      return true;
    }
  }
}
