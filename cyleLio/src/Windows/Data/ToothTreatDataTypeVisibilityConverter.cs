/*
 * Shows an element only when the bound int type is one less than the ConverterParameter: "1" shows
 * type 0, "2" shows type 1 and "3" shows type 2, and every other pairing collapses it.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    public class ToothTreatDataTypeVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int and the parameter a string or null, or these casts
            // throw.
            int type = (int)value;
            string param = (string)parameter;
            if (param == "1" && type == 0)
            {
                return System.Windows.Visibility.Visible;
            }
            if (param == "2" && type == 1)
            {
                return System.Windows.Visibility.Visible;
            }
            if (param == "3" && type == 2)
            {
                return System.Windows.Visibility.Visible;
            }
            return System.Windows.Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
