using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using devDept.Geometry;

namespace cymeTo.Core.Extensions
{
    /// <summary>
    /// Conversions of the text the case files and settings hold. Like Convert.ToXxx, a null
    /// text gives the type's zero value. Numbers are read in the invariant culture first and
    /// in the current culture when that fails, so files written on either kind of machine load.
    /// </summary>
    public static class StringExtensions
    {
        public static int ToInt32(this string text)
        {
            return text == null ? 0 : int.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static short ToInt16(this string text)
        {
            return text == null ? (short)0 : short.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(this string text)
        {
            if (text == null)
            {
                return 0;
            }
            double value;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return double.Parse(text, NumberStyles.Float, CultureInfo.CurrentCulture);
        }

        public static float ToFloat(this string text)
        {
            return (float)text.ToDouble();
        }

        public static bool ToBoolean(this string text)
        {
            return text != null && bool.Parse(text.Trim());
        }

        /// <summary>
        /// A tooth's number ("01".."32") as the int its callers compute with: they group it in
        /// blocks of eight per quadrant (1-8, 9-16, 17-24, 25-32), take 1-16 as upper and
        /// compare it with 1-based arch positions.
        /// </summary>
        public static int TBNumToFDI(this string num)
        {
            return num.ToInt32();
        }

        /// <summary>
        /// The same tooth position as TBNumToFDI, for the arch walk that compares it with a
        /// 1-based position.
        /// </summary>
        public static int TreatNumberToIsoNumber(this string num)
        {
            return num.TBNumToFDI();
        }

        /// <summary>
        /// Reads a plane written by PlaneExtensions.ToString (or an "A,B,C,D" equation).
        /// </summary>
        public static Plane Parse(this string text)
        {
            return PlaneExtensions.Parse(text);
        }

        /// <summary>
        /// Reads the ';'-joined "x,y,z" points that Point3DExtensions.ListToString writes; an
        /// empty text gives an empty list.
        /// </summary>
        public static List<Point3D> StringToList(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new List<Point3D>();
            }
            return text.Split(';').Select(Point3DExtensions.Parse).ToList();
        }

        public static string[] Split(this string text, string separator)
        {
            return text.Split(new[] { separator }, StringSplitOptions.None);
        }

        public static string[] SplitAndTrimEach(this string text, params char[] separators)
        {
            return text.Split(separators).Select(s => s.Trim()).ToArray();
        }

        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}
