/*
 * Formats a signed tooth movement amount as a direction label followed by the number. The label
 * pair comes from the binding's ConverterParameter, and the sign of the value picks the first
 * label of the pair for positive values and the second otherwise. The number keeps its sign, so
 * -0.5 with "ip_t" becomes 后 followed by -0.5.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    public class ToothMovedDirectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a string or null, since any other type throws on the cast; an
            // unknown key falls through to Binding.DoNothing at the end.
            string position = (string)parameter;

            double data = (double)value;
            // An exact zero leaves the target unchanged, so the <= 0 branches below only ever see
            // negative values.
            if (data == 0)
            {
                return Binding.DoNothing;
            }
            if (position == "ip_t" && data > 0)
            {
                return "前    " + data;
            }
            if (position == "ip_t" && data <= 0)
            {
                return "后    " + data;
            }
            if (position == "id_t" && data > 0)
            {
                return "右     " + data;
            }
            if (position == "id_t" && data <= 0)
            {
                return "左     " + data;
            }
            if (position == "rt" && data > 0)
            {
                return "内倾角 " + data;
            }
            if (position == "rt" && data <= 0)
            {
                return "外倾角 " + data;
            }
            if (position == "irp_t" && data > 0)
            {
                return "顺 " + data;
            }
            if (position == "irp_t" && data <= 0)
            {
                return "逆 " + data;
            }
            if (position == "mps_t" && data > 0)
            {
                return "近中 " + data;
            }
            if (position == "mps_t" && data <= 0)
            {
                return "远中 " + data;
            }
            if (position == "to" && data > 0)
            {
                return "退 " + data;
            }
            if (position == "to" && data <= 0)
            {
                return "突 " + data;
            }
            return Binding.DoNothing;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
