/*
 * Polygon element with colour links, its own Attrib and a Dots array. Unlike the other shapes
 * here, it does not extend IPicBase.
 */
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
  public interface IPicPolygon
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

    IColorSchemeLink ColorLine
    {
      get;
      set;
    }

    ILseAttribute Attrib
    {
      get;
      set;
    }

    ILasalDot[] Dots
    {
      get;
      set;
    }

  }

}
