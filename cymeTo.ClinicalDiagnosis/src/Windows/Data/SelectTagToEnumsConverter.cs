/*
 * Works only from target to source: Convert always returns Binding.DoNothing, and ConvertBack
 * turns the chosen item into a ClinicalTypes value.
 */
namespace cymeTo.ClinicalDiagnosis.Windows.Data
{
    using System;
    using System.Windows.Data;

    /// <summary>
    /// 点击listbox子项的标识转化得到对应的类型，从而转变listbox父控件的arg为对应的此类型
    /// </summary>
    public class SelectTagToEnumsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            var result = (MouseListBoxItem)value;
            // Convert.ToInt32 accepts a string or a boxed number, so a Tag of "3" or 3 both give
            // Intraoral_Dentition.
            return  (ClinicalTypes)System.Convert.ToInt32(result.Tag);
        }
    }
}
