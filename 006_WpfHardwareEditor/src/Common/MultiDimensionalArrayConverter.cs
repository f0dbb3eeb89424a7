/*
 * Turns a two-dimensional int array into a list of row lists so that WPF bindings can enumerate
 * it. The conversion is one-way, and ConvertBack always throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WpfHardwareEditor.Common
{
    public class MultiDimensionalArrayConverter
        : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int[,] rect = value as int[,];
            if (rect != null)
            {
                // The outer list holds one entry per first-dimension index, so a 2x3 array yields
                // two inner lists of three values each.
                var list = new List<List<int>>(rect.GetLength(0));
                for (int i = 0; i < rect.GetLength(0); i++)
                {
                    list.Add(new List<int>(rect.GetLength(1)));
                    for (int j = 0; j < rect.GetLength(1); j++)
                    {
                        // j always equals the current inner count, so Insert appends the values in
                        // column order.
                        list[i].Insert(j, rect[i, j]);
                    }
                }
                return list;
            }
            // Reached only when value is not an int[,], so any other input, including null,
            // converts to null.
            return rect;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
