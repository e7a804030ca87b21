using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace PowerApp
{
    /// <summary>
    /// Class FocalLengthConverter.
    /// Implements the <see cref="System.Windows.Data.IValueConverter" />
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    public class FocalLengthConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public Object Convert(Object value, System.Type targetType, Object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // Formats with the current culture and no number format, so 35.5 gives "35.5mm"
                // and the string "50" gives "50mm".
                return String.Format("{0}mm", value);
            }

            // A null value shows as an empty label.
            return String.Empty;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetTypes">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public Object ConvertBack(Object value, System.Type targetTypes, Object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Display only. A binding that writes back through this converter throws here.
            throw new NotSupportedException();
        }

    }
}
