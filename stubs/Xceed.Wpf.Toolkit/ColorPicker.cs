// Stand-in for the ColorPicker of the Extended WPF Toolkit (Xceed.Wpf.Toolkit), which NuGet does
// not serve here. Only the members the editor calls: a drop-down of the named colours that raises
// SelectedColorChanged when the user picks one.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker),
                new FrameworkPropertyMetadata(Colors.Transparent, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly DependencyProperty DisplayColorAndNameProperty =
            DependencyProperty.Register("DisplayColorAndName", typeof(bool), typeof(ColorPicker), new FrameworkPropertyMetadata(false));

        public static readonly RoutedEvent SelectedColorChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        /// <summary>
        /// One entry of the drop-down.
        /// </summary>
        public class NamedColor
        {
            public string Name { get; set; }
            public Color Color { get; set; }
            public SolidColorBrush Brush { get { return new SolidColorBrush(Color); } }
            public override string ToString() { return Name; }
        }

        private readonly List<NamedColor> _colors;
        private ComboBox _comboBox;
        private bool _updating;

        public ColorPicker()
        {
            _colors = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(p => new NamedColor { Name = p.Name, Color = (Color)p.GetValue(null, null) })
                .ToList();

            var combo = new FrameworkElementFactory(typeof(ComboBox), "PART_ColorList");
            // The template is one ComboBox over the public static Colors properties, so only those
            // named colours can be picked, whereas the toolkit's picker also offers recent colours
            // and a colour canvas for any colour.
            Template = new ControlTemplate(typeof(ColorPicker)) { VisualTree = combo };
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Shows the colour name beside its swatch.
        /// </summary>
        public bool DisplayColorAndName
        {
            get { return (bool)GetValue(DisplayColorAndNameProperty); }
            set { SetValue(DisplayColorAndNameProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_comboBox != null)
                _comboBox.SelectionChanged -= ComboBox_SelectionChanged;

            _comboBox = GetTemplateChild("PART_ColorList") as ComboBox;
            if (_comboBox == null)
                return;

            _comboBox.ItemTemplate = CreateItemTemplate();
            _comboBox.ItemsSource = _colors;
            SelectInList(SelectedColor);
            _comboBox.SelectionChanged += ComboBox_SelectionChanged;
        }

        private DataTemplate CreateItemTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(Shape.WidthProperty, 16d);
            swatch.SetValue(Shape.HeightProperty, 12d);
            swatch.SetValue(Shape.StrokeProperty, Brushes.Gray);
            swatch.SetBinding(Shape.FillProperty, new Binding("Brush"));
            panel.AppendChild(swatch);

            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetValue(TextBlock.MarginProperty, new Thickness(4, 0, 0, 0));
            name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            name.SetBinding(TextBlock.VisibilityProperty, new Binding("DisplayColorAndName")
            {
                Source = this,
                Converter = new BooleanToVisibilityConverter()
            });
            panel.AppendChild(name);

            return new DataTemplate { VisualTree = panel };
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_updating)
                return;

            var item = _comboBox.SelectedItem as NamedColor;
            if (item != null)
                SelectedColor = item.Color;
        }

        private void SelectInList(Color color)
        {
            if (_comboBox == null)
                return;

            _updating = true;
            try
            {
                _comboBox.SelectedItem = _colors.FirstOrDefault(c => c.Color == color);
            }
            finally
            {
                _updating = false;
            }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            picker.SelectInList((Color)e.NewValue);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent));
        }
    }
}
