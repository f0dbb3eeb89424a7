/*
 * Builds a drop-down control from a Grid that stacks a zero-sized WPF ComboBox, a
 * LasalUIControlLabel that draws the visible face, and a small symbol image. Text, frame, theme
 * and font properties pass straight through to the label. The combo colors are written into the
 * ComboBox's own resources. AddDropDown fills the list and records, for each position, the
 * caller's line index. When the user picks an entry, the selection handler maps the position back
 * to that line index and reports it through OnConfirmDropDown. OpenDropDown shows the list and
 * applies the selection stored in ComboSelectionIndex.
 */
using LseWin.LSE.FontList;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Picturemask;
using LseWin.LSE.Themes;
using OnlineEvnofen;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace LseWin.LSE.WPF {
    class LasalUIControlComboBox : Grid, ILasalUI.ILasalUIControlComboBox, ILasalUI.ILasalUIControlLabel, ILasalUI.ILasalUIControlFrame {

        LasalUIControlLabel label;
        Image img;

        /// <summary>
        /// Maps drop-down position to the caller's line index; only the first 255 items get an
        /// entry, and later items are shown but raise no confirmation when selected.
        /// </summary>
        uint[] index;

        /// <summary>
        /// Selection applied by OpenDropDown; it starts as the new ComboBox's SelectedIndex, which
        /// is -1 for an empty box.
        /// </summary>
        int combo_sel_index;
        System.Windows.Media.Color color_combo_background;
        System.Windows.Media.Color color_combo_text;
        System.Windows.Media.Color color_combo_text_inactive;
        System.Windows.Media.Color color_combo_selected_background;
        System.Windows.Media.Color color_combo_selected_text;

        public ComboBox combobox { get; private set; }

        public VerticalAlignment VerticalComboAlignment { get; set; }
        public HorizontalAlignment HorizontalComboAlignment { get; set; }

        public OnConfirmDropDownDelegate OnConfirmDropDown { get; set; }

        public LasalUIControlComboBox() {
            label = new LasalUIControlLabel();
            index = new uint[255];

            combobox = new ComboBox();

            combo_sel_index = combobox.SelectedIndex;

            // Zero size keeps the ComboBox itself from being drawn, so the label covers the area
            // while the list still opens from the bottom-left corner.
            combobox.Width = 0;
            combobox.Height = 0;

            combobox.VerticalAlignment = VerticalAlignment.Bottom;
            combobox.HorizontalAlignment = HorizontalAlignment.Left;

            VerticalComboAlignment = VerticalAlignment.Center;
            HorizontalComboAlignment = HorizontalAlignment.Left;

            combobox.SelectionChanged += combobox_SelectionChanged;

            combobox.IsSynchronizedWithCurrentItem = true;
            // Keeping the inner ComboBox out of the tab order stops keyboard navigation from
            // landing on the invisible control.
            combobox.IsTabStop = false;

            img = new Image();
            img.VerticalAlignment = VerticalAlignment.Bottom;
            img.HorizontalAlignment = HorizontalAlignment.Right;
            img.Width = 16;
            img.Height = 16;
            img.Opacity = 0.5;

            // Grid draws children in the order they are added, so the label lies over the combo
            // box and the symbol over both.
            this.Children.Add(combobox);
            this.Children.Add(label);
            this.Children.Add(img);
        }

        public System.Windows.Media.ImageSource Symbol {
            get { return img.Source; }
            set { img.Source = value; }
        }

        public string ActText {
            get { return label.ActText; }
            set { label.ActText = value; }
        }

        public System.Windows.Media.Color ColorText {
            get { return label.ColorText; }
            set { label.ColorText = value; }
        }

        public System.Windows.Media.Color ColorBottomRight {
            get { return label.ColorBottomRight; }
            set { label.ColorBottomRight = value; }
        }

        public System.Windows.Media.Color ColorTopLeft {
            get { return label.ColorTopLeft; }
            set { label.ColorTopLeft = value; }
        }

        public System.Windows.Media.Color ColorHatch {
            get { return label.ColorHatch; }
            set { label.ColorHatch = value; }
        }

        public System.Windows.Media.Color ColorBackground {
            get { return label.ColorBackground; }
            set { label.ColorBackground = value; }
        }

        public int ComboSelectionIndex {
            get { return combo_sel_index; }
            set { combo_sel_index = value; }
        }

        public System.Windows.Media.Color ColorComboBackground {
            get { return color_combo_background; }
            set {
                color_combo_background = value;
                // Setting a SystemColors brush key in the ComboBox's own resources recolors the
                // template parts that look up that key; an existing entry is removed first because
                // ResourceDictionary.Add throws on a duplicate key.
                if(combobox.Resources.Contains(SystemColors.WindowBrushKey))
                    combobox.Resources.Remove(SystemColors.WindowBrushKey);
                combobox.Resources.Add(SystemColors.WindowBrushKey, new SolidColorBrush(value));
            }
        }

        public System.Windows.Media.Color ColorComboText {
            get { return color_combo_text; }
            set {
                color_combo_text = value;
                if(combobox.Resources.Contains(SystemColors.WindowTextBrushKey))
                    combobox.Resources.Remove(SystemColors.WindowTextBrushKey);
                combobox.Resources.Add(SystemColors.WindowTextBrushKey, new SolidColorBrush(value));
            }
        }

        public System.Windows.Media.Color ColorComboTextInactive {
            get { return color_combo_text_inactive; }
            // The color is only stored here, so it affects inactive items added after the change
            // and leaves existing items unchanged.
            set { color_combo_text_inactive = value; }
        }

        public System.Windows.Media.Color ColorComboSelectedBackground {
            get { return color_combo_selected_background; }
            set {
                color_combo_selected_background = value;
                if(combobox.Resources.Contains(SystemColors.HighlightBrushKey))
                    combobox.Resources.Remove(SystemColors.HighlightBrushKey);
                combobox.Resources.Add(SystemColors.HighlightBrushKey, new SolidColorBrush(value));
            }
        }

        public System.Windows.Media.Color ColorComboSelectedText {
            get { return color_combo_selected_text; }
            set {
                color_combo_selected_text = value;
                if(combobox.Resources.Contains(SystemColors.HighlightTextBrushKey))
                    combobox.Resources.Remove(SystemColors.HighlightTextBrushKey);
                combobox.Resources.Add(SystemColors.HighlightTextBrushKey, new SolidColorBrush(value));
            }
        }

        public bool ThemeInvert {
            get { return label.ThemeInvert; }
            set { label.ThemeInvert = value; }
        }

        public ILasalTheme Theme {
            get { return label.Theme; }
            // The symbol is inset by the theme's padding, read back through the label after the
            // theme is assigned.
            set { label.Theme = value; img.Margin = label.Theme.GetPadding(); }
        }

        public HorizontalAlignment HorizontalContentAlignment {
            get { return label.HorizontalContentAlignment; }
            set { label.HorizontalContentAlignment = value; }
        }

        public VerticalAlignment VerticalContentAlignment {
            get { return label.VerticalContentAlignment; }
            set { label.VerticalContentAlignment = value; }
        }

        public ILasalFont Font {
            get { return label.Font; }
            set { label.Font = value; }
        }
        /// <summary>
        /// The font is read in AddDropDown, so it applies only to items added after it is set.
        /// </summary>
        public ILasalFont DropDownFont { get; set; }

        /// <summary>
        /// The new keyword hides the Grid property, so the label is resized only when Width is set
        /// through this type; setting it through a Grid or FrameworkElement reference leaves the
        /// label at its old size.
        /// </summary>
        public new double Width {
            get {
                return base.Width;
            }
            set {
                base.Width = value;
                label.Width = value;
            }
        }
        public new double Height {
            get {
                return base.Height;
            }
            set {
                base.Height = value;
                label.Height = value;
            }
        }

        public void AddDropDown(string txt, uint lineindex, double lineheight, bool is_inactive) {
            // The item's position is its index before it is added; for example, the first call
            // with lineindex 7 stores index[0] = 7, and picking that item later reports 7.
            if(combobox.Items.Count < this.index.Length)
                this.index[combobox.Items.Count] = lineindex;

            ComboBoxItem item = new ComboBoxItem();

            item.Height = lineheight;
            // Items take the control's current width, so the width should be set before the list
            // is filled.
            item.Width = this.Width;
            item.Content = txt;

            if(is_inactive) {
                // Inactive items get the inactive color and are made non-focusable.
                item.Foreground = new SolidColorBrush(color_combo_text_inactive);
                item.Focusable = false;
            }

            item.VerticalContentAlignment = VerticalComboAlignment;
            item.HorizontalContentAlignment = HorizontalComboAlignment;

            if(DropDownFont != null) {
                item.FontFamily = DropDownFont.FontFamily;
                item.FontSize = DropDownFont.FontPtSize;
            }

            combobox.Items.Add(item);
        }

        public void ClearDropDown() {
            // The index map is not cleared; the next AddDropDown overwrites it again from position
            // 0, and a selection change to -1 caused by clearing is ignored by the handler.
            combobox.Items.Clear();
        }

        public void OpenDropDown() {
            try {
                // The list opens only when it has items; setting the stored selection raises
                // SelectionChanged when the value differs from the current one, which in turn
                // fires OnConfirmDropDown.
                combobox.IsDropDownOpen = combobox.HasItems;
                combobox.SelectedIndex = combo_sel_index;
            } catch { }

            // Focus is tried in its own block, so it is still attempted after the opening step
            // throws; exceptions from either step are swallowed.
            try {
                combobox.Focus();
            } catch { }
        }

        public void GetPadding(out ILasalRoom room) {
            label.GetPadding(out room);
        }

        private void combobox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // A SelectedIndex of -1 (no selection) and positions beyond the 255-entry map are
            // ignored; any other selection reports the caller's line index.
            if(OnConfirmDropDown != null && combobox.SelectedIndex >= 0 && combobox.SelectedIndex < index.Length)
                OnConfirmDropDown(index[combobox.SelectedIndex]);
        }

        /// <summary>
        /// The explicit ILasalUIControl members forward to the Grid container, so callers of the
        /// interface position and listen to the whole control rather than the inner ComboBox.
        /// </summary>
        Point ILasalUIControl.PointToScreen(Point a) {
            return this.PointToScreen(a);
        }

        System.Windows.Visibility ILasalUIControl.Visibility {
            get {
                return this.Visibility;
            }
            set {
                this.Visibility = value;
            }
        }

        System.Windows.VerticalAlignment ILasalUIControl.VerticalAlignment {
            get {
                return this.VerticalAlignment;
            }
            set {
                this.VerticalAlignment = value;
            }
        }

        System.Windows.HorizontalAlignment ILasalUIControl.HorizontalAlignment {
            get {
                return this.HorizontalAlignment;
            }
            set {
                this.HorizontalAlignment = value;
            }
        }

        System.Windows.Thickness ILasalUIControl.Margin {
            get {
                return this.Margin;
            }
            set {
                this.Margin = value;
            }
        }

        event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseDown {
            add {
                this.MouseDown += value;
            }
            remove {
                this.MouseDown -= value;
            }
        }
        event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseUp {
            add {
                this.MouseUp += value;
            }
            remove {
                this.MouseUp -= value;
            }
        }
        event System.Windows.RoutedEventHandler ILasalUIControl.LostFocus {
            add {
                this.LostFocus += value;
            }
            remove {
                this.LostFocus -= value;
            }
        }
        event System.Windows.RoutedEventHandler ILasalUIControl.GotFocus {
            add {
                this.GotFocus += value;
            }
            remove {
                this.GotFocus -= value;
            }
        }
    }
}
