/*
 * Subtracts 30 from a bound width or height and returns 0 for null; ConvertBack passes the value
 * back unchanged.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

#endregion

namespace cyleLio.Windows.Data
{

    public class WidthOrHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: 120 becomes 90; the value's text is parsed, so numbers and numeric strings
            // both work.
            return value != null ? double.Parse(value.ToString()) - 30.0 : (object)0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
