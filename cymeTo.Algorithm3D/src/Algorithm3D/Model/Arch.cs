/*
 * Models a planar curve that is defined by a formula in its own local frame and placed in space
 * through Axis. Subclasses supply only the local formulas CalcY, CalcX and CalcK. Every query here
 * first maps global points into the frame with GlobalToLocal, then works on the formula in local x
 * and y, and returns results through LocalToGlobal. TransformBy and FitPlane move only Axis, so
 * the formula parameters never change. Clone picks the subclass copy constructor from Type, then
 * copies the shared height and side fields.
 */
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace cymeTo.Algorithm3D.Model
{
    public abstract class Arch
    {
        public bool IsSuccess { get; set; }
        public LocalAxis Axis { get; set; }
        public double Height3 { get; set; } = -1; //第三高
        public double Height4 { get; set; } = -1; //第四高
        public double Height6 { get; set; } = -1; //第六高
        public ArchType Type { get; set; }

        //上左右关系
        public Nullable<bool> IsUpper { get; set; } = null;

        /// <summary>
        /// All three work in local coordinates: CalcY gives y for x, CalcX inverts it, and CalcK
        /// gives the slope dy/dx at x.
        /// </summary>
        public abstract double CalcX(double y);
        public abstract double CalcY(double x);
        public abstract double CalcK(double x);

        public virtual Point3D PointAt(double x)
        {
            Point3D p3 = new Point3D(x, CalcY(x), 0);
            p3 = LocalToGlobal(p3);
            return p3;
        }

        /// <summary>
        /// Finds the foot of the perpendicular from point to the curve in three stages. It widens
        /// an x interval until the interval brackets the point, samples the interval, and then
        /// intersects a perpendicular through the point with the sampled polyline.
        /// </summary>
        public virtual Point3D ClosestPointTo(Point3D point)
        {
            Point3D p3 = GlobalToLocal(point);
            double z = 0;
            double px = p3.X - 1;
            double nx = p3.X + 1;
            int i = 0;
            do
            {
                Point3D p3x = new Point3D(px, CalcY(px), z);
                Point3D nx3 = new Point3D(nx, CalcY(nx), z);
                Vector3D vec1 = new Vector3D(p3x, nx3);
                Vector3D vec2 = new Vector3D(p3, p3x);
                Vector3D vec3 = new Vector3D(p3, nx3);
                vec1.Normalize();
                vec2.Normalize();
                vec3.Normalize();
                // vec1 runs along the chord between the curve points at px and nx. If the curve at
                // px already lies ahead of the query point along it, the projection falls left of
                // px, so px moves left by 1; the second test moves nx right in the same way. When
                // neither holds, the interval brackets the point.
                if (Vector3D.Dot(vec2, vec1) > 0)
                {
                    px -= 1;
                }
                else if (Vector3D.Dot(vec3, vec1) < 0)
                {
                    nx += 1;
                }
                else
                {
                    break;
                }
                i++;
            } while (i <= 100);

            List<Point3D> pts = new List<Point3D>();
            int count = 20;
            // 20 samples give 19 segments; the starting interval [x − 1, x + 1] gives a spacing of
            // 2 / 19, about 0.105.
            double delta = (nx - px) / (count - 1);
            for (int j = 0; j < count; j++)
            {
                double x = px + delta * j;
                Point3D pi = new Point3D(x, CalcY(x), z);
                pts.Add(LocalToGlobal(pi));
            }

            p3 = LocalToGlobal(p3);
            Point3D pt = null;
            for (int j = 0; j < count - 1; j++)
            {
                Vector3D vec = new Vector3D(pts[j], pts[j + 1]);
                vec.Normalize();
                Vector3D vv = Vector3D.Cross(vec, Axis.zAxis);
                Line line0 = new Line(pts[j], pts[j + 1]);
                // line1 runs 10·vv to each side of the query point, normal to the segment within
                // the curve plane.
                Line line1 = new Line(p3 - vv * 10, p3 + vv * 10);
                if (CommonMethod.IsLineInter(line0, line1, out pt, true))
                {
                    break;
                }
                else
                {
                    // The callee always writes an out argument, so pt is cleared here. A value
                    // left by a failed test would otherwise skip the nearest-sample fallback.
                    pt = null;
                }
            }
            // No segment met the perpendicular, for example because the point lies beyond the
            // sampled span, so the nearest of the 20 samples is used.
            if (pt == null)
            {
                double min = Double.MaxValue;
                for (int j = 0; j < count; j++)
                {
                    double dis = p3.DistanceTo(pts[j]);
                    if (min > dis)
                    {
                        min = dis;
                        pt = pts[j];
                    }
                }

            }
            return pt;
        }

        /// <summary>
        /// Builds the normal from the slope: (1, −1/k) is perpendicular to the tangent (1, k), and
        /// a zero slope gives (0, 1). The result is then flipped so its local y is never positive;
        /// for example, k = −2 gives (1, 0.5), which is returned as (−1, −0.5).
        /// </summary>
        public virtual Vector3D NormalAt(Point3D p)
        {
            Point3D pt = GlobalToLocal(p);
            double k = CalcK(pt.X);
            if (k == 0)
            {
                pt = new Point3D(0, 1, 0);
            }
            else
            {
                pt = new Point3D(1, -1 / k, 0);
            }
            if (pt.Y > 0)
            {
                pt *= -1;
            }
            // The local vector is mapped as a point and measured from Axis.O, which yields its
            // global direction.
            pt = LocalToGlobal(pt);
            Vector3D v = new Vector3D(Axis.O, pt);
            v.Normalize();
            return v;
        }

        /// <summary>
        /// Sums chords between the local x of the two points; their y values are not used. count =
        /// floor(|dx| / 0.1) + 1, and step is reset to the signed dx / (count − 1), so the pieces
        /// end exactly at p2.X. For example, dx = 1.05 gives count 11 and step 0.105.
        /// </summary>
        public virtual double Length(Point3D point1, Point3D point2)
        {
            double step = 0.1;
            double length = 0;
            Point3D p1 = GlobalToLocal(point1);
            Point3D p2 = GlobalToLocal(point2);
            //横坐标的距离
            //距离的步长为0.1
            List<Point3D> pts = new List<Point3D>();
            int count = (int)(Math.Abs(p1.X - p2.X) / step) + 1;
            step = (p2.X - p1.X) / (count - 1);
            for (int i = 0; i < count - 1; i++)
            {
                //垂直轴的距离
                double y0 = CalcY(p1.X + step * i);
                double y1 = CalcY(p1.X + step * (i + 1));
                // A piece whose y change reaches twice the step is re-cut along y, with x
                // recovered by CalcX, so a steep piece is not measured by one long chord. For
                // example, step 0.1, y0 = 0 and y1 = 0.35 give count2 = 4 and step2 ≈ 0.117.
                if (Math.Abs(y0 - y1) >= Math.Abs(step) * 2)
                {
                    int count2 = (int)Math.Abs((y0 - y1) / step) + 1;
                    double step2 = (y1 - y0) / (count2 - 1);
                    for (int j = 0; j < count2 - 1; j++)
                    {
                        double x0 = CalcX(y0 + step2 * j);
                        double x1 = CalcX(y0 + step2 * (j + 1));
                        length += Math.Sqrt((x0 - x1) * (x0 - x1) + step2 * step2);
                    }
                }
                else
                {
                    length += Math.Sqrt(step * step + (y0 - y1) * (y0 - y1));
                }
            }
            return length;
        }

        /// <summary>
        /// Returns count = floor(|x2 − x1| / xstep) samples, which include both x1 and x2 because
        /// delta divides by count − 1. If the samples step over x = 0, the point at 0 is inserted
        /// once, in order. For example, x1 = −1, x2 = 1 and xstep = 0.5 give −1, −1/3, 0, 1/3, 1.
        /// </summary>
        public virtual List<Point3D> GetPoints(double x1, double x2, double xstep)
        {
            int count = (int)(Math.Abs(x2 - x1) / xstep);
            double delta = (x2 - x1) / (count - 1);
            List<Point3D> pts = new List<Point3D>();
            bool bIgnoreX0 = true;
            for (int i = 0; i < count; i++)
            {
                double x = x1 + i * delta;
                // A sample within 1e-10 of zero already covers x = 0, so no extra point is added.
                if (Math.Abs(x) < 1e-10)
                {
                    bIgnoreX0 = false;
                }
                if (bIgnoreX0 && x * x1 < 0)
                {
                    Point3D p30 = new Point3D(0, CalcY(0), 0);
                    p30 = LocalToGlobal(p30);
                    pts.Add(p30);
                    bIgnoreX0 = false;
                }
                Point3D p3 = new Point3D(x, CalcY(x), 0);
                p3 = LocalToGlobal(p3);
                pts.Add(p3);
            }
            return pts;
        }

        public virtual void TransformBy(Transformation tran)
        {
            Axis.TransformBy(tran);
        }

        /// <summary>
        /// 求距离弧线上point为dis距离的另外一个点，并且满足左右
        /// </summary>
        /// <param name="point"></param>
        /// <param name="dis"></param>
        /// <param name="bLeft"></param>
        /// <returns></returns>
        public virtual Point3D GetPointByLength(Point3D point, double dis, bool bLeft)
        {
            Point3D p = GlobalToLocal(point);
            double x1 = p.X;
            // The curve point at x ± dis is at least dis away, since its x offset alone is dis.
            // The search therefore bisects on x between x1 and x2.
            double x2 = bLeft ? p.X - dis : p.X + dis;
            Point3D p1 = new Point3D(x2, CalcY(x2), p.Z);
            if (Math.Abs(p1.DistanceTo(p) - dis) < CommonMethod.Epslon)
            {
                return LocalToGlobal(p1);
            }
            p1 = new Point3D((x1 + x2) / 2, CalcY((x1 + x2) / 2), p.Z);
            int i = 0;
            do
            {
                double d = p1.DistanceTo(p);
                if (Math.Abs(d - dis) < CommonMethod.Epslon)
                {
                    break;
                }
                if (d > dis)
                {
                    x2 = (x1 + x2) / 2;
                }
                else
                {
                    x1 = (x1 + x2) / 2;
                }
                p1 = new Point3D((x1 + x2) / 2, CalcY((x1 + x2) / 2), p.Z);
                i++;
            } while (i < 100);
            return LocalToGlobal(p1);
        }

        /// <summary>
        /// Moves the curve so that its Axis frame lands on the plane's origin and axes, and returns
        /// the transformation it applied.
        /// </summary>
        public Transformation FitPlane(Plane plane)
        {
            LocalAxis axis = new LocalAxis(plane.Origin, plane.AxisX, plane.AxisY, plane.AxisZ);
            Transformation tr = new Transformation();
            tr = LocalAxis.AxisTransformation1(Axis, axis);
            TransformBy(tr);
            return tr;
        }

        public Vector3D GlobalToLocal(Vector3D v)
        {
            return Axis.GlobalToLocal(v);
        }
        public Point3D GlobalToLocal(Point3D p)
        {
            return Axis.GlobalToLocal(p);
        }


        public Vector3D LocalToGlobal(Vector3D v)
        {
            return Axis.LocalToGlobal(v);
        }
        /// <summary>
        /// point3D不能想vector一样直接变换
        /// </summary>
        public Point3D LocalToGlobal(Point3D p)
        {
            return Axis.LocalToGlobal(p);
        }

        /// <summary>
        /// Returns null for a failed arch or an unhandled Type. ArchBata's copy constructor takes
        /// only W, D, E and the frame, so the heights and IsUpper are copied afterwards.
        /// </summary>
        public Arch Clone()
        {
            if (!IsSuccess)
            {
                return null;
            }
            Arch arch;
            if (Type == ArchType.ArchBata)
            {
                arch = new ArchBata((ArchBata)this);
            }
            else if (Type == ArchType.ArchDraw)
            {
                arch = new ArchDraw((ArchDraw)this);
            }
            else if (Type == ArchType.ArchSimulate)
            {
                arch = new ArchSimulate((ArchSimulate)this);
            }
            else
            {
                arch = null;
            }
            if (arch != null)
            {
                arch.Height3 = Height3;
                arch.Height4 = Height4;
                arch.Height6 = Height6;
                arch.IsUpper = IsUpper;
            }
            return arch;
        }
    }
}
