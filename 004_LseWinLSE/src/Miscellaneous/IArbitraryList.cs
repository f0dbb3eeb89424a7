/*
 * Declares a disposable list of IListMember items addressed by uint index or string label, with a
 * settable Crc, bool-returning replace and add, and a uint count; the image list narrows it.
 */
using System;

namespace LseWin.LSE.Miscellaneous
{
  public interface IArbitraryList: IDisposable
  {
    uint Crc { get; set; }
    IListMember Get(uint index);
    IListMember Get(string label);
    uint GetIndex(string label);
    string GetLabel(uint index);
    bool XChange(uint index, IListMember src);
    bool XChange(string label, IListMember src);
    bool Add(IListMember src);
    uint GetAmount();
  }
}
