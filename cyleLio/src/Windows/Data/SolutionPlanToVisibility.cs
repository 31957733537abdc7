/*
 * Shows an element only when the bound value is a DentalPlan, including any subclass, and
 * collapses it for null or anything else; converting back always yields Collapsed instead of
 * throwing.
 */
using cyleLio.Core.Model;
using System;
using System.Windows;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    public class SolutionPlanToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DentalPlan)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Visibility.Collapsed;
        }
    }
}
