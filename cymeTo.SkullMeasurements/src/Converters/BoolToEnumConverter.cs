/*
 * Two-way binding between one MeasureMode value and a toggle whose parameter string names a mode
 * number. Convert checks the toggle when the numbers match, and ConvertBack sets the mode when the
 * toggle becomes checked.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using _Enums = cymeTo.SkullMeasurements.Enums;

namespace cymeTo.SkullMeasurements.Converters
{
    public class BoolToEnumConverter : IValueConverter
    {
        /// <summary>
        /// 是否选中转为Mode模式对象
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // parameter must be a numeric string; MeasureDistance (1) with "1" gives true.
            int parameterValue = System.Convert.ToInt32((string)parameter);

            return (int)((_Enums::MeasureMode)value) == parameterValue;
        }

        /// <summary>
        /// Mode模式对象为选中转为 true
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unset input leaves the source unchanged.
            if (value == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            if ((bool)value)
            {
                return (_Enums::MeasureMode)(System.Convert.ToInt32((string)parameter));
            }

            // Unchecking pushes nothing, so the mode changes only when some toggle becomes
            // checked.
            return Binding.DoNothing;
        }
    }
}
