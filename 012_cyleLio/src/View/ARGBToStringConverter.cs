using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Data;

namespace cyleLio.View
{
    public class ARGBToStringConverter : IValueConverter
    {
        /// <summary>
        /// Returns null for every input, so a bound target always receives null.
        /// </summary>
        public object Convert(object value,Type type,object parameter,CultureInfo cultureInfo)
        {
            // Only System.Drawing.Color values match this check.
            if(value is Color)
            {
                Color color = (Color)value;
            }
            return null;
        }
        /// <summary>
        /// Always yields null, whatever the value.
        /// </summary>
        public object ConvertBack(object value , Type type , object parameter , CultureInfo cultureInfo)
        {
            return null;
        }
    }
}
