/*
 * Serves as a colour editor for a brush property of a view model shown in a property grid. On
 * Loaded it takes the grid's PropertyItem, uses reflection to find a property named by DisplayName
 * on the item's ViewModelBase instance, and shows that brush's colour, or Transparent when the
 * value is not a SolidColorBrush. After that, each colour the user picks is written back as a new
 * SolidColorBrush.
 */
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.PropertyGrid;
using WpfMvvmCore.Mvvm;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace WpfMvvmCore.Controls
{
    public class ColorPickerEx : ColorPicker
    {
        /// <summary>
        /// Both fields are set in Loaded; if any lookup fails they stay null and colour changes are
        /// not written back.
        /// </summary>
        private ViewModelBase _selectedVM = null;
        private System.Reflection.PropertyInfo _property = null;
        public ColorPickerEx()
            : base()
        {
            this.Loaded += new RoutedEventHandler(ColorPickerEx_Loaded);
            this.DisplayColorAndName = true;
        }

        private void ColorPickerEx_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            SolidColorBrush _solidColor = new SolidColorBrush(e.NewValue);
            if (_property != null &&
                _selectedVM != null)
                _property.SetValue(_selectedVM, _solidColor, null);
        }

        void ColorPickerEx_Loaded(object sender, RoutedEventArgs e)
        {
            PropertyItem item = this.DataContext as PropertyItem;
            if (item != null &&
                !string.IsNullOrEmpty(item.DisplayName))
            {
                _selectedVM = item.Instance as ViewModelBase;
                if (_selectedVM != null)
                {
                    // DisplayName is used as the property name, so the lookup finds a property
                    // only when the display name matches it exactly.
                    _property = _selectedVM.GetType().GetProperty(item.DisplayName);
                    if (_property != null)
                    {
                        SolidColorBrush _solidColorBrush = _property.GetValue(_selectedVM, null) as SolidColorBrush;
                        // Detached while the starting colour is set so that loading does not write
                        // a brush back; removing first also avoids a second subscription if Loaded
                        // fires again.
                        this.SelectedColorChanged -= ColorPickerEx_SelectedColorChanged;
                        if (_solidColorBrush != null)
                            this.SelectedColor = _solidColorBrush.Color;
                        else
                            this.SelectedColor = System.Windows.Media.Colors.Transparent;
                        this.SelectedColorChanged += ColorPickerEx_SelectedColorChanged;
                    }
                }
            }
        }
    }
}
