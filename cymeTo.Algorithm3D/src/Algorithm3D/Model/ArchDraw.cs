/*
 * ArchDraw models an arch as a degree-2 curve whose points are projected onto the local XY plane.
 * Construction samples that curve at 2000 evenly spaced parameters and groups the samples into two
 * dictionaries, one keyed by plane X and one by plane Y, each coordinate truncated to a multiple
 * of 0.1. PointAt and PointAt_ take the group for a coordinate, or the nearest key if that group
 * is missing, then cut it with a plane. GetInterPoint picks the nearest samples on each side of
 * that plane and refines the pair with CommonMethod.IntersectCurvePlane. CalcX, CalcY and CalcK
 * build on these lookups, Length and GetPoints resample the curve through GetCurvePoints, and
 * TransformBy moves the curve, the plane and both groups together so later lookups still agree.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core;
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cymeTo.Algorithm3D.Model
{
    /// <summary>
    /// 以曲线作为弧线定义，这样的结果可能会比较自由，而利于建模要求，利于加工，能准确控制设计的质量
    /// </summary>
    public class ArchDraw : Arch
    {
        /// <summary>
        /// 基准弧线：值XY坐标中的曲线，最终还是需要转换到局部坐标系的Z=0平面上
        /// </summary>
        public Curve curve { get; }

        /// <summary>
        /// x or y序列的步长
        /// </summary>
        private double value = 0.1;

        /// <summary>
        /// XY平面
        /// </summary>
        private Plane planeXY = null;

        /// <summary>
        /// x-points
        /// </summary>
        private Dictionary<double, List<Point3D>> mapXPoints = null;

        /// <summary>
        /// y-points
        /// </summary>
        private Dictionary<double, List<Point3D>> mapYPoints = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="points"></param>
        /// <param name="o"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public ArchDraw(List<Point3D> points, Point3D o, Vector3D x, Vector3D y, Vector3D z)
        {
            // Setting IsSuccess to false first means each early return below leaves the object
            // marked as failed.
            this.Type = ArchType.ArchDraw;
            this.IsSuccess = false;

            x.Normalize();
            y.Normalize();
            z.Normalize();

            // A vector that equals the origin after Normalize is rejected; on this return Axis,
            // planeXY, curve and both maps stay unset, so the query methods, which all read them,
            // cannot be used.
            if ((Point3D)x == Point3D.Origin || (Point3D)y == Point3D.Origin || (Point3D)z == Point3D.Origin)
            {
                return;
            }

            this.Axis = new LocalAxis(o, x, y, z);


            //XY平面
            this.planeXY = new Plane(o, x, y);
            // Each input point is projected onto the plane through o spanned by x and y and lifted
            // back to 3D, so the curve lies in the local Z=0 plane whatever height the points had.
            List<Point3D> xypoints = new List<Point3D>();
            for (int i = 0; i < points.Count; i++)
                xypoints.Add(planeXY.PointAt(planeXY.Project(points[i])));
            // The projected points become the control points of a degree-2 curve.
            this.curve = new Curve(2, xypoints);


            // This must run after curve and planeXY are set, because it samples the curve and
            // projects onto the plane; PointAt, PointAt_, CalcX, CalcY and CalcK all read the maps
            // it builds.
            this.NormalizeCurvePoints();
            this.IsSuccess = true;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="points"></param>
        /// <param name="axis"></param>
        public ArchDraw(List<Point3D> points, LocalAxis axis) : this(points, axis.O, axis.xAxis, axis.yAxis, axis.zAxis)
        {

        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="points"></param>
        public ArchDraw(List<Point3D> points) : this(points, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ)
        {

        }





        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="o"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public ArchDraw(Curve curve, Point3D o, Vector3D x, Vector3D y, Vector3D z)
        {
            // Same steps as the point-list constructor, but the input is an existing curve.
            this.Type = ArchType.ArchDraw;
            this.IsSuccess = false;

            x.Normalize();
            y.Normalize();
            z.Normalize();

            if ((Point3D)x == Point3D.Origin || (Point3D)y == Point3D.Origin || (Point3D)z == Point3D.Origin)
            {
                return;
            }

            this.Axis = new LocalAxis(o, x, y, z);


            //XY平面
            this.planeXY = new Plane(o, x, y);
            List<Point3D> xypoints = new List<Point3D>();
            // Only X, Y and Z of each control point are used, and the curve is rebuilt at degree 2
            // whatever degree the input had.
            for (int i = 0; i < curve.ControlPoints.Length; i++)
            {
                Point4D p = curve.ControlPoints[i];
                Point3D p3 = new Point3D(p.X, p.Y, p.Z);
                xypoints.Add(planeXY.PointAt(this.planeXY.Project(p3)));
            }
            this.curve = new Curve(2, xypoints);


            this.NormalizeCurvePoints();
            this.IsSuccess = true;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="axis"></param>
        public ArchDraw(Curve curve, LocalAxis axis) : this(curve, axis.O, axis.xAxis, axis.yAxis, axis.zAxis)
        {

        }
        /// <summary>
        /// Uses the global origin and axes as the local frame.
        /// </summary>
        public ArchDraw(Curve curve) : this(curve, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ)
        {

        }
        /// <summary>
        /// copy 
        /// </summary>
        /// <param name="arch"></param>
        public ArchDraw(ArchDraw arch) : this(arch.curve, arch.Axis.O, arch.Axis.xAxis, arch.Axis.yAxis, arch.Axis.zAxis)
        {

        }

        #region 基本公式

        /// <summary>
        /// 求出给定参数y时的坐标x
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        public override double CalcX(double y)
        {
            // PointAt_ cuts the curve with the plane of local height y; the plane X of that point
            // is the result.
            Point3D p = this.PointAt_(y);
            return this.planeXY.Project(p).X;
        }

        /// <summary>
        /// 求出给定坐标x时的参数y
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public override double CalcY(double x)
        {
            // PointAt finds the point where the curve crosses local x; its plane Y is the height.
            Point3D p = this.PointAt(x);
            return this.planeXY.Project(p).Y;
        }

        /// <summary>
        /// 求出给定坐标x时的斜率k
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public override double CalcK(double x)
        {
            Point3D p = this.PointAt(x);

            //求出最接近的参数点
            double t = 0;
            // The point found by PointAt is mapped back to a curve parameter so that the normal
            // can be read there.
            this.curve.ClosestPointTo(p, out t);

            //求曲线在最近点处的法线方向
            Vector3D normal = this.curve.NormalAt(t);
            normal = this.GlobalToLocal(normal);

            // With normal (nx, ny) the tangent runs along (ny, -nx), so the slope is -nx/ny; for
            // example a normal of (0, 1) at the crown gives slope 0, and a normal with ny within
            // Epslon of 0 gives 1.
            if (Math.Abs(normal.Y) <= CommonMethod.Epslon)
            {
                //默认是垂直的
                return 1;
            }
            else
            {
                return -1 * normal.X / normal.Y;
            }

        }
        #endregion


        /// <summary>
        /// 求出给定坐标x时的点
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public override Point3D PointAt(double x)
        {
            Point3D f = new Point3D(x, 0);
            f = this.LocalToGlobal(f);
            // The cutting plane passes through local (x, 0) with the x axis as its normal, so it
            // holds every point with that local x.
            Plane pz = new Plane(f, this.Axis.xAxis);

            // The key uses the same truncation as NormalizeCurvePoints, so equal inputs give the
            // same double: x = 1.234 gives (int)12.34 = 12, then 12 * 0.1. Truncation is toward
            // zero, so x = -0.05 and x = 0.05 both map to key 0.
            double kx = (int)(x / this.value) * this.value;
            if (!this.mapXPoints.ContainsKey(kx))
            {
                // When no sample fell into this bucket, for example past the ends of the curve,
                // the nearest existing key is used. The plane may then miss every point in that
                // bucket, and GetInterPoint returns the nearest sample instead.
                kx = this.GetClosestKey(this.mapXPoints.Keys.ToList(), kx);
            }

            List<Point3D> ps = this.mapXPoints[kx];
            return GetInterPoint(pz, ps);
        }


        /// <summary>
        /// 求出离point最近的一点 在curve上
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override Point3D ClosestPointTo(Point3D point)
        {
            // The result is in global coordinates, taken from the curve's own closest-point
            // search, not from the buckets.
            double t;
            this.curve.ClosestPointTo(point, out t);
            return this.curve.PointAt(t);
        }

        /// <summary>
        /// 求出point点Arch上最近的点在此处的法线方向
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public override Vector3D NormalAt(Point3D p)
        {
            // Unlike CalcK, this normal is not converted to the local frame.
            double t;
            this.curve.ClosestPointTo(p, out t);
            Vector3D normal = this.curve.NormalAt(t);
            normal.Normalize();

            return normal;
        }

        /// <summary>
        /// 弧长
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public override double Length(Point3D point1, Point3D point2)
        {
            // Both points are first snapped to curve parameters, so points off the curve are
            // measured from their nearest curve points.
            double t1; this.curve.ClosestPointTo(point1, out t1);
            double t2; this.curve.ClosestPointTo(point2, out t2);
            // Samples about every 0.05 in plane X; the sum of chords below is never longer than
            // the true arc, and it comes closer to the arc as the samples get denser.
            List<Point3D> ps = this.GetCurvePoints(planeXY, this.curve, t1, t2, 0.05);

            double len = 0;
            for (int i = 0; i < ps.Count - 1; i++)
                len += ps[i].DistanceTo(ps[i + 1]);

            return len;
        }


        /// <summary>
        /// 按步长取一系列点
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="x2"></param>
        /// <param name="xstep"></param>
        /// <returns></returns>
        public override List<Point3D> GetPoints(double x1, double x2, double xstep)
        {
            // Both x values go through the bucket lookup first, and their points are then turned
            // into curve parameters for sampling.
            Point3D p1 = this.PointAt(x1);
            Point3D p2 = this.PointAt(x2);

            double t1; this.curve.ClosestPointTo(p1, out t1);
            double t2; this.curve.ClosestPointTo(p2, out t2);

            //大致按该步长取大范围的点（需要查找）
            return this.GetCurvePoints(planeXY, this.curve, t1, t2, xstep);
        }



        /// <summary>
        /// 变化
        /// </summary>
        /// <param name="tran"></param>
        public override void TransformBy(Transformation tran)
        {
            // Curve and plane are transformed before the buckets, because each moved sample is
            // projected back onto the transformed plane.
            base.TransformBy(tran);
            this.curve.TransformBy(tran);
            this.planeXY.TransformBy(tran);

            {
                Dictionary<double, List<Point3D>> map = new Dictionary<double, List<Point3D>>();
                foreach (double key in this.mapXPoints.Keys)
                {
                    List<Point3D> transformed = new List<Point3D>();
                    foreach (Point3D p in this.mapXPoints[key])
                    {
                        // The clone is transformed because TransformBy changes the point in place.
                        Point3D q = (Point3D)p.Clone();
                        q.TransformBy(tran);
                        transformed.Add(this.planeXY.PointAt(this.planeXY.Project(q)));
                    }
                    // Keys are kept unchanged; only the points in each bucket are moved.
                    map.Add(key, transformed);
                }
                this.mapXPoints = map;
            }
            {
                Dictionary<double, List<Point3D>> map = new Dictionary<double, List<Point3D>>();
                foreach (double key in this.mapYPoints.Keys)
                {
                    List<Point3D> transformed = new List<Point3D>();
                    foreach (Point3D p in this.mapYPoints[key])
                    {
                        Point3D q = (Point3D)p.Clone();
                        q.TransformBy(tran);
                        transformed.Add((this.planeXY.PointAt(this.planeXY.Project(q))));
                    }
                    map.Add(key, transformed);
                }
                this.mapYPoints = map;
            }
        }

        /// <summary>
        /// 从指定点取等长点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="dis"></param>
        /// <param name="bLeft"></param>
        /// <returns></returns>
        public override Point3D GetPointByLength(Point3D point, double dis, bool bLeft)
        {
            // The start point is snapped to the curve, and its parameter t becomes one end of the
            // search interval.
            double t;
            this.curve.ClosestPointTo(point, out t);
            Point3D p1 = this.curve.PointAt(t);

            // END_T picks the curve end toward larger local X: 1 if p1 lies to the right of the
            // start point, else 0.
            double END_T = 1;
            if (this.GlobalToLocal(p1).X < this.GlobalToLocal(this.curve.StartPoint).X)
            {
                END_T = 0;
            }
            // For bLeft the search runs toward the other end. For example, when p1 is right of the
            // start point, bLeft gives t2 = 0 and otherwise t2 = 1.
            double t2 = bLeft ? (END_T == 1 ? 0 : 1) : END_T;



            // If the straight distance to that end is already shorter than dis, no point is
            // returned.
            if (p1.DistanceTo(this.curve.PointAt(t2)) < dis)
                return null;


            //二分法计算
            Point3D p = this.curve.PointAt((t + t2) / 2);

            // The search bisects the parameter and compares the straight-line distance from p1,
            // not the arc length. It assumes that distance grows from t toward t2, and it stops
            // within Epslon or after 100 rounds.
            for (int n = 0; ; n++)
            {
                double distance = p.DistanceTo(p1);
                if (Math.Abs(distance - dis) < CommonMethod.Epslon)
                    break;

                // A point that is too far pulls the far end in; one that is too near pushes the
                // near end out.
                if (distance > dis)
                    t2 = (t + t2) / 2;
                else
                    t = (t + t2) / 2;

                p = this.curve.PointAt((t + t2) / 2);

                if (n >= 99)
                    break;
            }
            return p;
        }





        #region 几个主要使用的私有函数

        /// <summary>
        ///（内部帮助函数）求出给定参数y时的点
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        private Point3D PointAt_(double y)
        {
            // This mirrors PointAt, with a cutting plane normal to the y axis. A Y bucket can hold
            // samples from more than one stretch of the curve, and the choice between crossings is
            // made only by distance to the plane.
            Point3D f = new Point3D(0, y);
            f = this.LocalToGlobal(f);
            Plane py = new Plane(f, this.Axis.yAxis);

            double ky = (int)(y / this.value) * this.value;
            if (!this.mapYPoints.ContainsKey(ky))
                ky = this.GetClosestKey(this.mapYPoints.Keys.ToList(), ky);

            List<Point3D> ps = this.mapYPoints[ky];
            return GetInterPoint(py, ps);
        }

        /// <summary>
        /// 寻找键值最接近的值
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="k"></param>
        /// <returns></returns>
        private double GetClosestKey(List<double> keys, double k)
        {
            // Linear scan: an exact match returns at once, and on a tie the first key found wins.
            // An empty list returns 0.
            double rst = 0;
            double dis = double.MaxValue;
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i] == k)
                    return k;

                if (dis > Math.Abs(keys[i] - k))
                {
                    dis = Math.Abs(keys[i] - k);
                    rst = keys[i];
                }
            }
            return rst;
        }

        /// <summary>
        /// 求出给定点集上面cloest的点
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        private Point3D GetInterPoint(Plane plane, List<Point3D> points)
        {
            // The code treats the sign of DistanceTo(plane) as the side: p1 is the nearest sample
            // with d >= 0 and p2 the nearest with d < 0.
            double d1 = double.MaxValue, d2 = double.MaxValue;
            Point3D p1 = null, p2 = null;
            foreach (Point3D p in points)
            {
                double d = p.DistanceTo(plane);
                if (d >= 0 && d1 > d)
                {
                    d1 = d; p1 = p;
                }
                if (d < 0 && d2 > Math.Abs(d))
                {
                    d2 = Math.Abs(d); p2 = p;
                }
            }
            // If every sample lies on one side, the nearest one is returned without refinement; an
            // empty list returns null.
            if (p1 == null)
                return p2;

            if (p2 == null)
                return p1;

            //最后，进一步查找
            Point3D point = null;
            if (p1 != null && p2 != null)
            {
                // p1 and p2 lie on opposite sides, so the curve crosses the plane between them,
                // and they are passed to IntersectCurvePlane.
                point = CommonMethod.IntersectCurvePlane(this.curve, plane, p1, p2);
            }

            // If IntersectCurvePlane yields no point, the sample nearer the plane is returned.
            if (point == null)
            {
                if (d1 > d2)
                    point = p2;
                else
                    point = p1;
            }

            return point;
        }

        /// <summary>
        /// 在曲线参数t1到t2之间按步长大致取曲线上的点（不精确）
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="curve"></param>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <param name="xstep"></param>
        /// <returns></returns>
        private List<Point3D> GetCurvePoints(Plane plane, Curve curve, double t1, double t2, double xstep)
        {
            // The number of samples is max(2, floor(|ΔX| / xstep) + 1) in plane X. For example ΔX
            // = 1.0 and xstep = 0.3 give 4 points, spaced (t2 - t1) / 3 apart in parameter; if t1
            // > t2 the list runs backwards.
            Point3D p1 = curve.PointAt(t1);
            Point3D p2 = curve.PointAt(t2);

            //用于大致计算的点数目
            //计算应该能按断面的间距像素段数目（前提是时间复杂度够用）
            int pointCount = Math.Max(2, (int)(Math.Abs(plane.Project(p1).X - plane.Project(p2).X) / xstep) + 1);

            //估算
            double avg = (t2 - t1) / (pointCount - 1);
            List<Point3D> points = new List<Point3D>();
            for (int i = 0; i < pointCount; i++)
                points.Add(curve.PointAt(t1 + i * avg));



            //等距取点
            points = CommonMethod.CreatePointsByLength(points, pointCount).Keys.ToList();

            //将点投影回曲线上
            for (int i = 0; i < points.Count; i++)
            {
                // Points from CreatePointsByLength may lie off the curve, so each is snapped back
                // onto it.
                double t;
                curve.ClosestPointTo(points[i], out t);
                points[i] = curve.PointAt(t);
            }
            // The dictionary drops points that snapped to equal Point3D values.
            Dictionary<Point3D, int> map = new Dictionary<Point3D, int>();
            for (int i = 0; i < points.Count; i++)
            {
                if (!map.ContainsKey(points[i]))
                    map.Add(points[i], 0);
            }


            return map.Keys.ToList();
        }

        /// <summary>
        /// （内部帮助函数）根据XY轴，生成XY截断面上的交点
        /// </summary>
        private void NormalizeCurvePoints()
        {

            //根据curve得到一系列的点
            int nStep = 2000;
            // Dividing by nStep - 1 makes i = 0 give parameter 0 and i = 1999 give exactly 1, so
            // both curve ends are sampled.
            double step = 1.0 / (nStep - 1);    //0-1的步长切成2000份
            List<Point3D> ps = new List<Point3D>();
            for (int i = 0; i < nStep; i++)
            {
                Point3D p = this.curve.PointAt(i * step);
                ps.Add(p);
            }


            //按XY坐标建立映射表
            {
                this.mapXPoints = new Dictionary<double, List<Point3D>>();
                this.mapYPoints = new Dictionary<double, List<Point3D>>();
                foreach (Point3D p in ps)
                {
                    Point2D p2 = this.planeXY.Project(p);
                    // Each sample goes into one X bucket and one Y bucket, with the same
                    // truncation as PointAt and PointAt_. For example plane Y = 2.37 goes under
                    // key 23 * 0.1.
                    double kx = (int)(p2.X / this.value) * this.value;
                    double ky = (int)(p2.Y / this.value) * this.value;

                    if (this.mapXPoints.ContainsKey(kx))
                        this.mapXPoints[kx].Add(p);
                    else
                        this.mapXPoints.Add(kx, new List<Point3D>() { p });

                    if (this.mapYPoints.ContainsKey(ky))
                        this.mapYPoints[ky].Add(p);
                    else
                        this.mapYPoints.Add(ky, new List<Point3D>() { p });
                }
            }
        }


        #endregion

    }
}
