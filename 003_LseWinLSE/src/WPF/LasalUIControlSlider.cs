/*
 * A WPF Slider adapted to ILasalUIControlSlider. It lets the caller veto value changes through a
 * delegate, maps write protection to IsEnabled, and switches orientation from its own width and
 * height. It also forwards the ILasalUIControl members to the inherited WPF ones. The color, theme
 * and padding members only store values or report an empty room.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Picturemask;
using LseWin.LSE.Themes;

namespace LseWin.LSE.WPF
{
    internal class LasalUIControlSlider : Slider, ILasalUIControlSlider
    {
        /// <summary>
        /// Optional hook called on each value change; returning false stops the base handling from
        /// running.
        /// </summary>
        public ValueChangedDelegate OnValueChangedDelegate { get; set; }

        public Color ColorFront { get; set; }

        public Color ColorBackground { get; set; }

        public bool Writeprotected
        {
            // Write protection is simply the inverse of IsEnabled.
            get
            {
                if (!IsEnabled)
                {
                    return true;
                }
                return false;
            }

            set
            {
                // IsEnabled is written only when it does not already hold the inverse of the
                // wanted protection.
                if (IsEnabled == value)
                {
                    IsEnabled = !value;
                }
            }
        }

        public Color ColorTopLeft { get; set; }

        public Color ColorBottomRight { get; set; }

        public Color ColorHatch { get; set; }

        public void GetPadding(out ILasalRoom room)
        {
            // Reports zero padding on every side.
            room = new LasalRoom(0, 0, 0, 0);
        }

        public bool ThemeInvert { get; set; }

        public ILasalTheme Theme { get; set; }

        /// <summary>
        /// Hides the base Width with new, so only sets made through this type re-evaluate the
        /// orientation; a set through a FrameworkElement reference does not.
        /// </summary>
        public new double Width
        {
            get
            {
                return base.Width;
            }

            set
            {
                base.Width = value;
                SetOrientation();
            }
        }

        public new double Height
        {
            get
            {
                return base.Height;
            }

            set
            {
                base.Height = value;
                SetOrientation();
            }
        }

        public bool ReverseDirection
        {
            get
            {
                return IsDirectionReversed;
            }

            set
            {
                IsDirectionReversed = value;
            }
        }

        private void SetOrientation()
        {
            // Wider than tall gives a horizontal slider; a square or taller one is vertical, so
            // 100 by 100 is vertical.
            if (Width > Height)
            {
                Orientation = Orientation.Horizontal;
                return;
            }
            Orientation = Orientation.Vertical;
        }

        public LasalUIControlSlider()
        {
            // The full double range replaces the WPF default range of 0 to 10, so values set from
            // outside are not clamped by the slider.
            Maximum = double.MaxValue;
            Minimum = double.MinValue;
            OnValueChangedDelegate = null;
            // The slider does not take focus.
            Focusable = false;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            bool call_next = true;

            if (OnValueChangedDelegate != null)
            {
                // Value has already changed when this runs; a false return only skips the base
                // handling, which raises the ValueChanged event.
                call_next = OnValueChangedDelegate(oldValue, newValue);
            }

            if (call_next)
            {
                base.OnValueChanged(oldValue, newValue);
            }
        }

        /// <summary>
        /// These explicit members expose Minimum, Maximum, Value and the common control members
        /// through the interfaces, forwarding to the inherited Slider properties and events.
        /// </summary>
        double ILasalUIControlSlider.Minimum
        {
            get { return Minimum; }
            set { Minimum = value; }
        }

        double ILasalUIControlSlider.Maximum
        {
            get { return Maximum; }
            set { Maximum = value; }
        }

        double ILasalUIControlSlider.Value
        {
            get { return Value; }
            set { Value = value; }
        }

        Point ILasalUIControl.PointToScreen(Point a)
        {
            return PointToScreen(a);
        }

        Visibility ILasalUIControl.Visibility
        {
            get { return Visibility; }
            set { Visibility = value; }
        }

        VerticalAlignment ILasalUIControl.VerticalAlignment
        {
            get { return VerticalAlignment; }
            set { VerticalAlignment = value; }
        }

        HorizontalAlignment ILasalUIControl.HorizontalAlignment
        {
            get { return HorizontalAlignment; }
            set { HorizontalAlignment = value; }
        }

        Thickness ILasalUIControl.Margin
        {
            get { return Margin; }
            set { Margin = value; }
        }

        event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseDown
        {
            add { MouseDown += value; }
            remove { MouseDown -= value; }
        }

        event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseUp
        {
            add { MouseUp += value; }
            remove { MouseUp -= value; }
        }

        event System.Windows.RoutedEventHandler ILasalUIControl.LostFocus
        {
            add { LostFocus += value; }
            remove { LostFocus -= value; }
        }

        event System.Windows.RoutedEventHandler ILasalUIControl.GotFocus
        {
            add { GotFocus += value; }
            remove { GotFocus -= value; }
        }
    }
}
