/*
 * Multiplies a bound double by a factor given as the ConverterParameter string. For example, value
 * 200 with parameter "0.5" yields 100.
 */
namespace cymeTo.ClinicalDiagnosis.Windows.Data
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    using devDept.Eyeshot.Entities;
    using devDept.Geometry;
    using MenuForMeasure;
    using cyleLio.Core.Model;

    public class RatioToLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // While the source has no value yet, Binding.DoNothing leaves the target unchanged.
            if (value == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            var origin = (double)value;
            double ratio = 1.0;
            if (parameter != null)
            {
                // The invariant culture reads "1.5" the same in every locale, and "1,000" as 1000.
                // A null parameter keeps the ratio at 1, but a failed parse sets it to 0, which
                // makes the result 0.
                double.TryParse((string)parameter, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out ratio);
            }

            return origin * ratio;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
