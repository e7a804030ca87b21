namespace PowerApp
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Globalization;

    /// <summary>
    /// Class LensApertureConverter.
    /// Implements the <see cref="System.Windows.Data.IValueConverter" />
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    public class LensApertureConverter : IValueConverter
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
                // "##.0" keeps one decimal and drops a leading zero, so 2.8 gives "F2.8", 4 gives
                // "F4.0" and 0.5 gives "F.5". A string value is inserted unchanged.
                return String.Format("F{0:##.0}", value);
            }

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
        public Object ConvertBack(Object value, System.Type targetTypes, Object parameter,
            System.Globalization.CultureInfo culture)
        {
            // A non-string value throws InvalidCastException on the cast. Null or empty text gives
            // null.
            if (String.IsNullOrEmpty((String)value) == false)
            {
                // Drops the first character, the "F" written by Convert, and parses the rest as
                // decimal in the current culture. "F2.8" gives 2.8m, and other text throws
                // FormatException.
                return Decimal.Parse((((String)value).Substring(1)));
            }
            else { return null; }
        }
    }
}
