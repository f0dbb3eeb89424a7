/*
 * Label control that draws its frame through the base class and then its text with the chosen
 * colour, font and content alignment. Each content setter invalidates the visual only when the
 * value actually changes, so OnRender redraws on demand. The ILasalUIControl members forward to
 * the inherited WPF properties and events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

using LseWin.LSE.FontList;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Properties;

namespace LseWin.LSE.WPF
{
  internal class LasalUIControlLabel : LasalUIControlFrame, ILasalUIControlLabel
  {
    protected string acttext;
    protected Color color_text;
    protected HorizontalAlignment h_align;
    protected VerticalAlignment v_align;
    protected ILasalFont font;

    public string ActText { get { return acttext; } set { if (acttext != value) { acttext = value; InvalidateVisual(); } } }
    public Color ColorText { get { return color_text; } set { if (color_text != value) { color_text = value; InvalidateVisual(); } } }
    public HorizontalAlignment HorizontalContentAlignment { get { return h_align; } set { if (h_align != value) { h_align = value; InvalidateVisual(); } } }
    public VerticalAlignment VerticalContentAlignment { get { return v_align; } set { if (v_align != value) { v_align = value; InvalidateVisual(); } } }
    public ILasalFont Font { get { return font; } set { if (font != value) { font = value; InvalidateVisual(); } } }

    /// <summary>
    /// Starts with no text and no font, aligned top-left; color_text keeps the default Color
    /// struct, with all channels zero, until ColorText is set.
    /// </summary>
    public LasalUIControlLabel()
    {
      acttext = null;
      v_align = VerticalAlignment.Top;
      h_align = HorizontalAlignment.Left;
      font = null;
    }

    /// <summary>
    /// The base frame is rendered first so the text is drawn over it; a new SolidColorBrush is
    /// built from color_text on every render.
    /// </summary>
    protected override void OnRender(DrawingContext drawingContext)
    {
      base.OnRender(drawingContext);
      OnRenderText(drawingContext, acttext, new SolidColorBrush(color_text), h_align, v_align, font, 0, 0);
    }

    #region ILasalUIControl
    /// <summary>
    /// These explicit interface members only forward to the inherited WPF properties and events, so
    /// setting them through the interface is the same as setting them directly.
    /// </summary>
    Visibility ILasalUIControl.Visibility
    {
      get
      {
        return Visibility;
      }
      set
      {
        Visibility = value;
      }
    }
    VerticalAlignment ILasalUIControl.VerticalAlignment { get { return VerticalAlignment; } set { VerticalAlignment = value; } }
    HorizontalAlignment ILasalUIControl.HorizontalAlignment { get { return HorizontalAlignment; } set { HorizontalAlignment = value; } }
    Thickness ILasalUIControl.Margin { get { return Margin; } set { Margin = value; } }
    event MouseButtonEventHandler ILasalUIControl.MouseDown { add { MouseDown += value; } remove { MouseDown -= value; } }
    event MouseButtonEventHandler ILasalUIControl.MouseUp { add { MouseUp += value; } remove { MouseUp -= value; } }
    event RoutedEventHandler ILasalUIControl.LostFocus { add { LostFocus += value; } remove { LostFocus -= value; } }
    event RoutedEventHandler ILasalUIControl.GotFocus { add { GotFocus += value; } remove { GotFocus -= value; } }

    #endregion
  }
}
