/*
 * Converts vectors and points between global coordinates and a frame given by an origin and three
 * axis vectors. It uses a matrix whose columns are the axes, together with that matrix's inverse.
 * Both matrices are built once in the constructor, so the axes must be linearly independent for
 * the inverse to exist.
 */
using devDept.Geometry;
using MathNet.Numerics.LinearAlgebra;
using System;


namespace cymeTo.Outsource.MeshAlgorithm
{
    public class LocalAxis
    {
        Matrix<double> m;
        Matrix<double> mi;
        Point3D origin;

        Vector3D[] axises;
        public Vector3D xAxis { get { return axises[0]; } }
        public Vector3D yAxis { get { return axises[1]; } }
        public Vector3D zAxis { get { return axises[2]; } }

        public Point3D Origin { get { return origin; } }
        public LocalAxis(Point3D o, Vector3D x, Vector3D y, Vector3D z)
        {
            origin = o;
            axises = new Vector3D[3];
            axises[0] = x;
            axises[1] = y;
            axises[2] = z;
            m = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(3);
            for (var i = 0; i < 3; i++)
            {
                m.At(0, i, axises[i].X);
                m.At(1, i, axises[i].Y);
                m.At(2, i, axises[i].Z);
            }
            // mi serves the global-to-local conversions and m serves the local-to-global ones.
            mi = m.Inverse();
        }

        public Vector3D GlobalToLocal(Vector3D v)
        {
            var o = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(3, 1, new double[] { v.X, v.Y, v.Z });
            var u = mi * o;
            return new Vector3D(u.At(0, 0), u.At(1, 0), u.At(2, 0));
        }

        /// <summary>
        /// Points are shifted by the origin before the inverse is applied; vectors are not shifted,
        /// since they carry no position.
        /// </summary>
        public Point3D GlobalToLocal(Point3D v)
        {
            v -= origin;
            var o = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(3, 1, new double[] { v.X, v.Y, v.Z });
            var u = mi * o;
            return new Point3D(u.At(0, 0), u.At(1, 0), u.At(2, 0));

        }

        public Vector3D LocalToGlobal(Vector3D v)
        {
            var o = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(3, 1, new double[] { v.X, v.Y, v.Z });
            var u = m * o;
            return new Vector3D(u.At(0, 0), u.At(1, 0), u.At(2, 0));
        }

        /// <summary>
        /// Example: with axes x=(0,1,0), y=(-1,0,0), z=(0,0,1) and origin (1,0,0), local point
        /// (1,0,0) maps to (0,1,0) plus the origin, giving (1,1,0).
        /// </summary>
        public Point3D LocalToGlobal(Point3D v)
        {
            var o = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(3, 1, new double[] { v.X, v.Y, v.Z });
            var u = m * o;
            return new Point3D(u.At(0, 0) + origin.X, u.At(1, 0) + origin.Y, u.At(2, 0) + origin.Z);

        }
    }
}
