/*
 * Declares a dial-style indicator on the frame contract with a current value, a value range, an
 * arc, graduation and sub-graduation counts, shadow flag, colors for graduations and indicator, a
 * font, text and a background image.
 */
using System.Windows.Media;
using LseWin.LSE.FontList;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIControlIndicator : ILasalUIControlFrame
  {
    double ActVal { get; set; }

    /// <summary>
    /// Start and extent of the dial arc, as plain doubles; this contract fixes no unit or range for
    /// them.
    /// </summary>
    double ArcStart { get; set; }
    double ArcArc { get; set; }
    double ValueMin { get; set; }
    double ValueMax { get; set; }
    double Graduates { get; set; }
    double SubGraduates { get; set; }
    bool Shadow { get; set; }
    Color ColorGraduates { get; set; }
    Color ColorSubGraduates { get; set; }
    Color ColorIndicator { get; set; }
    Color ColorIndicatorInlet { get; set; }
    Color ColorText { get; set; }
    ILasalFont Font { get; set; }
    string Text { get; set; }
    ImageSource BackgroundImage { get; set; }
  }
}
