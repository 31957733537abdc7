/*
 * Curve helpers: bisection for where a curve crosses a plane, splitting a curve into straight
 * segments by parameter, and even resampling of points along a curve. Resampling refines a
 * polyline through CommonMethod.CreatePointsByLength and snaps each point back onto the curve with
 * ClosestPointTo.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm.Method;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cymeTo.MethodAlgorithm
{
    public class UtilCurve
    {
        /// <summary>
        /// 曲线与平面的交点
        /// </summary>
        /// <param name="curve">曲线</param>
        /// <param name="plane">平面</param>
        /// <param name="point1">搜索起始参考点</param>
        /// <param name="point2">搜索终止参考点</param>
        /// <param name="epslon">精度都</param>
        /// <returns>交点</returns>
        public static Point3D Intersection(Curve curve, Plane plane, Point3D point1, Point3D point2, double epslon = 1e-10)
        {
            double t;
            curve.ClosestPointTo(point1, out t);
            double t1;
            curve.ClosestPointTo(point2, out t1);
            // Unlike CommonMethod.IntersectCurvePlane, a negative closest-point parameter for
            // either reference point returns null, and the tolerance comes from epslon.
            if (t < 0 || t1<0)
            {
                return null;
            }

            Point3D p = curve.PointAt(t);
            Point3D p1 = curve.PointAt(t1);
            double distanceP = p.DistanceTo(plane);
            double distanceP1 = p1.DistanceTo(plane);
            if (distanceP * distanceP1 > 0)
            {
                return null;
            }

            if (Math.Abs(distanceP) < epslon)
            {
                return p;
            }

            if (Math.Abs(distanceP1) < epslon)
            {
                return p1;
            }

            Point3D pPrime = null;

            if (p.DistanceTo(plane) < 0)
            {
                pPrime = (Point3D)p.Clone();
                p = p1;
                p1 = (Point3D)pPrime.Clone();
            }

            int index = 0;
            double time = 0;
            double time1 = 0;

            // Keeps p on the positive and p1 on the negative side, re-projects both to parameters
            // each pass and evaluates the midpoint; after 100 passes the last midpoint is returned
            // even if it missed epslon.
            do
            {
                curve.ClosestPointTo(p, out time);
                curve.ClosestPointTo(p1, out time1);
                pPrime = curve.PointAt((time + time1) / 2);
                double distance = pPrime.DistanceTo(plane);

                if (Math.Abs(distance) < epslon)
                {
                    break;
                }

                if (distance > 0)
                {
                    p = pPrime;
                }
                else
                {
                    p1 = pPrime;
                }

                index++;
            } while (index < 100);
            return pPrime;
        }

        /// <summary>
        /// 获取曲线所组成的线
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="num">划分的个数</param>
        /// <returns></returns>
        public List<Segment3D> GetCurve(Curve curve, int num)
        {
            List<Point3D> lstPoints = new List<Point3D>();
            // Samples parameters 0, 1/(num - 1), …, 1, which spans the whole curve only when its
            // domain is 0 to 1; num = 5 gives 4 segments.
            double avgLength = 1.0 / (num - 1);
            for (int i = 0; i < num; i++)
            {
                lstPoints.Add(curve.PointAt(i * avgLength));
            }

            List<Segment3D> lstLines = new List<Segment3D>();
            for (int i = 0; i < lstPoints.Count - 1; i++)
            {
                lstLines.Add(new Segment3D(lstPoints[i], lstPoints[i + 1]));
            }
            return lstLines;
        }

        public static List<Point3D> CreateCurvePoints(Curve curve, IList<Point3D> points, int pointCount)
        {
            List<Point3D> tpoints = new List<Point3D>();
            tpoints.AddRange(points);
            // Four rounds each resample to twice the current count and snap back to the curve, so
            // 10 points grow to 20, 40, 80 and 160 and the polyline lengths track arc length
            // before the final pass to pointCount.
            for (int i = 0; i < 4; i++)
            {
                tpoints = CreateCurvePoints_(curve, tpoints, tpoints.Count * 2);
            }

            tpoints = CreateCurvePoints_(curve, tpoints, pointCount);
            return tpoints;
        }

        private static List<Point3D> CreateCurvePoints_(Curve curve, IList<Point3D> points, int pointCount)
        {
            // Spaces points evenly by polyline length, then replaces each with the nearest curve
            // point.
            var tps = CommonMethod.CreatePointsByLength(points, pointCount).Keys.ToList();
            for (int i = 0; i < tps.Count; i++)
            {
                double dd;
                curve.ClosestPointTo(tps[i], out dd);
                tps[i] = curve.PointAt(dd);
            }

            return tps;
        }
    }
}
