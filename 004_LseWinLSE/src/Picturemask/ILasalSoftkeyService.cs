/*
 * Declares the softkey lookups a project offers through ILasalProject.SoftkeyService. It has a
 * mode flag with a loader for its info, and overloads that map a picture number, softkey floor and
 * key, or a button's function, to picture and image numbers.
 */
using System;
using System.Windows;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Picture;
using LseWin.LSE.Images;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.Picturemask
{
  public interface ILasalSoftkeyService
  {
    #region KM - Bezüge 
    bool IsKmMode { get; }
    bool LoadKmInfo(bool run_progressbar);
    UInt32 GetNextPictureNumber(UInt32 picno, UInt32 softkey_floor, UInt32 softkey_no);
    UInt32 GetNextPictureNumber(ref bool picture_softkey, ILseFunct funktion);
    UInt32 GetNextPictureNumber(ref bool picture_softkey, ILseFunctPosNeg gfunct, bool edge);
    UInt32[] GetNextPictureNumbers(UInt32 picno, UInt32 softkey_floor);
    UInt32 GetDescribingImageNumber(UInt32 picno, UInt32 softkey_floor, UInt32 softkey_no, UInt32 default_image_index);
    #endregion Km - Bezuege
  }
}
