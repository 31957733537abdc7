/*
 * Converts between Eyeshot 4×4 Transformation matrices and simple parameters: translations in
 * column 3, Euler angles in X-Y-Z or Z-Y-X order, and frames given as an origin plus three axes.
 * The GetRotation* builders compose Rotation objects about a chosen center and axes, turning each
 * later axis by the rotations already made. The *ToRotationMatrix methods instead write the
 * closed-form matrix about the world axes. RotationMatrixToXYZ and RotationMatrixToZYX invert the
 * matching closed forms, and GetRotation and RotationMatrixToVector both use Z-Y-X order.
 */
using System;
using System.Xml.Serialization;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using cymeTo.Core;
using cymeTo.Algorithm3D.Model;
using cymeTo.Algorithm3D;
using cymeTo.MethodAlgorithm;

namespace cymeTo.Algorithm3D
{
    public static class TransformAlgorithms
    {
        #region transformationMatrix in Vector3D
        /// <summary>
        ///   translation(0,3)=>double x
        ///   translation(1,3)=>double y
        ///   translation(2,3)=>double z
        /// </summary>
        public static void TranslationMatrixToXYZ(Transformation translation, out double x, out double y, out double z)
        {
            x = translation.Matrix[0, 3];
            y = translation.Matrix[1, 3];
            z = translation.Matrix[2, 3];
        }
        /// <summary>
        ///   translation(0,3)=>Vector3D.X
        ///   translation(1,3)=>Vector3D.Y
        ///   translation(2,3)=>Vector3D.Z
        /// </summary>
        public static Vector3D TranslationMatrixToVector(Transformation translation)
        {
            return new Vector3D(translation.Matrix[0, 3], translation.Matrix[1, 3], translation.Matrix[2, 3]);
        }

        /// <summary>
        /// Intrinsic X-Y-Z order: axisY is turned by r1 before ry uses it, and axisZ by r2 before
        /// rz uses it. In A * B, B acts first, so r3 applies rx, then ry, then rz.
        /// </summary>
        public static Transformation GetRotationXYZ(double rx, double ry, double rz, Point3D center, Vector3D axisX, Vector3D axisY, Vector3D axisZ)
        {
            Transformation r1 = new Rotation(rx, axisX, center);

            axisY.TransformBy(r1);
            Transformation r2 = new Rotation(ry, axisY, center) * r1;

            axisZ.TransformBy(r2);
            Transformation r3 = new Rotation(rz, axisZ, center) * r2;

            return r3;
        }

        public static Transformation GetRotationXYZ(Vector3D radians, Point3D center, Vector3D axisX, Vector3D axisY, Vector3D axisZ)
        {
            return GetRotationXYZ(radians.X, radians.Y, radians.Z, center, axisX, axisY, axisZ);
        }

        /// <summary>
        /// Same scheme in reverse: rz comes first, then ry about the turned axisY, then rx about
        /// axisX turned by both.
        /// </summary>
        public static Transformation GetRotationZYX(double rx, double ry, double rz, Point3D center, Vector3D axisX, Vector3D axisY, Vector3D axisZ)
        {
            Transformation r1 = new Rotation(rz, axisZ, center);

            axisY.TransformBy(r1);
            Transformation r2 = new Rotation(ry, axisY, center) * r1;

            axisX.TransformBy(r2);
            Transformation r3 = new Rotation(rx, axisX, center) * r2;

            return r3;
        }

        public static Transformation GetRotationZYX(Vector3D radians, Point3D center, Vector3D axisX, Vector3D axisY, Vector3D axisZ)
        {
            return GetRotationZYX(radians.X, radians.Y, radians.Z, center, axisX, axisY, axisZ);
        }

        public static Transformation GetRotation(Vector3D r, Point3D center, Vector3D axisX, Vector3D axisY, Vector3D axisZ)
        {
            return GetRotationZYX(r.X,r.Y,r.Z,center, axisX, axisY, axisZ);
        }

        /// <summary>
        /// 沿xyz轴顺序的旋转矩阵
        /// </summary>
        public static Transformation XYZToRotationMatrix(double x, double y, double z)
        {
            // Row-major Rx(x)·Ry(y)·Rz(z) with right-handed rotations; on column vectors it
            // applies z, then y, then x about the world axes. Entry [0, 2] is sin y.
            double[] m = new double[16] {
                  Math.Cos(y) * Math.Cos(z),-Math.Cos(y) * Math.Sin(z),Math.Sin(y),0,
                  Math.Cos(z) * Math.Sin(x) * Math.Sin(y) + Math.Cos(x) * Math.Sin(z),Math.Cos(x) * Math.Cos(z) - Math.Sin(x) * Math.Sin(y) * Math.Sin(z),-Math.Cos(y) * Math.Sin(x),0,
                  -Math.Cos(x) * Math.Cos(z) * Math.Sin(y) + Math.Sin(x) * Math.Sin(z),Math.Cos(z) * Math.Sin(x) + Math.Cos(x) * Math.Sin(y) * Math.Sin(z),Math.Cos(x) * Math.Cos(y),0, 
                  0,0,0,1
            };
            return new Transformation(m);
        }

        /// <summary>
        /// 沿xyz轴顺序的旋转矩阵
        /// </summary>
        public static Transformation XYZToRotationMatrix(Vector3D radians)
        {
            return XYZToRotationMatrix(radians.X, radians.Y, radians.Z);
        }

        /// <summary>
        /// 沿Z Y X轴顺序的旋转矩阵
        /// </summary>
        public static Transformation ZYXToRotationMatrix(double x, double y, double z)
        {
            // Row-major Rz(z)·Ry(y)·Rx(x); x acts first about the world axes. Entry [2, 0] is −sin
            // y.
            double[] m = new double[16] {
                  Math.Cos(y) * Math.Cos(z),Math.Cos(z) * Math.Sin(x) * Math.Sin(y) - Math.Cos(x) * Math.Sin(z) ,Math.Cos(x) * Math.Cos(z) * Math.Sin(y) + Math.Sin(x) * Math.Sin(z),0, 
                  Math.Cos(y) * Math.Sin(z), Math.Cos(x) * Math.Cos(z) + Math.Sin(x) * Math.Sin(y) * Math.Sin(z),-Math.Cos(z) * Math.Sin(x) + Math.Cos(x) * Math.Sin(y) * Math.Sin(z),0, 
                  -Math.Sin(y),Math.Cos(y) * Math.Sin(x),Math.Cos(x) * Math.Cos(y),0, 
                  0,0,0,1
            };
            return new Transformation(m);
        }

        /// <summary>
        /// 沿Z Y X轴顺序的旋转矩阵
        /// </summary>
        public static Transformation ZYXToRotationMatrix(Vector3D radians)
        {
            return ZYXToRotationMatrix(radians.X, radians.Y, radians.Z);
        }

        /// <summary>
        /// 沿XYZ轴的旋转顺序，得到变换矩阵，然后返回 欧拉角
        /// </summary>
        public static void RotationMatrixToXYZ(Transformation transformation, out double x, out double y, out double z)
        {
            double[,] mat = transformation.Matrix;
            // Reads the Rx·Ry·Rz layout, so y = asin [0, 2] and x and z come from atan2 of row 2
            // and row 0 entries. The exact ±1 tests send rounding overshoot to the fixed ±π/2
            // branches, which keeps the argument to Asin in range. For example, a pure π/2 turn
            // about z has [0, 0] = 0, [0, 1] = −1 and [0, 2] = 0, giving x = 0, y = 0 and z = π/2.
            if (mat[0, 2] < 1)
            {
                if (mat[0, 2] > -1)
                {
                    // 正常情况
                    y = Math.Asin(mat[0, 2]);
                    x = Math.Atan2(-mat[1, 2], mat[2, 2]);
                    z = Math.Atan2(-mat[0, 1], mat[0, 0]);
                    return;
                }
                else // 非唯一解，由于cos(y) = 0
                {
                    y = -Math.PI / 2;
                    // z is pinned to 0, and x, read from row 1, carries the combined turn.
                    x = Math.Atan2(-mat[1, 0], mat[1, 1]);
                    z = 0;
                    return;
                }
            }
            else
            {
                y = Math.PI / 2;
                x = Math.Atan2(mat[1, 0], mat[1, 1]);
                z = 0;
            }
        }

        /// <summary>
        /// 沿XYZ轴的旋转顺序，得到变换矩阵，然后返回 欧拉角
        /// </summary>
        public static Vector3D RotationMatrixToXYZ(Transformation transformation)
        {
            double x, y, z;
            RotationMatrixToXYZ(transformation, out x, out y, out z);
            return new Vector3D(x, y, z);
        }

        /// <summary>
        /// 沿ZYX轴的旋转顺序，得到变换矩阵，然后返回 欧拉角
        /// </summary>
        public static void RotationMatrixToZYX(Transformation transformation, out double x, out double y, out double z)
        {
            double[,] mat = transformation.Matrix;
            // Reads the Rz·Ry·Rx layout: y = asin(−[2, 0]), z from [1, 0] and [0, 0], and x from
            // [2, 1] and [2, 2], with the same guards on ±1.
            if (mat[2, 0] < 1)
            {
                if (mat[2, 0] > -1)
                {
                    // 正常情况
                    y = Math.Asin(-mat[2, 0]);
                    z = Math.Atan2(mat[1, 0], mat[0, 0]);
                    x = Math.Atan2(mat[2, 1], mat[2, 2]);
                    return;
                }
                else // 非唯一解，由于cos(y) = 0
                {
                    y = Math.PI / 2;
                    // x is pinned to 0, and z, read from row 1, carries the combined turn.
                    z = -Math.Atan2(-mat[1, 2], mat[1, 1]);
                    x = 0;
                    return;
                }
            }
            else
            {
                y = -Math.PI / 2;
                z = Math.Atan2(-mat[1, 2], mat[1, 1]);
                x = 0;
            }
        }

        /// <summary>
        /// 沿ZYX轴的旋转顺序，得到变换矩阵，然后返回 欧拉角
        /// </summary>
        public static Vector3D RotationMatrixToZYX(Transformation transformation)
        {
            double x, y, z;
            RotationMatrixToZYX(transformation, out x, out y, out z);
            // The angles are always returned as (x, y, z), whatever the rotation order.
            return new Vector3D(x, y, z);
        }

        /// <summary>
        /// 沿ZYX轴的旋转顺序，得到变换矩阵，然后返回 欧拉角
        /// </summary>
        public static Vector3D RotationMatrixToVector(Transformation transformation)
        {
            return RotationMatrixToZYX(transformation);
        }

        /// <summary>
        /// t takes column 3, and r is an element copy of the matrix with column 3 zeroed, so tr
        /// itself is unchanged. When the bottom row is 0 0 0 1, t * r rebuilds tr, with rotation
        /// first and translation second.
        /// </summary>
        public static void Decompose(Transformation tr, out Transformation t, out Transformation r)
        {
            //平移矩阵
            t = new Translation(tr.Matrix[0, 3], tr.Matrix[1, 3], tr.Matrix[2, 3]);
            //旋转矩阵
            double[,] clone = tr.Matrix.Clone() as double[,];
            clone[0, 3] = 0.0;
            clone[1, 3] = 0.0;
            clone[2, 3] = 0.0;
            r = new Transformation(clone);
        }

        public static Transformation GetCoordinationTransformation(Point3D origin, Vector3D axisX, Vector3D axisY, Vector3D axisZ)
        {
            // The axes become columns 0 to 2 and the origin becomes column 3, so frame coordinates
            // map to origin + x·axisX + y·axisY + z·axisZ. For example, origin (1, 2, 3) with the
            // world axes sends (1, 0, 0) to (2, 2, 3).
            Transformation tr = new Transformation(new double[]{
                (origin+axisX).X-origin.X,(origin+axisY).X-origin.X,(origin+axisZ).X-origin.X,origin.X,
                (origin+axisX).Y-origin.Y,(origin+axisY).Y-origin.Y,(origin+axisZ).Y-origin.Y,origin.Y,
                (origin+axisX).Z-origin.Z,(origin+axisY).Z-origin.Z,(origin+axisZ).Z-origin.Z,origin.Z,
                0,0,0,1
            });
            return tr;
        }
        #endregion
    }
}
