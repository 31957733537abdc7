/*
 * Holds a coordinate frame as an origin and three unit axis vectors. It can move the frame with an
 * Eyeshot Transformation, draw it as three colored arrows, and build the transformation that
 * carries one frame onto another. AxisTransformation works on a DeepClone of the source: it steps
 * the copy through a translation and two rotations with TransformBy, so each rotation is measured
 * from where the previous step left the axes, and it multiplies the same steps into one matrix.
 * TransformBy changes the frame's own point and vector objects, and the properties hand those same
 * objects out.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Drawing;

namespace cymeTo.StaticGingiva
{
    /// <summary>
    /// 坐标轴
    /// </summary>
    public class Axis
    {
        //起点
        private Point3D origin;
        //X轴
        private Vector3D axisX;
        //Y轴
        private Vector3D axisY;
        //Z轴
        private Vector3D axisZ;

        public Point3D Origin { get { return origin; } }
        public Vector3D AxisX { get { return axisX; } }
        public Vector3D AxisY { get { return axisY; } }
        public Vector3D AxisZ { get { return axisZ; } }

        /// <summary>
        /// Leaves all four fields null, and nothing here sets them later, so the methods that read
        /// them throw on an instance built this way.
        /// </summary>
        public Axis()
        {

        }

        public Axis(Point3D origin, Vector3D axisX, Vector3D axisY, Vector3D axisZ)
        {
            // Axes are normalized before they are stored, so the lengths passed in do not matter.
            // Orthogonality of the three axes is neither checked nor enforced.
            try
            {
                //标准化
                axisX.Normalize();
                // Normalize is called on the argument objects themselves, and those same objects
                // are then kept as the fields.
                axisY.Normalize();
                axisZ.Normalize();

                this.origin = origin;
                this.axisX = axisX;
                this.axisY = axisY;
                this.axisZ = axisZ;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void TransformBy(Transformation trans)
        {
            try
            {
                // Moves the frame in place; objects handed out earlier by the properties move with
                // it, which is why AxisTransformation transforms a clone instead of source.
                origin.TransformBy(trans);
                axisX.TransformBy(trans);
                axisY.TransformBy(trans);
                axisZ.TransformBy(trans);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 显示坐标轴
        /// </summary>
        /// <param name="cylLength">坐标轴箭头长度</param>
        /// <param name="coneLength">坐标轴箭头锥度长度</param>
        /// <param name="cylRadius">坐标轴箭头半径</param>
        /// <param name="coneRadius">坐标轴箭头锥度半径</param>
        public void ShowAxis(ViewportLayout viewportlayout, double cylLength = 5, double coneLength = 1,
            double cylRadius = 0.02, double coneRadius = 0.15)
        {
            // Each arrow starts at the origin and points along one axis, using the four size
            // parameters unchanged and 16 slices around.
            Mesh arrowx = Mesh.CreateArrow(origin, axisX, cylRadius, cylLength, coneRadius, coneLength, 16,
                                        Mesh.natureType.RichSmooth, Mesh.edgeStyleType.Sharp);
            Mesh arrowy = Mesh.CreateArrow(origin, axisY, cylRadius, cylLength, coneRadius, coneLength, 16,
                                        Mesh.natureType.RichSmooth, Mesh.edgeStyleType.Sharp);
            Mesh arrowz = Mesh.CreateArrow(origin, axisZ, cylRadius, cylLength, coneRadius, coneLength, 16,
                                        Mesh.natureType.RichSmooth, Mesh.edgeStyleType.Sharp);
            // X, Y and Z go on layer 0 in red, green and blue; every call adds three new entities,
            // so calling again draws a second set.
            viewportlayout.Entities.Add(arrowx, 0, Color.Red);
            viewportlayout.Entities.Add(arrowy, 0, Color.Green);
            viewportlayout.Entities.Add(arrowz, 0, Color.Blue);
        }

        /// <summary>
        /// 计算两个坐标轴之间的坐标变换
        /// </summary>
        /// <param name="source">源坐标</param>
        ///  <param name="target">目标坐标</param>
        /// <returns>坐标变换</returns>
        public static Transformation AxisTransformation(Axis source, Axis target)
        {
            try
            {
                // The copy keeps source untouched while its axes are moved step by step, and each
                // later rotation must be measured from the axes as the previous step left them.
                Axis source0 = source.DeepClone();

                Transformation compositeTrans = new Transformation();
                compositeTrans.Identity();
                Transformation tempTrans;

                //坐标原点变换
                tempTrans = new Transformation();
                // Translating by the vector from source origin to target origin makes the origins
                // coincide, so the rotations below pivot about source0.Origin, which now equals
                // target.Origin.
                tempTrans.Translation(new Vector3D(source0.Origin, target.Origin));
                source0.TransformBy(tempTrans);
                // Left-multiplying places each new step after those already collected, so the
                // result applies the translation, then the Z rotation, then the X rotation.
                compositeTrans = tempTrans * compositeTrans;

                //第一个旋转
                tempTrans = new Transformation();
                // Turns the moved Z axis onto target Z about the shared origin.
                tempTrans.Rotation(source0.AxisZ, target.AxisZ, source0.Origin);
                source0.TransformBy(tempTrans);
                compositeTrans = tempTrans * compositeTrans;

                //第二个旋转
                tempTrans = new Transformation();
                // When both frames have X perpendicular to Z, this turn is about the common Z axis
                // and keeps the Z match. Y is never compared; it lands on target Y only if both
                // frames are orthogonal with the same handedness.
                tempTrans.Rotation(source0.AxisX, target.AxisX, source0.Origin);
                source0.TransformBy(tempTrans);
                compositeTrans = tempTrans * compositeTrans;

                return compositeTrans;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 深度克隆
        /// </summary>
        public Axis DeepClone()
        {
            // Fresh vector and point objects are built from the coordinates, so transforming the
            // clone cannot move this frame. The constructor normalizes the copies again, which
            // leaves unit axes as they are.
            Vector3D axisX = new Vector3D(this.AxisX.X, this.AxisX.Y, this.AxisX.Z);
            Vector3D axisY = new Vector3D(this.AxisY.X, this.AxisY.Y, this.AxisY.Z);
            Vector3D axisZ = new Vector3D(this.AxisZ.X, this.AxisZ.Y, this.AxisZ.Z);
            return new Axis(new Point3D(this.Origin.X, this.Origin.Y, this.Origin.Z), axisX, axisY, axisZ);
        }
    }
}
