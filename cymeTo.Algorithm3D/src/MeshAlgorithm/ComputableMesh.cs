/*
 * Wraps an Eyeshot Mesh with welded vertices, per-vertex adjacency tables, vertex normals and flat
 * GPU buffers, and gathers static mesh algorithms that work on those tables: boundary finding and
 * ordering, breadth-first paths, hole filling, neighbourhood queries, smoothing, trimming,
 * decimation, merging, vertex welding and winding repair. The constructor fixes the setup order:
 * weld vertices, build point2Triangles, derive point2Points from it, then compute normals, the
 * Index2Point3D snapshot, the VBO arrays and the bounding sphere. The topology algorithms index
 * point2Points and point2Triangles by vertex, so they hold only while the triangles are unchanged;
 * trimming, decimation and merging return a new ComputableMesh, while the smoothing methods move
 * vertices in place. Colour is kept in two separate places, the VBO byte buffer and PointRGB
 * vertices, and neither updates the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using System.Collections;

namespace cymeTo.MeshAlgorithm
{
    /// <summary>
    /// 可计算网格
    /// </summary>
    public class ComputableMesh
    {

        /// <summary>
        /// 重构 Mesh 中心
        /// </summary>
        private Point3D center;

        /// <summary>
        /// 重构 Mesh 半径
        /// </summary>
        private double radius;

        /// <summary>
        /// Center and Radius are set only by BoundingSphere in the constructor, so they describe
        /// the vertices as they were at construction; smoothing afterwards leaves them unchanged,
        /// while CalculateCenter recomputes a centroid from the current positions.
        /// </summary>
        public Point3D Center
        {
            get { return center; }
        }
        public double Radius
        {
            get { return radius; }
        }

        /// <summary>
        /// 当前执行的进程名
        /// </summary>
        private static string currentProcessName = null;

        /// <summary>
        /// 网格
        /// </summary>
        private devDept.Eyeshot.Entities.Mesh mesh = null;

        /// <summary>
        /// VBO 网格，用于高效 GPU 绘制
        /// </summary>
        private VBOMesh vboMesh = null;

        /// <summary>
        /// Mesh 最外边界
        /// </summary>
        private List<List<int>> boundaries = null;

        /// <summary>
        /// 非 Mesh 最外边界
        /// </summary>
        private List<List<int>> nonBoundaries = null;

        /// <summary>
        /// UV结点坐标
        /// </summary>
        private Vector2D[] UV = null;

        /// <summary>
        ///  网格点的圆心凸出方向
        /// </summary>
        private Vector3D[] VertexNormals = null;

        /// <summary>
        /// 顶点与索引的对应关系
        /// </summary>
        private Dictionary<int, Point3D> Index2Point3D = null;

        /// <summary>
        /// 与点相邻的三角形序号列表
        /// </summary>
        public List<IndexTriangle>[] point2Triangles = null;

        /// <summary>
        /// 与点相邻的点序号列表
        /// </summary>
        public List<int>[] point2Points = null;

        /// <summary>
        /// 对称网格，镜面为平面
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static ComputableMesh Mirror(ComputableMesh cmesh, Plane plane)
        {
            // Each vertex is reflected: p is its point on the plane, reached through the plane's
            // 2D coordinates, v runs from the vertex to p, and p + v lands as far beyond the plane
            // as the vertex was in front. For a plane through the origin with normal along Z, (1,
            // 2, 3) gives p = (1, 2, 0), v = (0, 0, -3) and the result (1, 2, -3).
            Point3D[] pts = new Point3D[cmesh.Vertices.Length];
            for (int i = 0; i < pts.Length; i++)
            {
                Point3D p = plane.PointAt(plane.Project(cmesh.Vertices[i]));
                Vector3D v = new Vector3D(cmesh.Vertices[i], p);
                pts[i] = p + v;
            }

            IndexTriangle[] tris = new IndexTriangle[cmesh.Triangles.Length];
            for (int i = 0; i < tris.Length; i++)
            {
                // A reflection reverses handedness, so V2 and V3 are swapped to keep each mirrored
                // face wound the same way relative to its shape as the source face; without the
                // swap the copy's normals would point to the opposite side from the source's.
                tris[i] = new IndexTriangle(cmesh.Triangles[i].V1, cmesh.Triangles[i].V3, cmesh.Triangles[i].V2);
            }

            // The result goes through the constructor, so it gets its own welded vertices,
            // adjacency tables, normals and VBO arrays; the source mesh isn't changed.
            return new ComputableMesh(new devDept.Eyeshot.Entities.Mesh(pts, tris));
        }

        /// <summary>
        /// 三角形网格
        /// </summary>
        public devDept.Eyeshot.Entities.Mesh Mesh { get { return this.mesh; } set { this.mesh = value; } }
        /// <summary>
        /// VBO格式的数据集合
        /// </summary>
        public VBOMesh VBOMesh { get { return this.vboMesh; } set { this.vboMesh = value; } }
        /// <summary>
        /// 数据点集合
        /// </summary>
        public Point3D[] Vertices { get { return this.mesh.Vertices; } }
        /// <summary>
        /// 三角形查找表
        /// </summary>
        public IndexTriangle[] Triangles { get { return this.mesh.Triangles; } }
        /// <summary>
        /// 注意每个顶点有一个对应的法线向量
        /// </summary>
        public Vector3D[] Normals { get { return this.mesh.Normals; } }

        /// <summary>
        /// 外轮廓序号
        /// </summary>
        public int[] CalculateMeshSortBound
        {
            // The first call fills the cache; later calls return a copy of boundaries[0] until
            // ResetSortBound or SetProBounds replaces it. If ordering fails, the cache holds a
            // null entry and every later call returns an empty array without trying again. Any
            // exception also gives an empty array.
            get
            {
                try
                {
                    // currentProcessName is static, so a call on any instance overwrites it; it
                    // only records the step most recently started.
                    currentProcessName = "Calculate mesh sort bound";

                    if (this.boundaries == null)
                    {
                        this.boundaries = new List<List<int>>();

                        List<int> boundariesList = new List<int>();
                        for (int i = 0; i < this.Vertices.Length; ++i)
                        {
                            // A vertex counts as boundary when it has exactly one more neighbour
                            // than adjacent triangles. Around an interior vertex the fan closes,
                            // so n triangles touch n neighbours; on an open edge the fan is a
                            // chain: triangles (0,1,2) and (0,2,3) give vertex 0 the neighbours
                            // {1, 2, 3} and two triangles, 3 - 2 = 1.
                            if (this.point2Points[i].Count - this.point2Triangles[i].Count == 1)
                            {
                                boundariesList.Add(i);
                            }
                        }

                        // Candidates are collected in index order, not in order along the edge;
                        // GetLoopedLine reorders them into a closed cycle of mesh edges or returns
                        // null. Candidates from every hole are passed together, and the call
                        // succeeds only if one cycle through mesh edges visits all of them.
                        boundariesList = GetLoopedLine(this, boundariesList);
                        boundaries.Add(boundariesList);
                    }

                    // The null check covers the case where GetLoopedLine found no cycle.
                    if (this.boundaries.Count > 0 && this.boundaries[0] != null)
                    {
                        return this.boundaries[0].ToArray();
                    }
                    return new int[0];
                }
                catch (Exception) { return new int[0]; }
            }
        }

        /// <summary>
        /// 边界序号
        /// </summary>
        public int[] CalculateMeshBound
        {
            // Returns the cached ordered outer boundary when one exists; otherwise it uses the
            // same degree test as CalculateMeshSortBound but keeps the vertices unordered, in
            // index order, caching them in nonBoundaries. Smooth and SmoothGivenPoints use the
            // result only as a membership set, so either form serves them. Exceptions give an
            // empty array.
            get
            {
                try
                {
                    currentProcessName = "Calculate mesh bound";

                    if (this.boundaries == null || this.boundaries.Count == 0 || this.boundaries[0] == null)
                    {
                        if (this.nonBoundaries == null)
                        {
                            // The fallback list is computed once per instance; once
                            // CalculateMeshSortBound or SetProBounds stores an ordered boundary,
                            // this getter returns that instead.
                            this.nonBoundaries = new List<List<int>>();


                            List<int> boundariesList = new List<int>();
                            for (int i = 0; i < this.Vertices.Length; ++i)
                            {
                                if (this.point2Points[i].Count - this.point2Triangles[i].Count == 1)
                                {
                                    boundariesList.Add(i);
                                }
                            }
                            nonBoundaries.Add(boundariesList);
                        }

                        if (this.nonBoundaries.Count > 0)
                        {
                            return this.nonBoundaries[0].ToArray();
                        }
                    }
                    else
                    {
                        return this.boundaries[0].ToArray();
                    }
                    return new int[0];
                }
                catch (Exception) { return new int[0]; }
            }
        }

        /// <summary>
        /// 重置 最外边界序号 boundaries
        /// </summary>
        public void ResetSortBound()
        {
            // Rebuilds the ordered boundary with a different per-vertex test from the getters: a
            // vertex counts as boundary when its own neighbours can't be ordered into a closed
            // cycle, as for an open fan whose two end neighbours share no edge, or for a vertex
            // with two or fewer neighbours. The collected vertices are then ordered; a failure
            // stores a null entry, which CalculateMeshSortBound turns into an empty array.
            try
            {
                currentProcessName = "Reset Sort Bound";

                this.boundaries = new List<List<int>>();
                List<int> boundariesList = new List<int>();
                for (int i = 0; i < this.Vertices.Length; ++i)
                {
                    if (GetLoopedLine(this, this.point2Points[i]) == null)
                    {
                        boundariesList.Add(i);
                    }
                }

                boundariesList = GetLoopedLine(this, boundariesList);
                this.boundaries.Add(boundariesList);
            }
            catch (Exception ex) { throw ex; }
        }


        /// <summary>
        /// 获取最外边界
        /// </summary>
        /// <returns></returns>
        public List<Point3D> GetSortBoundaryPoints()
        {
            try
            {
                currentProcessName = "Get Sort Boundary Points";

                List<Point3D> points = new List<Point3D>();
                // Each access to CalculateMeshSortBound returns a fresh copy of the cached array,
                // so this loop copies it twice per iteration; the first access may also compute
                // the boundary.
                for (int i = 0; i < this.CalculateMeshSortBound.Length; i++)
                {
                    points.Add(this.mesh.Vertices[this.CalculateMeshSortBound[i]]);
                }
                return points;
            }
            catch (Exception ex) { throw ex; }
        }


        /// <summary>
        /// 获取边界
        /// </summary>
        /// <returns></returns>
        public List<Point3D> GetBoundaryPoints()
        {
            try
            {
                currentProcessName = "Get Boundary Points";

                List<Point3D> points = new List<Point3D>();
                // Works like GetSortBoundaryPoints over CalculateMeshBound, so the points follow
                // the ordered boundary when one is cached and vertex index order otherwise.
                for (int i = 0; i < this.CalculateMeshBound.Length; i++)
                {
                    points.Add(this.mesh.Vertices[this.CalculateMeshBound[i]]);
                }
                return points;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 结点设置颜色（缓慢）
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="color"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public void ReviseVerticesColor_OLD(Dictionary<int, double> ids, Color color, double range)
        {
            // ids maps vertex index to a value d; each listed vertex blends its VBO colour toward
            // color by ratio = 1 - d / range. Indices are first turned into positions and the
            // second loop looks vertices up by position; when two ids share a position, the first
            // one's value is kept.
            try
            {
                Dictionary<Point3D, double> hasRevised = new Dictionary<Point3D, double>();
                foreach (int i in ids.Keys)
                {
                    if (!hasRevised.ContainsKey(this.Vertices[i]))
                    {
                        hasRevised.Add(this.Vertices[i], ids[i]);
                    }
                }

                double ratio;

                for (int i = 0; i < this.mesh.Vertices.Length; i++)
                {
                    if (hasRevised.ContainsKey(this.mesh.Vertices[i]))
                    {
                        // Worked example: range 10 and d 2 give ratio 0.8; an old red of 100 and a
                        // target red of 200 become 100 + (200 - 100) * 0.8 = 180. d = 0 sets the
                        // target exactly and d = range leaves the colour unchanged.
                        ratio = 1 - (hasRevised[this.mesh.Vertices[i]]) / range;
                        // MyColors holds three bytes per vertex, R, G and B at i * 3, i * 3 + 1
                        // and i * 3 + 2, in the layout AssignVBOMesh allocates.
                        this.vboMesh.MyColors[i * 3] = (byte)(((double)color.R - vboMesh.MyColors[i * 3]) * ratio + vboMesh.MyColors[i * 3]);
                        this.vboMesh.MyColors[i * 3 + 1] = (byte)(((double)color.G - vboMesh.MyColors[i * 3 + 1]) * ratio + vboMesh.MyColors[i * 3 + 1]);
                        this.vboMesh.MyColors[i * 3 + 2] = (byte)(((double)color.B - vboMesh.MyColors[i * 3 + 2]) * ratio + vboMesh.MyColors[i * 3 + 2]);
                    }
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        ///  结点设置颜色（more pts）
        /// </summary>
        /// <param name="pts"></param>
        /// <param name="color"></param>
        /// <param name="range"></param>
        public void ReviseVerticesColor(Dictionary<Point3D, double> pts, Color color, double range)
        {
            // Same blend as ReviseVerticesColor_OLD, but the caller supplies positions directly,
            // so a vertex is coloured only if a key compares equal to its Point3D; a point that is
            // merely near a vertex has no effect. Only the VBO colour buffer changes; PointRGB
            // vertex colours are left alone.
            try
            {
                double ratio;

                for (int i = 0; i < this.mesh.Vertices.Length; i++)
                {
                    if (pts.ContainsKey(this.mesh.Vertices[i]))
                    {
                        ratio = 1 - (pts[this.mesh.Vertices[i]]) / range;

                        this.vboMesh.MyColors[i * 3] = (byte)(((double)color.R - vboMesh.MyColors[i * 3]) * ratio + vboMesh.MyColors[i * 3]);
                        this.vboMesh.MyColors[i * 3 + 1] = (byte)(((double)color.G - vboMesh.MyColors[i * 3 + 1]) * ratio + vboMesh.MyColors[i * 3 + 1]);
                        this.vboMesh.MyColors[i * 3 + 2] = (byte)(((double)color.B - vboMesh.MyColors[i * 3 + 2]) * ratio + vboMesh.MyColors[i * 3 + 2]);
                    }
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 更新VBOMesh
        /// </summary>
        public void UpdateVBOMesh()
        {
            // Pushes moved vertices into the float buffer: each vertex is compared with the copy
            // taken in the constructor or the previous update, and only vertices that differ are
            // written as floats and copied again into the snapshot. Normals and colours in the
            // buffer aren't touched, and the vertex count must still match the snapshot.
            try
            {
                currentProcessName = "Update VBOMesh";

                for (int i = 0; i < mesh.Vertices.Length; ++i)
                {
                    // A separate copy is needed because the smoothing methods store new Point3D
                    // values into mesh.Vertices; the snapshot is the only record of what the
                    // buffer last received.
                    if (Index2Point3D[i] != this.mesh.Vertices[i])
                    {
                        Point3D p = this.mesh.Vertices[i];
                        Index2Point3D[i] = new Point3D(p.X, p.Y, p.Z);

                        this.vboMesh.MyVertices[i * 3] = (float)Index2Point3D[i].X;
                        this.vboMesh.MyVertices[i * 3 + 1] = (float)Index2Point3D[i].Y;
                        this.vboMesh.MyVertices[i * 3 + 2] = (float)Index2Point3D[i].Z;
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the snapshot is cleared and the vertex buffer emptied, so the buffer
                // never holds a mix of old and new positions; from then on only a new
                // ComputableMesh has both again.
                Index2Point3D.Clear();
                this.vboMesh.MyVertices = new float[0];
                throw ex;
            }
        }

        /// <summary>
        /// 分配VBOMesh空间
        /// </summary>
        private void AssignVBOMesh()
        {
            // Flattens the mesh into the parallel arrays a VBO expects: three floats per vertex
            // for positions and for normals, three ints per triangle and three bytes per vertex
            // for colour. It reads VertexNormals, so it must run after the constructor has
            // computed them.
            try
            {
                currentProcessName = "Assign VBOMesh";

                this.vboMesh = new VBOMesh();
                // One cursor serves each array in turn and is reset to zero before the next one.
                int iterator = 0;

                float[] vertices = new float[this.mesh.Vertices.Length * 3];
                foreach (Point3D p in this.mesh.Vertices)
                {
                    vertices[iterator++] = (float)p.X;
                    vertices[iterator++] = (float)p.Y;
                    vertices[iterator++] = (float)p.Z;
                }
                iterator = 0;

                float[] normals = new float[VertexNormals.Length * 3];
                foreach (Vector3D v in VertexNormals)
                {
                    normals[iterator++] = (float)v.X;
                    normals[iterator++] = (float)v.Y;
                    normals[iterator++] = (float)v.Z;
                }
                iterator = 0;

                // Triangle indices keep their V1, V2, V3 order, so the winding given to the GPU is
                // the mesh's own.
                int[] triangles = new int[this.mesh.Triangles.Length * 3];
                foreach (IndexTriangle it in this.mesh.Triangles)
                {
                    triangles[iterator++] = it.V1;
                    triangles[iterator++] = it.V2;
                    triangles[iterator++] = it.V3;
                }
                iterator = 0;

                // Colour bytes start at zero, so every vertex is black until SetVBOMeshColor or
                // one of the ReviseVerticesColor methods writes into them.
                byte[] colors = new byte[this.mesh.Vertices.Length * 3];

                this.vboMesh.MyVertices = vertices;
                this.vboMesh.MyNormals = normals;
                this.vboMesh.MyTriangles = triangles;
                this.vboMesh.MyColors = colors;
            }
            catch (Exception e) { throw e; }
        }

        /// <summary>
        /// Builds the wrapper without changing m: vertices are copied into a new array and
        /// triangles into new IndexTriangle values.
        /// </summary>
        public ComputableMesh(devDept.Eyeshot.Entities.Mesh m)
        {
            try
            {
                currentProcessName = "Computable Mesh";

                // Welding: each distinct position, as a dictionary key, gets the next index in
                // first-seen order. Input vertices [A, B, C, A, C, D] give A 0, B 1, C 2, D 3, and
                // a triangle (3, 4, 5) becomes (0, 2, 3), so faces that shared only coordinates
                // now share indices and the adjacency tables see them as connected.
                Dictionary<Point3D, int> indices = new Dictionary<Point3D, int>();
                for (int i = 0; i < m.Vertices.Length; i++)
                {
                    if (!indices.ContainsKey(m.Vertices[i]))
                    {
                        indices.Add(m.Vertices[i], indices.Count);
                    }
                }
                Point3D[] vertices = new Point3D[indices.Count];
                foreach (Point3D p in indices.Keys)
                {
                    // The copies are plain Point3D, so PointRGB colours on the input vertices are
                    // not carried over.
                    vertices[indices[p]] = new Point3D(p.X, p.Y, p.Z);
                }

                IndexTriangle[] tris = new IndexTriangle[m.Triangles.Length];

                // Remapping is needed only when welding merged something; with no duplicates the
                // first-seen order equals the original order, so triangles are copied as they are.
                if (indices.Count != m.Vertices.Length)
                {
                    for (int i = 0; i < m.Triangles.Length; i++)
                    {
                        tris[i] = new IndexTriangle(indices[m.Vertices[m.Triangles[i].V1]], indices[m.Vertices[m.Triangles[i].V2]], indices[m.Vertices[m.Triangles[i].V3]]);
                    }
                }
                else
                {
                    for (int i = 0; i < m.Triangles.Length; i++)
                    {
                        tris[i] = new IndexTriangle(m.Triangles[i].V1, m.Triangles[i].V2, m.Triangles[i].V3);
                    }
                }

                this.mesh = new devDept.Eyeshot.Entities.Mesh(vertices, tris);

                // The order matters: CalculatePointNeighbourVertices derives neighbours from
                // point2Triangles, and PointNormal, AssignVBOMesh and the topology algorithms read
                // both tables.
                CalculatePointNeighbourTriangles();
                CalculatePointNeighbourVertices();

                // One area-weighted unit normal per vertex, used to fill the VBO normal buffer;
                // the Normals property reads the Eyeshot mesh's own array instead.
                this.VertexNormals = new Vector3D[this.mesh.Vertices.Length];
                for (int i = 0; i < this.mesh.Vertices.Length; i++)
                {
                    this.VertexNormals[i] = PointNormal(i, this);
                }


                // The snapshot of copied positions lets UpdateVBOMesh tell later which vertices
                // moved.
                if (this.Index2Point3D == null)
                {
                    this.Index2Point3D = new Dictionary<int, Point3D>();
                }
                for (int i = 0; i < this.mesh.Vertices.Length; ++i)
                {
                    Point3D p = this.mesh.Vertices[i];
                    Index2Point3D.Add(i, new Point3D(p.X, p.Y, p.Z));
                }

                // Allocation uses the vertices and VertexNormals just built.
                this.AssignVBOMesh();

                this.BoundingSphere();
            }
            catch (Exception e) { this.point2Triangles = new List<IndexTriangle>[0]; this.point2Points = new List<int>[0]; this.mesh = new devDept.Eyeshot.Entities.Mesh(); this.VertexNormals = new Vector3D[0]; if (this.Index2Point3D != null) { this.Index2Point3D.Clear(); } throw e; }
        }

        /// <summary>
        /// 重构包围球
        /// </summary>
        private void BoundingSphere()
        {
            // The centre is the plain average of the vertices and the radius the largest distance
            // from it, so every vertex lies inside the sphere, though it need not be the smallest
            // such sphere. With no vertices the radius stays double.MinValue.
            Point3D center = new Point3D(0, 0, 0);
            foreach (Point3D v in this.mesh.Vertices)
            {
                center = center + v;
            }
            center = center / this.mesh.Vertices.Length;

            double dis = double.MinValue;
            foreach (Point3D v in this.mesh.Vertices)
            {
                if (center.DistanceTo(v) > dis)
                {
                    dis = center.DistanceTo(v);
                }
            }

            this.center = center;
            this.radius = dis;
        }

        /// <summary>
        /// 缩小颜色空间至color（缓慢）
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public void SetVBOMeshColor(Color color)
        {
            // Fills every RGB triplet of the VBO colour buffer with one colour; three writes per
            // pass work because AssignVBOMesh makes the buffer length a multiple of three.
            try
            {
                int iterator = 0;
                while (iterator < this.vboMesh.MyColors.Length)
                {
                    this.vboMesh.MyColors[iterator] = color.R;
                    iterator++;
                    this.vboMesh.MyColors[iterator] = color.G;
                    iterator++;
                    this.vboMesh.MyColors[iterator] = color.B;
                    iterator++;
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 设置边界，要注意是设置边界序号，而不是边界点
        /// </summary>
        /// <param name="bound"></param>
        public void SetProBounds(List<Point3D> bound)
        {
            // Replaces the cached outer boundary, so later CalculateMeshSortBound and
            // CalculateMeshBound calls return these indices.
            this.boundaries = new List<List<int>>();
            this.boundaries.Add(GetBound(this, bound));
        }

        /// <summary>
        /// 获取边界
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="boundpt"></param>
        /// <returns></returns>
        public List<int> GetBound(ComputableMesh cmesh, List<Point3D> boundpt)
        {
            // Each point is snapped to a distinct vertex: indices already chosen go into hasGetted
            // and are skipped for later points, so two input points near the same vertex map to
            // two different vertices. The list is then closed with shortest paths wherever
            // consecutive vertices aren't adjacent.
            Dictionary<int, int> hasGetted = new Dictionary<int, int>();
            List<int> bound = new List<int>();
            for (int i = 0; i < boundpt.Count; i++)
            {
                int index = GetIndex(cmesh, boundpt[i], hasGetted);
                bound.Add(index);
                // When every vertex is already taken GetIndex returns -1; that value enters
                // hasGetted once, and a second -1 makes Add throw.
                hasGetted.Add(index, 0);
            }

            bound = ClosedBound(cmesh, bound);
            return bound;
        }

        /// <summary>
        ///  获取查询点的序号
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="p"></param>
        /// <param name="map">已查找序号无需重复检测</param>
        /// <param name="epsilon">精度值</param>
        /// <returns></returns>
        public int GetIndex(ComputableMesh cmesh, Point3D p, Dictionary<int, int> map, double epsilon = 1E-05)
        {
            // Returns the first unused vertex whose three coordinates each lie within epsilon of
            // p, or else the nearest unused vertex by distance. The early return takes the first
            // match in index order, so with epsilon 1E-05 the point (1, 0, 0) can return a vertex
            // at (1.000001, 0, 0) even when a closer one has a higher index. The result is -1 only
            // when map holds every vertex.
            double mindis = double.MaxValue;
            int minidx = -1;
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (!map.ContainsKey(i))
                {
                    if (Math.Abs(cmesh.Vertices[i].X - p.X) < epsilon && Math.Abs(cmesh.Vertices[i].Y - p.Y) < epsilon && Math.Abs(cmesh.Vertices[i].Z - p.Z) < epsilon)
                    {
                        return i;
                    }

                    double tempdis = p.DistanceTo(cmesh.Vertices[i]);
                    if (tempdis < mindis)
                    {
                        mindis = tempdis;
                        minidx = i;
                    }
                }
            }

            return minidx;
        }

        /// <summary>
        /// 用最短路径方法闭合边界
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="bound"></param>
        /// <returns></returns>
        public static List<int> ClosedBound(ComputableMesh cmesh, List<int> bound)
        {
            // Turns a list of vertex indices into a closed chain of mesh edges: consecutive
            // entries, the last wrapping to the first, are kept as they are when adjacent, and
            // otherwise a path from GetMinPath_MinDis is spliced in. Null and lists of two or
            // fewer entries are returned unchanged.
            if (bound == null || bound.Count <= 2)
            {
                return bound;
            }

            List<int> rBound = new List<int>();
            // exist holds every vertex already on the chain or still to be reached, and paths
            // avoid it, so an inserted path doesn't run back through the chain.
            Dictionary<int, int> exist = new Dictionary<int, int>();
            for (int i = 0; i < bound.Count; i++)
            {
                if (!exist.ContainsKey(bound[i]))
                {
                    exist.Add(bound[i], 0);
                }
            }

            // Worked example: for bound [5, 9, 12] where 5 and 9 are adjacent, 9 and 12 are not,
            // and 12 touches 5, rBound becomes [5, 9], a path 9, 7, 12 adds 7 and 12, and the
            // closing step adds nothing, giving [5, 9, 7, 12].
            rBound.Add(bound[0]);
            for (int i = 0; i < bound.Count; i++)
            {
                // isConnected stays true when the next target is not a neighbour of the current
                // tail of rBound, and that is the case that needs a path.
                bool isConnected = true;
                List<int> p2p = cmesh.point2Points[rBound[rBound.Count - 1]];
                // nextidx wraps from the last entry back to 0, so the final iteration closes the
                // chain toward bound[0].
                int nextidx = i + 1 > bound.Count - 1 ? 0 : i + 1;
                for (int j = 0; j < p2p.Count; j++)
                {
                    if (p2p[j] == bound[nextidx])
                    {
                        isConnected = false;
                        break;
                    }
                }

                if (isConnected)
                {
                    List<int> path = GetMinPath_MinDis(cmesh, rBound[rBound.Count - 1], bound[nextidx], exist);

                    if (path != null)
                    {
                        // When closing toward bound[0], the path ends at bound[0], which already
                        // starts rBound, so its last vertex is left off; other paths keep their
                        // end, which is the next target.
                        if (nextidx == 0)
                        {
                            for (int j = 1; j < path.Count - 1; j++)
                            {
                                rBound.Add(path[j]);

                                if (!exist.ContainsKey(path[j]))
                                {
                                    exist.Add(path[j], 0);
                                }
                            }
                        }
                        else
                        {
                            for (int j = 1; j < path.Count; j++)
                            {
                                rBound.Add(path[j]);

                                if (!exist.ContainsKey(path[j]))
                                {
                                    exist.Add(path[j], 0);
                                }
                            }
                        }

                    }
                    else
                    {
                        // With no path the target is skipped: it leaves exist so later paths may
                        // pass through it, and the next iteration tries to reach the following
                        // target from the same tail.
                        exist.Remove(bound[nextidx]);
                    }
                }
                else
                {
                    // An adjacent target is appended directly, except bound[0], which already
                    // starts the chain.
                    if (nextidx != 0)
                    {
                        rBound.Add(bound[nextidx]);
                    }
                }

            }

            return rBound;
        }

        /// <summary>
        /// 获取最小路径的关键节点集（优先最短距离）
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="startIdx"></param>
        /// <param name="endIdx"></param>
        /// <param name="exist">优先路径串不包含存在的节点，不存在则从已存在节点之后计算</param>
        /// <returns></returns>
        private static List<int> GetMinPath_MinDis(ComputableMesh mesh, int startIdx, int endIdx, Dictionary<int, int> exist = null)
        {
            // Builds a path with exactly one vertex per breadth-first level: GetPath labels
            // vertices with their hop count from startIdx, and for each intermediate level this
            // picks, among the neighbours of the last chosen vertex on that level, the one closest
            // in space to endIdx. Vertices in exist are never picked. It returns null when endIdx
            // is unreachable or a level offers no allowed neighbour.
            int step;
            Dictionary<int, int> path = GetPath(mesh, startIdx, endIdx, out step);
            // GetPath stops at the level where endIdx is found, so its absence means the two
            // vertices aren't connected in the mesh.
            if (!path.ContainsKey(endIdx))
            {
                return null;
            }

            List<int> rpath = new List<int>();
            rpath.Add(startIdx);
            // step is one more than endIdx's level: with endIdx at level 3, step is 4, levels 1
            // and 2 are picked here and endIdx is appended afterwards, giving [start, a, b, end].
            for (int i = 1; i < step - 1; i++)
            {
                double mindis = double.MaxValue;
                int minIdx = -1;
                foreach (int idx in path.Keys)
                {
                    if (path[idx] == i)
                    {
                        for (int j = 0; j < mesh.point2Points[rpath[rpath.Count - 1]].Count; j++)
                        {
                            int pIdx = mesh.point2Points[rpath[rpath.Count - 1]][j];
                            // Only neighbours labelled exactly i keep the path moving one level
                            // closer to endIdx per step.
                            if (path.ContainsKey(pIdx) && path[pIdx] == i)
                            {
                                if (exist != null && exist.ContainsKey(pIdx))
                                {
                                    continue;
                                }

                                // The comparison is strict, so on equal distances the first
                                // candidate met is kept.
                                double curDis = mesh.Vertices[endIdx].DistanceTo(mesh.Vertices[pIdx]);
                                if (curDis < mindis)
                                {
                                    mindis = curDis;
                                    minIdx = pIdx;
                                }
                            }
                        }
                    }
                }

                if (minIdx == -1)
                {
                    return null;
                }

                rpath.Add(minIdx);
            }
            rpath.Add(endIdx);

            return rpath;
        }

        /// <summary>
        /// 计算最小路径
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="startIdx"></param>
        /// <param name="endIdx"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        private static Dictionary<int, int> GetPath(ComputableMesh mesh, int startIdx, int endIdx, out int step)
        {
            // Breadth-first search over point2Points from startIdx: passed maps each reached
            // vertex to its hop count and step counts the levels processed. When endIdx is met,
            // the rest of its level is not recorded and the search ends after that level, leaving
            // step at endIdx's level plus one. If endIdx is unreachable, the whole connected part
            // is labelled and endIdx is absent.
            List<int> ring = new List<int>();
            ring.Add(startIdx);

            Dictionary<int, int> passed = new Dictionary<int, int>();
            step = 0;
            while (ring.Count != 0)
            {
                HashSet<int> next = new HashSet<int>();
                for (int i = 0; i < ring.Count; i++)
                {
                    // A vertex can be in the current ring and also queued for the next one, when a
                    // sibling in the same ring queues it before it is processed; this check keeps
                    // its first, smaller level.
                    if (!passed.ContainsKey(ring[i]))
                    {
                        passed.Add(ring[i], step);
                        if (ring[i] == endIdx)
                        {
                            // Emptying next makes the following ring empty, so the while loop ends
                            // right after step is incremented.
                            next = new HashSet<int>();
                            break;
                        }

                        for (int j = 0; j < mesh.point2Points[ring[i]].Count; j++)
                        {
                            if (!passed.ContainsKey(mesh.point2Points[ring[i]][j]) && !next.Contains(mesh.point2Points[ring[i]][j]))
                            {
                                next.Add(mesh.point2Points[ring[i]][j]);
                            }
                        }
                    }
                }

                step = step + 1;
                ring = next.ToList<int>();
            }

            return passed;
        }

        /// <summary>
        /// 查看三角形是否完全相等，用 V1，V2，V3 组间判定
        /// </summary>
        /// <param name="tri1"></param>
        /// <param name="tri2"></param>
        /// <returns></returns>
        private static bool IsTrianglesEqual(IndexTriangle tri1, IndexTriangle tri2)
        {
            // Compares vertex sets regardless of order or winding: (1, 2, 3) equals (3, 1, 2) and
            // (1, 3, 2). Only membership is tested, so degenerate triangles such as (1, 1, 2) and
            // (1, 2, 2) also count as equal.
            try
            {
                currentProcessName = "Check Triangles Equal";
                List<int> it = new List<int>();
                it.Add(tri1.V1);
                it.Add(tri1.V2);
                it.Add(tri1.V3);
                if (it.Contains(tri2.V1) && it.Contains(tri2.V2) && it.Contains(tri2.V3))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 查看点是否是凹点
        /// </summary>
        /// <param name="index"></param>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        public static bool IsConcavePoints(int index, ComputableMesh cmesh)
        {
            // Classifies a vertex by the mean angle between its area-weighted normal and the edges
            // to its direct neighbours. On a flat patch every edge is perpendicular to the normal;
            // neighbours lying toward the normal's side make smaller angles, and a mean below the
            // fixed threshold, in radians, marks the vertex concave.
            try
            {
                currentProcessName = "Check Concave Points";

                bool isConcave = false;
                double average = 0;

                // With n = 1 these are the vertex's own neighbours and the triangles that touch
                // it.
                List<int> neighbours1 = NeighbourhoodPoints(index, 1, cmesh);
                List<IndexTriangle> tris = NeighbourhoodTriangles(index, 1, cmesh);

                Vector3D nor = new Vector3D(0, 0, 0);
                double totalAera = 0;
                for (int i = 0; i < tris.Count; i++)
                {
                    double a = TriangleAera(tris[i], cmesh);
                    totalAera += a;
                    nor += a * TriangleNormal(tris[i], cmesh);
                }
                // Dividing by the total area only rescales the vector, which Normalize then
                // undoes.
                nor /= totalAera;
                nor.Normalize();

                for (int i = 0; i < neighbours1.Count; i++)
                {
                    Vector3D v = new Vector3D(cmesh.Vertices[index], cmesh.Vertices[neighbours1[i]]);
                    v.Normalize();
                    double angle = Math.Acos(Vector3D.Dot(nor, v));
                    average += angle;
                }
                // A vertex with no neighbours divides zero by zero here, giving NaN, and NaN fails
                // the comparison below, so it is reported as not concave.
                average = average / neighbours1.Count;

                if (average < 1.517677610429852)
                {
                    isConcave = true;
                }
                else
                {
                    isConcave = false;
                }

                return isConcave;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 返回三角形法向量
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="tri"></param>
        /// <returns></returns>
        public static Vector3D CalculateTriangleNormal(ComputableMesh cmesh, IndexTriangle tri)
        {
            // The cross product of V1→V2 and V1→V3 is left unnormalised: its length is twice the
            // triangle's area and its direction follows the winding, so swapping V2 and V3 flips
            // it.
            try
            {
                currentProcessName = "Calculate Triangle Normal";

                Vector3D v1 = new Vector3D(cmesh.Vertices[tri.V1], cmesh.Vertices[tri.V2]);
                Vector3D v2 = new Vector3D(cmesh.Vertices[tri.V1], cmesh.Vertices[tri.V3]);

                return Vector3D.Cross(v1, v2);
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 补洞
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="dealingToothTriangle"></param>
        /// <param name="curBoundary"></param>
        /// <param name="identifyPoint"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public static bool RepairContentTriangles(ComputableMesh cmesh, List<IndexTriangle> dealingToothTriangle, out List<int> curBoundary, int identifyPoint, Color color)
        {
            // Grows a patch of triangles into a filled region. The patch is completed with every
            // mesh triangle whose corners already lie on it, rim vertices are grouped by
            // adjacency, the largest group is ordered into a loop returned in curBoundary, and the
            // triangles reached by flood fill from identifyPoint inside that loop are added.
            // dealingToothTriangle is replaced by the result and its vertices coloured; false with
            // curBoundary null means the rim couldn't be ordered into a loop.
            try
            {
                currentProcessName = "Repair Content Triangles";

                Dictionary<int, int> candidate = new Dictionary<int, int>();
                Dictionary<IndexTriangle, int> triangles = new Dictionary<IndexTriangle, int>();

                // The caller's triangles must be distinct, since one equal to a triangle already
                // added makes Add throw.
                for (int i = 0; i < dealingToothTriangle.Count; i++)
                {
                    triangles.Add(dealingToothTriangle[i], 0);
                }

                Dictionary<int, int> pointsOnTris = new Dictionary<int, int>();
                foreach (IndexTriangle it in triangles.Keys)
                {
                    if (!pointsOnTris.ContainsKey(it.V1))
                    {
                        pointsOnTris.Add(it.V1, 0);
                    }
                    if (!pointsOnTris.ContainsKey(it.V2))
                    {
                        pointsOnTris.Add(it.V2, 0);
                    }
                    if (!pointsOnTris.ContainsKey(it.V3))
                    {
                        pointsOnTris.Add(it.V3, 0);
                    }
                }

                // This picks up triangles lying between the listed ones, such as a triangle whose
                // three corners all belong to neighbouring listed triangles.
                for (int i = 0; i < cmesh.Triangles.Length; i++)
                {
                    if (!triangles.ContainsKey(cmesh.Triangles[i]) &&
                        pointsOnTris.ContainsKey(cmesh.Triangles[i].V1) &&
                        pointsOnTris.ContainsKey(cmesh.Triangles[i].V2) &&
                        pointsOnTris.ContainsKey(cmesh.Triangles[i].V3))
                    {
                        triangles.Add(cmesh.Triangles[i], 0);
                    }
                }

                // Each patch vertex now counts how many patch triangles use it; the counts started
                // at zero when the keys were added.
                foreach (IndexTriangle it in triangles.Keys)
                {
                    pointsOnTris[it.V1]++;
                    pointsOnTris[it.V2]++;
                    pointsOnTris[it.V3]++;
                }

                foreach (int i in pointsOnTris.Keys)
                {
                    // A vertex is on the rim when the mesh has more triangles around it than the
                    // patch does, or when its neighbour ring doesn't close into a cycle, which
                    // catches vertices on an open edge of the mesh itself.
                    if (cmesh.point2Triangles[i].Count > pointsOnTris[i])
                    {
                        candidate.Add(i, 0);
                    }
                    else if (GetLoopedLine(cmesh, cmesh.point2Points[i]) == null)
                    {
                        candidate.Add(i, 0);
                    }
                }

                // Each group is a pair of dictionaries: the key holds the grouped rim vertices and
                // the value holds all their neighbours. Dictionaries used as keys compare by
                // reference, so adding vertices to a key later doesn't disturb the lookup.
                Dictionary<Dictionary<int, int>, Dictionary<int, int>> rePts = new Dictionary<Dictionary<int, int>, Dictionary<int, int>>();
                int candidateCount = candidate.Count;
                // Exactly one candidate leaves the pool per pass, either merged into a group or
                // starting a new one, so after candidateCount passes the pool is empty and
                // ElementAt(0) below always finds an element.
                for (int i = 0; i < candidateCount; i++)
                {
                    Boolean isAssembly = false;
                    //合并
                    foreach (int pIdx in candidate.Keys)
                    {
                        // A candidate joins the first group whose neighbour set contains it,
                        // bringing its own neighbours along; the grouping depends on dictionary
                        // order, and the scan restarts from the first remaining candidate after
                        // every merge.
                        foreach (Dictionary<int, int> key in rePts.Keys)
                        {
                            if (rePts[key].ContainsKey(pIdx))
                            {
                                for (int j = 0; j < cmesh.point2Points[pIdx].Count; j++)
                                {
                                    if (!rePts[key].ContainsKey(cmesh.point2Points[pIdx][j]))
                                    {
                                        rePts[key].Add(cmesh.point2Points[pIdx][j], 0);
                                    }
                                }

                                key.Add(pIdx, 0);
                                // The break right after Remove is required: enumerating
                                // candidate.Keys again after the dictionary has changed would
                                // throw.
                                candidate.Remove(pIdx);
                                isAssembly = true;
                                break;
                            }
                        }
                        if (isAssembly)
                        {
                            break;
                        }
                    }

                    //建立一个新集合
                    if (!isAssembly)
                    {
                        // No remaining candidate touches an existing group, so the first one left
                        // seeds a new group together with its neighbours.
                        Dictionary<int, int> keyDic = new Dictionary<int, int>();
                        Dictionary<int, int> valDic = new Dictionary<int, int>();
                        int first = candidate.Keys.ElementAt(0);
                        keyDic.Add(first, 0);
                        for (int j = 0; j < cmesh.point2Points[first].Count; j++)
                        {
                            valDic.Add(cmesh.point2Points[first][j], 0);
                        }
                        rePts.Add(keyDic, valDic);
                        candidate.Remove(first);
                    }
                }

                //Searching the data set containing the most number of vertexes.
                Dictionary<int, int> ver = rePts.Keys.ElementAt(0);
                // The largest group by vertex count is taken as the hole's rim, and ties keep the
                // earliest group. With no candidates at all rePts is empty and ElementAt throws.
                int maxCount = ver.Count();
                foreach (Dictionary<int, int> vk in rePts.Keys)
                {
                    if (vk.Count > maxCount)
                    {
                        ver = vk;
                        maxCount = vk.Count;
                    }
                }

                List<int> vl = new List<int>();
                foreach (int i in ver.Keys)
                {
                    vl.Add(i);
                }

                // The rim vertices come out of set keys without order; GetLoopedLine must find a
                // cycle through all of them along mesh edges.
                vl = GetLoopedLine(cmesh, vl);
                curBoundary = vl;

                if (curBoundary == null)
                {
                    return false; //下个环没连通，终止补片
                }

                // identifyPoint has to lie inside the rim: the fill is bounded only by rim
                // vertices, so a seed outside spreads over the whole connected part of the mesh.
                IndexTriangle[] newTris = GetContentTriangles(cmesh, ver, identifyPoint);

                for (int i = 0; i < newTris.Length; i++)
                {
                    if (!triangles.ContainsKey(newTris[i]))
                    {
                        triangles.Add(newTris[i], 0);
                    }
                }

                // The caller's list is rewritten in place, so the grown patch is what the caller
                // sees after the call.
                dealingToothTriangle.Clear();
                foreach (IndexTriangle it in triangles.Keys)
                {
                    dealingToothTriangle.Add(it);
                }

                for (int i = 0; i < dealingToothTriangle.Count; i++)
                {
                    // ColorNode writes into the vertex objects, which must be PointRGB instances;
                    // the constructor makes plain ones, so those are swapped first, as MapTexture
                    // does.
                    foreach (int v in new int[] { dealingToothTriangle[i].V1, dealingToothTriangle[i].V2, dealingToothTriangle[i].V3 })
                    {
                        if (!(cmesh.Vertices[v] is PointRGB))
                        {
                            cmesh.Vertices[v] = new PointRGB(cmesh.Vertices[v].X, cmesh.Vertices[v].Y, cmesh.Vertices[v].Z, color);
                        }
                    }
                    ColorNode(cmesh.Vertices[dealingToothTriangle[i].V1], color);
                    ColorNode(cmesh.Vertices[dealingToothTriangle[i].V2], color);
                    ColorNode(cmesh.Vertices[dealingToothTriangle[i].V3], color);
                }

                return true;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 补洞
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="boundary"></param>
        /// <param name="identifyPoint"></param>
        /// <returns></returns>
        public static IndexTriangle[] GetContentTriangles(ComputableMesh cmesh, Dictionary<int, int> boundary, int identifyPoint)
        {
            // Flood-fills the mesh from identifyPoint over point2Points without entering boundary
            // vertices, then adds every boundary vertex and returns each triangle whose three
            // corners are in that set. A boundary that doesn't enclose identifyPoint lets the fill
            // spread over the whole connected part. If identifyPoint is itself a boundary vertex
            // nothing is filled and only triangles made entirely of boundary vertices come back.
            try
            {
                currentProcessName = "Get Content Triangles";

                //填充
                Dictionary<int, int> pts = new Dictionary<int, int>();
                List<int> ptList = new List<int>();
                ptList.Add(identifyPoint);
                while (ptList.Count > 0)
                {
                    List<int> tempPoints = new List<int>();
                    for (int i = 0; i < ptList.Count; i++)
                    {
                        // A vertex can be queued many times from different parents; this check
                        // expands it once.
                        if (!pts.ContainsKey(ptList[i]) && !boundary.ContainsKey(ptList[i]))
                        {
                            pts.Add(ptList[i], 0);
                            for (int j = 0; j < cmesh.point2Points[ptList[i]].Count; j++)
                            {
                                tempPoints.Add(cmesh.point2Points[ptList[i]][j]);
                            }
                        }
                    }
                    ptList = tempPoints;
                }

                // The fill never adds boundary vertices, so these Add calls can't collide with the
                // filled set.
                foreach (int pt in boundary.Keys)
                {
                    pts.Add(pt, 0);
                }

                List<IndexTriangle> plusTris = new List<IndexTriangle>();
                for (int i = 0; i < cmesh.Triangles.Length; i++)
                {
                    if (pts.ContainsKey(cmesh.Triangles[i].V1) && pts.ContainsKey(cmesh.Triangles[i].V2) && pts.ContainsKey(cmesh.Triangles[i].V3))
                    {
                        plusTris.Add(cmesh.Triangles[i]);
                    }
                }

                return plusTris.ToArray();
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Same fill as the overload above, except that only boundary vertices the fill actually
        /// reaches join the set, so parts of the boundary not facing the filled region can't
        /// contribute triangles made only of boundary vertices.
        /// </summary>
        public static IndexTriangle[] GetContentTriangles(ComputableMesh cmesh, Dictionary<int, int> boundary, int identifyPoint, int n)
        {
            try
            {
                currentProcessName = "Get Content Triangles";

                //填充
                Dictionary<int, int> pts = new Dictionary<int, int>();
                Dictionary<int, int> tempPts = new Dictionary<int, int>();
                List<int> ptList = new List<int>();
                ptList.Add(identifyPoint);
                while (ptList.Count > 0)
                {
                    List<int> tempPoints = new List<int>();
                    for (int i = 0; i < ptList.Count; i++)
                    {
                        if (!pts.ContainsKey(ptList[i]))
                        {
                            // A reached boundary vertex is recorded but not expanded, which is
                            // what stops the fill at the boundary.
                            if (boundary.ContainsKey(ptList[i]))
                            {
                                if (!tempPts.ContainsKey(ptList[i]))
                                {
                                    tempPts.Add(ptList[i], 0);
                                }
                            }
                            else
                            {
                                pts.Add(ptList[i], 0);
                                for (int j = 0; j < cmesh.point2Points[ptList[i]].Count; j++)
                                {
                                    tempPoints.Add(cmesh.point2Points[ptList[i]][j]);
                                }
                            }

                        }
                    }
                    ptList = tempPoints;
                }

                foreach (int pt in tempPts.Keys)
                {
                    pts.Add(pt, 0);
                }

                List<IndexTriangle> plusTris = new List<IndexTriangle>();
                for (int i = 0; i < cmesh.Triangles.Length; i++)
                {
                    if (pts.ContainsKey(cmesh.Triangles[i].V1) && pts.ContainsKey(cmesh.Triangles[i].V2) && pts.ContainsKey(cmesh.Triangles[i].V3))
                    {
                        plusTris.Add(cmesh.Triangles[i]);
                    }
                }

                return plusTris.ToArray();
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 集合拼接
        /// </summary>
        /// <param name="meshes"></param>
        /// <returns></returns>
        public static ComputableMesh MergeMesh(ComputableMesh[] meshes, bool calcUV)
        {
            // Joins several ComputableMeshes into one by welding equal positions across all inputs
            // and dropping repeated triangles. An empty array gives null; a single mesh is
            // returned as the same instance, without a copy and without UV computation.
            try
            {
                currentProcessName = "Merge Mesh";
                if (meshes.Length == 0)
                {
                    return null;
                }

                if (meshes.Length == 1)
                {
                    return meshes[0];
                }
                // Indices are assigned in first-seen order over all meshes, so meshes sharing a
                // seam share its vertices: two meshes of three vertices each that meet along one
                // edge give four merged vertices.
                Dictionary<Point3D, int> indices = new Dictionary<Point3D, int>();
                for (int i = 0; i < meshes.Length; i++)
                {
                    for (int j = 0; j < meshes[i].Vertices.Length; j++)
                    {
                        if (!indices.ContainsKey(meshes[i].Vertices[j]))
                        {
                            indices.Add(meshes[i].Vertices[j], indices.Count);
                        }
                    }
                }

                Point3D[] pts = new Point3D[indices.Count];
                foreach (Point3D p in indices.Keys)
                {
                    pts[indices[p]] = new Point3D(p.X, p.Y, p.Z);
                }

                Dictionary<IndexTriangle, int> indices2 = new Dictionary<IndexTriangle, int>();
                for (int i = 0; i < meshes.Length; i++)
                {
                    for (int j = 0; j < meshes[i].Triangles.Length; j++)
                    {
                        IndexTriangle it = meshes[i].Triangles[j];
                        // Each triangle is remapped through its own mesh's vertex positions,
                        // because its indices only have meaning within that mesh.
                        IndexTriangle newIt = new IndexTriangle(indices[meshes[i].Vertices[it.V1]], indices[meshes[i].Vertices[it.V2]], indices[meshes[i].Vertices[it.V3]]);
                        // Triangles that compare equal as keys after remapping are kept once, in
                        // first-seen order.
                        if (!indices2.ContainsKey(newIt))
                        {
                            indices2.Add(newIt, indices2.Count);
                        }
                    }
                }

                IndexTriangle[] tris = new IndexTriangle[indices2.Count];
                foreach (IndexTriangle it in indices2.Keys)
                {
                    tris[indices2[it]] = it;
                }
                var cm = new ComputableMesh(new devDept.Eyeshot.Entities.Mesh(pts, tris));
                // UV coordinates are computed only on request; MapTexture otherwise computes them
                // on first use.
                if (calcUV)
                    cm.CalculateUV();
                return cm;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 集合拼接
        /// </summary>
        /// <param name="meshes"></param>
        /// <returns></returns>
        public static ComputableMesh MergeMesh(params devDept.Eyeshot.Entities.Mesh[] meshes)
        {
            // Same welding for plain Eyeshot meshes; a single mesh is still wrapped in a new
            // ComputableMesh, which welds it, and UV coordinates are never computed here.
            try
            {
                currentProcessName = "Merge Mesh";

                if (meshes.Length == 0) { return null; }
                if (meshes.Length == 1) { return new ComputableMesh(meshes[0]); }
                Dictionary<Point3D, int> indices = new Dictionary<Point3D, int>();
                for (int i = 0; i < meshes.Length; i++)
                {
                    for (int j = 0; j < meshes[i].Vertices.Length; j++)
                    {
                        if (!indices.ContainsKey(meshes[i].Vertices[j]))
                        {
                            indices.Add(meshes[i].Vertices[j], indices.Count);
                        }
                    }
                }

                Point3D[] pts = new Point3D[indices.Count];
                foreach (Point3D p in indices.Keys)
                {
                    pts[indices[p]] = new Point3D(p.X, p.Y, p.Z);
                }

                Dictionary<IndexTriangle, int> indices2 = new Dictionary<IndexTriangle, int>();
                for (int i = 0; i < meshes.Length; i++)
                {
                    for (int j = 0; j < meshes[i].Triangles.Length; j++)
                    {
                        IndexTriangle it = meshes[i].Triangles[j];
                        IndexTriangle newIt = new IndexTriangle(indices[meshes[i].Vertices[it.V1]], indices[meshes[i].Vertices[it.V2]], indices[meshes[i].Vertices[it.V3]]);
                        if (!indices2.ContainsKey(newIt))
                        {
                            indices2.Add(newIt, indices2.Count);
                        }
                    }
                }

                IndexTriangle[] tris = new IndexTriangle[indices2.Count];
                foreach (IndexTriangle it in indices2.Keys)
                {
                    tris[indices2[it]] = it;
                }
                return new ComputableMesh(new devDept.Eyeshot.Entities.Mesh(pts, tris));
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 返回点1领域的点序号
        /// </summary>
        /// <param name="index"></param>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        private static List<int> Neighbour02Point(int index, ComputableMesh cmesh)
        {
            // Returns every vertex within two hops of index, excluding index: the direct
            // neighbours first, then each second-ring vertex once. List.Contains makes each
            // addition linear in the size of the result.
            try
            {
                currentProcessName = "Neighbour 0-2 Point";

                List<int> neighours1 = new List<int>();
                List<int> neighours2 = new List<int>();
                for (int i = 0; i < cmesh.point2Points[index].Count; i++)
                {
                    neighours1.Add(cmesh.point2Points[index][i]);
                }

                neighours2.AddRange(neighours1);
                for (int i = 0; i < neighours1.Count; i++)
                {
                    for (int j = 0; j < cmesh.point2Points[neighours1[i]].Count; j++)
                    {
                        if (!neighours2.Contains(cmesh.point2Points[neighours1[i]][j]) && cmesh.point2Points[neighours1[i]][j] != index)
                        {
                            neighours2.Add(cmesh.point2Points[neighours1[i]][j]);
                        }
                    }
                }

                return neighours2;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 返回1-2邻域不包含0的点
        /// </summary>
        /// <param name="index"></param>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        private static List<int> Neighbour12Point(int index, ComputableMesh cmesh)
        {
            // The same two-hop collection with the direct neighbours removed afterwards, leaving
            // only vertices exactly two hops away; DecimateModelData marks these so collapses stay
            // apart.
            try
            {
                currentProcessName = "Neighbour 1-2 Point";

                List<int> neighours1 = new List<int>();
                List<int> neighours2 = new List<int>();
                for (int i = 0; i < cmesh.point2Points[index].Count; i++)
                {
                    neighours1.Add(cmesh.point2Points[index][i]);
                }

                neighours2.AddRange(neighours1);
                for (int i = 0; i < neighours1.Count; i++)
                {
                    for (int j = 0; j < cmesh.point2Points[neighours1[i]].Count; j++)
                    {
                        if (!neighours2.Contains(cmesh.point2Points[neighours1[i]][j]) && cmesh.point2Points[neighours1[i]][j] != index)
                        {
                            neighours2.Add(cmesh.point2Points[neighours1[i]][j]);
                        }
                    }
                }
                foreach (int i in neighours1)
                {
                    neighours2.Remove(i);
                }

                return neighours2;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 返回点index n邻域的点序号
        /// </summary>
        /// <param name="index"></param>
        /// <param name="n"></param>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        public static List<int> NeighbourhoodPoints(int index, int n, ComputableMesh cmesh)
        {
            // Breadth-first expansion over n rings: each pass expands only the vertices found in
            // the previous one, and exist records every vertex met, which becomes the result.
            // index is never recorded, so for n of 1 or more the result excludes the vertex
            // itself; n = 0 is the only case that returns [index], and a negative n returns an
            // empty list.
            try
            {
                currentProcessName = "Neighbourhood N Points";

                List<int> neighbourPts = new List<int>();
                Dictionary<int, int> exist = new Dictionary<int, int>();
                neighbourPts.Add(index);
                if (n == 0)
                {
                    return neighbourPts;
                }

                for (int j = 0; j < n; j++)
                {
                    List<int> tempPts = new List<int>();
                    for (int i = 0; i < neighbourPts.Count; i++)
                    {
                        for (int k = 0; k < cmesh.point2Points[neighbourPts[i]].Count; k++)
                        {
                            // Checking exist stops a ring from growing back into earlier rings.
                            if (!exist.ContainsKey(cmesh.point2Points[neighbourPts[i]][k]) && cmesh.point2Points[neighbourPts[i]][k] != index)
                            {
                                exist.Add(cmesh.point2Points[neighbourPts[i]][k], 0);
                                tempPts.Add(cmesh.point2Points[neighbourPts[i]][k]);
                            }
                        }
                    }

                    neighbourPts = tempPts;
                }

                List<int> finPts = new List<int>();
                foreach (int i in exist.Keys)
                {
                    finPts.Add(i);
                }

                return finPts;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 返回点index n邻域的三角形序号
        /// </summary>
        /// <param name="index"></param>
        /// <param name="n"></param>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        public static List<IndexTriangle> NeighbourhoodTriangles(int index, int n, ComputableMesh cmesh)
        {
            // Returns the distinct triangles touching any vertex within n - 1 hops.
            // NeighbourhoodPoints leaves index out for n of 2 or more, yet every triangle around
            // index touches two of its neighbours, so those triangles are still collected. n = 0
            // asks for a neighbourhood of -1 rings, which is empty, so no triangles are returned.
            try
            {
                currentProcessName = "Neighbourhood N Triangles";

                List<int> neighbourPts = new List<int>();
                Dictionary<IndexTriangle, int> exist = new Dictionary<IndexTriangle, int>();
                if (n == 1)
                {
                    neighbourPts.Add(index);
                }
                else
                {
                    neighbourPts = NeighbourhoodPoints(index, n - 1, cmesh);
                }

                for (int i = 0; i < neighbourPts.Count; i++)
                {
                    for (int j = 0; j < cmesh.point2Triangles[neighbourPts[i]].Count; j++)
                    {
                        if (!exist.ContainsKey(cmesh.point2Triangles[neighbourPts[i]][j]))
                        {
                            exist.Add(cmesh.point2Triangles[neighbourPts[i]][j], 0);
                        }
                    }
                }

                List<IndexTriangle> finTris = new List<IndexTriangle>();
                foreach (IndexTriangle i in exist.Keys)
                {
                    finTris.Add(i);
                }

                return finTris;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 光滑网格
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="it"></param>
        /// <param name="pIndex"></param>
        /// <param name="boundary"></param>
        /// <returns></returns>
        public static ComputableMesh SmoothMesh(ComputableMesh cmesh, IndexTriangle it, int pIndex, List<int> boundary)
        {
            // Smooths the area around triangle it: a walk over shared vertices collects five rings
            // of triangles, each vertex is labelled with the ring in which it was first reached,
            // and labelled vertices not in boundary move to the average of their triangle
            // neighbours. cmesh isn't changed; a new ComputableMesh is built from the moved points
            // and the same triangles.
            try
            {
                currentProcessName = "Smooth Mesh";

                List<IndexTriangle> tempList1 = new List<IndexTriangle>();
                List<IndexTriangle> tempList2;
                tempList1.Add(it);
                Dictionary<IndexTriangle, int> exist = new Dictionary<IndexTriangle, int>();
                Dictionary<int, int> pIdx = new Dictionary<int, int>();
                // pIndex is labelled 0 and the other corners of it get 1 in the first pass;
                // vertices first reached in the fifth pass get 5, which the smoothing loop below
                // never selects, so they stay fixed as an outer rim.
                pIdx.Add(pIndex, 0);
                int count = 0;
                int repeatCount = 5;
                while (count < repeatCount)
                {
                    count++;
                    tempList2 = new List<IndexTriangle>();
                    for (int i = 0; i < tempList1.Count; i++)
                    {
                        for (int j = 0; j < cmesh.point2Triangles[tempList1[i].V1].Count; j++)
                        {
                            if (!exist.ContainsKey(cmesh.point2Triangles[tempList1[i].V1][j]))
                            {
                                exist.Add(cmesh.point2Triangles[tempList1[i].V1][j], count);
                                tempList2.Add(cmesh.point2Triangles[tempList1[i].V1][j]);
                            }

                            if (!pIdx.ContainsKey(tempList1[i].V1))
                            {
                                pIdx.Add(tempList1[i].V1, count);
                            }
                        }


                        for (int j = 0; j < cmesh.point2Triangles[tempList1[i].V2].Count; j++)
                        {
                            if (!exist.ContainsKey(cmesh.point2Triangles[tempList1[i].V2][j]))
                            {
                                exist.Add(cmesh.point2Triangles[tempList1[i].V2][j], count);
                                tempList2.Add(cmesh.point2Triangles[tempList1[i].V2][j]);
                            }

                            if (!pIdx.ContainsKey(tempList1[i].V2))
                            {
                                pIdx.Add(tempList1[i].V2, count);
                            }

                        }

                        for (int j = 0; j < cmesh.point2Triangles[tempList1[i].V3].Count; j++)
                        {
                            if (!exist.ContainsKey(cmesh.point2Triangles[tempList1[i].V3][j]))
                            {
                                exist.Add(cmesh.point2Triangles[tempList1[i].V3][j], count);
                                tempList2.Add(cmesh.point2Triangles[tempList1[i].V3][j]);
                            }

                            if (!pIdx.ContainsKey(tempList1[i].V3))
                            {
                                pIdx.Add(tempList1[i].V3, count);
                            }
                        }
                    }

                    tempList1.Clear();
                    tempList1 = tempList2;
                    tempList2 = null;
                }

                // pts starts as copies of every vertex, so vertices outside the smoothed area keep
                // their positions.
                List<PointRGB> pts = new List<PointRGB>();
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    pts.Add(new PointRGB(cmesh.Vertices[i].X, cmesh.Vertices[i].Y, cmesh.Vertices[i].Z, Color.Pink));
                }

                Dictionary<IndexTriangle, Vector3D> vectors = new Dictionary<IndexTriangle, Vector3D>();
                for (int i = 0; i < cmesh.Triangles.Length; i++)
                {
                    vectors.Add(cmesh.Triangles[i], CalculateTriangleNormal(cmesh, cmesh.Triangles[i]));
                }

                // boundary must not repeat an index, since a second Add of the same key throws.
                Dictionary<int, int> bounds = new Dictionary<int, int>();
                for (int i = 0; i < boundary.Count; i++)
                {
                    bounds.Add(boundary[i], 0);
                }

                // Averages read the original positions in cmesh.Vertices and are written into pts,
                // so the order in which rings are processed doesn't change the result.
                for (int i = repeatCount - 1; i >= 0; i--)
                {
                    foreach (int idx in pIdx.Keys)
                    {
                        if (!bounds.ContainsKey(idx) && pIdx[idx] == i)
                        {

                            Point3D p = new Point3D(0, 0, 0);
                            int size = 0;

                            // A neighbour counts once per triangle it shares with idx, so an
                            // interior neighbour on two triangles weighs twice: for triangles
                            // (0,1,2) and (0,2,3) around vertex 0, the sum is vertex 1 + 2 + 2 + 3
                            // over size 4.
                            for (int j = 0; j < cmesh.point2Triangles[idx].Count; j++)
                            {
                                if (cmesh.point2Triangles[idx][j].V1 != idx)
                                {
                                    p += cmesh.Vertices[cmesh.point2Triangles[idx][j].V1];
                                    size++;
                                }

                                if (cmesh.point2Triangles[idx][j].V2 != idx)
                                {
                                    p += cmesh.Vertices[cmesh.point2Triangles[idx][j].V2];
                                    size++;
                                }

                                if (cmesh.point2Triangles[idx][j].V3 != idx)
                                {
                                    p += cmesh.Vertices[cmesh.point2Triangles[idx][j].V3];
                                    size++;
                                }
                            }


                            p = p / size;

                            pts[idx] = new PointRGB(p.X, p.Y, p.Z, Color.Pink);
                        }
                    }

                }


                // The triangle indices still fit because no vertex is added or removed; the
                // constructor then welds any points the averaging made coincide.
                return new ComputableMesh(
                    new Mesh(pts.ToArray(), cmesh.Triangles)
                    );
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 获取边界
        /// </summary>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        private static List<int> GetBoundary(ComputableMesh cmesh)
        {
            // Finds boundary vertices by parity: for each vertex every other corner of its
            // triangles is toggled in a set, so a neighbour shared by exactly two triangles
            // cancels out. An interior vertex of a closed fan ends with an empty set; on an open
            // edge the two end neighbours remain, e.g. triangles (0,1,2) and (0,2,3) leave {1, 3}
            // for vertex 0. A neighbour shared by three triangles also stays, so such vertices
            // count as boundary too.
            try
            {
                currentProcessName = "Get Boundary";

                List<int> rList = new List<int>();

                Dictionary<int, int> hasChecked = new Dictionary<int, int>();
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    // hasChecked only supplies the indices 0 to n - 1 in order.
                    hasChecked.Add(i, 0);
                }

                foreach (int i in hasChecked.Keys)
                {
                    //对于每个序号i 查看其相邻三角形中不为自身的结点
                    Dictionary<int, int> usable = new Dictionary<int, int>();
                    for (int j = 0; j < cmesh.point2Triangles[i].Count(); j++)
                    {
                        if (usable.ContainsKey(cmesh.point2Triangles[i][j].V1))
                        {
                            usable.Remove(cmesh.point2Triangles[i][j].V1);
                        }
                        else
                        {
                            if (cmesh.point2Triangles[i][j].V1 != i)
                            {
                                usable.Add(cmesh.point2Triangles[i][j].V1, 0);
                            }
                        }

                        if (usable.ContainsKey(cmesh.point2Triangles[i][j].V2))
                        {
                            usable.Remove(cmesh.point2Triangles[i][j].V2);
                        }
                        else
                        {
                            if (cmesh.point2Triangles[i][j].V2 != i)
                            {
                                usable.Add(cmesh.point2Triangles[i][j].V2, 0);
                            }
                        }

                        if (usable.ContainsKey(cmesh.point2Triangles[i][j].V3))
                        {
                            usable.Remove(cmesh.point2Triangles[i][j].V3);
                        }
                        else
                        {
                            if (cmesh.point2Triangles[i][j].V3 != i)
                            {
                                usable.Add(cmesh.point2Triangles[i][j].V3, 0);
                            }
                        }
                    }



                    if (usable.Count > 0)
                    {
                        rList.Add(i);
                    }
                }

                return rList;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 获取线边环，使用根尝试方法
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="boundary"></param>
        /// <returns></returns>
        public static List<int> GetLoopedLine(ComputableMesh cmesh, List<int> boundary)
        {
            // Orders a set of vertex indices into a cycle in which consecutive entries, including
            // last and first, share a mesh edge. Input already in such an order is returned as the
            // same list; otherwise a depth-first search with backtracking from boundary[0], using
            // only edges between listed vertices, looks for a cycle through every entry. It
            // returns null when none exists or the input is null or has two or fewer entries, and
            // can take exponential time on large, branching sets.
            try
            {
                currentProcessName = "Get Looped Line";

                if (boundary == null || boundary.Count <= 2)
                {
                    return null;
                }
                List<int> loopedLine = new List<int>();
                Dictionary<int, int> has = new Dictionary<int, int>();

                bool isLoop = true; //是回路吗?
                // The quick check tests every consecutive pair, including the wrap from the last
                // entry to the first.
                for (int i = 0; i < boundary.Count; i++)
                {
                    int next = i + 1;

                    if (next >= boundary.Count)
                    {
                        next -= boundary.Count;
                    }

                    if (!cmesh.point2Points[boundary[i]].Contains(boundary[next]))
                    {
                        isLoop = false;
                    }
                }

                if (isLoop)
                {
                    return boundary;
                }

                // Each stack frame belongs to one vertex on loopedLine: its path lists that
                // vertex's neighbours within the set and its iterator marks the candidate being
                // tried. has mirrors loopedLine for constant-time visited checks.
                Stack<Path> stack = new Stack<Path>();
                Dictionary<int, int> dic = new Dictionary<int, int>();
                // A repeated index in boundary makes dic.Add throw here.
                for (int i = 0; i < boundary.Count; i++)
                {
                    dic.Add(boundary[i], 0);
                }
                while (true)
                {
                    if (stack.Count == 0)
                    {
                        Path tpath = new Path();
                        tpath.path = new List<int>();
                        tpath.iterator = 0;

                        // The first frame is pushed once; if boundary[0] has no neighbour in the
                        // set its candidate list is empty and indexing it below throws.
                        for (int i = 0; i < cmesh.point2Points[boundary[0]].Count; i++)
                        {
                            if (dic.ContainsKey(cmesh.point2Points[boundary[0]][i]))
                            {
                                tpath.path.Add(cmesh.point2Points[boundary[0]][i]);
                            }
                        }
                        stack.Push(tpath);

                        loopedLine.Add(boundary[0]);
                        has.Add(boundary[0], 0);
                    }
                    else
                    {
                        // Path is a struct, so Peek returns a copy; changes to its iterator are
                        // kept by popping the old frame and pushing the copy, as each branch below
                        // does.
                        Path cpath = stack.Peek();
                        int idx = cpath.path[cpath.iterator];

                        //cur node has been visited!
                        while (has.ContainsKey(idx))
                        {
                            // Skips candidates already on the loop. When a frame runs out, its
                            // vertex leaves the loop and the parent frame moves to its next
                            // candidate; running out at the start vertex means no cycle exists.
                            cpath.iterator++;
                            while (cpath.iterator + 1 > cpath.path.Count)
                            {
                                if (loopedLine.Count == 1)
                                {
                                    return null;
                                }

                                has.Remove(loopedLine[loopedLine.Count - 1]);
                                loopedLine.RemoveAt(loopedLine.Count - 1);
                                stack.Pop();
                                cpath = stack.Peek();
                                cpath.iterator += 1;
                            }
                            idx = cpath.path[cpath.iterator];

                            stack.Pop();
                            stack.Push(cpath);
                        }

                        // Candidates are drawn from the set, so the vertex is appended and gets
                        // its own frame; that frame's candidates always include the vertex it came
                        // from, so its list is never empty.
                        if (dic.ContainsKey(idx))
                        {
                            Path tpath = new Path();
                            tpath.path = new List<int>();
                            tpath.iterator = 0;

                            for (int i = 0; i < cmesh.point2Points[idx].Count; i++)
                            {
                                if (dic.ContainsKey(cmesh.point2Points[idx][i]))
                                {
                                    tpath.path.Add(cmesh.point2Points[idx][i]);
                                }
                            }
                            stack.Push(tpath);

                            loopedLine.Add(idx);
                            has.Add(idx, 0);
                        }
                        else
                        {
                            cpath.iterator++;
                            while (cpath.iterator + 1 > cpath.path.Count)
                            {
                                if (loopedLine.Count == 1)
                                {
                                    return null;
                                }

                                has.Remove(loopedLine[loopedLine.Count - 1]);
                                loopedLine.RemoveAt(loopedLine.Count - 1);
                                stack.Pop();

                                cpath = stack.Peek();
                                cpath.iterator += 1;
                            }

                            stack.Pop();
                            stack.Push(cpath);
                        }

                        // There is one frame per placed vertex, so equal counts mean every listed
                        // vertex is on the path; the cycle is accepted only if the last vertex
                        // touches the first, otherwise the last step is undone and the search goes
                        // on with the next candidate.
                        if (dic.Count == stack.Count)
                        {
                            if (cmesh.point2Points[loopedLine[0]].Contains(loopedLine[loopedLine.Count - 1]))
                            {
                                return loopedLine;
                            }
                            else
                            {
                                has.Remove(loopedLine[loopedLine.Count - 1]);
                                loopedLine.RemoveAt(loopedLine.Count - 1);
                                stack.Pop();
                                Path topPath = stack.Peek();

                                topPath.iterator++;

                                while (topPath.iterator + 1 > topPath.path.Count)
                                {
                                    if (loopedLine.Count == 1)
                                    {
                                        return null;
                                    }

                                    has.Remove(loopedLine[loopedLine.Count - 1]);
                                    loopedLine.RemoveAt(loopedLine.Count - 1);
                                    stack.Pop();

                                    topPath = stack.Peek();
                                    topPath.iterator++;
                                }

                                stack.Pop();
                                stack.Push(topPath);
                            }

                        }
                    }
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 获取相连的线（对计算机性能的一次考验）
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="boundary"></param>
        /// <returns></returns>
        public static List<int> GetConnectedLine(ComputableMesh cmesh, List<int> boundary)
        {
            // Finds an open path visiting every listed vertex exactly once along mesh edges,
            // starting at boundary[0], with the same backtracking frames as GetLoopedLine but
            // without requiring the ends to meet. Visited checks use List.Contains on loopedLine,
            // so each is linear in the path length. It returns null for two or fewer entries or
            // when no such path exists.
            try
            {
                currentProcessName = "Get Connected Line";

                List<int> loopedLine = new List<int>();

                if (boundary.Count <= 2)
                {
                    return null;
                }

                Dictionary<int, int> dic = new Dictionary<int, int>();
                for (int i = 0; i < boundary.Count; i++)
                {
                    dic.Add(boundary[i], 0);
                }

                Stack<Path> stack = new Stack<Path>();
                while (true)
                {
                    if (stack.Count == 0)
                    {
                        Path tpath = new Path();
                        tpath.path = new List<int>();
                        tpath.iterator = 0;

                        for (int i = 0; i < cmesh.point2Points[boundary[0]].Count; i++)
                        {
                            if (dic.ContainsKey(cmesh.point2Points[boundary[0]][i]))
                            {
                                tpath.path.Add(cmesh.point2Points[boundary[0]][i]);
                            }
                        }
                        stack.Push(tpath);

                        loopedLine.Add(boundary[0]);
                    }
                    else
                    {
                        Path cpath = stack.Peek();
                        int idx = cpath.path[cpath.iterator];

                        //cur node has been visited!
                        while (loopedLine.Contains(idx))
                        {
                            cpath.iterator++;
                            while (cpath.iterator + 1 > cpath.path.Count)
                            {
                                if (loopedLine.Count == 1)
                                {
                                    return null;
                                }

                                loopedLine.RemoveAt(loopedLine.Count - 1);
                                stack.Pop();
                                cpath = stack.Peek();
                                cpath.iterator += 1;
                            }
                            idx = cpath.path[cpath.iterator];

                            stack.Pop();
                            stack.Push(cpath);
                        }

                        if (dic.ContainsKey(idx))
                        {
                            Path tpath = new Path();
                            tpath.path = new List<int>();
                            tpath.iterator = 0;

                            for (int i = 0; i < cmesh.point2Points[idx].Count; i++)
                            {
                                if (dic.ContainsKey(cmesh.point2Points[idx][i]))
                                {
                                    tpath.path.Add(cmesh.point2Points[idx][i]);
                                }
                            }
                            stack.Push(tpath);

                            loopedLine.Add(idx);
                        }
                        else
                        {
                            cpath.iterator++;
                            while (cpath.iterator + 1 > cpath.path.Count)
                            {
                                if (loopedLine.Count == 1)
                                {
                                    return null;
                                }

                                loopedLine.RemoveAt(loopedLine.Count - 1);
                                stack.Pop();

                                cpath = stack.Peek();
                                cpath.iterator += 1;
                            }

                            stack.Pop();
                            stack.Push(cpath);
                        }

                        // Stack depth equals the number of placed vertices, so the search stops at
                        // the first path of full length.
                        if (dic.Count == stack.Count)
                        {
                            break;
                        }
                    }
                }

                return loopedLine;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 修剪牙齿集合
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="vector"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static ComputableMesh TrimModel(ComputableMesh cmesh, Vector3D vector, Point3D p)
        {
            // Cuts away the part of the mesh in front of p along vector: a vertex is dropped when
            // the angle between vector and the direction from p to it is under 90 degrees, every
            // triangle touching a dropped vertex goes too, and the rest are renumbered compactly.
            // A new ComputableMesh is returned and cmesh keeps its own geometry and tables.
            try
            {
                currentProcessName = "Trim Model";

                Dictionary<int, int> candidatePoint = new Dictionary<int, int>();
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    // Math.PI / 2 is 90 degrees, so points at exactly a right angle to vector, on
                    // the plane through p, are kept.
                    if (Vector3D.AngleBetween(vector, new Vector3D(p, cmesh.Vertices[i])) < Math.PI / 2)
                    {
                        candidatePoint.Add(i, 0);
                    }
                }

                Dictionary<IndexTriangle, int> removeTriangle = new Dictionary<IndexTriangle, int>();
                foreach (int i in candidatePoint.Keys)
                {
                    for (int j = 0; j < cmesh.point2Triangles[i].Count; j++)
                    {
                        if (!removeTriangle.ContainsKey(cmesh.point2Triangles[i][j]))
                        {
                            removeTriangle.Add(cmesh.point2Triangles[i][j], 0);
                        }
                    }
                }

                Dictionary<int, int> deleteKeys = new Dictionary<int, int>();

                // deleteKeys maps each kept old index to its new one: with five vertices and {1,
                // 3} dropped, 0, 2 and 4 become 0, 1 and 2.
                Point3D[] newPts = new Point3D[cmesh.Vertices.Length - candidatePoint.Count];
                int count = 0;
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    if (!candidatePoint.ContainsKey(i))
                    {
                        newPts[count] = cmesh.Vertices[i];
                        deleteKeys.Add(i, count);
                        count++;
                    }
                }

                // A triangle survives only when none of its corners was dropped, so every corner
                // has an entry in deleteKeys; removeTriangle holds only triangles taken from
                // point2Triangles, so the array size matches the survivors.
                IndexTriangle[] newTrs = new IndexTriangle[cmesh.Triangles.Length - removeTriangle.Count];
                count = 0;
                for (int i = 0; i < cmesh.Triangles.Length; i++)
                {
                    if (!removeTriangle.ContainsKey(cmesh.Triangles[i]))
                    {
                        newTrs[count++] = new IndexTriangle(deleteKeys[cmesh.Triangles[i].V1], deleteKeys[cmesh.Triangles[i].V2], deleteKeys[cmesh.Triangles[i].V3]);
                    }
                }

                Mesh newMesh = new Mesh(newPts, newTrs);
                newMesh.UpdateNormals();

                #region Calculate Point Neighbour Triangles

                // Builds the adjacency tables of the trimmed mesh in the passed-in cmesh; its own
                // tables are put back before a fresh ComputableMesh is built and returned.
                List<IndexTriangle>[] keptPoint2Triangles = cmesh.point2Triangles;
                List<int>[] keptPoint2Points = cmesh.point2Points;
                cmesh.point2Triangles = new List<IndexTriangle>[newMesh.Vertices.Length];
                for (int i = 0; i < newMesh.Vertices.Length; i++)
                {
                    cmesh.point2Triangles[i] = new List<IndexTriangle>();
                }
                foreach (IndexTriangle it in newMesh.Triangles)
                {
                    cmesh.point2Triangles[it.V1].Add(it);
                    cmesh.point2Triangles[it.V2].Add(it);
                    cmesh.point2Triangles[it.V3].Add(it);
                }
                #endregion

                #region Calculate Point Neighbour Vertices

                cmesh.point2Points = new List<int>[newMesh.Vertices.Length];
                for (int i = 0; i < newMesh.Vertices.Length; i++)
                {
                    cmesh.point2Points[i] = new List<int>();
                    Dictionary<int, int> overlap = new Dictionary<int, int>();
                    overlap.Add(i, 0);
                    for (int j = 0; j < cmesh.point2Triangles[i].Count; j++)
                    {
                        if (!overlap.ContainsKey((cmesh.point2Triangles[i][j].V1)))
                        {
                            overlap.Add(cmesh.point2Triangles[i][j].V1, 0);
                        }

                        if (!overlap.ContainsKey((cmesh.point2Triangles[i][j].V2)))
                        {
                            overlap.Add(cmesh.point2Triangles[i][j].V2, 0);
                        }

                        if (!overlap.ContainsKey((cmesh.point2Triangles[i][j].V3)))
                        {
                            overlap.Add(cmesh.point2Triangles[i][j].V3, 0);
                        }
                    }
                    overlap.Remove(i);

                    foreach (int k in overlap.Keys)
                    {
                        cmesh.point2Points[i].Add(k);
                    }
                }
                #endregion

                cmesh.point2Triangles = keptPoint2Triangles;
                cmesh.point2Points = keptPoint2Points;
                cmesh = new ComputableMesh(newMesh);

                return cmesh;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// （x,y,z） -> （r,g,b）
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="bitmap"></param>
        public static void MapTexture(ComputableMesh cmesh, Bitmap bitmap)
        {
            // Colours each vertex from a bitmap at its UV coordinate, computing UV first if this
            // mesh has none. Colours go into PointRGB vertices, replacing plain Point3D vertices
            // in place; the VBO colour buffer isn't updated.
            try
            {
                currentProcessName = "Map Texture";

                if (cmesh.UV == null)
                {
                    cmesh.CalculateUV();
                }
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    // UV lies in [0, 1], so scaling by width - 1 and height - 1 and truncating
                    // stays inside the bitmap: on a 100 × 50 bitmap, UV (0.5, 1) reads pixel (49,
                    // 49).
                    Color c = bitmap.GetPixel((int)((bitmap.Width - 1) * cmesh.UV[i].X), (int)((bitmap.Height - 1) * cmesh.UV[i].Y));
                    Point3D p = cmesh.Vertices[i];
                    // A vertex that is already PointRGB keeps its object and only its colour
                    // changes.
                    if (!(p is PointRGB))
                    {
                        p = new PointRGB(p.X, p.Y, p.Z, c);
                        cmesh.Vertices[i] = p;
                    }
                    (p as PointRGB).R = c.R;
                    (p as PointRGB).G = c.G;
                    (p as PointRGB).B = c.B;
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 模型抽壳
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="deleteCount"></param>
        public static ComputableMesh DecimateModelData(ComputableMesh cmesh, int deleteCount)
        {
            // Lowers the vertex count by collapsing one-rings: away from the boundary each chosen
            // vertex pulls all its direct neighbours onto its own position, and welding equal
            // positions then merges them. The input's vertex array is overwritten and left with
            // coincident vertices, which is why MeshDecimation hands it a fresh copy; the returned
            // mesh is built from scratch.
            try
            {
                currentProcessName = "Decimate Model Data";

                List<int> boundary = GetBoundary(cmesh);
                List<int> vertices = new List<int>();
                List<IndexTriangle> triangles = new List<IndexTriangle>();
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    vertices.Add(i);
                }
                for (int i = 0; i < cmesh.Triangles.Length; i++)
                {
                    triangles.Add(cmesh.Triangles[i]);
                }

                Dictionary<int, int> exsit = new Dictionary<int, int>();
                foreach (int i in boundary)
                {
                    exsit.Add(i, 0);
                }

                // Boundary vertices and everything within two hops of them are protected, so the
                // outer edge and the rows next to it keep their shape.
                for (int i = 0; i < boundary.Count; i++)
                {
                    List<int> neighourPts = Neighbour02Point(boundary[i], cmesh);
                    for (int j = 0; j < neighourPts.Count; j++)
                    {
                        if (!exsit.ContainsKey(neighourPts[j]))
                        {
                            exsit.Add(neighourPts[j], 0);
                        }
                    }
                }

                // count tallies moved neighbours and is checked before each vertex, so the last
                // collapse can overshoot: with deleteCount 10 and nine moved so far, a vertex with
                // six neighbours still moves all six.
                int count = 0;
                for (int i = 0; i < vertices.Count; i++)
                {
                    if (count > deleteCount)
                    {
                        break;
                    }

                    if (!exsit.ContainsKey(vertices[i]))
                    {
                        List<int> neighourPts = Neighbour12Point(vertices[i], cmesh);
                        for (int j = 0; j < cmesh.point2Points[vertices[i]].Count; j++)
                        {
                            // The neighbour takes the centre's Point3D itself, so the welding
                            // below sees both as one key.
                            cmesh.Vertices[cmesh.point2Points[vertices[i]][j]] = cmesh.Vertices[vertices[i]];
                            count++;
                            if (!exsit.ContainsKey(cmesh.point2Points[vertices[i]][j]))
                            {
                                exsit.Add(cmesh.point2Points[vertices[i]][j], 0);
                            }
                        }
                        // Marking the one- and two-ring keeps later collapses away from vertices
                        // already merged or right next to them.
                        for (int j = 0; j < neighourPts.Count; j++)
                        {
                            if (!exsit.ContainsKey(neighourPts[j]))
                            {
                                exsit.Add(neighourPts[j], 0);
                            }
                        }
                    }

                }
                // New indices follow first appearance by position, so each collapsed ring becomes
                // one vertex: with vertex 10 and neighbours 11, 12 and 13 collapsed, all four get
                // the index of 10's position.
                Dictionary<Point3D, int> pDic = new Dictionary<Point3D, int>();
                for (int i = 0; i < vertices.Count; i++)
                {
                    if (!pDic.ContainsKey(cmesh.Vertices[vertices[i]]))
                    {
                        pDic.Add(cmesh.Vertices[vertices[i]], pDic.Count);
                    }
                }

                // Triangles are remapped through positions, and repeated results are kept once.
                Dictionary<IndexTriangle, int> newTriangle = new Dictionary<IndexTriangle, int>();
                foreach (IndexTriangle it in triangles)
                {
                    IndexTriangle newIt = new IndexTriangle(pDic[cmesh.Vertices[it.V1]], pDic[cmesh.Vertices[it.V2]], pDic[cmesh.Vertices[it.V3]]);
                    if (!newTriangle.ContainsKey(newIt))
                    {
                        newTriangle.Add(newIt, 0);
                    }
                }

                List<IndexTriangle> removeLines = new List<IndexTriangle>();
                foreach (IndexTriangle it in newTriangle.Keys)
                {
                    // A triangle with two equal indices had two corners merged and has no area, so
                    // it is dropped; (10, 11, 20) after collapsing 11 onto 10 becomes such a
                    // triangle.
                    if (it.V1 == it.V2 || it.V2 == it.V3 || it.V1 == it.V3)
                    {
                        removeLines.Add(it);
                    }
                }

                for (int i = 0; i < removeLines.Count; i++)
                {
                    newTriangle.Remove(removeLines[i]);
                }

                List<int> verticesN = new List<int>();
                foreach (int i in pDic.Values)
                {
                    verticesN.Add(i);
                }

                for (int i = 0; i < verticesN.Count; i++)
                {
                    if (cmesh.point2Triangles[verticesN[i]].Count > cmesh.point2Points[verticesN[i]].Count)
                    {
                        List<IndexTriangle> tris = new List<IndexTriangle>();
                        for (int j = 0; j < cmesh.point2Triangles[verticesN[i]].Count; j++)
                        {
                            tris.Add(cmesh.point2Triangles[verticesN[i]][j]);
                        }

                        for (int j = 0; j < tris.Count - 1; j++)
                        {
                            for (int k = j + 1; k < tris.Count; k++)
                            {
                                if (IsTrianglesEqual(tris[j], tris[k]))
                                {
                                    newTriangle.Remove(tris[k]);
                                }
                            }
                        }
                    }
                }

                Point3D[] newPts = new Point3D[pDic.Count];
                IndexTriangle[] newTris = new IndexTriangle[newTriangle.Count];

                count = 0;
                foreach (Point3D p in pDic.Keys)
                {
                    newPts[count++] = p;
                }

                count = 0;
                foreach (IndexTriangle it in newTriangle.Keys)
                {
                    newTris[count++] = it;
                }

                Mesh mesh = new Mesh(newPts, newTris);

                return new ComputableMesh(mesh);
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 结点颜色设置
        /// </summary>
        /// <param name="p"></param>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        public static void ColorNode(Point3D p, byte r, byte g, byte b)
        {
            // p must be a PointRGB: for a plain Point3D the as cast yields null and the first
            // assignment throws NullReferenceException, which reaches the caller.
            try
            {
                currentProcessName = "Color Node";

                (p as PointRGB).R = r;
                (p as PointRGB).G = g;
                (p as PointRGB).B = b;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Color 结点颜色设置
        /// </summary>
        /// <param name="p"></param>
        /// <param name="color"></param>
        public static void ColorNode(Point3D p, Color color)
        {
            try
            {
                currentProcessName = "Color Node";

                ColorNode(p, color.R, color.G, color.B);
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 计算三角面片法线方向
        /// </summary>
        /// <param name="tri"></param>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        public static Vector3D TriangleNormal(IndexTriangle tri, ComputableMesh cmesh)
        {
            // Unit normal from the cross product of V1→V2 and V1→V3, so its direction follows the
            // winding; CalculateTriangleNormal gives the same direction without normalising.
            try
            {
                currentProcessName = "Triangle Normal";

                Point3D v1 = cmesh.Vertices[tri.V2] - cmesh.Vertices[tri.V1];
                Point3D v2 = cmesh.Vertices[tri.V3] - cmesh.Vertices[tri.V1];

                Vector3D v = new Vector3D();

                v = Vector3D.Cross(v1, v2);
                v.Normalize();

                return v;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 计算三角面片面积
        /// </summary>
        /// <param name="tri"></param>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        public static double TriangleAera(IndexTriangle tri, ComputableMesh cmesh)
        {
            try
            {
                currentProcessName = "Triangle Aera";

                double a = cmesh.Vertices[tri.V1].DistanceTo(cmesh.Vertices[tri.V2]);
                double b = cmesh.Vertices[tri.V1].DistanceTo(cmesh.Vertices[tri.V3]);
                double c = cmesh.Vertices[tri.V2].DistanceTo(cmesh.Vertices[tri.V3]);

                // Heron's formula from the three side lengths: sides 3, 4 and 5 give p = 6 and
                // sqrt(6 · 3 · 2 · 1) = 6. For a nearly flat triangle rounding can push the
                // product below zero, and Math.Sqrt then returns NaN.
                double p = (a + b + c) / 2;

                return Math.Sqrt((p) * (p - a) * (p - b) * (p - c));
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 查看点的法线方向
        /// </summary>
        /// <param name="point"></param>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        public static Vector3D PointNormal(int point, ComputableMesh cmesh)
        {
            // Averages the unit normals of the adjacent triangles weighted by area; dividing by
            // the total area only rescales, and Normalize sets the length. The constructor calls
            // this for every vertex to fill the VBO normals.
            try
            {
                currentProcessName = "Point Normal";

                Vector3D normal = new Vector3D(0, 0, 0);
                double totalAera = 0;
                for (int i = 0; i < cmesh.point2Triangles[point].Count; ++i)
                {
                    double a = TriangleAera(cmesh.point2Triangles[point][i], cmesh);
                    totalAera += TriangleAera(cmesh.point2Triangles[point][i], cmesh);
                    normal += a * TriangleNormal(cmesh.point2Triangles[point][i], cmesh);
                }

                normal = normal / totalAera;
                normal.Normalize();

                return normal;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 查看点的法线方向 overload
        /// </summary>
        /// <param name="point"></param>
        /// <param name="cmehs"></param>
        /// <returns></returns>
        public static Vector3D PointNormal(Point3D point, ComputableMesh cmehs)
        {
            // The point is first snapped to its nearest vertex by PointIndex, which throws when
            // none lies within distance 5.
            return PointNormal(PointIndex(point, cmehs), cmehs);
        }

        /// <summary>
        /// 获取点的序号
        /// </summary>
        /// <param name="point"></param>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        public static int PointIndex(Point3D point, ComputableMesh cmesh)
        {
            // Linear nearest-vertex search; it throws when the mesh has no vertices or the nearest
            // one is farther than 5, in the mesh's own units.
            try
            {
                double mindis = Double.MaxValue;
                int minidx = -1;
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    if (point.DistanceTo(cmesh.Vertices[i]) < mindis)
                    {
                        mindis = point.DistanceTo(cmesh.Vertices[i]);
                        minidx = i;
                    }
                }

                if (minidx == -1 || mindis > 5)
                {
                    throw new Exception("point breaks away from mesh");
                }
                return minidx;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 光滑边界
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="couplePt"></param>
        /// <returns></returns>
        public static ComputableMesh SmoothBoundary(ComputableMesh cmesh, out Dictionary<Point3D, Point3D> couplePt)
        {
            // Moves the outer boundary toward a smoother curve in place and records in couplePt
            // where each boundary point moved from and to. GetBoundary finds boundary vertices in
            // index order and GetLoopedLine orders them; if that fails the mesh comes back
            // untouched with an empty couplePt. rMesh is cmesh itself, so the caller's mesh is the
            // one modified.
            try
            {
                currentProcessName = "Smooth Boundary";

                ComputableMesh rMesh = cmesh;
                couplePt = new Dictionary<Point3D, Point3D>();
                int iterator = 0;
                List<int> bound = GetBoundary(rMesh);

                bound = GetLoopedLine(rMesh, bound);
                if (bound == null)
                {
                    return rMesh;
                }

                // Original positions are saved before any pass so couplePt can pair them with the
                // final ones.
                Dictionary<int, Point3D> hasSmoothed = new Dictionary<int, Point3D>();
                foreach (int i in bound)
                {
                    hasSmoothed.Add(i, rMesh.Vertices[i]);
                }

                do
                {
                    Dictionary<int, Point3D> hasSMoothedOnce = new Dictionary<int, Point3D>();
                    Dictionary<int, Point3D> hasSMoothedOnceTemp = new Dictionary<int, Point3D>();

                    for (int i = 0; i < bound.Count; i++)
                    {
                        hasSMoothedOnce.Add(bound[i], rMesh.Vertices[bound[i]]);
                    }

                    // Each pass moves every boundary point halfway toward the midpoint of its two
                    // loop neighbours, all from positions taken at the start of the pass. With
                    // neighbours at (0,0,0) and (2,0,0), a point at (1,1,0) has midpoint (1,0,0)
                    // and moves to (1,0.5,0).
                    double weight = 1 / 2.0;
                    for (int i = 0; i < hasSMoothedOnce.Count; i++)
                    {
                        int nextIdx = i + 1;
                        int beforeIdx = i - 1;

                        // Indices wrap at both ends because the boundary is a closed loop: the
                        // first point's previous neighbour is the last one.
                        if (nextIdx == hasSMoothedOnce.Count)
                        {
                            nextIdx -= hasSMoothedOnce.Count;
                        }
                        if (beforeIdx < 0)
                        {
                            beforeIdx += hasSMoothedOnce.Count;
                        }

                        Point3D p = (hasSMoothedOnce.Values.ElementAt(nextIdx) + hasSMoothedOnce.Values.ElementAt(beforeIdx)) / 2;
                        Point3D pFin = hasSMoothedOnce.Values.ElementAt(i) + weight * (p - hasSMoothedOnce.Values.ElementAt(i));
                        hasSMoothedOnceTemp.Add(hasSMoothedOnce.Keys.ElementAt(i), pFin);
                    }

                    hasSMoothedOnce = hasSMoothedOnceTemp;
                    // Results go back into the vertex array in place; interior vertices don't
                    // follow, and the VBO buffer changes only when UpdateVBOMesh is called.
                    for (int i = 0; i < rMesh.Vertices.Length; i++)
                    {
                        if (hasSMoothedOnceTemp.ContainsKey(i))
                        {
                            rMesh.Vertices[i] = hasSMoothedOnceTemp[i];
                        }
                    }
                    // The do-while runs for iterator 0 through 5, which is six passes.
                    iterator++;

                } while (iterator <= 5);


                // The constructor welded equal positions, so original boundary positions are
                // distinct and each couplePt key is added once.
                foreach (int i in hasSmoothed.Keys)
                {
                    couplePt.Add(hasSmoothed[i], rMesh.Vertices[i]);
                }
                return rMesh;

            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 光滑边界
        /// </summary>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        public static ComputableMesh SmoothBoundary(ComputableMesh cmesh)
        {
            // Same six passes of loop smoothing as the first overload, without recording the
            // moves.
            try
            {
                currentProcessName = "Smooth Boundary";

                ComputableMesh rMesh = cmesh;
                int iterator = 0;
                List<int> bound = GetBoundary(rMesh);

                bound = GetLoopedLine(rMesh, bound);
                if (bound == null)
                {
                    return rMesh;
                }

                do
                {
                    Dictionary<int, Point3D> hasSMoothedOnce = new Dictionary<int, Point3D>();
                    Dictionary<int, Point3D> hasSMoothedOnceTemp = new Dictionary<int, Point3D>();

                    for (int i = 0; i < bound.Count; i++)
                    {
                        hasSMoothedOnce.Add(bound[i], rMesh.Vertices[bound[i]]);
                    }

                    double weight = 1 / 2.0;
                    for (int i = 0; i < hasSMoothedOnce.Count; i++)
                    {
                        int nextIdx = i + 1;
                        int beforeIdx = i - 1;

                        if (nextIdx == hasSMoothedOnce.Count)
                        {
                            nextIdx -= hasSMoothedOnce.Count;
                        }
                        if (beforeIdx < 0)
                        {
                            beforeIdx += hasSMoothedOnce.Count;
                        }

                        Point3D p = (hasSMoothedOnce.Values.ElementAt(nextIdx) + hasSMoothedOnce.Values.ElementAt(beforeIdx)) / 2;
                        Point3D pFin = hasSMoothedOnce.Values.ElementAt(i) + weight * (p - hasSMoothedOnce.Values.ElementAt(i));
                        hasSMoothedOnceTemp.Add(hasSMoothedOnce.Keys.ElementAt(i), pFin);
                    }

                    hasSMoothedOnce = hasSMoothedOnceTemp;
                    for (int i = 0; i < rMesh.Vertices.Length; i++)
                    {
                        if (hasSMoothedOnceTemp.ContainsKey(i))
                        {
                            rMesh.Vertices[i] = hasSMoothedOnceTemp[i];
                        }
                    }
                    iterator++;

                } while (iterator <= 5);

                return rMesh;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// 光滑边界
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="hasRevised"></param>
        /// <param name="couplePt"></param>
        /// <returns></returns>
        public static ComputableMesh SmoothBoundary(ComputableMesh cmesh, Dictionary<Point3D, int> hasRevised, out Dictionary<Point3D, Point3D> couplePt)
        {
            // Same as the first overload, except that boundary points whose positions are keys in
            // hasRevised stay where they are.
            try
            {
                currentProcessName = "Smooth Boundary";

                ComputableMesh rMesh = cmesh;
                couplePt = new Dictionary<Point3D, Point3D>();
                int iterator = 0;
                List<int> bound = GetBoundary(rMesh);

                bound = GetLoopedLine(rMesh, bound);
                if (bound == null)
                {
                    return rMesh;
                }

                Dictionary<int, Point3D> hasSmoothed = new Dictionary<int, Point3D>();
                foreach (int i in bound)
                {
                    hasSmoothed.Add(i, rMesh.Vertices[i]);
                }

                do
                {
                    Dictionary<int, Point3D> hasSMoothedOnce = new Dictionary<int, Point3D>();
                    Dictionary<int, Point3D> hasSMoothedOnceTemp = new Dictionary<int, Point3D>();

                    for (int i = 0; i < bound.Count; i++)
                    {
                        hasSMoothedOnce.Add(bound[i], rMesh.Vertices[bound[i]]);
                    }

                    double weight = 1 / 2.0;
                    for (int i = 0; i < hasSMoothedOnce.Count; i++)
                    {
                        int nextIdx = i + 1;
                        int beforeIdx = i - 1;

                        if (nextIdx == hasSMoothedOnce.Count)
                        {
                            nextIdx -= hasSMoothedOnce.Count;
                        }
                        if (beforeIdx < 0)
                        {
                            beforeIdx += hasSMoothedOnce.Count;
                        }

                        // The check uses the point's current position; a held point never moves,
                        // so it keeps matching in every pass while its neighbours still average
                        // toward it.
                        if (hasRevised.ContainsKey(hasSMoothedOnce.Values.ElementAt(i)))
                        {
                            hasSMoothedOnceTemp.Add(hasSMoothedOnce.Keys.ElementAt(i), hasSMoothedOnce.Values.ElementAt(i));
                        }
                        else
                        {
                            Point3D p = (hasSMoothedOnce.Values.ElementAt(nextIdx) + hasSMoothedOnce.Values.ElementAt(beforeIdx)) / 2;
                            Point3D pFin = hasSMoothedOnce.Values.ElementAt(i) + weight * (p - hasSMoothedOnce.Values.ElementAt(i));
                            hasSMoothedOnceTemp.Add(hasSMoothedOnce.Keys.ElementAt(i), pFin);
                        }
                    }

                    hasSMoothedOnce = hasSMoothedOnceTemp;
                    for (int i = 0; i < rMesh.Vertices.Length; i++)
                    {
                        if (hasSMoothedOnceTemp.ContainsKey(i))
                        {
                            rMesh.Vertices[i] = hasSMoothedOnceTemp[i];
                        }
                    }
                    iterator++;

                } while (iterator <= 5);


                foreach (int i in hasSmoothed.Keys)
                {
                    couplePt.Add(hasSmoothed[i], rMesh.Vertices[i]);
                }
                return rMesh;

            }
            catch (Exception ex) { throw ex; }
        }



        /// <summary>
        /// 计算三角网格点邻接三角形
        /// </summary>
        private void CalculatePointNeighbourTriangles()
        {
            // Lists, for every vertex, the triangles that use it; each triangle goes into the
            // lists of all three corners. On failure the table becomes an empty array before the
            // exception is rethrown.
            try
            {
                currentProcessName = "Calculate Point Neighbour Triangles";

                this.point2Triangles = new List<IndexTriangle>[this.Vertices.Length];
                for (int i = 0; i < this.Vertices.Length; i++)
                {
                    this.point2Triangles[i] = new List<IndexTriangle>();
                }
                foreach (IndexTriangle it in this.Triangles)
                {
                    this.point2Triangles[it.V1].Add(it);
                    this.point2Triangles[it.V2].Add(it);
                    this.point2Triangles[it.V3].Add(it);
                }
            }
            catch (Exception ex) { this.point2Triangles = new List<IndexTriangle>[0]; throw ex; }
        }

        /// <summary>
        /// 计算三角网格点邻接点
        /// </summary>
        private void CalculatePointNeighbourVertices()
        {
            // Neighbours are the distinct other corners of a vertex's triangles; point2Triangles
            // must already be built.
            try
            {
                currentProcessName = "Calculate Point Neighbour Vertices";

                this.point2Points = new List<int>[this.Vertices.Length];
                for (int i = 0; i < this.Vertices.Length; i++)
                {
                    this.point2Points[i] = new List<int>();
                    // Seeding overlap with the vertex itself and removing it at the end keeps it
                    // out of its own list without a check per corner.
                    Dictionary<int, int> overlap = new Dictionary<int, int>();
                    overlap.Add(i, 0);
                    for (int j = 0; j < this.point2Triangles[i].Count; j++)
                    {
                        if (!overlap.ContainsKey((this.point2Triangles[i][j].V1)))
                        {
                            overlap.Add(this.point2Triangles[i][j].V1, 0);
                        }

                        if (!overlap.ContainsKey((this.point2Triangles[i][j].V2)))
                        {
                            overlap.Add(this.point2Triangles[i][j].V2, 0);
                        }

                        if (!overlap.ContainsKey((this.point2Triangles[i][j].V3)))
                        {
                            overlap.Add(this.point2Triangles[i][j].V3, 0);
                        }
                    }
                    overlap.Remove(i);

                    foreach (int k in overlap.Keys)
                    {
                        this.point2Points[i].Add(k);
                    }
                }
            }
            catch (Exception ex) { this.point2Points = new List<int>[0]; throw ex; }
        }

        /// <summary>
        /// 计算UV坐标系
        /// </summary>
        private void CalculateUV()
        {
            // Planar UV mapping: each vertex is projected onto a default-constructed Plane and the
            // bounding box of the projections is scaled to [0, 1] on both axes. A point halfway
            // between the smallest and largest projected X gets u = 0.5; a zero extent on either
            // axis divides by zero.
            try
            {
                currentProcessName = "Calculate UV";

                this.UV = new Vector2D[this.Vertices.Length];
                Plane p = new Plane();
                Point2D[] pts = new Point2D[this.Vertices.Length];
                for (int i = 0; i < this.Vertices.Length; i++)
                {
                    pts[i] = p.Project(this.Vertices[i]);
                }

                Point2D min = new Point2D(double.MaxValue, double.MaxValue);
                Point2D max = new Point2D(double.MinValue, double.MinValue);
                for (int i = 0; i < pts.Length; i++)
                {
                    if (min.X > pts[i].X)
                    {
                        min.X = pts[i].X;
                    }

                    if (min.Y > pts[i].Y)
                    {
                        min.Y = pts[i].Y;
                    }

                    if (max.X < pts[i].X)
                    {
                        max.X = pts[i].X;
                    }

                    if (max.Y < pts[i].Y)
                    {
                        max.Y = pts[i].Y;
                    }
                }

                for (int i = 0; i < this.UV.Length; i++)
                {
                    this.UV[i] = new Vector2D((pts[i].X - min.X) / (max.X - min.X), (pts[i].Y - min.Y) / (max.Y - min.Y));
                }
            }
            catch (Exception ex) { this.UV = new Vector2D[0]; throw ex; }
        }

        /// <summary>
        /// 用户自定义点集按比例减少点
        /// </summary>
        /// <param name="originalMesh"></param>
        /// <param name="rate"></param>
        /// <param name="smooth"></param>
        /// <returns></returns>
        public static ComputableMesh MeshDecimation(ComputableMesh originalMesh, double rate, bool smooth = true)
        {
            // Decimates a copy of originalMesh until it keeps about rate times its vertex count,
            // then optionally smooths it. Any exception makes it return originalMesh itself, which
            // none of the steps modifies.
            try
            {
                ComputableMesh cmesh = new ComputableMesh(originalMesh.mesh);
                int pointCounts = cmesh.Vertices.Length;
                // rate is the fraction kept: 1000 vertices and rate 0.6 give a target of 600, so
                // the first pass is asked to remove 400.
                int hopefulCounts = (int)(Math.Floor(pointCounts * rate));

                // Each pass may remove more or fewer vertices than asked, so passes repeat until
                // the count reaches the target or a pass removes nothing.
                while (pointCounts > hopefulCounts)
                {
                    int count = pointCounts - hopefulCounts;
                    cmesh = ComputableMesh.DecimateModelData(cmesh, count);
                    if (cmesh.Vertices.Length >= pointCounts)
                    {
                        break;
                    }
                    pointCounts = cmesh.Vertices.Length;
                }

                if (smooth)
                {
                    ComputableMesh cm = new ComputableMesh(cmesh.mesh);
                    // One iteration over one-ring neighbourhoods: the weight 0.6 pulls each
                    // non-boundary vertex toward its neighbours' average and the following -0.2
                    // pushes it back outward, which limits the shrinking a single positive step
                    // causes.
                    cmesh.Smooth(1, 1, 0.6, -0.2);
                    return new ComputableMesh(cmesh.mesh);
                }
                else
                {
                    return new ComputableMesh(cmesh.mesh);
                }
            }
            catch (Exception) { return originalMesh; }
        }

        /// <summary>
        /// 消除数据点
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        public static Mesh EliminateDuplicatedVertices(ComputableMesh cmesh, double tol = 0.00001)
        {
            // Merges vertices falling into the same grid cell of size tol. Each vertex is snapped
            // with NormalizePointDouble; the first vertex met in a cell becomes its
            // representative, and triangles using a later vertex of that cell are pointed at the
            // representative. Triangles are all kept, even those that merging makes degenerate.
            try
            {
                Dictionary<Point3D, int> pts = new Dictionary<Point3D, int>();
                Dictionary<Point3D, Point3D> treePts = new Dictionary<Point3D, Point3D>();
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    Point3D p = new Point3D(cmesh.Vertices[i].X, cmesh.Vertices[i].Y, cmesh.Vertices[i].Z);
                    // Cells come from truncation toward zero, so points closer than tol can still
                    // fall into different cells: with tol 0.001, 1.0004 and 1.0007 share a cell
                    // while 0.9999 and 1.0001 don't.
                    Point3D log = NormalizePointDouble(p, tol);
                    if (!treePts.ContainsKey(log))
                    {
                        treePts.Add(log, p);
                        pts.Add(p, pts.Count);
                    }
                }

                Point3D[] points = new Point3D[pts.Count];
                foreach (Point3D p in pts.Keys)
                {
                    points[pts[p]] = new Point3D(p.X, p.Y, p.Z);
                }

                List<IndexTriangle> tris = new List<IndexTriangle>();
                for (int i = 0; i < cmesh.Triangles.Length; i++)
                {
                    Point3D[] tripts = new Point3D[3] { cmesh.Vertices[cmesh.Triangles[i].V1], cmesh.Vertices[cmesh.Triangles[i].V2], cmesh.Vertices[cmesh.Triangles[i].V3] };

                    Point3D[] newTriPts = { new Point3D(), new Point3D(), new Point3D() };
                    bool[] changed = new bool[3];
                    int changeCount = 0;

                    for (int j = 0; j < tripts.Length; j++)
                    {
                        // A corner is looked up by exact position first; only a vertex whose cell
                        // already had a representative is redirected through that representative.
                        if (!pts.ContainsKey(tripts[j]))
                        {
                            Point3D log = NormalizePointDouble(new Point3D(tripts[j].X, tripts[j].Y, tripts[j].Z), tol);


                            newTriPts[j] = treePts[log];
                            changed[j] = true;
                            changeCount++;
                        }
                    }

                    int[] ttidx = new int[3];
                    for (int j = 0; j < ttidx.Length; j++)
                    {
                        ttidx[j] = changed[j] ? pts[newTriPts[j]] : pts[tripts[j]];
                    }
                    var idxtri = new IndexTriangle(ttidx[0], ttidx[1], ttidx[2]);

                    tris.Add(idxtri);
                }

                return new Mesh(points, tris);
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 消除数据点
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="fixIndices"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        public static Mesh EliminateDuplicatedVertices(ComputableMesh cmesh, List<int> fixIndices, double tol = 0.00001)
        {
            // Same merge, but the vertices in fixIndices are placed first, so they become their
            // cells' representatives, keep their exact positions and lead the output vertex order.
            try
            {
                Dictionary<Point3D, int> pts = new Dictionary<Point3D, int>();
                Dictionary<Point3D, Point3D> treePts = new Dictionary<Point3D, Point3D>();

                foreach (int i in fixIndices)
                {
                    Point3D p = new Point3D(cmesh.Vertices[i].X, cmesh.Vertices[i].Y, cmesh.Vertices[i].Z);
                    Point3D log = NormalizePointDouble(p, tol);
                    if (!treePts.ContainsKey(log))
                    {
                        treePts.Add(log, p);
                        pts.Add(p, pts.Count);
                    }
                }

                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    Point3D p = new Point3D(cmesh.Vertices[i].X, cmesh.Vertices[i].Y, cmesh.Vertices[i].Z);
                    Point3D log = NormalizePointDouble(p, tol);
                    if (!treePts.ContainsKey(log))
                    {
                        treePts.Add(log, p);
                        pts.Add(p, pts.Count);
                    }
                }

                Point3D[] points = new Point3D[pts.Count];
                foreach (Point3D p in pts.Keys)
                {
                    points[pts[p]] = new Point3D(p.X, p.Y, p.Z);
                }

                List<IndexTriangle> tris = new List<IndexTriangle>();
                for (int i = 0; i < cmesh.Triangles.Length; i++)
                {
                    Point3D[] tripts = new Point3D[3] { cmesh.Vertices[cmesh.Triangles[i].V1], cmesh.Vertices[cmesh.Triangles[i].V2], cmesh.Vertices[cmesh.Triangles[i].V3] };

                    Point3D[] newTriPts = { new Point3D(), new Point3D(), new Point3D() };
                    bool[] changed = new bool[3];
                    int changeCount = 0;

                    for (int j = 0; j < tripts.Length; j++)
                    {
                        if (!pts.ContainsKey(tripts[j]))
                        {
                            Point3D log = NormalizePointDouble(new Point3D(tripts[j].X, tripts[j].Y, tripts[j].Z), tol);


                            newTriPts[j] = treePts[log];
                            changed[j] = true;
                            changeCount++;
                        }
                    }

                    int[] ttidx = new int[3];
                    for (int j = 0; j < ttidx.Length; j++)
                    {
                        ttidx[j] = changed[j] ? pts[newTriPts[j]] : pts[tripts[j]];
                    }
                    var idxtri = new IndexTriangle(ttidx[0], ttidx[1], ttidx[2]);

                    tris.Add(idxtri);
                }

                return new Mesh(points, tris);
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 坐标收敛至整数
        /// </summary>
        /// <param name="p"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Point3D NormalizePointDouble(Point3D p, double value)
        {
            // The int cast truncates toward zero, snapping each coordinate to a multiple of value
            // with a smaller or equal magnitude: with value 0.01, 2.347 becomes 2.34 and -2.347
            // becomes -2.34, so the cell around zero is twice as wide as the others. Each
            // coordinate divided by value must fit in an int; with value 1E-05 that limits
            // coordinates to about ±21474.
            return
                new Point3D
                {
                    X = (int)((p.X / value)) * value,
                    Y = (int)((p.Y / value)) * value,
                    Z = (int)((p.Z / value)) * value
                };
        }

        /// <summary>
        /// 网格光滑保持一些点不变
        /// </summary>
        /// <param name="fixedPoints"></param>
        /// <param name="smoothNeighborCount"></param>
        /// <param name="iterationCount"></param>
        /// <param name="alpha"></param>
        /// <param name="beta"></param>
        public void SmoothKeepFixedPoints(HashSet<int> fixedPoints, int smoothNeighborCount, int iterationCount, double alpha, double beta)
        {
            // Two-step smoothing of every vertex outside fixedPoints: each iteration moves
            // vertices toward their smoothNeighborCount-ring average by alpha, then again by beta,
            // where a negative beta moves them away. With alpha 0.5, a vertex at (0,0,0) whose
            // neighbours average (2,0,0) moves to (1,0,0). Triangles don't change, so the
            // adjacency tables stay valid; Center, Radius and the VBO buffer aren't updated.
            try
            {
                // Each half-step fills pData for every vertex before copying it into the mesh
                // element by element, so all vertices of a half-step average the positions from
                // before it.
                Point3D[] pData = new Point3D[this.Vertices.Length];

                int nIter = 0;
                while (nIter++ < iterationCount)
                {
                    for (int i = 0; i < this.Vertices.Length; i++)
                    {
                        if (!fixedPoints.Contains(i))
                        {
                            List<int> neighbrs = ComputableMesh.NeighbourhoodPoints(i, smoothNeighborCount, this);
                            List<Point3D> pts = IndicesToPoints(neighbrs);
                            Point3D avgPoint = AvgPoint(pts);
                            pData[i] = avgPoint * alpha + (1 - alpha) * this.Vertices[i];

                        }
                        else
                        {
                            pData[i] = new Point3D(this.Vertices[i].X, this.Vertices[i].Y, this.Vertices[i].Z);
                        }
                    }

                    for (int i = 0; i < this.mesh.Vertices.Length; i++)
                    {
                        this.mesh.Vertices[i] = pData[i];
                    }

                    // A beta of zero would leave every point where it is, so that half-step is
                    // skipped.
                    if (beta == 0) { continue; }

                    for (int i = 0; i < this.Vertices.Length; i++)
                    {
                        if (!fixedPoints.Contains(i))
                        {
                            List<int> neighbrs = ComputableMesh.NeighbourhoodPoints(i, smoothNeighborCount, this);
                            List<Point3D> pts = IndicesToPoints(neighbrs);
                            Point3D avgPoint = AvgPoint(pts);
                            pData[i] = avgPoint * beta + (1 - beta) * this.Vertices[i];

                        }
                        else
                        {
                            pData[i] = new Point3D(this.Vertices[i].X, this.Vertices[i].Y, this.Vertices[i].Z);
                        }
                    }
                    for (int i = 0; i < this.mesh.Vertices.Length; i++)
                    {
                        this.mesh.Vertices[i] = pData[i];
                    }
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 网格光滑保持某区域内点不变
        /// </summary>
        /// <param name="fixedPoints"></param>
        /// <param name="givenPoints"></param>
        /// <param name="smoothNeighborCount"></param>
        /// <param name="iterationCount"></param>
        /// <param name="alpha"></param>
        /// <param name="beta"></param>
        public void SmoothModel(HashSet<int> fixedPoints, HashSet<int> givenPoints, int smoothNeighborCount, int iterationCount, double alpha, double beta)
        {
            // Same two-step smoothing, limited to vertices that are in givenPoints and not in
            // fixedPoints; all others are copied through unchanged.
            try
            {
                Point3D[] pData = new Point3D[this.Vertices.Length];

                int nIter = 0;
                while (nIter++ < iterationCount)
                {
                    for (int i = 0; i < this.Vertices.Length; i++)
                    {
                        if (!fixedPoints.Contains(i) && givenPoints.Contains(i))
                        {
                            List<int> neighbrs = ComputableMesh.NeighbourhoodPoints(i, smoothNeighborCount, this);
                            List<Point3D> pts = IndicesToPoints(neighbrs);
                            Point3D avgPoint = AvgPoint(pts);
                            pData[i] = avgPoint * alpha + (1 - alpha) * this.Vertices[i];

                        }
                        else
                        {
                            pData[i] = new Point3D(this.Vertices[i].X, this.Vertices[i].Y, this.Vertices[i].Z);
                        }
                    }

                    for (int i = 0; i < this.mesh.Vertices.Length; i++)
                    {
                        this.mesh.Vertices[i] = pData[i];
                    }

                    if (beta == 0) { continue; }

                    for (int i = 0; i < this.Vertices.Length; i++)
                    {
                        if (!fixedPoints.Contains(i) && givenPoints.Contains(i))
                        {
                            List<int> neighbrs = ComputableMesh.NeighbourhoodPoints(i, smoothNeighborCount, this);
                            List<Point3D> pts = IndicesToPoints(neighbrs);
                            Point3D avgPoint = AvgPoint(pts);
                            pData[i] = avgPoint * beta + (1 - beta) * this.Vertices[i];

                        }
                        else
                        {
                            pData[i] = new Point3D(this.Vertices[i].X, this.Vertices[i].Y, this.Vertices[i].Z);
                        }
                    }
                    for (int i = 0; i < this.mesh.Vertices.Length; i++)
                    {
                        this.mesh.Vertices[i] = pData[i];
                    }
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 光滑处理数据点，不包括 exceptPoints 中的结点
        /// </summary>
        /// <param name="exceptPoints"></param>
        /// <param name="nSmooth"></param>
        /// <param name="nIter"></param>
        /// <param name="alpha"></param>
        /// <param name="beta"></param>
        public void SmoothExceptPoints(Dictionary<int, int> exceptPoints, int nSmooth, int nIter, double alpha, double beta)
        {
            // Same two-step smoothing for every vertex not in exceptPoints, but pData goes to the
            // mesh through the Vertices setter after each half-step. There is no shortcut for beta
            // zero; that half-step computes avg * 0 + 1 * v, which leaves positions as they are.
            try
            {
                Point3D[] pData = new Point3D[this.Vertices.Length];

                int iterator = 0;
                while (iterator++ < nIter)
                {
                    for (int i = 0; i < this.Vertices.Length; i++)
                    {
                        if (!exceptPoints.ContainsKey(i))
                        {
                            List<int> neighbrs = ComputableMesh.NeighbourhoodPoints(i, nSmooth, this);
                            List<Point3D> pts = IndicesToPoints(neighbrs);
                            Point3D avgPoint = AvgPoint(pts);
                            pData[i] = avgPoint * alpha + (1 - alpha) * this.Vertices[i];

                        }
                        else
                        {
                            pData[i] = new Point3D(this.Vertices[i].X, this.Vertices[i].Y, this.Vertices[i].Z);
                        }
                    }

                    this.mesh.Vertices = pData;

                    for (int i = 0; i < this.Vertices.Length; i++)
                    {
                        if (!exceptPoints.ContainsKey(i))
                        {
                            List<int> neighbrs = ComputableMesh.NeighbourhoodPoints(i, nSmooth, this);
                            List<Point3D> pts = IndicesToPoints(neighbrs);
                            Point3D avgPoint = AvgPoint(pts);
                            pData[i] = avgPoint * beta + (1 - beta) * this.Vertices[i];

                        }
                        else
                        {
                            pData[i] = new Point3D(this.Vertices[i].X, this.Vertices[i].Y, this.Vertices[i].Z);
                        }
                    }
                    this.mesh.Vertices = pData;
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 光滑点在 givenPoints 中的
        /// </summary>
        /// <param name="givenPoints"></param>
        /// <param name="nSmooth"></param>
        /// <param name="nIter"></param>
        /// <param name="alpha"></param>
        /// <param name="beta"></param>
        public void SmoothGivenPoints(Dictionary<int,int> givenPoints, int nSmooth, int nIter, double alpha, double beta)
        {
            // Smooths only vertices in givenPoints, holding fixed those returned by
            // CalculateMeshBound, which is the ordered outer boundary when one is cached and
            // otherwise every vertex passing the degree test.
            try
            {
                Point3D[] pData = new Point3D[this.Vertices.Length];

                Dictionary<int, int> boundDic = new Dictionary<int, int>();
                foreach(int i in this.CalculateMeshBound)
                {
                    if (!boundDic.ContainsKey(i))
                    {
                        boundDic.Add(i, 0);
                    }
                }
                    int iterator = 0;
                while (iterator++ < nIter)
                {
                    for (int i = 0; i < this.Vertices.Length; i++)
                    {
                        if (!boundDic.ContainsKey(i)&&givenPoints.ContainsKey(i))
                        {
                            List<int> neighbrs = ComputableMesh.NeighbourhoodPoints(i, nSmooth, this);
                            List<Point3D> pts = IndicesToPoints(neighbrs);
                            Point3D avgPoint = AvgPoint(pts);
                            pData[i] = avgPoint * alpha + (1 - alpha) * this.Vertices[i];

                        }
                        else
                        {
                            pData[i] = new Point3D(this.Vertices[i].X, this.Vertices[i].Y, this.Vertices[i].Z);
                        }
                    }

                    this.mesh.Vertices = pData;

                    for (int i = 0; i < this.Vertices.Length; i++)
                    {
                        if (!boundDic.ContainsKey(i) && givenPoints.ContainsKey(i))
                        {
                            List<int> neighbrs = ComputableMesh.NeighbourhoodPoints(i, nSmooth, this);
                            List<Point3D> pts = IndicesToPoints(neighbrs);
                            Point3D avgPoint = AvgPoint(pts);
                            pData[i] = avgPoint * beta + (1 - beta) * this.Vertices[i];

                        }
                        else
                        {
                            pData[i] = new Point3D(this.Vertices[i].X, this.Vertices[i].Y, this.Vertices[i].Z);
                        }
                    }
                    this.mesh.Vertices = pData;
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 光滑处理数据点，不包括边界
        /// </summary>
        /// <param name="nSmooth"></param>
        /// <param name="nIter"></param>
        /// <param name="alpha"></param>
        /// <param name="beta"></param>
        public void Smooth(int nSmooth, int nIter, double alpha, double beta)
        {
            // Smooths every vertex except those from CalculateMeshBound, with one alpha and one
            // beta half-step per iteration over nSmooth-ring averages; MeshDecimation calls it
            // with a one-ring, one iteration and weights 0.6 and -0.2.
            try
            {
                Point3D[] pData = new Point3D[this.Vertices.Length];

                Dictionary<int, int> boundDic = new Dictionary<int, int>();
                foreach (int i in this.CalculateMeshBound)
                {
                    if (!boundDic.ContainsKey(i))
                    {
                        boundDic.Add(i, 0);
                    }
                }

                int iterator = 0;
                while (iterator++ < nIter)
                {
                    for (int i = 0; i < this.Vertices.Length; i++)
                    {
                        if (!boundDic.ContainsKey(i))
                        {
                            List<int> neighbrs = ComputableMesh.NeighbourhoodPoints(i, nSmooth, this);
                            List<Point3D> pts = IndicesToPoints(neighbrs);
                            Point3D avgPoint = AvgPoint(pts);
                            pData[i] = avgPoint * alpha + (1 - alpha) * this.Vertices[i];

                        }
                        else
                        {
                            pData[i] = new Point3D(this.Vertices[i].X, this.Vertices[i].Y, this.Vertices[i].Z);
                        }
                    }

                    this.mesh.Vertices = pData;

                    for (int i = 0; i < this.Vertices.Length; i++)
                    {
                        if (!boundDic.ContainsKey(i))
                        {
                            List<int> neighbrs = ComputableMesh.NeighbourhoodPoints(i, nSmooth, this);
                            List<Point3D> pts = IndicesToPoints(neighbrs);
                            Point3D avgPoint = AvgPoint(pts);
                            pData[i] = avgPoint * beta + (1 - beta) * this.Vertices[i];

                        }
                        else
                        {
                            pData[i] = new Point3D(this.Vertices[i].X, this.Vertices[i].Y, this.Vertices[i].Z);
                        }
                    }
                    this.mesh.Vertices = pData;
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 点集中点的求均值
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        private Point3D AvgPoint(List<Point3D> pts)
        {
            // Plain centroid; an empty list, which a vertex with no neighbours produces, divides
            // by a count of zero.
            try
            {
                Point3D sum = new Point3D(0, 0, 0);
                foreach (Point3D p in pts)
                {
                    sum += p;
                }

                return sum / pts.Count;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 序号序列对应到三维坐标序列
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        private List<Point3D> IndicesToPoints(List<int> ids)
        {
            try
            {
                List<Point3D> pts = new List<Point3D>();
                foreach (int id in ids)
                {
                    pts.Add(this.Vertices[id]);
                }
                return pts;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// 两条线是否一样
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <returns></returns>
        private static bool IsIndexLineEqual(IndexLine l1, IndexLine l2)
        {
            // Compares directed edges, so (1, 2) and (2, 1) differ; NeedReverse relies on this,
            // since two consistently wound triangles run along their shared edge in opposite
            // directions.
            return l1.V1 == l2.V1 && l1.V2 == l2.V2;
        }
        /// <summary>
        /// 反向想的问题
        /// </summary>
        /// <param name="referTri"></param>
        /// <param name="targTri"></param>
        /// <param name="reverseTri"></param>
        /// <returns></returns>
        private static bool NeedReverse(IndexTriangle referTri, IndexTriangle targTri, out IndexTriangle reverseTri)
        {
            // Reports whether targTri runs along an edge of referTri in the same direction,
            // meaning the two are wound inconsistently, and returns targTri with V2 and V3
            // swapped. For referTri (0,1,2) and targTri (1,2,3), both contain 1→2, so the result
            // is (1,3,2), whose edge 2→1 now opposes the reference.
            try
            {
                reverseTri = new IndexTriangle();
                IndexLine[] referLines = new IndexLine[3]
                {
                new IndexLine(referTri.V1,referTri.V2),
                new IndexLine(referTri.V2,referTri.V3),
                new IndexLine(referTri.V3,referTri.V1),
                };

                IndexLine[] targLines = new IndexLine[3]
                {
                new IndexLine(targTri.V1,targTri.V2),
                new IndexLine(targTri.V2,targTri.V3),
                new IndexLine(targTri.V3,targTri.V1),
                };

                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        if (IsIndexLineEqual(referLines[i], targLines[j]))
                        {
                            reverseTri = new IndexTriangle(targTri.V1, targTri.V3, targTri.V2);
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Makes triangle winding consistent, starting from the first triangle and spreading across
        /// edges shared by exactly two triangles. Flips are applied to mesh.Triangles in place, and
        /// a new Mesh is returned with vertices renumbered in order of first use, so vertices no
        /// triangle uses are dropped. Fewer than two triangles returns the mesh as it is, and any
        /// exception yields null.
        /// </summary>
        public static Mesh UnifyNormal(Mesh mesh)
        {
            try
            {
                if (mesh.Triangles == null || mesh.Triangles.Length < 2)
                {
                    return mesh;
                }

                // lines maps each undirected edge to the triangles using it; an edge used by one
                // triangle or by more than two is not crossed below, so spreading stops at open
                // and non-manifold edges.
                Dictionary<Edge, List<IndexTriangle>> lines = new Dictionary<Edge, List<IndexTriangle>>();

                for (int i = 0; i < mesh.Triangles.Length; i++)
                {
                    IndexTriangle tri = mesh.Triangles[i];

                    Edge[] edge = new Edge[3] { new Edge(tri.V1, tri.V2), new Edge(tri.V2, tri.V3), new Edge(tri.V3, tri.V1) };
                    for (int j = 0; j < 3; j++)
                    {
                        if (lines.ContainsKey(edge[j]))
                        {
                            lines[edge[j]].Add(tri);
                        }
                        else
                        {
                            lines.Add(edge[j], new List<IndexTriangle> { tri });
                        }
                    }
                }

                // hasChanged marks visited triangles by sorted corner set, which stays the same
                // when a triangle is flipped; hasChecked marks edges so each is examined once;
                // changedTri maps an original triangle to its flipped form.
                Dictionary<TriangleVertex, int> hasChanged = new Dictionary<TriangleVertex, int>();
                Dictionary<Edge, int> hasChecked = new Dictionary<Edge, int>();
                Dictionary<IndexTriangle, IndexTriangle> changedTri = new Dictionary<IndexTriangle, IndexTriangle>();


                List<IndexTriangle> neighbourTris = new List<IndexTriangle>();
                neighbourTris.Add(mesh.Triangles[0]);
                // iterator is where the search for a new seed resumes, scanning triangles backward
                // from the end.
                int iterator = mesh.Triangles.Length - 1;
                int count = 0;

                while (true)
                {
                    //create the nextTris!
                    Dictionary<IndexTriangle, int> nextLevelTris = new Dictionary<IndexTriangle, int>();
                    for (int i = 0; i < neighbourTris.Count; i++)
                    {
                        TriangleVertex tv = new TriangleVertex(neighbourTris[i]);

                        //marked
                        if (!hasChanged.ContainsKey(tv))
                        {
                            hasChanged.Add(tv, 0);
                        }

                        //there are three edges in one triangle, there are three neighbour triangle, get them!
                        Edge[] edges = new Edge[3] { new Edge(neighbourTris[i].V1, neighbourTris[i].V2), new Edge(neighbourTris[i].V2, neighbourTris[i].V3), new Edge(neighbourTris[i].V3, neighbourTris[i].V1) };
                        for (int j = 0; j < 3; j++)
                        {
                            //check normal orientation for this edge's pair!
                            if (!hasChecked.ContainsKey(edges[j]))
                            {
                                hasChecked.Add(edges[j], 0);

                                // One of the two triangles on the edge is the current one, already
                                // marked, so only the other is examined.
                                List<IndexTriangle> pairTris = lines[edges[j]];
                                //if there are just two!
                                if (pairTris.Count == 2)
                                {
                                    //deal with the two triangles!
                                    for (int k = 0; k < 2; k++)
                                    {
                                        TriangleVertex fVertex = new TriangleVertex(pairTris[k]);

                                        //hasn't been maked
                                        if (!hasChanged.ContainsKey(fVertex))
                                        {
                                            //need reverse?
                                            IndexTriangle reverseTri;
                                            // The neighbour is compared with the current triangle
                                            // in its possibly flipped form, since flipped versions
                                            // are what move on to the next level.
                                            if (NeedReverse(neighbourTris[i], pairTris[k], out reverseTri))
                                            {
                                                //hasn't been created
                                                if (!changedTri.ContainsKey(pairTris[k]))
                                                {
                                                    changedTri.Add(pairTris[k], reverseTri);
                                                }

                                                //updata the pair tri
                                                lines[edges[j]][k] = reverseTri;

                                                //copy to next tris
                                                if (!nextLevelTris.ContainsKey(reverseTri))
                                                {
                                                    nextLevelTris.Add(reverseTri, 0);
                                                }
                                            }
                                            else
                                            {
                                                //copy to next tris
                                                if (!nextLevelTris.ContainsKey(pairTris[k]))
                                                {
                                                    nextLevelTris.Add(pairTris[k], 0);
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }

                    if (hasChanged.Count == mesh.Triangles.Length)
                    {
                        break;
                    }
                    // The frontier is empty while some triangles remain unvisited, so a new seed
                    // is taken from those and keeps its own winding. The counter caps these
                    // restarts and also ends the loop when the backward scan, which stops before
                    // index 0, finds no seed.
                    if (nextLevelTris.Count == 0)
                    {
                        count++;

                        if (count > 51)
                        {
                            break;
                        }
                        for (int k = iterator; k > 0; k--)
                        {
                            if (!hasChanged.ContainsKey(new TriangleVertex(mesh.Triangles[k])))
                            {
                                iterator = k - 1;

                                nextLevelTris.Add(mesh.Triangles[k], 0);
                                break;
                            }
                        }
                    }

                    //update the next level tris!
                    neighbourTris = nextLevelTris.Keys.ToList();
                }


                // With no flips the input mesh itself is returned, without renumbering.
                if (changedTri.Count == 0)
                {
                    return mesh;
                }

                for (int i = 0; i < mesh.Triangles.Length; i++)
                {
                    if (changedTri.ContainsKey(mesh.Triangles[i]))
                    {
                        mesh.Triangles[i] = changedTri[mesh.Triangles[i]];
                    }
                }

                // Vertices are renumbered by first use over the triangles and keyed by position,
                // so distinct indices sharing a position also merge.
                Dictionary<Point3D, int> newMeshPtIdxs = new Dictionary<Point3D, int>();
                for (int i = 0; i < mesh.Triangles.Length; i++)
                {
                    if (!newMeshPtIdxs.ContainsKey(mesh.Vertices[mesh.Triangles[i].V1]))
                    {
                        newMeshPtIdxs.Add(mesh.Vertices[mesh.Triangles[i].V1], newMeshPtIdxs.Count);
                    }

                    if (!newMeshPtIdxs.ContainsKey(mesh.Vertices[mesh.Triangles[i].V2]))
                    {
                        newMeshPtIdxs.Add(mesh.Vertices[mesh.Triangles[i].V2], newMeshPtIdxs.Count);
                    }

                    if (!newMeshPtIdxs.ContainsKey(mesh.Vertices[mesh.Triangles[i].V3]))
                    {
                        newMeshPtIdxs.Add(mesh.Vertices[mesh.Triangles[i].V3], newMeshPtIdxs.Count);
                    }
                }

                List<IndexTriangle> newIdxTris = new List<IndexTriangle>();
                for (int i = 0; i < mesh.Triangles.Length; i++)
                {
                    newIdxTris.Add(new IndexTriangle(newMeshPtIdxs[mesh.Vertices[mesh.Triangles[i].V1]], newMeshPtIdxs[mesh.Vertices[mesh.Triangles[i].V2]], newMeshPtIdxs[mesh.Vertices[mesh.Triangles[i].V3]]));
                }
                return new Mesh(newMeshPtIdxs.Keys.ToArray(), newIdxTris.ToArray());
            }
            catch
            {
                return null;
            }

        }

        public static void ReverseNormal(Mesh mesh)
        {
            // Flips each triangle's winding by swapping V2 and V3 in the mesh's own triangle
            // array, so the caller's mesh sees the change; vertex data is untouched.
            for (int i = 0; i < mesh.Triangles.Length; ++i)
            {
                mesh.Triangles[i] = new IndexTriangle(mesh.Triangles[i].V1, mesh.Triangles[i].V3, mesh.Triangles[i].V2);
            }
            mesh = new Mesh(mesh.Vertices, mesh.Triangles);
        }





        /// <summary>
        /// 还原三角网格
        /// </summary>
        /// <param name="mesh"></param>
        /// <returns></returns>
        public static Mesh ReconstructMesh(Mesh mesh)
        {
            // Rebuilds the mesh with vertices in order of first use by the triangles, dropping
            // unused vertices and merging equal positions: vertices [A, B, C, D] with one triangle
            // (2, 1, 3) become [C, B, D] with triangle (0, 1, 2).
            Dictionary<Point3D, int> pDic = new Dictionary<Point3D, int>();
            for (int i = 0; i < mesh.Triangles.Length; i++)
            {
                if (!pDic.ContainsKey(mesh.Vertices[mesh.Triangles[i].V1]))
                {
                    pDic.Add(mesh.Vertices[mesh.Triangles[i].V1], pDic.Count);
                }
                if (!pDic.ContainsKey(mesh.Vertices[mesh.Triangles[i].V2]))
                {
                    pDic.Add(mesh.Vertices[mesh.Triangles[i].V2], pDic.Count);
                }
                if (!pDic.ContainsKey(mesh.Vertices[mesh.Triangles[i].V3]))
                {
                    pDic.Add(mesh.Vertices[mesh.Triangles[i].V3], pDic.Count);
                }
            }

            List<IndexTriangle> its = new List<IndexTriangle>();
            for (int i = 0; i < mesh.Triangles.Length; i++)
            {
                its.Add(new IndexTriangle(pDic[mesh.Vertices[mesh.Triangles[i].V1]], pDic[mesh.Vertices[mesh.Triangles[i].V2]], pDic[mesh.Vertices[mesh.Triangles[i].V3]]));
            }

            List<Point3D> points = new List<Point3D>();
            foreach (Point3D p in pDic.Keys)
            {
                points.Add(new Point3D(p.X, p.Y, p.Z));
            }

            return new Mesh(points.ToArray(), its.ToArray());
        }

        /// <summary>
        /// 计算质心
        /// </summary>
        /// <returns></returns>
        public Point3D CalculateCenter()
        {
            // Centroid of the current vertex positions; unlike Center, it reflects smoothing done
            // after construction.
            Point3D center = new Point3D(0, 0, 0);
            foreach (Point3D p in this.Vertices)
            {
                center += p;
            }
            center /= this.Vertices.Length;

            return center;
        }

        /// <summary>
        /// 棱
        /// </summary>
        private struct Edge
        {
            /// <summary>
            /// Undirected edge used as a dictionary key in UnifyNormal.
            /// </summary>
            public int V1,
                       V2;

            public Edge(int v1, int v2)
            {
                // Storing the smaller index first makes (3, 1) and (1, 3) the same key, so both
                // triangles on an edge find the same entry.
                V1 = Math.Min(v1, v2);
                V2 = Math.Max(v1, v2);
            }

            public override bool Equals(object obj)
            {
                return this == (Edge)obj;
            }

            /// <summary>
            /// Equal edges have the same normalised ends and so the same hash.
            /// </summary>
            public override int GetHashCode()
            {
                return V1 * 4 + V2 * 38;
            }

            public static bool operator ==(Edge left, Edge right)
            {
                return left.V1 == right.V1 && left.V2 == right.V2;
            }

            public static bool operator !=(Edge left, Edge right)
            {
                return left.V1 != right.V1 || left.V2 != right.V2;
            }
        }

        /// <summary>
        /// 三角形（已经排序过）
        /// </summary>
        private struct TriangleVertex
        {
            public int V1,
                       V2,
                       V3;

            /// <summary>
            /// Sorting the corners gives one identity per triangle whatever its rotation or
            /// winding: (4, 1, 7), (7, 4, 1) and (1, 7, 4) all become (1, 4, 7), which lets
            /// UnifyNormal recognise a triangle after flipping it.
            /// </summary>
            public TriangleVertex(IndexTriangle triangle)
            {
                List<int> sortti = new List<int> { triangle.V1, triangle.V2, triangle.V3 };
                sortti.Sort();

                V1 = sortti[0];
                V2 = sortti[1];
                V3 = sortti[2];
            }

            public override bool Equals(object obj)
            {
                return this == (TriangleVertex)obj;
            }

            public override int GetHashCode()
            {
                return V1 * 12 + V2 * 13 + V3 * 8;
            }

            public static bool operator ==(TriangleVertex left, TriangleVertex right)
            {
                return left.V1 == right.V1 && left.V2 == right.V2 && left.V3 == right.V3;
            }

            public static bool operator !=(TriangleVertex left, TriangleVertex right)
            {
                return left.V1 != right.V1 || left.V2 != right.V2 || left.V3 != right.V3;
            }
        }

        /// <summary>
        /// Path
        /// </summary>
        private struct Path
        {
            /// <summary>
            /// One backtracking frame of GetLoopedLine and GetConnectedLine: path holds the
            /// candidate next vertices and iterator the one being tried. As a struct, a frame read
            /// with Peek is a copy and must be pushed back for changes to last.
            /// </summary>
            public List<int> path;
            public int iterator;
        }

    }
}
