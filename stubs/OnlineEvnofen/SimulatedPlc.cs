// Stand-in for the PLC behind the communication library OnlineEvnofen.Lasal32 (the device and its
// library are not in the repository). A simulated PLC lives in memory, one per connection string;
// there is no network. It holds:
//  - a table of named variables (a name the runtime asks for gets an address and starts at 0), each
//    with a 32-bit value and a string; the value cell of a variable lies at its address + 4,
//  - the CPU state, a descriptor CRC computed from the variable table and a loader version,
//  - refresh lists that report changed values through the CB_RLADD_FUNCTYPE callback,
//  - object methods for ExecIprH, registered by (lasal id, function number); none are preset,
//  - an in-memory file system (drive C:).
// A host or a test drives it through the public members below.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace OnlineEvnofen.Lasal32
{
  /// <summary>
  /// A method of a PLC object: gets the parameter bytes of the command frame, returns the reply
  /// payload (parameter 0 first) or null when the call fails.
  /// </summary>
  public delegate byte[] SimMethodHandler(byte[] request);

  public sealed class SimulatedPlc
  {
    private static readonly Dictionary<string, SimulatedPlc> plcs = new Dictionary<string, SimulatedPlc>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The PLC a connection string names; the library appends options after ';', which do not
    /// select another PLC. Created on first use.
    /// </summary>
    public static SimulatedPlc Get(string connection)
    {
      string key = Key(connection);
      lock (plcs)
      {
        SimulatedPlc plc;
        if (!plcs.TryGetValue(key, out plc))
        {
          plc = new SimulatedPlc();
          plcs.Add(key, plc);
        }
        return plc;
      }
    }

    private static string Key(string connection)
    {
      if (connection == null)
      {
        return "";
      }
      int i = connection.IndexOf(';');
      return (i >= 0 ? connection.Substring(0, i) : connection).Trim();
    }

    internal class Variable
    {
      public string Name;
      public uint Addr;
      public uint Value;
      public string Text = "";
      public bool IsString;
      public uint TextChanges;

      /// <summary>
      /// What a refresh list reports: the value, for a string its change counter.
      /// </summary>
      public uint Reported { get { return IsString ? TextChanges : Value; } }
    }

    private readonly object sync = new object();
    private readonly Dictionary<string, Variable> byName = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<uint, Variable> byAddr = new Dictionary<uint, Variable>();
    private readonly Dictionary<ulong, SimMethodHandler> methods = new Dictionary<ulong, SimMethodHandler>();
    private readonly List<Lasal32.RefreshList> refreshLists = new List<Lasal32.RefreshList>();
    private uint nextAddr = 0x00100000;

    /// <summary>False makes the PLC answer no ping, login or status query.</summary>
    public bool Reachable { get; set; }
    public CpState State { get; set; }
    public uint LoaderVersion { get; set; }
    public int OsVersion { get; set; }
    public bool VisuReady { get; internal set; }
    public int AliveTimeout { get; internal set; }
    public string ProjectName { get; internal set; }
    internal byte[] PendingProject;
    internal byte[] OsImage;
    internal readonly SimFileSystem Files = new SimFileSystem();

    private SimulatedPlc()
    {
      Reachable = true;
      State = CpState.Init;
      LoaderVersion = 0x2250;
      OsVersion = 0x0100;
      SetValue("_RTOSVERSION", (uint)OsVersion);
    }

    // ---------------------------------------------------------------- variables

    internal Variable Find(string name, bool create)
    {
      lock (sync)
      {
        Variable v;
        if (!byName.TryGetValue(name, out v) && create)
        {
          v = new Variable();
          v.Name = name;
          v.Addr = nextAddr;
          nextAddr += 0x10;
          byName.Add(name, v);
          byAddr.Add(v.Addr, v);
        }
        return v;
      }
    }

    internal Variable Find(uint addr)
    {
      lock (sync)
      {
        Variable v;
        byAddr.TryGetValue(addr, out v);
        return v;
      }
    }

    /// <summary>Sets a value as the PLC program would; started refresh lists report it.</summary>
    public void SetValue(string name, uint value)
    {
      Variable v = Find(name, true);
      lock (sync)
      {
        v.Value = value;
      }
      Notify(v);
    }

    internal bool WriteByMethod(uint addr, uint value, out bool modified)
    {
      Variable v = Find(addr);
      modified = false;
      if (v == null)
      {
        return false;
      }
      lock (sync)
      {
        v.Value = value;
      }
      Notify(v);
      return true;
    }

    internal bool WriteString(uint addr, string text, CpTextFormat format)
    {
      Variable v = Find(addr);
      if (v == null)
      {
        return false;
      }
      text = text ?? "";
      if (format == CpTextFormat.U1)
      {
        // one byte per character
        StringBuilder sb = new StringBuilder(text.Length);
        foreach (char c in text)
        {
          sb.Append(c <= 0xFF ? c : '?');
        }
        text = sb.ToString();
      }
      lock (sync)
      {
        v.Text = text;
        v.IsString = true;
        v.TextChanges++;
      }
      Notify(v);
      return true;
    }

    /// <summary>
    /// Reads the value cell (address + 4) of a variable; len bytes of it (1..4).
    /// </summary>
    internal bool ReadMemory(uint addr, uint len, out uint value)
    {
      value = 0;
      Variable v = Find(addr - 4);
      if (v == null || len == 0 || len > 4)
      {
        return false;
      }
      value = (len == 4) ? v.Value : (v.Value & ((1u << (int)(8 * len)) - 1));
      return true;
    }

    /// <summary>
    /// CRC32 over the variable table (count, then name and address of each variable in address
    /// order).
    /// </summary>
    public uint GetDescriptorCrc()
    {
      List<byte> bytes = new List<byte>();
      lock (sync)
      {
        List<uint> addrs = new List<uint>(byAddr.Keys);
        addrs.Sort();
        bytes.AddRange(BitConverter.GetBytes((uint)addrs.Count));
        foreach (uint a in addrs)
        {
          bytes.AddRange(Encoding.ASCII.GetBytes(byAddr[a].Name.ToUpperInvariant()));
          bytes.AddRange(BitConverter.GetBytes(a));
        }
      }
      return Crc32(bytes.ToArray());
    }

    private static uint Crc32(byte[] data)
    {
      uint crc = 0xFFFFFFFF;
      foreach (byte b in data)
      {
        crc ^= b;
        for (int k = 0; k < 8; k++)
        {
          crc = ((crc & 1) != 0) ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
      }
      return ~crc;
    }

    // ---------------------------------------------------------------- refresh lists

    internal void AddRefreshList(Lasal32.RefreshList list)
    {
      lock (sync)
      {
        refreshLists.Add(list);
      }
    }

    internal void RemoveRefreshList(Lasal32.RefreshList list)
    {
      lock (sync)
      {
        refreshLists.Remove(list);
      }
    }

    internal void Notify(Variable v)
    {
      Lasal32.RefreshList[] lists;
      lock (sync)
      {
        lists = refreshLists.ToArray();
      }
      foreach (Lasal32.RefreshList list in lists)
      {
        list.Report(v);
      }
    }

    // ---------------------------------------------------------------- object methods

    /// <summary>
    /// Registers the method <paramref name="function"/> of the object at <paramref name="lasalid"/>
    /// (a variable address) for ExecIprH.
    /// </summary>
    public void RegisterMethod(uint lasalid, uint function, SimMethodHandler handler)
    {
      lock (sync)
      {
        methods[((ulong)lasalid << 32) | function] = handler;
      }
    }

    internal SimMethodHandler GetMethod(uint lasalid, uint function)
    {
      lock (sync)
      {
        SimMethodHandler h;
        methods.TryGetValue(((ulong)lasalid << 32) | function, out h);
        return h;
      }
    }

    // ---------------------------------------------------------------- files

    /// <summary>Content of a file on the PLC, or null.</summary>
    public byte[] ReadFile(string dpne)
    {
      SimFileSystem.Entry e = Files.GetFile(dpne);
      return (e != null) ? (byte[])e.Data.Clone() : null;
    }
  }

  /// <summary>
  /// In-memory file system of a simulated PLC: drive C:, directories and files. Paths use '\',
  /// are case-insensitive, and a path without a drive lies on C:.
  /// </summary>
  internal sealed class SimFileSystem
  {
    public const ulong Capacity = 64UL * 1024 * 1024;

    internal class Entry
    {
      public string Name;
      public bool IsDir;
      public byte[] Data = new byte[0];
      public DDeAttribute Attributes;
      public uint Created;
      public uint Modified;
    }

    private readonly object sync = new object();
    // normalised full path -> entry
    private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

    public SimFileSystem()
    {
      entries["C:"] = new Entry() { Name = "C:", IsDir = true, Attributes = DDeAttribute.Subdirectory };
    }

    public static string Normalize(string path)
    {
      if (path == null)
      {
        return null;
      }
      string p = path.Replace('/', '\\').Trim();
      if (!(p.Length >= 2 && p[1] == ':'))
      {
        p = "C:\\" + p.TrimStart('\\');
      }
      p = p.TrimEnd('\\');
      return p.ToUpperInvariant();
    }

    private static string Parent(string norm)
    {
      int i = norm.LastIndexOf('\\');
      return (i > 0) ? norm.Substring(0, i) : null;
    }

    private static string LastName(string path)
    {
      string p = path.Replace('/', '\\').TrimEnd('\\');
      int i = p.LastIndexOf('\\');
      return (i >= 0) ? p.Substring(i + 1) : p;
    }

    /// <summary>DOS date (high word) and time (low word) of now.</summary>
    public static uint Now()
    {
      DateTime t = DateTime.Now;
      uint date = (uint)(((t.Year - 1980) << 9) | (t.Month << 5) | t.Day);
      uint time = (uint)((t.Hour << 11) | (t.Minute << 5) | (t.Second / 2));
      return (date << 16) | time;
    }

    public IEnumerable<string> Drives()
    {
      lock (sync)
      {
        List<string> list = new List<string>();
        foreach (string k in entries.Keys)
        {
          if (k.Length == 2)
          {
            list.Add(k);
          }
        }
        return list;
      }
    }

    public ulong Used()
    {
      ulong used = 0;
      lock (sync)
      {
        foreach (Entry e in entries.Values)
        {
          used += (ulong)e.Data.Length;
        }
      }
      return used;
    }

    public Entry GetFile(string path)
    {
      string n = Normalize(path);
      lock (sync)
      {
        Entry e;
        return (n != null && entries.TryGetValue(n, out e) && !e.IsDir) ? e : null;
      }
    }

    private bool IsDir(string norm)
    {
      Entry e;
      return norm != null && entries.TryGetValue(norm, out e) && e.IsDir;
    }

    public bool Save(string path, byte[] src, uint len, DDeAttribute attrib)
    {
      string n = Normalize(path);
      if (n == null || src == null || len > src.Length)
      {
        return false;
      }
      lock (sync)
      {
        if (!IsDir(Parent(n)) || IsDir(n))
        {
          return false;
        }
        Entry e;
        if (!entries.TryGetValue(n, out e))
        {
          e = new Entry() { Name = LastName(path), Created = Now() };
          entries[n] = e;
        }
        e.Data = new byte[len];
        Array.Copy(src, e.Data, len);
        e.Attributes = attrib & ~(DDeAttribute.Subdirectory | DDeAttribute.LabelName);
        e.Modified = Now();
        return true;
      }
    }

    public bool MakeDirectory(string path)
    {
      string n = Normalize(path);
      lock (sync)
      {
        if (n == null || entries.ContainsKey(n) || !IsDir(Parent(n)))
        {
          return false;
        }
        uint now = Now();
        entries[n] = new Entry() { Name = LastName(path), IsDir = true, Attributes = DDeAttribute.Subdirectory, Created = now, Modified = now };
        return true;
      }
    }

    public bool DeleteFile(string path)
    {
      string n = Normalize(path);
      lock (sync)
      {
        Entry e;
        return n != null && entries.TryGetValue(n, out e) && !e.IsDir && entries.Remove(n);
      }
    }

    public bool DeleteEmptyDirectory(string path)
    {
      string n = Normalize(path);
      lock (sync)
      {
        if (!IsDir(n) || Parent(n) == null)
        {
          return false;
        }
        foreach (string k in entries.Keys)
        {
          if (k.StartsWith(n + "\\", StringComparison.Ordinal))
          {
            return false;
          }
        }
        return entries.Remove(n);
      }
    }

    /// <summary>Copies (keep = true) or moves a file or a directory tree.</summary>
    public bool Transfer(string src, string dst, bool keep)
    {
      string s = Normalize(src);
      string d = Normalize(dst);
      lock (sync)
      {
        Entry e;
        if (s == null || d == null || !entries.TryGetValue(s, out e) || entries.ContainsKey(d) || !IsDir(Parent(d))
            || d.StartsWith(s + "\\", StringComparison.Ordinal) || Parent(s) == null)
        {
          return false;
        }
        List<KeyValuePair<string, Entry>> moved = new List<KeyValuePair<string, Entry>>();
        foreach (KeyValuePair<string, Entry> kv in entries)
        {
          if (kv.Key == s || kv.Key.StartsWith(s + "\\", StringComparison.Ordinal))
          {
            moved.Add(kv);
          }
        }
        foreach (KeyValuePair<string, Entry> kv in moved)
        {
          Entry ne = kv.Value;
          if (keep)
          {
            ne = new Entry() { Name = kv.Value.Name, IsDir = kv.Value.IsDir, Data = (byte[])kv.Value.Data.Clone(), Attributes = kv.Value.Attributes, Created = Now(), Modified = kv.Value.Modified };
          }
          else
          {
            entries.Remove(kv.Key);
          }
          if (kv.Key == s)
          {
            ne.Name = LastName(dst);
          }
          entries[d + kv.Key.Substring(s.Length)] = ne;
        }
        return true;
      }
    }

    /// <summary>
    /// Entries of a directory whose names match the pattern of the last path part ('*', '?';
    /// "*.*" matches every name).
    /// </summary>
    public List<Entry> Find(string pattern)
    {
      List<Entry> list = new List<Entry>();
      string n = Normalize(pattern);
      if (n == null)
      {
        return list;
      }
      string dir = Parent(n);
      string mask = (dir != null) ? n.Substring(dir.Length + 1) : n;
      if (dir == null)
      {
        return list;
      }
      if (mask == "*.*")
      {
        mask = "*";
      }
      Regex rx = new Regex("^" + Regex.Escape(mask).Replace("\\*", ".*").Replace("\\?", ".") + "$");
      lock (sync)
      {
        foreach (KeyValuePair<string, Entry> kv in entries)
        {
          if (Parent(kv.Key) == dir && rx.IsMatch(kv.Key.Substring(dir.Length + 1)))
          {
            list.Add(kv.Value);
          }
        }
      }
      list.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
      return list;
    }
  }
}
