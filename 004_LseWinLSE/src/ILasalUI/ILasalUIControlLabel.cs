/*
 * Declares the text-label contract on top of the frame contract: current text, text color, font,
 * and horizontal and vertical content alignment using the WPF alignment enums.
 */
using System.Windows;
using System.Windows.Media;
using LseWin.LSE.FontList;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIControlLabel: ILasalUIControlFrame
  {
    string ActText { get; set; }
    Color ColorText { get; set; }
    HorizontalAlignment HorizontalContentAlignment { get; set; }
    VerticalAlignment VerticalContentAlignment { get; set; }
    ILasalFont Font { get; set; }
  }
}
