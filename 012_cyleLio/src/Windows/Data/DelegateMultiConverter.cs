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

        public Func<object, Type[], object, CultureInfo, object[]> ConvertBackDelegate { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertDelegate == null ? Binding.DoNothing : ConvertDelegate(values, targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (ConvertBackDelegate == null)
                throw new NotSupportedException();
            return ConvertBackDelegate(value, targetTypes, parameter, culture);
        }
    }
}
