/*
 * Shrinks a bound size by 35 units and returns 0 for null; ConvertBack passes the value through
 * unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace cyleLio.Windows.Data
{

    public class WidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: 200 becomes 165; no lower bound is applied, so inputs under 35 come out
            // negative.
            return value != null ? double.Parse(value.ToString()) - 35.0 : (object)0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
