/*
 * Declares a scale control on the frame contract with a value range, graduation and sub-graduation
 * counts and their colors, a font, a background image and content alignments.
 */
using System.Windows;
using System.Windows.Media;
using LseWin.LSE.FontList;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIControlScale : ILasalUIControlFrame
  {
    double ValueMin { get; set; }
    double ValueMax { get; set; }
    double Graduates { get; set; }
    double SubGraduates { get; set; }
    Color ColorGraduates { get; set; }
    Color ColorSubGraduates { get; set; }
    ILasalFont Font { get; set; }
    ImageSource BackgroundImage { get; set; }
    /// <summary>
    /// Orientation flag of the scale itself, separate from the two content alignments that follow.
    /// </summary>
    bool Horizontal { get; set; }
    HorizontalAlignment HorizontalContentAlignment { get; set; }
    VerticalAlignment VerticalContentAlignment { get; set; }
  }
}
