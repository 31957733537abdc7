// Stand-in for Eyeshot (devDept.Eyeshot.Entities), a commercial CAD control that no registry serves.
// Small vector helpers shared by the entity stand-ins.
using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    internal static class MeshMath
    {
        internal static double Len(Point3D a) { return Math.Sqrt(Vector3D.Dot(a, a)); }
        internal static Point3D Lerp(Point3D a, Point3D b, double t) { return new Point3D(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t); }

        internal static Vector3D Unit(Point3D a)
        {
            double l = Len(a);
            return l > 1e-300 ? new Vector3D(a.X / l, a.Y / l, a.Z / l) : new Vector3D(0, 0, 0);
        }

        /// <summary>A unit vector at right angles to v.</summary>
        internal static Vector3D AnyPerpendicular(Point3D v)
        {
            var axis = Math.Abs(v.X) < 0.9 * Len(v) ? new Vector3D(1, 0, 0) : new Vector3D(0, 1, 0);
            return Unit(Vector3D.Cross(v, axis));
        }

        /// <summary>Direction transformed by the linear part of t (no translation).</summary>
        internal static Vector3D TransformDirection(Transformation t, Point3D v)
        {
            var o = t * new Point3D(0, 0, 0);
            var p = t * new Point3D(v.X, v.Y, v.Z);
            return new Vector3D(p.X - o.X, p.Y - o.Y, p.Z - o.Z);
        }

        /// <summary>Segment p-q against triangle a-b-c (Moller-Trumbore); t on [0,1] along the segment.</summary>
        internal static bool SegmentTriangle(Point3D p, Point3D q, Point3D a, Point3D b, Point3D c, out Point3D hit, out double t)
        {
            hit = null; t = 0;
            var dir = Vector3D.Subtract(q, p);
            var e1 = Vector3D.Subtract(b, a);
            var e2 = Vector3D.Subtract(c, a);
            var h = Vector3D.Cross(dir, e2);
            double det = Vector3D.Dot(e1, h);
            if (Math.Abs(det) < 1e-15) return false;
            double inv = 1.0 / det;
            var s = Vector3D.Subtract(p, a);
            double u = inv * Vector3D.Dot(s, h);
            if (u < 0 || u > 1) return false;
            var qv = Vector3D.Cross(s, e1);
            double v = inv * Vector3D.Dot(dir, qv);
            if (v < 0 || u + v > 1) return false;
            t = inv * Vector3D.Dot(e2, qv);
            if (t < 0 || t > 1) return false;
            hit = new Point3D(p.X + dir.X * t, p.Y + dir.Y * t, p.Z + dir.Z * t);
            return true;
        }
    }
}
