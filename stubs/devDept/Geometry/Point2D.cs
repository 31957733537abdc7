// Stand-in for Eyeshot (devDept), a commercial CAD control and geometry kernel that no registry serves.
// Own code written from how the parts call it: a 2D point with value equality and the usual arithmetic.
using System;

namespace devDept.Geometry
{
    public class Point2D : IEquatable<Point2D>
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point2D() { }

        public Point2D(double x, double y) { X = x; Y = y; }

        public double DistanceTo(Point2D other)
        {
            double dx = X - other.X, dy = Y - other.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>Distance to the nearest point of the segment.</summary>
        public double DistanceTo(Segment2D segment) => segment.DistanceTo(this);

        public bool Equals(Point2D other) => !(other is null) && X.Equals(other.X) && Y.Equals(other.Y);

        public override bool Equals(object obj) => Equals(obj as Point2D);

        public override int GetHashCode()
        {
            unchecked { return (X + 0.0).GetHashCode() * 397 ^ (Y + 0.0).GetHashCode(); } // + 0.0: -0.0 hashes as 0.0
        }

        public override string ToString() =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, {1}", X, Y);

        public static bool operator ==(Point2D a, Point2D b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Point2D a, Point2D b) => !(a == b);

        public static Point2D operator +(Point2D a, Point2D b) => new Point2D(a.X + b.X, a.Y + b.Y);

        public static Point2D operator /(Point2D a, double s) => new Point2D(a.X / s, a.Y / s);
    }

    public class Vector2D : Point2D
    {
        public Vector2D(double x, double y) : base(x, y) { }

        /// <summary>The vector from <paramref name="from"/> to <paramref name="to"/>.</summary>
        public Vector2D(Point2D from, Point2D to) : base(to.X - from.X, to.Y - from.Y) { }

        public double Length => Math.Sqrt(X * X + Y * Y);

        public bool Normalize()
        {
            double len = Length;
            if (len < 1e-12 || double.IsNaN(len)) return false;
            X /= len; Y /= len;
            return true;
        }

        public static double Dot(Point2D a, Point2D b) => a.X * b.X + a.Y * b.Y;

        /// <summary>Z of the 3D cross product.</summary>
        public static double Cross(Point2D a, Point2D b) => a.X * b.Y - a.Y * b.X;

        /// <summary>Unsigned angle in radians, in [0, pi].</summary>
        public static double AngleBetween(Point2D a, Point2D b) => Math.Abs(Math.Atan2(Cross(a, b), Dot(a, b)));

        public static Vector2D operator +(Vector2D a, Vector2D b) => new Vector2D(a.X + b.X, a.Y + b.Y);

        public static Vector2D operator *(Vector2D a, double s) => new Vector2D(a.X * s, a.Y * s);
    }
}
