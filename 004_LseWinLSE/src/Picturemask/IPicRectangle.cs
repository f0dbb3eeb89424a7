/*
 * Rectangle element: IPicBase plus background, hatch, top-left and bottom-right frame colour links
 * and a FrameType byte. IPicText opens with the same set.
 */
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Picture;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.Picturemask
{
  public interface IPicRectangle : IPicBase
  {
    IColorSchemeLink ColorBackground
    {
      get;
      set;
    }

    IColorSchemeLink ColorHatch
    {
      get;
      set;
    }

    IColorSchemeLink ColorFrameTopLeft
    {
      get;
      set;
    }

    IColorSchemeLink ColorFrameBottomRight
    {
      get;
      set;
    }

    byte FrameType
    {
      get;
      set;
    }

  }
}
