using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using devDept.Geometry;

namespace cymeTo.Core.Extensions
{
    /// <summary>
    /// Text form of a point as the case files store it: "x,y,z" in the invariant culture.
    /// Parse reads what ToString writes.
    /// </summary>
    public static class Point3DExtensions
    {
        public static string ToString(Point3D point)
        {
            return Format(point.X, point.Y, point.Z);
        }

        public static Point3D Parse(string text)
        {
            double[] values = ParseNumbers(text, 3);
            return new Point3D(values[0], values[1], values[2]);
        }

        public static Point3D DeepClone(this Point3D point)
        {
            return new Point3D(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// Joins the points with ';', each as "x,y,z"; StringExtensions.StringToList reads it back.
        /// </summary>
        public static string ListToString(this List<Point3D> points)
        {
            return string.Join(";", points.Select(p => ToString(p)));
        }

        internal static string Format(params double[] values)
        {
            return string.Join(",", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Splits on ',' and reads each number in the invariant culture; the count must match.
        /// </summary>
        internal static double[] ParseNumbers(string text, params int[] allowedCounts)
        {
            string[] parts = text.Split(',');
            if (!allowedCounts.Contains(parts.Length))
            {
                throw new System.FormatException(string.Format("'{0}' does not hold {1} comma-separated numbers.", text, string.Join(" or ", allowedCounts)));
            }
            return parts.Select(p => double.Parse(p.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
