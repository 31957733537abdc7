// Stand-in for Eyeshot (devDept.Eyeshot.Entities), a commercial CAD control that no registry serves.
// Curve entities with their real geometry: evaluation, length, closest point, tangents, sweep.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public interface ICurve
    {
        Interval Domain { get; }
        Point3D StartPoint { get; }
        Point3D EndPoint { get; }
        Vector3D StartTangent { get; }
        bool IsClosed { get; }
        Point3D PointAt(double t);
        Vector3D TangentAt(double t);
        double Length();
        bool ClosestPointTo(Point3D point, out double t);
        void TransformBy(Transformation transform);
    }

    /// <summary>Numeric curve operations shared by the curve entities; they work from PointAt over the domain.</summary>
    internal static class CurveOps
    {
        internal static Vector3D Derivative(ICurve c, double t)
        {
            var d = c.Domain;
            double h = Math.Max(Math.Abs(d.t1 - d.t0), 1e-12) * 1e-6;
            double a = Math.Max(Math.Min(d.t0, d.t1), t - h), b = Math.Min(Math.Max(d.t0, d.t1), t + h);
            if (b <= a) return new Vector3D(0, 0, 0);
            var pa = c.PointAt(a); var pb = c.PointAt(b);
            return new Vector3D((pb.X - pa.X) / (b - a), (pb.Y - pa.Y) / (b - a), (pb.Z - pa.Z) / (b - a));
        }

        internal static Vector3D Tangent(ICurve c, double t) { return MeshMath.Unit(Derivative(c, t)); }

        /// <summary>Principal normal (towards the centre of curvature); any perpendicular where the curve is straight.</summary>
        internal static Vector3D Normal(ICurve c, double t)
        {
            var d = c.Domain;
            double span = Math.Abs(d.t1 - d.t0);
            double h = Math.Max(span, 1e-12) * 1e-3;
            double a = Math.Max(d.t0, t - h), b = Math.Min(d.t1, t + h);
            var ta = Tangent(c, a); var tb = Tangent(c, b);
            var dt = Vector3D.Subtract(tb, ta);
            var tm = Tangent(c, t);
            var n = Vector3D.Subtract(dt, tm * Vector3D.Dot(dt, tm));
            if (MeshMath.Len(n) > 1e-9) return MeshMath.Unit(n);
            // Straight here: the perpendicular in the curve's plane (the XY plane when the curve is a straight line).
            var pts = Tessellate(c, span * 1e-3 + 1e-9, 8);
            Vector3D planeNormal = new Vector3D(0, 0, 1);
            var p0 = pts[0];
            foreach (var q in pts)
            {
                var cand = Vector3D.Cross(Vector3D.Subtract(q, p0), tm);
                if (MeshMath.Len(cand) > 1e-9 * Math.Max(1, MeshMath.Len(Vector3D.Subtract(q, p0)))) { planeNormal = MeshMath.Unit(cand); break; }
            }
            var inPlane = Vector3D.Cross(planeNormal, tm);
            return MeshMath.Len(inPlane) > 1e-12 ? MeshMath.Unit(inPlane) : tm.FindAnyPerpendicular();
        }

        private static readonly double[] GaussX = { -0.9061798459386640, -0.5384693101056831, 0, 0.5384693101056831, 0.9061798459386640 };
        private static readonly double[] GaussW = { 0.2369268850561891, 0.4786286704993665, 0.5688888888888889, 0.4786286704993665, 0.2369268850561891 };

        /// <summary>Arc length between two parameters (Gauss-Legendre on 64 pieces).</summary>
        internal static double Length(ICurve c, double t0, double t1) { return Length(c, t0, t1, 64); }

        private static double Length(ICurve c, double t0, double t1, int pieces)
        {
            if (t1 == t0) return 0;
            double sum = 0, step = (t1 - t0) / pieces;
            for (int i = 0; i < pieces; i++)
            {
                double a = t0 + i * step, mid = a + step / 2, half = step / 2;
                for (int k = 0; k < 5; k++)
                    sum += GaussW[k] * half * MeshMath.Len(Derivative(c, mid + half * GaussX[k]));
            }
            return Math.Abs(sum);
        }

        /// <summary>Parameter of the curve point nearest to p: sampling, then golden-section refinement.</summary>
        internal static double Closest(ICurve c, Point3D p)
        {
            var d = c.Domain;
            const int n = 200;
            double best = double.MaxValue, bestT = d.t0, step = (d.t1 - d.t0) / n;
            for (int i = 0; i <= n; i++)
            {
                double t = d.t0 + i * step;
                double dist = Dist2(c.PointAt(t), p);
                if (dist < best) { best = dist; bestT = t; }
            }
            double lo = Math.Max(d.t0, bestT - step), hi = Math.Min(d.t1, bestT + step);
            const double g = 0.6180339887498949;
            double x1 = hi - g * (hi - lo), x2 = lo + g * (hi - lo);
            double f1 = Dist2(c.PointAt(x1), p), f2 = Dist2(c.PointAt(x2), p);
            for (int it = 0; it < 60 && hi - lo > 1e-14; it++)
            {
                if (f1 < f2) { hi = x2; x2 = x1; f2 = f1; x1 = hi - g * (hi - lo); f1 = Dist2(c.PointAt(x1), p); }
                else { lo = x1; x1 = x2; f1 = f2; x2 = lo + g * (hi - lo); f2 = Dist2(c.PointAt(x2), p); }
            }
            double tm = (lo + hi) / 2;
            return Dist2(c.PointAt(tm), p) <= best ? tm : bestT;
        }

        private static double Dist2(Point3D a, Point3D b)
        {
            double dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z;
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>
        /// Parameter at which the arc length from the domain start equals length: a table of
        /// piece lengths finds the piece, bisection inside it finds the parameter.
        /// </summary>
        internal static bool ParamFromLength(ICurve c, double length, out double t)
        {
            var d = c.Domain;
            const int pieces = 256;
            double step = (d.t1 - d.t0) / pieces;
            var acc = new double[pieces + 1];
            for (int i = 0; i < pieces; i++) acc[i + 1] = acc[i] + Length(c, d.t0 + i * step, d.t0 + (i + 1) * step, 1);
            double total = acc[pieces];
            t = d.t0;
            if (length < 0 || length > total * (1 + 1e-9)) return false;
            int piece = 0;
            while (piece < pieces - 1 && acc[piece + 1] < length) piece++;
            double lo = d.t0 + piece * step, hi = lo + step, start = lo, rest = length - acc[piece];
            for (int i = 0; i < 50; i++)
            {
                double mid = (lo + hi) / 2;
                if (Length(c, start, mid, 1) < rest) lo = mid; else hi = mid;
            }
            t = (lo + hi) / 2;
            return true;
        }

        /// <summary>Points along the curve within chordal error tol (recursive halving, at most 4096 pieces).</summary>
        internal static Point3D[] Tessellate(ICurve c, double tol, int minPieces = 8)
        {
            var d = c.Domain;
            var pts = new List<Point3D>();
            double step = (d.t1 - d.t0) / minPieces;
            pts.Add(c.PointAt(d.t0));
            for (int i = 0; i < minPieces; i++)
                Refine(c, d.t0 + i * step, d.t0 + (i + 1) * step, c.PointAt(d.t0 + i * step), c.PointAt(d.t0 + (i + 1) * step), Math.Max(tol, 1e-9), 9, pts);
            return pts.ToArray();
        }

        private static void Refine(ICurve c, double a, double b, Point3D pa, Point3D pb, double tol, int depth, List<Point3D> pts)
        {
            double m = (a + b) / 2;
            var pm = c.PointAt(m);
            var chordMid = MeshMath.Lerp(pa, pb, 0.5);
            if (depth > 0 && pm.DistanceTo(chordMid) > tol)
            {
                Refine(c, a, m, pa, pm, tol, depth - 1, pts);
                Refine(c, m, b, pm, pb, tol, depth - 1, pts);
            }
            else pts.Add(pb);
        }

        /// <summary>
        /// Sweeps the section along the rail: the section is moved with rotation-minimizing frames
        /// that start from the rail's start tangent; closed sections give closed tubes (no caps).
        /// </summary>
        private static List<Point3D> SweepGrid(ICurve section, ICurve rail, double tol, out int rows, out int cols, out bool closed)
        {
            var sec = Tessellate(section, tol, 16);
            closed = section.IsClosed && sec.Length > 2 && sec[0].DistanceTo(sec[sec.Length - 1]) < 1e-9;
            if (closed) sec = sec.Take(sec.Length - 1).ToArray();
            var rd = rail.Domain;
            var railTs = new List<double>();
            var railPts = Tessellate(rail, tol, 16);
            foreach (var p in railPts) { double t; rail.ClosestPointTo(p, out t); railTs.Add(t); }
            railTs[0] = rd.t0; railTs[railTs.Count - 1] = rd.t1;

            var p0 = rail.PointAt(rd.t0);
            var t0 = rail.TangentAt(rd.t0);
            var r0 = t0.FindAnyPerpendicular();
            var s0 = Vector3D.Cross(t0, r0);
            // Section points in the start frame.
            var local = sec.Select(p => { var v = Vector3D.Subtract(p, p0); return new[] { Vector3D.Dot(v, r0), Vector3D.Dot(v, s0), Vector3D.Dot(v, t0) }; }).ToArray();

            var verts = new List<Point3D>();
            Point3D prevP = p0; Vector3D prevT = t0; Vector3D r = r0;
            for (int i = 0; i < railTs.Count; i++)
            {
                var p = rail.PointAt(railTs[i]);
                var t = rail.TangentAt(railTs[i]);
                if (i > 0)
                {
                    // Double reflection (Wang et al.) carries the reference vector along the rail.
                    var v1 = Vector3D.Subtract(p, prevP);
                    double c1 = Vector3D.Dot(v1, v1);
                    if (c1 > 1e-24)
                    {
                        var rL = r - v1 * (2 / c1 * Vector3D.Dot(v1, r));
                        var tL = prevT - v1 * (2 / c1 * Vector3D.Dot(v1, prevT));
                        var v2 = Vector3D.Subtract(t, tL);
                        double c2 = Vector3D.Dot(v2, v2);
                        r = c2 > 1e-24 ? MeshMath.Unit(rL - v2 * (2 / c2 * Vector3D.Dot(v2, rL))) : MeshMath.Unit(rL);
                    }
                }
                var s = Vector3D.Cross(t, r);
                foreach (var l in local)
                    verts.Add(new Point3D(p.X + r.X * l[0] + s.X * l[1] + t.X * l[2], p.Y + r.Y * l[0] + s.Y * l[1] + t.Y * l[2], p.Z + r.Z * l[0] + s.Z * l[1] + t.Z * l[2]));
                prevP = p; prevT = t;
            }
            rows = railTs.Count;
            cols = local.Length;
            return verts;
        }

        internal static T Sweep<T>(ICurve section, ICurve rail, double tol, Mesh.natureType nature) where T : Mesh, new()
        {
            int rows, m; bool closed;
            var verts = SweepGrid(section, rail, tol, out rows, out m, out closed);
            var tris = new List<IndexTriangle>();
            int cols = closed ? m : m - 1;
            for (int i = 0; i + 1 < rows; i++)
                for (int j = 0; j < cols; j++)
                {
                    int a = i * m + j, b = i * m + (j + 1) % m, c = a + m, d = b + m;
                    tris.Add(new IndexTriangle(a, c, d));
                    tris.Add(new IndexTriangle(a, d, b));
                }
            var mesh = Mesh.Build<T>(verts, tris, nature);
            // Keep the normals pointing away from the rail for a closed section.
            if (closed && tris.Count > 0)
            {
                var tr = tris[0];
                var n = new Vector3D(verts[tr.V1], verts[tr.V2], verts[tr.V3]);
                if (Vector3D.Dot(n, Vector3D.Subtract(verts[tr.V1], rail.PointAt(rail.Domain.t0))) < 0) mesh.FlipNormal();
            }
            return mesh;
        }

        /// <summary>The sweep as one degree-1 (bilinear) NURBS surface through the swept points.</summary>
        internal static Surface[] SweepSurface(ICurve section, ICurve rail, double tol)
        {
            int rows, cols; bool closed;
            var verts = SweepGrid(section, rail, tol, out rows, out cols, out closed);
            int colsOut = closed ? cols + 1 : cols;
            var ctrl = new Point4D[rows, colsOut];
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < colsOut; j++)
                {
                    var p = verts[i * cols + j % cols];
                    ctrl[i, j] = new Point4D(p.X, p.Y, p.Z, 1);
                }
            return new[] { new Surface(1, Curve.ClampedUniformKnots(1, rows), 1, Curve.ClampedUniformKnots(1, colsOut), ctrl) };
        }
    }

    /// <summary>Base of the curve entities: the numeric operations come from CurveOps.</summary>
    public abstract class CurveEntity : Entity, ICurve
    {
        protected CurveEntity() { }
        protected CurveEntity(Entity another) : base(another) { }

        public abstract Interval Domain { get; }
        public abstract Point3D PointAt(double t);

        public virtual Point3D StartPoint => PointAt(Domain.t0);
        public virtual Point3D EndPoint => PointAt(Domain.t1);
        public virtual Vector3D StartTangent => TangentAt(Domain.t0);
        public virtual Vector3D EndTangent => TangentAt(Domain.t1);
        public virtual bool IsClosed => StartPoint.DistanceTo(EndPoint) < 1e-9;

        public virtual Vector3D TangentAt(double t) { return CurveOps.Tangent(this, t); }
        public virtual Vector3D NormalAt(double t) { return CurveOps.Normal(this, t); }
        public virtual double Length() { return CurveOps.Length(this, Domain.t0, Domain.t1); }

        public virtual bool ClosestPointTo(Point3D point, out double t)
        {
            t = CurveOps.Closest(this, point);
            return true;
        }

        /// <summary>Like ClosestPointTo, but false when the nearest point is an end where the curve does not meet the point at right angles.</summary>
        public virtual bool Project(Point3D point, out double t)
        {
            ClosestPointTo(point, out t);
            var v = Vector3D.Subtract(point, PointAt(t));
            var dist = MeshMath.Len(v);
            return dist < 1e-9 || Math.Abs(Vector3D.Dot(v, TangentAt(t))) < 1e-6 * Math.Max(dist, 1);
        }

        public virtual bool SubCurve(double t0, double t1, ref ICurve subCurve)
        {
            if (t1 <= t0) return false;
            var copy = (CurveEntity)Clone();
            copy.SetDomain(t0, t1);
            subCurve = copy;
            return true;
        }

        internal abstract void SetDomain(double t0, double t1);

        public virtual bool GetParamFromLength(double length, ref double t)
        {
            double r;
            bool ok = CurveOps.ParamFromLength(this, length, out r);
            if (ok) t = r;
            return ok;
        }


        internal override IEnumerable<Point3D> GetBoxPoints() { return CurveOps.Tessellate(this, 1e-3); }

        /// <summary>Tessellates the curve into Vertices within the chordal error.</summary>
        public override void Regen(double chordalErr)
        {
            Vertices = CurveOps.Tessellate(this, chordalErr);
            base.Regen(chordalErr);
        }

        /// <summary>
        /// All three overloads ignore the sweep method argument and always use rotation-minimizing
        /// frames. Eyeshot's sweeps follow the method that is passed.
        /// </summary>
        public Mesh SweepAsMesh(ICurve rail, double tol, sweepMethodType method, Mesh.natureType meshNature) { return CurveOps.Sweep<Mesh>(this, rail, tol, meshNature); }
        public T SweepAsMesh<T>(ICurve rail, double tol) where T : Mesh, new() { return CurveOps.Sweep<T>(this, rail, tol, Mesh.natureType.Smooth); }
        public T SweepAsMesh<T>(ICurve rail, double tol, sweepMethodType method, Mesh.natureType meshNature) where T : Mesh, new() { return CurveOps.Sweep<T>(this, rail, tol, meshNature); }
        /// <summary>
        /// The method argument is ignored. The result is one bilinear surface through tessellated
        /// sweep points, which only approximates the sweep within tol. Eyeshot builds a smooth
        /// NURBS sweep surface instead.
        /// </summary>
        public Surface[] SweepAsSurface(ICurve rail, double tol, sweepMethodType method = sweepMethodType.RotationMinimizingFrames) { return CurveOps.SweepSurface(this, rail, tol); }
    }

    /// <summary>NURBS curve: degree, knot vector and (weighted) control points.</summary>
    public class Curve : CurveEntity
    {
        private Interval _domain;

        /// <summary>Clamped uniform B-spline on [0, 1] (the degree is lowered when there are too few points for it).</summary>
        public Curve(int degree, IList<Point3D> controlPoints)
            : this(Math.Min(degree, controlPoints.Count - 1), ClampedUniformKnots(Math.Min(degree, controlPoints.Count - 1), controlPoints.Count), controlPoints.Select(p => new Point4D(p.X, p.Y, p.Z, (p as Point4D)?.W ?? 1)).ToArray()) { }

        public Curve(int degree, double[] knotVector, Point4D[] controlPoints)
        {
            Degree = degree;
            KnotVector = knotVector;
            ControlPoints = controlPoints;
            _domain = new Interval(knotVector[degree], knotVector[knotVector.Length - degree - 1]);
        }

        public Curve(Curve another) : base(another)
        {
            Degree = another.Degree;
            KnotVector = (double[])another.KnotVector.Clone();
            ControlPoints = another.ControlPoints.Select(p => (Point4D)p.Clone()).ToArray();
            _domain = another._domain;
        }

        public int Degree { get; private set; }
        public double[] KnotVector { get; private set; }
        public Point4D[] ControlPoints { get; set; }
        public override Interval Domain => _domain;

        internal override void SetDomain(double t0, double t1) { _domain = new Interval(t0, t1); }

        internal static double[] ClampedUniformKnots(int degree, int count)
        {
            int n = count - 1;
            var knots = new double[n + degree + 2];
            int inner = n - degree;
            for (int i = 0; i < knots.Length; i++)
            {
                if (i <= degree) knots[i] = 0;
                else if (i > n) knots[i] = 1;
                else knots[i] = (double)(i - degree) / (inner + 1);
            }
            return knots;
        }

        /// <summary>Point by de Boor's algorithm, in homogeneous coordinates.</summary>
        public override Point3D PointAt(double t)
        {
            int p = Degree, n = ControlPoints.Length - 1;
            double lo = KnotVector[p], hi = KnotVector[n + 1];
            if (t < lo) t = lo;
            if (t > hi) t = hi;
            int k = p;
            while (k < n && t >= KnotVector[k + 1]) k++;
            var d = new double[p + 1, 4];
            for (int j = 0; j <= p; j++)
            {
                var cp = ControlPoints[k - p + j];
                double w = cp.W;
                d[j, 0] = cp.X * w; d[j, 1] = cp.Y * w; d[j, 2] = cp.Z * w; d[j, 3] = w;
            }
            for (int r = 1; r <= p; r++)
                for (int j = p; j >= r; j--)
                {
                    int i = k - p + j;
                    double den = KnotVector[i + p - r + 1] - KnotVector[i];
                    double a = den == 0 ? 0 : (t - KnotVector[i]) / den;
                    for (int c = 0; c < 4; c++) d[j, c] = (1 - a) * d[j - 1, c] + a * d[j, c];
                }
            double ww = d[p, 3] == 0 ? 1 : d[p, 3];
            return new Point3D(d[p, 0] / ww, d[p, 1] / ww, d[p, 2] / ww);
        }

        public override object Clone()
        {
            var c = (Curve)MemberwiseClone();
            c.drawData = new devDept.Graphics.EntityGraphicsData();
            c.KnotVector = (double[])KnotVector.Clone();
            c.ControlPoints = ControlPoints.Select(p => (Point4D)p.Clone()).ToArray();
            c.Vertices = null;
            return c;
        }

        public override void TransformBy(Transformation transform)
        {
            foreach (var p in ControlPoints) p.TransformBy(transform);
            Vertices = null;
        }

        /// <summary>
        /// C1 cubic through the points (chord-length parameters on [0,1]); the end tangents are
        /// used where they are not zero, otherwise estimated from the neighbouring points.
        /// </summary>
        public static Curve CubicSplineInterpolation(IList<Point3D> points, Vector3D startTangent = null, Vector3D endTangent = null)
        {
            int n = points.Count;
            if (n < 2) throw new ArgumentException("At least two points are needed.");
            var u = new double[n];
            for (int i = 1; i < n; i++) u[i] = u[i - 1] + points[i].DistanceTo(points[i - 1]);
            double total = u[n - 1] > 0 ? u[n - 1] : 1;
            for (int i = 1; i < n; i++) u[i] /= total;
            u[n - 1] = 1;
            var tan = new Vector3D[n];
            for (int i = 0; i < n; i++)
            {
                int a = Math.Max(0, i - 1), b = Math.Min(n - 1, i + 1);
                double du = u[b] - u[a];
                tan[i] = du > 0 ? Vector3D.Subtract(points[b], points[a]) / du : new Vector3D(0, 0, 0);
            }
            if (startTangent != null && MeshMath.Len(startTangent) > 1e-12) tan[0] = MeshMath.Unit(startTangent) * total;
            if (endTangent != null && MeshMath.Len(endTangent) > 1e-12) tan[n - 1] = MeshMath.Unit(endTangent) * total;
            var ctrl = new List<Point4D>();
            var knots = new List<double> { 0, 0, 0, 0 };
            for (int i = 0; i + 1 < n; i++)
            {
                double h = u[i + 1] - u[i];
                var p0 = points[i]; var p3 = points[i + 1];
                if (i == 0) ctrl.Add(new Point4D(p0.X, p0.Y, p0.Z, 1));
                var p1 = p0 + tan[i] * (h / 3);
                var p2 = p3 - tan[i + 1] * (h / 3);
                ctrl.Add(new Point4D(p1.X, p1.Y, p1.Z, 1));
                ctrl.Add(new Point4D(p2.X, p2.Y, p2.Z, 1));
                ctrl.Add(new Point4D(p3.X, p3.Y, p3.Z, 1));
                if (i + 2 < n) { knots.Add(u[i + 1]); knots.Add(u[i + 1]); knots.Add(u[i + 1]); }
            }
            knots.AddRange(new double[] { 1, 1, 1, 1 });
            return new Curve(3, knots.ToArray(), ctrl.ToArray());
        }

        /// <summary>
        /// Least-squares B-spline of the given degree and number of control points through the
        /// points (ends interpolated, chord-length parameters, averaged knots).
        /// </summary>
        public static Curve LeastSquares(IList<Point3D> points, int degree, int controlPointsCount)
        {
            int m = points.Count - 1;
            int n = Math.Min(controlPointsCount, points.Count) - 1;
            degree = Math.Max(1, Math.Min(degree, n));
            if (n < 1) throw new ArgumentException("At least two points are needed.");
            var u = new double[m + 1];
            for (int i = 1; i <= m; i++) u[i] = u[i - 1] + points[i].DistanceTo(points[i - 1]);
            double total = u[m] > 0 ? u[m] : 1;
            for (int i = 1; i <= m; i++) u[i] /= total;
            u[m] = 1;
            var knots = new double[n + degree + 2];
            for (int i = 0; i <= degree; i++) { knots[i] = 0; knots[n + 1 + i] = 1; }
            double dd = (double)(m + 1) / (n - degree + 1);
            for (int j = 1; j <= n - degree; j++)
            {
                int i = (int)(j * dd);
                double alpha = j * dd - i;
                knots[degree + j] = (1 - alpha) * u[Math.Max(0, i - 1)] + alpha * u[Math.Min(m, i)];
            }
            var ctrl = new Point3D[n + 1];
            ctrl[0] = (Point3D)points[0].Clone();
            ctrl[n] = (Point3D)points[m].Clone();
            if (n > 1)
            {
                int size = n - 1;
                var ata = new double[size, size];
                var atb = new double[size, 3];
                for (int k = 1; k < m; k++)
                {
                    var basis = Basis(knots, degree, n, u[k]);
                    var r = Vector3D.Subtract(points[k], ctrl[0] * basis[0] + ctrl[n] * basis[n]);
                    for (int i = 1; i < n; i++)
                    {
                        if (basis[i] == 0) continue;
                        atb[i - 1, 0] += basis[i] * r.X; atb[i - 1, 1] += basis[i] * r.Y; atb[i - 1, 2] += basis[i] * r.Z;
                        for (int j = 1; j < n; j++) ata[i - 1, j - 1] += basis[i] * basis[j];
                    }
                }
                var sol = Solve(ata, atb);
                for (int i = 1; i < n; i++) ctrl[i] = new Point3D(sol[i - 1, 0], sol[i - 1, 1], sol[i - 1, 2]);
            }
            return new Curve(degree, knots, ctrl.Select(p => new Point4D(p.X, p.Y, p.Z, 1)).ToArray());
        }

        /// <summary>All B-spline basis values N(i,p)(t), i = 0..n (Cox-de Boor).</summary>
        internal static double[] Basis(double[] knots, int p, int n, double t)
        {
            var N = new double[knots.Length - 1];
            for (int i = 0; i < N.Length; i++)
                N[i] = (t >= knots[i] && t < knots[i + 1]) || (t == knots[knots.Length - 1] && i == n && knots[i] < knots[i + 1]) ? 1 : 0;
            for (int d = 1; d <= p; d++)
                for (int i = 0; i + d < N.Length; i++)
                {
                    double a = knots[i + d] - knots[i], b = knots[i + d + 1] - knots[i + 1];
                    N[i] = (a > 0 ? (t - knots[i]) / a * N[i] : 0) + (b > 0 ? (knots[i + d + 1] - t) / b * N[i + 1] : 0);
                }
            var result = new double[n + 1];
            Array.Copy(N, result, n + 1);
            return result;
        }

        /// <summary>Gaussian elimination with partial pivoting for A X = B (B with three columns).</summary>
        private static double[,] Solve(double[,] a, double[,] b)
        {
            int n = a.GetLength(0), m = b.GetLength(1);
            for (int c = 0; c < n; c++)
            {
                int piv = c;
                for (int r = c + 1; r < n; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[piv, c])) piv = r;
                for (int k = 0; k < n; k++) { var t = a[c, k]; a[c, k] = a[piv, k]; a[piv, k] = t; }
                for (int k = 0; k < m; k++) { var t = b[c, k]; b[c, k] = b[piv, k]; b[piv, k] = t; }
                double d = a[c, c];
                if (Math.Abs(d) < 1e-300) continue;
                for (int r = 0; r < n; r++)
                {
                    if (r == c) continue;
                    double f = a[r, c] / d;
                    if (f == 0) continue;
                    for (int k = c; k < n; k++) a[r, k] -= f * a[c, k];
                    for (int k = 0; k < m; k++) b[r, k] -= f * b[c, k];
                }
            }
            var x = new double[n, m];
            for (int r = 0; r < n; r++)
                for (int k = 0; k < m; k++)
                    x[r, k] = Math.Abs(a[r, r]) < 1e-300 ? 0 : b[r, k] / a[r, r];
            return x;
        }
    }

    public class Line : CurveEntity
    {
        public Line(Point3D start, Point3D end) { StartPoint = start; EndPoint = end; }

        public new Point3D StartPoint { get; set; }
        public new Point3D EndPoint { get; set; }

        private double _t0, _t1 = double.NaN;

        /// <summary>Domain [0, length].</summary>
        public override Interval Domain => new Interval(_t0, double.IsNaN(_t1) ? StartPoint.DistanceTo(EndPoint) : _t1);
        internal override void SetDomain(double t0, double t1)
        {
            var a = PointAt(t0); var b = PointAt(t1);
            StartPoint = a; EndPoint = b; _t0 = 0; _t1 = double.NaN;
        }

        public override Point3D PointAt(double t)
        {
            double len = StartPoint.DistanceTo(EndPoint);
            return len == 0 ? (Point3D)StartPoint.Clone() : MeshMath.Lerp(StartPoint, EndPoint, t / len);
        }

        public Vector3D Direction => MeshMath.Unit(Vector3D.Subtract(EndPoint, StartPoint));
        public Vector3D Tangent => Direction;
        public override Vector3D TangentAt(double t) { return Direction; }
        public override double Length() { return StartPoint.DistanceTo(EndPoint); }
        public override bool IsClosed => false;
        internal override IEnumerable<Point3D> GetBoxPoints() { return new[] { StartPoint, EndPoint }; }

        public override bool ClosestPointTo(Point3D point, out double t)
        {
            var d = Vector3D.Subtract(EndPoint, StartPoint);
            double len = MeshMath.Len(d);
            t = len == 0 ? 0 : Math.Max(0, Math.Min(len, Vector3D.Dot(Vector3D.Subtract(point, StartPoint), d) / len));
            return true;
        }

        public override object Clone()
        {
            var l = (Line)MemberwiseClone();
            l.drawData = new devDept.Graphics.EntityGraphicsData();
            l.StartPoint = (Point3D)StartPoint.Clone();
            l.EndPoint = (Point3D)EndPoint.Clone();
            l.Vertices = null;
            return l;
        }

        public override void TransformBy(Transformation transform)
        {
            StartPoint.TransformBy(transform);
            EndPoint.TransformBy(transform);
            Vertices = null;
        }
    }

    /// <summary>Polyline through its vertices; the parameter runs 0..n-1 across the n vertices.</summary>
    public class LinearPath : CurveEntity
    {
        public LinearPath(params Point3D[] vertices) { Vertices = vertices; }

        private Interval? _domain;
        public override Interval Domain => _domain ?? new Interval(0, Math.Max(0, Vertices.Length - 1));
        internal override void SetDomain(double t0, double t1) { _domain = new Interval(t0, t1); }

        public override Point3D PointAt(double t)
        {
            if (Vertices.Length == 0) return new Point3D(0, 0, 0);
            if (Vertices.Length == 1) return (Point3D)Vertices[0].Clone();
            t = Math.Max(0, Math.Min(Vertices.Length - 1, t));
            int i = Math.Min((int)Math.Floor(t), Vertices.Length - 2);
            return MeshMath.Lerp(Vertices[i], Vertices[i + 1], t - i);
        }

        internal override IEnumerable<Point3D> GetBoxPoints() { return Vertices; }

        /// <summary>The points are the polyline itself, so Regen leaves them.</summary>
        public override void Regen(double chordalErr) { RegenMode = regenType.CompileOnly; }
    }

    public class Circle : CurveEntity
    {
        public Circle(Plane plane, double radius) : this(plane, plane.Origin, radius) { }

        public Circle(Plane plane, Point3D center, double radius)
        {
            var p = (Plane)plane.Clone();
            p.Origin = (Point3D)center.Clone();
            Plane = p;
            Radius = radius;
        }

        public Plane Plane { get; set; }
        public double Radius { get; set; }
        public Point3D Center { get { return Plane.Origin; } set { Plane.Origin = value; } }

        public override Interval Domain => new Interval(0, 2 * Math.PI);
        /// <summary>
        /// With this empty body, SubCurve on a Circle returns the whole circle. Eyeshot's
        /// Circle.SubCurve gives only the part between the two parameters.
        /// </summary>
        internal override void SetDomain(double t0, double t1) { }

        public override Point3D PointAt(double t)
        {
            var o = Plane.Origin; var x = Plane.AxisX; var y = Plane.AxisY;
            double c = Radius * Math.Cos(t), s = Radius * Math.Sin(t);
            return new Point3D(o.X + x.X * c + y.X * s, o.Y + x.Y * c + y.Y * s, o.Z + x.Z * c + y.Z * s);
        }

        public override Vector3D TangentAt(double t)
        {
            var x = Plane.AxisX; var y = Plane.AxisY;
            return MeshMath.Unit(new Vector3D(-x.X * Math.Sin(t) + y.X * Math.Cos(t), -x.Y * Math.Sin(t) + y.Y * Math.Cos(t), -x.Z * Math.Sin(t) + y.Z * Math.Cos(t)));
        }

        public override Vector3D NormalAt(double t) { return MeshMath.Unit(Vector3D.Subtract(Center, PointAt(t))); }

        public override double Length() { return Radius * Math.Abs(Domain.t1 - Domain.t0); }
        public override bool IsClosed => true;

        public override bool ClosestPointTo(Point3D point, out double t)
        {
            var v = Vector3D.Subtract(point, Center);
            double a = Math.Atan2(Vector3D.Dot(v, Plane.AxisY), Vector3D.Dot(v, Plane.AxisX));
            t = ClampAngle(a);
            return true;
        }

        /// <summary>The angle moved into the domain (or to the nearer end of it).</summary>
        internal virtual double ClampAngle(double a)
        {
            while (a < 0) a += 2 * Math.PI;
            while (a >= 2 * Math.PI) a -= 2 * Math.PI;
            return a;
        }

        internal override IEnumerable<Point3D> GetBoxPoints() { return Sample(1e-3); }

        private Point3D[] Sample(double tol)
        {
            var d = Domain;
            double r = Math.Max(Radius, 1e-12);
            double step = tol >= r ? Math.PI / 4 : 2 * Math.Acos(1 - tol / r);
            int n = Math.Max(8, Math.Min(720, (int)Math.Ceiling(Math.Abs(d.t1 - d.t0) / Math.Max(step, 1e-6))));
            var pts = new Point3D[n + 1];
            for (int i = 0; i <= n; i++) pts[i] = PointAt(d.t0 + (d.t1 - d.t0) * i / n);
            return pts;
        }

        public override object Clone()
        {
            var c = (Circle)MemberwiseClone();
            c.drawData = new devDept.Graphics.EntityGraphicsData();
            c.Plane = (Plane)Plane.Clone();
            c.Vertices = null;
            return c;
        }

        public override void TransformBy(Transformation transform)
        {
            var edge = PointAt(0);
            edge.TransformBy(transform);
            Plane.TransformBy(transform);
            Radius = edge.DistanceTo(Plane.Origin);
            Vertices = null;
        }
    }

    /// <summary>Arc of a circle; the domain is the angle range in the arc's plane.</summary>
    public class Arc : Circle
    {
        private double _start, _end;

        public Arc(Point3D center, double radius, double startAngleInRadians, double endAngleInRadians)
            : this(Plane.XY, center, radius, startAngleInRadians, endAngleInRadians) { }

        public Arc(Plane plane, Point3D center, double radius, double startAngleInRadians, double endAngleInRadians)
            : base(plane, center, radius)
        {
            _start = startAngleInRadians;
            _end = endAngleInRadians;
            while (_end < _start) _end += 2 * Math.PI;
        }

        /// <summary>Arc about center from start to end (the shorter way, in the plane the three points span).</summary>
        public Arc(Point3D center, Point3D start, Point3D end)
            : base(ArcPlane(center, start, end), center, start.DistanceTo(center))
        {
            _start = 0;
            var v = Vector3D.Subtract(end, center);
            _end = Math.Atan2(Vector3D.Dot(v, Plane.AxisY), Vector3D.Dot(v, Plane.AxisX));
            if (_end < 0) _end += 2 * Math.PI;
        }

        private static Plane ArcPlane(Point3D center, Point3D start, Point3D end)
        {
            var x = MeshMath.Unit(Vector3D.Subtract(start, center));
            var n = Vector3D.Cross(Vector3D.Subtract(start, center), Vector3D.Subtract(end, center));
            if (MeshMath.Len(n) < 1e-15) n = x.FindAnyPerpendicular();
            var y = MeshMath.Unit(Vector3D.Cross(n, x));
            return new Plane(center, x, y);
        }

        public override Interval Domain => new Interval(_start, _end);
        internal override void SetDomain(double t0, double t1) { _start = t0; _end = t1; }
        public override bool IsClosed => Math.Abs(_end - _start) >= 2 * Math.PI - 1e-12;

        internal override double ClampAngle(double a)
        {
            while (a < _start) a += 2 * Math.PI;
            while (a > _start + 2 * Math.PI) a -= 2 * Math.PI;
            if (a <= _end) return a;
            // Outside the arc: the nearer end.
            double pastEnd = a - _end, beforeStart = _start + 2 * Math.PI - a;
            return pastEnd < beforeStart ? _end : _start;
        }

        public override double Length() { return Radius * Math.Abs(_end - _start); }
    }
}
