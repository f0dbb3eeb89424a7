using System;
using LseWin.LSE.Miscellaneous;



namespace LseWin.LSE.Themes
{
    /// <summary>
    /// Lasalthemelist in lwin seen to service.
    /// </summary>
    public interface ILasalThemeList : IArbitraryList, IDisposable
    {
        /// <summary>
        /// Direkte Suche mit der CRC-Marke
        /// </summary>
        /// <param name="frame_thickness">Clientthickness of window frame</param>
        ILasalTheme GetByCrc(uint crc, uint frame_thickness);
    }
}
