/*
 * Single-line text editor for picture masks: a WPF TextBox that draws its background and frame
 * through a theme and tracks editing in a three-step focus state. Getting focus sets Changing, the
 * first real key press while in Changing clears the text, and any text change sets Changed. Return
 * hands the text to OnInputConfirm, Escape goes to OnInputEscape, and losing focus restores the
 * confirmed text in acttext and sets Normal. Text set from code raises suppress_focuschanged so it
 * does not count as a user edit, and OnFocusChanged is raised for every unsuppressed state change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using LseWin.LSE.FontList;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Themes;

/* LasalUIControl - allgemeine Control-Eigenschaften (Hintergrund incl. Theme, Vordergrund, Maus) */

namespace LseWin.LSE.WPF
{
    class LasalUIControlEditor : TextBox, ILasalUIControlEditor
    {
// LtpTheme
        public ILasalTheme theme;
        /// <summary>
        /// Hatch, background and frame colours are only passed to theme.Render in OnRender;
        /// color_text instead drives the TextBox Foreground.
        /// </summary>
        protected System.Windows.Media.Color color_hatch;
        protected System.Windows.Media.Color color_back;
        protected System.Windows.Media.Color color_tl;
        protected System.Windows.Media.Color color_br;
        protected System.Windows.Media.Color color_text;
        /// <summary>
        /// Toggled by mouse enter and leave to highlight the frame while the pointer is over the
        /// editor.
        /// </summary>
        bool frame_invers;
        bool color_invers;
// LasalUIControlEditor
        EditorType type;
        /// <summary>
        /// Last confirmed text, shown again when focus is lost and on Return when no confirm
        /// handler is set.
        /// </summary>
        string acttext;
        ILasalFont font;
        /// <summary>
        /// While true, text changes made in code leave focus_state alone and raise no
        /// OnFocusChanged.
        /// </summary>
        bool suppress_focuschanged;
        FocusState focus_state;

// ILasalUIControlEditor

        public EditorType Type { get { return this.type; } set { this.type = value; } }
        public InputSaveDelegate OnInputConfirm { get; set; }
        public InputEscapeDelegate OnInputEscape { get; set; }
        public InputFocusDelegate OnFocusChanged { get; set; }
        public IncDecDelegate OnInputIncDec { get; set; }
        public InputOpenToucheditorDelegate OnOpenToucheditor { get; set; }
// ILasalTheme
        public ILasalTheme Theme
        {
            get { return this.theme; }
            set { if (this.theme != value) { this.theme = value; this.InvalidateVisual(); } }
        }
        public System.Windows.Media.Color ColorHatch
        {
            get { return this.color_hatch; }
            set { if (this.color_hatch != value) { this.color_hatch = value; this.InvalidateVisual(); } }
        }
        public System.Windows.Media.Color ColorBackground
        {
            get { return this.color_back; }
            // The stored colour keeps its alpha for the theme, but the TextBox's own brush gets
            // alpha 0. The box itself stays transparent, and the themed background drawn in
            // OnRender shows through.
            set { if (this.color_back != value) { this.color_back = value; System.Windows.Media.Color c = new System.Windows.Media.Color(); c.R = value.R; c.G = value.G; c.B = value.B; c.A = 0; this.Background = new System.Windows.Media.SolidColorBrush(c); this.InvalidateVisual(); } }
        }
        public System.Windows.Media.Color ColorTopLeft
        {
            get { return this.color_tl; }
            set { if (this.color_tl != value) { this.color_tl = value; this.InvalidateVisual(); } }
        }
        public System.Windows.Media.Color ColorBottomRight
        {
            get { return this.color_br; }
            set { if (this.color_br != value) { this.color_br = value; this.InvalidateVisual(); } }
        }
        public System.Windows.Media.Color ColorText
        {
            get { return this.color_text; }
            set { if (this.color_text != value) { this.color_text = value; this.Foreground = new System.Windows.Media.SolidColorBrush(this.color_text); this.InvalidateVisual(); } }
        }
        public bool FrameInvert
        {
            get { return this.frame_invers; }
            set { if (this.frame_invers != value) { this.frame_invers = value; this.InvalidateVisual(); } }
        }
        public bool ColorInvert
        {
            get { return this.color_invers; }
            set { if (this.color_invers != value) { this.color_invers = value; this.InvalidateVisual(); } }
        }

        /// <summary>
        /// While the user has unconfirmed edits (Changed), only acttext is updated, so a refresh
        /// does not overwrite what is being typed.
        /// </summary>
        public string ActText
        {
            get { return this.acttext; }
            set
            {
                this.acttext = value;
                if (this.focus_state != FocusState.Changed)
                {
                    this.suppress_focuschanged = true;
                    this.Text = value;
                    this.suppress_focuschanged = false;
                }
            }
        }

        /// <summary>
        /// Returns the pending edit while in Changed, otherwise the confirmed text.
        /// </summary>
        public string GetActualEditorText()
        {
            if (this.focus_state == FocusState.Changed) return this.Text;
            return this.ActText;
        }

        /// <summary>
        /// Sets Changing directly, without raising OnFocusChanged, so the next real key press
        /// replaces this text.
        /// </summary>
        public void SetTextToActiveChanged(string str)
        {
            this.focus_state = FocusState.Changing;
            this.suppress_focuschanged = true;
            this.Text = str;
            this.suppress_focuschanged = false;
        }

        public ILasalFont Font
        {
            get { return this.font; }
            set
            {
                if (value != this.font)
                {
                    this.font = value;
                    if (this.font != null)
                    {
                        this.FontFamily = this.font.FontFamily;
                        // Converts points to WPF device-independent units, so 12pt becomes 16. A
                        // null font leaves the current font settings as they are.
                        this.FontSize = (double)new FontSizeConverter().ConvertFrom(this.font.FontSize + "pt");
                        this.FontStyle = this.font.Italic ? FontStyles.Italic : FontStyles.Normal;
                        this.FontWeight = this.font.Bold ? FontWeights.Bold : FontWeights.Normal;
                        this.InvalidateVisual();
                    }
                }
            }
        }

        public FocusState FocusState
        {
            get { return this.focus_state; }
            // Setting a different state raises OnFocusChanged unless suppressed; setting the same
            // state does nothing.
            private set
            {
                if (this.suppress_focuschanged == false && value != this.focus_state)
                {
                    this.focus_state = value;
                    if (this.OnFocusChanged != null) this.OnFocusChanged(this.focus_state);
                }
            }
        }

        #region Construct/Destruct

        public LasalUIControlEditor()
        {
            this.theme = null;
            this.type = EditorType.Generic;
            this.OnInputConfirm = null;
            this.OnInputIncDec = null;
            this.suppress_focuschanged = false;
            this.focus_state = FocusState.Normal;
            this.acttext = null;
            this.frame_invers = false;
            this.color_invers = false;
            this.color_hatch = new System.Windows.Media.Color();
            this.color_back = new System.Windows.Media.Color();
            this.color_tl = new System.Windows.Media.Color();
            this.color_br = new System.Windows.Media.Color();
            this.color_text = new System.Windows.Media.Color();
            // Alpha 0 makes the default background transparent, whatever the RGB values.
            System.Windows.Media.Color col = new System.Windows.Media.Color();
            col.A = 0;
            col.R = 0;
            col.G = 0xFF;
            col.B = 0xFF;
            this.Background = new System.Windows.Media.SolidColorBrush(col);
            this.BorderThickness = new Thickness(0.0);
        }

        #endregion

        #region Mouse/Focus Messages

        protected override void OnContextMenuOpening(System.Windows.Controls.ContextMenuEventArgs e) { if (this.Focusable == true) base.OnContextMenuOpening(e); }
        /// <summary>
        /// Enter and leave each flip FrameInvert, which relies on the two events coming in pairs.
        /// Non-focusable editors get no hover highlight, context menu or cursor change.
        /// </summary>
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e) { base.OnMouseEnter(e); if (this.Focusable == true) this.FrameInvert = !this.FrameInvert; }
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e) { base.OnMouseLeave(e); if (this.Focusable == true) this.FrameInvert = !this.FrameInvert; }
        /// <summary>
        /// The touch editor opens only when a handler is set; a null argument counts as a left
        /// click.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        { base.OnMouseDown(e); if (this.OnOpenToucheditor != null) if (e == null || e.ChangedButton == System.Windows.Input.MouseButton.Left) this.OnOpenToucheditor(); }
        protected override void OnQueryCursor(System.Windows.Input.QueryCursorEventArgs e) { if (this.Focusable == true) base.OnQueryCursor(e); }
        /// <summary>
        /// Every unsuppressed text change marks the edit as pending.
        /// </summary>
        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e) { base.OnTextChanged(e); this.FocusState = FocusState.Changed; }

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // PageUp and PageDown step the value through OnInputIncDec. The handler may change the
            // state by reference, and writing it back through the property raises OnFocusChanged
            // when it differs.
            if (e.Key == System.Windows.Input.Key.PageUp)
            {
                if (this.OnInputIncDec != null)
                {
                    FocusState state = this.FocusState;
                    this.OnInputIncDec(true, ref state);
                    this.FocusState = state;
                }
            }
            else if (e.Key == System.Windows.Input.Key.PageDown)
            {
                if (this.OnInputIncDec != null)
                {
                    FocusState state = this.FocusState;
                    this.OnInputIncDec(false, ref state);
                    this.FocusState = state;
                }
            }
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // In Changing, the first key other than a modifier, Escape or Return clears the text
            // before TextBox handles the key, so typing replaces the shown value instead of
            // appending to it.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (this.OnInputEscape != null) this.OnInputEscape();
            }
            else if (e.Key != System.Windows.Input.Key.LeftCtrl && e.Key != System.Windows.Input.Key.RightCtrl && e.Key != System.Windows.Input.Key.LeftShift && e.Key != System.Windows.Input.Key.RightShift && e.Key != System.Windows.Input.Key.LeftAlt && e.Key != System.Windows.Input.Key.RightAlt && e.Key != System.Windows.Input.Key.Return && this.focus_state == FocusState.Changing) this.Text = "";
            base.OnKeyDown(e);
            // Return is handled after the base call. Accepted text becomes the new acttext and the
            // state goes back to Changing; rejected text stays in the box as Changed. Without a
            // confirm handler the text is reverted to acttext.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (this.OnInputConfirm != null)
                {
                    if (this.OnInputConfirm(this.Text) == true)
                    {
                        this.acttext = this.Text;
                        this.FocusState = FocusState.Changing;
                    }
                }
                else
                {
                    this.Text = this.acttext;
                    this.FocusState = FocusState.Changing;
                }
            }
        }
        protected override void OnGotFocus(RoutedEventArgs e) { base.OnGotFocus(e); this.FocusState = FocusState.Changing; }
        /// <summary>
        /// The text is restored before the state is set, so the final state is Normal even if the
        /// restore raises OnTextChanged.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e) { base.OnLostFocus(e); this.Text = this.acttext; this.FocusState = FocusState.Normal; }

        #endregion

        #region Draw Message

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (this.theme != null)
            {
                // Padding follows the content alignment. With Left and Top alignment and all theme
                // deltas at 4, Padding becomes (2, 2, -2, -2); each centred side gets -2.
                int l = 0, r = 0, t = 0, b = 0;
                if (this.HorizontalContentAlignment == System.Windows.HorizontalAlignment.Left) l = this.theme.Delta_l;
                else if (this.HorizontalContentAlignment == System.Windows.HorizontalAlignment.Right) r = -this.theme.Delta_r;
                if (this.VerticalContentAlignment == System.Windows.VerticalAlignment.Top) t = this.theme.Delta_t;
                else if (this.VerticalContentAlignment == System.Windows.VerticalAlignment.Bottom) b = -this.theme.Delta_b;
                this.Padding = new Thickness(l - 2, t - 2, r - 2, b - 2);
                this.theme.Render(drawingContext, this.Width, this.Height, this.color_back, this.color_hatch, this.color_tl, this.color_br, this.color_invers, this.frame_invers);
            }
        }

        #endregion

        #region ILasalUIControl mapping

        /// <summary>
        /// Explicit interface members that forward to the TextBox's own members of the same name.
        /// </summary>
        System.Windows.Point ILasalUIControl.PointToScreen(System.Windows.Point a) { return this.PointToScreen(a); }
        System.Windows.Visibility ILasalUIControl.Visibility { get { return this.Visibility; } set { this.Visibility = value; } }
        System.Windows.VerticalAlignment ILasalUIControl.VerticalAlignment { get { return this.VerticalAlignment; } set { this.VerticalAlignment = value; } }
        System.Windows.HorizontalAlignment ILasalUIControl.HorizontalAlignment { get { return this.HorizontalAlignment; } set { this.HorizontalAlignment = value; } }
        System.Windows.Thickness ILasalUIControl.Margin { get { return this.Margin; } set { this.Margin = value; } }
        event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseDown { add { this.MouseDown += value; } remove { this.MouseDown -= value; } }
        event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseUp { add { this.MouseUp += value; } remove { this.MouseUp -= value; } }
        event System.Windows.RoutedEventHandler ILasalUIControl.LostFocus { add { this.LostFocus += value; } remove { this.LostFocus -= value; } }
        event System.Windows.RoutedEventHandler ILasalUIControl.GotFocus { add { this.GotFocus += value; } remove { this.GotFocus -= value; } }

        #endregion
    }
}
