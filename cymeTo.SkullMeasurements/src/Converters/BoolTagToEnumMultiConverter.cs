/*
 * Multi-value converter linking a toggle's checked state and its integer tag to a MeasureMode.
 * Convert turns a checked toggle into the mode whose number is the tag. ConvertBack reports
 * whether a mode matches the parameter string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using _Enums = cymeTo.SkullMeasurements.Enums;

namespace cymeTo.SkullMeasurements.Converters
{
    public class BoolTagToEnumMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// 由是否状态和toggleTag转换为Mode的枚举
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If either binding is not yet resolved, the target stays unchanged.
            if (values[0] == DependencyProperty.UnsetValue
                || values[1] == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }


            bool isChecked = (bool)values[0];
            // values[0] must be a bool. The tag may be any value Convert.ToInt32 accepts, so "2"
            // and 2 both map to MeasureMode.MeasureAngle.
            int enumValue = System.Convert.ToInt32(values[1]);

            if (isChecked)
            {
                return (_Enums::MeasureMode)enumValue;
            }

            // An unchecked toggle pushes nothing, so it cannot reset a mode chosen by another
            // toggle.
            return Binding.DoNothing;
        }

        /// <summary>
        ///由Mode的枚举和toggleTag转换为双属性集合
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            _Enums::MeasureMode enumValue = (_Enums::MeasureMode)value;
            object[] result = new object[1];

            // parameter must be a string holding the tag number. The result holds one bool, true
            // only for the matching mode.
            if (System.Convert.ToInt32((string)parameter) == (int)enumValue)
            {
                result[0] = true;
            }
            else
            {
                result[0] = false;
            }

            return result;
        }
    }
}
