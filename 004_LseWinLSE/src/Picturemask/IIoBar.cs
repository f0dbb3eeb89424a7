/*
 * Declares a bar element on IIoBase with color scheme links for the bar and its low and high
 * limits, variable labels for limits, range and offset, and a uint shape code.
 */
using System.Windows;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
  public interface IIoBar : IIoBase
  {
    IColorSchemeLink ColorLoLimit { get; set; }
    IColorSchemeLink ColorHiLimit { get; set; }
    IColorSchemeLink ColorBar { get; set; }
    IVarLabel ColorLoLimitValue { get; set; }
    IVarLabel ColorHiLimitValue { get; set; }
    IVarLabel MaxValue { get; set; }
    IVarLabel MinValue { get; set; }
    IVarLabel Offset { get; set; }
    IVarLabel OffsetValue { get; set; }
    uint BarShape { get; set; }
  }
}
