/*
 * One project list entry: its AnyThing kind, a next number, check bit, file name and CRC, title
 * text, access level, image index and two flags. It also provides CompareTo against another entry
 * and a check-bit access test against the project.
 */
using LseWin.LSE.Properties;

namespace LseWin.LSE.Project
{
  public interface ILasalProjectEntry
  {
    IAnyThing Ima
    {
      get;
    }

    uint NextNo
    {
      get;
      set;
    }

    IChkBitLinkM ChkBit
    {
      get;
      set;
    }

    string FileName
    {
      get;
    }

    IAnyPara TitleText
    {
      get;
      set;
    }

    ushort Access
    {
      get;
      set;
    }

    uint IndexImage
    {
      get;
      set;
    }

    bool SmartRefresh
    {
      get;
      set;
    }

    bool Recursion
    {
      get;
      set;
    }

    uint FileCrc
    {
      get;
      set;
    }

    string ToString();
    int CompareTo(ILasalProjectEntry p2);
    bool IsAccessChkBit(ILasalProject main);
  }
}
