/*
 * Implements an attached behaviour that keeps a TextBox read-only until the user double-clicks it
 * or presses F2, then makes it editable with a white background and puts the caret at the
 * character boundary nearest the pointer. When the box loses focus it becomes read-only again with
 * the default brush. The static handlers are shared by every attached text box. Unloaded removes
 * them, and Loaded adds them back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WpfMvvmCore.Behaviours {
    public class TextboxEditableBehaviour {
        /// <summary>
        /// The property has no default in its metadata, so it starts as false. AttachChanged runs
        /// whenever the value actually changes.
        /// </summary>
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(TextboxEditableBehaviour), new PropertyMetadata(AttachChanged));
        public static void SetAttach(DependencyObject d, bool value) {
            d.SetValue(AttachProperty, value);
        }
        private static void AttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var textbox = d as TextBox;

            if (textbox != null) {
                textbox.IsReadOnly = true;
                textbox.Focusable = true;

                DisableEdit(textbox);

                // Removing before adding keeps at most one subscription per handler, even when
                // AttachChanged or Loaded runs more than once.
                textbox.MouseDoubleClick -= textbox_MouseDoubleClick;
                textbox.MouseDoubleClick += textbox_MouseDoubleClick;

                textbox.LostFocus -= textbox_LostFocus;
                textbox.LostFocus += textbox_LostFocus;

                textbox.PreviewKeyUp -= textbox_PreviewKeyUp;
                textbox.PreviewKeyUp += textbox_PreviewKeyUp;

                textbox.Unloaded -= textbox_Unloaded;
                textbox.Unloaded += textbox_Unloaded;

                textbox.Loaded -= textbox_Loaded;
                textbox.Loaded += textbox_Loaded;
            }
        }

        /// <summary>
        /// This only restores the handlers removed on Unloaded. It leaves IsReadOnly and Background
        /// as they were.
        /// </summary>
        private static void textbox_Loaded(object sender, RoutedEventArgs e) {
            var textbox = sender as TextBox;

            if (textbox != null) {
                textbox.MouseDoubleClick -= textbox_MouseDoubleClick;
                textbox.MouseDoubleClick += textbox_MouseDoubleClick;
                textbox.LostFocus -= textbox_LostFocus;
                textbox.LostFocus += textbox_LostFocus;
                textbox.PreviewKeyUp -= textbox_PreviewKeyUp;
                textbox.PreviewKeyUp += textbox_PreviewKeyUp;
            }
        }

        private static void textbox_Unloaded(object sender, RoutedEventArgs e) {
            var textbox = sender as TextBox;

            if (textbox != null) {
                // Removes the handlers when the text box unloads. Unloaded itself stays
                // subscribed, and a later load or Attach change adds the handlers again.
                textbox.MouseDoubleClick -= textbox_MouseDoubleClick;
                textbox.LostFocus -= textbox_LostFocus;
                textbox.PreviewKeyUp -= textbox_PreviewKeyUp;
            }
        }

        private static void textbox_PreviewKeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.F2){
                // F2 gives no click point, so the current pointer position relative to the text
                // box is used instead.
                SetEdit(sender as TextBox, Mouse.GetPosition(sender as UIElement));
            }
        }

        private static void textbox_LostFocus(object sender, RoutedEventArgs e) {
            DisableEdit(sender as TextBox);
        }

        private static void textbox_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            SetEdit(sender as TextBox, e.GetPosition(sender as UIElement));
        }

        private static void SetEdit(TextBox textbox, Point position) {
            if (textbox != null) {
                // The state is read before unlocking, so the caret is moved only when entering
                // edit mode. A repeat trigger while the box is already editable leaves the
                // existing selection alone.
                bool readOnly = textbox.IsReadOnly;

                textbox.Background = Brushes.White;
                textbox.IsReadOnly = false;

                // Focus is needed so that a later LostFocus can switch the box back to read-only.
                textbox.Focus();

                if (readOnly)
                {
                    textbox.Select(GetRoundedCharacterIndexFromPoint(textbox, position), 0);
                }
            }
        }
        private static void DisableEdit(TextBox textbox) {
            if (textbox != null) {
                textbox.IsReadOnly = true;
                textbox.Background = DefaultColor();
            }
        }
        private static SolidColorBrush DefaultColor() {
            // A new brush is built on each call from the ARGB hex string.
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF0F0F0"));
        }
        /// <summary>
        /// Rounds to the nearer edge of the character under the point. For example, if the
        /// character spans x=30 to x=38 (width 8), a point at x=35 gives 35+4=39&gt;38 and moves
        /// one index to the right. A point at x=33 gives 37 and keeps the index.
        /// </summary>
        private static int GetRoundedCharacterIndexFromPoint(TextBox textBox, Point dropPoint) {
            int index = textBox.GetCharacterIndexFromPoint(dropPoint, true);
            Rect caretRect = textBox.GetRectFromCharacterIndex(index, trailingEdge: false);
            Rect nextCaretRect = textBox.GetRectFromCharacterIndex(index, trailingEdge: true);
            double characterWidth = nextCaretRect.X - caretRect.X;
            
            if (dropPoint.X + characterWidth / 2 > nextCaretRect.X) {
                ++index;
            }
            return index;
        }
    }
}
