using System;
using System.Globalization;
using System.Windows.Data;
using WpfMvvmCore.Common;
using WpfMvvmCore.Extensions;

namespace WpfHardwareEditor.Common
{
    /// <summary>
    /// Shows a size the view models keep in millimetres as pixels (one way). NaN (automatic size)
    /// stays NaN; a value that is not a double is passed through.
    /// </summary>
    public class MillimeterToPixelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double ? ((double)value).GetPixelValue() : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// Loads the drawing an element's ImageUrl names (a XAML file of the VisualComponents folder)
    /// as a new object each time, so every view gets its own copy. A missing file gives null.
    /// </summary>
    public class XamlFileConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Utilities.GetXamlObjectFromFile(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
