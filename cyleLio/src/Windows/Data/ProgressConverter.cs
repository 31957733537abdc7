/*
 * Scales a bound number by 500, the factor MarginConverter also uses, and returns 0 for null;
 * ConvertBack always returns 0.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace cyleLio.Windows.Data
{

    public class ProgressConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: 0.25 gives 125.0. The null branch yields a boxed int rather than a double.
            return value != null ? double.Parse(value.ToString()) * 500.0 : (object)0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (object)0;
        }
    }
}
