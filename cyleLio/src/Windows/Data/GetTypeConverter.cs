/*
 * Binds to the runtime type of a value, passing null through as null so the target receives no
 * type; converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    public class GetTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null == value ? null : value.GetType();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
