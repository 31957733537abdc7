/*
 * Returns true when the bound value's runtime type equals, derives from or implements the Type
 * given as the parameter. A null value or a non-Type parameter gives false, and converting back is
 * not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    public class IsTypeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && parameter is Type)
            {
                return ((Type)parameter).IsAssignableFrom(value.GetType());
            }
            return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
