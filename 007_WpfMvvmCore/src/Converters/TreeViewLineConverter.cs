/*
 * Returns true when the bound TreeViewItem is the last item of its parent ItemsControl, by
 * comparing its container index with Items.Count - 1; for example, index 2 of 3 items gives true.
 * ConvertBack always returns false.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;

namespace WpfMvvmCore.Converters
{
	public class TreeViewLineConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var item = (TreeViewItem)value;
			ItemsControl ic = ItemsControl.ItemsControlFromItemContainer(item);
			return ic.ItemContainerGenerator.IndexFromContainer(item) == ic.Items.Count - 1;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return false;
		}

		#endregion
	}
}
