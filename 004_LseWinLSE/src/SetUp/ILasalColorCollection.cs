/*
 * Groups five settable color scheme links: background, hatch, text, and the top-left and
 * bottom-right frame colors.
 */
using LseWin.LSE.Properties;



namespace LseWin.LSE.SetUp
{
    public interface ILasalColorCollection
    {
        IColorSchemeLink ColorBackground { get; set; }

        IColorSchemeLink ColorFrameBottomRight { get; set; }

        IColorSchemeLink ColorFrameTopLeft { get; set; }

        IColorSchemeLink ColorHatch { get; set; }

        IColorSchemeLink ColorText { get; set; }
    }
}
