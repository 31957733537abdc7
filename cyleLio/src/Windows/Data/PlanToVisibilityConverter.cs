/*
 * Makes the target visible when the bound value is non-null and collapses it when the value is
 * null. ConvertBack ignores its input and returns Collapsed, so a two-way binding writes Collapsed
 * back to the source.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    public class PlanToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Visibility.Collapsed;
        }
    }
}
