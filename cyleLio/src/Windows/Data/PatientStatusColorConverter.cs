using System;
using System.Globalization;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    /// <summary>
    /// Returns a colour string for a status: the blue value when the first date is later than the
    /// second, and grey otherwise, including when the two dates are equal. When either value is not
    /// a date the target is left unchanged.
    /// </summary>
    public class PatientStatusColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length != 2)
            {
                return Binding.DoNothing;
            }

            // Both values go through ToString and the current-culture DateTime.TryParse. A null
            // value, an unset binding or an unparsable text leaves the target unchanged.
            DateTime earlyData, lastestDate;
            if (!DateTime.TryParse(values[0]?.ToString(), out earlyData) || !DateTime.TryParse(values[1]?.ToString(), out lastestDate))
            {
                return Binding.DoNothing;
            }

            string result = "";
            if(earlyData > lastestDate)
            {
                result = "#FF007ACC";
            }
            else
            {
                result = "#CCC";                
            }

            return result;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
