/*
 * WPF control that draws a single ImageSource stretched to its own Width and Height. It exposes
 * its Visibility, alignments, margin, and mouse and focus events through ILasalUIControl by
 * forwarding them to the inherited members.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.WPF
{
  internal class LasalUIControlImage : LasalUIControl, ILasalUIControlImage
  {
    private ImageSource image;

    /// <summary>
    /// Assigning a different image invalidates the visual so OnRender runs again; assigning the
    /// same reference does nothing.
    /// </summary>
    public ImageSource Image { get { return image; } set { if (image != value) { image = value; InvalidateVisual(); } } }

    protected override void OnRender(DrawingContext drawingContext)
    {
      drawingContext.DrawImage(image, new Rect(0, 0, Width, Height));
    }

    #region ILasalUIControl
    /// <summary>
    /// These explicit interface members pass straight through to the inherited WPF properties and
    /// events of the same name.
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
