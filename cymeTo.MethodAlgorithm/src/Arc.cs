/*
 * Models a narrow contact arc as y = D*(1-(2x/W)^2)^E in its own local frame. Fitting derives W, D
 * and E from indexed points and stores them in width, depth and e. CalcY and CalcX read those
 * fields, so Fitting, or assigning the fields directly, must come first. The frame is held in a
 * LocalAxis, and the axis properties and conversion methods pass straight through to it.
 */
using System;
using devDept.Geometry;

namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    /// 表达 窄触点弧： y = D*(1-2x/W*(2x/W))^E
    /// </summary>
    public class Arc
    {
        public Point3D o {
            get {
                return axis.O;
            }
        }
        public Vector3D xAxis {
            get {
                return axis.xAxis;
            }
        }
        public Vector3D yAxis {
            get {
                return axis.yAxis;
            }
        }
        public Vector3D zAxis {
            get {
                return axis.zAxis;
            }
        }
        public double e;
        private LocalAxis axis;
        public double width;
        public double depth;
        /// <summary>
        /// The incoming vectors are normalized before LocalAxis is built, and LocalAxis normalizes
        /// its own copies again.
        /// </summary>
        public Arc(Point3D o, Vector3D x, Vector3D y, Vector3D z) {
            x.Normalize();
            y.Normalize();
            z.Normalize();
            axis = new LocalAxis(o, x, y, z);
        }

        /// <summary>
        /// 曲线拟合：输入数据点集合points、起点start、终点end、刚性侧点middleLeft、middleRight、肩台点shoulderLeft、shoulderRight；输出 曲线定义参数 W、D、E
        /// </summary>
        /// <param name="points"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="middleLeft"></param>
        /// <param name="middleRight"></param>
        /// <param name="shoulderLeft"></param>
        /// <param name="shoulderRight"></param>
        /// <param name="W"></param>
        /// <param name="D"></param>
        /// <param name="E"></param>
        public void Fitting(Point3D[] points, int start, int end, int middleLeft, int middleRight, int shoulderLeft, int shoulderRight, out double W, out double D, out double E) {
            // W is the X span between the start and end points, and D is the mean Y of the two
            // rigid side points.
            W = System.Math.Abs(points[end].X - points[start].X);
            D = (points[middleLeft].Y + points[middleRight].Y) / 2;
            Point3D o1 = new Point3D(0, 0, 0);
            // An index of -1 means there is no shoulder point, and the midpoint of start and
            // middleLeft is used instead; o2 is found the same way on the right.
            if (shoulderLeft != -1) {
                o1 = points[shoulderLeft];
            } else {
                o1 = (points[start] + points[middleLeft]) / 2;
            }
            Point3D o2 = new Point3D(0, 0, 0);
            if (shoulderRight != -1) {
                o2 = points[shoulderRight];
            } else {
                o2 = (points[end] + points[middleRight]) / 2;
            }
            double X = (o2.X - o1.X) / 2;
            double Y = (o1.Y + o2.Y) / 2;
            // Solves Y = D*(1-(2X/W)^2)^E for E with a logarithm in base 1-(2X/W)^2. Example: W=4,
            // D=2, o1=(-1,1) and o2=(1,1) give X=1, Y=1, base 0.75 and E = ln 0.5 / ln 0.75 ≈
            // 2.41.
            E = Math.Log(Y / D, 1 - 2 * X / W * (2 * X / W));
            width = W;
            depth = D;
            e = E;
        }
        /// <summary>
        /// 由 X 求 Y
        /// </summary>
        /// <param name="X"></param>
        /// <returns></returns>
        public double CalcY(double X) {
            // With width 4, depth 2 and e 2.41, X=1 gives 2*0.75^2.41 ≈ 1. X=3 gives a negative
            // base, Pow returns NaN for a non-integer e, and the method then returns 0.
            double rtn = depth * Math.Pow(1 - 2 * X / width * (2 * X / width), e);
            if (double.IsNaN(rtn)) {
                return 0;
            }
            return rtn;
        }
        /// <summary>
        /// 由 Y 求 X
        /// </summary>
        /// <param name="Y"></param>
        /// <returns></returns>
        public double CalcX(double Y) {
            if (Y < 0) {
                Y *= -1;
            }
            // Inverts CalcY on the positive side. With the values above, Y=1 gives (0.5)^(1/2.41)
            // ≈ 0.75, so X = sqrt(0.25)*2 = 1. A |Y| above depth makes the root argument negative
            // and yields 0.
            double rtn = System.Math.Sqrt(1 - Math.Pow(Y / depth, 1 / e)) * width / 2;
            if (double.IsNaN(rtn)) {
                return 0;
            }
            return rtn;
        }
        public Vector3D GlobalToLocal(Vector3D v) {
            return axis.GlobalToLocal(v);
        }
        public Point3D GlobalToLocal(Point3D v) {
            return axis.GlobalToLocal(v);
        }
        public Vector3D LocalToGlobal(Vector3D v) {
            return axis.LocalToGlobal(v);
        }
        public Point3D LocalToGlobal(Point3D v) {
            return axis.LocalToGlobal(v);
        }
    }
}
