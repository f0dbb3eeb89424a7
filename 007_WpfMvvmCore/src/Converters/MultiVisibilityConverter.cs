/*
 * Turns a mouse-over flag into a visibility. values[0] is the mouse-over state, and values[1] and
 * an optional values[2] must both be true before it counts; with one value, or more than three,
 * the result differs as coded. Otherwise the result is Collapsed. In design mode it returns
 * Visible, and ConvertBack throws NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WpfMvvmCore.Converters
{
    class MultiVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return Visibility.Visible;
            }

            bool isMouseOver = (bool)values[0];
            bool showOnMouseOver = false;

            if (values.Length >= 2)
            {
                showOnMouseOver = (bool)values[1];
            }

            if (values.Length == 3)
            {
                showOnMouseOver = showOnMouseOver && (bool)values[2];
            }
            
            if (!showOnMouseOver)
            {
                return Visibility.Collapsed;
            }

            return isMouseOver ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
