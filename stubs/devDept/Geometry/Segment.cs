// Stand-in for Eyeshot (devDept), a commercial CAD control and geometry kernel that no registry serves.
// Own code written from how the parts call it: bounded 2D and 3D segments P0-P1 and their intersections.
using System;

namespace devDept.Geometry
{
    public class Segment2D
    {
        public Point2D P0 { get; set; }
        public Point2D P1 { get; set; }

        public Segment2D(Point2D p0, Point2D p1) { P0 = p0; P1 = p1; }

        public Point2D PointAt(double t) => new Point2D(P0.X + t * (P1.X - P0.X), P0.Y + t * (P1.Y - P0.Y));

        /// <summary>Parameter t (0 at P0, 1 at P1) of the point of the line P0-P1 nearest <paramref name="p"/>.</summary>
        public double Project(Point2D p)
        {
            double dx = P1.X - P0.X, dy = P1.Y - P0.Y, l2 = dx * dx + dy * dy;
            return l2 == 0 ? 0 : ((p.X - P0.X) * dx + (p.Y - P0.Y) * dy) / l2;
        }

        public Point2D ClosestPointTo(Point2D p) => PointAt(Math.Max(0, Math.Min(1, Project(p))));

        public double DistanceTo(Point2D p) => ClosestPointTo(p).DistanceTo(p);

        /// <summary>
        /// Where the two segments cross, with t along <paramref name="a"/> and u along <paramref name="b"/> (both in [0,1]);
        /// false, with <paramref name="point"/> null, when they don't cross or are parallel.
        /// </summary>
        public static bool IntersectionAndT(Segment2D a, Segment2D b, out Point2D point, out double t, out double u)
        {
            point = null; t = u = double.NaN;
            double rx = a.P1.X - a.P0.X, ry = a.P1.Y - a.P0.Y;
            double sx = b.P1.X - b.P0.X, sy = b.P1.Y - b.P0.Y;
            double den = rx * sy - ry * sx;
            double scale = Math.Sqrt((rx * rx + ry * ry) * (sx * sx + sy * sy));
            if (Math.Abs(den) <= 1e-12 * scale || scale == 0) return false;
            double qx = b.P0.X - a.P0.X, qy = b.P0.Y - a.P0.Y;
            double tt = (qx * sy - qy * sx) / den;
            double uu = (qx * ry - qy * rx) / den;
            const double eps = 1e-12;
            if (tt < -eps || tt > 1 + eps || uu < -eps || uu > 1 + eps) return false;
            t = tt; u = uu;
            point = a.PointAt(tt);
            return true;
        }

        public static bool IntersectionAndT(Segment2D a, Segment2D b, out Point2D point) =>
            IntersectionAndT(a, b, out point, out double _, out double _);

        public override string ToString() => P0 + " - " + P1;
    }

    public class Segment3D
    {
        public Point3D P0 { get; set; }
        public Point3D P1 { get; set; }

        public Segment3D(Point3D p0, Point3D p1) { P0 = p0; P1 = p1; }

        public Point3D PointAt(double t) =>
            new Point3D(P0.X + t * (P1.X - P0.X), P0.Y + t * (P1.Y - P0.Y), P0.Z + t * (P1.Z - P0.Z));

        /// <summary>Where the segment crosses the plane; false when it is parallel or the crossing is outside P0-P1.</summary>
        public bool IntersectWith(Plane plane, out Point3D point)
        {
            point = null;
            double d0 = plane.DistanceTo(P0), d1 = plane.DistanceTo(P1);
            if (d0 == d1) return false;
            double t = d0 / (d0 - d1);
            if (t < -1e-12 || t > 1 + 1e-12) return false;
            point = PointAt(t);
            return true;
        }

        /// <summary>Where the segment crosses the triangle (p1, p2, p3), edges included; false when it misses.</summary>
        public bool IntersectWith(Point3D p1, Point3D p2, Point3D p3, out Point3D point)
        {
            point = null;
            Vector3D dir = P1 - P0, e1 = p2 - p1, e2 = p3 - p1;
            Vector3D h = Vector3D.Cross(dir, e2);
            double a = Vector3D.Dot(e1, h);
            if (Math.Abs(a) < 1e-14 * Math.Max(1e-300, dir.Length * e1.Length * e2.Length)) return false;
            Vector3D s = P0 - p1;
            double u = Vector3D.Dot(s, h) / a;
            if (u < -1e-12 || u > 1 + 1e-12) return false;
            Vector3D q = Vector3D.Cross(s, e1);
            double v = Vector3D.Dot(dir, q) / a;
            if (v < -1e-12 || u + v > 1 + 1e-12) return false;
            double t = Vector3D.Dot(e2, q) / a;
            if (t < -1e-12 || t > 1 + 1e-12) return false;
            point = PointAt(t);
            return true;
        }

        public override string ToString() => P0 + " - " + P1;
    }
}
