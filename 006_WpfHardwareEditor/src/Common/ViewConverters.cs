using System;
using System.Globalization;
using System.Windows.Data;
using WpfMvvmCore.Common;
using WpfMvvmCore.Extensions;

namespace WpfHardwareEditor.Common
{
    /// <summary>
    /// Shows a size the view models keep in millimetres as pixels. NaN (automatic size) stays NaN;
    /// a value that is not a double is passed through.
    /// </summary>
    public class MillimeterToPixelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                double mm = (double)value;
                return double.IsNaN(mm) ? mm : mm.GetPixelValue();
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                double px = (double)value;
                return double.IsNaN(px) ? px : px.GetMillimeterValue();
            }
            return value;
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
