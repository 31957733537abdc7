// Stand-in for Eyeshot (devDept.Eyeshot.Entities), a commercial CAD control that no registry serves.
// NURBS surface with its real data; evaluates points and tessellates into a mesh.
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public class Surface : Entity
    {
        protected Surface() { }

        public Surface(int degreeU, double[] knotVectorU, int degreeV, double[] knotVectorV, Point4D[,] controlPoints)
        {
            DegreeU = degreeU; KnotVectorU = knotVectorU;
            DegreeV = degreeV; KnotVectorV = knotVectorV;
            ControlPoints = controlPoints;
        }

        public Surface(int degreeU, double[] knotVectorU, int degreeV, double[] knotVectorV, Point3D[,] controlPoints)
            : this(degreeU, knotVectorU, degreeV, knotVectorV, ToPoint4D(controlPoints)) { }

        public Surface(Surface another) : base(another)
        {
            DegreeU = another.DegreeU; DegreeV = another.DegreeV;
            KnotVectorU = (double[])another.KnotVectorU?.Clone();
            KnotVectorV = (double[])another.KnotVectorV?.Clone();
            ControlPoints = ClonePoints(another.ControlPoints);
            TextureScaleU = another.TextureScaleU; TextureScaleV = another.TextureScaleV;
            TextureOffsetU = another.TextureOffsetU; TextureOffsetV = another.TextureOffsetV;
        }

        public int DegreeU { get; protected set; }
        public int DegreeV { get; protected set; }
        public double[] KnotVectorU { get; protected set; }
        public double[] KnotVectorV { get; protected set; }
        public Point4D[,] ControlPoints { get; set; }
        public double TextureScaleU { get; set; } = 1;
        public double TextureScaleV { get; set; } = 1;
        public double TextureOffsetU { get; set; }
        public double TextureOffsetV { get; set; }

        public Interval DomainU => new Interval(KnotVectorU[DegreeU], KnotVectorU[KnotVectorU.Length - DegreeU - 1]);
        public Interval DomainV => new Interval(KnotVectorV[DegreeV], KnotVectorV[KnotVectorV.Length - DegreeV - 1]);

        private static Point4D[,] ToPoint4D(Point3D[,] pts)
        {
            var r = new Point4D[pts.GetLength(0), pts.GetLength(1)];
            for (int i = 0; i < pts.GetLength(0); i++)
                for (int j = 0; j < pts.GetLength(1); j++)
                    r[i, j] = pts[i, j] as Point4D ?? new Point4D(pts[i, j].X, pts[i, j].Y, pts[i, j].Z, 1);
            return r;
        }

        private static Point4D[,] ClonePoints(Point4D[,] pts)
        {
            if (pts == null) return null;
            var r = new Point4D[pts.GetLength(0), pts.GetLength(1)];
            for (int i = 0; i < pts.GetLength(0); i++)
                for (int j = 0; j < pts.GetLength(1); j++)
                    r[i, j] = (Point4D)pts[i, j]?.Clone();
            return r;
        }

        /// <summary>Surface point at (u, v), rational tensor-product evaluation.</summary>
        public virtual Point3D PointAt(double u, double v)
        {
            int nu = ControlPoints.GetLength(0) - 1, nv = ControlPoints.GetLength(1) - 1;
            u = Math.Max(DomainU.t0, Math.Min(DomainU.t1, u));
            v = Math.Max(DomainV.t0, Math.Min(DomainV.t1, v));
            var bu = Curve.Basis(KnotVectorU, DegreeU, nu, u);
            var bv = Curve.Basis(KnotVectorV, DegreeV, nv, v);
            double x = 0, y = 0, z = 0, w = 0;
            for (int i = 0; i <= nu; i++)
            {
                if (bu[i] == 0) continue;
                for (int j = 0; j <= nv; j++)
                {
                    double b = bu[i] * bv[j];
                    if (b == 0) continue;
                    var p = ControlPoints[i, j];
                    double bw = b * p.W;
                    x += bw * p.X; y += bw * p.Y; z += bw * p.Z; w += bw;
                }
            }
            if (w == 0) w = 1;
            return new Point3D(x / w, y / w, z / w);
        }

        /// <summary>Grid of surface points, count+1 by count+1.</summary>
        internal Point3D[,] Grid(int countU, int countV)
        {
            var g = new Point3D[countU + 1, countV + 1];
            var du = DomainU; var dv = DomainV;
            for (int i = 0; i <= countU; i++)
                for (int j = 0; j <= countV; j++)
                    g[i, j] = PointAt(du.t0 + (du.t1 - du.t0) * i / countU, dv.t0 + (dv.t1 - dv.t0) * j / countV);
            return g;
        }

        private int CountFor(double tol, int dim)
        {
            int n = ControlPoints.GetLength(dim);
            return Math.Max(8, Math.Min(128, n * (tol < 0.05 ? 8 : 4)));
        }

        /// <summary>Tessellates the surface into a mesh.</summary>
        public virtual Mesh ConvertToMesh(double tol = 0.1, Mesh.natureType meshNature = Mesh.natureType.Smooth)
        {
            int cu = CountFor(tol, 0), cv = CountFor(tol, 1);
            var g = Grid(cu, cv);
            var verts = new List<Point3D>();
            for (int i = 0; i <= cu; i++)
                for (int j = 0; j <= cv; j++) verts.Add(g[i, j]);
            var tris = new List<IndexTriangle>();
            for (int i = 0; i < cu; i++)
                for (int j = 0; j < cv; j++)
                {
                    int a = i * (cv + 1) + j, b = a + 1, c = a + cv + 1, d = c + 1;
                    tris.Add(new IndexTriangle(a, c, d));
                    tris.Add(new IndexTriangle(a, d, b));
                }
            var m = new Mesh(verts, tris, meshNature);
            m.CopyCommonPropertiesFrom(this);
            return m;
        }

        /// <summary>Nearest surface point: grid search, then local refinement in u and v.</summary>
        public virtual bool ClosestPointTo(Point3D point, out Point3D closest)
        {
            double u, v;
            ClosestParameters(point, out u, out v);
            closest = PointAt(u, v);
            return true;
        }

        /// <summary>Parameters of the surface point nearest to point.</summary>
        public bool ClosestPointTo(Point3D point, out double u, out double v)
        {
            ClosestParameters(point, out u, out v);
            return true;
        }

        public bool Project(Point3D point, out double u, out double v)
        {
            ClosestParameters(point, out u, out v);
            return true;
        }

        private void ClosestParameters(Point3D p, out double bu, out double bv)
        {
            var du = DomainU; var dv = DomainV;
            const int n = 40;
            double best = double.MaxValue;
            bu = du.t0; bv = dv.t0;
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= n; j++)
                {
                    double u = du.t0 + (du.t1 - du.t0) * i / n, v = dv.t0 + (dv.t1 - dv.t0) * j / n;
                    double d = PointAt(u, v).DistanceTo(p);
                    if (d < best) { best = d; bu = u; bv = v; }
                }
            double su = (du.t1 - du.t0) / n, sv = (dv.t1 - dv.t0) / n;
            for (int it = 0; it < 40; it++)
            {
                bool moved = false;
                foreach (var step in new[] { new[] { su, 0 }, new[] { -su, 0 }, new[] { 0, sv }, new[] { 0, -sv } })
                {
                    double u = Math.Max(du.t0, Math.Min(du.t1, bu + step[0])), v = Math.Max(dv.t0, Math.Min(dv.t1, bv + step[1]));
                    double d = PointAt(u, v).DistanceTo(p);
                    if (d < best) { best = d; bu = u; bv = v; moved = true; }
                }
                if (!moved) { su /= 2; sv /= 2; }
            }
        }

        internal override IEnumerable<Point3D> GetBoxPoints()
        {
            if (ControlPoints == null) return Enumerable.Empty<Point3D>();
            return Grid(16, 16).Cast<Point3D>();
        }

        public override object Clone()
        {
            var s = (Surface)MemberwiseClone();
            s.drawData = new devDept.Graphics.EntityGraphicsData();
            s.KnotVectorU = (double[])KnotVectorU?.Clone();
            s.KnotVectorV = (double[])KnotVectorV?.Clone();
            s.ControlPoints = ClonePoints(ControlPoints);
            return s;
        }

        public override void TransformBy(Transformation transform)
        {
            if (ControlPoints == null) return;
            foreach (var p in ControlPoints) p?.TransformBy(transform);
        }

        /// <summary>Planar surface bounded by a closed curve.</summary>
        public static PlanarSurface CreatePlanar(ICurve boundary)
        {
            return new PlanarSurface(boundary);
        }
    }

    /// <summary>Flat surface bounded by a closed curve, lying in the curve's best-fit plane.</summary>
    public class PlanarSurface : Surface
    {
        public PlanarSurface(ICurve boundary)
        {
            Boundary = boundary;
            var pts = CurveOps.Tessellate(boundary, 0.01, 32);
            Plane = Utility.FitPlane(pts);
            // A bilinear patch over the boundary's extent in the plane keeps Surface's data valid.
            double u0 = double.MaxValue, v0 = double.MaxValue, u1 = double.MinValue, v1 = double.MinValue;
            foreach (var p in pts)
            {
                var uv = Plane.Project(p);
                u0 = Math.Min(u0, uv.X); v0 = Math.Min(v0, uv.Y); u1 = Math.Max(u1, uv.X); v1 = Math.Max(v1, uv.Y);
            }
            DegreeU = 1; DegreeV = 1;
            KnotVectorU = new double[] { 0, 0, 1, 1 };
            KnotVectorV = new double[] { 0, 0, 1, 1 };
            ControlPoints = new Point4D[2, 2];
            for (int i = 0; i < 2; i++)
                for (int j = 0; j < 2; j++)
                    ControlPoints[i, j] = new Point4D(Plane.PointAt(i == 0 ? u0 : u1, j == 0 ? v0 : v1), 1);
        }

        public ICurve Boundary { get; private set; }
        public Plane Plane { get; private set; }

        /// <summary>The region inside the boundary, triangulated.</summary>
        public override Mesh ConvertToMesh(double tol = 0.1, Mesh.natureType meshNature = Mesh.natureType.Smooth)
        {
            var pts = CurveOps.Tessellate(Boundary, tol, 32).ToList();
            if (pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) < 1e-9) pts.RemoveAt(pts.Count - 1);
            var m = UtilityEx.Triangulate(pts, meshNature);
            m.CopyCommonPropertiesFrom(this);
            return m;
        }

        public override object Clone()
        {
            var s = (PlanarSurface)base.Clone();
            s.Plane = (Plane)Plane.Clone();
            s.Boundary = (Boundary as Entity)?.Clone() as ICurve ?? Boundary;
            return s;
        }

        public override void TransformBy(Transformation transform)
        {
            base.TransformBy(transform);
            Plane.TransformBy(transform);
            Boundary?.TransformBy(transform);
        }
    }
}
