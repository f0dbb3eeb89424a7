/*
 * Immutable pair of a picture number and its softkey floor number, both fixed by the constructor.
 */
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.Project
{
  public class LasalPictureStackEntry
    {
      public uint PicNo
      {
        get;
        private set;
      }

      public uint SoftkeyFloorNo
      {
        get;
        private set;
      }

      public LasalPictureStackEntry(uint picno, uint floorno)
      {
        PicNo = picno;
        SoftkeyFloorNo = floorno;
      }
    }
}
