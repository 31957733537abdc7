// Stand-in for Eyeshot (devDept), a commercial CAD control and geometry kernel that no registry serves.
// Own code written from how the parts call it: a 3D point with value equality and the usual arithmetic.
using System;

namespace devDept.Geometry
{
    public class Point3D : ICloneable, IEquatable<Point3D>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point3D() { }

        public Point3D(double x, double y) { X = x; Y = y; }

        public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        /// <summary>A fresh point at (0,0,0) on every call.</summary>
        public static Point3D Origin => new Point3D(0, 0, 0);

        /// <summary>A fresh point with every coordinate double.MaxValue (a start value for minimum searches).</summary>
        public static Point3D MaxValue => new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);

        /// <summary>A fresh point with every coordinate double.MinValue (a start value for maximum searches).</summary>
        public static Point3D MinValue => new Point3D(double.MinValue, double.MinValue, double.MinValue);

        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: X = value; break;
                    case 1: Y = value; break;
                    case 2: Z = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public double DistanceTo(Point3D other)
        {
            double dx = X - other.X, dy = Y - other.Y, dz = Z - other.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>Signed distance to a plane (positive on the side its normal points to); callers compare signs.</summary>
        public double DistanceTo(Plane plane) => plane.DistanceTo(this);

        public static double Distance(Point3D a, Point3D b) => a.DistanceTo(b);

        internal static Point3D MidPoint(Point3D a, Point3D b) =>
            new Point3D((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);

        public virtual void TransformBy(Transformation transformation)
        {
            Point3D p = transformation.Apply(X, Y, Z, 1.0);
            X = p.X; Y = p.Y; Z = p.Z;
        }

        public virtual object Clone() => new Point3D(X, Y, Z);

        public bool Equals(Point3D other) => !(other is null) && X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);

        public override bool Equals(object obj) => Equals(obj as Point3D);

        public override int GetHashCode()
        {
            unchecked
            {
                // + 0.0 turns -0.0 into 0.0, which Equals treats as the same value
                int h = (X + 0.0).GetHashCode();
                h = h * 397 ^ (Y + 0.0).GetHashCode();
                return h * 397 ^ (Z + 0.0).GetHashCode();
            }
        }

        public override string ToString() =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:R}, {1:R}, {2:R}", X, Y, Z); // round-trips: CoordinateSystem.WriteXml writes it and parses it back

        public static bool operator ==(Point3D a, Point3D b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Point3D a, Point3D b) => !(a == b);

        public static Point3D operator +(Point3D a, Point3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        /// <summary>A point moved back by a vector stays a point.</summary>
        public static Point3D operator -(Point3D a, Vector3D b) => new Point3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Point3D operator *(Point3D a, double s) => new Point3D(a.X * s, a.Y * s, a.Z * s);

        public static Point3D operator *(double s, Point3D a) => new Point3D(a.X * s, a.Y * s, a.Z * s);

        public static Point3D operator /(Point3D a, double s) => new Point3D(a.X / s, a.Y / s, a.Z / s);

        /// <summary>Drops Z.</summary>
        public static implicit operator Point2D(Point3D p) => p is null ? null : new Point2D(p.X, p.Y);
    }
}
