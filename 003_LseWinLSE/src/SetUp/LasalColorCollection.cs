/*
 * Reads five colour entries in a fixed order: background, hatch, top-left frame, bottom-right
 * frame and text. Each entry is an RGB value, two skipped bytes, then a scheme link, so the read
 * order must match the file layout exactly. Create hands back the collection only if the file
 * state is still good after all reads, and otherwise null.
 */
using System;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Properties;

namespace LseWin.LSE.SetUp
{
  internal class LasalColorCollection : ILasalColorCollection
  {
    public IColorSchemeLink ColorBackground { get; set; }
    public IColorSchemeLink ColorHatch { get; set; }
    public IColorSchemeLink ColorFrameTopLeft { get; set; }
    public IColorSchemeLink ColorFrameBottomRight { get; set; }
    public IColorSchemeLink ColorText { get; set; }

    public static LasalColorCollection Create(LseFile file)
    {
      var lColor = new LasalColorCollection();
      // A failure anywhere in the five entries makes Create return null, even though Read has
      // already filled the properties.
      if (lColor.Read(file) && file.GetState()) return lColor;
      return null;
    }

    private Boolean Read(LseFile file)
    {
      if (file.GetState())
      {
        var lColorBackground = new ColorSchemeLink();
        var lColorHatch = new ColorSchemeLink();
        var lColorFrameTopLeft = new ColorSchemeLink();
        var lColorFrameBottomRight = new ColorSchemeLink();
        var lColorText = new ColorSchemeLink();
        lColorBackground.ReadRGB(file);
        // The same RGB, two-byte gap, scheme-link pattern repeats for every entry; dropping one
        // Skip would shift every later read.
        file.Skip(2);
        lColorBackground.ReadSchemeLink(file);
        lColorHatch.ReadRGB(file);
        file.Skip(2);
        lColorHatch.ReadSchemeLink(file);
        lColorFrameTopLeft.ReadRGB(file);
        file.Skip(2);
        lColorFrameTopLeft.ReadSchemeLink(file);
        lColorFrameBottomRight.ReadRGB(file);
        file.Skip(2);
        lColorFrameBottomRight.ReadSchemeLink(file);
        lColorText.ReadRGB(file);
        file.Skip(2);
        lColorText.ReadSchemeLink(file);
        // The properties are set after all reads, whether or not the state stayed good; Read's
        // return value reports which.
        ColorBackground = lColorBackground;
        ColorHatch = lColorHatch;
        ColorFrameTopLeft = lColorFrameTopLeft;
        ColorFrameBottomRight = lColorFrameBottomRight;
        ColorText = lColorText;
      }
      return file.GetState();
    }
  }
}
