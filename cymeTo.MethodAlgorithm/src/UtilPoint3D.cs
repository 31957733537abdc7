/*
 * Converts a point to and from "x,y,z" text in the invariant culture, so the decimal separator is
 * always '.' and never clashes with the ',' field separator.
 */
using devDept.Geometry;
using System;
using System.Globalization;

namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    /// 点序列化类
    /// </summary>
    public class UtilPoint3D
    {
        /// <summary>
        /// 从字符串解析点
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static Point3D Parse(String str)
        {
            string[] strs = str.Split(',');
            if (strs.Length == 3)
            {
                return new Point3D(Convert.ToDouble(strs[0], CultureInfo.InvariantCulture), Convert.ToDouble(strs[1], CultureInfo.InvariantCulture), Convert.ToDouble(strs[2], CultureInfo.InvariantCulture));
            }
            return null;
        }

        /// <summary>
        /// 序列化点，以字符串存储
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static String ToString(Point3D p)
        {
            // "R" formatting lets each double parse back to the same value.
            return p.X.ToString("R", CultureInfo.InvariantCulture) + "," + p.Y.ToString("R", CultureInfo.InvariantCulture) + "," + p.Z.ToString("R", CultureInfo.InvariantCulture);
        }
    }

}
