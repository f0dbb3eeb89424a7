/*
 * Delegate that writes a value for an IIoMyIoIntern source back through ref, with a bool result.
 */
namespace LseWin.LSE.Picturemask
{
  public delegate bool MyIoGetValueDelegate(ref double value, IIoMyIoIntern src);
}
