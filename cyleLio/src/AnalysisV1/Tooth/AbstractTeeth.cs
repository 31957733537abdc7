/*
 * Builds a triangle surface over a tooth mesh from a dome-shaped grid of sample points. Mnteeth
 * hands the mesh to GetGridPoints, which derives two planes from the local axis and the lowest
 * vertex along zAxis. GetBoundBoxPts lays out 21 rows of 21 points over the vertex centroid, and
 * SearchGridPoints with FindMeshPoint replaces each point with a mesh vertex lying in nearly the
 * same direction from a point derived from cer. Rows keep only their non-null points, and
 * CreamMesh stitches consecutive rows into triangle strips. A null can come back at several
 * stages, and GetBoundBoxPts may write the mesh's Bound as a side effect.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Core.Model;
using cymeTo.Algorithm3D.Model;
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyleLio.AnalysisV1.Tooth
{
    public class AbstractTeeth
    {
        /// <summary>
        /// Returns null when the grid cannot be built or fewer than two rows survive, because
        /// CreamMesh rejects anything under two rows.
        /// </summary>
        public static Mesh Mnteeth(ComputableMesh mesh, LocalAxis axis, Point3D start, Point3D cer, ToothBase toothBase)
        {
            return CreamMesh(GetGridPoints(mesh, axis, start, cer, toothBase));
        }

        /// <summary>
        /// Each row of the result has all nulls removed and holds at least col points; the list
        /// itself can be empty.
        /// </summary>
        private static List<List<Point3D>> GetGridPoints(ComputableMesh primary_lower_teeth, LocalAxis local_axis, Point3D start_point, Point3D cer_point, ToothBase tooth_base)
        {
            if (start_point == null)
            {
                return null;
            }

            // row sets both the number of grid rows and the points per row; col is the fewest
            // snapped points a row needs to be kept; width is the angle bucket size for
            // SearchGridPoints, in the units AngleBetween returns.
            int row = 21;
            int col = 2;
            double width = 0.3;
            double startPlaneMove = 4.0;
            // The plane is spanned by xAxis and zAxis, so a projected point's Y is its coordinate
            // along zAxis, and the loop finds the lowest vertex in that direction.
            Plane Occlusion = new Plane(local_axis.O, local_axis.xAxis, local_axis.zAxis);
            double minDist2 = double.MaxValue;
            for (int vcnt = 0; vcnt < primary_lower_teeth.Vertices.Length; vcnt++)
            {
                var pt = Occlusion.Project(primary_lower_teeth.Vertices[vcnt]);
                if (pt.Y < minDist2)
                {
                    minDist2 = pt.Y;
                }
            }
            // planePt sits on the zAxis line through O at the lowest vertex's level. For example,
            // if that level is -2, startPlane lies at -6 and endPlane at -3 along zAxis, and both
            // are perpendicular to zAxis.
            var planePt = Occlusion.PointAt(new Point2D(0, minDist2));
            var startPlane = new Plane((planePt - local_axis.zAxis * startPlaneMove), local_axis.xAxis, local_axis.yAxis);
            var endPlane = new Plane((planePt - local_axis.zAxis * (1.0)), local_axis.xAxis, local_axis.yAxis);
            var mesh = primary_lower_teeth;
            int startIndex = -1;
            double minDist1 = double.MaxValue;
            // startIndex stays -1 only when the mesh has no vertices; the early return also keeps
            // later steps from indexing an empty vertex set.
            for (int i = 0; i < mesh.Vertices.Length; i++)
            {
                var dist = start_point.DistanceTo(mesh.Vertices[i]);
                if (minDist1 > dist)
                {
                    minDist1 = dist;
                    startIndex = i;
                }
            }
            if (startIndex == -1)
            {
                return null;
            }
            // Moves startPlane's origin to the foot of the vertex nearest start_point without
            // changing the plane, so later Project calls measure local coordinates from that spot.
            startPlane = new Plane(startPlane.PointAt(startPlane.Project(mesh.Vertices[startIndex])), startPlane.AxisX, startPlane.AxisY);
            List<List<Point3D>> gridPts = GetBoundBoxPts(mesh, startPlane, local_axis, row, tooth_base);
            // Every direction used to snap grid points to the mesh is measured from this
            // projection of cer onto endPlane.
            var endPt = endPlane.PointAt(endPlane.Project(cer_point));
            // gridPts is rewritten in place, and entries whose best vertex is too far off in angle
            // become null.
            SearchGridPoints(mesh, startPlane, endPt, width, ref gridPts);
            List<List<Point3D>> pts = new List<List<Point3D>>();
            // Drops the nulls and discards rows left with fewer than col points, so each row
            // handed to CreamMesh has at least two points.
            for (int i = 0; i < gridPts.Count; i++)
            {
                List<Point3D> pp = new List<Point3D>();
                for (int j = 0; j < gridPts[i].Count; j++)
                {
                    if (gridPts[i][j] != null)
                    {
                        pp.Add(gridPts[i][j]);
                    }
                }
                if (pp != null && pp.Count >= col)
                {
                    pts.Add(pp);
                }
            }
            return pts;
        }

        /// <summary>
        /// Treats each inner list as one row and joins each adjacent pair of rows with a strip of
        /// triangles; rows may differ in length.
        /// </summary>
        public static Mesh CreamMesh(List<List<Point3D>> gridPoints)
        {
            if (gridPoints == null || gridPoints.Count < 2)
            {
                return null;
            }
            List<Point3D> pts = new List<Point3D>();
            // Several grid points can snap to the same mesh vertex, so equal points share one
            // entry and take indices in first-seen order.
            Dictionary<Point3D, int> dict = new Dictionary<Point3D, int>();
            for (int i = 0; i < gridPoints.Count; i++)
            {
                for (int j = 0; j < gridPoints[i].Count; j++)
                {
                    if (!dict.ContainsKey(gridPoints[i][j]))
                    {
                        dict.Add(gridPoints[i][j], dict.Count);
                    }
                }
            }
            // The vertex list is the key sequence, so each point's position in it is expected to
            // match the index stored for it.
            pts = dict.Keys.ToList();
            List<IndexTriangle> tris = new List<IndexTriangle>();
            List<Point3D> start = gridPoints[0];
            List<Point3D> end = new List<Point3D>();
            for (int i = 1; i < gridPoints.Count; i++)
            {
                end = gridPoints[i];
                // Two adjacent rows with fewer than two points each can form no triangle, and the
                // whole mesh is abandoned.
                if (start.Count < 2 && end.Count < 2)
                {
                    return null;
                }
                else if (start.Count < 2)
                {
                    // A single-point row becomes the apex of a fan. For example, one start point
                    // and an end row of 4 points give triangles (s0,e1,e0), (s0,e2,e1) and
                    // (s0,e3,e2).
                    for (int u = 1; u < end.Count; u++)
                    {
                        tris.Add(new IndexTriangle(dict[start[0]], dict[end[u]], dict[end[u - 1]]));
                    }
                }
                else if (end.Count < 2)
                {
                    for (int u = 1; u < end.Count; u++)
                    {
                        tris.Add(new IndexTriangle(dict[start[u]], dict[end[0]], dict[start[u - 1]]));
                    }
                }
                else if (end.Count >= start.Count)
                {
                    // Walks both rows together like a merge, advancing v along the longer row
                    // until it passes u times the length ratio, then closing the step with a
                    // triangle that advances u. For example, 2 start and 4 end points give hwRatio
                    // 2 and the triangles (s0,e1,e0), (s0,e2,e1), (s0,s1,e2) and (s1,e3,e2), which
                    // is start.Count + end.Count - 2 triangles.
                    double hwRatio = (double)end.Count / (double)start.Count;
                    int followIndex = 1;
                    for (int u = 1; u < start.Count + 1; u++)
                    {
                        for (int v = followIndex; v < end.Count + 1; v++)
                        {
                            // Skips the final pair, which would read end[end.Count]; when u <
                            // start.Count, v reaching end.Count always exceeds u*hwRatio and takes
                            // the branch that reads only end[v-1].
                            if (!(v == end.Count && u == start.Count))
                            {
                                if (v <= u * hwRatio)
                                {
                                    tris.Add(new IndexTriangle(dict[start[u - 1]], dict[end[v]], dict[end[v - 1]]));
                                }
                                else
                                {
                                    tris.Add(new IndexTriangle(dict[start[u - 1]], dict[start[u]], dict[end[v - 1]]));
                                    // followIndex resumes the inner walk at the end point where
                                    // the last triangle stopped, so no end segment is used twice.
                                    followIndex = v;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Mirrors the branch above with the roles swapped, for when the start row is
                    // the longer one.
                    double hwRatio = (double)start.Count / (double)end.Count;
                    int followIndex = 1;
                    for (int v = 1; v < end.Count + 1; v++)
                    {
                        for (int u = followIndex; u < start.Count + 1; u++)
                        {
                            if (!(u == start.Count && v == end.Count))
                            {
                                if (u <= v * hwRatio)
                                {
                                    tris.Add(new IndexTriangle(dict[end[v - 1]], dict[start[u - 1]], dict[start[u]]));
                                }
                                else
                                {
                                    tris.Add(new IndexTriangle(dict[end[v]], dict[end[v - 1]], dict[start[u - 1]]));
                                    followIndex = u;
                                    break;
                                }
                            }
                        }
                    }

                }
                start = end;
            }
            return new Mesh(pts, tris);
        }

        /// <summary>
        /// Builds a dome of row by row points sized from the mesh's extents, then moves it onto the
        /// local axis centred on the Bound vertices.
        /// </summary>
        private static List<List<Point3D>> GetBoundBoxPts(ComputableMesh mesh, Plane startPlane, LocalAxis local_axis, int row, ToothBase tooth_base)
        {
            // Writes the bound from the tooth base into the mesh when none is present, so the
            // centroid step below has indices to average.
            if (mesh.Bound == null || mesh.Bound.Length < 1)
            {
                mesh.SetBound(tooth_base.BoundPoints);
            }
            List<List<Point3D>> pts = new List<List<Point3D>>();
            double maxDist = double.MinValue, minDist = double.MaxValue;
            double maxLocalX = double.MinValue, minLocalX = double.MaxValue;
            double maxLocalY = double.MinValue, minLocalY = double.MaxValue;
            for (int vcnt = 0; vcnt < mesh.Vertices.Length; vcnt++)
            {
                // Collects the spread of vertex distances from startPlane and of projected
                // in-plane coordinates; only the spreads are used for sizing.
                var dist = (mesh.Vertices[vcnt]).DistanceTo(startPlane);
                if (maxDist < dist)
                {
                    maxDist = dist;
                }
                if (minDist > dist)
                {
                    minDist = dist;
                }
                var pt = startPlane.Project(mesh.Vertices[vcnt]);
                if (maxLocalX < pt.X)
                {
                    maxLocalX = pt.X;
                }
                if (minLocalX > pt.X)
                {
                    minLocalX = pt.X;
                }
                if (maxLocalY < pt.Y)
                {
                    maxLocalY = pt.Y;
                }
                if (minLocalY > pt.Y)
                {
                    minLocalY = pt.Y;
                }
            }
            // Minimums within CommonMethod.Epslon of zero are snapped to exactly zero before the
            // spreads are taken.
            if (Math.Abs(minDist) < CommonMethod.Epslon)
            {
                minDist = 0;
            }
            if (Math.Abs(minLocalX) < CommonMethod.Epslon)
            {
                minLocalX = 0;
            }
            if (Math.Abs(minLocalY) < CommonMethod.Epslon)
            {
                minLocalY = 0;
            }
            var localLength = (maxLocalY - minLocalY);
            var localWidth = (maxLocalX - minLocalX);
            // The span is the larger of the two in-plane extents and the height is the distance
            // spread, each enlarged by 1.5.
            localLength = localWidth > localLength ? localWidth : localLength;
            localLength *= 1.5;
            var localHeight = (maxDist - minDist) * 1.5;
            List<Point3D> arcPtsStart = new List<Point3D>();
            // Samples a half ellipse with angles stepping from pi to 0. With row 21, point 0 is at
            // (-L/2, ~0), point 10 at (~0, localHeight) and point 20 at (L/2, 0); only the Y
            // values are used later, as row heights.
            for (int i = 0; i < row; i++)
            {
                double x = Math.Cos(Math.PI - Math.PI / (row - 1) * i) * localLength / 2.0;
                double y = Math.Sin(Math.PI - Math.PI / (row - 1) * i) * localHeight;
                arcPtsStart.Add(new Point3D(x, y, 0));
            }
            var transStart = new Transformation();
            for (int i = 0; i < arcPtsStart.Count; i++)
            {
                List<Point3D> arcPts = new List<Point3D>();
                // Row i takes its height from the outer profile, so the end rows are flat and the
                // middle row is tallest.
                localHeight = arcPtsStart[i].Y;
                for (int j = 0; j < row; j++)
                {
                    double x = Math.Cos(Math.PI - Math.PI / (row - 1) * j) * localLength / 2.0;
                    double y = Math.Sin(Math.PI - Math.PI / (row - 1) * j) * localHeight;
                    arcPts.Add(new Point3D(x, y, 0));
                }
                transStart = new Transformation();
                // Rotates the arc a quarter turn about the Y axis through its apex, point row/2,
                // which turns its span from X to Z while keeping its height in Y.
                transStart.Rotation(Math.PI / 2.0, Vector3D.AxisY, arcPts[row / 2]);
                for (int j = 0; j < arcPts.Count; j++)
                {
                    arcPts[j].TransformBy(transStart);
                }
                transStart = new Transformation();
                // Spaces the rows evenly along X from +L/2 at i = 0 through 0 at i = 10 down to
                // -L/2 at i = 20.
                transStart.Translation(new Vector3D(localLength / 2 - (localLength / (row - 1) * i), 0, 0));
                for (int j = 0; j < arcPts.Count; j++)
                {
                    arcPts[j].TransformBy(transStart);
                }
                pts.Add(arcPts);
            }
            // The dome is centred on the mean of the mesh's Bound vertices.
            Point3D center = new Point3D();
            for (int bcnt = 0; bcnt < mesh.Bound.Length; bcnt++)
            {
                center += mesh.Vertices[mesh.Bound[bcnt]];
            }
            center /= mesh.Bound.Length;
            transStart = new Transformation();
            var basePt = new Point3D();
            // Maps the frame made of world X, Z and Y at the origin onto local_axis x, y and z at
            // the centroid, so the dome's height ends up along zAxis and its arc span along yAxis.
            transStart.Rotation(basePt, Vector3D.AxisX, Vector3D.AxisZ, Vector3D.AxisY, center, local_axis.xAxis, local_axis.yAxis, local_axis.zAxis);
            for (int i = 0; i < pts.Count; i++)
            {
                for (int j = 0; j < pts[i].Count; j++)
                {
                    pts[i][j].TransformBy(transStart);
                }
            }
            return pts;
        }

        /// <summary>
        /// Replaces each grid point with the mesh vertex whose direction from end_pt best matches
        /// the point's own direction, or with null. Vertices are first grouped into angle buckets
        /// so each point searches only one bucket.
        /// </summary>
        private static bool SearchGridPoints(ComputableMesh mesh, Plane startPlane, Point3D end_pt, double interval, ref List<List<Point3D>> gridPts)
        {
            bool flag = true;
            // Keys are the angle to startPlane's Z axis and then the angle to its X axis, each
            // rounded down to a multiple of interval.
            Dictionary<double, Dictionary<double, List<int>>> dict = new Dictionary<double, Dictionary<double, List<int>>>();
            for (int vcnt = 0; vcnt < mesh.Vertices.Length; vcnt++)
            {
                var vec = new Vector3D(end_pt, mesh.Vertices[vcnt]);
                vec.Normalize();
                var angle_yoz = Vector3D.AngleBetween(vec, startPlane.AxisZ);
                var angle_xoy = Vector3D.AngleBetween(vec, startPlane.AxisX);
                // For example, with interval 0.3 an angle of 0.95 becomes (int)3.17 * 0.3 = 0.9.
                // Grid points are quantized with the same expression, so equal buckets produce
                // identical keys.
                angle_yoz = (int)(angle_yoz / interval) * interval;
                angle_xoy = (int)(angle_xoy / interval) * interval;
                if (dict.ContainsKey(angle_yoz))
                {
                    if (dict[angle_yoz].ContainsKey(angle_xoy))
                    {
                        dict[angle_yoz][angle_xoy].Add(vcnt);
                    }
                    else
                    {
                        dict[angle_yoz].Add(angle_xoy, new List<int>() { vcnt });
                    }
                }
                else
                {
                    var local = new Dictionary<double, List<int>>();
                    local.Add(angle_xoy, new List<int>() { vcnt });
                    dict.Add(angle_yoz, local);
                }
            }
            for (int gi = 0; gi < gridPts.Count; gi++)
            {
                for (int gj = 0; gj < gridPts[gi].Count; gj++)
                {
                    var ppt = gridPts[gi][gj];
                    var vec = new Vector3D(end_pt, ppt);
                    vec.Normalize();
                    var angle_yoz = Vector3D.AngleBetween(vec, startPlane.AxisZ);
                    var angle_xoy = Vector3D.AngleBetween(vec, startPlane.AxisX);
                    angle_yoz = (int)(angle_yoz / interval) * interval;
                    angle_xoy = (int)(angle_xoy / interval) * interval;
                    // When the exact bucket is missing, the nearest key is used at whichever level
                    // is missing; each inner dictionary is created with one entry, so it is never
                    // empty.
                    if (dict.ContainsKey(angle_yoz))
                    {
                        if (dict[angle_yoz].ContainsKey(angle_xoy))
                        {
                            gridPts[gi][gj] = FindMeshPoint(mesh, dict[angle_yoz][angle_xoy], ppt, end_pt);
                        }
                        else
                        {
                            var min_x = double.MaxValue;
                            var min_index = angle_xoy;
                            foreach (var key in dict[angle_yoz].Keys)
                            {
                                var dist = Math.Abs(key - angle_xoy);
                                if (min_x > dist)
                                {
                                    min_x = dist;
                                    min_index = key;
                                }
                            }
                            gridPts[gi][gj] = FindMeshPoint(mesh, dict[angle_yoz][min_index], ppt, end_pt);
                        }
                    }
                    else
                    {
                        // The mesh has vertices here, because GetGridPoints returns earlier
                        // otherwise, so the outer dictionary is non-empty and this search always
                        // finds a key.
                        var min_y = double.MaxValue;
                        var min_index = angle_yoz;
                        foreach (var key in dict.Keys)
                        {
                            var dist = Math.Abs(key - angle_yoz);
                            if (min_y > dist)
                            {
                                min_y = dist;
                                min_index = key;
                            }
                        }

                        if (dict[min_index].ContainsKey(angle_xoy))
                        {
                            gridPts[gi][gj] = FindMeshPoint(mesh, dict[min_index][angle_xoy], ppt, end_pt);
                        }
                        else
                        {
                            var min_x = double.MaxValue;
                            var min_xindex = angle_xoy;
                            foreach (var key in dict[min_index].Keys)
                            {
                                var dist = Math.Abs(key - angle_xoy);
                                if (min_x > dist)
                                {
                                    min_x = dist;
                                    min_xindex = key;
                                }
                            }
                            gridPts[gi][gj] = FindMeshPoint(mesh, dict[min_index][min_xindex], ppt, end_pt);
                        }
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Returns the bucket vertex whose direction from end_pt makes the smallest angle with the
        /// direction to ppt; the bucket always holds at least one index.
        /// </summary>
        private static Point3D FindMeshPoint(ComputableMesh mesh, List<int> indexs, Point3D ppt, Point3D end_pt)
        {
            int minTempIndex = -1;
            Vector3D startVec = new Vector3D(end_pt, ppt);
            startVec.Normalize();
            double maxDist = double.MaxValue;
            for (int i = 0; i < indexs.Count; i++)
            {
                Vector3D tempVec = new Vector3D(end_pt, mesh.Vertices[indexs[i]]);
                tempVec.Normalize();
                var dist = Vector3D.AngleBetween(startVec, tempVec);
                if (maxDist > dist)
                {
                    maxDist = dist;
                    minTempIndex = indexs[i];
                }
            }
            // A best match more than 0.2 off in angle counts as no hit, and that grid point is
            // dropped later.
            if (maxDist > 0.2)
            {
                return null;
            }
            else
            {
                return mesh.Vertices[minTempIndex];
            }
        }

        private static Point3D FindMeshPoint2(ComputableMesh mesh, List<int> indexs, Point3D ppt, Point3D end_pt)
        {
            Point3D pp = null;
            Vector3D startVec = new Vector3D(end_pt, ppt);
            startVec.Normalize();
            HashSet<IndexTriangle> pairs = new HashSet<IndexTriangle>();
            for (int i = 0; i < indexs.Count; i++)
            {
                for (int j = 0; j < mesh.p2Tri[indexs[i]].Count; j++)
                {
                    var nextInd = mesh.p2Tri[indexs[i]][j];
                    if (!pairs.Contains(nextInd))
                    {
                        pairs.Add(nextInd);
                        var tri = new Triangle(mesh.Vertices[nextInd.V1], mesh.Vertices[nextInd.V2], mesh.Vertices[nextInd.V3]);
                        Plane plane = new Plane(tri.Vertices[0], tri.Vertices[1], tri.Vertices[2]);
                        Utility.LinePlaneIntersection(end_pt, ppt, plane.Equation, out pp);
                        if (pp != null)
                        {
                            if (CommonMethod.IsPointInsideTriangle(tri, pp))
                            {
                                Vector3D cross = new Vector3D(end_pt, pp);
                                cross.Normalize();
                                if (Vector3D.AngleBetween(cross, startVec) <= Math.PI / 2)
                                {
                                    break;
                                }
                                else
                                {
                                    pp = null;
                                }
                            }
                            else
                            {
                                pp = null;
                            }
                        }
                    }
                }
                if (pp != null)
                {
                    break;
                }
            }
            return pp;
        }
    }
}
