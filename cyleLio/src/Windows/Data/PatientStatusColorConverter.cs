using System;
using System.Globalization;
using System.Windows.Data;

namespace cyleLio.Windows.Data
{
    /// <summary>
    /// Returns a colour string for a status: the blue value when the first date is later than the
    /// second, and grey otherwise, including when the two dates are equal.
    /// </summary>
    public class PatientStatusColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length != 2)
            {
                return Binding.DoNothing;
            }

            // Both values go through ToString and the current-culture DateTime.Parse. A null value
            // or an unparsable text throws.
            DateTime earlyData = DateTime.Parse(values[0].ToString());
            DateTime lastestDate = DateTime.Parse(values[1].ToString());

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
