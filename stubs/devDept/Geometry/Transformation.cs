// Stand-in for Eyeshot (devDept), a commercial CAD control and geometry kernel that no registry serves.
// Own code written from how the parts call it: a 4x4 homogeneous transformation (points are columns: p' = M * p;
// translation in the last column) and its usual kinds (Identity, Translation, Rotation, Scale).
using System;

namespace devDept.Geometry
{
    public class Transformation : ICloneable
    {
        private double[,] _m = new double[4, 4];

        /// <summary>The identity.</summary>
        public Transformation() { SetIdentity(); }

        /// <summary>From 16 values in row order.</summary>
        public Transformation(double[] matrix) : this(matrix, true) { }

        /// <summary>From 16 values, in row order when <paramref name="rowOrder"/> is true, else in column order.</summary>
        public Transformation(double[] matrix, bool rowOrder)
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    _m[r, c] = rowOrder ? matrix[r * 4 + c] : matrix[c * 4 + r];
        }

        public Transformation(double[,] matrix)
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    _m[r, c] = matrix[r, c];
        }

        /// <summary>The matrix itself (row, column); writes change the transformation.</summary>
        public double[,] Matrix
        {
            get { return _m; }
            set { _m = (double[,])value.Clone(); }
        }

        public double this[int row, int column]
        {
            get { return _m[row, column]; }
            set { _m[row, column] = value; }
        }

        public double[] MatrixAsVectorByRow
        {
            get
            {
                var v = new double[16];
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++)
                        v[r * 4 + c] = _m[r, c];
                return v;
            }
        }

        public double[] MatrixAsVectorByColumn
        {
            get
            {
                var v = new double[16];
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++)
                        v[c * 4 + r] = _m[r, c];
                return v;
            }
        }

        public bool IsIdentity()
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    if (_m[r, c] != (r == c ? 1.0 : 0.0)) return false;
            return true;
        }

        private void SetIdentity()
        {
            _m = new double[4, 4];
            _m[0, 0] = _m[1, 1] = _m[2, 2] = _m[3, 3] = 1.0;
        }

        // ---- setters (each replaces the whole matrix) ----

        public void Identity() => SetIdentity();

        public void Translation(double dx, double dy, double dz)
        {
            SetIdentity();
            _m[0, 3] = dx; _m[1, 3] = dy; _m[2, 3] = dz;
        }

        public void Translation(Vector3D v) => Translation(v.X, v.Y, v.Z);

        /// <summary>Rotation by <paramref name="angleInRadians"/> about <paramref name="axis"/> through the world origin.</summary>
        public void Rotation(double angleInRadians, Vector3D axis) => Rotation(angleInRadians, axis, Point3D.Origin);

        /// <summary>Rotation by <paramref name="angleInRadians"/> (right-hand rule) about <paramref name="axis"/> through <paramref name="center"/>.</summary>
        public void Rotation(double angleInRadians, Vector3D axis, Point3D center)
        {
            SetIdentity();
            Vector3D u = new Vector3D(axis.X, axis.Y, axis.Z);
            if (!u.Normalize()) return;
            double c = Math.Cos(angleInRadians), s = Math.Sin(angleInRadians), t = 1 - c;
            double x = u.X, y = u.Y, z = u.Z;
            _m[0, 0] = t * x * x + c;     _m[0, 1] = t * x * y - s * z; _m[0, 2] = t * x * z + s * y;
            _m[1, 0] = t * x * y + s * z; _m[1, 1] = t * y * y + c;     _m[1, 2] = t * y * z - s * x;
            _m[2, 0] = t * x * z - s * y; _m[2, 1] = t * y * z + s * x; _m[2, 2] = t * z * z + c;
            // keep the centre fixed: translation = center - R * center
            for (int r = 0; r < 3; r++)
                _m[r, 3] = center[r] - (_m[r, 0] * center.X + _m[r, 1] * center.Y + _m[r, 2] * center.Z);
        }

        /// <summary>The smallest rotation about <paramref name="center"/> that turns direction <paramref name="from"/> into direction <paramref name="to"/>.</summary>
        public void Rotation(Vector3D from, Vector3D to, Point3D center)
        {
            double angle = Vector3D.AngleBetween(from, to);
            Vector3D axis = Vector3D.Cross(from, to);
            if (axis.Length < 1e-12 * Math.Max(1.0, ((Vector3D)from).Length * ((Vector3D)to).Length))
            {
                if (Vector3D.Dot(from, to) >= 0) { SetIdentity(); return; }
                axis = new Vector3D(from.X, from.Y, from.Z).FindAnyPerpendicular();
                angle = Math.PI;
            }
            Rotation(angle, axis, center);
        }

        /// <summary>
        /// Maps the frame (origin1, x1, y1, z1) onto the frame (origin2, x2, y2, z2): a point with local coordinates
        /// (a, b, c) in the first frame goes to the point with the same local coordinates in the second.
        /// </summary>
        public void Rotation(Point3D origin1, Vector3D xAxis1, Vector3D yAxis1, Vector3D zAxis1,
                             Point3D origin2, Vector3D xAxis2, Vector3D yAxis2, Vector3D zAxis2)
        {
            var from = Frame(origin1, xAxis1, yAxis1, zAxis1);
            from.Invert();
            _m = Multiply(Frame(origin2, xAxis2, yAxis2, zAxis2), from)._m;
        }

        // The matrix whose columns are the axes and the origin.
        private static Transformation Frame(Point3D origin, Vector3D x, Vector3D y, Vector3D z)
        {
            var t = new Transformation();
            Point3D[] a = { x, y, z, origin };
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 4; c++)
                    t._m[r, c] = a[c][r];
            return t;
        }

        public void Scale(double sx, double sy, double sz) => Scale(Point3D.Origin, sx, sy, sz);

        /// <summary>Scaling by (sx, sy, sz) that keeps <paramref name="fixedPoint"/> in place.</summary>
        public void Scale(Point3D fixedPoint, double sx, double sy, double sz)
        {
            SetIdentity();
            _m[0, 0] = sx; _m[1, 1] = sy; _m[2, 2] = sz;
            _m[0, 3] = fixedPoint.X * (1 - sx); _m[1, 3] = fixedPoint.Y * (1 - sy); _m[2, 3] = fixedPoint.Z * (1 - sz);
        }

        /// <summary>Inverts in place (Gauss-Jordan with partial pivoting); a singular matrix is left unchanged.</summary>
        public void Invert()
        {
            double[,] a = (double[,])_m.Clone();
            double[,] inv = new double[4, 4];
            for (int i = 0; i < 4; i++) inv[i, i] = 1;
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
                if (Math.Abs(a[pivot, col]) < 1e-300) return;
                if (pivot != col)
                    for (int c = 0; c < 4; c++)
                    {
                        double tmp = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = tmp;
                        tmp = inv[col, c]; inv[col, c] = inv[pivot, c]; inv[pivot, c] = tmp;
                    }
                double p = a[col, col];
                for (int c = 0; c < 4; c++) { a[col, c] /= p; inv[col, c] /= p; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == col) continue;
                    double f = a[r, col];
                    if (f == 0) continue;
                    for (int c = 0; c < 4; c++) { a[r, c] -= f * a[col, c]; inv[r, c] -= f * inv[col, c]; }
                }
            }
            _m = inv;
        }

        /// <summary>True when every entry equals the other's exactly.</summary>
        public bool Compare(Transformation other)
        {
            if (other is null) return false;
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    if (_m[r, c] != other._m[r, c]) return false;
            return true;
        }

        private static Transformation Multiply(Transformation a, Transformation b)
        {
            var res = new double[4, 4];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a._m[r, k] * b._m[k, c];
                    res[r, c] = s;
                }
            return new Transformation(res);
        }

        /// <summary>The point M * (x, y, z, w), divided by its homogeneous coordinate when that is not 0 or 1.</summary>
        internal Point3D Apply(double x, double y, double z, double w)
        {
            double rx = _m[0, 0] * x + _m[0, 1] * y + _m[0, 2] * z + _m[0, 3] * w;
            double ry = _m[1, 0] * x + _m[1, 1] * y + _m[1, 2] * z + _m[1, 3] * w;
            double rz = _m[2, 0] * x + _m[2, 1] * y + _m[2, 2] * z + _m[2, 3] * w;
            double rw = _m[3, 0] * x + _m[3, 1] * y + _m[3, 2] * z + _m[3, 3] * w;
            if (w != 0 && rw != 0 && rw != 1) { rx /= rw; ry /= rw; rz /= rw; }
            return new Point3D(rx, ry, rz);
        }

        public virtual object Clone() => new Transformation(_m);

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            for (int r = 0; r < 4; r++)
                sb.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "{0} {1} {2} {3}", _m[r, 0], _m[r, 1], _m[r, 2], _m[r, 3]));
            return sb.ToString();
        }

        /// <summary>a * b: b is applied first, then a.</summary>
        public static Transformation operator *(Transformation a, Transformation b) => Multiply(a, b);

        /// <summary>The point moved by the transformation.</summary>
        public static Point3D operator *(Transformation t, Point3D p) => t.Apply(p.X, p.Y, p.Z, 1.0);

        /// <summary>The vector turned by the transformation (no translation).</summary>
        public static Vector3D operator *(Transformation t, Vector3D v) => new Vector3D(t.Apply(v.X, v.Y, v.Z, 0.0));
    }

    public class Identity : Transformation
    {
        public Identity() { }
    }

    public class Translation : Transformation
    {
        public Translation(double dx, double dy, double dz) { base.Translation(dx, dy, dz); }

        public Translation(Vector3D v) { base.Translation(v.X, v.Y, v.Z); }
    }

    public class Rotation : Transformation
    {
        public Rotation(double angleInRadians, Vector3D axis) { base.Rotation(angleInRadians, axis); }

        public Rotation(double angleInRadians, Vector3D axis, Point3D center) { base.Rotation(angleInRadians, axis, center); }
    }

    public class Scale : Transformation
    {
        public Scale(double sx, double sy, double sz) { base.Scale(sx, sy, sz); }
    }
}
