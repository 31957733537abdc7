/*
 * Maps a bound number to a left-only margin of value × 500 − 15, or −15 when the value is null;
 * ConvertBack always returns the −15 margin.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace cyleLio.Windows.Data
{

    public class MarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: 0.4 gives a left margin of 0.4 × 500 − 15 = 185.
            return value != null ? new Thickness(double.Parse(value.ToString()) * 500.0 - 15.0, 0.0, 0.0, 0.0) : new Thickness(-15.0, 0.0, 0.0, 0.0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new Thickness(-15.0, 0.0, 0.0, 0.0);
        }
    }
}
