/*
 * Builds a gum mesh that fills the spaces around a row of tooth meshes, and keeps that gum in step
 * with later edits and tooth moves. GingivaGeneration runs four private steps in a fixed order.
 * GenerateSideFace cuts side patches and intersection points from each tooth. GenerateMidGum fills
 * each gap between neighbouring teeth. GenerateUpGum builds the upper and lower gum from the front
 * and back gingival bounds. CombineMeshes merges the gum pieces into gingivaCMesh and the side
 * patches into RepairedTooth. CalculateBoundariesForToothAndGingiva, GingivaShadow and
 * GingivaFollowUpdated then work on that shared gingivaCMesh, and the edit region builds side
 * patches straight from tooth meshes and gum intersection points.
 */
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using cymeTo.Core.Extensions;
using cymeTo.Outsource.MeshAlgorithm;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using System.ComponentModel;
namespace cymeTo.StaticGingiva
{
    /// <summary>
    /// Two mesh wrappers named ComputableMesh are in use here: the gum is held as
    /// cymeTo.MeshAlgorithm.ComputableMesh, while teeth, side patches and the unqualified
    /// ComputableMesh calls use the cymeTo.Outsource.MeshAlgorithm one.
    /// </summary>
    public class StaticGingivaWorker
    {
        /// <summary>
        /// Source of the tooth meshes, the side-face and gingival bounds, and the boundary and
        /// follow logic; generation and boundary methods dereference it, so it must be set before
        /// they run.
        /// </summary>
        public ToothModel ToothModel { get; set; }
        private List<cymeTo.Outsource.MeshAlgorithm.ComputableMesh> tooth;
        public List<cymeTo.Outsource.MeshAlgorithm.ComputableMesh> Tooth
        {
            get {
                if (tooth == null) {
                    tooth = new List<Outsource.MeshAlgorithm.ComputableMesh>();
                }
                return tooth; }
            set { tooth = value; }
        }
        private List<cymeTo.Outsource.MeshAlgorithm.ComputableMesh> rightMesh;
        /// <summary>
        /// One right-side patch per tooth, appended by GenerateSideFace in the order of
        /// ToothModel.Tooth, so index i belongs to tooth i.
        /// </summary>
        protected List<Outsource.MeshAlgorithm.ComputableMesh> RightMesh
        {
            get {
                if (rightMesh == null) {
                    rightMesh = new List<Outsource.MeshAlgorithm.ComputableMesh>() ;
                }
                return rightMesh; }
            set { rightMesh = value; }
        }
        private List<cymeTo.Outsource.MeshAlgorithm.ComputableMesh> leftMesh;
        /// <summary>
        /// One left-side patch per tooth, filled alongside RightMesh; CombineMeshes indexes it by
        /// tooth.
        /// </summary>
        protected List<Outsource.MeshAlgorithm.ComputableMesh> LeftMesh
        {
            get {
                if (leftMesh == null) {
                    leftMesh = new List<Outsource.MeshAlgorithm.ComputableMesh>();
                }
                return leftMesh; }
            set { leftMesh = value; }
        }
        /// <summary>
        /// One filler mesh per pair of neighbouring teeth, so n teeth give n-1 entries; it stays
        /// null until GenerateMidGum adds the first one.
        /// </summary>
        private List<Mesh> midMesh;
        private PlanarSurface topSurface;
        /// <summary>
        /// The gum mesh that most public members read or change; it is null until GingivaGeneration
        /// runs or OriginalMesh is assigned.
        /// </summary>
        private cymeTo.MeshAlgorithm.ComputableMesh gingivaCMesh;

        protected List<Mesh> MidMesh {
            get { if (midMesh == null) { midMesh = new List<Mesh>(); }
                return midMesh; }
            set { midMesh = value; }
        }
        /// <summary>
        /// Upper and lower gum merged by GenerateUpGum; CombineMeshes adds it to the mid meshes to
        /// form the full gum.
        /// </summary>
        public Mesh UpMesh { get; set; }
        /// <summary>
        /// Maps a gum vertex to its distance from the nearest tooth boundary within 0.6; it stays
        /// null until GingivaShadow runs.
        /// </summary>
        private Dictionary<Point3D, double> shadowArea;
        public Dictionary<Point3D, double> ShadowArea { get { return shadowArea; } }
        /// <summary>
        /// Each read sets the colour method to byLayer before returning, so callers always get a
        /// layer-coloured mesh; this throws if gingivaCMesh is still null.
        /// </summary>
        public cymeTo.MeshAlgorithm.VBOMesh GingivaMesh { get { gingivaCMesh.VBOMesh.ColorMethod = colorMethodType.byLayer; return gingivaCMesh.VBOMesh; } set { gingivaCMesh.VBOMesh = value; } }
        /// <summary>
        /// Assigning wraps the given mesh in a new gingivaCMesh, so any earlier VBO mesh, edits or
        /// follow state on the old wrapper are dropped.
        /// </summary>
        public Mesh OriginalMesh { get { return gingivaCMesh.Mesh; } set { gingivaCMesh = new cymeTo.MeshAlgorithm.ComputableMesh(value); } }
        /// <summary>
        /// Each read resets the surface to layer colouring with a fixed ARGB colour before handing
        /// it out.
        /// </summary>
        public PlanarSurface GingivaSurface { get { topSurface.ColorMethod = colorMethodType.byLayer;
                topSurface.Color = Color.FromArgb(255,255,150,145);
                return topSurface; } set { topSurface = value; } }
        /// <summary>
        /// Points reported by GumConstruct alongside the top surface; GenerateUpGum overwrites the
        /// list.
        /// </summary>
        public List<Point3D> pSurface = new List<Point3D>();
        /// <summary>
        /// Heights passed to GumConstruct by GingivaGeneration; zMid is the middle level and zUp
        /// the upper one.
        /// </summary>
        private double zMid = 2.5;
        private double zUp = 5.0;


        /// <summary>
        /// Per-tooth intersection points returned by Triangulation; GenerateMidGum pairs the right
        /// list of tooth i+1 with the left list of tooth i.
        /// </summary>
        private List<List<Point3D>> interRightPoints = new List<List<Point3D>>();
        private List<List<Point3D>> interLeftPoints = new List<List<Point3D>>();


        /// <summary>
        /// Teeth merged with their side patches; CombineMeshes appends and never clears, and
        /// CalculateBoundariesForToothAndGingiva reads it back.
        /// </summary>
        private List<Mesh> repairedTooth;
        public List<Mesh> RepairedTooth {
            get {
                if (repairedTooth == null) { repairedTooth = new List<Mesh>(); }
                return repairedTooth; }
            set { repairedTooth = value; }
        }

        /// <summary>
        /// Result of the edit path, keyed by tooth key: the tooth merged with its side patch, or
        /// the tooth mesh unchanged when no gum point lies close enough; Add throws on a repeated
        /// key.
        /// </summary>
        public Dictionary<string, Mesh> newToothPre = new Dictionary<string, Mesh>();
        /// <summary>
        /// Side patch alone for each tooth key that got one, filled together with newToothPre.
        /// </summary>
        public Dictionary<string, Mesh> sideMesh = new Dictionary<string, Mesh>();

        public StaticGingivaWorker() { }

        public StaticGingivaWorker(ToothModel toothModel)
        {
            ToothModel = toothModel;
        }

        public void UpdateVBOMeshToCMesh(cymeTo.MeshAlgorithm.VBOMesh vmesh)
        {
            UpdateVBOMeshToCMesh(vmesh.MyVertices);
        }

        /// <summary>
        /// Copies a flat x,y,z float array back into the gum vertices in place: value i goes to
        /// vertex i / 3, component i % 3; for example index 7 sets the Y of vertex 2.
        /// </summary>
        public void UpdateVBOMeshToCMesh(float[] vertices)
        {
            for (int i = 0; i < vertices.Length; i++)
            {
                // The casts to Point2D reach the X and Y setters of the same vertex object, so the
                // change lands on the shared vertex and nothing is copied.
                int j = i % 3;
                if (j == 0)
                    ((Point2D)gingivaCMesh.Vertices[i / 3]).X = vertices[i];
                else if (j == 1)
                    ((Point2D)gingivaCMesh.Vertices[i / 3]).Y = vertices[i];
                else if (j == 2)
                    gingivaCMesh.Vertices[i / 3].Z = vertices[i];
            }
        }


        /// <summary>
        /// Static form of the same triplet copy, applied to the given mesh in place; the return
        /// value is that same mesh, so the array must not hold more than three values per mesh
        /// vertex.
        /// </summary>
        public static Mesh ConvertVBOMeshVerticesToMesh(float[] vertices, Mesh mesh)
        {
            for (int i = 0; i < vertices.Length; i++)
            {
                int j = i % 3;
                if (j == 0)
                    ((Point2D)mesh.Vertices[i / 3]).X = vertices[i];
                else if (j == 1)
                    ((Point2D)mesh.Vertices[i / 3]).Y = vertices[i];
                else if (j == 2)
                    mesh.Vertices[i / 3].Z = vertices[i];
            }
            return mesh;
        }

        /// <summary>
        /// Builds the whole gum from ToothModel and fills RepairedTooth; the gum direction is +Z or
        /// -Z according to ToothModel.isZAxisPositive.
        /// </summary>
        public void GingivaGeneration()
        {
            List<cymeTo.MeshAlgorithm.ComputableMesh> repairedTooth_cmesh = new List<cymeTo.MeshAlgorithm.ComputableMesh>();
            for (int i = 0; i < RepairedTooth.Count; i++)
                repairedTooth_cmesh.Add(new cymeTo.MeshAlgorithm.ComputableMesh(RepairedTooth[i])) ;

            // The gum grows from the rims towards the side ToothModel found for the jaw.
            Vector3D vec = ToothModel.isZAxisPositive ? Vector3D.AxisZ : -1 * Vector3D.AxisZ;
            // The order is fixed: the mid gum needs the intersection points from the side faces,
            // and CombineMeshes needs the side patches, the mid meshes and UpMesh.
            GenerateSideFace();
            GenerateMidGum(vec);
            GenerateUpGum(vec, zMid, zUp);
            CombineMeshes();
        }

        /// <summary>
        /// Measures, for each tooth boundary loop of vertex indices, how far nearby gum vertices
        /// lie from it, and keeps the smallest distance per vertex in shadowArea.
        /// </summary>
        private void GingivaShadow(List<List<int>> gumBound)
        {
            // Vertices at 0.6 or more from every boundary vertex of a loop end the spread for that
            // loop.
            double thrshold = 0.6;
            List<Dictionary<int, double>> Vertices = new List<Dictionary<int, double>>();
            for (int i = 0; i < gumBound.Count; i++)
            {
                var tmp = new List<int>();
                var dis = new Dictionary<int, int>();
                var dic = new Dictionary<int, double> ();
                // Duplicate indices in a loop are dropped; every boundary vertex starts at
                // distance 0 and is marked visited.
                foreach (var item in gumBound[i])
                {
                    if (!dis.ContainsKey(item))
                    {
                        dis.Add(item, 0);
                        tmp.Add(item);
                        dic.Add(item, 0);
                    }
                }
                var one = new List<int>();
                one.AddRange(tmp);
                var two = new List<int>();
                // Breadth-first growth over gingivaCMesh.point2Points: each new neighbour is
                // marked visited once, and only those nearer than the threshold are recorded and
                // expanded in the next ring, so growth stops when a ring adds nothing.
                do
                {
                    two = new List<int>();
                    foreach (var item in one)
                    {
                        foreach (var point in  gingivaCMesh.point2Points[item])
                        {
                            if (!dis.ContainsKey(point))
                            {
                                dis.Add(point, 0);
                                // Straight-line distance to the closest boundary vertex of this
                                // loop, checked against all of them rather than along the path
                                // taken.
                                double mindis = double.MaxValue;
                                foreach (var bd in tmp)
                                {
                                    double dd = gingivaCMesh.Vertices[bd].DistanceTo(gingivaCMesh.Vertices[point]);
                                    if (dd < mindis) mindis = dd;
                                }
                                if (mindis < thrshold)
                                {
                                    two.Add(point);
                                    dic.Add(point, mindis);
                                }
                            }
                        }
                    }
                    one = two;
                } while (two.Count > 0);
                Vertices.Add(dic);
            }

            // A vertex reached from several loops keeps the smallest value; for example 0.2 from
            // one loop and 0.45 from another gives 0.2.
            var minarea = new Dictionary<int, double>();
            for (int i = 0; i < Vertices.Count; i++)
            {
                foreach (var v in Vertices[i].Keys)
                {
                    if (minarea.ContainsKey(v))
                    {
                        if (minarea[v] > Vertices[i][v])
                            minarea[v] = Vertices[i][v];
                    }
                    else {
                        minarea.Add(v, Vertices[i][v]);
                    }
                }
            }
            // The result is keyed by vertex point instead of index; a point already present as a
            // key keeps its first value.
            shadowArea = new Dictionary<Point3D, double>();
            foreach (var v in minarea.Keys) {
                if (!shadowArea.ContainsKey(gingivaCMesh.Vertices[v]))
                    shadowArea.Add(gingivaCMesh.Vertices[v], minarea[v]);
            }
        }
        
        /// <summary>
        /// Recomputes tooth and gum boundaries from RepairedTooth, then the shadow distances, then
        /// the per-tooth change sets; gingivaCMesh and ToothModel must already be set.
        /// </summary>
        public void CalculateBoundariesForToothAndGingiva(BackgroundWorker bg = null, int percentage = 0)
        {
            var repairedTooth_cmesh = new List<cymeTo.MeshAlgorithm.ComputableMesh>();
            for (int i = 0; i < RepairedTooth.Count; i++)
            {
                repairedTooth_cmesh.Add(new cymeTo.MeshAlgorithm.ComputableMesh(RepairedTooth[i]));
                // percentage is a local counter that grows by 60 per tooth here and by 120 per
                // tooth below; from 0 with two teeth it reports 60, 120, then 240 and 360; a
                // BackgroundWorker that does not report progress throws on ReportProgress.
                if (bg != null) bg.ReportProgress(percentage += 60);
            }
            // ResetBoundaries fills ToothModel.bounds, which GingivaShadow reads next, so this
            // call must come first; 0.00001 is the tolerance passed to it.
            ToothModel.ResetBoundaries(gingivaCMesh, repairedTooth_cmesh, 0.00001);
            this.GingivaShadow(ToothModel.bounds);
            for (int i = 0; i < ToothModel.Tooth.Count; i++)
            {
                ToothModel.FindNeedChange(gingivaCMesh, i);
                if (bg != null) bg.ReportProgress(percentage += 120);
            }
        }


        /// <summary>
        /// Returns a separate Eyeshot Mesh built from new vertex points and new triangles, so
        /// changing it leaves gingivaCMesh untouched.
        /// </summary>
        public Mesh GetNormalMesh()
        {
            Point3D[] vertices = new Point3D[gingivaCMesh.Vertices.Length];
            for(int i = 0; i< gingivaCMesh.Vertices.Length; i++)
            {
                Point3D point = gingivaCMesh.Vertices[i];
                vertices[i] = new Point3D { X = ((Point2D)point).X, Y = ((Point2D)point).Y, Z = point.Z };
            }
            IndexTriangle[] triangles = new IndexTriangle[gingivaCMesh.Triangles.Length];
            for(int i = 0; i < triangles.Length; i++)
            {
                triangles[i] = new IndexTriangle(gingivaCMesh.Triangles[i].V1,
                                                 gingivaCMesh.Triangles[i].V2,
                                                 gingivaCMesh.Triangles[i].V3);
            }
            return new Mesh(vertices, triangles);
        }

        /// <summary>
        /// Returns the live gum wrapper, not a copy; changes made through it affect every member
        /// here.
        /// </summary>
        public cymeTo.MeshAlgorithm.ComputableMesh GetComputableMesh() {
            return gingivaCMesh;
        }

        /// <summary>
        /// Pushes the current gum vertices into its VBO mesh; with no gum yet it does nothing.
        /// </summary>
        public void RefereshGinigva()
        {
            if (gingivaCMesh != null)
            {
                gingivaCMesh.UpdateVBOMesh();
            }
        }

        public void GingivaFollowUpdated(int index, Transformation transformation)
        {
            // The index is folded with C# remainder, so 17 becomes 1 and 20 becomes 4; a negative
            // index stays negative.
            index %= 16;
            ToothModel.Follow(gingivaCMesh, transformation, index);
            // The VBO mesh is refreshed right after the move so that what is drawn matches the
            // changed vertices.
            gingivaCMesh.UpdateVBOMesh();
        }

        /// <summary>
        /// For each tooth, Triangulation cuts the right and left side faces between the tooth and
        /// its side-face bounds and returns their patches and intersection points; all four lists
        /// grow in tooth order and are not cleared first.
        /// </summary>
        private void GenerateSideFace()
        {
            for(int i = 0; i < ToothModel.Tooth.Count; i++)
            {
                var tooth = new cymeTo.Outsource.MeshAlgorithm.ComputableMesh(ToothModel.Tooth[i]);
                List<Point3D> interrPts = new List<Point3D>();
                List<Point3D> interrlPts = new List<Point3D>();
                var side = new Triangulation(tooth, ToothModel.NormalPointToPoint(ToothModel.RightSideFaceBound[i]), ToothModel.NormalPointToPoint(ToothModel.LeftSideFaceBound[i]),
                    out interrPts, out interrlPts);
                LeftMesh.Add(side.LeftMesh);
                RightMesh.Add(side.RightMesh);
                this.interLeftPoints.Add(interrlPts);
                this.interRightPoints.Add(interrPts);
            }
        }

        /// <summary>
        /// For each neighbouring pair, averages the left side-face bound of tooth i and the right
        /// side-face bound of tooth i+1 into one centre point and asks ToothModel.GenMidGum to fill
        /// the gap around it.
        /// </summary>
        private void GenerateMidGum(Vector3D vec)
        {
            for (int i = 0; i < interRightPoints.Count-1; i++)
            {
                Point3D midpoint = new Point3D(0, 0, 0);
                foreach (var point in ToothModel.LeftSideFaceBound[i])
                {
                    midpoint = midpoint + point.Point;
                }
                foreach (var point in ToothModel.RightSideFaceBound[i+1])
                {
                    midpoint = midpoint + point.Point;
                }
                // The sum of all points is divided by their combined count; for example 3 left
                // points and 2 right points give the sum of 5 points divided by 5.
                midpoint /= ToothModel.LeftSideFaceBound[i].Count + ToothModel.RightSideFaceBound[i + 1].Count;
                var midgum = this.ToothModel.GenMidGum(this.interRightPoints[i + 1], this.interLeftPoints[i], midpoint);
                MidMesh.Add(midgum);
            }
        }

        /// <summary>
        /// GumConstruct builds the upper and lower gum between the front and back gingival bounds
        /// along vec at heights zMid and zUp; its top surface and points are kept for
        /// GingivaSurface and pSurface.
        /// </summary>
        private void GenerateUpGum(Vector3D vec, double zMid, double zUp)
        {
            var gum = new GumConstruct(this.ToothModel.FrontGingivalBound, this.ToothModel.BackGingivalBound,vec, zMid, zUp);
            var up_gum = gum.Up_gum;
            var down_gum = gum.Down_gum;

            this.topSurface = gum.topSurface;
            this.pSurface = gum.pSurface;

            ComputableMesh.AvgSA();
            List<ComputableMesh> meshes = new List<ComputableMesh>();
            meshes.Add(up_gum);
            meshes.Add(down_gum);
            // The upper and lower gum are merged into a single mesh and stored as UpMesh.
            UpMesh = ComputableMesh.MergeMesh(meshes.ToArray()).Mesh;
        }

        /// <summary>
        /// Replaces gingivaCMesh with the merge of all mid meshes and UpMesh, then merges each
        /// tooth with its side patches into RepairedTooth.
        /// </summary>
        private void CombineMeshes()
        {
            List<Mesh> gumMeshes = new List<Mesh>();
            gumMeshes.AddRange(midMesh);
            gumMeshes.Add(UpMesh);
            // A new gum wrapper is created, so any VBO mesh set on the previous one is not carried
            // over.
            gingivaCMesh = new cymeTo.MeshAlgorithm.ComputableMesh(ComputableMesh.MergeMesh(gumMeshes.ToArray()).Mesh);
            for (int i = 0; i < this.ToothModel.Tooth.Count; i++)
            {
                // The first and last tooth get only their left patch; every tooth in between gets
                // both its left and its right patch.
                if (i == 0 || i == this.ToothModel.Tooth.Count - 1)
                    RepairedTooth.Add(ComputableMesh.MergeMesh(ToothModel.Tooth[i], leftMesh[i].Mesh).Mesh);
                else
                    RepairedTooth.Add(ComputableMesh.MergeMesh(ToothModel.Tooth[i], leftMesh[i].Mesh, rightMesh[i].Mesh).Mesh);
            }
        }
        #region edit
        /// <summary>
        /// Wraps each tooth mesh with its dictionary key, then builds side patches from the gum
        /// intersection points; results go to newToothPre and sideMesh, so running again with the
        /// same keys throws on Add.
        /// </summary>
        public void InitTooth(Dictionary<string, Mesh> meshes, List<Point3D> gingivaIntersectPoints)
        {
            List<ComputableMesh> tooth = new List<ComputableMesh>();
            foreach (var key in meshes.Keys)
            {
                var mesh = new cymeTo.Outsource.MeshAlgorithm.ComputableMesh(meshes[key]);
                mesh.Key = key;
                tooth.Add(mesh);
            }
            CalcSideMeshes(tooth, null, gingivaIntersectPoints);
        }

        /// <summary>
        /// For each tooth, takes the four gum intersection points nearest its centre and, where
        /// they are close enough, cuts the boundary arcs between pairs of them and closes each arc
        /// with GetherRepair into a side patch.
        /// </summary>
        private void CalcSideMeshes(List<cymeTo.Outsource.MeshAlgorithm.ComputableMesh> tooth, List<cymeTo.Outsource.MeshAlgorithm.LocalAxis> axises, List<Point3D> gingivaIntersectPoints)
        {
            try
            {
                // Removes, in the caller's own list, every point lying within 0.1 of an earlier
                // one; for A, B at 0.05 from A, and C, B is removed and the index steps back so
                // the next point is not skipped.
                for (int i = 1; i < gingivaIntersectPoints.Count; i++) {
                    for (int j = 0; j < i; j++) {
                        if (gingivaIntersectPoints[i].DistanceTo(gingivaIntersectPoints[j]) < 1e-1) {
                            gingivaIntersectPoints.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }
                // Each tooth centre is the mean of its boundary vertices, not of the whole mesh.
                List<Point3D> toothCenters = new List<Point3D>();
                for (int i = 0; i < tooth.Count; i++)
                {
                    Point3D center = new Point3D();
                    for (int j = 0; j < tooth[i].Bound.Length; j++)
                    {
                        center += tooth[i].Vertices[tooth[i].Bound[j]];
                    }
                    center /= tooth[i].Bound.Length;
                    toothCenters.Add(center);
                }
                // Tooth centres are projected onto this fitted plane to build the vectors to the
                // neighbouring teeth.
                Plane fitplane = Utility.FitPlane(toothCenters);
                List<Point3D> points = new List<Point3D>();
                for (int c = 0; c < tooth.Count; c++)
                {
                    int toothId = tooth[c].Key.ToInt32();
                    // Keys are read as integers; ids 5 to 12 and 21 to 28 use a distance limit of
                    // 7, all others 8.
                    int threshold = (toothId > 4 && toothId < 13) || (toothId > 20 && toothId < 29)? 7 : 8;
                    points.Clear();
                    Dictionary<Point3D, int> indexing = new Dictionary<Point3D, int>();
                    for (int i = 0; i < tooth[c].Bound.Length; i++)
                    {
                        points.Add(tooth[c].Vertices[tooth[c].Bound[i]]);
                        // Maps each boundary point to its position in the boundary loop, so
                        // snapped endpoints can be turned into arc ranges; Add throws if two
                        // boundary points are equal keys.
                        indexing.Add(points[i], i);
                    }

                    Dictionary<double, Point3D> sortpoints = new Dictionary<double, Point3D>();
                    List<double> sortedDis = new List<double>();
                    for (int i = 0; i < gingivaIntersectPoints.Count; i++)
                    {
                        double dis = toothCenters[c].DistanceTo(gingivaIntersectPoints[i]);
                        // Points are keyed by distance, so two intersection points at exactly the
                        // same distance make Add throw.
                        sortpoints.Add(dis, gingivaIntersectPoints[i]);
                        sortedDis.Add(dis);
                    }
                    sortedDis.Sort();
                    // Needs at least four intersection points left after the duplicate pass, or
                    // the indexing throws.
                    Point3D[] endpoints = new Point3D[] {
                        sortpoints[sortedDis[0]],
                        sortpoints[ sortedDis[1]],
                        sortpoints[ sortedDis[2]],
                        sortpoints[ sortedDis[3]] };

                    // The vectors only mark whether a tooth has a previous or next neighbour; a
                    // tooth with both is an inner tooth and may get a second arc.
                    Vector3D vec1 = null, vec2 = null;
                    if (c != 0)
                        vec1 = new Vector3D(fitplane.PointAt(fitplane.Project(toothCenters[c - 1])), //toothPrePoint
                                            fitplane.PointAt(fitplane.Project(toothCenters[c]))); //center
                    if (c != tooth.Count - 1)
                        vec2 = new Vector3D(fitplane.PointAt(fitplane.Project(toothCenters[c])),
                                            fitplane.PointAt(fitplane.Project(toothCenters[c + 1])));
                    // The reference is the previous tooth centre, or the next one for the first
                    // tooth, so the list needs at least two teeth.
                    Point3D centerP;
                    if (vec1 != null)
                        centerP = toothCenters[c - 1];
                    else
                        centerP = toothCenters[c + 1];

                    sortpoints.Clear();
                    sortedDis.Clear();
                    List<double> realdis = new List<double>();
                    // The four points are re-keyed by distance to the neighbour centre; only those
                    // within the tooth's limit of its own centre go into sortedDis, while realdis
                    // holds all four own-centre distances.
                    for (int i = 0; i < endpoints.Length; i++) {
                        double dis = endpoints[i].DistanceTo(centerP);
                        sortpoints.Add(dis, 
                            new Point3D(endpoints[i].X, endpoints[i].Y, endpoints[i].Z));
                        double dis1 = endpoints[i].DistanceTo(toothCenters[c]);
                        if (dis1 < threshold)
                            sortedDis.Add(dis);
                        realdis.Add(dis1);
                    }
                    sortedDis.Sort();
                    realdis.Sort();
                    // If even the nearest point is more than 7 from the centre, the tooth is
                    // stored unchanged and gets no side patch.
                    if (realdis[0] > 7)
                    {
                        newToothPre.Add(tooth[c].Key, tooth[c].Mesh);
                        continue;
                    }

                    // Kept points are moved to the front, nearest to the neighbour centre first;
                    // slots past sortedDis.Count keep the earlier order by own-centre distance.
                    for (int i = 0; i < sortedDis.Count; i++)
                        endpoints[i] = sortpoints[sortedDis[i]];
                    List<Point3D> maxpoints = new List<Point3D>();
                    Dictionary<Point3D, Point3D> dics = new Dictionary<Point3D, Point3D>();
                    // Each endpoint is snapped to the boundary vertex nearest to it.
                    for (int j = 0; j < endpoints.Length; j++)
                    {
                        Dictionary<double, Point3D> dic = new Dictionary<double, Point3D>();
                        List<double> dis = new List<double>();
                        for (int i = 0; i < points.Count; i++)
                        {
                            double d = points[i].DistanceTo(endpoints[j]);
                            dic.Add(d, new Point3D(points[i].X, points[i].Y, points[i].Z));
                            dis.Add(d);
                        }
                        dis.Sort();
                        dics.Add(endpoints[j], dic[dis[0]]);
                    }
                    // The arc between the snapped indices is taken inclusive; if their gap is
                    // under half the loop it runs straight from the smaller to the larger, so on a
                    // 100-point loop indices 10 and 30 give 21 points.
                    if (Math.Abs(indexing[dics[endpoints[0]]] - indexing[dics[endpoints[1]]]) < points.Count / 2)
                    {
                        int last = indexing[dics[endpoints[0]]] > indexing[dics[endpoints[1]]] ? indexing[dics[endpoints[0]]] : indexing[dics[endpoints[1]]];
                        for (int i = indexing[dics[endpoints[0]]] < indexing[dics[endpoints[1]]] ? indexing[dics[endpoints[0]]] : indexing[dics[endpoints[1]]]; i < last+1; i++)
                            maxpoints.Add(points[i]);
                    }
                    else
                    {
                        // Otherwise the arc wraps past the loop start: indices 5 and 90 on a
                        // 100-point loop give 90 to 99 and then 0 to 5, 16 points in all.
                        int last = indexing[dics[endpoints[0]]] > indexing[dics[endpoints[1]]] ? indexing[dics[endpoints[0]]] : indexing[dics[endpoints[1]]];
                        int first = indexing[dics[endpoints[0]]] < indexing[dics[endpoints[1]]] ? indexing[dics[endpoints[0]]] : indexing[dics[endpoints[1]]];
                        maxpoints.AddRange(points.GetRange(last, points.Count - last));
                        maxpoints.AddRange(points.GetRange(0, first+1));
                    }

                    List<Point3D> maxpointsty = null;
                    // A second arc from endpoints 2 and 3 is cut only for an inner tooth whose
                    // four points all passed the distance limit.
                    if (vec1 != null && vec2 != null && sortedDis.Count == 4)
                    {
                        maxpointsty = new List<Point3D>();
                        if (Math.Abs(indexing[dics[endpoints[2]]] - indexing[dics[endpoints[3]]]) < points.Count / 2)
                        {
                            int last = indexing[dics[endpoints[2]]] > indexing[dics[endpoints[3]]] ? indexing[dics[endpoints[2]]] : indexing[dics[endpoints[3]]];
                            for (int i = indexing[dics[endpoints[2]]] < indexing[dics[endpoints[3]]] ? indexing[dics[endpoints[2]]] : indexing[dics[endpoints[3]]]; i < last + 1; i++)
                                maxpointsty.Add(points[i]);
                        }
                        else
                        {
                            int last = indexing[dics[endpoints[2]]] > indexing[dics[endpoints[3]]] ? indexing[dics[endpoints[2]]] : indexing[dics[endpoints[3]]];
                            int first = indexing[dics[endpoints[2]]] < indexing[dics[endpoints[3]]] ? indexing[dics[endpoints[2]]] : indexing[dics[endpoints[3]]];
                            maxpointsty.AddRange(points.GetRange(last, points.Count - last));
                            maxpointsty.AddRange(points.GetRange(0, first + 1));
                        }
                    }

                    // The mean of all tooth vertices, passed to GetherRepair along with the arc
                    // points.
                    Point3D middle = new Point3D();
                    for (int i = 0; i < tooth[c].Vertices.Length; i++)
                        middle += tooth[c].Vertices[i];
                    middle /= tooth[c].Vertices.Length;

                    List<Point3D> highPs = new List<Point3D>();
                    ComputableMesh cGapMesh = ComputableMesh.GetherRepair(maxpoints, middle, out highPs);
                    // With fewer than four kept points, or the third nearest point more than 7
                    // away, only the first arc's patch is used; otherwise the second arc's patch
                    // is merged into it.
                    if (sortedDis.Count < 4 || realdis[2] > 7)
                    {
                        sideMesh.Add(tooth[c].Key, cGapMesh.Mesh);
                        ComputableMesh merge = ComputableMesh.MergeMesh(new ComputableMesh[] { cGapMesh, tooth[c] });
                        newToothPre.Add(tooth[c].Key, merge.Mesh);
                    }
                    else
                    {
                        if (maxpointsty != null)
                        {
                            ComputableMesh cGapMeshty = ComputableMesh.GetherRepair(maxpointsty, middle, out highPs);
                            cGapMesh = ComputableMesh.MergeMesh(new List<ComputableMesh>() { cGapMesh, cGapMeshty }.ToArray());
                        }
                        if (cGapMesh != null)
                        {
                            sideMesh.Add(tooth[c].Key, cGapMesh.Mesh);
                            ComputableMesh merge = ComputableMesh.MergeMesh(new ComputableMesh[] { cGapMesh, tooth[c] });
                            newToothPre.Add(tooth[c].Key, merge.Mesh);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same side-patch build, but each tooth's endpoints come from SearchNeighbourFaceEndPoints
        /// on its local axis at rate 0.8, with axises matched to teeth by index.
        /// </summary>
        private void CalcSideMeshes(List<cymeTo.Outsource.MeshAlgorithm.ComputableMesh> tooth, List<cymeTo.Outsource.MeshAlgorithm.LocalAxis> axises)
        {
            try
            {
                var toothCenters = new List<Point3D>();
                for (int i = 0; i < tooth.Count; i++)
                {
                    Point3D center = new Point3D();
                    for (int j = 0; j < tooth[i].Bound.Length; j++)
                    {
                        center += tooth[i].Vertices[tooth[i].Bound[j]];
                    }
                    center /= tooth[i].Bound.Length;
                    toothCenters.Add(center);
                }
                var fitplane = Utility.FitPlane(toothCenters);
                List<Point3D> points = new List<Point3D>();
                for (int c = 0; c < tooth.Count; c++)
                {
                    points.Clear();
                    Dictionary<Point3D, int> indexing = new Dictionary<Point3D, int>();
                    for (int i = 0; i < tooth[c].Bound.Length; i++)
                    {
                        points.Add(tooth[c].Vertices[tooth[c].Bound[i]]);
                        indexing.Add(points[i], i);
                    }
                    Point3D pi = null, pj = null, pm = null, pn = null;
                    var isFound = this.SearchNeighbourFaceEndPoints(tooth[c], axises[c], 0.8, out pi, out pj, out pm, out pn);
                    // A tooth with no endpoints is skipped and gets no entry in newToothPre or
                    // sideMesh.
                    if (!isFound) continue;

                    Vector3D vec1 = null, vec2 = null;
                    if (c != 0)
                        vec1 = new Vector3D(fitplane.PointAt(fitplane.Project(toothCenters[c - 1])), //toothPrePoint
                                            fitplane.PointAt(fitplane.Project(toothCenters[c]))); //center
                    if (c != tooth.Count - 1)
                        vec2 = new Vector3D(fitplane.PointAt(fitplane.Project(toothCenters[c])),
                                            fitplane.PointAt(fitplane.Project(toothCenters[c + 1])));
                    Point3D centerP;
                    if (vec1 != null)
                        centerP = toothCenters[c - 1];
                    else
                        centerP = toothCenters[c + 1];

                    List<double> toothCenterDis = new List<double>();

                    var maxpoints = new List<Point3D>();
                    Point3D[] endpoints = new Point3D[] { pi, pj, pm, pn };
                    Dictionary<Point3D, Point3D> dics = new Dictionary<Point3D, Point3D>();
                    for (int j = 0; j < endpoints.Length; j++)
                    {
                        // Endpoints not found stay null and are left out of the snapping.
                        if (endpoints[j] == null) continue;
                        Dictionary<double, Point3D> dic = new Dictionary<double, Point3D>();
                        List<double> dis = new List<double>();
                        for (int i = 0; i < points.Count; i++)
                        {
                            double d = points[i].DistanceTo(endpoints[j]);
                            dic.Add(d, new Point3D(points[i].X, points[i].Y, points[i].Z));
                            dis.Add(d);
                        }
                        dis.Sort();
                        dics.Add(endpoints[j], dic[dis[0]]);
                    }
                    // The first arc needs both points of the first pair; the second arc needs both
                    // points of the second pair and an inner tooth.
                    if(pi != null && pj != null)
                    {
                        if (Math.Abs(indexing[dics[endpoints[0]]] - indexing[dics[endpoints[1]]]) < points.Count / 2)
                        {
                            int last = indexing[dics[endpoints[0]]] > indexing[dics[endpoints[1]]] ? indexing[dics[endpoints[0]]] : indexing[dics[endpoints[1]]];
                            for (int i = indexing[dics[endpoints[0]]] < indexing[dics[endpoints[1]]] ? indexing[dics[endpoints[0]]] : indexing[dics[endpoints[1]]]; i < last + 1; i++)
                                maxpoints.Add(points[i]);
                        }
                        else
                        {
                            int last = indexing[dics[endpoints[0]]] > indexing[dics[endpoints[1]]] ? indexing[dics[endpoints[0]]] : indexing[dics[endpoints[1]]];
                            int first = indexing[dics[endpoints[0]]] < indexing[dics[endpoints[1]]] ? indexing[dics[endpoints[0]]] : indexing[dics[endpoints[1]]];
                            maxpoints.AddRange(points.GetRange(last, points.Count - last));
                            maxpoints.AddRange(points.GetRange(0, first + 1));
                        }
                    }

                    List<Point3D> maxpointsty = null;
                    if (vec1 != null && vec2 !=null && pm!=null && pn != null)
                    {
                        maxpointsty = new List<Point3D>();
                        if (Math.Abs(indexing[dics[endpoints[2]]] - indexing[dics[endpoints[3]]]) < points.Count / 2)
                        {
                            int last = indexing[dics[endpoints[2]]] > indexing[dics[endpoints[3]]] ? indexing[dics[endpoints[2]]] : indexing[dics[endpoints[3]]];
                            for (int i = indexing[dics[endpoints[2]]] < indexing[dics[endpoints[3]]] ? indexing[dics[endpoints[2]]] : indexing[dics[endpoints[3]]]; i < last + 1; i++)
                                maxpointsty.Add(points[i]);
                        }
                        else
                        {
                            int last = indexing[dics[endpoints[2]]] > indexing[dics[endpoints[3]]] ? indexing[dics[endpoints[2]]] : indexing[dics[endpoints[3]]];
                            int first = indexing[dics[endpoints[2]]] < indexing[dics[endpoints[3]]] ? indexing[dics[endpoints[2]]] : indexing[dics[endpoints[3]]];
                            maxpointsty.AddRange(points.GetRange(last, points.Count - last));
                            maxpointsty.AddRange(points.GetRange(0, first + 1));
                        }
                    }

                    Point3D middle = new Point3D();
                    for (int i = 0; i < tooth[c].Vertices.Length; i++)
                        middle += tooth[c].Vertices[i];
                    middle /= tooth[c].Vertices.Length;

                    ComputableMesh cGapMesh = null;


                    var highPs = new List<Point3D>();
                    cGapMesh = ComputableMesh.GetherRepair(maxpoints, middle, out highPs);
                    if (maxpointsty != null)
                    {
                        ComputableMesh cGapMeshty = ComputableMesh.GetherRepair(maxpointsty, middle, out highPs);
                        cGapMesh = ComputableMesh.MergeMesh(new List<ComputableMesh>() { cGapMesh, cGapMeshty }.ToArray());
                    }
                    if (cGapMesh != null)
                    {
                        sideMesh.Add(tooth[c].Key, cGapMesh.Mesh);
                        ComputableMesh merge = ComputableMesh.MergeMesh(new ComputableMesh[] { cGapMesh, tooth[c] });
                        newToothPre.Add(tooth[c].Key, merge.Mesh);
                    }
                    

                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Finds, on each side of the axis X plane, the boundary run that rises highest along the Z
        /// axis and returns the points where that run drops back to the Z threshold: p1 and p2 on
        /// the positive side, p3 and p4 on the negative side.
        /// </summary>
        public bool SearchNeighbourFaceEndPoints(ComputableMesh cmesh, LocalAxis axis,double rate, out Point3D p1, out Point3D p2, out Point3D p3, out Point3D p4) {
            p1 = null;
            p2 = null;
            p3 = null;
            p4 = null;
            if (cmesh == null || axis == null) return false;
            Plane xPlane = new Plane(axis.Origin, axis.xAxis);
            Plane zPlane = new Plane(axis.Origin, axis.zAxis);
            double mindis = double.MaxValue;
            double maxdis = double.MinValue;
            List<Point3D> points = new List<Point3D>();
            for (int i = 0; i < cmesh.Bound.Length; i++)
                points.Add(cmesh.Vertices[cmesh.Bound[i]]);
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].DistanceTo(zPlane) < mindis)
                    mindis = points[i].DistanceTo(zPlane);
                if (points[i].DistanceTo(zPlane) > maxdis)
                    maxdis = points[i].DistanceTo(zPlane);
            }
            // The threshold sits (1 - rate) of the way up the Z-plane distance range; with min 1,
            // max 11 and rate 0.8 it is 1 + 10 * 0.2 = 3.
            double zThreshold = mindis + (maxdis - mindis) * (1 - rate);
            int resPid = -1;
            double resPzdis = double.MinValue;
            for (int i = 0; i < points.Count; i++)
            {
                // The distance to the X plane is used as a signed value, which splits the boundary
                // into two sides.
                if (points[i].DistanceTo(xPlane) > 0) {
                    // The bar is the higher of the best height so far and the threshold, so the
                    // search keeps the highest point above the threshold on this side.
                    if (points[i].DistanceTo(zPlane) > (resPzdis >= zThreshold ? resPzdis : zThreshold))
                    {
                        resPzdis = points[i].DistanceTo(zPlane);
                        resPid = i;
                    }
                }
            }
            if(resPid != -1)
            {
                // From the peak the walk goes forward until a point is at or below the threshold
                // or leaves the side; that point is p1, and the backward walk gives p2.
                int j = resPid;
                while (points[j].DistanceTo(zPlane) > zThreshold && points[j].DistanceTo(xPlane) > 0)
                {
                    j = (j + 1) % points.Count;
                }
                p1 = points[j];
                int s = resPid;
                while (points[s].DistanceTo(zPlane) > zThreshold&& points[s].DistanceTo(xPlane) > 0)
                {
                    // Stepping back from index 0 wraps to the last boundary index.
                    s = s - 1 + (s - 1 < 0 ? points.Count : 0);
                }
                p2 = points[s];
            }
            // The same search is repeated on the negative side of the X plane for p3 and p4.
            resPid = -1;
            resPzdis = double.MinValue;
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].DistanceTo(xPlane) < 0)
                {
                    if (points[i].DistanceTo(zPlane) > (resPzdis >= zThreshold ? resPzdis : zThreshold))
                    {
                        resPzdis = points[i].DistanceTo(zPlane);
                        resPid = i;
                    }
                }
            }
            if (resPid != -1)
            {
                int j = resPid;
                while (points[j].DistanceTo(zPlane) > zThreshold && points[j].DistanceTo(xPlane) < 0)
                {
                    j = (j + 1) % points.Count;
                }
                p3 = points[j];
                int s = resPid;
                while (points[s].DistanceTo(zPlane) > zThreshold && points[s].DistanceTo(xPlane) < 0)
                {
                    s = s - 1 + (s - 1 < 0 ? points.Count : 0);
                }
                p4 = points[s];
            }
            // The result is false only when both sides lack a complete pair.
            if(p1 == null || p2 == null)
                if(p3 == null || p4 == null)
                    return false;
            return true;
        }

        #endregion
    }
}
