/*
 * Declares a generic buffer with Add, Sub and Seek on elements, a uint Length and a uint indexer.
 */
namespace LseWin.LSE.Miscellaneous
{
  public interface IBuffer<T>
  {
    void Add(T element);
    uint Length { get; }
    bool Seek(T element);
    void Sub(T element);
    T this[uint index] { get; set; }
  }
}
