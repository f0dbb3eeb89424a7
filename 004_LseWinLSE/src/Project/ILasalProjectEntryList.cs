/*
 * Project list with its own CRC, lookup of entries by int index or by kind, a count, and file path
 * and check-bit queries by kind.
 */
using LseWin.LSE.Properties;

namespace LseWin.LSE.Project
{
  public interface ILasalProjectEntryList
  {
    uint LseCrc32
    {
      get;
    }

    string GetDPNE(IAnyThing any);
    ILasalProjectEntry Get(int index);
    ILasalProjectEntry Get(AnyThingIma ima);
    ILasalProjectEntry Get(IAnyThing ima);
    int GetAmount();
    bool IsAccessChkbit(IAnyThing any);
    void SetRecursion(bool state);
  }
}
