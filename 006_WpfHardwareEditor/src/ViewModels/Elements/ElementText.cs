/*
 * An editable text box element holding its text, a numeric flag, a read-only flag and font and
 * color settings. It relays editing through two events. When a "KeyAction" change is reported on
 * its own PropertyChanged event, it raises OnTextKeyAction with a ChangeText argument. When a
 * "CompleteAction" change is reported, it raises OnTextCompleteAction with an UpdateText argument.
 * In both cases the value arrives as the notification's sender and is passed on as CurrentValue;
 * the Text property itself is not updated here.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using WpfMvvmCore.Common.Lists;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;
using WpfMvvmCore.Managers;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementText : ElementHWBase
    {
        #region EventHandlers

        /// <summary>
        /// Raised for each "KeyAction" notification, carrying the notifying sender as CurrentValue.
        /// </summary>
        public event BaseEventHandler OnTextKeyAction = null;

        public event BaseEventHandler OnTextCompleteAction = null;
        #endregion


        #region Global Members
        private string _text;
        private bool _numeric;
        private bool _isReadOnly;
        private SolidColorBrush _backgroundColor;
        private SolidColorBrush _textColor;

        private FontWeight _fontWeight;
        private FontStyle _fontStyle;
        private double _fontSize;
        private string _fontFamily;
        #endregion

        #region Global Properties
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { SetProperty(ref _isReadOnly, value, "IsReadOnly"); }
        }

        public string FontFamily
        {
            get { return _fontFamily; }
            set { SetProperty(ref _fontFamily, value, "FontFamily"); }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set { SetProperty(ref _fontSize, value, "FontSize"); }
        }

        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set { SetProperty(ref _fontStyle, value, "FontStyle"); }
        }

        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set { SetProperty(ref _fontWeight, value, "FontWeight"); }
        }

        public SolidColorBrush TextColor
        {
            get { return _textColor; }
            set { SetProperty(ref _textColor, value, "TextColor"); }
        }

        public SolidColorBrush BackgroundColor
        {
            get { return _backgroundColor; }
            set { SetProperty(ref _backgroundColor, value, "BackgroundColor"); }
        }


        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value, "Text"); }
        }

        public bool Numeric
        {
            get { return _numeric; }
            set { SetProperty(ref _numeric, value, "Numeric"); }
        }
        #endregion

        #region Global Methods
        /// <summary>
        /// No base() is written, but the parameterless base constructor still runs first, so these
        /// assignments override its defaults.
        /// </summary>
        public ElementText()
        {
            _dragTemplateName = "TextBoxTemplate";
            // _height is a base-class field; a text box starts with a height of 6.
            _height = 6;
            _fontFamily = "Courier";
            _fontSize = 10;
            _textColor = Brushes.Black;
            _backgroundColor = Brushes.White;
            _elementType = ElementTypes.TextBox;
            this.PropertyChanged += new PropertyChangedEventHandler(ElementText_PropertyChanged);
        }

        void ElementText_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BaseEventArgs be = null;
            // Each event is raised only when it has subscribers; with none, the notification is
            // ignored.
            if (e.PropertyName == "KeyAction" && OnTextKeyAction != null)
            {
                be = new BaseEventArgs(Events.ChangeText);
                be.CurrentValue = sender;
                OnTextKeyAction(this, be);
            }
            else if (e.PropertyName == "CompleteAction" && OnTextCompleteAction != null)
            {
                // Only a string that differs from the stored text is forwarded. With _text "12", a
                // completed "12" raises nothing, while "13" raises UpdateText carrying "13". A
                // sender that is not a string is ignored.
                if (sender is string && (string)sender != _text)
                {
                    be = new BaseEventArgs(Events.UpdateText);
                    be.CurrentValue = sender;
                    OnTextCompleteAction(this, be);
                }
            }
        }

        /// <summary>
        /// Convenience overload that applies the color fully opaque (alpha 255).
        /// </summary>
        public void SetTextColor(int red, int green, int blue)
        {
            SetTextColor(red, green, blue, 255);
        }

        public void SetTextColor(int red, int green, int blue, int alpha)
        {
            // Unlike ElementLabel's version, this always goes through the TextColor setter, with
            // no option to write the field directly.
            TextColor = ProjectionManager.GetColorFromARGB(alpha, red, green, blue);
        }
        #endregion



    }
}
