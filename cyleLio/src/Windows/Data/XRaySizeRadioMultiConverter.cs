/*
 * Multiplies the two bound doubles into one product for the target, so 0.5 and 4.0 give 2.0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    public class XRaySizeRadioMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other number of bindings leaves the target unchanged; both values must be boxed
            // doubles, so an unset value or a boxed int throws on unboxing.
            if (values.Length != 2)
            {
                return Binding.DoNothing;
            }

            double pixleSizeRadio = (double)values[0];
            double xRayRadio = (double)values[1];

            return pixleSizeRadio * xRayRadio;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
