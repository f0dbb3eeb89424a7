/*
 * Declares a polygon control with a line thickness, line and fill colors, and a WPF
 * PointCollection of its vertices.
 */
using System.Windows.Media;
using System.Windows;
namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIControlPolygon : ILasalUIControl
  {
    double Thickness { get; set; }
    Color ColorLine { get; set; }
    Color ColorFill { get; set; }
    PointCollection Points { get; set; }
  }
}
