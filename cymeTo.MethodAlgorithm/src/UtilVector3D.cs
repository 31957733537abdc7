using devDept.Geometry;
using System;
using System.Globalization;

namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    /// 工具类
    /// </summary>
    public class UtilVector3D
    {
        /// <summary>
        /// 判断向量平行
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <param name="epslon"></param>
        /// <returns></returns>
        public static bool IsParallel(Vector3D v1, Vector3D v2, double epslon = 1e-10)
        {
            // Compares the dot product of the normalised vectors to plus or minus one, so it tests
            // direction at any length.
            double tmp = Vector3D.Dot(v1, v2) / Math.Sqrt(Vector3D.Dot(v1, v1) * Vector3D.Dot(v2, v2));
            if (Math.Abs(tmp - 1) < epslon || Math.Abs(tmp + 1) < epslon)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断向量垂直
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <param name="epslon"></param>
        /// <returns></returns>
        public static bool IsVertical(Vector3D v1, Vector3D v2, double epslon = 1e-10)
        {
            // Like IsParallel, this test does not depend on vector length: a zero dot product
            // means perpendicular at any length.
            if (Math.Abs(Vector3D.Dot(v1, v2)) < epslon)
                return true;
            return false;
        }


        /// <summary>
        /// 从字符串解析向量
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static Vector3D Parse(String str)
        {
            string[] strs = str.Split(',');
            if (strs.Length == 3)
            {
                // Culture-invariant parsing; malformed numbers throw
                // FormatException rather than returning null.
                return new Vector3D(Convert.ToDouble(strs[0], CultureInfo.InvariantCulture), Convert.ToDouble(strs[1], CultureInfo.InvariantCulture), Convert.ToDouble(strs[2], CultureInfo.InvariantCulture));
            }
            return null;
        }

        /// <summary>
        /// 序列化向量，以字符串存储
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static String ToString(Vector3D v)
        {
            return v.X.ToString(CultureInfo.InvariantCulture) + "," + v.Y.ToString(CultureInfo.InvariantCulture) + "," + v.Z.ToString(CultureInfo.InvariantCulture);
        }

    }

}
