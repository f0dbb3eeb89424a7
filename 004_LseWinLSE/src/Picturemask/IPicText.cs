/*
 * Text element: the rectangle's four colour links and FrameType, plus a text colour, an IAnyPara
 * text and a font scheme index byte. IPicButton declares the same text colour and index, but its
 * colour links are IColorSchemeLinkM.
 */
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Picture;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.Picturemask
{
  public interface IPicText : IPicBase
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

    IColorSchemeLink ColorText
    {
      get;
      set;
    }

    IAnyPara Text
    {
      get;
      set;
    }

    byte FrameType
    {
      get;
      set;
    }

    byte IndexFontscheme
    {
      get;
      set;
    }

  }
}
