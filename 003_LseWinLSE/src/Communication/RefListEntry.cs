/*
 * Holds a variable's number, its SRLVarInfo and a RefTime value together as a plain record; the
 * constructor only copies its three arguments into public fields.
 */
using System.Windows;
using System.Windows.Threading;

using OnlineEvnofen.Lasal32;

using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Variables;

using Enumerable = System.Linq.Enumerable;

namespace LseWin.LSE.Communication
{
  internal class RefListEntry
  {
    public uint VarNo;
    public SRLVarInfo VarInfo;
    public uint RefTime;

    public RefListEntry(uint varno, SRLVarInfo varinfo, uint reftime)
    {
      RefTime = reftime;
      VarInfo = varinfo;
      VarNo = varno;
    }
  }
}
