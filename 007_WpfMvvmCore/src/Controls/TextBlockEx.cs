using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Controls
{
    /// <summary>
    /// This class inherits from TextBlock, and allows multilined vertical alignment.
    /// </summary>
    public class TextBlockEx : TextBlock
    {
        /// <summary>
        /// Changing either orientation recomputes padding and TextAlignment immediately.
        /// </summary>
        public static readonly DependencyProperty OrientationHProperty =
                DependencyProperty.Register("OrientationH", typeof(AlignmentH), typeof(TextBlockEx),
                 new FrameworkPropertyMetadata(OnOrientationHChanged));

        public static readonly DependencyProperty OrientationVProperty =
                DependencyProperty.Register("OrientationV", typeof(AlignmentV), typeof(TextBlockEx),
                new FrameworkPropertyMetadata(OnOrientationVChanged));

        #region private fields

        private double _textHeight;
        private double _textWidth;
        private ViewModelBase _viewModel;

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets the horizontal alignment and orientation of the textblockex text.
        /// </summary>
        public AlignmentH OrientationH
        {
            get { return (AlignmentH)GetValue(OrientationHProperty); }
            set { SetValue(OrientationHProperty, value); }
        }

        /// <summary>
        /// Gets or sets the vertical alignment and orientation of the textblockex text.
        /// </summary>
        public AlignmentV OrientationV
        {
            get { return (AlignmentV)GetValue(OrientationVProperty); }
            set { SetValue(OrientationVProperty, value); }
        }

        #endregion

        #region public events

        private static void OnOrientationHChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBlockEx)
            {
                var obj = d as TextBlockEx;
                obj.SetPadding();
            }
        }

        private static void OnOrientationVChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBlockEx)
            {
                var obj = d as TextBlockEx;
                obj.SetPadding();
            }
        }
        #endregion

        #region constructor
        public TextBlockEx()
        {
            // Starts with no padding, since SetPadding uses the top padding to place the text.
            Padding = new Thickness(0, 0, 0, 0);
            Loaded += TextBlockEx_Loaded;
            Unloaded += TextBlockEx_Unloaded;
        }

        private void TextBlockEx_Unloaded(object sender, RoutedEventArgs e)
        {
            // The view model subscription is released on unload and made again on the next load.
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= viewmodel_PropertyChanged;
                _viewModel = null;
            }
        }

        #endregion

        #region private events
        private void TextBlockEx_Loaded(object sender, RoutedEventArgs e)
        {
            SetPadding();
            if (DataContext is ViewModelBase)
            {
                var viewmodel = DataContext as ViewModelBase;
                // Subscribes to the view model on load; the subscription is released on unload.
                viewmodel.PropertyChanged -= viewmodel_PropertyChanged;
                viewmodel.PropertyChanged += viewmodel_PropertyChanged;
                _viewModel = viewmodel;
            }
        }

        private void viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Size changes from the view model move the text, so the top padding is computed
            // again.
            if (e.PropertyName=="Height" || e.PropertyName=="Width")
            {
                SetPadding();
            }
        }
        #endregion
        #region private methods

        /// <summary>
        /// Measures a text block.  Find how large a textblock wants to be, given its current size, and assigns
        /// a height and width to its local variables.
        /// </summary>
        private void CalculateTextBlockTextSizes()
        {
            // Padding is cleared and layout flushed first, so the old offset is not included in
            // the measured size.
            ResetPadding();
            _textHeight = double.NaN;
            _textWidth = double.NaN;
            // A XAML round-trip clone is measured so this control's own layout state is left
            // untouched. If parsing fails the sizes stay NaN.
            var tb =
                XamlReader.Parse(XamlWriter.Save(this)) as TextBlock;
                    // Created a deep copy to measure text block sizes
            if (tb != null)
            {
                tb.Height = double.NaN;
                tb.Measure(new Size(ActualWidth, double.PositiveInfinity));
                // The clone is arranged at the size it measured itself at.
                tb.Arrange(new Rect(tb.DesiredSize));
                _textHeight = tb.ActualHeight;
                _textWidth = tb.ActualWidth;
            }
        }

        private void ResetPadding()
        {
            Padding = new Thickness(0);
            this.UpdateLayout();
        }

        /// <summary>
        /// Sets a padding and calculates the text block size to pad the top using a fixed AlignmentV
        /// </summary>       
        public void SetPadding()
        {
            // Only bottom and center need a computed offset; top alignment just drops any padding
            // in the else branch.
            if (OrientationV == AlignmentV.Bottom || OrientationV == AlignmentV.Center)
            {
                var top = double.NaN;
                CalculateTextBlockTextSizes();
                if (OrientationV == AlignmentV.Top)
                    top = 0;
                else if (OrientationV == AlignmentV.Center)
                    top = ((ActualHeight/2) - (_textHeight/2));
                else if (OrientationV == AlignmentV.Bottom)
                    top = (ActualHeight - _textHeight);

                if (OrientationH == AlignmentH.Left)
                {
                    TextAlignment = TextAlignment.Left;
                }
                else if (OrientationH == AlignmentH.Center)
                {
                    TextAlignment = TextAlignment.Center;
                }
                else if (OrientationH == AlignmentH.Right)
                {
                    TextAlignment = TextAlignment.Right;
                }

                // Text taller than the control gives a negative top; it is held at 0 so the text
                // starts at the top edge.
                if (top < 0)
                {
                    // fix the textbox to shrink
                    top = 0;
                }

                // Only the top is padded; the horizontal placement comes from TextAlignment.
                Padding = new Thickness(0, top, 0, 0);
            }
            else
            {
                if (Padding.Top > 0)
                    Padding = new Thickness(0);

                if (OrientationH == AlignmentH.Left)
                {
                    TextAlignment = TextAlignment.Left;
                }
                else if (OrientationH == AlignmentH.Right)
                {
                    TextAlignment = TextAlignment.Right;
                }
                else if (OrientationH == AlignmentH.Center)
                {
                    TextAlignment = TextAlignment.Center;
                }
            }
            
        }
        #endregion
    }
}
