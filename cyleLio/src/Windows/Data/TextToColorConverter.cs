/*
 * Picks a resource key name from a bound number: ErrorColor when its magnitude is too large or too
 * small, otherwise NormalColor; ConvertBack returns the value unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;

using cyleLio.Common;
namespace cyleLio.Windows.Data
{
    public class TextToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string res = "NormalColor";
            int percent;
            if (value == null) return res;
            // Example: −0.456 rounds to 0.46 and becomes percent 46, so it is an error only if 46
            // falls under the Helper minimum times 100.
            percent = (int)(Math.Round(Math.Abs(double.Parse(value.ToString())), 2) * 100);
            if (percent >= 50 || percent < Helper.IPROrSpaceMinAbsValue * 100)
            {
                res = "ErrorColor"; 
            }
            return res;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
