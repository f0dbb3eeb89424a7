using WpfMvvmCore.Common;

namespace WpfMvvmCore.Extensions
{
    using System;

    /// <summary>
    /// Extends the Double class.
    /// </summary>
    public static class DoubleExtension
    {
        /// <summary>
        /// Gets the string value of a double.
        /// The digits after the decimal point will be rounded to 2 digits.
        /// </summary>
        /// <param name="value">The double.</param>
        /// <returns>The string value of the double.</returns>
        public static string GetStringValue(this double value)
        {
            // NaN becomes an empty string, so unset values show as blank.
            if (Double.IsNaN(value))
            {
                return string.Empty;
            }

            MidpointRounding rounding = MidpointRounding.AwayFromZero;

            // Midpoint values round away from zero, so 2.345 becomes 2.35. The text uses the
            // current culture, and decimal commas are then replaced by points. Example: "2,35"
            // becomes "2.35".
            return Math.Round(value, 2, rounding).ToString().Replace(',', '.');
        }

        /// <summary>
        /// Gets the string value of a double.
        /// </summary>
        /// <param name="value">The double.</param>
        /// <param name="decimals">The number of decimals, which should be applied.</param>
        /// <returns>The string value of the double.</returns>
        public static string GetStringValue(this double value, int decimals)
        {
            if (Double.IsNaN(value))
            {
                return string.Empty;
            }

            // This overload uses the default banker's rounding and keeps the culture's decimal
            // separator. Its output can therefore differ from the overload without decimals.
            return Math.Round(value,decimals).ToString();
        }

        /// <summary>
        /// Returns true if the double value is equal to null or empty.
        /// </summary>
        /// <param name="value">The double value.</param>
        /// <returns>True, if the value is null or empty; false otherwise.</returns>
        public static bool IsDefaultValue(this double value)
        {
            // Both NaN and 0 count as unset.
            return Double.IsNaN(value) || value == 0;
        }

        /// <summary>
        /// Gets the millimeter value.
        /// </summary>
        /// <returns>The millimeter value</returns>
        public static double GetMillimeterValue(this double value)
        {
            return Utilities.ConvertToMillimeter(value);
        }

        /// <summary>
        /// Gets the Pixel value.
        /// </summary>
        /// <returns>The pixel value</returns>
        public static double GetPixelValue(this double value)
        {
            return Utilities.ConvertToPixels(value);
        }

        /// <summary>
        /// Gets the millimeter value.
        /// </summary>
        /// <param name="value">The int value.</param>
        /// <returns>The millimeter value</returns>
        public static double GetMillimeterValue(this int value)
        {
           return Utilities.ConvertToMillimeter(value);
        }

        /// <summary>
        /// Gets the double value with 2 coma depth.
        /// </summary>
        /// <param name="value">The double value.</param>
        /// <returns>The double value with 2 coma.</returns>
        public static double Get2ComaValue(this double value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }
    }
}
