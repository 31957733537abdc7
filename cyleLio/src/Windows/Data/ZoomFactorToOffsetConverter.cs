/*
 * Maps a zoom factor logarithmically to an offset, a·log10(factor) + b, clamped to the range from
 * Minimum to Maximum; the coefficients and bounds are public properties. Inputs that are not
 * doubles leave the target unchanged, and converting back is not supported.
 */
using System;

using System.Globalization;

using System.Windows.Data;

namespace cyleLio.Windows.Data
{

    /// <summary>

    /// Converts a zoom factor to a zoom offset

    /// </summary>

    public class ZoomFactorToOffsetConverter : IValueConverter

    {

        public double a

        {

            get;

            set;

        }



        public double b

        {

            get;

            set;

        }



        public double Minimum

        {

            get;

            set;

        }



        public double Maximum

        {

            get;

            set;

        }



        /// <summary>
        /// Infinite bounds mean no clamping takes place until Minimum or Maximum is set.
        /// </summary>
        public ZoomFactorToOffsetConverter()

        {

            Minimum = Double.NegativeInfinity;

            Maximum = Double.PositiveInfinity;

        }



        public object Convert(

            object value, Type targetType, object parameter, CultureInfo culture)

        {

            if (value is double)

            {

                // Example with a = 100 and b = 0: factor 10 gives 100, factor 1 gives b, and
                // factor 0 gives negative infinity, which is clamped to Minimum.
                return Math.Min(

                    Math.Max(a * Math.Log10((double)value) + b, Minimum), Maximum);

            }



            // Binding.DoNothing tells WPF to keep the target's current value, so an int or string
            // factor is ignored rather than converted.
            return Binding.DoNothing;

        }



        public object ConvertBack(

            object value, Type targetType, object parameter, CultureInfo culture)

        {

            throw new NotSupportedException();

        }

    }

}
