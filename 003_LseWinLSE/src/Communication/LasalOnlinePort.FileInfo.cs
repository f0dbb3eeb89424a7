using LseWin.LSE.Miscellaneous;
using Lsl32 = OnlineEvnofen.Lasal32.Lasal32;
using DDeAttribute = OnlineEvnofen.Lasal32.DDeAttribute;
using _DDE_INFO = OnlineEvnofen.Lasal32._DDE_INFO;

namespace LseWin.LSE.Communication
{
  internal partial class LasalOnlinePort
  {
    /// <summary>
    /// Size, packed create and modify date-time and attributes of one file on the controller,
    /// from a directory search for its exact name. Only an external link can answer.
    /// </summary>
    public bool GetFileInfo(out uint size, out uint ctime, out uint mtime, out DDeAttribute attrib, string dpne)
    {
      if (IsExternConnected() && dpne != null)
      {
        _DDE_INFO ddinfo = new _DDE_INFO();
        byte[] fname = new byte[512];
        int phandle;
        int ret;

        bool found = Lsl32.LslFindFirstH(ocb, dpne, DDeAttribute.None, DDeAttribute.None, out phandle, ref ddinfo, fname, (uint)fname.Length);
        if (found)
        {
          Lsl32.LslFindCloseH(ocb, out ret);
        }
        if (found && (phandle >= 0))
        {
          size = ddinfo.FileSize;
          ctime = ddinfo.CreateDateTime;
          mtime = ddinfo.ModifDateTime;
          attrib = ddinfo.Attributes;
          return true;
        }
      }
      size = 0;
      ctime = 0;
      mtime = 0;
      attrib = DDeAttribute.None;
      return false;
    }
  }
}
