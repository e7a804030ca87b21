/*
 * Converts between an element's Visibility and a checked bool for WPF bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PowerApp
{
    public class VisibilityToCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
          object parameter, CultureInfo culture)
        {
            return ((Visibility)value) == Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType,
          object parameter, CultureInfo culture)
        {
            // False maps to Collapsed, so a Hidden value converted to false and back comes back as
            // Collapsed.
            return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;
        }
    }


}
