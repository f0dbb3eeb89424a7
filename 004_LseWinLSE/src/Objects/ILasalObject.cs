/*
 * Declares an object that is both a list member and a picture mask and can be deep-copied as
 * ILasalObject.
 */
using LseWin.LSE.Picturemask;

namespace LseWin.LSE.Objects
{
  public interface ILasalObject: IListMember, ILasalPictureMask
  {
    ILasalObject DeepCopy();
  }
}
