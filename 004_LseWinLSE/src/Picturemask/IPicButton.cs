using System;
using System.Windows;
using System.Windows.Input;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Images;
using LseWin.LSE.Picture;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.Picturemask
{
  /// <summary>
  /// Button element; the text, color and image pairs describe its pressed and released look.
  /// </summary>
  public interface IPicButton : IPicBase
  {
    /// <summary>
    /// property: fontschemeindex
    /// </summary>
    byte IndexFontscheme
    {
      get;
      set;
    }

    /// <summary>
    /// property: textreleased
    /// </summary>
    IAnyPara TextReleased
    {
      get;
      set;
    }

    /// <summary>
    /// property: textpressed
    /// </summary>
    IAnyPara TextPressed
    {
      get;
      set;
    }

    /// <summary>
    /// property: colortext
    /// </summary>
    IColorSchemeLinkM ColorText
    {
      get;
      set;
    }

    /// <summary>
    /// property: colorbackground
    /// </summary>
    IColorSchemeLinkM ColorBackground
    {
      get;
      set;
    }

    /// <summary>
    /// property: colorhatch
    /// </summary>
    IColorSchemeLinkM ColorHatch
    {
      get;
      set;
    }

    /// <summary>
    /// property: colorframetopleft
    /// </summary>
    IColorSchemeLinkM ColorFrameTopLeft
    {
      get;
      set;
    }

    /// <summary>
    /// property: colorframebottomright
    /// </summary>
    IColorSchemeLinkM ColorFrameBottomRight
    {
      get;
      set;
    }

    // Tooltip-Bubble Methoden und Properties

    /// <summary>
    /// Shows the Bubble
    /// </summary>
    /// <param name="o"></param>
    /// <param name="e"></param>
    void FillToolTip(Object o, MouseEventArgs e);

    /// <summary>
    /// removes the bubble
    /// </summary>
    /// <param name="o"></param>
    /// <param name="e"></param>
    void RemoveToolTip(Object o, MouseEventArgs e);

    /// <summary>
    /// property: frametype
    /// </summary>
    byte FrameType
    {
      get;
      set;
    }



    /// <summary>
    /// property: images
    /// </summary>
    IButtonImages Images
    {
      get;
      set;
    }

    /// <summary>
    /// property: zoomimages
    /// </summary>
    Boolean ZoomImages
    {
      get;
      set;
    }

    /// <summary>
    /// property: hotkeycode
    /// </summary>
    UInt16 HotkeyCode
    {
      get;
      set;
    }

    /// <summary>
    /// property: gfunct
    /// </summary>
    ILseFunctPosNeg Gfunct
    {
      get;
      set;
    }

    /// <summary>
    /// property: access
    /// </summary>
    UInt16 Access
    {
      get;
      set;
    }

    /// <summary>
    /// property: actmomentary
    /// </summary>
    Boolean ActMomentary
    {
      get;
      set;
    }

    /// <summary>
    /// property: setvalue
    /// </summary>
    Double SetValue
    {
      get;
      set;
    }

    Double ResetValue
    {
      get;
      set;
    }

    /// <summary>
    /// property: newbubbletext
    /// </summary>
    IAnyPara NewBubbleText
    {
      get;
      set;
    }



  }
}
