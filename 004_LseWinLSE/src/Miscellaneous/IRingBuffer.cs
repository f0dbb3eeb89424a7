/*
 * Declares a generic ring buffer whose Pop and Get write into a ref argument and return bool, with
 * amount, capacity and count queries.
 */
namespace LseWin.LSE.Miscellaneous
{
  public interface IRingBuffer<T>
  {
    bool Pop(ref T dst);
    void Push(T element);
    uint GetAmount();
    uint GetCapacity();
    uint GetCount();
    bool Get(ref T dst, uint index);
  }
}
