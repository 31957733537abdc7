/*
 * Maps a status code to a hex colour string: 0 gives green, 2 gives red, and 1, null or any other
 * code give Helper.DefaultTextColor. These are the 0/1/2 codes of MeasureResult.Status.
 */
using System;
using System.Globalization;

namespace cymeTo.SkullMeasurements.Converters
{
    public class ConvertIntToColor : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // A non-null value must be a boxed int.
                int status = (int)value;

                if (status == 0)
                {
                    return "#00ff00";
                }
                else if (status == 1)
                {
                    return Common.Helper.DefaultTextColor;
                }
                else if (status == 2)
                {
                    return "#ff0000";
                }
            }

            return Common.Helper.DefaultTextColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back ignores its input.
            return Common.Helper.DefaultTextColor;
        }
    }
}
