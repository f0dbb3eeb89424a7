/*
 * Overlays a TextBox on an EditableTextBlock for in-place editing. The box copies the block's font
 * settings through bindings, is sized a little larger than the block on each arrange and takes
 * focus then. Escape turns off the block's edit mode; callers reach the box's LostFocus and KeyUp
 * through pass-through events and fill it with SetText. If the block's parent is a Grid, a hidden
 * label in that Grid mirrors the typed text until ClearPreviewLabel empties it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace WpfMvvmCore.Controls
{
    public class EditableTextBlockAdorner : Adorner
    {
        /// <summary>
        /// Handlers are attached straight to the inner TextBox, so the sender they receive is the
        /// box, not the adorner.
        /// </summary>
        public event RoutedEventHandler TextBoxLostFocus
        {
            add { _textBox.LostFocus += value; }
            remove { _textBox.LostFocus -= value; }
        }

        public event KeyEventHandler TextBoxKeyUp
        {
            add { _textBox.KeyUp += value; }
            remove { _textBox.KeyUp -= value; }
        }

        public void ClearPreviewLabel()
        {
            if (_previewLabel != null)
                _previewLabel.Content = string.Empty;
        }

        #region Fields

        private readonly VisualCollection _collection;
        private readonly TextBox _textBox;
        private readonly FrameworkElement _textBlock;

        /// <summary>
        /// Previews text to another label that exists in the parent's grid.
        /// </summary>
        private readonly Label _previewLabel;

        #endregion

        #region Constructors

        public EditableTextBlockAdorner(EditableTextBlock adornedElement) : base(adornedElement)
        {
            _collection = new VisualCollection(this);
            _textBox = new TextBox
            {
                TextAlignment = TextAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            _textBlock = adornedElement;

            //set the TextBox's data bindings
            var fontFamilyBinding = new Binding("FontFamily") {Source = adornedElement};
            var fontSizeBinding = new Binding("FontSize") {Source = adornedElement};
            var fontStyleBinding = new Binding("FontStyle") {Source = adornedElement};
            var fontWeightBinding = new Binding("FontWeight") {Source = adornedElement};
            _textBox.SetBinding(TextBox.FontFamilyProperty, fontFamilyBinding);
            _textBox.SetBinding(TextBox.FontSizeProperty, fontSizeBinding);
            _textBox.SetBinding(TextBox.FontStyleProperty, fontStyleBinding);
            _textBox.SetBinding(TextBox.FontWeightProperty, fontWeightBinding);
            // MaxLength is copied once rather than bound, so later changes on the block are not
            // picked up.
            _textBox.MaxLength = adornedElement.MaxLength;
            _textBox.Margin = new Thickness(4, 2, 4, 4);
            _textBox.KeyUp += _textBox_KeyUp;
            _textBox.TextChanged += _textBox_TextChanged;
            _textBox.Unloaded += _textBox_Unloaded;
            _collection.Add(_textBox);

            // _previewLabel is always null at this point in the constructor, so only the Parent
            // check decides.
            if (adornedElement.Parent is Grid && _previewLabel == null)
            {
                var root = adornedElement.Parent as Grid;

                // Add the label to the root.
                _previewLabel = new Label
                {
                    Visibility = Visibility.Hidden,
                    IsHitTestVisible = false,
                    Height = 0.1
                };

                root.Children.Add(_previewLabel);
            }
        }

        #endregion

        #region Events

        private void _textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_previewLabel != null)
                _previewLabel.Content = _textBox.Text;
        }

        public void SetText(string text)
        {
            if (_textBox != null)
            {
                _textBox.Text = text;
                // Selecting all lets the first keystroke replace the seeded text.
                _textBox.SelectAll();
            }
        }

        /// <summary>
        /// Detaching on unload releases the adorner's own handlers; subscribers added through the
        /// pass-through events stay attached.
        /// </summary>
        private void _textBox_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_textBox != null)
            {
                _textBox.KeyUp -= _textBox_KeyUp;
                _textBox.TextChanged -= _textBox_TextChanged;
                _textBox.Unloaded -= _textBox_Unloaded;
            }
        }

        private void _textBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                //Cancel all changes.
                if (_textBlock is EditableTextBlock) (_textBlock as EditableTextBlock).IsInEditMode = false;
            }
        }

        /// <summary>
        /// GetVisualChild and VisualChildrenCount expose the collection to WPF's visual tree walk;
        /// the collection holds just the TextBox.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _collection[index];
        }

        protected override int VisualChildrenCount => _collection.Count;

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Two extra device-independent units in width and height let the box cover the block's
            // edges; Focus is called on every arrange pass.
            _textBox.Arrange(new Rect(0, 0, _textBlock.ActualWidth + 2, _textBlock.ActualHeight + 2));
            _textBox.Focus();
            return finalSize;
        }

        #endregion
    }
}
