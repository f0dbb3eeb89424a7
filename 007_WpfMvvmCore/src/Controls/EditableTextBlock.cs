/*
 * Lets the user edit a TextBlock's text in place through an adorner laid over it. IsInEditMode
 * drives the whole cycle: a double click sets it true, its change callback shows or hides the
 * adorner, and Commit writes the edited text back and sets it false, which removes the editor.
 * Because the property binds two-way by default, a bound view model can start editing and also
 * sees when editing ends. The _adorner field is the only state, and it keeps ShowEditor and
 * HideEditor from acting twice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace WpfMvvmCore.Controls
{
    /// <summary>
    /// A TextBlock that can be edited in place: a double click (or setting IsInEditMode) shows an
    /// EditableTextBlockAdorner with a TextBox over it. Enter or leaving the box commits the
    /// text; Escape leaves edit mode without taking it.
    /// </summary>
    public class EditableTextBlock : TextBlock
    {
        public static readonly DependencyProperty IsInEditModeProperty =
            DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(EditableTextBlock),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsInEditModeChanged));

        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(int), typeof(EditableTextBlock), new FrameworkPropertyMetadata(0));

        private EditableTextBlockAdorner _adorner;

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        /// <summary>
        /// Longest text the editor accepts; 0 means no limit.
        /// </summary>
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        private static void OnIsInEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = (EditableTextBlock)d;
            if ((bool)e.NewValue)
                textBlock.ShowEditor();
            else
                textBlock.HideEditor();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Only the second click of a double click starts editing; single clicks keep the
            // TextBlock's usual handling.
            if (e.ClickCount == 2)
            {
                IsInEditMode = true;
                e.Handled = true;
            }
        }

        private void ShowEditor()
        {
            var layer = AdornerLayer.GetAdornerLayer(this);
            // Without an adorner layer no editor appears, although IsInEditMode stays true.
            if (layer == null || _adorner != null)
                return;

            _adorner = new EditableTextBlockAdorner(this);
            _adorner.SetText(Text);
            _adorner.TextBoxKeyUp += Adorner_TextBoxKeyUp;
            _adorner.TextBoxLostFocus += Adorner_TextBoxLostFocus;
            layer.Add(_adorner);
        }

        private void HideEditor()
        {
            if (_adorner == null)
                return;

            // Detached first, so the focus loss caused by the removal commits nothing.
            _adorner.TextBoxKeyUp -= Adorner_TextBoxKeyUp;
            _adorner.TextBoxLostFocus -= Adorner_TextBoxLostFocus;
            _adorner.ClearPreviewLabel();

            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
                layer.Remove(_adorner);
            // Cleared so that the next ShowEditor builds a fresh adorner.
            _adorner = null;
        }

        private void Commit(TextBox textBox)
        {
            // SetCurrentValue keeps any binding on Text in place, where SetValue would replace it
            // with a local value.
            SetCurrentValue(TextProperty, textBox.Text);
            // The change callback runs HideEditor, which detaches the handlers before it removes
            // the adorner.
            IsInEditMode = false;
        }

        private void Adorner_TextBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Commit((TextBox)sender);
                e.Handled = true;
            }
        }

        private void Adorner_TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // After an Enter commit the handlers are already detached, so the text is not
            // committed a second time.
            Commit((TextBox)sender);
        }
    }
}
