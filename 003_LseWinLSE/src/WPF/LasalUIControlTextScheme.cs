/*
 * Provides a label-based control for text schemes. The explicit ILasalUIControl members forward to
 * the inherited WPF properties and routed events, so code holding only the interface reads and
 * changes the same layout values and handlers as code holding the control.
 */
using System.Windows;
using System.Windows.Input;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.WPF
{
  internal class LasalUIControlTextScheme : LasalUIControlLabel, ILasalUIControlTextScheme
  {
    public LasalUIControlTextScheme () : base ()
    {   
    }

    /// <summary>
    /// These explicit members are reachable only through the interface; each reads or writes the
    /// inherited property of the same name.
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

    VerticalAlignment ILasalUIControl.VerticalAlignment
    {
      get
      {
        return VerticalAlignment;
      }

      set
      {
        VerticalAlignment = value;
      }
    }

    HorizontalAlignment ILasalUIControl.HorizontalAlignment
    {
      get
      {
        return HorizontalAlignment;
      }

      set
      {
        HorizontalAlignment = value;
      }
    }

    Thickness ILasalUIControl.Margin
    {
      get
      {
        return Margin;
      }

      set
      {
        Margin = value;
      }
    }

    /// <summary>
    /// Handlers attached through the interface land on the control's own routed event, so removing
    /// one through either path detaches it.
    /// </summary>
    event MouseButtonEventHandler ILasalUIControl.MouseDown
    {
      add
      {
        MouseDown += value;
      }
      remove
      {
        MouseDown -= value;
      }
    }

    event MouseButtonEventHandler ILasalUIControl.MouseUp
    {
      add
      {
        MouseUp += value;
      }
      remove
      {
        MouseUp -= value;
      }
    }

    event RoutedEventHandler ILasalUIControl.LostFocus
    {
      add
      {
        LostFocus += value;
      }
      remove
      {
        LostFocus -= value;
      }
    }

    event RoutedEventHandler ILasalUIControl.GotFocus
    {
      add
      {
        GotFocus += value;
      }
      remove
      {
        GotFocus -= value;
      }
    }
  }
}
