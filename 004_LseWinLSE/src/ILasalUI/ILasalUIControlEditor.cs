/*
 * Declares an editable input control on ILasalUIControl with frame colors, color and frame
 * inversion flags, a theme, a font, an editor type and the current text. User actions come back
 * through five delegate properties: confirm, increment or decrement, escape, focus change and
 * opening the touch editor.
 */
using System;
using System.Windows.Media;
using LseWin.LSE.FontList;
using LseWin.LSE.Picture;
using LseWin.LSE.Themes;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIControlEditor: ILasalUIControl
  {
    Color ColorBackground { get; set; }
    Color ColorTopLeft { get; set; }
    Color ColorBottomRight { get; set; }
    Color ColorHatch { get; set; }
    Color ColorText { get; set; }
    bool ColorInvert { get; set; }
    bool FrameInvert { get; set; }
    ILasalTheme Theme { get; set; }
    EditorType Type { get; set; }
    InputSaveDelegate OnInputConfirm { get; set; }
    IncDecDelegate OnInputIncDec { get; set; }
    InputEscapeDelegate OnInputEscape { get; set; }
    InputFocusDelegate OnFocusChanged { get; set; }
    InputOpenToucheditorDelegate OnOpenToucheditor { get; set; }
    FocusState FocusState { get; }
    string ActText { get; set; }
    ILasalFont Font { get; set; }
    string GetActualEditorText();
    void SetTextToActiveChanged(string str);
  }

  /// <summary>
  /// The handler receives the confirmed string and returns a bool to the editor.
  /// </summary>
  public delegate bool InputSaveDelegate(string newstring);
  /// <summary>
  /// focus is passed by ref, so the handler can replace the caller's FocusState value.
  /// </summary>
  public delegate void IncDecDelegate(bool increment, ref FocusState focus);
  public delegate void InputEscapeDelegate();
  public delegate void InputFocusDelegate(FocusState state);
  public delegate void InputOpenToucheditorDelegate();
}
