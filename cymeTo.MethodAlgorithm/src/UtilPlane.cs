/*
 * Plane helpers: intersections with a segment or another plane through Eyeshot's Utility and Plane
 * routines, and a text form origin;axisX;axisY whose parts are written and read as x,y,z by
 * UtilPoint3D and UtilVector3D.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm.Method;
using System;

namespace cymeTo.MethodAlgorithm
{
    public class UtilPlane
    {
        /// <summary>
        /// 线段P1P2与平面的交点
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="epslon"></param>
        /// <returns></returns>
        public static Point3D Intersection(Plane plane, Point3D p1, Point3D p2, double epslon = 1e-10)
        {
            Point3D intersectionPt;
            // Uses the plane's Equation coefficients; the result is whatever LinePlaneIntersection
            // writes to its out point.
            Utility.LinePlaneIntersection(p1, p2, plane.Equation, out intersectionPt);
            return intersectionPt;
        }
        /// <summary>
        /// 线段与平面的交点
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public static Point3D Intersection(Plane plane, Segment3D line)
        {            
            return Intersection(plane, line.P0, line.P1, CommonMethod.Epslon);
        }

        /// <summary>
        /// 平面和平面交线
        /// </summary>
        /// <param name="plane1"></param>
        /// <param name="plane2"></param>
        /// <returns></returns>
        public static Segment3D Intersection(Plane plane1, Plane plane2)
        {
            Segment3D line;
            // A null line from Plane.Intersection is passed on as null; otherwise a new Segment3D
            // is built from its ends.
            Plane.Intersection(plane1, plane2, out line);
            if (line == null)
                return null;
            return new Segment3D(line.P0, line.P1);
        }

        /// <summary>
        /// 从字符串解析平面
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static Plane Parse(String str)
        {
            string[] strs = str.Split(';');
            if (strs.Length == 3)
            {
                Point3D v = UtilPoint3D.Parse(strs[0]);
                Vector3D x = UtilVector3D.Parse(strs[1]);
                Vector3D y = UtilVector3D.Parse(strs[2]);
                if (v == null || x == null || y == null)
                    return null;
                return new Plane(v, x, y);
            }
            return null;
        }

        /// <summary>
        /// 序列化平面
        /// </summary>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static String ToString(Plane plane)
        {
            // The axes go through the point formatter's round-trip "R" output, so Parse reads back
            // the same doubles.
            return UtilPoint3D.ToString(plane.Origin) + ";" + UtilPoint3D.ToString(plane.AxisX) + ";" + UtilPoint3D.ToString(plane.AxisY);
        }
    }
}
