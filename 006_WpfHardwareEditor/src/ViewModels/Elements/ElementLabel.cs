/*
 * A text label element whose caption, alignment, font and colors are exposed as notifying
 * properties. Most of them carry Category, DisplayName and Description attributes for the Xceed
 * property grid, and FontFamily offers choices from FontFamilyItemsSource. The caption doubles as
 * the IProjectable key. The Set* methods let callers pass plain numbers and flags. Each one
 * converts its input to the WPF or enum type and then, depending on setProperties, either assigns
 * through the property setter or writes the backing field so no setter logic runs. Defaults are
 * Arial at size 8, top-centred, with black text on a transparent background.
 */
using System.Windows;
using System.Windows.Media;
using WpfHardwareEditor.ViewModels.Base;
using WpfHardwareEditor.ViewModels.Types;
using WpfMvvmCore.Common;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Managers;
using System.ComponentModel;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementLabel : ElementHWBase, IProjectable
    {
        #region Global Members

        protected string _caption;

        protected AlignmentH _alignH;
        protected AlignmentV _alignV;

        protected SolidColorBrush _backgroundColor;
        protected SolidColorBrush _textColor;

        protected FontWeight _fontWeight;
        protected FontStyle _fontStyle;

        protected double _fontSize, _lineHeight;
        protected string _fontFamily;
        #endregion

        #region Global Properties
        public string ProjectionKey
        {
            // The projection key is the caption itself, so two labels with the same caption share
            // a key, and a null caption gives a null key.
            get { return Caption; }
        }

        public virtual AlignmentH AlignH
        {
            get { return _alignH; }
            set { SetProperty(ref _alignH, value, "AlignH"); }
        }

        public virtual AlignmentV AlignV
        {
            get { return _alignV; }
            set { SetProperty(ref _alignV, value, "AlignV"); }
        }

        [Category("Visuals")]
        [DisplayName("FontWeight")]
        [Description("FontWeight of the current element")]
        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set { SetProperty(ref _fontWeight, value, "FontWeight"); }
        }

        [Category("Visuals")]
        [DisplayName("Italic")]
        [Description("Italic of the current element")]
        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set { SetProperty(ref _fontStyle, value, "FontStyle"); }
        }

        [Category("Color")]
        [DisplayName("BackgroundColor")]
        [Description("BackgroundColor of the current element")]
        public SolidColorBrush BackgroundColor
        {
            get { return _backgroundColor; }
            set { SetProperty(ref _backgroundColor, value, "BackgroundColor"); }
        }

        [Category("Color")]
        [DisplayName("TextColor")]
        [Description("TextColor of the current element")]
        public SolidColorBrush TextColor
        {
            get { return _textColor; }
            set { SetProperty(ref _textColor, value, "TextColor"); }
        }

        [Category("Information")]
        [DisplayName("Caption")]
        [Description("Caption of the current element")]
        public string Caption
        {
            get { return _caption; }
            set { SetProperty(ref _caption, value, "Caption"); }
        }

        [Category("Visuals")]
        [DisplayName("FontSize")]
        [Description("FontSize of the current element")]
        public double FontSize
        {
            get { return _fontSize; }
            set { SetProperty(ref _fontSize, value, "FontSize"); }
        }

        [Category("Visuals")]
        [DisplayName("LineHeight")]
        [Description("LineHeight of the current element")]
        public virtual double LineHeight
        {
            get
            {
                // A stored 0 means no line height was set and is reported as NaN, the value WPF
                // uses for automatic line spacing. The constructor starts at 0, so a new label
                // reports NaN.
                if (_lineHeight != 0)
                    return _lineHeight;

                return double.NaN;
            }
            set
            {
                SetProperty(ref _lineHeight, value, "LineHeight");
            }
        }

        [Category("Visuals")]
        [DisplayName("FontFamily")]
        [ItemsSource(typeof(FontFamilyItemsSource))]
        [Description("FontFamily of the current element")]
        public string FontFamily
        {
            get { return _fontFamily; }
            // The name is stored upper-cased, so setting "Courier New" stores "COURIER NEW".
            // Defaults written straight to the field in constructors keep their original casing.
            set { SetProperty(ref _fontFamily, value.ToUpper(), "FontFamily"); }
        }
        #endregion

        #region Global Methods
        public ElementLabel()
            : base()
        {
            _alignV = AlignmentV.Top;
            _alignH = AlignmentH.Center;
            _fontFamily = "Arial";
            _fontSize = 8;
            _lineHeight = 0;
            _textColor = Brushes.Black;
            _backgroundColor = Brushes.Transparent;
            _elementType = ElementTypes.Label;
            _dragTemplateName = "LabelTemplate";
        }

        /// <summary>
        /// Maps true to weight code 1 and false to 0, which SetFontWeight turns into Bold and
        /// Normal.
        /// </summary>
        public void SetBold(bool value, bool setProperties)
        {
            if (value)
                SetFontWeight(1, setProperties);
            else
                SetFontWeight(0, setProperties);
        }

        /// <summary>
        /// Codes 0 and 1 are shortcuts for Normal and Bold. Any other value is read as an OpenType
        /// weight: 700 gives bold and 400 gives normal. Values outside the 1 to 999 range that
        /// FromOpenTypeWeight accepts, such as 1000 or -5, throw, and the catch falls back to
        /// Normal. Because of the shortcuts, 1 means Bold here, not the thinnest OpenType weight.
        /// </summary>
        public void SetFontWeight(int weight, bool setProperties)
        {
            FontWeight fw = FontWeights.Normal;

            if (weight == 0)
            {
                fw = FontWeights.Normal;
            }
            else if (weight == 1)
            {
                fw = FontWeights.Bold;
            }
            else
            {
                try
                {
                    fw = FontWeight.FromOpenTypeWeight(weight);
                }
                catch
                {
                    fw = FontWeights.Normal;
                }
            }

            // True assigns through FontWeight and its SetProperty call; false writes _fontWeight
            // directly and bypasses it.
            if (setProperties)
            {

                FontWeight = fw;
            }
            else
            {
                _fontWeight = fw;
            }
        }



        /// <summary>
        /// The int is cast to AlignmentH without a range check, so any integer is stored even if it
        /// names no member of the enum.
        /// </summary>
        public void SetHorizontalAlignment(int value, bool setProperties)
        {
            if (setProperties)
            {
                AlignH = (AlignmentH)value;
            }
            else
            {
                _alignH = (AlignmentH)value;
            }
        }

        /// <summary>
        /// Works like SetHorizontalAlignment, for AlignmentV.
        /// </summary>
        public void SetVerticalAlignment(int value, bool setProperties)
        {
            if (setProperties)
            {
                AlignV = (AlignmentV)value;
            }
            else
            {
                _alignV = (AlignmentV)value;
            }
        }
        public void SetItalic(bool value, bool setProperties)
        {
            // The initial Italic is always replaced by the branch below: true selects Italic and
            // false selects Normal.
            FontStyle fs = FontStyles.Italic;
            if (value)
            {
                fs = FontStyles.Italic;
            }
            else
            {
                fs = FontStyles.Normal;
            }


            if (setProperties)
            {
                FontStyle = fs;
            }
            else
            {
                _fontStyle = fs;
            }
        }

        /// <summary>
        /// Convenience overload that applies the color fully opaque (alpha 255) and always goes
        /// through the BackgroundColor setter.
        /// </summary>
        public void SetBackgroundColor(int red, int green, int blue)
        {
            SetBackgroundColor(red, green, blue, 255, true);
        }
        public void SetBackgroundColor(int red, int green, int blue, int alpha, bool setProperties)
        {
            if (setProperties)
            {
                // GetColorFromARGB takes alpha first, so red, green and blue follow it in that
                // order.
                BackgroundColor = ProjectionManager.GetColorFromARGB(alpha, red, green, blue);
            }
            else
            {
                _backgroundColor = ProjectionManager.GetColorFromARGB(alpha, red, green, blue);
            }
        }

        /// <summary>
        /// Convenience overload that applies the color fully opaque and goes through the TextColor
        /// setter.
        /// </summary>
        public void SetTextColor(int red, int green, int blue)
        {
            SetTextColor(red, green, blue, 255, true);
        }

        public void SetTextColor(int red, int green, int blue, int alpha, bool setProperties)
        {
            if (setProperties)
            {
                TextColor = ProjectionManager.GetColorFromARGB(alpha, red, green, blue);
            }
            else
            {
                _textColor = ProjectionManager.GetColorFromARGB(alpha, red, green, blue);
            }
        }
        #endregion


        
    }
}
