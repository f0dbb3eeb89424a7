// Stand-in for the data types of the PLC communication library OnlineEvnofen.Lasal32 (not in the
// repository). Only the members the runtime (LseWin) and the LC2 host (LseLC2) use; values are this
// stand-in's own choice.
using System;

namespace OnlineEvnofen.Lasal32
{
  /// <summary>
  /// Identity of a PLC variable as the refresh list hands it out. dwAddr is the variable's address
  /// (0 = none); a runtime-only (local) variable is marked in dwType.
  /// </summary>
  public struct SRLVarInfo
  {
    public uint dwSize;
    public uint dwType;
    public uint dwAddr;

    public const uint TYPE_LOCAL = 0xFFFFFFFF;

    public bool IsLocal()
    {
      return dwType == TYPE_LOCAL;
    }

    public void SetLocal()
    {
      dwType = TYPE_LOCAL;
    }

    public bool IsValid()
    {
      return dwAddr != 0 && !IsLocal();
    }
  }

  public enum CpState
  {
    Init,
    Run,
    Stop,
    StopByService,
    LoaderWait,
    UnKnown,
    Unshiftable,
    _AW_lobing_project_single,
    CP_RESTART
  }

  /// <summary>
  /// The two refresh lists of a connection, under the names the callers use for them.
  /// </summary>
  public enum CpReflist
  {
    Dynamic = 0,
    CPREFLIST_ALWAYS = Dynamic,
    LPNTVAR_DynamicRefreshList = Dynamic,
    CpReflist_A = Dynamic,
    CPREFLIST_STATIC = 1,
    LPNTVAR_StaticRefreshList = CPREFLIST_STATIC,
    STATICPERMANENT = CPREFLIST_STATIC
  }

  [Flags]
  public enum DDeAttribute : uint
  {
    None = 0x00,
    LabelName = 0x08,
    Subdirectory = 0x10,
    Archive = 0x20
  }

  public enum CpCommand : byte
  {
    Reset = 1,
    Start = 2
  }

  public enum CpTextFormat
  {
    U1,
    U2
  }

  /// <summary>
  /// Called by a refresh list for each changed variable.
  /// </summary>
  public delegate void CB_RLADD_FUNCTYPE(uint dwCallbackData, uint dwAddr, uint dwVarID, int nData);

  /// <summary>
  /// Progress of a file transfer (percent 0..100 or a count, as the caller reports it).
  /// </summary>
  public delegate void CB_PROGRESS_FUNCTYPE(uint progress);

  /// <summary>
  /// File or directory entry of a directory search.
  /// </summary>
  public struct _DDE_INFO
  {
    public uint CreateDateTime;
    public uint ModifDateTime;
    public uint FileSize;
    public DDeAttribute Attributes;
  }

  /// <summary>
  /// Project information of a PLC; the runtime only passes it on.
  /// </summary>
  public class ProjectInfo
  {
  }
}
