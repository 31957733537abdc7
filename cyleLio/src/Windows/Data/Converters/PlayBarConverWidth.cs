using System;
using System.Windows.Data;


namespace cyleLio.Windows.Data.Converters
{
    /// <summary>
    /// PlayBar step width ratio
    /// </summary>
    public class PlayBarConverWidth : IMultiValueConverter
    {
        /// <summary>
        /// PlayBar step width ratio (current)/(Total)
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Both bindings must supply boxed doubles; an int or null makes the cast throw.
            double currentValue = (double)values[0];
            double gosValue = (double)values[1];

            // For example, 3 / 12 gives 0.25. A total of 0 yields Infinity, or NaN when the
            // current value is also 0.
            return currentValue / gosValue;
        }
        /// <summary>
        /// PlayBar step width ratio, returns null
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Null tells the binding there is no reverse conversion, so the width is display-only.
            return null;
        }

    }
}
