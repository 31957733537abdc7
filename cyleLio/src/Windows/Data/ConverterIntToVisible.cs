/*
 * Shows an element for any int of zero or more and collapses it for negative values, so a value of
 * -1 also removes its layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace cyleLio.Windows.Data
{
    public class ConverterIntToVisible : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Zero counts as visible; the value must be a boxed int, since unboxing null or a
            // boxed long throws.
            if ((int)value >= 0)
            {
                return System.Windows.Visibility.Visible;
            }
            else
            {
                return System.Windows.Visibility.Collapsed;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.Visibility.Collapsed;
        }
    }
}
