/*
 * Implements the curve y = D·(1 − (2x/W)²)^E in its local frame: y is D at x = 0 and 0 at x =
 * ±W/2, and E shapes the fall between them. The constructors either take W, D and E directly or
 * fit them from points. In a fit, W comes from the ends, D from the deepest point, and E from
 * solving the formula at one more point. Each fitting constructor builds Axis first, so the fitted
 * values are in local units. Beyond the ends, CalcY and CalcK continue the curve by point
 * reflection through the end point, and a remaining NaN becomes 0.
 */
using cymeTo.MethodAlgorithm;
using System;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace cymeTo.Algorithm3D.Model
{
    public class ArchBata : Arch
    {
        public double W { get; }
        public double D { get; }
        public double E { get; }

        public ArchBata(double w, double d, double e, Point3D o, Vector3D x, Vector3D y, Vector3D z)
        {
            Type = ArchType.ArchBata;
            IsSuccess = false;
            x.Normalize();
            y.Normalize();
            z.Normalize();
            // An axis that equals the origin after normalising makes the constructor return early,
            // leaving IsSuccess false, Axis unset and W, D, E at 0.
            if (x == Point3D.Origin || y == Point3D.Origin || z == Point3D.Origin)
            {
                return;
            }

            Axis = new LocalAxis(o, x, y, z);
            W = w;
            D = d;
            E = e;

            IsSuccess = true;
        }

        public ArchBata(double w, double d, double e, LocalAxis axis) : this(w, d, e, axis.O, axis.xAxis, axis.yAxis, axis.zAxis) { }
        public ArchBata(double w, double d, double e) : this(w, d, e, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ) { }

        //point各项是
        //最左侧点（x轴方向最小）， 
        //侧边点
        //最深点， 
        //侧边点
        //最右侧点（x轴方向最大），
        //顶部（y轴方向最小） 
        //底部（y轴方向最大）
        public ArchBata(Point3D[] points, Point3D o, Vector3D x, Vector3D y, Vector3D z)
        {
            Type = ArchType.ArchBata;
            IsSuccess = false;
            x.Normalize();
            y.Normalize();
            z.Normalize();
            if (x == Point3D.Origin || y == Point3D.Origin || z == Point3D.Origin)
            {
                return;
            }

            Axis = new LocalAxis(o, x, y, z);


            //求出最左侧的点，并且求出最左侧点索引2边距离最小的点
            //第一高，夹角第一大 宽度
            int idx0 = -1;
            int idx4 = -1;
            for (int i = 0; i < points.Length / 2; i++)
            {
                if (points[i] != null && points[points.Length - 1 - i] != null)
                {
                    idx0 = i;
                    idx4 = points.Length - 1 - i;
                    break;
                }
            }
            // Each pair search that fails returns early, so W, D and E are set only when all three
            // pairs exist.
            if (idx0 == -1)
            {
                return;
            }

            //第二高， 左部中心的高度
            int idx2 = -1;
            int idx3 = -1;
            for (int i = points.Length / 2 - 1; i > idx0; i--)
            {
                if (points[i] != null && points[points.Length - 1 - i] != null)
                {
                    idx2 = i;
                    idx3 = points.Length - 1 - i;
                    break;
                }
            }
            if (idx2 == -1)
            {
                return;
            }

            //求出第三高的点
            int idx1 = -1;
            int idx5 = -1;
            //这里是半效方法
            int indexFirst = points.Length / 2 - 3 < idx2 - 1 ? points.Length / 2 - 3 : idx2 - 1;
            if (indexFirst <= idx0)
            {
                indexFirst = idx2 - 1;
            }
            for (int i = indexFirst; i > idx0; i--)
            {
                if (points[i] != null && points[points.Length - 1 - i] != null)
                {
                    idx1 = i;
                    idx5 = points.Length - 1 - i;
                    break;
                }
            }
            if (idx1 == -1)
            {
                return;
            }


            Point3D[] ptsLocal = new Point3D[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                if (points[i] != null)
                {
                    ptsLocal[i] = GlobalToLocal(points[i]);
                }
                else
                {
                    ptsLocal[i] = null;
                }
            }

            W = Math.Abs(ptsLocal[idx4].X - ptsLocal[idx0].X);
            D = (ptsLocal[idx2].Y + ptsLocal[idx3].Y) / 2;
            double h1 = Math.Abs(ptsLocal[idx1].X - ptsLocal[idx5].X) / 2;
            double d = (ptsLocal[idx1].Y + ptsLocal[idx5].Y) / 2;
            // E solves d = D·(1 − (2h1/W)²)^E as the log of d/D to that base. For example, W = 40,
            // D = 20, h1 = 10 and d = 15 give base 0.75 and ratio 0.75, so E = 1, a parabola.
            E = Math.Log(d / D, 1 - 2 * h1 / W * (2 * h1 / W));

            IsSuccess = true;
        }
        //p1和p2顶点，p3最深点,p4表示对应等角线与当前坐标系的交点
        public ArchBata(Point3D p1, Point3D p2, Point3D p3, Point3D p4,Point3D o, Vector3D x, Vector3D y, Vector3D z)
        {
            Type = ArchType.ArchBata;
            IsSuccess = false;
            x.Normalize();
            y.Normalize();
            z.Normalize();
            if (x == Point3D.Origin || y == Point3D.Origin || z == Point3D.Origin)
            {
                return;
            }

            Axis = new LocalAxis(o, x, y, z);
            Point3D ia = GlobalToLocal(p1);
            Point3D ib = GlobalToLocal(p2);
            Point3D ic = GlobalToLocal(p3);
            Point2D id = (Point2D)GlobalToLocal(p4);
            W = Math.Abs(ia.X - ib.X);
            // D is p3's own local y, not a difference, while the E sample is taken at half of p4's
            // local x.
            D = ic.Y;
            double h1 =  id.X / 2;
            //deltaY计算的是id的Y/2，必须保证ID在本地坐标系
            double d = id.Y / 2;
            E = Math.Log(d / D, 1 - 2 * h1 / W * (2 * h1 / W));

            IsSuccess = true;

        }
        public ArchBata(Point3D[] points, LocalAxis axis) : this(points, axis.O, axis.xAxis, axis.yAxis, axis.zAxis) { }
        public ArchBata(Point3D[] points) : this(points, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ) { }
        //p1和p2顶点，p3最深点，对应当前弧三种分别的点
        public ArchBata(Point3D pt1,Point3D pt2,Point3D pt3, Point3D o, Vector3D x, Vector3D y, Vector3D z)
        {
            Type = ArchType.ArchBata;
            Axis = new LocalAxis(o, x, y, z);

            Point3D p1 = Axis.GlobalToLocal(pt1);
            Point3D p2 = Axis.GlobalToLocal(pt2);
            Point3D p3 = Axis.GlobalToLocal(pt3);
            // W = 2|pt1.X| treats pt1 as an end mirrored about local x = 0.
            W = Math.Abs(p1.X * 2);
            // As ExtendToothArch passes them: pt1 an end, pt2 the deepest point, pt3 a side point.
            D = Math.Abs(p1.Y - p2.Y);
            double h1 = p3.X;
            // d is also an offset from pt1's level. h1 keeps p3's sign, which has no effect
            // because the formula squares 2h1/W.
            double d = Math.Abs(p1.Y - p3.Y);
            E = Math.Log(d / D, 1 - 2 * h1 / W * (2 * h1 / W));

            IsSuccess = true;

        }
        public ArchBata(Point3D pt1, Point3D pt2, Point3D pt3, LocalAxis axis) : this(pt1,pt2,pt3,axis.O, axis.xAxis, axis.yAxis, axis.zAxis) { }
        public ArchBata(Point3D pt1, Point3D pt2, Point3D pt3) : this(pt1, pt2, pt3, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ) { }

        public ArchBata(Point3D p1, Point3D p2, Point3D p3,Point3D p4, LocalAxis axis) : this(p1,p2,p3,p4, axis.O, axis.xAxis, axis.yAxis, axis.zAxis) { }
        public ArchBata(Point3D p1, Point3D p2, Point3D p3,Point3D p4) : this(p1,p2,p3,p4,Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ) { }


        public ArchBata(ArchBata arch) : this(arch.W, arch.D, arch.E,arch.Axis.O, arch.Axis.xAxis, arch.Axis.yAxis, arch.Axis.zAxis) { }


        public override double CalcX(double y)
        {
            // Inverts CalcY on the non-negative half: x = (W/2)·√(1 − (y/D)^(1/E)). For example, W
            // = 40, D = 20, E = 1 and y = 15 give 20·√0.25 = 10. A negative root or a power of a
            // negative base yields NaN, which is returned as 0.
            double x = Math.Sqrt(1 - Math.Pow(y / D, 1 / E)) * W / 2;
            if (Double.IsNaN(x))
            {
                return 0;
            }
            return x;
        }

        public override double CalcY(double x)
        {
            double data = 1 - 2 * x / W * (2 * x / W);
            double y = (data != 0) ? D * Math.Pow(data, E) : 0;
            //这里x坐标向左延拓
            if (Double.IsNaN(y))
            {
                // Past the ends, data is negative, so Pow returns NaN for a non-integer E. The
                // curve then continues through the end point with x1 = W − |x| and y negated. For
                // example, W = 40, D = 20, E = 0.5 and x = 25 give x1 = 15, data 0.4375 and y ≈
                // −13.23.
                double x1 = (W / 2 - Math.Abs(x)) + Math.Abs(W / 2);
                data = 1 - 2 * x1 / W * (2 * x1 / W);
                y = (data != 0) ? D * Math.Pow(data, E)*(-1) : 0;
            }
            if (Double.IsNaN(y))
            {
                return 0;
            }
            return y;
        }

        public override double CalcK(double x)
        {
            // Analytic derivative of CalcY's formula: D·E·(1 − 4x²/W²)^(E−1)·(−8x/W²).
            double dwdx = D * E * Math.Pow(1 - 4 * x * x / W / W, E - 1) * (-8 * x / W / W);
            // x0 = ±(W − |x|) is the mirrored x that CalcY uses past the ends. That extension is
            // y(x) = −y(W − x), so its slope equals the formula's slope at x0.
            double x0 = (x < 0 ? -1 : 1) * (2 * Math.Abs(W / 2) - Math.Abs(x));
            if (Double.IsNaN(dwdx))
            {
                dwdx = D * E * Math.Pow(1 - 4 * x0 * x0 / W / W, E - 1) * (-8 * x0 / W / W);
            }
            if (Double.IsNaN(dwdx))
            {
                return 0;
            }
            return dwdx;
        }
    }
}
