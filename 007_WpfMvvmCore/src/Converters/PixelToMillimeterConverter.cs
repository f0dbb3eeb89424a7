/*
 * One-way converter that unboxes a double pixel value and returns its GetMillimeterValue; any
 * non-double input throws at the cast, and ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using WpfMvvmCore.Extensions;

namespace WpfMvvmCore.Converters
{
	public class PixelToMillimeterConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var val = (double) value;
			return val.GetMillimeterValue();
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion
	}
}
