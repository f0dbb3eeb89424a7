/*
 * Declares a control that only adds a settable WPF ImageSource to the base ILasalUIControl
 * contract.
 */
using System.Windows.Media;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIControlImage : ILasalUIControl
  {
    ImageSource Image { get; set; }
  }
}
