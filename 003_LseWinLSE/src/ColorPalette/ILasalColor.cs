/*
 * Contract for a disposable list member pairing a WPF color with a numeric color index.
 */
using System;
using System.Windows.Media;

namespace LseWin.LSE.ColorPalette
{
    interface ILasalColor : IListMember, IDisposable
    {
        Color Color { get; set; }
        uint LseColorIndex { get; set; }
    }
}
