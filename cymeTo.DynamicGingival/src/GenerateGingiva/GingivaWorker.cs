/*
 * Builds one jaw's gum surface from per-tooth margin points. Generate keeps one lingual and one
 * buccal point per tooth, stored in that tooth's local frame, and fits a base plane if none is
 * set. BuildSurface then lofts, across the arch, a surface through lingual base, lingual margin,
 * buccal margin and buccal base, plus a flat cover between the two bases. A GenerateSurfaceGingiva
 * call must come first, because it fills localMargins and lastAxes. UpdateSurfaceGingiva and
 * UpdateGingiva then map the stored local points through new or transformed axes to rebuild the
 * surface as teeth move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Core;
using cyleLio.Core.Model;
using cymeTo.MethodAlgorithm;

namespace cymeTo.DynamicGingival.GenerateGingiva
{
    /// <summary>
    /// 曲面牙龈生成器（每颌一个）：沿牙弓逐牙取龈缘的舌侧点与颊侧点，向底面(plane)延伸，
    /// 生成牙龈曲面(舌侧底-舌侧龈缘-颊侧龈缘-颊侧底)及其底盖。龈缘点按牙齿局部坐标保存，牙齿移动后据此重建。
    /// </summary>
    public class GingivaWorker
    {
        /// <summary>
        /// 牙龈底面；为空时由龈缘点拟合
        /// </summary>
        public Plane plane;

        /// <summary>
        /// Set by the constructor, then replaced by the type passed to Generate; it is stamped onto
        /// each surface and cover that is built.
        /// </summary>
        private DentalType dentalType;
        // 每颗牙的龈缘点（舌侧、颊侧），以牙齿局部坐标(x,y,z)保存
        private List<Point3D[]> localMargins = new List<Point3D[]>();
        /// <summary>
        /// Index-aligned with localMargins: the frame each tooth's margin points are currently
        /// placed with. UpdateGingiva moves single entries.
        /// </summary>
        private List<LocalAxis> lastAxes = new List<LocalAxis>();

        public GingivaWorker(bool isUpper)
        {
            this.dentalType = isUpper ? DentalType.Maxillary : DentalType.Mandibulary;
        }

        public bool PlaneIsNull()
        {
            return plane == null;
        }

        /// <summary>
        /// 每个牙齿曲面取其 V 向起始边（龈侧边）上的点
        /// </summary>
        public List<List<Point3D>> GetSelectedPoints(List<Surface> surfaceTooth, List<Mesh> mesh, List<LocalAxis> axis, List<int> index)
        {
            // Sixteen intervals give seventeen points per surface, from t0 to t1 inclusive.
            const int count = 16;
            var result = new List<List<Point3D>>();
            foreach (var surface in surfaceTooth)
            {
                var points = new List<Point3D>();
                for (int i = 0; i <= count; i++)
                {
                    // U steps evenly along the domain, e.g. a domain of [0,2] at i = 4 gives u =
                    // 0.5; V stays at its start.
                    points.Add(surface.PointAt(surface.DomainU.t0 + (surface.DomainU.t1 - surface.DomainU.t0) * i / count, surface.DomainV.t0));
                }
                result.Add(points);
            }
            return result;
        }

        /// <summary>
        /// 由每颗牙的交线点（缺时取所选点）生成牙龈曲面
        /// </summary>
        public GingivaSurface GenerateSurfaceGingiva(DentalType dentalType, List<Mesh> mesh, List<LocalAxis> axis, List<List<Point3D>> boundPoints, List<ToothBase> teeth, List<List<Point3D>> selectedPoints, GingivaDirection direction)
        {
            var margins = new List<List<Point3D>>();
            for (int i = 0; i < mesh.Count; i++)
            {
                // Intersection points win; the selected points are used only when a tooth has
                // none. A tooth left with an empty list gets no margin in Generate.
                List<Point3D> points = i < boundPoints.Count ? boundPoints[i] : null;
                if ((points == null || points.Count == 0) && selectedPoints != null && i < selectedPoints.Count)
                    points = selectedPoints[i];
                margins.Add(points ?? new List<Point3D>());
            }
            return Generate(dentalType, axis, margins);
        }

        /// <summary>
        /// 由每颗牙网格上的交线点索引生成牙龈曲面
        /// </summary>
        public GingivaSurface GenerateSurfaceGingiva(DentalType dentalType, List<Mesh> mesh, List<LocalAxis> axis, List<List<int>> indexSet, List<ToothBase> teeth, GingivaDirection direction)
        {
            var margins = new List<List<Point3D>>();
            for (int i = 0; i < mesh.Count; i++)
            {
                var indices = i < indexSet.Count && indexSet[i] != null ? indexSet[i] : new List<int>();
                // Indices outside the mesh's vertex array are dropped, so a tooth with only bad
                // indices ends up with no margin.
                margins.Add(indices.Where(k => k >= 0 && k < mesh[i].Vertices.Length).Select(k => mesh[i].Vertices[k]).ToList());
            }
            return Generate(dentalType, axis, margins);
        }

        /// <summary>
        /// 牙齿移动后按新的局部坐标重建牙龈曲面
        /// </summary>
        public GingivaSurface UpdateSurfaceGingiva(int toothIndex, List<Mesh> mesh, List<LocalAxis> axis)
        {
            // Returns null if nothing has been generated yet or if the tooth count no longer
            // matches the stored margins.
            if (localMargins.Count == 0 || localMargins.Count != axis.Count)
                return null;
            lastAxes = axis.Select(a => (LocalAxis)a.Clone()).ToList();
            return BuildSurface(WorldMargins(axis));
        }

        /// <summary>
        /// 第 toothIndex 颗牙按 trans 移动：移动其龈缘点并就地更新曲面的控制点。
        /// lastPoints 收到移动前的龈缘点，inter 为移动后的龈缘点。
        /// </summary>
        public void UpdateGingiva(Surface surface, int toothIndex, Mesh tooth, Transformation trans, List<Point3D> lastPoints, out List<Point3D> inter)
        {
            inter = new List<Point3D>();
            // An out-of-range index, or a tooth without margin points, returns with inter empty
            // and the surface unchanged.
            if (toothIndex < 0 || toothIndex >= lastAxes.Count)
                return;
            var axis = lastAxes[toothIndex];
            if (localMargins[toothIndex] == null)
                return;
            // With first = toothIndex, WorldMargins maps only this tooth's two points through its
            // old frame; [0] is that tooth.
            lastPoints?.AddRange(WorldMargins(new List<LocalAxis> { axis }, toothIndex)[0]);
            Point3D o = trans * axis.O;
            // Moving the frame's origin and axes with trans makes the stored local points follow
            // the tooth rigidly.
            var moved = new LocalAxis(o, trans * axis.xAxis, trans * axis.yAxis, trans * axis.zAxis);
            lastAxes[toothIndex] = moved;
            inter.AddRange(WorldMargins(new List<LocalAxis> { moved }, toothIndex)[0]);
            // Only positions change, so the rebuild has the same number of rows and the surface's
            // existing knots still fit the copied control points.
            var rebuilt = BuildSurface(WorldMargins(lastAxes));
            if (rebuilt != null && surface != null)
                surface.ControlPoints = rebuilt.ControlPoints;
        }

        /// <summary>
        /// 每颗牙近远中宽度（沿局部 y 轴的网格范围），供牙龈贴图
        /// </summary>
        public List<double> GetLengths(List<Mesh> mesh, List<LocalAxis> axis, List<ToothBase> teeth)
        {
            var result = new List<double>();
            for (int i = 0; i < mesh.Count && i < axis.Count; i++)
            {
                var y = Unit(axis[i].yAxis);
                var d = mesh[i].Vertices.Select(v => Vector3D.Dot(new Vector3D(axis[i].O, v), y)).ToList();
                // Width is the spread of the projections on unit y, e.g. projections from -4.1 to
                // 3.9 give 8.0; a mesh with no vertices gives 0.
                result.Add(d.Count == 0 ? 0 : d.Max() - d.Min());
            }
            return result;
        }

        private GingivaSurface Generate(DentalType dentalType, List<LocalAxis> axis, List<List<Point3D>> margins)
        {
            // Earlier margins and axes are discarded, but plane is kept, so a later generation
            // reuses the first base plane.
            this.dentalType = dentalType;
            localMargins = new List<Point3D[]>();
            lastAxes = new List<LocalAxis>();
            for (int i = 0; i < axis.Count && i < margins.Count; i++)
            {
                var a = axis[i];
                lastAxes.Add((LocalAxis)a.Clone());
                if (margins[i].Count == 0)
                {
                    // A null placeholder keeps localMargins aligned with lastAxes and the tooth
                    // order.
                    localMargins.Add(null);
                    continue;
                }
                var x = Unit(a.xAxis);
                // 舌侧点：沿颊向(x)最小；颊侧点：沿颊向最大
                var sorted = margins[i].OrderBy(p => Vector3D.Dot(new Vector3D(a.O, p), x)).ToList();
                // After sorting by projection on the buccal axis, the first point is the most
                // lingual and the last the most buccal; with a single point, both are the same
                // point.
                var lingual = sorted[0];
                var buccal = sorted[sorted.Count - 1];
                localMargins.Add(new[] { ToLocal(a, lingual), ToLocal(a, buccal) });
            }
            // Fewer than two teeth with margins give no surface; the state above has already been
            // replaced.
            if (localMargins.Count(m => m != null) < 2)
                return null;
            if (plane == null)
                plane = FitBasePlane(axis, margins.SelectMany(m => m).ToList());
            return BuildSurface(WorldMargins(lastAxes));
        }

        private List<Point3D[]> WorldMargins(List<LocalAxis> axes, int first = 0)
        {
            var result = new List<Point3D[]>();
            for (int i = 0; i < axes.Count; i++)
            {
                var a = axes[i];
                result.Add(localMargins[first + i]?.Select(p => ToWorld(a, p)).ToArray());
            }
            return result;
        }

        private GingivaSurface BuildSurface(List<Point3D[]> margins)
        {
            margins = margins.Where(m => m != null).ToList();
            int n = margins.Count;
            if (n < 2 || plane == null)
                return null;
            var grid = new Point3D[n, 4];
            var cover = new Point3D[n, 2];
            for (int i = 0; i < n; i++)
            {
                // Project gives the point's coordinates in the plane, and PointAt turns them back
                // into 3D, giving the margin point's foot on the base.
                grid[i, 0] = plane.PointAt(plane.Project(margins[i][0]));
                grid[i, 1] = margins[i][0];
                grid[i, 2] = margins[i][1];
                grid[i, 3] = plane.PointAt(plane.Project(margins[i][1]));
                cover[i, 0] = grid[i, 0];
                cover[i, 1] = grid[i, 3];
            }
            // Cubic along the arch when there are enough teeth: two teeth give degree 1, three
            // give degree 2.
            int degreeU = Math.Min(3, n - 1);
            var knotsU = ClampedKnots(n, degreeU);
            var surface = new GingivaSurface(new Surface(degreeU, knotsU, 1, ClampedKnots(4, 1), grid), dentalType);
            // The cover uses the same U degree and knots, with a straight span from lingual base
            // to buccal base; the knots are cloned so the two surfaces do not share one array.
            surface.Cover = new GingivaCover(new Surface(degreeU, (double[])knotsU.Clone(), 1, ClampedKnots(2, 1), cover), dentalType);
            return surface;
        }

        /// <summary>
        /// 底面：龈缘点的拟合平面，法向朝牙根方向(-z 平均)，移出龈缘 3 个单位
        /// </summary>
        private static Plane FitBasePlane(List<LocalAxis> axis, List<Point3D> points)
        {
            var rZ = new Vector3D();
            foreach (var a in axis)
                rZ += Unit(a.zAxis) * -1;
            rZ.Normalize();
            Plane fit = Utility.FitPlane(points);
            // The fitted normal is flipped when it is more than 90 degrees from that direction, so
            // it points rootward.
            if (Vector3D.AngleBetween(rZ, fit.AxisZ) > Math.PI / 2)
                fit.Flip();
            double max = points.Max(p => p.DistanceTo(fit));
            // Shifts the plane along its normal by the largest point distance, not below zero,
            // plus 3; for example, a largest distance of 2.5 gives a shift of 5.5.
            fit.Translate(fit.AxisZ * (Math.Max(0, max) + 3));
            return fit;
        }

        /// <summary>
        /// Clamped uniform knots: count 5 and degree 3 give 0,0,0,0,0.5,1,1,1,1; count 4 and degree
        /// 1 give 0,0,1/3,2/3,1,1.
        /// </summary>
        public static double[] ClampedKnots(int count, int degree)
        {
            var knots = new double[count + degree + 1];
            int inner = count - degree;
            for (int i = 0; i < knots.Length; i++)
                knots[i] = i <= degree ? 0 : i >= count ? 1 : (double)(i - degree) / inner;
            return knots;
        }

        private static Vector3D Unit(Vector3D v)
        {
            var u = new Vector3D(v.X, v.Y, v.Z);
            u.Normalize();
            return u;
        }

        private static Point3D ToLocal(LocalAxis a, Point3D p)
        {
            var d = new Vector3D(a.O, p);
            // The coordinates are projections on the normalised axes; ToWorld undoes them exactly
            // only when the three axes are mutually perpendicular.
            return new Point3D(Vector3D.Dot(d, Unit(a.xAxis)), Vector3D.Dot(d, Unit(a.yAxis)), Vector3D.Dot(d, Unit(a.zAxis)));
        }

        private static Point3D ToWorld(LocalAxis a, Point3D p)
        {
            return a.O + Unit(a.xAxis) * p.X + Unit(a.yAxis) * p.Y + Unit(a.zAxis) * p.Z;
        }
    }
}
