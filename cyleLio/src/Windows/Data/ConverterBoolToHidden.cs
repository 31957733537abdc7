/*
 * Maps a bool to Visible when true and Hidden when false, so a hidden element still keeps its
 * layout space; ConvertBack returns Hidden whatever it is given.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace cyleLio.Windows.Data
{
    public class ConverterBoolToHidden:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool; a null or any other type makes the unboxing cast
            // throw.
            if ((bool)value == true)
            {
                return System.Windows.Visibility.Visible;    
            }
            else
            {
                return System.Windows.Visibility.Hidden;
            }
            
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.Visibility.Hidden;
        }
    }
}
