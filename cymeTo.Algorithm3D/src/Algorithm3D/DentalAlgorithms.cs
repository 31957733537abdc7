/*
 * Extension methods over an array of 32 tooth meshes in the arch order of the class comment:
 * indices 0–15 are the upper jaw, 16–31 the lower, and the first eight of each jaw the right side.
 * GetPosition locates a tooth by its volume centroid. GetAxis fits a plane through those centroids
 * to build a common right-handed frame, and Normalize rotates all teeth so that frame lines up
 * with the world axes. The space-amount methods measure gaps between neighboring teeth, optionally
 * on transformed clones, and the Tooth* methods move one mesh in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using cymeTo.Core.Caching;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace cymeTo.Algorithm3D
{
    /// <summary>
    /// 16颗上颌牙和16颗下颌牙在牙弓上的编码为：
    /// 18、17、16、15、 14、13、12、11、 21、22、23、24、 25、26、27、28
    /// 48、47、46、45、 44、43、42、41、 31、32、33、34、 35、36、37、38
    /// </summary>
    public static partial class DentalAlgorithms
    {
        #region 数据
        /// <summary>
        /// GetAxis derives the jaw split (TOOTH_COUNT / 2) and the side split (TOOTH_COUNT / 4)
        /// from this value. Normalize and the vector methods require arrays of exactly this length.
        /// It is a writable static, so changing it affects every caller.
        /// </summary>
        public static int TOOTH_COUNT = 32;
        /// <summary>
        /// One Random instance is shared by every Calc*Value method.
        /// </summary>
        private static Random _random = new Random();
        private static WeakCacheManager _wcmTransformedTooth = new WeakCacheManager();
        #endregion

        #region 方法
        #region 计算牙齿的形状中心
        /// <summary>
        /// 计算牙齿的几何中心
        /// </summary>
        /// <param name="tooth">任意的牙齿</param>
        /// <returns>牙齿的几何中心</returns>
        public static Point3D GetPosition(this Mesh tooth)
        {
            // Uses the volume-weighted centroid from BasicAlgorithms, not the plain vertex average
            // that CalculateSpaceAmount uses.
            if (tooth == null)
            {
                return null;
            }
            return tooth.GetCentroid();
        }
        #endregion

        #region 计算单个牙齿的坐标
        /// <summary>
        /// 计算牙齿的坐标系的原点位置
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <returns>牙齿的原点位置</returns>
        public static Point3D GetPosition(this Mesh[] teeth, int index)
        {
            // A null array throws here. An index outside 0 to length-1 throws
            // IndexOutOfRangeException, and an empty slot gives null.
            if (teeth == null)
            {
                throw new ArgumentNullException(Core.Helpers.ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException", "teeth"));
            }
            return teeth[index].GetPosition();
        }
        #endregion

        #region 计算一组牙齿的坐标
        /// <summary>
        /// 计算牙齿的坐标
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <returns>牙齿的位置</returns>
        public static Point3D GetPosition(this Mesh[] teeth)
        {
            if (teeth == null)
            {
                throw new ArgumentNullException(Core.Helpers.ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException", "teeth"));
            }
            // Returns the world origin for any non-null array, and Normalize subtracts this value
            // from every tooth.
            return Point3D.Origin;
        }
        #endregion

        #region 计算一组牙齿的公共坐标轴
        /// <summary>
        /// 计算一组牙齿的公共坐标轴（右手系）
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="x">压入压出轴：牙齿中心拟合平面的法向，上下颌都有牙齿时指向上颌</param>
        /// <param name="y">z × x</param>
        /// <param name="z">在拟合平面内，左右两侧都有牙齿时从右侧（1x、4x）指向左侧（2x、3x）</param>
        public static void GetAxis(this Mesh[] teeth, out Vector3D x, out Vector3D y, out Vector3D z)
        {
            // Null slots are skipped, so the plane and the jaw and side means come only from teeth
            // that are present.
            List<Point3D> centers = new List<Point3D>();
            Point3D upper = Point3D.Origin, lower = Point3D.Origin, right = Point3D.Origin, left = Point3D.Origin;
            int nUpper = 0, nLower = 0, nRight = 0, nLeft = 0;
            for (int i = 0; i < teeth.Length; ++i)
            {
                if (teeth[i] == null)
                {
                    continue;
                }
                Point3D c = teeth[i].GetPosition();
                centers.Add(c);
                // 索引0-15为上颌，16-31为下颌；每颌前8颗为右侧
                if (i < TOOTH_COUNT / 2) { upper += c; nUpper++; } else { lower += c; nLower++; }
                // Example: index 20 is lower (20 ≥ 16) and right (20 % 16 = 4 < 8), which is tooth
                // 44 in the class comment. Index 27 is lower and left (27 % 16 = 11), which is
                // tooth 34.
                if (i % (TOOTH_COUNT / 2) < TOOTH_COUNT / 4) { right += c; nRight++; } else { left += c; nLeft++; }
            }
            Plane plane = Utility.FitPlane(centers);
            // The fitted plane's normal is copied from its components, so normalizing or flipping
            // x does not touch the plane.
            x = new Vector3D(plane.AxisZ.X, plane.AxisZ.Y, plane.AxisZ.Z);
            x.Normalize();
            // Flips x so it points from the lower-jaw mean toward the upper-jaw mean. Example: a
            // lower mean (0,0,0), an upper mean (8,0,0) and a normal (-1,0,0) give a dot product
            // of -8, so x becomes (1,0,0). With only one jaw present, the fitted normal's sign is
            // kept.
            if (nUpper > 0 && nLower > 0 && Vector3D.Dot(x, new Vector3D(lower / nLower, upper / nUpper)) < 0)
            {
                x *= -1;
            }
            if (nRight > 0 && nLeft > 0)
            {
                // 去掉右→左方向在x上的分量：x × (v × x) = v - x(x·v)
                z = Vector3D.Cross(x, Vector3D.Cross(new Vector3D(right / nRight, left / nLeft), x));
            }
            else
            {
                // With teeth on one side only, the plane's own in-plane X axis is used, so z's
                // direction then comes from FitPlane rather than from the arch.
                z = new Vector3D(plane.AxisX.X, plane.AxisX.Y, plane.AxisX.Z);
            }
            z.Normalize();
            // Because z × x = y follows the same cyclic order as x × y = z, the three axes form a
            // right-handed frame.
            y = Vector3D.Cross(z, x);
        }
        #endregion

        #region 对一组牙齿标准化
        /// <summary>
        /// 将牙齿数组标准化。
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <remarks>调整牙齿的坐标系跟世界坐标系重合或平行，牙齿按世界坐标系的规则排列。</remarks>
        public static void Normalize(this Mesh[] teeth)
        {
            if (teeth == null)
            {
                throw new ArgumentNullException(Core.Helpers.ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException", "teeth"));
            }
            // The array must have exactly 32 slots, though individual slots may be null.
            if (teeth.Length != TOOTH_COUNT)
            {
                throw new ArgumentException(Core.Helpers.ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException"));
            }
            Point3D position = teeth.GetPosition();
            Vector3D x, y, z;
            // The X axis is aligned first and the Y axis second, so angleY is measured from the
            // Y axis as the first rotation leaves it. Each tooth is moved in place, and null
            // slots are skipped.
            teeth.GetAxis(out x, out y, out z);
            // Rotating by angleX about X × x carries world X onto x, so the negative angle carries
            // x back to world X. Example: x = (0,1,0) gives angleX = π/2 and vectorX = (0,0,1).
            double angleX = Vector3D.AngleBetween(Vector3D.AxisX, x);
            Vector3D vectorX = Vector3D.Cross(Vector3D.AxisX, x);
            // After this turn y lies perpendicular to world X, so angleY and vectorY describe the
            // remaining twist about the X axis.
            y.TransformBy(new Rotation(-angleX, vectorX));
            double angleY = Vector3D.AngleBetween(Vector3D.AxisY, y);
            Vector3D vectorY = Vector3D.Cross(Vector3D.AxisY, y);
            foreach (var tooth in teeth)
            {
                if (tooth == null)
                {
                    continue;
                }
                tooth.Translate(-position.X, -position.Y, -position.Z);
                // A zero angle skips its rotation; in that case the cross-product axis is zero as
                // well.
                if (angleX != 0.0)
                {
                    tooth.Rotate(-angleX, vectorX);
                }
                if (angleY != 0.0)
                {
                    tooth.Rotate(-angleY, vectorY);
                }
            }
        }
        #endregion

        #region 计算牙齿移动的具体参数
        #region 计算压入、压出的具体数值
        /// <summary>
        /// 计算牙齿的压入或压出的具体参数
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <returns>牙齿压入或压出的值，正值表压入，负值表压出，单位密米</returns>
        public static double CalcIntrusionExtrusionValue(this Mesh[] teeth, int index)
        {
            // Returns a value in [0, 0.5) from the shared Random; teeth and index are not read.
            return 0.5 * _random.NextDouble();
        }
        #endregion

        #region 计算平移-颊舌移动的具体参数
        /// <summary>
        /// 计算牙齿的窄-宽的具体参数
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <returns>牙齿的窄-宽的值，正值表宽，负值表窄，单位密米</returns>
        public static double CalcTranslationBuccalLingualValue(this Mesh[] teeth, int index)
        {
            // Returns a value in [0, 0.2) from the shared Random; the arguments are not read.
            return 0.2 * _random.NextDouble();
        }
        #endregion
        #region 计算水平向平移的具体数值
        /// <summary>
        /// 计算牙齿的平移(水平向)的具体参数
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <returns>牙齿的平移(水平向)的量，正值表前移，负值表后移，单位密米</returns>
        public static double CalcTranslationMesialDistalValue(this Mesh[] teeth, int index)
        {
            // Returns a value in [0, 0.2) from the shared Random; the arguments are not read.
            return 0.2 * _random.NextDouble();
        }
        #endregion
        #region 计算旋转的具体数值
        /// <summary>
        /// 计算牙齿的旋转的具体参数
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <returns>牙齿的旋转的量，正值代表逆时针旋转，负值代表顺时针旋转，单位弧度</returns>
        public static double CalcRotationMesialDistalValue(this Mesh[] teeth, int index)
        {
            // Five degrees is about 0.0873 radians, so the result lies in [0, 0.0873); the
            // arguments are not read.
            return 5.0 * (Math.PI / 180) * _random.NextDouble();
        }
        #endregion
        #region 计算旋转的具体数值
        /// <summary>
        /// 计算牙齿的旋转的具体参数
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <returns>牙齿的旋转的量，正值代表逆时针旋转，负值代表顺时针旋转，单位弧度</returns>
        public static double CalcAngulationMesialDistalValue(this Mesh[] teeth, int index)
        {
            // Returns a value in the same [0, 0.0873) radian range as
            // CalcRotationMesialDistalValue.
            return 5.0 * (Math.PI / 180) * _random.NextDouble();
        }
        #endregion
        #region 计算旋转的具体数值
        /// <summary>
        /// 计算牙齿的旋转的具体参数
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <returns>牙齿的旋转的量，正值代表逆时针旋转，负值代表顺时针旋转，单位弧度</returns>
        public static double CalcInclinationBuccalLingualValue(this Mesh[] teeth, int index)
        {
            // Returns a value in the same [0, 0.0873) radian range as
            // CalcRotationMesialDistalValue.
            return 5.0 * (Math.PI / 180) * _random.NextDouble();
        }
        #endregion
        #endregion

        #region 3个矢量的计算
        #region 计算压入压出轴的矢量
        /// <summary>
        /// 计算牙齿的压入压出的轴向矢量
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <returns>牙齿的压入压出的轴向矢量，向上矢量为正值，向下矢量为负值。</returns>
        /// <remarks>
        /// 牙齿的压入压出改变的是牙齿的X轴坐标值，因此矢量为Vector3D(牙齿的位置, 牙齿的位置+(1, 0, 0))
        /// </remarks>
        public static Vector3D CalcExtrusionVector(this Mesh[] teeth, int index)
        {
            if (teeth == null)
            {
                throw new ArgumentNullException(Core.Helpers.ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException", "teeth"));
            }
            if (teeth.Length != TOOTH_COUNT)
            {
                throw new ArgumentException(Core.Helpers.ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException"));
            }
            // An index outside the array throws IndexOutOfRangeException, while an empty slot
            // returns null below.
            Mesh tooth = teeth[index];
            if (tooth == null)
            {
                return null;
            }
            Point3D v0 = tooth.GetCentroid();
            Point3D v1 = new Point3D(v0.X + 1, v0.Y, v0.Z);
            // The two points differ by (1,0,0) up to rounding, so any present tooth yields the
            // world X axis; the centroid only fixes where the points lie.
            return new Vector3D(v0, v1);
        }
        #endregion

        #region 计算颊外向轴的矢量
        /// <summary>
        /// 计算牙齿的颊外向的轴向矢量
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <returns>牙齿的颊外向的轴向矢量，颊侧矢量为正值，舌山矢量为负值。</returns>
        /// <remarks>
        /// 牙齿的颊外向改变的是牙齿的Y轴坐标值，因此矢量为Vector3D(牙齿的位置, 牙齿的位置+(0, 1, 0))
        /// </remarks>
        public static Vector3D CalcBuccalVector(this Mesh[] teeth, int index)
        {
            if (teeth == null)
            {
                throw new ArgumentNullException(Core.Helpers.ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException", "teeth"));
            }
            if (teeth.Length != TOOTH_COUNT)
            {
                throw new ArgumentException(Core.Helpers.ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException"));
            }
            Mesh tooth = teeth[index];
            if (tooth == null)
            {
                return null;
            }
            Point3D v0 = tooth.GetCentroid();
            Point3D v1 = new Point3D(v0.X, v0.Y + 1, v0.Z);
            // Built the same way along world Y, this gives (0,1,0) up to rounding.
            return new Vector3D(v0, v1);
        }
        #endregion

        #region 计算近远中向轴的矢量
        /// <summary>
        /// 计算牙齿的近远中向的轴向矢量
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <returns>牙齿的近远中向的轴向矢量，近中向矢量为正值，远中向矢量为负值。</returns>
        /// <remarks>
        /// 牙齿的近远中向改变的是牙齿的Z轴坐标值，因此矢量为Vector3D(牙齿的位置, 牙齿的位置+(0, 0, 1))
        /// </remarks>
        public static Vector3D GetDistalVector(this Mesh[] teeth, int index)
        {
            if (teeth == null)
            {
                throw new ArgumentNullException(Core.Helpers.ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException", "teeth"));
            }
            if (teeth.Length != TOOTH_COUNT)
            {
                throw new ArgumentException(Core.Helpers.ExceptionInfoHelper.GetExceptionInfo("ArgumentNullException"));
            }
            Mesh tooth = teeth[index];
            if (tooth == null)
            {
                return null;
            }
            Point3D v0 = tooth.GetCentroid();
            Point3D v1 = new Point3D(v0.X, v0.Y, v0.Z + 1);
            // Built the same way along world Z, this gives (0,0,1) up to rounding.
            return new Vector3D(v0, v1);
        }
        #endregion
        #endregion

        #region 计算牙齿与牙齿的之间的空间量
        /// <summary>
        /// 计算两颗牙齿之间的空间量（XYZ的欧式坐标中的距离）
        /// </summary>
        /// <param name="tooth1">第一颗牙齿</param>
        /// <param name="tooth2">第二颗牙齿</param>
        /// <returns>牙齿之间的空间量</returns>
        public static double CalculateSpaceAmount(this Mesh tooth1, Mesh tooth2)
        {
            if (tooth1 == null || tooth2 == null)
            {
                return double.NaN;
            }
            // These are plain vertex averages, not volume centroids, and Enumerable.Average throws
            // if either mesh has no vertices.
            Point3D p1 = tooth1.Vertices.GetCentroid();
            Point3D p2 = tooth2.Vertices.GetCentroid();
            Vector3D v = new Vector3D(p1, p2);
            // Distances are taken against a plane built from the center-to-center direction. When
            // the two averages coincide, that direction has zero length and the fixed ZX plane is
            // used instead.
            Plane plane = v.Length == 0 ? Plane.ZX : new Plane(v);
            // max1 tracks tooth1's largest value and min2 tooth2's smallest value of
            // plane.DistanceTo over their vertices.
            double max1 = double.MinValue;
            double min2 = double.MaxValue;
            for (int i = 0; i < tooth1.Vertices.Length; ++i)
            {
                max1 = Math.Max(max1, plane.DistanceTo(tooth1.Vertices[i]));
            }
            for (int i = 0; i < tooth2.Vertices.Length; ++i)
            {
                min2 = Math.Min(min2, plane.DistanceTo(tooth2.Vertices[i]));
            }
            // Example: if tooth1's vertices reach 3 and tooth2's start at 5, the result is 2. A
            // negative result means the two ranges overlap along that measure.
            return min2 - max1;
        }
        #endregion

        #region 计算牙齿与牙齿的之间的变换后的空间量
        /// <summary>
        /// 计算两颗牙齿之间的空间量
        /// </summary>
        /// <param name="tooth1">第一颗牙齿</param>
        /// <param name="tooth2">第二颗牙齿</param>
        /// <param name="t1">第一颗牙齿的变换矩阵</param>
        /// <param name="t2">第二颗牙齿的变换矩阵</param>
        /// <returns>牙齿之间的空间量</returns>
        public static double CalculateSpaceAmount(this Mesh tooth1, Mesh tooth2, Transformation t1, Transformation t2)
        {
            // Each transformed clone is cached under the concatenated hash codes of the mesh and
            // its transformation, so repeated calls with the same pair reuse it. On a miss the
            // mesh is cloned, transformed and stored, leaving tooth1 and tooth2 unchanged.
            Mesh d1 = WeakCacheManager.Get<Mesh>(string.Concat(tooth1.GetHashCode(), t1.GetHashCode()));
            if (d1 == null)
            {
                d1 = (Mesh)tooth1.Clone();
                d1.TransformBy(t1);
                WeakCacheManager.Put<Mesh>(string.Concat(tooth1.GetHashCode(), t1.GetHashCode()), d1);
            }
            Mesh d2 = WeakCacheManager.Get<Mesh>(string.Concat(tooth2.GetHashCode(), t2.GetHashCode()));
            if (d2 == null)
            {
                d2 = (Mesh)tooth2.Clone();
                d2.TransformBy(t2);
                WeakCacheManager.Put<Mesh>(string.Concat(tooth2.GetHashCode(), t2.GetHashCode()), d2);
            }
            // The untransformed overload then measures the gap between the two transformed clones.
            return CalculateSpaceAmount(d1, d2);
        }
        #endregion

        #region 批量计算牙弓的空间量
        /// <summary>
        /// 批量计算牙弓的空间量
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="ts">牙齿的变换矩阵数组</param>
        /// <param name="length">计算的牙齿数量，当该值小于32的时候，计算的牙齿按数组顺序计算</param>
        /// <returns>牙弓的空间量</returns>
        public static double[] CalculateSpaceAmounts(this Mesh[] teeth, Transformation[] ts, int length)
        {
            // There is one entry per neighboring pair (i, i+1) among the first length teeth, and
            // ts must hold at least length entries. Example: length 16 gives 15 gaps across the
            // upper arch 18…28. A length of 0 requests a size of -1, which throws
            // OverflowException.
            double[] amounts = new double[length - 1];
            // The clones go into a copy of the array, so the caller's array keeps its meshes.
            if (teeth != null)
            {
                teeth = (Mesh[])teeth.Clone();
            }
            for (int i = 0; i < length; ++i)
            {
                if (teeth != null && teeth[i] != null)
                {
                    // Replaces the copy's entries with transformed clones. A null transform keeps
                    // an untransformed clone.
                    teeth[i] = (Mesh)teeth[i].Clone();
                    if (ts[i] != null)
                    {
                        teeth[i].TransformBy(ts[i]);
                    }
                }
            }
            // Each iteration writes only its own amounts[i] and only reads the shared arrays. An
            // exception in any iteration surfaces from Parallel.For as an AggregateException.
            Parallel.For(0, length - 1, (i) =>
            {
                // A pair with a missing tooth or a missing transformation gives NaN, even when the
                // tooth itself was cloned untransformed above.
                if (teeth[i] == null || teeth[i + 1] == null || ts[i] == null || ts[i + 1] == null)
                {
                    amounts[i] = double.NaN;
                    return;
                }
                amounts[i] = CalculateSpaceAmount(teeth[i], teeth[i + 1]);
            });
            return amounts;
        }
        #endregion
        #endregion

        #region 计算牙弓排齐后的位置
        #region 牙齿的形状变换
        /// <summary>
        /// 压入压出牙齿
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <param name="value">计算得到的压入或压出的量，正值表压入，负值表压出，单位密米</param>
        public static void ToothIntrudeExtrude(this Mesh[] teeth, int index, Vector3D value)
        {
            // Moves the mesh in place by the whole vector, so amount and direction both come from
            // value; an empty slot is ignored and an out-of-range index throws. The three
            // translation methods share this body.
            Mesh tooth = teeth[index];
            if (tooth != null)
            {
                tooth.Translate(value);
            }
        }

        /// <summary>
        /// 牙齿的颊外向-舌山向的水平向平移
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <param name="value">计算得到的颊外向的量，正值表前移，负值表后移，单位密米</param>
        public static void ToothTranslateBuccalLingual(this Mesh[] teeth, int index, Vector3D value)
        {
            Mesh tooth = teeth[index];
            if (tooth != null)
            {
                tooth.Translate(value);
            }
        }

        /// <summary>
        /// 牙齿的近远中向的水平向平移
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <param name="value">计算得到的近远中向的量，正值表前移，负值表后移，单位密米</param>
        public static void ToothTranslateMesialDistal(this Mesh[] teeth, int index, Vector3D value)
        {
            Mesh tooth = teeth[index];
            if (tooth != null)
            {
                tooth.Translate(value);
            }
        }

        /// <summary>
        /// 牙齿的近远-中向的垂直轴转矩
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <param name="radian">旋转的弧度数，单位弧度</param>
        /// <param name="axis">轴向</param>
        /// <param name="position">旋转的中心</param>
        public static void ToothRotateMesialDistal(this Mesh[] teeth, int index, double radian, Vector3D axis, Point3D position)
        {
            // Rotates the mesh in place by radian about axis through position; an empty slot is
            // ignored. The three rotation methods share this body, so only the axis passed in
            // decides which motion it is.
            Mesh tooth = teeth[index];
            if (tooth != null)
            {
                tooth.Rotate(radian, axis, position);
            }
        }

        /// <summary>
        /// 牙齿的近远-中向的水平轴角度
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <param name="radian">旋转的弧度数，单位弧度</param>
        /// <param name="axis">轴向</param>
        /// <param name="position">旋转的中心</param>
        public static void ToothAngulationMesialDistal(this Mesh[] teeth, int index, double radian, Vector3D axis, Point3D position)
        {
            Mesh tooth = teeth[index];
            if (tooth != null)
            {
                tooth.Rotate(radian, axis, position);
            }
        }

        /// <summary>
        /// 牙齿的颊外向-舌山向的水平轴角度
        /// </summary>
        /// <param name="teeth">32颗牙齿</param>
        /// <param name="index">牙齿的索引</param>
        /// <param name="radian">旋转的弧度数，单位弧度</param>
        /// <param name="axis">轴向</param>
        /// <param name="position">旋转的中心</param>
        public static void ToothInclinationBuccalLingual(this Mesh[] teeth, int index, double radian, Vector3D axis, Point3D position)
        {
            Mesh tooth = teeth[index];
            if (tooth != null)
            {
                tooth.Rotate(radian, axis, position);
            }
        }
        #endregion
        #endregion
    }
}
