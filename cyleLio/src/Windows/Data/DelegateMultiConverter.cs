/*
 * Lets a XAML multi-binding run any lambda: Convert hands all four arguments unchanged to
 * ConvertDelegate and returns its result.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace cymeTo.Windows.Data
{
    /// <summary>
    /// Multi-value converter whose conversion is given as a delegate (see DelegateConverters).
    /// </summary>
    public class DelegateMultiConverter : IMultiValueConverter
    {
        public Func<object[], Type, object, CultureInfo, object> ConvertDelegate { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertDelegate has to be set before the binding first evaluates; invoking it while
            // null throws NullReferenceException.
            return ConvertDelegate(values, targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way bindings fit this converter.
            throw new NotSupportedException();
        }
    }
}
