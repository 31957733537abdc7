/*
 * Casts the bound value to bool and returns an empty string whatever its value, so a value that is
 * not a boxed bool makes the cast throw. ConvertBack returns its input unchanged.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;

namespace cyleLio.Windows.Data
{
    public class LoadedInformationConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            string label = string.Empty;
            bool isDataLoaded = (bool)value;
            return label;
        }

        public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            return value;
        }
    }
}
