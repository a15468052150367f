/*
 * Inverts a bound boolean for WPF data binding, while ConvertBack passes the value through
 * unchanged.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace PelnoDor.Infrastructure
{
    class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any input that is not a bool, including null, yields Visibility.Visible instead of a
            // bool.
            if (!(value is bool))
                return Visibility.Visible;
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
