using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Data;

namespace cyleLio.View
{
    public class ARGBToStringConverter : IValueConverter
    {
        /// <summary>
        /// Gives a System.Drawing.Color as "#AARRGGBB", the text the settings dialog's OK reads
        /// back; any other value gives null.
        /// </summary>
        public object Convert(object value,Type type,object parameter,CultureInfo cultureInfo)
        {
            // Only System.Drawing.Color values match this check.
            if(value is Color)
            {
                Color color = (Color)value;
                return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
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
