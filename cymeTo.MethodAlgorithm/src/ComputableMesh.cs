/*
 * Wraps an Eyeshot Mesh with per-vertex adjacency so that mesh tools can walk its surface. Most
 * constructors merge vertices with equal coordinates and rebuild the Mesh, then fill p2Tri (the
 * faces at each vertex) and p2Points (the neighbouring vertices). These two tables feed boundary
 * extraction, loop ordering, neighbourhood smoothing, shortest-path gap filling, slicing and ray
 * hits. Boundary queries are computed lazily and cached in fields, so they reflect the topology at
 * their first read. Smoothing moves vertex positions in place and keeps the adjacency, while Trim,
 * MergeMesh and GetherRepair return a new ComputableMesh instead of editing this one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm.Method;
using System.Diagnostics;

namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    /// Vertex indices are shared by Vertices, p2Tri and p2Points, so p2Tri[i] and p2Points[i]
    /// describe Vertices[i]. Code that replaces Triangles or reorders Vertices must rebuild both
    /// tables, CalcP2Tri first and then CalcP2Points, before any boundary, neighbourhood or path
    /// call.
    /// </summary>
    public class ComputableMesh
    {
        //属性
        public enum meshType
        {
            /// <summary>
            /// Uses the passed Mesh object itself, without merging points or updating normals. The
            /// two adjacency types below take the same path, and these three are the only type
            /// choices that also compute Center and Radius.
            /// </summary>
            ForCalculate,
            /// <summary>
            /// Merges equal points into plain Point3D vertices with IndexTriangle faces; the
            /// vertices are not PointRGB.
            /// </summary>
            Plain,
            /// <summary>
            /// Like Plain, but the vertices are white PointRGB, so they can be recoloured one by
            /// one.
            /// </summary>
            MultiColorPlain,
            /// <summary>
            /// Like Plain, but the faces are SmoothTriangle.
            /// </summary>
            Smooth,
            /// <summary>
            /// White PointRGB vertices with SmoothTriangle faces.
            /// </summary>
            MultiColorSmooth,
            /// <summary>
            /// Keeps the given Mesh and builds point-to-point and point-to-facet adjacency, which
            /// UnsortedBound reads.
            /// </summary>
            withPoints2PointsAndPoints2FacetsAndUnsortedBound,
            /// <summary>
            /// Same tables as above; p2Points cannot be built without p2Tri.
            /// </summary>
            withPoints2PointsAndUnsortedBound
        }

        #region 节点

        /// <summary>
        /// Set only by BoundingSphere, which the merging constructors and the ForCalculate path
        /// call; the Plain, MultiColor and Smooth build paths leave it unset.
        /// </summary>
        private Point3D center;
        public Point3D Center { get { return center; } }

        /// <summary>
        /// Largest distance from Center to any vertex at the time BoundingSphere ran; TransformBy
        /// and the smoothing methods do not update it.
        /// </summary>
        private double radius;
        public double Radius { get { return radius; } }

        private Mesh mesh;
        public Mesh Mesh { get { return mesh; } }

        public Vector3D[] Normals { get { return mesh.Normals; } }

        public Point3D[] Vertices { get { return this.mesh.Vertices; } }

        public IndexTriangle[] Triangles { get { return mesh.Triangles; } }

        /// <summary>
        /// Ordered boundary loops, of which only boundaries[0] is read; filled by the Bound getter
        /// or by ResetBound.
        /// </summary>
        private List<List<int>> boundaries = null;

        /// <summary>
        /// Cache for UnsortedBound; once set it is never cleared, and ResetBound does not touch it.
        /// </summary>
        private List<List<int>> unsortedBoundaries = null;

        /// <summary>
        /// p2Tri[i] lists every triangle that has vertex i as a corner, in Triangles order; a
        /// triangle with a repeated corner index appears twice under that vertex.
        /// </summary>
        public List<IndexTriangle>[] p2Tri = null;

        /// <summary>
        /// p2Points[i] lists the distinct vertices that share a triangle with vertex i, excluding i
        /// itself; an unused vertex gets an empty list. It is derived from p2Tri.
        /// </summary>
        public List<int>[] p2Points = null;

        /// <summary>
        /// Per-vertex coordinates in 0..1 from CalcUV; null until CalcUV or MapTexture runs, and
        /// not refreshed when vertices move.
        /// </summary>
        private Vector2D[] UV;
        #endregion

        /// <summary>
        /// Cached ordered boundary. An empty array counts as not yet computed, so a mesh without a
        /// found boundary rescans on every read. SetBound also writes it directly.
        /// </summary>
        private int[] bounds = null;
        //边界点，注意这是有序的边界点。非自身操作，查询操作优先
        public int[] Bound
        {
            get
            {
                // A non-empty array, set by SetBound or by an earlier read, is returned unchanged.
                if (null == this.bounds || this.bounds.Length < 1)
                {
                    // Loops left by ResetBound are reused here instead of rescanning the vertices.
                    if (null == boundaries || boundaries.Count == 0)
                    {
                        boundaries = new List<List<int>>();
                        var boundary = new List<int>();
                        // A vertex whose neighbour ring can be put into one closed loop is
                        // surrounded by faces and is skipped. Vertices whose ring cannot close are
                        // kept as boundary candidates: an open fan, fewer than three neighbours,
                        // or no faces at all.
                        for (int i = 0; i < Vertices.Length; i++)
                        {
                            if (null != GetLoopedLine(this, p2Points[i]))
                            {//点在边界上
                                continue;
                            }
                            boundary.Add(i);
                        }
                        // Orders the candidates into a single loop through all of them. If any
                        // candidate cannot fit, for example a second hole or an isolated vertex,
                        // the whole set yields null and Bound ends up empty.
                        boundary = GetLoopedLine(this, boundary);
                        if (null != boundary)
                        { boundaries.Add(boundary); }
                    }
                    if (boundaries.Count > 0)
                    {
                        this.bounds = boundaries[0].ToArray();
                    }
                    else
                    {
                        this.bounds = new int[] { };
                    }
                }
                return bounds;
            }
        }

        public List<Point3D> GetBoundaryPoints()
        {
            // Each vertex is copied into a new Point3D in Bound order, so editing the returned
            // points does not move the mesh. Each parallel iteration writes only its own slot of
            // tempPt.
            var tempPt = new Point3D[Bound.Length];
            Parallel.For(0, Bound.Length, i =>
            {
                var pt = Vertices[Bound[i]];
                tempPt[i] = new Point3D(pt.X, pt.Y, pt.Z);
            });
            return tempPt.ToList();
        }

        //无序的边界，注意这是无序的边界点。非自身操作，查询操作优先
        public int[] UnsortedBound
        {
            get
            {
                // Computed once per instance; later reads return copies of this cached list even
                // after vertices move or ResetBound runs.
                if (null == unsortedBoundaries)
                {
                    unsortedBoundaries = new List<List<int>>();
                    var boundary = new List<int>();
                    for (int i = 0; i < Vertices.Length; i++)
                    {
                        // For a vertex on a single open fan, the neighbour count exceeds the face
                        // count by one: three faces in a fan touch four neighbours, while a closed
                        // ring of five faces touches five. A pinch vertex with two fans
                        // (difference two) and an isolated vertex (difference zero) are not
                        // counted.
                        if (p2Points[i].Count - p2Tri[i].Count == 1)
                        {
                            boundary.Add(i);
                        }
                    }
                    unsortedBoundaries.Add(boundary);
                }
                if (unsortedBoundaries.Count > 0)
                {
                    return unsortedBoundaries[0].ToArray();
                }
                else
                {
                    return new int[] { };
                }
            }
        }


        //外部重设边界
        public void ResetBound()
        {
            // Unlike the Bound getter, this always recomputes, and it clears the cached bounds
            // array so the next Bound read uses the new result.
            this.bounds = null;
            boundaries = new List<List<int>>();
            var boundary = new List<int>();
            for (int i = 0; i < Vertices.Length; i++)
            {
                // Same test as the Bound getter: a vertex whose ring cannot be looped is a
                // boundary candidate.
                if (null != GetLoopedLine(this, p2Points[i]))
                {//点在边界上
                    continue;
                }
                boundary.Add(i);
            }
            boundary = GetLoopedLine(this, boundary);
            // Nothing is added when no loop is found, so boundaries[0] is never null after this call.
            if (null != boundary)
            { boundaries.Add(boundary); }
        }

        //非自身操作，查询操作优先
        public List<Point3D> GetUnsortedBoundaryPoints()
        {
            // Returns the mesh's own vertex objects rather than copies, unlike GetBoundaryPoints.
            List<Point3D> boundaryPoints = new List<Point3D>();
            // UnsortedBound builds a fresh array on each access, here twice per step. The order is
            // ascending vertex index, not along the boundary.
            for (int i = 0; i < UnsortedBound.Length; i++)
            {
                boundaryPoints.Add(mesh.Vertices[UnsortedBound[i]]);
            }
            return boundaryPoints;
        }


        #region 构造函数
        /// <summary>
        /// 由普通mesh构造，合并重合节点，目前实现为将重合的节点合并到前面的节点，构造一个ComputableMesh的对象。
        /// 为了保持节点和三角形的有序，构成mesh后再执行顺序转换的操作以保障顺序的正确性。
        /// </summary>
        public ComputableMesh(Mesh m)
        {
            // Keys use Point3D equality, so only vertices with equal coordinates merge, and each
            // distinct point gets the index of its first occurrence. Example: vertices A, B, A, C
            // give A→0, B→1, C→2, and a triangle (2,1,3) becomes (0,1,2).
            Dictionary<Point3D, int> dict = new Dictionary<Point3D, int>();
            for (int i = 0; i < m.Vertices.Length; ++i)
            {
                if (!dict.ContainsKey(m.Vertices[i]))
                {
                    dict.Add(m.Vertices[i], dict.Count);
                }
            }
            // Vertices are stored as pink PointRGB, so ColorNode and MapTexture can later set
            // per-vertex colours.
            Point3D[] newPoints = new PointRGB[dict.Count];
            foreach (var item in dict.Keys)
            {
                newPoints[dict[item]] = new PointRGB(item.X, item.Y, item.Z, Color.Pink);
            }
            IndexTriangle[] newTriangles = new IndexTriangle[m.Triangles.Length];

            // When nothing merged, indices are copied unchanged. Merging can produce a triangle
            // with a repeated corner, which this constructor keeps, unlike the IList constructor.
            if (dict.Count != m.Vertices.Length)//节点有重复点
            {
                for (int i = 0; i < m.Triangles.Length; i++)
                {
                    newTriangles[i] = new IndexTriangle(
                        dict[m.Vertices[m.Triangles[i].V1]],
                        dict[m.Vertices[m.Triangles[i].V2]],
                        dict[m.Vertices[m.Triangles[i].V3]]);
                }
            }
            else
            {
                for (int i = 0; i < m.Triangles.Length; i++)
                {
                    newTriangles[i] = new IndexTriangle(m.Triangles[i].V1, m.Triangles[i].V2, m.Triangles[i].V3);
                }
            }
            mesh = new Mesh(newPoints, newTriangles);
            mesh.UpdateNormals();

            // Order matters: CalcP2Points reads p2Tri, so CalcP2Tri must run first. BoundingSphere
            // needs only the vertices.
            CalcP2Tri();
            CalcP2Points();
            BoundingSphere();
        }

        /// <summary>
        /// 从边界点和三角形构建一个ComputableMesh，有意补全过程
        /// </summary>
        public ComputableMesh(IList<Point3D> vers, IList<IndexTriangle> tris)
        {
            try
            {
                //1.统一节点
                Dictionary<Point3D, int> pIndices = new Dictionary<Point3D, int>();
                for (int i = 0; i < vers.Count; i++)
                {
                    // The keys are fresh Point3D copies; the later lookups with vers[i] rely on
                    // coordinate equality, not on the same object.
                    if (!pIndices.ContainsKey(vers[i]))
                    {
                        pIndices.Add(new Point3D(vers[i].X, vers[i].Y, vers[i].Z), pIndices.Count);
                    }
                }
                //2.去重三角形，保留初始顺序
                Dictionary<IndexTriangle, int> tIndices = new Dictionary<IndexTriangle, int>();
                for (int i = 0; i < tris.Count; i++)
                {
                    // tris index into vers, not into the merged list, so each corner is looked up
                    // by its coordinates to get the merged index.
                    IndexTriangle ntri = new IndexTriangle(
                        pIndices[vers[tris[i].V1]],
                        pIndices[vers[tris[i].V2]],
                        pIndices[vers[tris[i].V3]]);
                    // Drops a triangle already present, judged by IndexTriangle equality, and any
                    // triangle whose corners merged together, such as (5,9,5).
                    if (!tIndices.ContainsKey(ntri) && ntri.V1 != ntri.V2 && ntri.V2 != ntri.V3 && ntri.V1 != ntri.V3)
                    {
                        tIndices.Add(ntri, 0);
                    }
                }

                // Vertices become pink PointRGB, so building a copy through this constructor
                // resets any per-vertex colours to pink.
                Point3D[] newPoints = new PointRGB[pIndices.Count];
                foreach (var item in pIndices.Keys)
                {
                    newPoints[pIndices[item]] = new PointRGB(item.X, item.Y, item.Z, Color.Pink);
                }
                //此时去除了孤立点与重复重心（面积约为0几乎不可能），使得构造的mesh为有效的几何体
                mesh = new Mesh(newPoints, tIndices.Keys.ToArray());
                mesh.UpdateNormals();

                CalcP2Tri();
                CalcP2Points();
                BoundingSphere();
            }
            catch (Exception ex)
            {
                p2Tri = new List<IndexTriangle>[0];
                p2Points = new List<int>[0];
                throw ex;
            }

        }

        /// <summary>
        /// 拷贝
        /// </summary>
        public ComputableMesh(ComputableMesh cm)
            : this(cm.Vertices, cm.Triangles)
        { }

        /// <summary>
        /// 根据给定类型重构Mesh
        /// </summary>
        public ComputableMesh(Mesh m, meshType type)
        {
            // All three calculation types share one path, and only that path computes the bounding
            // sphere.
            switch (type)
            {
                case meshType.ForCalculate:
                case meshType.withPoints2PointsAndPoints2FacetsAndUnsortedBound:
                case meshType.withPoints2PointsAndUnsortedBound:
                    ForCalculate(m);
                    break;
                case meshType.Plain:
                    Plain(m);
                    break;
                case meshType.MultiColorPlain:
                    MultiColorPlain(m);
                    break;
                case meshType.Smooth:
                    this.Smooth(m);
                    break;
                case meshType.MultiColorSmooth:
                    MultiColorSmooth(m);
                    break;
            }
        }
        #endregion


        #region 功能性方法（主要算法以此为基础）


        //利用数据结构获取从end1到end2的长轴
        public Curve GetCurve(Point3D point1, Point3D point2)
        {
            try
            {
                int curpointIndex1 = -1;
                int curpointIndex2 = -1;
                // Exact Point3D equality is used, so a point that differs by rounding is not
                // found. A missing point leaves -1, which makes GetLongAxis return null.
                for (int i = 0; i < Vertices.Length; ++i)
                {
                    if (Vertices[i].Equals(point1) == true)
                    {
                        curpointIndex1 = i;
                    }

                    if (Vertices[i].Equals(point2) == true)
                    {
                        curpointIndex2 = i;
                    }
                    if (curpointIndex1 != -1 && curpointIndex2 != -1)
                    {
                        break;
                    }
                }

                return GetLongAxis(curpointIndex1, curpointIndex2);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Walks greedily across edges from end1 toward end2. At each vertex it steps to the
        /// neighbour whose edge direction makes the smallest angle with the straight direction to
        /// end2, and it returns a degree-1 curve through five samples of the walk. It returns null
        /// for ends that are out of range or equal, for a vertex without neighbours, or for a walk
        /// longer than ten million points.
        /// </summary>
        public Curve GetLongAxis(int end1, int end2)
        {
            try
            {
                if (end1 < 0 || end2 < 0)
                {
                    return null;
                }
                if (end1 >= Vertices.Length || end2 >= Vertices.Length)
                {
                    return null;
                }
                if (end1 == end2)
                {
                    return null;
                }

                int curPoint = end1;
                int nextPoint = -1;

                List<Point3D> pList = new List<Point3D>() { Vertices[end1] };

                while (true)
                {
                    double value = double.MaxValue;
                    Vector3D vec1 = new Vector3D(Vertices[curPoint], Vertices[end2]);

                    vec1.Normalize();
                    // Ties keep the first neighbour in p2Points order, since only a strictly
                    // smaller angle replaces the current choice.
                    for (int i = 0; i < this.p2Points[curPoint].Count; i++)
                    {
                        int nextPointIndex = this.p2Points[curPoint][i];
                        Vector3D vec2 = new Vector3D(Vertices[curPoint], Vertices[nextPointIndex]);
                        vec2.Normalize();

                        double angle = Vector3D.AngleBetween(vec1, vec2);
                        if (angle < value)
                        {
                            value = angle;
                            nextPoint = nextPointIndex;
                        }
                    }
                    if (nextPoint == -1)
                    {
                        return null;
                    }

                    // Apart from reaching end2, this size limit is the only way out of the loop.
                    if (pList.Count > 10000000)
                    {
                        return null;
                    }
                    pList.Add(Vertices[nextPoint]);

                    curPoint = nextPoint;
                    if (nextPoint == end2)
                    {
                        break;
                    }
                    nextPoint = -1;
                }

                // Samples by integer division. With 10 points the indices are 0, 2, 5, 6 and 9,
                // because Count/4*3 is (10/4)*3 = 6. With 2 points they are 0, 0, 1, 0 and 1.
                return new Curve(1, new List<Point3D> { pList[0], pList[pList.Count / 4], pList[pList.Count / 2], pList[pList.Count / 4 * 3], pList[pList.Count - 1] });
            }
            catch (Exception ex)
            {
                // Pauses in an attached debugger before rethrowing.
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
        #endregion

        #region 算法函数
        /// <summary>
        /// 重构节点及面片索引
        /// 仅用于初始计算之前
        /// </summary>
        private void ForCalculate(Mesh m)
        {
            // The given Mesh reference is stored, so later edits through this instance change the
            // caller's mesh. Its vertices keep their type and are not merged.
            mesh = m;

            CalcP2Tri();
            CalcP2Points();
            BoundingSphere();
        }

        private void Plain(Mesh m)
        {
            Dictionary<Point3D, int> dict = new Dictionary<Point3D, int>();
            for (int i = 0; i < m.Vertices.Length; ++i)
            {
                if (!dict.ContainsKey(m.Vertices[i]))
                {
                    dict.Add(m.Vertices[i], dict.Count);
                }
            }
            Point3D[] newPoints = new Point3D[dict.Count];
            foreach (var item in dict.Keys)
            {
                newPoints[dict[item]] = new Point3D(item.X, item.Y, item.Z);
            }
            IndexTriangle[] newTriangles = new IndexTriangle[m.Triangles.Length];

            if (dict.Count != m.Vertices.Length)//节点有重复点
            {
                for (int i = 0; i < m.Triangles.Length; i++)
                {
                    newTriangles[i] = new IndexTriangle(
                        dict[m.Vertices[m.Triangles[i].V1]],
                        dict[m.Vertices[m.Triangles[i].V2]],
                        dict[m.Vertices[m.Triangles[i].V3]]);
                }
            }
            else
            {
                for (int i = 0; i < m.Triangles.Length; i++)
                {
                    newTriangles[i] = new IndexTriangle(m.Triangles[i].V1, m.Triangles[i].V2, m.Triangles[i].V3);
                }
            }
            // No BoundingSphere call on this and the three similar build paths, so Center stays
            // null and Radius stays 0.
            mesh = new Mesh(newPoints, newTriangles);
            mesh.UpdateNormals();

            CalcP2Tri();
            CalcP2Points();
        }

        private void MultiColorPlain(Mesh m)
        {
            Dictionary<Point3D, int> dict = new Dictionary<Point3D, int>();
            for (int i = 0; i < m.Vertices.Length; ++i)
            {
                if (!dict.ContainsKey(m.Vertices[i]))
                {
                    dict.Add(m.Vertices[i], dict.Count);
                }
            }
            Point3D[] newPoints = new PointRGB[dict.Count];
            foreach (var item in dict.Keys)
            {
                newPoints[dict[item]] = new PointRGB(item.X, item.Y, item.Z, Color.White);
            }
            IndexTriangle[] newTriangles = new IndexTriangle[m.Triangles.Length];

            if (dict.Count != m.Vertices.Length)//节点有重复点
            {
                for (int i = 0; i < m.Triangles.Length; i++)
                {
                    newTriangles[i] = new IndexTriangle(
                        dict[m.Vertices[m.Triangles[i].V1]],
                        dict[m.Vertices[m.Triangles[i].V2]],
                        dict[m.Vertices[m.Triangles[i].V3]]);
                }
            }
            else
            {
                for (int i = 0; i < m.Triangles.Length; i++)
                {
                    newTriangles[i] = new IndexTriangle(m.Triangles[i].V1, m.Triangles[i].V2, m.Triangles[i].V3);
                }
            }
            mesh = new Mesh(newPoints, newTriangles);
            mesh.UpdateNormals();

            CalcP2Tri();
            CalcP2Points();
        }

        private void Smooth(Mesh m)
        {
            Dictionary<Point3D, int> dict = new Dictionary<Point3D, int>();
            for (int i = 0; i < m.Vertices.Length; ++i)
            {
                if (!dict.ContainsKey(m.Vertices[i]))
                {
                    dict.Add(m.Vertices[i], dict.Count);
                }
            }
            Point3D[] newPoints = new Point3D[dict.Count];
            foreach (var item in dict.Keys)
            {
                newPoints[dict[item]] = new Point3D(item.X, item.Y, item.Z);
            }
            // Uses the same merged indices as Plain; only the face type differs.
            SmoothTriangle[] newTriangles = new SmoothTriangle[m.Triangles.Length];

            if (dict.Count != m.Vertices.Length)//节点有重复点
            {
                for (int i = 0; i < m.Triangles.Length; i++)
                {
                    newTriangles[i] = new SmoothTriangle(
                        dict[m.Vertices[m.Triangles[i].V1]],
                        dict[m.Vertices[m.Triangles[i].V2]],
                        dict[m.Vertices[m.Triangles[i].V3]]);
                }
            }
            else
            {
                for (int i = 0; i < m.Triangles.Length; i++)
                {
                    newTriangles[i] = new SmoothTriangle(m.Triangles[i].V1, m.Triangles[i].V2, m.Triangles[i].V3);
                }
            }
            mesh = new Mesh(newPoints, newTriangles);
            mesh.UpdateNormals();

            CalcP2Tri();
            CalcP2Points();
        }

        private void MultiColorSmooth(Mesh m)
        {
            Dictionary<Point3D, int> dict = new Dictionary<Point3D, int>();
            for (int i = 0; i < m.Vertices.Length; ++i)
            {
                if (!dict.ContainsKey(m.Vertices[i]))
                {
                    dict.Add(m.Vertices[i], dict.Count);
                }
            }
            Point3D[] newPoints = new PointRGB[dict.Count];
            foreach (var item in dict.Keys)
            {
                newPoints[dict[item]] = new PointRGB(item.X, item.Y, item.Z, Color.White);
            }
            SmoothTriangle[] newTriangles = new SmoothTriangle[m.Triangles.Length];

            if (dict.Count != m.Vertices.Length)//节点有重复点
            {
                for (int i = 0; i < m.Triangles.Length; i++)
                {
                    newTriangles[i] = new SmoothTriangle(
                        dict[m.Vertices[m.Triangles[i].V1]],
                        dict[m.Vertices[m.Triangles[i].V2]],
                        dict[m.Vertices[m.Triangles[i].V3]]);
                }
            }
            else
            {
                for (int i = 0; i < m.Triangles.Length; i++)
                {
                    newTriangles[i] = new SmoothTriangle(m.Triangles[i].V1, m.Triangles[i].V2, m.Triangles[i].V3);
                }
            }
            mesh = new Mesh(newPoints, newTriangles);
            mesh.UpdateNormals();

            CalcP2Tri();
            CalcP2Points();
        }
        /// <summary>
        /// 重新计算包围球
        /// </summary>
        private void BoundingSphere()
        {
            // The centre is the plain average of the vertex positions, not the smallest enclosing
            // sphere, and the radius is the distance to the farthest vertex. Example: (0,0,0),
            // (2,0,0) and (0,2,0) give the centre (2/3, 2/3, 0) and a radius of about 1.49.
            Point3D c = new Point3D(0, 0, 0);
            foreach (var item in mesh.Vertices)
            {
                c += item;
            }
            // With no vertices this divides zero by zero, and the centre coordinates become NaN.
            c /= mesh.Vertices.Length;
            double max = double.MinValue;
            foreach (var item in mesh.Vertices)
            {
                if (c.DistanceTo(item) > max)
                {
                    max = c.DistanceTo(item);
                }
            }
            center = c;
            radius = max;
        }
        private void CalcP2Tri()
        {
            p2Tri = new List<IndexTriangle>[Vertices.Length];
            for (int i = 0; i < Vertices.Length; i++)
            {
                p2Tri[i] = new List<IndexTriangle>();
            }
            // Each triangle goes under all three of its corners, so p2Tri[i].Count is the number
            // of faces around vertex i. A corner index outside Vertices throws here.
            foreach (var item in Triangles)
            {
                p2Tri[item.V1].Add(item);
                p2Tri[item.V2].Add(item);
                p2Tri[item.V3].Add(item);
            }
        }

        private void CalcP2Points()
        {
            p2Points = new List<int>[Vertices.Length];
            for (int i = 0; i < Vertices.Length; i++)
            {
                p2Points[i] = new List<int>();
                // Seeding the set with i keeps i out of its own list even though every incident
                // triangle contains it; i is removed before the copy.
                Dictionary<int, int> apoint = new Dictionary<int, int>();
                apoint.Add(i, 0);
                // Only p2Tri is read, which is why CalcP2Tri must run first.
                for (int j = 0; j < p2Tri[i].Count; j++)
                {
                    try
                    {

                        if (!apoint.ContainsKey(p2Tri[i][j].V1))
                        {
                            apoint.Add(p2Tri[i][j].V1, 0);
                        }
                        if (!apoint.ContainsKey(p2Tri[i][j].V2))
                        {
                            apoint.Add(p2Tri[i][j].V2, 0);
                        }
                        if (!apoint.ContainsKey(p2Tri[i][j].V3))
                        {
                            apoint.Add(p2Tri[i][j].V3, 0);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                apoint.Remove(i);
                foreach (var item in apoint.Keys)
                {
                    p2Points[i].Add(item);
                }
            }
        }

        private void CalcUV()
        {
            UV = new Vector2D[Vertices.Length];
            // Each vertex is projected into the 2D coordinates of a default Plane, and the
            // projections are then mapped onto the unit square by their bounding box.
            Plane xyplane = new Plane();
            Point2D[] planePt = new Point2D[Vertices.Length];
            for (int i = 0; i < Vertices.Length; i++)
            {
                planePt[i] = xyplane.Project(Vertices[i]);
            }
            Point2D min = new Point2D(double.MaxValue, double.MaxValue), max = new Point2D(double.MinValue, double.MinValue);
            for (int i = 0; i < planePt.Length; i++)
            {
                if (min.X > planePt[i].X)
                {
                    min.X = planePt[i].X;
                }
                if (min.Y > planePt[i].Y)
                {
                    min.Y = planePt[i].Y;
                }
                if (max.X < planePt[i].X)
                {
                    max.X = planePt[i].X;
                }
                if (max.Y < planePt[i].Y)
                {
                    max.Y = planePt[i].Y;
                }
            }
            for (int i = 0; i < UV.Length; i++)
            {
                // Example: projected x values spanning 2 to 6 map x = 3 to (3 - 2) / (6 - 2) =
                // 0.25. A mesh with zero span along one projected axis gives NaN for that
                // coordinate.
                UV[i] = new Vector2D((planePt[i].X - min.X) / (max.X - min.X), (planePt[i].Y - min.Y) / (max.Y - min.Y));
            }
        }
        /// <summary>
        /// Moves the vertices through the Mesh. Adjacency stays valid because indices do not
        /// change, but Center, Radius and UV are not recomputed.
        /// </summary>
        public void TransformBy(Transformation tran)
        {
            mesh.TransformBy(tran);
        }

        /// <summary>
        /// Goes through the copy constructor, which rebuilds vertices as pink PointRGB and drops
        /// duplicate or collapsed triangles, so per-vertex colours are not carried over.
        /// </summary>
        public ComputableMesh Clone()
        {
            return new ComputableMesh(this);
        }

        #endregion


        #region static
        /// <summary>
        /// Returns the unnormalised cross product of the two edges from V1, so its length is twice
        /// the triangle area and its direction follows the corner order. Example: corners (0,0,0),
        /// (1,0,0) and (0,1,0) give (0,0,1).
        /// </summary>
        public static Vector3D CalcNormal(ComputableMesh cmesh, IndexTriangle tri)
        {
            Vector3D v1 = new Vector3D(cmesh.Vertices[tri.V1], cmesh.Vertices[tri.V2]);
            Vector3D v2 = new Vector3D(cmesh.Vertices[tri.V1], cmesh.Vertices[tri.V3]);
            return Vector3D.Cross(v1, v2);
        }
        /// <summary>
        /// Grows the given faces into a closed region, finds the region's border vertices, and
        /// groups them into connected sets. It then orders the largest set into curBoundary and
        /// flood-fills from identifyPoint inside that border. It returns false, with curBoundary
        /// null, when that set cannot be ordered into a loop. On success the list is refilled with
        /// the region's triangles and their vertices are coloured.
        /// </summary>
        public static bool RepairContentTriangles(ComputableMesh cmesh, List<IndexTriangle> dealingToothTriangle, out List<int> curBoundary, int identifyPoint)
        {
            Dictionary<int, int> vertices = new Dictionary<int, int>();//需要独立的点集不从属于当前的孤立带状区
            Dictionary<IndexTriangle, int> triangles = new Dictionary<IndexTriangle, int>();//需要重构的区域

            // Add throws on a repeated key, so dealingToothTriangle must not hold the same
            // triangle twice.
            for (int i = 0; i < dealingToothTriangle.Count; i++)
            {
                triangles.Add(dealingToothTriangle[i], 0);
            }

            //1.选择边界暂存上下文
            Dictionary<int, int> dtVertices = new Dictionary<int, int>();
            foreach (var item in triangles.Keys)
            {
                if (!dtVertices.ContainsKey(item.V1))
                {
                    dtVertices.Add(item.V1, 0);
                }
                if (!dtVertices.ContainsKey(item.V2))
                {
                    dtVertices.Add(item.V2, 0);
                }
                if (!dtVertices.ContainsKey(item.V3))
                {
                    dtVertices.Add(item.V3, 0);
                }
            }

            // Fills gaps: a mesh triangle outside the input whose three corners are all input
            // vertices joins the region, for example a single unselected face inside a ring of
            // selected ones.
            for (int i = 0; i < cmesh.Triangles.Length; i++)
            {
                if (triangles.ContainsKey(cmesh.Triangles[i]))
                {
                    continue;
                }
                if (dtVertices.ContainsKey(cmesh.Triangles[i].V1) && dtVertices.ContainsKey(cmesh.Triangles[i].V2) &&
                     dtVertices.ContainsKey(cmesh.Triangles[i].V3))
                {//如果三角形的三个点均在边界里面，则认为三角形亦在边界里面。
                    triangles.Add(cmesh.Triangles[i], 0);
                }
            }

            //2.计算边界的点的流变量――赋值
            foreach (var item in triangles.Keys)
            {
                // After this loop, dtVertices[v] is the number of region faces that use vertex v.
                dtVertices[item.V1]++;
                dtVertices[item.V2]++;
                dtVertices[item.V3]++;
            }


            //3.修补孤立点
            foreach (var item in dtVertices.Keys)
            {
                // A vertex with more faces in the whole mesh than in the region lies on the
                // region's edge; for example, six faces around it with only four of them selected.
                if (cmesh.p2Tri[item].Count > dtVertices[item])
                {
                    //如果该点分布三角形数量大于实际分布三角形数量，则认为该点为闭集中的孤立点
                    vertices.Add(item, 0);
                    continue;
                }
                // A vertex whose full neighbour ring cannot be looped is on the mesh's own
                // boundary, so it counts as a border vertex even when all of its faces are in the
                // region.
                if (null == GetLoopedLine(cmesh, cmesh.p2Points[item]))
                {
                    vertices.Add(item, 0);
                }
            }

            //4.合并连通集合
            Dictionary<Dictionary<int, int>, Dictionary<int, int>> connectedSets = new Dictionary<Dictionary<int, int>, Dictionary<int, int>>();
            //key都是孤立点集
            //value都是边界点集

            for (int i = 0, length = vertices.Count; i < length; i++)
            {
                // Each outer pass moves exactly one vertex out of vertices. It is either the first
                // remaining vertex that neighbours an existing group, which then joins that group,
                // or, failing that, the first remaining vertex as the seed of a new group. The
                // loop runs once per border vertex, so all of them end up grouped.
                bool joinedGroup = false;
                foreach (var item in vertices.Keys)
                {
                    foreach (var cItem in connectedSets.Keys)
                    {
                        // The value dictionary holds the neighbours of the group's members, so
                        // membership there means the vertex touches the group; its own neighbours
                        // are then added to that set.
                        if (connectedSets[cItem].ContainsKey(item))
                        {//该点与孤立点在同一连通集中
                            for (int g = 0; g < cmesh.p2Points[item].Count; g++)
                            {
                                if (!connectedSets[cItem].ContainsKey(cmesh.p2Points[item][g]))
                                {
                                    connectedSets[cItem].Add(cmesh.p2Points[item][g], 0);
                                }
                            }
                            // The key dictionary is changed while it serves as a key, which works
                            // because Dictionary<int,int> keys hash by reference.
                            cItem.Add(item, 0);
                            vertices.Remove(item);
                            joinedGroup = true;
                            break;
                        }

                    }
                    if (joinedGroup)
                    {
                        break;
                    }
                }
                if (!joinedGroup)
                {//connectedSets没有与vertices中元素在同一个孤立点集中	
                    Dictionary<int, int> vSet = new Dictionary<int, int>();
                    Dictionary<int, int> pSet = new Dictionary<int, int>();
                    var item = vertices.Keys.ElementAt(0);
                    vSet.Add(item, 0);
                    for (int g = 0; g < cmesh.p2Points[item].Count; g++)
                    {
                        // p2Points holds no repeated index, so these Add calls do not meet a
                        // duplicate key.
                        pSet.Add(cmesh.p2Points[item][g], 0);
                    }
                    connectedSets.Add(vSet, pSet);
                    vertices.Remove(item); //删除当前已经在区域里面的孤独点
                }
            }

            //5.挑选最长边界
            Dictionary<int, int> curBoundDict = connectedSets.ElementAt(0).Key;
            // The largest group wins, and a tie keeps the earlier one. ElementAt(0) on the line
            // above throws when no border vertex was found.
            int maxCount = curBoundDict.Count();
            foreach (var item in connectedSets.Keys)
            {
                if (item.Count > maxCount)
                {
                    curBoundDict = item;
                    maxCount = item.Count;
                }
            }

            List<int> temp = new List<int>();
            foreach (var item in curBoundDict.Keys)
            {
                temp.Add(item);
            }

            // The chosen group must form one closed loop through all of its vertices, as
            // GetLoopedLine defines it. Otherwise the method returns false and leaves
            // dealingToothTriangle unchanged.
            curBoundary = GetLoopedLine(cmesh, temp);
            if (null == curBoundary)
            {
                return false;
            }

            //6.挑选完成后获得该边界内的三角形
            IndexTriangle[] addedTriangles = GetContentTriangles(cmesh, curBoundDict, identifyPoint);

            // Faces found by the flood fill are added to the grown region, so nothing from the
            // input is lost.
            for (int i = 0; i < addedTriangles.Length; i++)
            {
                if (!triangles.ContainsKey(addedTriangles[i]))
                {
                    triangles.Add(addedTriangles[i], 0);
                }
            }
            // The caller's list object is refilled in place, so every reference to it sees the
            // result.
            dealingToothTriangle.Clear();
            foreach (var item in triangles.Keys)
            {
                dealingToothTriangle.Add(item);
            }

            for (int i = 0; i < dealingToothTriangle.Count; i++)
            {
                // ColorNode casts to PointRGB, so a plain Point3D vertex makes this call throw.
                ColorNode(cmesh.Vertices[dealingToothTriangle[i].V1], Color.AliceBlue);
                ColorNode(cmesh.Vertices[dealingToothTriangle[i].V2], Color.AliceBlue);
                ColorNode(cmesh.Vertices[dealingToothTriangle[i].V3], Color.AliceBlue);
            }
            return true;
        }
        /// <summary>
        /// Breadth-first flood from identifyPoint that stops at boundary vertices; it then keeps
        /// each triangle whose three corners are flooded or on the boundary. If the boundary does
        /// not enclose identifyPoint, the flood covers the whole connected part of the mesh. If
        /// identifyPoint is itself on the boundary, only triangles with all three corners on the
        /// boundary come back.
        /// </summary>
        public static IndexTriangle[] GetContentTriangles(ComputableMesh cmesh, Dictionary<int, int> boundary, int identifyPoint)
        {
            Dictionary<int, int> area = new Dictionary<int, int>();
            List<int> cur = new List<int>();
            cur.Add(identifyPoint);
            // next may list a vertex several times; the ContainsKey test skips the repeats when
            // the vertex is taken from cur.
            while (cur.Count > 0)
            {
                var next = new List<int>();
                for (int i = 0; i < cur.Count; i++)
                {
                    if (!area.ContainsKey(cur[i]) && !boundary.ContainsKey(cur[i]))
                    {
                        area.Add(cur[i], 0);
                        for (int j = 0; j < cmesh.p2Points[cur[i]].Count; j++)
                        {
                            next.Add(cmesh.p2Points[cur[i]][j]);
                        }
                    }
                }
                cur = next;
            }


            // Boundary vertices are never flooded, so Add meets no duplicate key here.
            foreach (var item in boundary.Keys)
            {
                area.Add(item, 0);
            }

            List<IndexTriangle> tris = new List<IndexTriangle>();
            for (int i = 0; i < cmesh.Triangles.Length; i++)
            {
                if (area.ContainsKey(cmesh.Triangles[i].V1) && area.ContainsKey(cmesh.Triangles[i].V2) && area.ContainsKey(cmesh.Triangles[i].V3))
                {
                    tris.Add(cmesh.Triangles[i]);
                }
            }
            return tris.ToArray();
        }

        /// <summary>
        /// 用于合并（合并用于显示）两个ComputableMesh，输入顺序为汇聚后的顺序
        /// </summary>
        public static ComputableMesh MergeMesh(IList<ComputableMesh> meshes, bool calcUV = false)
        {
            // An empty list gives null, and a single mesh is returned as the same instance, not a
            // copy, so calcUV is not applied to it.
            if (0 == meshes.Count)
            {
                return null;
            }
            if (1 == meshes.Count)
            {
                return meshes[0];
            }
            // Vertices equal across meshes share one index, numbered by first appearance in list
            // order, so meshes that meet along a seam are welded there.
            Dictionary<Point3D, int> dict = new Dictionary<Point3D, int>();

            for (int i = 0; i < meshes.Count; i++)
            {
                for (int j = 0; j < meshes[i].Vertices.Length; ++j)
                {
                    if (!dict.ContainsKey(meshes[i].Vertices[j]))
                    {
                        dict.Add(meshes[i].Vertices[j], dict.Count);

                    }
                }
            }
            Point3D[] newPoints = new Point3D[dict.Count];
            foreach (var item in dict.Keys)
            {
                newPoints[dict[item]] = new Point3D(item.X, item.Y, item.Z);
            }


            Dictionary<IndexTriangle, int> tIndex = new Dictionary<IndexTriangle, int>();
            for (int i = 0; i < meshes.Count; i++)
            {
                for (int j = 0; j < meshes[i].Triangles.Length; j++)
                {
                    var item = meshes[i].Triangles[j];
                    // Indices are remapped through the shared coordinates, and a triangle present
                    // in two meshes is kept once.
                    var ntri = new IndexTriangle(dict[meshes[i].Vertices[item.V1]], dict[meshes[i].Vertices[item.V2]], dict[meshes[i].Vertices[item.V3]]);
                    if (!tIndex.ContainsKey(ntri))
                    {
                        tIndex.Add(ntri, tIndex.Count);
                    }
                }
            }
            var newTri = new IndexTriangle[tIndex.Count];
            foreach (var item in tIndex.Keys)
            {
                newTri[tIndex[item]] = item;
            }
            // The Mesh constructor runs its own merge, which finds nothing new. It also turns the
            // vertices into pink PointRGB and builds adjacency and the bounding sphere.
            var mesh = new ComputableMesh(new Mesh(newPoints, newTri));
            if (calcUV)
            {
                mesh.CalcUV();
            }
            return mesh;
        }
        /// <summary>
        /// 该方法缺少折线边界，不出意外此方法废弃
        /// </summary>
        public static ComputableMesh Smooth(ComputableMesh cmesh, IndexTriangle it, int pIndex, List<int> boundary)
        {
            // Starts from triangle it and grows five rings of faces through shared corners.
            // connectedPoints records, for each corner, the ring in which it was first reached,
            // with pIndex at level 0.
            List<IndexTriangle> curTri = new List<IndexTriangle>();
            curTri.Add(it);
            Dictionary<IndexTriangle, int> connectedTriangles = new Dictionary<IndexTriangle, int>();//连通区的三角形，同时记下分组标记。
            Dictionary<int, int> connectedPoints = new Dictionary<int, int>();//连通区的节点，同时记下分组标记
            connectedPoints.Add(pIndex, 0);
            int step = 0;
            int level = 5;
            while (step < level)//根据邻近方式限制层数
            {
                step++;
                List<IndexTriangle> curtemp = new List<IndexTriangle>();
                for (int j = 0; j < curTri.Count; j++)
                {
                    for (int j0 = 0; j0 < cmesh.p2Tri[curTri[j].V1].Count; j0++)
                    {//寻找节点三个点分别对应的三角形
                        if (!connectedTriangles.ContainsKey(cmesh.p2Tri[curTri[j].V1][j0]))
                        {//如果没有才添加，不然修改了其层数
                            connectedTriangles.Add(cmesh.p2Tri[curTri[j].V1][j0], step);
                            curtemp.Add(cmesh.p2Tri[curTri[j].V1][j0]);
                        }
                        if (!connectedPoints.ContainsKey(curTri[j].V1))
                        {
                            // A corner is recorded when its face is expanded, so the corners of it
                            // get level 1 and the corners of faces added in ring k get level k +
                            // 1. Corners first met on faces of ring 5 are never recorded.
                            connectedPoints.Add(curTri[j].V1, step);
                        }
                    }

                    for (int j1 = 0; j1 < cmesh.p2Tri[curTri[j].V2].Count; j1++)
                    {
                        if (!connectedTriangles.ContainsKey(cmesh.p2Tri[curTri[j].V2][j1]))
                        {
                            connectedTriangles.Add(cmesh.p2Tri[curTri[j].V2][j1], step);
                            curtemp.Add(cmesh.p2Tri[curTri[j].V2][j1]);
                        }
                        if (!connectedPoints.ContainsKey(curTri[j].V2))
                        {
                            connectedPoints.Add(curTri[j].V2, step);
                        }
                    }

                    for (int j2 = 0; j2 < cmesh.p2Tri[curTri[j].V3].Count; j2++)
                    {
                        if (!connectedTriangles.ContainsKey(cmesh.p2Tri[curTri[j].V3][j2]))
                        {
                            connectedTriangles.Add(cmesh.p2Tri[curTri[j].V3][j2], step);
                            curtemp.Add(cmesh.p2Tri[curTri[j].V3][j2]);
                        }
                        if (!connectedPoints.ContainsKey(curTri[j].V3))
                        {
                            connectedPoints.Add(curTri[j].V3, step);
                        }
                    }
                }
                curTri.Clear();
                curTri = curtemp;
                curtemp = null;
            }

            // Positions start as copies of the input, and every average below reads cmesh.Vertices
            // rather than newpoints, so the order in which levels are processed does not change
            // the result.
            List<PointRGB> newpoints = new List<PointRGB>();//承载光滑后的节点

            for (int j = 0; j < cmesh.Vertices.Length; j++)
            {
                newpoints.Add(new PointRGB(cmesh.Vertices[j].X, cmesh.Vertices[j].Y, cmesh.Vertices[j].Z, Color.Pink));

            }

            Dictionary<IndexTriangle, Vector3D> normals = new Dictionary<IndexTriangle, Vector3D>();//存储三角形法线
            for (int i = 0; i < cmesh.Triangles.Length; i++)
            {
                normals.Add(cmesh.Triangles[i], cmesh.Normals[i]);
            }

            // Vertices listed in boundary are held fixed.
            Dictionary<int, int> bounds = new Dictionary<int, int>();
            for (int i = 0; i < boundary.Count; i++)
            {
                bounds.Add(boundary[i], 0);
            }
            //2.改变之前被分组的层的权重
            for (int i = level - 1; i >= 0; i--)
            {
                // Levels 4 down to 0 are smoothed; vertices recorded at level 5 keep their
                // positions.
                foreach (var item in connectedPoints.Keys)
                {
                    if (!bounds.ContainsKey(item) && connectedPoints[item] == i)
                    {
                        Point3D avers = new Point3D(0, 0, 0);
                        int cornerCount = 0;
                        // Every other corner of every face around the vertex is summed, so a
                        // neighbour shared by two faces counts twice. An interior vertex with six
                        // faces averages twelve corner positions, each neighbour weighted two.
                        for (int j = 0; j < cmesh.p2Tri[item].Count; j++)
                        {
                            if (cmesh.p2Tri[item][j].V1 != item)
                            {
                                avers += cmesh.Vertices[cmesh.p2Tri[item][j].V1];
                                cornerCount++;
                            }
                            if (cmesh.p2Tri[item][j].V2 != item)
                            {
                                avers += cmesh.Vertices[cmesh.p2Tri[item][j].V2];
                                cornerCount++;
                            }
                            if (cmesh.p2Tri[item][j].V3 != item)
                            {
                                avers += cmesh.Vertices[cmesh.p2Tri[item][j].V3];
                                cornerCount++;
                            }
                        }
                        // cornerCount is 0 only for a vertex with no triangles, which gives a NaN
                        // position.
                        avers /= cornerCount;
                        newpoints[item] = new PointRGB(avers.X, avers.Y, avers.Z, Color.Pink);
                    }
                }
            }
            //3.求取修改后的网格
            ComputableMesh outMesh = new ComputableMesh(new Mesh(newpoints.ToArray(), cmesh.Triangles)); //不需要改变三角形
            return outMesh;
        }

        /// <summary>
        /// 深度优先搜索形式的求解，把点集排成一个闭合环路
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="boundary"></param>
        /// <returns></returns>
        public static List<int> GetLoopedLine(ComputableMesh cmesh, List<int> boundary)
        {//会自动找无向路径，最大限度的保证了分出来的带状区的连通性，且没有问题的带状区存在因为存在回路求解问题
            // A loop needs at least three points, so null or shorter input returns null.
            if (null == boundary || boundary.Count <= 2)
            {
                return null;
            }
            HashSet<int> mBoudary = new HashSet<int>();
            for (int i = 0; i < boundary.Count; i++)
            {
                // A simple loop cannot pass a vertex twice, so a repeated index fails at once.
                if (mBoudary.Contains(boundary[i]))
                {//如果边界点集中存在重复点，则无法形成单回路
                    return null;
                }
                mBoudary.Add(boundary[i]);
            }

            //点集形成的环路已经封闭
            bool isNormalLine = true; //非交叉带标志。
            // The input order is checked first, including the closing pair from last to first. If
            // every consecutive pair is a mesh edge, the same list object is returned: [4,7,9]
            // with edges 4-7, 7-9 and 9-4 comes back as is.
            for (int i = 0; i < boundary.Count; i++)
            {
                if (!cmesh.p2Points[boundary[i]].Contains(boundary[(i + 1) % boundary.Count]))
                {//不包含则先前连成的就是非交叉带
                    isNormalLine = false;
                }
            }
            if (isNormalLine)
            {//已经是一个合格的环形带，此时无需重建
                return boundary;
            }


            //构建当前点集内部的连接关系
            Dictionary<int, List<int>> point2Point = new Dictionary<int, List<int>>();
            // Builds the subgraph on the input points, where each point keeps only the neighbours
            // that are also in the set. A point with fewer than two such neighbours cannot lie on
            // a loop through all points, so the search is skipped.
            foreach (var item in mBoudary)
            {
                List<int> temp = new List<int>();
                for (int i = 0; i < cmesh.p2Points[item].Count; i++)
                {
                    if (mBoudary.Contains(cmesh.p2Points[item][i]))
                    {
                        temp.Add(cmesh.p2Points[item][i]);
                    }
                }
                if (temp.Count < 2)
                {//如果当前点连接的点小于2，则无法连成一条边
                    return null;
                }
                point2Point.Add(item, temp);
            }

            //构建行径关系
            Path[] paths = new Path[boundary.Count];
            Dictionary<int, int> map = new Dictionary<int, int>();//寻址
            // One Path per point: value is the vertex index, path lists the Path of each in-set
            // neighbour, and iterator is the index of the next neighbour to try. map turns a
            // vertex index into its position in paths.
            for (int i = 0; i < boundary.Count; i++)
            {
                var nPath = new Path()
                {
                    value = boundary[i],
                    iterator = 0,
                    path = new List<Path>()
                };
                paths[i] = nPath;
                map.Add(nPath.value, i);
            }
            for (int i = 0; i < boundary.Count; i++)
            {
                for (int j = 0; j < point2Point[boundary[i]].Count; j++)
                {
                    paths[i].path.Add(paths[map[point2Point[boundary[i]][j]]]);
                }
            }

            //DFS
            List<Path> stack = new List<Path>();
            // Depth-first search for a loop through every point, starting at boundary[0]. stack is
            // the current route and valueSet its members, so a route never repeats a vertex.
            // Example: [1,3,2,4] on a square with edges 1-2, 2-3, 3-4 and 4-1 fails the order
            // check, and the search returns [1,2,3,4] or [1,4,3,2] depending on neighbour order.
            stack.Add(paths[0]);
            Path curPath = stack[stack.Count - 1];
            HashSet<int> valueSet = new HashSet<int>();//路径访问判定
            valueSet.Add(curPath.value);
            while (true)
            {
                // Every neighbour has been tried, so the point is popped, its iterator is reset
                // for later routes, and the parent moves on to its next neighbour. An empty stack
                // means no loop exists.
                if (curPath.iterator >= curPath.path.Count)
                {
                    //如果已经遍历完了连接的点，则弃访该行径
                    curPath.iterator = 0;
                    valueSet.Remove(curPath.value);
                    stack.RemoveAt(stack.Count - 1);
                    if (stack.Count == 0)
                    {//弃无可弃，返回当前环路求解失败
                        return null;
                    }
                    curPath = stack[stack.Count - 1];
                    curPath.iterator++;//选择下一条未被访问的路线
                }
                else
                {
                    //默认前进
                    Path nextPath = curPath.path[curPath.iterator];
                    // A neighbour already on the route is skipped.
                    if (valueSet.Contains(nextPath.value))
                    {
                        //跳过
                        curPath.iterator++;
                        continue;
                    }
                    stack.Add(nextPath);
                    curPath = stack[stack.Count - 1];
                    valueSet.Add(curPath.value);
                    // Every point is on the route, and the route closes only if the last point is
                    // also adjacent to stack[0]. That point's remaining neighbours are scanned for
                    // stack[0]; if none matches, it is popped and the search backtracks.
                    if (stack.Count == paths.Length)
                    {
                        //可以尝试获得连通性结果，如果不存在则放弃，四面探路
                        bool isContinue = false;
                        while (curPath.iterator < curPath.path.Count)
                        {
                            if (curPath.path[curPath.iterator] == stack[0])
                            {
                                isContinue = true;
                                break;
                            }
                            curPath.iterator++;
                        }
                        if (isContinue)
                        {
                            break;
                        }
                        curPath.iterator = 0;
                        valueSet.Remove(curPath.value);
                        stack.RemoveAt(stack.Count - 1);
                        if (stack.Count == 0)
                        {//弃无可弃，返回当前环路求解失败
                            return null;
                        }
                        curPath = stack[stack.Count - 1];
                        curPath.iterator++;//选择下一条未被访问的路线
                    }
                }
            }

            List<int> result = new List<int>();
            for (int i = 0; i < stack.Count; i++)
            {
                result.Add(stack[i].value);
            }
            return result;
        }

        /// <summary>
        /// Runs the same checks and depth-first search as GetLoopedLine, but stops as soon as the
        /// route holds every point, without requiring the last point to touch the first. The early
        /// return still uses the closed-order test, and every point still needs at least two
        /// neighbours inside the set.
        /// </summary>
        public static List<int> GetConnectedLine(ComputableMesh cmesh, List<int> boundary)
        {
            if (null == boundary || boundary.Count <= 2)
            {
                return null;
            }
            HashSet<int> mBoudary = new HashSet<int>();
            for (int i = 0; i < boundary.Count; i++)
            {
                if (mBoudary.Contains(boundary[i]))
                {//如果边界点集中存在重复点，则无法形成单回路
                    return null;
                }
                mBoudary.Add(boundary[i]);
            }

            //点集形成的环路已经封闭
            bool isNormalLine = true; //非交叉带标志。
            for (int i = 0; i < boundary.Count; i++)
            {
                if (!cmesh.p2Points[boundary[i]].Contains(boundary[(i + 1) % boundary.Count]))
                {//不包含则先前连成的就是是交叉带
                    isNormalLine = false;
                }
            }
            if (isNormalLine)
            {//已经是一个合格的环形带，此时无需重建
                return boundary;
            }


            //构建当前点集内部的连接关系
            Dictionary<int, List<int>> point2Point = new Dictionary<int, List<int>>();
            foreach (var item in mBoudary)
            {
                List<int> temp = new List<int>();
                for (int i = 0; i < cmesh.p2Points[item].Count; i++)
                {
                    if (mBoudary.Contains(cmesh.p2Points[item][i]))
                    {
                        temp.Add(cmesh.p2Points[item][i]);
                    }
                }
                if (temp.Count < 2)
                {//如果当前点连接的点小于2，则无法连成一条边
                    return null;
                }
                point2Point.Add(item, temp);
            }

            //构建行径关系
            Path[] paths = new Path[boundary.Count];
            Dictionary<int, int> map = new Dictionary<int, int>();//寻址
            for (int i = 0; i < boundary.Count; i++)
            {
                var nPath = new Path()
                {
                    value = boundary[i],
                    iterator = 0,
                    path = new List<Path>()
                };
                paths[i] = nPath;
                map.Add(nPath.value, i);
            }
            for (int i = 0; i < boundary.Count; i++)
            {
                for (int j = 0; j < point2Point[boundary[i]].Count; j++)
                {
                    paths[i].path.Add(paths[map[point2Point[boundary[i]][j]]]);
                }
            }

            //DFS
            List<Path> stack = new List<Path>();
            stack.Add(paths[0]);
            Path curPath = stack[stack.Count - 1];
            HashSet<int> valueSet = new HashSet<int>();//路径访问判定
            valueSet.Add(curPath.value);
            while (true)
            {

                if (curPath.iterator >= curPath.path.Count)
                {
                    //如果已经遍历完了连接的点，则弃访该行径
                    curPath.iterator = 0;
                    valueSet.Remove(curPath.value);
                    stack.RemoveAt(stack.Count - 1);
                    if (stack.Count == 0)
                    {//弃无可弃，返回当前环路求解失败
                        return null;
                    }
                    curPath = stack[stack.Count - 1];
                    curPath.iterator++;//选择下一条未被访问的路线
                }
                else
                {
                    //默认前进
                    Path nextPath = curPath.path[curPath.iterator];
                    if (valueSet.Contains(nextPath.value))
                    {
                        //跳过
                        curPath.iterator++;
                        continue;
                    }
                    stack.Add(nextPath);
                    curPath = stack[stack.Count - 1];
                    valueSet.Add(curPath.value);
                    if (stack.Count == paths.Length)
                    {
                        break;
                    }
                }
            }

            List<int> result = new List<int>();
            for (int i = 0; i < stack.Count; i++)
            {
                result.Add(stack[i].value);
            }
            return result;
        }


        /// <summary>
        /// Cuts away the part of the mesh on the side the vector points to, measured from p, and
        /// returns a new ComputableMesh built from what is left.
        /// </summary>
        public static ComputableMesh Trim(ComputableMesh cmesh, Vector3D vector, Point3D p)
        {//修改三角面片数组和点数组后，后续操作存在不一致
            Dictionary<int, int> removedVertices = new Dictionary<int, int>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                Vector3D point2Normal = new Vector3D(p, cmesh.Vertices[i]);
                // A vertex is removed when the direction from p to it is less than 90 degrees from
                // vector, that is, strictly in front of the plane through p with that normal.
                // Example: vector (0,0,1) with p at the origin removes a vertex at z = 2 and keeps
                // those at z = -1 and z = 0.
                if (Vector3D.AngleBetween(vector, point2Normal) < Math.PI / 2)
                {
                    removedVertices.Add(i, 0);
                }
            }

            Dictionary<IndexTriangle, int> removedTriangles = new Dictionary<IndexTriangle, int>();
            // Every face touching a removed vertex goes too, so the cut follows whole faces. Kept
            // vertices whose faces were all removed stay in the result as unused points.
            foreach (var item in removedVertices.Keys)
            {
                for (int i = 0; i < cmesh.p2Tri[item].Count; i++)
                {
                    if (!removedTriangles.ContainsKey(cmesh.p2Tri[item][i]))
                    {
                        removedTriangles.Add(cmesh.p2Tri[item][i], 0);
                    }
                }
            }

            // map sends each kept old index to a new compact index in increasing order. Removed
            // vertices get no entry, and no kept face refers to them.
            Dictionary<int, int> map = new Dictionary<int, int>();
            Point3D[] ostPoints = new Point3D[cmesh.Vertices.Length - removedVertices.Count];
            int index = 0;
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (removedVertices.ContainsKey(i))
                {
                    continue;
                }
                ostPoints[index] = cmesh.Vertices[i];
                map.Add(i, index);
                index++;
            }

            IndexTriangle[] ostTri = new IndexTriangle[cmesh.Triangles.Length - removedTriangles.Count];
            index = 0;
            for (int i = 0; i < cmesh.Triangles.Length; i++)
            {
                if (removedTriangles.ContainsKey(cmesh.Triangles[i]))
                {
                    continue;
                }
                ostTri[index++] = new IndexTriangle(map[cmesh.Triangles[i].V1], map[cmesh.Triangles[i].V2], map[cmesh.Triangles[i].V3]);
            }

            var nmesh = new Mesh(ostPoints, ostTri);
            nmesh.UpdateNormals();

            // These rebuilt lists are stored on a working object built on the trimmed mesh, so the
            // input object keeps adjacency that matches its own Vertices and Triangles.
            cmesh = new ComputableMesh(nmesh, meshType.ForCalculate);
            cmesh.p2Tri = new List<IndexTriangle>[nmesh.Vertices.Length];
            for (int i = 0; i < nmesh.Vertices.Length; i++)
            {
                cmesh.p2Tri[i] = new List<IndexTriangle>();
            }
            foreach (var item in nmesh.Triangles)
            {
                cmesh.p2Tri[item.V1].Add(item);
                cmesh.p2Tri[item.V2].Add(item);
                cmesh.p2Tri[item.V3].Add(item);
            }

            cmesh.p2Points = new List<int>[nmesh.Vertices.Length];
            for (int i = 0; i < nmesh.Vertices.Length; i++)
            {
                cmesh.p2Points[i] = new List<int>();
                Dictionary<int, int> apoint = new Dictionary<int, int>();
                apoint.Add(i, 0);
                for (int j = 0; j < cmesh.p2Tri[i].Count; j++)
                {
                    if (!apoint.ContainsKey(cmesh.p2Tri[i][j].V1))
                    {
                        apoint.Add(cmesh.p2Tri[i][j].V1, 0);
                    }
                    if (!apoint.ContainsKey(cmesh.p2Tri[i][j].V2))
                    {
                        apoint.Add(cmesh.p2Tri[i][j].V2, 0);
                    }
                    if (!apoint.ContainsKey(cmesh.p2Tri[i][j].V3))
                    {
                        apoint.Add(cmesh.p2Tri[i][j].V3, 0);
                    }
                }
                apoint.Remove(i);
                foreach (var item in apoint.Keys)
                {
                    cmesh.p2Points[i].Add(item);
                }
            }
            // The result comes from the merging Mesh constructor, so its vertices are new pink
            // PointRGB points with freshly built adjacency.
            cmesh = new ComputableMesh(nmesh);
            return cmesh;
        }


        /// <summary>
        /// p must be a PointRGB: the as cast gives null for any other Point3D, and the assignment
        /// then throws. The point object itself is coloured, so a vertex taken from Vertices
        /// changes inside the mesh.
        /// </summary>
        public static void ColorNode(Point3D p, byte r, byte g, byte b)
        {
            (p as PointRGB).R = r;
            (p as PointRGB).G = g;
            (p as PointRGB).B = b;
        }
        /// <summary>
        /// Only R, G and B are copied; the alpha of color is ignored.
        /// </summary>
        public static void ColorNode(Point3D p, Color color)
        {
            ColorNode(p, color.R, color.G, color.B);
        }
        public static void MapTexture(ComputableMesh cmesh, Bitmap bitmap)
        {
            if (null == cmesh.UV)
            {
                cmesh.CalcUV();
            }
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                // UV values in 0..1 are scaled to pixel indices 0..Width-1 and 0..Height-1 and
                // truncated; for example, u = 0.5 on a 101-pixel-wide image gives x = 50. Bitmap
                // row 0 is the top, so v = 0 samples the top row.
                Color color = bitmap.GetPixel((int)((bitmap.Width - 1) * cmesh.UV[i].X),
                    (int)((bitmap.Height - 1) * cmesh.UV[i].Y));
                // Vertices must be PointRGB; the colour is written into the vertex objects in
                // place.
                var pnt = (cmesh.Vertices[i] as PointRGB);
                pnt.R = color.R;
                pnt.G = color.G;
                pnt.B = color.B;
            }
        }



        /// <summary>
        /// Patches a hole given as an ordered loop of points. It builds rings that shrink toward
        /// the centroid, fans the innermost ring to the centroid, and then places each new point on
        /// the ray from twistCenter at a distance interpolated from the loop points. A loop of
        /// fewer than three points returns null.
        /// </summary>
        public static ComputableMesh GetherRepair(List<Point3D> bound, Point3D twistCenter)
        {
            if (bound.Count <= 2)
            {
                return null;
            }
            //计算边界的平均距离
            double distance = 0;
            // Mean spacing along the open chain bound[0]..bound[n-1]; the closing edge back to
            // bound[0] is not counted.
            for (int i = 0; i < bound.Count - 1; i++)
            {
                distance += bound[i].DistanceTo(bound[i + 1]);
            }
            distance /= (bound.Count - 1);

            //构建边缘
            List<Point3D> edgeList = new List<Point3D>();
            Dictionary<Point3D, int> edgeMap = new Dictionary<Point3D, int>();
            for (int i = 0; i < bound.Count; i++)
            {
                edgeList.Add(bound[i]);
                if (!edgeMap.ContainsKey(bound[i]))
                {
                    // The first occurrence of a repeated boundary point keeps the next free index.
                    edgeMap.Add(bound[i], edgeMap.Count);
                }
            }

            //构建核心点
            Point3D core = new Point3D(0, 0, 0);
            // core is the plain average of the loop points.
            for (int i = 0; i < bound.Count; i++)
            {
                core += bound[i];
            }
            core /= (double)bound.Count;

            //基于平均距离计算步长（距离边界点的距离-核心表面覆盖）
            double max = bound[0].DistanceTo(core);
            for (int i = 0; i < bound.Count; i++)
            {
                if (max < bound[i].DistanceTo(core))
                {
                    max = bound[i].DistanceTo(core);
                }
            }
            // level is the number of steps from the loop to the core: level - 1 inner rings, then
            // the fan. Example: a farthest point 10 from the core with spacing 3 gives floor(3.33)
            // + 1 = 4, so three inner rings and then the fan.
            int level = (int)Math.Floor(max / distance) + 1;

            //构建层次节点

            var lastLayerPt = new List<Point3D>();
            var offsetVectors = new List<Vector3D>();
            var resultTriangles = new List<IndexTriangle>();
            for (int i = 0; i < bound.Count; i++)
            {
                // Each loop point moves toward core by offsetVectors[j] / level per ring along a
                // straight line, so ring k sits k/level of the way in; with level 4 the rings lie
                // at 1/4, 2/4 and 3/4.
                offsetVectors.Add(new Vector3D(bound[i], core));
            }
            for (int i = 0; i < bound.Count; i++)
            {
                lastLayerPt.Add(bound[i]);
            }

            for (int i = 0; i < level; i++)
            {
                if (i != level - 1)
                {//核心层
                    List<Point3D> curLayerPt = new List<Point3D>();
                    for (int j = 0; j < lastLayerPt.Count; j++)
                    {
                        curLayerPt.Add(new Point3D(
                            lastLayerPt[j].X,
                            lastLayerPt[j].Y,
                            lastLayerPt[j].Z) + offsetVectors[j] * 1.0 / level);
                        edgeList.Add(curLayerPt[j]);
                        if (!edgeMap.ContainsKey(curLayerPt[j]))
                        {
                            edgeMap.Add(curLayerPt[j], edgeMap.Count);
                        }
                    }
                    // Each segment of the band between two rings is split into two triangles,
                    // wrapping from the last point to the first, and both use the same corner
                    // order so the band keeps one orientation.
                    for (int j = 0; j < lastLayerPt.Count; j++)
                    {
                        int index = (j + 1);
                        if (index == lastLayerPt.Count)
                        {
                            index -= lastLayerPt.Count;
                        }
                        resultTriangles.Add(new IndexTriangle(
                            edgeMap[lastLayerPt[j]],
                            edgeMap[lastLayerPt[index]],
                            edgeMap[curLayerPt[index]]));//从间隔为0的两个点与最相邻间隔为1的点构成；
                        resultTriangles.Add(new IndexTriangle(
                            edgeMap[lastLayerPt[j]],
                            edgeMap[curLayerPt[index]],
                            edgeMap[curLayerPt[j]]));//从间隔为0的点，最相邻间隔为1的两个点构成，可以证明一定使得面积理论上为最小化。
                    }
                    lastLayerPt = curLayerPt;
                }
                else
                {//最终层
                    edgeList.Add(core);
                    if (!edgeMap.ContainsKey(core))
                    {
                        edgeMap.Add(core, edgeMap.Count);
                    }

                    // The fan joins each consecutive pair of the innermost ring to core; with
                    // level 1 it fans the loop itself.
                    for (int j = 0; j < lastLayerPt.Count; j++)
                    {
                        int index = j + 1;
                        if (index == lastLayerPt.Count)
                        {
                            index -= lastLayerPt.Count;
                        }
                        resultTriangles.Add(new IndexTriangle(
                                edgeMap[lastLayerPt[j]],
                                edgeMap[lastLayerPt[index]],
                                edgeMap[core]
                        ));
                    }
                }
            }

            //计算光滑，按照扭曲半径方式

            Point3D[] edgeArray = new Point3D[edgeMap.Count];
            foreach (var item in edgeMap.Keys)
            {
                edgeArray[edgeMap[item]] = item;//重组点的位置关系
            }
            //按照k*epsilon-function计算与twistCenter的距离
            var epst = new Dictionary<Point3D, double>();//存储点到扭曲中心的距离
            // Only the loop points carry a radius, their distance to twistCenter; a point repeated
            // in bound counts once.
            for (int i = 0; i < bound.Count; i++)
            {
                if (!epst.ContainsKey(bound[i]))
                {
                    epst.Add(bound[i], bound[i].DistanceTo(twistCenter));
                }
            }

            Random ra = new Random();
            for (int i = 0; i < edgeArray.Length; i++)
            {
                // Loop points do not move. Every other point gets a radius that is the
                // inverse-distance-cubed weighted average of the loop radii, so nearby loop points
                // dominate. Example: loop points at distances 1 and 2 with radii 5 and 8 get
                // weights 1 and 1/8, giving (5 + 1) / 1.125 ≈ 5.33.
                if (!epst.ContainsKey(edgeArray[i]))
                {
                    Dictionary<Point3D, double> temp = new Dictionary<Point3D, double>();
                    foreach (var item in epst.Keys)
                    {
                        temp.Add(item, 1 / Math.Pow(item.DistanceTo(edgeArray[i]), 3));
                    }
                    double avaege = 0;
                    foreach (var item in temp.Values)
                    {
                        avaege += item;
                    }
                    double sum = 0;
                    foreach (var item in epst.Keys)
                    {
                        sum += epst[item] * temp[item] / avaege;
                    }

                    // The point is placed on the ray from twistCenter through its ring position at
                    // that radius, plus a random offset of length 5% of the spacing. The offset's
                    // components are all non-negative, and a new Random with the default seed is
                    // used, so two calls can give different patches.
                    var off = new Vector3D(twistCenter, edgeArray[i]);
                    off.Normalize();
                    var trueoff = new Vector3D(ra.NextDouble(), ra.NextDouble(), ra.NextDouble());
                    trueoff.Normalize();
                    edgeArray[i] = new Point3D(twistCenter.X, twistCenter.Y, twistCenter.Z) + off * sum + trueoff * distance * 0.05;
                }
            }
            // Goes through the merging constructor, so points that coincide share one vertex.
            return new ComputableMesh(new Mesh(edgeArray, resultTriangles.ToArray()));
        }


        /// <summary>
        /// Area-weighted average of the unit normals of the faces around the vertex. Dividing by
        /// the total area leaves the direction unchanged, and only the final Normalize sets the
        /// length. A vertex with no faces divides zero by zero.
        /// </summary>
        public static Vector3D PointNormal(int point, ComputableMesh cmesh)
        {
            try
            {
                Vector3D result = new Vector3D(0.0, 0.0, 0.0);
                double sum = 0;
                for (int i = 0; i < cmesh.p2Tri[point].Count; i++)
                {
                    double area = TriangleAera(cmesh.p2Tri[point][i], cmesh);//area权重一般采用角度
                    sum += TriangleAera(cmesh.p2Tri[point][i], cmesh);
                    result += area * TriangleNormal(cmesh.p2Tri[point][i], cmesh);
                }
                result /= sum;
                result.Normalize();
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Unit normal from the cross product of the edges V1→V2 and V1→V3; a degenerate triangle
        /// gives a zero vector to Normalize.
        /// </summary>
        public static Vector3D TriangleNormal(IndexTriangle tri, ComputableMesh cmesh)
        {
            try
            {
                Point3D p1 = cmesh.Vertices[tri.V2] - cmesh.Vertices[tri.V1];
                Point3D p2 = cmesh.Vertices[tri.V3] - cmesh.Vertices[tri.V1];
                Vector3D v = Vector3D.Cross(p1, p2);
                v.Normalize();
                return v;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same computation, reading the corners from a plain Mesh.
        /// </summary>
        static Vector3D TriangleNormal(IndexTriangle tri, Mesh cmesh)
        {
            try
            {
                Point3D p1 = cmesh.Vertices[tri.V2] - cmesh.Vertices[tri.V1];
                Point3D p2 = cmesh.Vertices[tri.V3] - cmesh.Vertices[tri.V1];
                Vector3D v = new Vector3D();
                v = Vector3D.Cross(p1, p2);
                v.Normalize();
                return v;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Heron's formula from the three side lengths. Example: sides 3, 4 and 5 give p = 6 and
        /// sqrt(6·3·2·1) = 6. For a nearly flat triangle, rounding can make the product slightly
        /// negative, and Math.Sqrt then returns NaN.
        /// </summary>
        public static double TriangleAera(IndexTriangle tri, ComputableMesh cmesh)
        {
            try
            {
                double a = cmesh.Vertices[tri.V1].DistanceTo(cmesh.Vertices[tri.V2]);
                double b = cmesh.Vertices[tri.V1].DistanceTo(cmesh.Vertices[tri.V3]);
                double c = cmesh.Vertices[tri.V2].DistanceTo(cmesh.Vertices[tri.V3]);

                double p = (a + b + c) / 2;

                return Math.Sqrt(p * (p - a) * (p - b) * (p - c));

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Linear scan for the nearest vertex. An empty mesh, or a nearest distance above 5 units,
        /// throws, so a caller gets either an index within that distance or an exception.
        /// </summary>
        public static int PointIndex(Point3D point, ComputableMesh cmesh)
        {
            try
            {
                double min = double.MaxValue;
                int index = -1;
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    if (point.DistanceTo(cmesh.Vertices[i]) < min)
                    {
                        min = point.DistanceTo(cmesh.Vertices[i]);
                        index = i;
                    }
                }
                if (-1 == index || min > 5)
                {//点误差有点大的情况
                    throw new Exception("point breaks away from teeth");
                }
                return index;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 断齿修补逻辑

        /// <summary>
        /// 生成碰撞面
        /// </summary>
        public static Mesh GenerateCollisionFace(List<Point3D> points, Color outerLoopColor, out List<Line> outerLoop)
        {

            // outerLoop is assigned before anything else, so it is a list, not null, even when the
            // method returns null.
            outerLoop = new List<Line>();
            try
            {
                //1.利用delaunay三角化生成函数
                var generatedMesh = new ComputableMesh(UtilityEx.Triangulate(points, Mesh.natureType.Smooth));

                //2.对生成的三角面片选择平滑
                generatedMesh.SmoothBoundary(3);
                // Follows SmoothBoundary(3), which runs four passes over the outline. Interior
                // points then get two rounds of 5-ring averaging: alpha 1 moves each point fully
                // to its neighbourhood average, and beta 0 makes the second pass keep the
                // positions as they are.
                generatedMesh.Smooth(5, 2, 1, 0);


                var boundPts = generatedMesh.GetBoundaryPoints();
                if (null != boundPts)
                {
                    // One line per consecutive pair of boundary points, including the closing
                    // segment from the last point back to the first; an empty boundary gives no
                    // lines.
                    for (int i = 0; i < boundPts.Count; i++)
                    {
                        int index = i + 1;
                        if (index == boundPts.Count)
                        {
                            index = 0;
                        }
                        Line l0 = new Line(boundPts[i], boundPts[index]);
                        l0.ColorMethod = colorMethodType.byLayer;
                        l0.LineWeight = 3f;
                        l0.Color = outerLoopColor;
                        outerLoop.Add(l0);
                    }
                }

                return generatedMesh.mesh;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same triangulation and merge without smoothing or outline; any exception yields null.
        /// </summary>
        public static Mesh GenerateCollisionFace(List<Point3D> points)//生成碰撞面
        {
            try
            {
                var generatedMesh = new ComputableMesh(UtilityEx.Triangulate(points, Mesh.natureType.Smooth));
                return generatedMesh.mesh;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Moves each vertex of the ordered Bound loop halfway toward the midpoint of its two loop
        /// neighbours, for nIter + 1 passes. Example: with neighbours at (0,0,0) and (2,0,0) and
        /// the point at (1,2,0), the midpoint is (1,0,0) and the new position is (1,1,0).
        /// </summary>
        public bool SmoothBoundary(int nIter = 3)
        {
            try
            {
                int ct = 0;
                var boundary = Bound.ToList();
                if (null == boundary)
                {
                    return false;
                }
                do
                {
                    var assistant = new Dictionary<int, Point3D>();
                    var result = new Dictionary<int, Point3D>();
                    // Positions are read from a snapshot taken at the start of the pass, so every
                    // point moves relative to its neighbours' old positions.
                    for (int i = 0; i < boundary.Count; i++)
                    {
                        assistant.Add(boundary[i], mesh.Vertices[boundary[i]]);
                    }

                    var factor = 0.5;
                    for (int i = 0; i < assistant.Count; i++)
                    {

                        // add and sub wrap around, so the first and last loop points count as
                        // neighbours.
                        int add = i + 1;
                        int sub = i - 1;
                        if (add == assistant.Count)
                        {
                            add -= assistant.Count;
                        }
                        if (sub < 0)
                        {
                            sub += assistant.Count;
                        }

                        var average = (assistant.Values.ElementAt(add) + assistant.Values.ElementAt(sub)) / 2.0;
                        var aFinal = assistant.Values.ElementAt(i) + factor * (average - assistant.Values.ElementAt(i));
                        result.Add(assistant.Keys.ElementAt(i), aFinal);
                    }
                    assistant = result;
                    for (int i = 0; i < mesh.Vertices.Length; i++)
                    {
                        if (result.ContainsKey(i))
                        {
                            mesh.Vertices[i] = result[i];
                        }
                    }
                    // With an empty Bound nothing moves and true is returned; any exception
                    // returns false.
                    ct++;
                } while (ct <= nIter);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 对除给定点以外的节点做光滑
        /// </summary>
        public void SmoothExceptPoints(Dictionary<int, int> exceptPoints, int nSmooth, int nIter, double alpha, double beta)
        {
            try
            {
                // Each iteration blends every vertex outside exceptPoints toward the average of
                // its nSmooth-ring neighbourhood, first by alpha and then by beta. Boundary
                // vertices move too unless they are listed. Example: with alpha 0.5, a point at 0
                // whose neighbourhood averages 2 moves to 1.
                Point3D[] temp = new Point3D[Vertices.Length];
                int tempct = 0;
                while (tempct++ < nIter)
                {
                    for (int i = 0; i < Vertices.Length; i++)
                    {
                        if (!exceptPoints.ContainsKey(i))
                        {
                            // For nSmooth of 1 or more the neighbourhood excludes the vertex
                            // itself; nSmooth = 0 returns the vertex alone, so it does not move.
                            List<int> ids = NeighbourhoodPoints(i, nSmooth, this);
                            List<Point3D> pts = IndicesToPoints(ids);
                            Point3D polarCenter = AvgPoint(pts);
                            // alpha 1 jumps to the average and alpha 0 keeps the point, while
                            // values outside 0..1 overshoot or move away from it.
                            temp[i] = polarCenter * alpha + (1 - alpha) * Vertices[i];
                        }
                        else
                        {
                            temp[i] = new Point3D(Vertices[i].X, Vertices[i].Y, Vertices[i].Z);
                        }
                    }
                    // The beta pass reads the positions set by the alpha pass.
                    mesh.Vertices = temp;
                    for (int i = 0; i < Vertices.Length; i++)
                    {
                        if (!exceptPoints.ContainsKey(i))
                        {
                            List<int> ids = NeighbourhoodPoints(i, nSmooth, this);
                            List<Point3D> pts = IndicesToPoints(ids);
                            Point3D polarCenter = AvgPoint(pts);
                            temp[i] = polarCenter * beta + (1 - beta) * Vertices[i];
                        }
                        else
                        {
                            temp[i] = new Point3D(Vertices[i].X, Vertices[i].Y, Vertices[i].Z);
                        }
                    }
                    mesh.Vertices = temp;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Same two-step blend, applied only to vertices that are in givenPoints and are not in
        /// UnsortedBound; boundary vertices are always held fixed.
        /// </summary>
        public void SmoothGivenPoints(Dictionary<int, int> givenPoints, int nSmooth, int nIter, double alpha, double beta)
        {
            try
            {
                Point3D[] temp = new Point3D[Vertices.Length];
                Dictionary<int, int> flags = new Dictionary<int, int>();
                foreach (var item in UnsortedBound)
                {
                    if (!flags.ContainsKey(item))
                    {
                        flags.Add(item, 0);
                    }
                }
                int tempct = 0;
                while (tempct++ < nIter)
                {

                    for (int i = 0; i < Vertices.Length; i++)
                    {

                        if (!flags.ContainsKey(i) && givenPoints.ContainsKey(i))
                        {
                            List<int> ids = NeighbourhoodPoints(i, nSmooth, this);
                            List<Point3D> pts = IndicesToPoints(ids);
                            Point3D polarCenter = AvgPoint(pts);
                            temp[i] = polarCenter * alpha + (1 - alpha) * Vertices[i];
                        }
                        else
                        {
                            temp[i] = new Point3D(Vertices[i].X, Vertices[i].Y, Vertices[i].Z);
                        }
                    }
                    mesh.Vertices = temp;
                    for (int i = 0; i < Vertices.Length; i++)
                    {
                        if (!flags.ContainsKey(i) && givenPoints.ContainsKey(i))
                        {
                            List<int> ids = NeighbourhoodPoints(i, nSmooth, this);
                            List<Point3D> pts = IndicesToPoints(ids);
                            Point3D polarCenter = AvgPoint(pts);
                            temp[i] = polarCenter * beta + (1 - beta) * Vertices[i];
                        }
                        else
                        {
                            temp[i] = new Point3D(Vertices[i].X, Vertices[i].Y, Vertices[i].Z);
                        }
                    }
                    mesh.Vertices = temp;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Same two-step blend applied to every vertex except those in UnsortedBound, which stay
        /// fixed. Example: nIter 2 runs four averaging passes, alternating alpha and beta.
        /// </summary>
        public void Smooth(int nSmooth, int nIter, double alpha, double beta)
        {
            try
            {
                Point3D[] temp = new Point3D[Vertices.Length];
                Dictionary<int, int> flags = new Dictionary<int, int>();
                foreach (var item in UnsortedBound)
                {
                    if (!flags.ContainsKey(item))
                    {
                        flags.Add(item, 0);
                    }
                }
                int tempct = 0;
                while (tempct++ < nIter)
                {

                    for (int i = 0; i < Vertices.Length; i++)
                    {

                        if (!flags.ContainsKey(i))
                        {//非边界点
                            List<int> ids = NeighbourhoodPoints(i, nSmooth, this);
                            List<Point3D> pts = IndicesToPoints(ids);
                            Point3D polarCenter = AvgPoint(pts);
                            temp[i] = polarCenter * alpha + (1 - alpha) * Vertices[i];
                        }
                        else
                        {
                            temp[i] = new Point3D(Vertices[i].X, Vertices[i].Y, Vertices[i].Z);
                        }
                    }
                    mesh.Vertices = temp;
                    for (int i = 0; i < Vertices.Length; i++)
                    {
                        if (!flags.ContainsKey(i))
                        {//非边界点
                            List<int> ids = NeighbourhoodPoints(i, nSmooth, this);
                            List<Point3D> pts = IndicesToPoints(ids);
                            Point3D polarCenter = AvgPoint(pts);
                            temp[i] = polarCenter * beta + (1 - beta) * Vertices[i];
                        }
                        else
                        {
                            temp[i] = new Point3D(Vertices[i].X, Vertices[i].Y, Vertices[i].Z);
                        }
                    }
                    mesh.Vertices = temp;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// An empty list divides by zero and gives NaN coordinates; NeighbourhoodPoints with n of 1
        /// or more returns such a list for a vertex without neighbours.
        /// </summary>
        private Point3D AvgPoint(List<Point3D> pts)
        {
            try
            {
                Point3D temp = new Point3D(0.0, 0.0, 0.0);
                foreach (var item in pts)
                {
                    temp += item;
                }
                return temp / pts.Count;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private List<Point3D> IndicesToPoints(List<int> ids)
        {
            try
            {
                List<Point3D> points = new List<Point3D>();
                foreach (var item in ids)
                {
                    points.Add(Vertices[item]);
                }
                return points;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Grows rings breadth-first and, after n layers, returns every vertex within n edges of
        /// index, excluding index itself, in order of discovery. n = 0 returns only index, and n =
        /// 1 returns the members of p2Points[index].
        /// </summary>
        public static List<int> NeighbourhoodPoints(int index, int n, ComputableMesh cmesh)
        {
            List<int> contain = new List<int>();//时刻记录当前包含的点id

            Dictionary<int, int> abandon = new Dictionary<int, int>(); //选过的点
            contain.Add(index);
            if (0 == n)
            {//自身
                return contain;
            }
            for (int i = 0; i < n; i++)
            {
                // Only the newest layer is expanded each time, and abandon remembers every vertex
                // already taken, so earlier layers are not revisited.
                List<int> curLayerPt = new List<int>();//当前一层的点，注意是不断变换和累积的，不是一直保留前几层
                for (int j = 0; j < contain.Count; j++)
                {
                    for (int k = 0; k < cmesh.p2Points[contain[j]].Count; k++)
                    {
                        if (abandon.ContainsKey(cmesh.p2Points[contain[j]][k]) ||
                                cmesh.p2Points[contain[j]][k] == index)
                        {//已经被选中，或者为自身点
                            continue;
                        }
                        abandon.Add(cmesh.p2Points[contain[j]][k], 0);
                        curLayerPt.Add(cmesh.p2Points[contain[j]][k]);
                    }
                }
                contain = curLayerPt;
            }

            List<int> final = new List<int>();
            foreach (var item in abandon.Keys)
            {
                final.Add(item);
            }

            return final;
        }

        /// <summary>
        /// Returns the faces touching any vertex within n - 1 edges of index. n = 1 gives the faces
        /// around index, and n = 2 expands from its direct neighbours, whose faces include those
        /// around index. For n of 0 or less the point list is empty, so the result is empty.
        /// </summary>
        public static List<IndexTriangle> NeighbourhoodTriangles(int index, int n, ComputableMesh cmesh)
        {
            List<int> neiPts = new List<int>();
            Dictionary<IndexTriangle, int> neiTris = new Dictionary<IndexTriangle, int>();
            if (1 == n)
            {
                neiPts.Add(index);
            }
            else
            {
                neiPts = NeighbourhoodPoints(index, n - 1, cmesh);
            }

            for (int i = 0; i < neiPts.Count; i++)
            {
                for (int j = 0; j < cmesh.p2Tri[neiPts[i]].Count; j++)
                {
                    if (!neiTris.ContainsKey(cmesh.p2Tri[neiPts[i]][j]))
                    {
                        neiTris.Add(cmesh.p2Tri[neiPts[i]][j], 0);
                    }
                }
            }

            var result = new List<IndexTriangle>();
            foreach (var item in neiTris.Keys)
            {
                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Traces where a plane cuts the mesh. It starts at the boundary vertex nearest the plane
        /// on the AxisX side and labels every reachable vertex with its edge distance from there.
        /// For each distance layer it then collects points of that layer lying on the plane or on
        /// an edge that crosses it. It returns null when no start vertex qualifies.
        /// </summary>
        public static List<Point3D> CalcSlicePoints(ComputableMesh cmesh, Plane slicePlane, double epslon = 1e-10)
        {
            int index = -1;
            //查找一个合适的起点，用以建立拓扑关系
            double minDistance = double.MaxValue;
            // Boundary vertices whose direction from the plane origin is more than 90 degrees from
            // AxisX are ignored.
            for (int i = 0; i < cmesh.Bound.Length; i++)
            {//适应excludes的情况
                Vector3D f2p = new Vector3D(slicePlane.Origin, cmesh.Vertices[cmesh.Bound[i]]);
                f2p.Normalize();
                if (Vector3D.AngleBetween(f2p, slicePlane.AxisX) > Math.PI / 2.0)//与plane.AxisX成90度
                    continue;
                // DistanceTo(Plane) is treated as a signed distance here and below, as the tests
                // against zero rely on; Math.Abs turns it into a plain distance for choosing the
                // start.
                double nfractor = Math.Abs(cmesh.Vertices[cmesh.Bound[i]].DistanceTo(slicePlane));//点到平面的距离
                if (minDistance > nfractor)
                {
                    minDistance = nfractor;
                    index = cmesh.Bound[i];
                }
            }
            if (index == -1)//不存在合适起始点
                return null;
            List<int> curLayerIndex = new List<int>();//当前层点id
            curLayerIndex.Add(index);

            Dictionary<int, int> pointLayerMap = new Dictionary<int, int>();//每个点属于的层数
            int nlayer = 0;
            // Breadth-first layering over the whole connected part of the mesh; nlayer ends one
            // greater than the largest layer index.
            while (curLayerIndex.Count != 0)
            {//基于curLayerIndex的邻域知道是否构建了当前层的点都构建完毕。
                HashSet<int> nextLayerIndex = new HashSet<int>();
                for (int i = 0; i < curLayerIndex.Count; i++)
                {
                    if (!pointLayerMap.ContainsKey(curLayerIndex[i]))
                    {//如果在pointLayerMap缓存中已经存在那么表示已经计数
                        pointLayerMap.Add(curLayerIndex[i], nlayer);
                        //确保点集多值映射不被覆盖或者重复计数
                        for (int j = 0; j < cmesh.p2Points[curLayerIndex[i]].Count; j++)
                        {
                            //不存在于pointLayerMap，因为如果存在于pointLayerMap，则表示已经被遍历该点.
                            if (pointLayerMap.ContainsKey(cmesh.p2Points[curLayerIndex[i]][j]) ||
                                nextLayerIndex.Contains(cmesh.p2Points[curLayerIndex[i]][j]))
                                continue;
                            nextLayerIndex.Add(cmesh.p2Points[curLayerIndex[i]][j]);
                        }
                    }
                }
                nlayer++;
                curLayerIndex = nextLayerIndex.ToList();
            }

            // auxandaryPlane passes through the slice origin with normal AxisX; vertices behind it
            // are ignored, which keeps the trace on one side.
            Plane auxandaryPlane = new Plane(slicePlane.Origin, slicePlane.AxisX);
            List<Point3D> resultPoints = new List<Point3D>();
            resultPoints.Add(cmesh.Vertices[index]);
            for (int i = 1; i < nlayer; i++) //遍历[1,nlayer)
            {//找到每一层满足相交条件的点并使用线性插值
                int correntPoint = -1;
                for (int item = 0; item < pointLayerMap.Count; item++)
                {
                    if (pointLayerMap.ElementAt(item).Value != i) continue;
                    double f0 = cmesh.Vertices[pointLayerMap.ElementAt(item).Key].DistanceTo(slicePlane);
                    // Vertices 1.5 or more in front of the slice plane are skipped, while vertices
                    // behind it pass this test at any depth because f0 is signed.
                    if (f0 >= 1.5)//基于初始平面和平面方向的设置去除面片中不符合的点
                        continue;

                    if (cmesh.Vertices[pointLayerMap.ElementAt(item).Key].DistanceTo(auxandaryPlane) < 0)
                        //辅助平面自选，不影响求解
                        continue;

                    if (Math.Abs(f0) <= epslon)//该点本身就在平面上
                    {
                        resultPoints.Add(cmesh.Vertices[pointLayerMap.ElementAt(item).Key]);
                    }

                    for (int j = 0; j < cmesh.p2Points[pointLayerMap.ElementAt(item).Key].Count; j++)
                    {
                        if (!pointLayerMap.ContainsKey(cmesh.p2Points[pointLayerMap.ElementAt(item).Key][j]))
                            continue;
                        // Only edges inside the same layer are tested, so each crossing lies
                        // between two vertices equally far from the start.
                        if (pointLayerMap[cmesh.p2Points[pointLayerMap.ElementAt(item).Key][j]] != i)
                            continue;

                        if (cmesh.Vertices[cmesh.p2Points[pointLayerMap.ElementAt(item).Key][j]].DistanceTo(auxandaryPlane) < 0)
                            continue;

                        double f1 = cmesh.Vertices[cmesh.p2Points[pointLayerMap.ElementAt(item).Key][j]].DistanceTo(slicePlane);

                        if (Math.Abs(f1) <= epslon)//选择相符的点已经存在并添加该点
                        {
                            resultPoints.Add(cmesh.Vertices[cmesh.p2Points[pointLayerMap.ElementAt(item).Key][j]]);
                            break;
                        }
                        //相交性判定，即两侧取平面另一侧的点
                        if (f0 * f1 < 0)
                        {
                            //基于线性插值求解，pointLayerMap.Keys在序列中的位置
                            correntPoint = pointLayerMap.ElementAt(item).Key;
                            // Opposite signs mean the edge crosses the plane. Setting correntPoint
                            // ends the search of this layer after this neighbour loop, whether or
                            // not an intersection point was returned.
                            Point3D p = UtilPlane.Intersection(slicePlane, cmesh.Vertices[correntPoint],
                                cmesh.Vertices[cmesh.p2Points[correntPoint][j]], 1e-10);
                            if (p != null)
                            {
                                resultPoints.Add(p);
                                break;
                            }
                            continue;
                        }
                    }
                    if (correntPoint != -1) break;

                }
            }
            // The start vertex comes first and the rest follow layer order, so the points run
            // outward from the boundary.
            return resultPoints;

        }

        /// <summary>
        /// Finds where the line through start along vec meets the mesh, and reports the hit
        /// triangle and its corner nearest to start. With no hit it returns null, with pIndex -1
        /// and triIndex null.
        /// </summary>
        public static Point3D CalcVectorInterPoint(ComputableMesh cmesh, Point3D start, Vector3D vec, out int pIndex,
            out IndexTriangle triIndex, bool bFast = true, double extend = 0.5)
        {

            pIndex = -1;
            triIndex = null;
            if (cmesh == null)
            {
                return null;
            }
            // Only the direction of vec and the second point it defines matter to the line.
            var end = start + vec;

            var plane = new Plane(start, vec);
            var axisX = plane.AxisX;
            var axisY = plane.AxisY;
            const double epslon = 1e-10;
            // Four planes bound a square tube of half-width extend around the line, built from the
            // Plane axes perpendicular to vec; only vertices inside the tube seed the first
            // search.
            Plane[] limitPlane = new Plane[]
                    {
                        new Plane(start + axisX*extend,-1.0*axisX),
                        new Plane(start - axisX*extend,axisX),

                        new Plane(start - axisY*extend,axisY),
                        new Plane(start + axisY*extend,-1.0*axisY)
                    };

            List<int> inPoints = new List<int>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (cmesh.Vertices[i].DistanceTo(limitPlane[0]) < 0) continue;//不在平面0一侧
                if (cmesh.Vertices[i].DistanceTo(limitPlane[1]) < 0) continue;
                if (cmesh.Vertices[i].DistanceTo(limitPlane[2]) < 0) continue;
                if (cmesh.Vertices[i].DistanceTo(limitPlane[3]) < 0) continue;
                inPoints.Add(i);
            }

            Dictionary<Point3D, IndexTriangle> intersectPt2Tri = new Dictionary<Point3D, IndexTriangle>();
            // The first pass tests faces touching tube vertices; if nothing hits, the second pass
            // tests the faces of every vertex. There are at most two passes.
            for (int loopct = 0; loopct < 2; loopct++)
            {
                Dictionary<IndexTriangle, int> tris = new Dictionary<IndexTriangle, int>();
                for (int i = 0; i < inPoints.Count; i++)
                {
                    for (int j = 0; j < cmesh.p2Tri[inPoints[i]].Count; j++)
                    {
                        var cur = cmesh.p2Tri[inPoints[i]][j];
                        if (!tris.ContainsKey(cur))
                        {
                            tris.Add(cur, 0);
                            var result = UtilPlane.Intersection(new Plane(cmesh.Vertices[cur.V1],
                                cmesh.Vertices[cur.V2], cmesh.Vertices[cur.V3]), start, end, epslon);//求射线与三角形所在平面的交点
                            // Each face's plane is intersected with the line through start and
                            // end, and the point is kept only if IsPointInsideTriangle accepts it.
                            // Hits are keyed by point, so when two faces give the same point, the
                            // first one is kept.
                            if (result != null &&
                               MethodAlgorithm.Method.CommonMethod.IsPointInsideTriangle(cmesh.Vertices[cur.V1], cmesh.Vertices[cur.V2], cmesh.Vertices[cur.V3], result, epslon))
                            {//求解交点在三角形内部
                                if (!intersectPt2Tri.ContainsKey(result))
                                {
                                    intersectPt2Tri.Add(result, cur);
                                }
                            }
                        }
                    }
                }

                //是否存在交点，存在break，不存在飘移此刻点集，重新求解
                if (intersectPt2Tri.Count != 0)
                {
                    break;
                }
                inPoints = new List<int>();
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    inPoints.Add(i);
                }
            }

            Point3D resultPoint = null;
            //进行交点的择出，若存在方向正确的交点则择距离起点最远的交点，否则择离起点最近的交点
            var interPoints = intersectPt2Tri.Keys.ToList();
            // bFast = false skips the forward search and goes straight to the nearest hit in
            // either direction.
            if (bFast)
            {
                var max = double.MinValue;
                for (int i = 0; i < interPoints.Count; i++)
                {
                    Vector3D curVec = new Vector3D(start, interPoints[i]);
                    curVec.Normalize();
                    if (Vector3D.AngleBetween(curVec, vec) > Math.PI / 2) continue;
                    double vecLength = start.DistanceTo(interPoints[i]);
                    if (max < vecLength)
                    {
                        max = vecLength;
                        resultPoint = interPoints[i];
                        triIndex = intersectPt2Tri[resultPoint];
                    }
                }
            }

            if (triIndex == null)
            {
                var min = double.MaxValue;
                for (int i = 0; i < interPoints.Count; i++)
                {
                    double vecLength = start.DistanceTo(interPoints[i]);
                    if (min > vecLength)
                    {
                        min = vecLength;
                        resultPoint = interPoints[i];
                        triIndex = intersectPt2Tri[resultPoint];
                    }
                }
            }

            #region annex
            if (triIndex != null)
            {
                var pnt0 = cmesh.Vertices[triIndex.V1];
                var pnt1 = cmesh.Vertices[triIndex.V2];
                var pnt2 = cmesh.Vertices[triIndex.V3];

                var closePnt = pnt0;
                // pIndex is the corner closest to start, not the corner closest to the hit point.
                pIndex = triIndex.V1;
                if (start.DistanceTo(pnt1) < start.DistanceTo(closePnt))
                {
                    closePnt = pnt1;
                    pIndex = triIndex.V2;
                }
                if (start.DistanceTo(pnt2) < start.DistanceTo(closePnt))
                {
                    closePnt = pnt2;
                    pIndex = triIndex.V3;
                }
            }

            #endregion
            return resultPoint;
        }

        /// <summary>
        /// Replaces the cached ordered boundary with vertices matched to the given points and
        /// joined into a loop; Bound returns this array while it is non-empty.
        /// </summary>
        public void SetBound(List<Point3D> bound)
        {
            bounds = GetBound(this, bound).ToArray();
        }
        /// <summary>
        /// 提取成环的边界
        /// </summary>
        public List<int> GetBound(ComputableMesh cmesh, List<Point3D> boundpt)
        {

            //清理掉同一个点重复的存在
            Dictionary<int, int> map = new Dictionary<int, int>();
            // map stops two input points from matching the same vertex, so a repeated input point
            // falls to the next nearest unchosen vertex.
            List<int> result = new List<int>();//初始状态
            for (int i = 0; i < boundpt.Count; i++)
            {
                int point = GetIndex(cmesh, boundpt[i], map);
                result.Add(point);
                map.Add(point, 0);
            }
            //补全环状边界
            result = ClosedBound(cmesh, result);

            return result;
        }

        /// <summary>
        /// Returns the first unchosen vertex that lies within epsilon on every axis. Failing that,
        /// it returns the nearest unchosen vertex, or -1 when every vertex is in map. The tolerance
        /// match is taken in index order, not by distance.
        /// </summary>
        public int GetIndex(ComputableMesh cmesh, Point3D p, Dictionary<int, int> map, double epsilon = 1e-5)
        {
            double mindiff = double.MaxValue;
            int index = -1;

            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (map.ContainsKey(i))
                {//已选过的点跳过
                    continue;
                }
                if (Math.Abs(cmesh.Vertices[i].X - p.X) < epsilon &&
                   Math.Abs(cmesh.Vertices[i].Y - p.Y) < epsilon &&
                   Math.Abs(cmesh.Vertices[i].Z - p.Z) < epsilon)
                {
                    //满足条件则返回					
                    return i;
                }

                double diff = p.DistanceTo(cmesh.Vertices[i]);
                if (diff < mindiff)
                {//否则找最近距离的点
                    mindiff = diff;
                    index = i;
                }
            }

            return index;
        }

        /// <summary>
        /// Builds a vertex loop from bound in which consecutive entries are mesh neighbours:
        /// wherever the next point is not adjacent to the last ring vertex, a fewest-edge path that
        /// avoids vertices already used is inserted. Lists of two or fewer points come back
        /// unchanged.
        /// </summary>
        public static List<int> ClosedBound(ComputableMesh cmesh, List<int> bound)
        {
            if (bound == null) return null;
            if (bound.Count <= 2)//只有三点可以形成一个环
                return bound;

            List<int> newRing = new List<int>();
            Dictionary<int, int> map = new Dictionary<int, int>();
            for (int i = 0; i < bound.Count; i++)
            {
                if (!map.ContainsKey(bound[i]))
                {
                    map.Add(bound[i], 0);
                }
            }



            // ct runs over every pair, including the closing pair from the last point back to
            // bound[0].
            newRing.Add(bound[0]);
            int ct = 0;
            while (ct < bound.Count)
            {
                bool isAdd = true;

                // Adjacency is checked from the last vertex added to the ring, which after a
                // detour is the previous target.
                var points = cmesh.p2Points[newRing[newRing.Count - 1]];//当前插入点的邻区的点集
                int next = ct + 1 > bound.Count - 1 ? 0 : ct + 1;
                for (int i = 0; i < points.Count; i++)
                {
                    if (points[i] == bound[next])
                    {//如果三角形连通性包含下一个点，不必寻找路线
                        isAdd = false;
                        break;
                    }
                }

                if (isAdd)
                {//如果点集并不连通，则寻求补全路线，补全路线需要去重修改map的映射
                    var nextPath = GetMinPath_MinDis(cmesh, newRing[newRing.Count - 1], bound[next], map);
                    // When no path exists, bound[next] is left out of the ring and removed from
                    // map so later detours may pass through it, and the next pair is tried from
                    // the same ring end.
                    if (nextPath != null)
                    {
                        // For the closing gap the path ends at bound[0], already at the head of
                        // the ring, so that last vertex is left off.
                        if (next == 0)
                        {
                            for (int i = 1; i < nextPath.Count - 1; i++)
                            {
                                newRing.Add(nextPath[i]);
                                if (!map.ContainsKey(nextPath[i]))
                                {
                                    map.Add(nextPath[i], 0);
                                }
                            }
                        }
                        else
                        {
                            for (int i = 1; i < nextPath.Count; i++)
                            {
                                newRing.Add(nextPath[i]);
                                if (!map.ContainsKey(nextPath[i]))
                                {
                                    map.Add(nextPath[i], 0);
                                }
                            }
                        }
                    }
                    else
                    {
                        //简易从map中删除
                        map.Remove(bound[next]);
                    }
                }
                else
                {//已经连通且next不是起始点,直接在newRing中补充bound[next]
                    if (next != 0)
                    {
                        newRing.Add(bound[next]);
                    }
                }

                ct++;
            }


            return newRing;
        }

        /// <summary>
        /// Builds a fewest-edge path from startIdx to endIdx whose inner vertices avoid exist. At
        /// each step it picks, among valid candidates, the neighbour nearest in straight-line
        /// distance to endIdx. It returns null when endIdx is unreachable or when every fewest-edge
        /// path crosses exist.
        /// </summary>
        private static List<int> GetMinPath_MinDis(ComputableMesh mesh, int startIdx, int endIdx, Dictionary<int, int> exist = null)
        {
            int step;
            // step comes back as the edge distance plus one; see GetPath.
            Dictionary<int, int> pathTree = GetPath(mesh, startIdx, endIdx, out step);
            if (!pathTree.ContainsKey(endIdx))
            {//该路径距离不存在
                return null;
            }


            //如果存在则反向求路径
            Dictionary<int, int> toEnd = GetReachDistance(mesh, endIdx, exist);
            List<int> finalresult = new List<int>();
            finalresult.Add(startIdx);
            // With d = step - 1 edges, positions 1..d-1 are filled. Example: points three edges
            // apart give step 4, two inner picks and a four-vertex path, while adjacent points
            // give [startIdx, endIdx].
            for (int i = 1; i < step - 1; i++)
            {
                double mindis = double.MaxValue;
                int mindisidx = -1;
                foreach (var item in pathTree.Keys)
                {
                    if (pathTree[item] == i)
                    {
                        for (int j = 0; j < mesh.p2Points[finalresult[finalresult.Count - 1]].Count; j++)
                        {
                            int nPoint = mesh.p2Points[finalresult[finalresult.Count - 1]][j];
                            // A candidate must be i edges from the start and d - i edges from the
                            // end through vertices outside exist, so every pick stays on a
                            // fewest-edge route.
                            if (pathTree.ContainsKey(nPoint) && pathTree[nPoint] == i &&
                                toEnd.ContainsKey(nPoint) && toEnd[nPoint] == step - 1 - i)
                            {
                                if (null != exist && exist.ContainsKey(nPoint))
                                {//如果被上一个面片包含了，那么不被允许，被包含代表着面片相交
                                    continue;
                                }

                                double dist = mesh.Vertices[endIdx].DistanceTo(mesh.Vertices[nPoint]);
                                if (dist < mindis)
                                {
                                    mindis = dist;
                                    mindisidx = nPoint;
                                }
                            }
                        }
                    }
                }
                if (mindisidx == -1)
                {
                    return null;
                }
                finalresult.Add(mindisidx);
            }
            finalresult.Add(endIdx);

            return finalresult;
        }

        /// <summary>
        /// Breadth-first edge distances from fromIdx, never passing through vertices in exist.
        /// </summary>
        private static Dictionary<int, int> GetReachDistance(ComputableMesh mesh, int fromIdx, Dictionary<int, int> exist)
        {
            Dictionary<int, int> dist = new Dictionary<int, int>();
            dist.Add(fromIdx, 0);
            List<int> cur = new List<int>() { fromIdx };
            while (cur.Count != 0)
            {
                List<int> next = new List<int>();
                foreach (var p in cur)
                {
                    foreach (var q in mesh.p2Points[p])
                    {
                        // fromIdx itself is always stored, even when it is in exist; only the
                        // vertices reached from it are filtered.
                        if (dist.ContainsKey(q) || (null != exist && exist.ContainsKey(q)))
                            continue;
                        dist.Add(q, dist[p] + 1);
                        next.Add(q);
                    }
                }
                cur = next;
            }
            return dist;
        }

        /// <summary>
        /// Breadth-first layers from startIdx map each vertex to its edge distance, stopping in the
        /// layer where endIdx is found. Example: endIdx three edges away is stored with 3 and step
        /// returns 4. If endIdx is unreachable, the whole component is mapped and endIdx is absent.
        /// </summary>
        private static Dictionary<int, int> GetPath(ComputableMesh mesh, int startIdx, int endIdx, out int step)
        {
            List<int> cur = new List<int>();
            cur.Add(startIdx);
            Dictionary<int, int> pathTree = new Dictionary<int, int>();
            step = 0;
            while (cur.Count != 0)
            {
                HashSet<int> next = new HashSet<int>();
                for (int j = 0; j < cur.Count; j++)
                {
                    if (!pathTree.ContainsKey(cur[j]))//如果在pathTree缓存中已经存在那么表示已经计数，不重复计数
                    {
                        pathTree.Add(cur[j], step);
                        // Reaching endIdx clears next and leaves the layer loop, so later vertices
                        // in that layer are not recorded; the outer loop then ends after step is
                        // incremented.
                        if (cur[j] == endIdx)
                        {//保证了最短的相同路径的权重最小，靠下面break机制保证不会影响当前段落的其他点的不被生成
                            next = new HashSet<int>();
                            break;
                        }
                        //确保点集多值映射不被覆盖或者重复计数
                        for (int i = 0; i < mesh.p2Points[cur[j]].Count; i++)
                        {
                            //不存在于pathTree，因为如果存在于pathTree，则表示已经被遍历该点.
                            if (pathTree.ContainsKey(mesh.p2Points[cur[j]][i]) || next.Contains(mesh.p2Points[cur[j]][i]))
                                continue;
                            next.Add(mesh.p2Points[cur[j]][i]);
                        }

                    }
                }
                step++;
                cur = next.ToList();
            }
            return pathTree;
        }
        #endregion
        /// <summary>
        /// Per-axis tolerance test that is true when each coordinate differs by at most offet. With
        /// the default 1e-5, (0,0,0) and (0.000009,0,0) are equal, while (0.00002,0,0) is not. This
        /// instance overload is separate from Point3D.Equals, which GetCurve and the dictionaries
        /// use.
        /// </summary>
        public bool Equals(Point3D souce, Point3D target, double offet = 1e-5)
        {
            if (Math.Abs(souce.X - target.X) > offet)
                return false;
            if (Math.Abs(souce.Y - target.Y) > offet)
                return false;
            if (Math.Abs(souce.Z - target.Z) > offet)
                return false;
            return true;
        }
    }
}
