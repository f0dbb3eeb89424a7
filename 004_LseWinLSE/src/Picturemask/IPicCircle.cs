/*
 * Circle element: IPicBase plus background, hatch and frame colour links and the doubles Angle and
 * Arc. It uses IColorSchemeLink, whereas IPicButton's colours are IColorSchemeLinkM.
 */
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Picture;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.Picturemask
{
  public interface IPicCircle : IPicBase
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

    IColorSchemeLink ColorFrame
    {
      get;
      set;
    }

    double Angle
    {
      get;
      set;
    }

    double Arc
    {
      get;
      set;
    }

  }
}
