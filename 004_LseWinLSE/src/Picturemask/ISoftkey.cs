/*
 * Softkey contract: a host and a get-only active floor, a deep copy, and MakeHost and SetFloor,
 * which take a picture and a floor number. It also has an emptiness test and four lifecycle
 * callbacks.
 */
using System.Windows;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Picture;
using LseWin.LSE.Properties;
using LseWin.LSE.Project;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Picturemask
{
  ////////////////////////////////////////
  //SOFTKEY
  ////////////////////////////////////////
  public interface ISoftkey
  {
    ILasalUIHost Host
    {
      get;
    }

    uint ActFloor
    {
      get;
    }

    ISoftkey DeepCopy();
    void MakeHost(ILasalPicture picwin, uint floorno);
    bool SetFloor(ILasalPicture picwin, uint floorno);
    bool IsEmpty();

    void OnCreated();
    void OnInitalized();
    void OnChanged();
    void OnEnd();
  }

}
