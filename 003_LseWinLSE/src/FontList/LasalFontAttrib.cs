using System;

namespace LseWin.LSE.FontList
{
    /// <summary>
    /// Style bits stored with each font of the font list.
    /// </summary>
    [Flags]
    public enum LasalFontAttrib : uint
    {
        VFT_BOLD = 0x01,
        VFT_ITALIC = 0x02,
        VFT_UNDERLINE = 0x04,
    }
}
