/*
 * Represents a local coordinate frame by an origin and three unit axes, and converts points,
 * vectors and whole frames between it and the global frame. The constructor copies and normalizes
 * the inputs, builds m with the axes as columns, and caches its inverse mi. Vector conversions
 * multiply by mi or m, and point conversions also subtract or add the origin. TransformBy moves
 * the frame and rebuilds both matrices. AxisTransformation and AxisTransformation1 call it on a
 * copy to build a Transformation that carries one frame onto another.
 */
using System;
using devDept.Geometry;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;

namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    /// 局部坐标系
    /// </summary>
    public class LocalAxis: ICloneable
    {
        /// <summary>
        /// 局部坐标系与全局坐标系的转换矩阵
        /// </summary>
        private Matrix<double> m;
        /// <summary>
        /// 逆矩阵
        /// </summary>
        private Matrix<double> mi;
        /// <summary>
        /// 局部坐标系的原点
        /// </summary>
        private Point3D o;

        /// <summary>
        /// 轴向量
        /// </summary>
        private Vector3D[] axises;

        /// <summary>
        /// 局部坐标系的X轴
        /// </summary>
        public Vector3D xAxis {
            get {
                return axises[0];
            }
        }
        /// <summary>
        /// 局部坐标系的Y轴
        /// </summary>
        public Vector3D yAxis {
            get {
                return axises[1];
            }
        }
        /// <summary>
        /// 局部坐标系的Z轴
        /// </summary>
        public Vector3D zAxis {
            get {
                return axises[2];
            }
        }
        /// <summary>
        /// 局部坐标系的原点
        /// </summary>
        public Point3D O {
            get {
                return o;
            }
        }

        /// <summary>
        /// 构造函数：传入一个局部坐标原点与坐标轴组成的正交坐标系
        /// </summary>
        /// <param name="o">局部坐标系的原点</param>
        /// <param name="x">局部坐标系X轴</param>
        /// <param name="y">局部坐标系Y轴</param>
        /// <param name="z">局部坐标系Z轴</param>
        public LocalAxis(Point3D o, Vector3D x, Vector3D y, Vector3D z) {
            // Copies are stored, so later changes to the caller's point or vectors do not move
            // this frame.
            this.o = new Point3D(o.X, o.Y, o.Z);
            axises = new Vector3D[3];
            axises[0] = new Vector3D(x.X, x.Y, x.Z);
            axises[1] = new Vector3D(y.X, y.Y, y.Z);
            axises[2] = new Vector3D(z.X, z.Y, z.Z);
            axises[0].Normalize();
            axises[1].Normalize();
            axises[2].Normalize();
            // Column i of m holds axis i, so m maps local coordinates to global directions and mi
            // maps them back. For example, axes (0,1,0), (-1,0,0) and (0,0,1) turn local (1,0,0)
            // into global (0,1,0).
            m = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(3);
            for (int i = 0; i < 3; i++) {
                m.At(0, i, axises[i].X);
                m.At(1, i, axises[i].Y);
                m.At(2, i, axises[i].Z);
            }
            mi = m.Inverse();
        }

        /// <summary>
        /// 计算两个坐标系之间的变换
        /// </summary>
        /// <param name="source">源坐标系</param>
        /// <param name="target">目标坐标系</param>
        /// <returns></returns>
        public static Transformation AxisTransformation(LocalAxis source, LocalAxis target) {
            // Works on a copy so source is not moved, and builds the result step by step. It
            // translates the origin onto target's, turns z onto target z, then spins about target
            // z until the x axes agree. Each new step is left-multiplied onto rtn, so it applies
            // after the earlier ones.
            LocalAxis tempSource = new LocalAxis(source.O,source.xAxis,source.yAxis,source.zAxis);
            Transformation rtn = new Identity();
            if (tempSource.O != target.O) {
                rtn = new Translation(new Vector3D(tempSource.O, target.O));
                tempSource.TransformBy(rtn);
            }
            // Skipped only when the dot product is exactly 1, that is, when the unit z axes
            // already match.
            if (Vector3D.Dot(tempSource.zAxis, target.zAxis) != 1) {
                Transformation trans = new Transformation();
                trans.Rotation(tempSource.zAxis, target.zAxis, target.O);
                tempSource.TransformBy(trans);
                rtn = rtn != null ? trans * rtn : trans;
            }
            // AngleBetween gives an unsigned angle, so the rotation may turn the wrong way. If x
            // is still more than 1e-6 off, a further turn of -2*angle makes the net rotation
            // -angle. Example: an angle of π/2 turned the wrong way leaves x π apart, and the
            // extra -π turn nets -π/2.
            double angle = Vector3D.AngleBetween(tempSource.xAxis, target.xAxis);
            if (Math.Abs(angle) > 0) {
                Transformation trans = new Transformation();
                trans.Rotation(angle, target.zAxis, target.O);
                tempSource.TransformBy(trans);
                rtn = rtn != null ? trans * rtn : trans;
                if (Math.Abs(Vector3D.AngleBetween(tempSource.xAxis, target.xAxis)) > 1e-6) {
                    trans = new Transformation();
                    trans.Rotation(-2 * angle, target.zAxis, target.O);
                    tempSource.TransformBy(trans);
                    rtn = rtn != null ? trans * rtn : trans;
                }
            }
            return rtn;
        }
        /// <summary>
        /// 深克隆，不保留引用
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        public static LocalAxis DeepClone(LocalAxis axis){
            // Gives the same result as Clone, typed as LocalAxis.
            return new LocalAxis(axis.O, axis.xAxis, axis.yAxis, axis.zAxis);
        }
        /// <summary>
        /// 将点由Globel向量转化为Local向量
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public Vector3D GlobalToLocal(Vector3D v) {
            Matrix<double> inputM =
                new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(3, 1,
                    new double[] { v.X, v.Y, v.Z });
            // Applies the rotation only, with no origin shift, so a direction keeps its meaning in
            // both frames.
            Matrix<double> result = mi * inputM;
            return new Vector3D(result.At(0, 0), result.At(1, 0), result.At(2, 0));
        }
        /// <summary>
        /// 将点由Global坐标点转化为Local坐标点
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public Point3D GlobalToLocal(Point3D v) {
            // Subtracts the origin before rotating; LocalToGlobal(Point3D) works in the reverse
            // order, rotating and then adding the origin.
            v = v - o;
            Matrix<double> inputM =
                new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(3,1,new double[]{v.X,v.Y,v.Z});
            Matrix<double> result = mi*inputM;
            return new Point3D(result.At(0,0),result.At(1,0),result.At(2,0));
        }
        /// <summary>
        /// 将数据点由Local坐标点转化为Global坐标点
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public Vector3D LocalToGlobal(Vector3D v) {
            Matrix<double> inputM =
                new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(3, 1,
                    new double[] { v.X, v.Y, v.Z });
            Matrix<double> result = m * inputM;
            return new Vector3D(result.At(0, 0), result.At(1, 0), result.At(2, 0));
        }

        /// <summary>
        /// 将点由Local坐标点转化为Global坐标点
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public Point3D LocalToGlobal(Point3D v) {
            Matrix<double> inputM =
               new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(3, 1,
                   new double[] { v.X, v.Y, v.Z });
            
            Matrix<double> result = m * inputM;
            return new Point3D(result.At(0, 0) + o.X,result.At(1, 0) + o.Y,result.At(2, 0) + o.Z);


        }

        /// <summary>
        /// 变换坐标系
        /// </summary>
        /// <param name="index">待变换的坐标轴（X,Y,Z轴）</param>
        /// <param name="vector">目标向量</param>
        public void SetVector3D(Int32 index, Vector3D vector) {
            // Stores the given vector itself without normalizing it, and leaves m and mi as they
            // were. Conversions therefore keep using the previous axes until TransformBy or a new
            // LocalAxis rebuilds them.
            axises[index] = vector;
        }

        /// <summary>
        /// Expresses another frame in this frame's coordinates, and the new LocalAxis normalizes
        /// the converted axes again. LocalToGlobal(LocalAxis) is its reverse.
        /// </summary>
        public LocalAxis GlobalToLocal(LocalAxis axis) {
            Point3D po = GlobalToLocal(axis.o);
            Vector3D x = GlobalToLocal(axis.xAxis);
            Vector3D y = GlobalToLocal(axis.yAxis);
            Vector3D z = GlobalToLocal(axis.zAxis);
            return new LocalAxis(po, x, y, z);
        }
        public LocalAxis LocalToGlobal(LocalAxis axis) {
            Point3D po = LocalToGlobal(axis.o);
            Vector3D x = LocalToGlobal(axis.xAxis);
            Vector3D y = LocalToGlobal(axis.yAxis);
            Vector3D z = LocalToGlobal(axis.zAxis);
            return new LocalAxis(po, x, y, z);
        }

        /// <summary>
        /// Changes this axis in place and rebuilds m and mi, so the conversions see the change too.
        /// </summary>
        public void TransformBy(Transformation trans) {
            o.TransformBy(trans);
            // Axes are not normalized again here, so a scaling transformation leaves m scaled and
            // mi its general inverse.
            for (int i = 0; i < axises.Length; i++) {
                axises[i].TransformBy(trans);
            }
            for (int i = 0; i < 3; i++) {
                m.At(0, i, axises[i].X);
                m.At(1, i, axises[i].Y);
                m.At(2, i, axises[i].Z);
            }
            mi = m.Inverse();
        }
        public object Clone() {
            Vector3D xx = new Vector3D(xAxis.X, xAxis.Y, xAxis.Z);
            Vector3D yy = new Vector3D(yAxis.X, yAxis.Y, yAxis.Z);
            Vector3D zz = new Vector3D(zAxis.X, zAxis.Y, zAxis.Z);
            return new LocalAxis(new Point3D(O.X, o.Y, o.Z), xx, yy, zz);
        }
        /// <summary>
        /// Unlike AxisTransformation, it always applies all three steps. It rotates about the
        /// translated source origin, which by then equals target's origin. The two rotations turn
        /// the copy's z axis, then its x axis, onto target's, and the catch rethrows the same
        /// exception.
        /// </summary>
        public static Transformation AxisTransformation1(LocalAxis source, LocalAxis target) {
            try {
                LocalAxis tempSource = source.Clone() as LocalAxis;
                Transformation rtn = new Transformation();
                rtn.Identity();
                Transformation trans = new Transformation();
                trans.Translation(new Vector3D(tempSource.o, target.o));
                tempSource.TransformBy(trans);
                rtn = trans * rtn;
                trans = new Transformation();
                trans.Rotation(tempSource.zAxis, target.zAxis, tempSource.o);
                tempSource.TransformBy(trans);
                rtn = trans * rtn;
                trans = new Transformation();
                trans.Rotation(tempSource.xAxis, target.xAxis, tempSource.o);
                tempSource.TransformBy(trans);
                rtn = trans * rtn;
                return rtn;
            } catch (Exception e) {
                throw e;
            }
        }
        /// <summary>
        /// Two nulls count as equal and one null as unequal. Otherwise the origin and every axis
        /// must match under the == operators of Point3D and Vector3D.
        /// </summary>
        public static bool Equals(LocalAxis axis1, LocalAxis axis2) {
            if (axis1 == null && axis2 != null) {
                return false;
            }
            if (axis1 != null && axis2 == null) {
                return false;
            }
            if (axis1 == null && axis2 == null) {
                return true;
            }
            if (axis1.O == axis2.O &&
                axis1.xAxis == axis2.xAxis &&
                axis1.yAxis == axis2.yAxis &&
                axis1.zAxis == axis2.zAxis) {
                return true;
            }
            return false;
        }
    }
}
