/*
 * Declares a slider on the frame contract with a range, a current value, a front color,
 * write-protect and reverse-direction flags, and a callback property.
 */
using System.Windows.Media;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIControlSlider : ILasalUIControlFrame
  {
    Color ColorFront { get; set; }
    double Minimum { get; set; }
    double Maximum { get; set; }
    double Value { get; set; }
    bool Writeprotected { get; set; }
    bool ReverseDirection { get; set; }
    ValueChangedDelegate OnValueChangedDelegate { get; set; }
  }

  /// <summary>
  /// Receives the old and the new slider value and returns a bool.
  /// </summary>
  public delegate bool ValueChangedDelegate(double oldvalue, double newvalue);
}
