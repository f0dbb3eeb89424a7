/*
 * Exposes a WPF element through the ILasalUIControl interface: visibility, alignment, margin,
 * screen-point conversion and mouse-button and focus events. Each interface member forwards
 * directly to the inherited FrameworkElement member of the same name, so the interface view and
 * the element share one state and one set of event handlers.
 */
using System.Windows;
using System.Windows.Input;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.WPF
{
    /// <summary>
    /// Members are implemented explicitly, so they are reached only through an ILasalUIControl
    /// reference; on the class itself the same names resolve to the FrameworkElement members.
    /// </summary>
    class LasalUIControl : FrameworkElement, ILasalUIControl
    {
        public LasalUIControl()
        {
            // Criticel: enable point-rendering  
            SnapsToDevicePixels = true;
        }

        #region ILasalUIControl Members

        /// <summary>
        /// Delegates to the WPF conversion, which throws if the element is not yet connected to a
        /// presentation source, so call it only once the control is displayed.
        /// </summary>
        Point ILasalUIControl.PointToScreen(Point a)
        {
            return PointToScreen(a);
        }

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
        /// Handlers added here go onto the element's own routed MouseDown event, so removing one
        /// through the interface or directly on the element detaches the same handler.
        /// </summary>
        event MouseButtonEventHandler ILasalUIControl.MouseDown
        {
            add
            {
                this.MouseDown += value;
            }
            remove
            {
                this.MouseDown -= value;
            }
        }

        event MouseButtonEventHandler ILasalUIControl.MouseUp
        {
            add
            {
                this.MouseUp += value;
            }
            remove
            {
                this.MouseUp -= value;
            }
        }

        event RoutedEventHandler ILasalUIControl.LostFocus
        {
            add
            {
                this.LostFocus += value;
            }
            remove
            {
                this.LostFocus -= value;
            }
        }

        event RoutedEventHandler ILasalUIControl.GotFocus
        {
            add
            {
                this.GotFocus += value;
            }
            remove
            {
                this.GotFocus -= value;
            }
        }

        #endregion
    }
}
