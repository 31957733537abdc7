using devDept.Geometry;
using cymeTo.Core;
using cymeTo.MethodAlgorithm;
using System;
using devDept.Eyeshot.Entities;

namespace cymeTo.Algorithm3D.Model
{
    /// <summary>
    /// 仿真弧线：Y=Ax^4+Bx^2 模型，可用此模型来近似拟合
    /// </summary>
    public class ArchSimulate : Arch
    {
        /// <summary>
        /// A and B are the coefficients of y = A·x⁴ + B·x² in the local frame. The curve is even in
        /// x, so it is symmetric about the local Y axis.
        /// </summary>
        public double A { get; }
        public double B { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="o"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public ArchSimulate(double a, double b, Point3D o, Vector3D x, Vector3D y, Vector3D z)
        {
            this.Type = ArchType.ArchSimulate;
            this.IsSuccess = false;

            x.Normalize();
            y.Normalize();
            z.Normalize();

            if ((Point3D)x == Point3D.Origin || (Point3D)y == Point3D.Origin || (Point3D)z == Point3D.Origin)
            {
                return;
            }

            this.Axis = new LocalAxis(o, x, y, z);

            this.A = a;
            this.B = b;
            this.IsSuccess = true;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="axis"></param>
        public ArchSimulate(double a, double b, LocalAxis axis) : this(a, b, axis.O, axis.xAxis, axis.yAxis, axis.zAxis)
        {

        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        public ArchSimulate(double a, double b) : this(a, b, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ)
        {

        }





        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="o"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public ArchSimulate(Point3D p1, Point3D p2, Point3D o, Vector3D x, Vector3D y, Vector3D z)
        {
            this.Type = ArchType.ArchSimulate;
            this.IsSuccess = false;

            x.Normalize();
            y.Normalize();
            z.Normalize();

            if ((Point3D)x == Point3D.Origin || (Point3D)y == Point3D.Origin || (Point3D)z == Point3D.Origin)
            {
                return;
            }

            this.Axis = new LocalAxis(o, x, y, z);


            // Only local X and Y of the two points are used. The fit ignores their local Z.
            Point2D pp1 = (Point2D)this.GlobalToLocal(p1);
            Point3D pp2 = this.GlobalToLocal(p2);

            double x1 = pp1.X;
            double y1 = pp1.Y;
            double x2 = pp2.X;
            double y2 = pp2.Y;

            // Equal x makes the denominators zero. x1 = -x2 does too, and so does either x being
            // 0, because the model is even; those cases are rejected as well.
            if (x1 == x2 || x1 == -x2 || x1 == 0 || x2 == 0)
                return;



            // Solving y1 = A·x1⁴ + B·x1² and y2 = A·x2⁴ + B·x2² together gives these terms. For
            // example (1, 1) and (2, 8) give A = 1/3 and B = 2/3.
            this.A = (y1 * Math.Pow(x2, 2) - y2 * Math.Pow(x1, 2)) /
                (Math.Pow(x1, 4) * Math.Pow(x2, 2) - Math.Pow(x2, 4) * Math.Pow(x1, 2));
            this.B = (y1 * Math.Pow(x2, 4) - y2 * Math.Pow(x1, 4)) /
                (Math.Pow(x1, 2) * Math.Pow(x2, 4) - Math.Pow(x2, 2) * Math.Pow(x1, 4));
            this.IsSuccess = true;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="axis"></param>
        public ArchSimulate(Point3D p1, Point3D p2, LocalAxis axis) : this(p1, p2, axis.O, axis.xAxis, axis.yAxis, axis.zAxis)
        {

        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public ArchSimulate(Point3D p1, Point3D p2) : this(p1, p2, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ)
        {

        }
        /// <summary>
        /// copy 
        /// </summary>
        /// <param name="arch"></param>
        public ArchSimulate(ArchSimulate arch) : this(arch.A, arch.B, arch.Axis.O, arch.Axis.xAxis, arch.Axis.yAxis, arch.Axis.zAxis)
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
            double rst = 0;
            // Only the non-negative root is returned. The negative-x branch of the arch is never
            // produced by this function.
            if (y == 0) return 0;
            if (this.A == 0 && this.B == 0)
                return 0;

            if (this.A == 0)
            {
                rst = Math.Sqrt(y / this.B);
            }
            else if (this.B == 0)
            {
                // With B = 0, x = (y/A)^(1/4).
                rst = Math.Sqrt(Math.Sqrt(y / this.A));
            }
            else
            {
                // The quartic is solved as a quadratic in x², taking the + root: x² = sqrt(y/A +
                // B²/4A²) - B/2A.
                rst = Math.Sqrt(Math.Sqrt(y / A + B * B / (4 * A * A)) - B / (2 * A));
            }

            // A y that the curve never reaches gives NaN, and this is reported as 0, the same
            // value as for y = 0.
            if (double.IsNaN(rst))
                return 0;
            else
                return rst;
        }

        /// <summary>
        /// 求出给定坐标x时的参数y
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public override double CalcY(double x)
        {
            return this.A * Math.Pow(x, 4) + this.B * Math.Pow(x, 2);
        }

        /// <summary>
        /// 求出给定坐标x时的斜率k
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public override double CalcK(double x)
        {
            // This is the derivative dy/dx of the quartic, and it is exact.
            return 4 * this.A * Math.Pow(x, 3) + 2 * this.B * x;
        }

        #endregion
    }

}
