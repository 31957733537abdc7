// Stand-in for Eyeshot (devDept), a commercial CAD control and geometry kernel that no registry serves.
// Own code written from how the parts call it: a 3D vector (a Point3D with vector operations; angles in radians).
using System;

namespace devDept.Geometry
{
    public class Vector3D : Point3D
    {
        public Vector3D() { }

        public Vector3D(double x, double y) : base(x, y) { }

        public Vector3D(double x, double y, double z) : base(x, y, z) { }

        /// <summary>The vector from <paramref name="from"/> to <paramref name="to"/>.</summary>
        public Vector3D(Point3D from, Point3D to) : base(to.X - from.X, to.Y - from.Y, to.Z - from.Z) { }

        /// <summary>The unit normal of the plane through three points: (p2 - p1) x (p3 - p1), normalized.</summary>
        public Vector3D(Point3D p1, Point3D p2, Point3D p3)
        {
            Vector3D n = Cross(p2 - p1, p3 - p1);
            n.Normalize();
            X = n.X; Y = n.Y; Z = n.Z;
        }

        public Vector3D(Point3D p) : base(p.X, p.Y, p.Z) { }

        public static Vector3D AxisX => new Vector3D(1, 0, 0);
        public static Vector3D AxisY => new Vector3D(0, 1, 0);
        public static Vector3D AxisZ => new Vector3D(0, 0, 1);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>Signed angle in radians between the vector and the XY plane (positive when Z > 0), in [-pi/2, pi/2].</summary>
        public double AngleFromXY => Math.Atan2(Z, Math.Sqrt(X * X + Y * Y));

        /// <summary>Scales to unit length; false (and unchanged) when the vector has no length.</summary>
        public bool Normalize()
        {
            double len = Length;
            if (len < 1e-12 || double.IsNaN(len)) return false;
            X /= len; Y /= len; Z /= len;
            return true;
        }

        public static Vector3D Cross(Point3D a, Point3D b) =>
            new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public static double Dot(Point3D a, Point3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        /// <summary>Unsigned angle in radians, in [0, pi].</summary>
        public static double AngleBetween(Point3D a, Point3D b)
        {
            double la = Math.Sqrt(Dot(a, a)), lb = Math.Sqrt(Dot(b, b));
            if (la == 0 || lb == 0) return 0;
            // atan2 of |a x b| and a.b keeps precision near 0 and pi
            return Math.Atan2(Cross(a, b).Length, Dot(a, b));
        }

        public static Vector3D Subtract(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        /// <summary>A unit vector perpendicular to this one (crossed with the axis it is least aligned with).</summary>
        public Vector3D FindAnyPerpendicular()
        {
            double ax = Math.Abs(X), ay = Math.Abs(Y), az = Math.Abs(Z);
            Vector3D axis = ax <= ay && ax <= az ? AxisX : (ay <= az ? AxisY : AxisZ);
            Vector3D p = Cross(this, axis);
            p.Normalize();
            return p;
        }

        /// <summary>Turns the direction: the transformation's translation does not apply to a vector.</summary>
        public override void TransformBy(Transformation transformation)
        {
            Point3D p = transformation.Apply(X, Y, Z, 0.0);
            X = p.X; Y = p.Y; Z = p.Z;
        }

        public override object Clone() => new Vector3D(X, Y, Z);

        public static Vector3D operator +(Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector3D operator -(Vector3D a, Vector3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Vector3D operator -(Vector3D a) => new Vector3D(-a.X, -a.Y, -a.Z);

        public static Vector3D operator *(Vector3D a, double s) => new Vector3D(a.X * s, a.Y * s, a.Z * s);

        public static Vector3D operator *(double s, Vector3D a) => new Vector3D(a.X * s, a.Y * s, a.Z * s);

        /// <summary>Dot product.</summary>
        public static double operator *(Vector3D a, Vector3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3D operator /(Vector3D a, double s) => new Vector3D(a.X / s, a.Y / s, a.Z / s);
    }
}
