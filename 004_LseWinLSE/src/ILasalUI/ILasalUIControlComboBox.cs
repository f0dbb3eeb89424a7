/*
 * Declares a combo-box control that extends the label contract with combo colors, a symbol image,
 * a drop-down font and alignments. Callers fill the drop-down entry by entry, can clear or open
 * it, and receive the confirmed choice as a uint index through OnConfirmDropDown.
 */
using System.Windows.Media;
using LseWin.LSE.FontList;
using System.Windows;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIControlComboBox : ILasalUIControlLabel
  {
    Color ColorComboBackground { get; set; }

    Color ColorComboText { get; set; }
    Color ColorComboTextInactive { get; set; }
    Color ColorComboSelectedBackground { get; set; }
    Color ColorComboSelectedText { get; set; }
    int ComboSelectionIndex { get; set; }
    ImageSource Symbol { get; set; }
    ILasalFont DropDownFont { get; set; }
    OnConfirmDropDownDelegate OnConfirmDropDown { get; set; }
    VerticalAlignment VerticalComboAlignment { get; set; }
    HorizontalAlignment HorizontalComboAlignment { get; set; }
    /// <summary>
    /// Each entry is added with its text, its own uint line index, a line height and an inactive
    /// flag.
    /// </summary>
    void AddDropDown(string txt, uint lineindex, double lineheight, bool is_inactive);
    void ClearDropDown();
    void OpenDropDown();
  }

  /// <summary>
  /// ComboSelectionIndex is an int but this callback passes a uint, so code moving a value between
  /// the two has to handle the sign itself.
  /// </summary>
  public delegate void OnConfirmDropDownDelegate(uint selectedindex);
}
