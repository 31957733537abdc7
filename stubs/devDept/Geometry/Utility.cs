// Stand-in for Eyeshot (devDept), a commercial CAD control and geometry kernel that no registry serves.
// Own code written from how the parts call it: the static geometry helpers (line/plane intersections, least-squares plane).
using System;
using System.Collections.Generic;
using System.Linq;

namespace devDept.Geometry
{
    public static class Utility
    {
        /// <summary>Distance under which two lines count as meeting.</summary>
        private const double LineTolerance = 1e-6;

        /// <summary>
        /// Where the infinite line through <paramref name="p1"/> and <paramref name="p2"/> meets the plane;
        /// false, with <paramref name="intersection"/> null, when the line is parallel to it (or p1 = p2).
        /// </summary>
        public static bool LinePlaneIntersection(Point3D p1, Point3D p2, PlaneEquation plane, out Point3D intersection)
        {
            intersection = null;
            double e1 = plane.Evaluate(p1), e2 = plane.Evaluate(p2);
            double den = e1 - e2;
            double n = Math.Sqrt(plane.X * plane.X + plane.Y * plane.Y + plane.Z * plane.Z);
            double len = p1.DistanceTo(p2);
            if (len == 0 || Math.Abs(den) <= 1e-12 * n * len) return false;
            double t = e1 / den;
            intersection = new Point3D(p1.X + t * (p2.X - p1.X), p1.Y + t * (p2.Y - p1.Y), p1.Z + t * (p2.Z - p1.Z));
            return true;
        }

        private static bool ClosestParameters(Point3D pa, Point3D da, Point3D pb, Point3D db, out double s, out double t)
        {
            s = t = double.NaN;
            double a = Vector3D.Dot(da, da), b = Vector3D.Dot(da, db), c = Vector3D.Dot(db, db);
            Vector3D w = pa - pb;
            double d = Vector3D.Dot(da, w), e = Vector3D.Dot(db, w);
            double den = a * c - b * b;
            if (a == 0 || c == 0 || den <= 1e-14 * a * c) return false;
            s = (b * e - c * d) / den;
            t = (a * e - b * d) / den;
            return true;
        }

        /// <summary>
        /// Where the lines <paramref name="p1"/> + tA <paramref name="dir1"/> and <paramref name="p2"/> + tB <paramref name="dir2"/> meet.
        /// tA and tB are in units of the given directions (so a full-segment direction gives fractions of the segment).
        /// False, with <paramref name="intersection"/> null, when the lines are parallel or pass each other without meeting.
        /// </summary>
        public static bool Intersect3DLines(Point3D p1, Vector3D dir1, Point3D p2, Vector3D dir2, out double tA, out double tB, out Point3D intersection)
        {
            intersection = null;
            if (!ClosestParameters(p1, dir1, p2, dir2, out tA, out tB)) return false;
            Point3D qa = p1 + dir1 * tA, qb = p2 + dir2 * tB;
            if (qa.DistanceTo(qb) > LineTolerance) return false;
            intersection = Point3D.MidPoint(qa, qb);
            return true;
        }

        /// <summary>
        /// True when the triangle is inside or crosses the frustum given by its planes (normals facing inward):
        /// false only when all three corners lie behind one of the planes.
        /// </summary>
        public static bool InsideOrCrossingFrustum(Point3D p1, Point3D p2, Point3D p3, Plane[] frustum)
        {
            if (frustum == null) return true;
            foreach (var plane in frustum)
            {
                if (plane == null) continue;
                if (plane.DistanceTo(p1) < 0 && plane.DistanceTo(p2) < 0 && plane.DistanceTo(p3) < 0) return false;
            }
            return true;
        }

        /// <summary>
        /// The least-squares plane of the points: origin at their centroid, AxisZ along the direction of least spread,
        /// AxisX along the direction of most spread. The normal's sign is not fixed. Null for fewer than three points.
        /// </summary>
        public static Plane FitPlane(IEnumerable<Point3D> points)
        {
            var pts = points?.Where(p => !(p is null)).ToList();
            if (pts == null || pts.Count < 3) return null;
            double cx = 0, cy = 0, cz = 0;
            foreach (var p in pts) { cx += p.X; cy += p.Y; cz += p.Z; }
            cx /= pts.Count; cy /= pts.Count; cz /= pts.Count;
            var m = new double[3, 3];
            foreach (var p in pts)
            {
                double dx = p.X - cx, dy = p.Y - cy, dz = p.Z - cz;
                m[0, 0] += dx * dx; m[0, 1] += dx * dy; m[0, 2] += dx * dz;
                m[1, 1] += dy * dy; m[1, 2] += dy * dz; m[2, 2] += dz * dz;
            }
            m[1, 0] = m[0, 1]; m[2, 0] = m[0, 2]; m[2, 1] = m[1, 2];
            SymmetricEigen3(m, out double[] values, out double[,] vectors);
            int[] order = { 0, 1, 2 };
            Array.Sort(values.ToArray(), order);
            Vector3D Col(int k) => new Vector3D(vectors[0, k], vectors[1, k], vectors[2, k]);
            Vector3D normal = Col(order[0]), xAxis = Col(order[2]);
            if (!normal.Normalize() || !xAxis.Normalize()) return null;
            return new Plane(new Point3D(cx, cy, cz), xAxis, Vector3D.Cross(normal, xAxis));
        }

        // Jacobi eigenvalue iteration for a symmetric 3x3 matrix; eigenvectors are the columns of 'vectors'.
        private static void SymmetricEigen3(double[,] input, out double[] values, out double[,] vectors)
        {
            var a = (double[,])input.Clone();
            var v = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
            for (int sweep = 0; sweep < 100; sweep++)
            {
                double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
                double diag = Math.Abs(a[0, 0]) + Math.Abs(a[1, 1]) + Math.Abs(a[2, 2]);
                if (off <= 1e-15 * diag || off == 0) break;
                for (int p = 0; p < 2; p++)
                    for (int q = p + 1; q < 3; q++)
                    {
                        if (a[p, q] == 0) continue;
                        double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
                        double t = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
                        double c = 1 / Math.Sqrt(t * t + 1), s = t * c;
                        for (int k = 0; k < 3; k++)
                        {
                            double akp = a[k, p], akq = a[k, q];
                            a[k, p] = c * akp - s * akq;
                            a[k, q] = s * akp + c * akq;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double apk = a[p, k], aqk = a[q, k];
                            a[p, k] = c * apk - s * aqk;
                            a[q, k] = s * apk + c * aqk;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double vkp = v[k, p], vkq = v[k, q];
                            v[k, p] = c * vkp - s * vkq;
                            v[k, q] = s * vkp + c * vkq;
                        }
                    }
            }
            values = new[] { a[0, 0], a[1, 1], a[2, 2] };
            vectors = v;
        }
    }
}
