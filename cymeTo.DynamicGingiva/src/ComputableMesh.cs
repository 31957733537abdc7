/*
 * Wraps a triangle mesh with vertex adjacency tables and provides static routines built on them.
 * The routines weld equal vertices, find boundary vertices and order them into a closed loop, grow
 * a region of triangles out to a boundary, smooth locally or along the boundary, trim by a
 * half-space, merge, decimate, and colour or texture PointRGB vertices. The constructor welds the
 * input, rebuilds the Mesh with pink PointRGB vertices, then fills p2Tri before p2Points, because
 * the neighbour table is derived from the triangle table. Most other methods read these two
 * tables, so they must describe the same Mesh as Vertices and Triangles. Routines that build a
 * mesh return a fresh ComputableMesh, while SmoothBoundary, DecimateModelData, ColorNode and
 * MapTexture write into the vertices they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using Point3D = devDept.Geometry.Point3D;
using System.Drawing;

namespace cymeTo.DynamicGingiva
{
    /// <summary>
    /// Mesh wrapper whose p2Tri and p2Points tables are filled once in the constructor. Assigning
    /// Mesh through the setter refreshes neither those tables nor the cached boundary, so code that
    /// swaps meshes should build a new ComputableMesh instead.
    /// </summary>
    public class ComputableMesh
    {
        /// <summary>
        /// One frame of the depth-first search in GetLoopedLine and GetConnectedLine. Because it is
        /// a struct, Stack.Peek hands back a copy, so every change to iterator is stored by popping
        /// the frame and pushing the modified copy back.
        /// </summary>
        struct Path
        {
            /// <summary>
            /// Candidate next vertices: the mesh neighbours of this frame's vertex that also belong
            /// to the set being ordered.
            /// </summary>
            public List<int> path;
            /// <summary>
            /// Index into path of the candidate currently being tried; a frame is exhausted once
            /// iterator reaches path.Count.
            /// </summary>
            public int iterator;
        }

        /// <summary>
        /// The welded mesh built by the constructor; its vertices are PointRGB objects, which the
        /// colouring methods rely on.
        /// </summary>
        private Mesh mesh;
        public Mesh Mesh { get { return mesh; } set { mesh = value; } }
        public Vector3D[] Normals { get { return mesh.Normals; } }
        public Point3D[] Vertices { get { return mesh.Vertices; } }
        public IndexTriangle[] Triangles { get { return mesh.Triangles; } }
        /// <summary>
        /// Cache for Bound: null until the first read, replaced by ResetBound, and only element 0
        /// is ever read.
        /// </summary>
        private List<List<int>> boundaries;
        public int[] Bound
        {
            // The boundary is computed on the first read and then reused, so later edits to the
            // mesh are not seen until ResetBound runs.
            get
            {
                if (boundaries == null)
                {
                    boundaries = new List<List<int>>();
                    List<int> boundary = new List<int>();
                    for (int i = 0; i < Vertices.Length; i++)
                    {
                        // A vertex whose triangle fan is closed has as many neighbours as incident
                        // triangles; a fan with one gap has one more neighbour than triangles. For
                        // example, a boundary vertex touching 3 triangles has 4 neighbours.
                        if (p2Points[i].Count - p2Tri[i].Count == 1)
                            boundary.Add(i);
                    }
                    // Orders the collected vertices into a loop; the result is null when they
                    // cannot be closed into one, and that null is what gets cached.
                    boundary = GetLoopedLine(this, boundary);
                    boundaries.Add(boundary);
                }
                // A null cached loop yields an empty array, and because the cache list itself is
                // non-null, the failed search is not repeated on the next read.
                if (boundaries.Count > 0 && boundaries[0] != null)
                    return boundaries[0].ToArray();
                else
                    return new int[0];
            }
        }

        /// <summary>
        /// 计算边界
        /// </summary>
        public void ResetBound()
        {

            // Recomputes the cache with a different test from Bound: a vertex counts as boundary
            // when its own neighbour ring cannot be arranged into a closed loop, which also
            // catches vertices with fewer than 3 neighbours.
            boundaries = new List<List<int>>();
            List<int> boundary = new List<int>();
            for (int i = 0; i < Vertices.Length; i++)
            {
                // Any non-null result means the neighbours form a closed ring around the vertex,
                // so the vertex is interior.
                if (GetLoopedLine(this, p2Points[i]) == null)
                    boundary.Add(i);
            }
            boundary = GetLoopedLine(this, boundary);
            boundaries.Add(boundary);
        }

        /// <summary>
        /// Returns the boundary positions in loop order, as the vertex objects of the current Mesh.
        /// </summary>
        public List<Point3D> GetBoundaryPoints()
        {
            List<Point3D> res = new List<Point3D>();
            // Every read of Bound copies the cached list into a new array, so this loop allocates
            // one array per access.
            for (int i = 0; i < this.Bound.Length; i++)
            {
                res.Add(this.mesh.Vertices[Bound[i]]);
            }
            return res;
        }

        /// <summary>
        /// Welds equal vertices by using Point3D as a dictionary key. The first occurrence of a
        /// position takes the next free index. For example, vertices [A, B, A, C] become A=0, B=1,
        /// C=2, and a triangle (2, 1, 3) becomes (0, 1, 2).
        /// </summary>
        public ComputableMesh(Mesh m)
        {
            Dictionary<Point3D, int> point2Index = new Dictionary<Point3D, int>();
            for (int i = 0; i < m.Vertices.Length; i++)
            {
                if (!point2Index.ContainsKey(m.Vertices[i]))
                    point2Index.Add(m.Vertices[i], point2Index.Count);
            }
            // The array is typed Point3D but holds PointRGB objects, so ColorNode and MapTexture
            // can cast the vertices; any colour carried by the input is replaced by pink.
            Point3D[] points = new PointRGB[point2Index.Count];
            foreach (Point3D p in point2Index.Keys)
                points[point2Index[p]] = new PointRGB(p.X, p.Y, p.Z, Color.Pink);
            IndexTriangle[] indexTris = new IndexTriangle[m.Triangles.Length];
            // When nothing was merged, each vertex keeps its own index, so the second branch
            // copies the triangles directly and gives the same result without the lookups.
            if (point2Index.Count != m.Vertices.Length)
            {
                for (int i = 0; i < m.Triangles.Length; i++)
                    indexTris[i] = new IndexTriangle(point2Index[m.Vertices[m.Triangles[i].V1]], point2Index[m.Vertices[m.Triangles[i].V2]], point2Index[m.Vertices[m.Triangles[i].V3]]);
            }
            else
            {
                for (int i = 0; i < m.Triangles.Length; i++)
                    indexTris[i] = new IndexTriangle(m.Triangles[i].V1, m.Triangles[i].V2, m.Triangles[i].V3);
            }
            this.mesh = new Mesh(points, indexTris);
            // Normals are recomputed for the rebuilt mesh; Smooth later reads Normals by triangle
            // index.
            mesh.UpdateNormals();

            // p2Tri must exist before CalcP2Points runs, because the neighbour lists are read from
            // it.
            CalcP2Tri();
            CalcP2Points();
        }

        #region 拓扑关系,由顶点映射到包含此顶点的三角形

        /// <summary>
        /// For each vertex index, the triangles that use it. A triangle that repeats an index is
        /// listed twice under that vertex.
        /// </summary>
        public List<IndexTriangle>[] p2Tri;

        /// <summary>
        /// Allocates one empty list per vertex so that isolated vertices get an empty list rather
        /// than null, then distributes each triangle to its three corners.
        /// </summary>
        private void CalcP2Tri()
        {
            p2Tri = new List<IndexTriangle>[Vertices.Length];
            for (int i = 0; i < Vertices.Length; i++)
            {
                p2Tri[i] = new List<IndexTriangle>();
            }
            foreach (IndexTriangle tri in Triangles)
            {
                p2Tri[tri.V1].Add(tri);
                p2Tri[tri.V2].Add(tri);
                p2Tri[tri.V3].Add(tri);
            }
        }

        #endregion 拓扑关系,由顶点映射到包含此顶点的三角形

        #region 由顶点映射到顶点

        /// <summary>
        /// For each vertex index, the distinct vertices that share at least one triangle with it,
        /// never including the vertex itself; the list is not sorted or ordered around the vertex.
        /// </summary>
        public List<int>[] p2Points;

        /// <summary>
        /// 拓扑关系,由顶点映射到顶点
        /// </summary>
        private void CalcP2Points()
        {
            // Neighbours are gathered from the corners of the incident triangles in p2Tri, so this
            // must run after CalcP2Tri.
            p2Points = new List<int>[Vertices.Length];
            for (int i = 0; i < Vertices.Length; i++)
            {
                p2Points[i] = new List<int>();
                Dictionary<int, int> indexs = new Dictionary<int, int>();
                // The vertex is seeded into the set so that its own appearances in its triangles
                // are absorbed, and it is removed again before the set is copied out.
                indexs.Add(i, 0);
                for (int j = 0; j < p2Tri[i].Count; j++)
                {
                    if (!indexs.ContainsKey(p2Tri[i][j].V1))
                        indexs.Add(p2Tri[i][j].V1, 0);
                    if (!indexs.ContainsKey(p2Tri[i][j].V2))
                        indexs.Add(p2Tri[i][j].V2, 0);
                    if (!indexs.ContainsKey(p2Tri[i][j].V3))
                        indexs.Add(p2Tri[i][j].V3, 0);
                }
                indexs.Remove(i);
                foreach (int index in indexs.Keys)
                {
                    p2Points[i].Add(index);
                }
            }
        }

        #endregion 由顶点映射到顶点

        #region 计算UV

        /// <summary>
        /// Per-vertex texture coordinates in [0, 1]. Null until CalcUV runs, which happens in
        /// MergeMesh with calcUV set or lazily in MapTexture.
        /// </summary>
        private Vector2D[] UV;

        private void CalcUV()
        {
            // Projects every vertex onto a default-constructed Plane and scales the 2D bounding
            // box of the projections to the unit square.
            UV = new Vector2D[Vertices.Length];
            Plane planeZ = new Plane();
            Point2D[] pointsZ = new Point2D[Vertices.Length];
            for (int i = 0; i < Vertices.Length; i++)
            {
                pointsZ[i] = planeZ.Project(Vertices[i]);
            }
            // Starting the minimum at MaxValue and the maximum at MinValue (the most negative
            // double) makes the first point set both bounds.
            Point2D min = new Point2D(Double.MaxValue, Double.MaxValue);
            Point2D max = new Point2D(Double.MinValue, Double.MinValue);
            for (int i = 0; i < pointsZ.Length; i++)
            {
                if (min.X > pointsZ[i].X)
                    min.X = pointsZ[i].X;
                if (min.Y > pointsZ[i].Y)
                    min.Y = pointsZ[i].Y;
                if (max.X < pointsZ[i].X)
                    max.X = pointsZ[i].X;
                if (max.Y < pointsZ[i].Y)
                    max.Y = pointsZ[i].Y;
            }
            for (int i = 0; i < UV.Length; i++)
            {
                // Example: if projected X runs from 2 to 6, a point at X = 3 gets U = (3 - 2) / 4
                // = 0.25. If every projection shares the same X or Y, the divisor is zero and that
                // coordinate becomes NaN.
                UV[i] = new Vector2D((pointsZ[i].X - min.X) / (max.X - min.X), (pointsZ[i].Y - min.Y) / (max.Y - min.Y));
            }
        }

        #endregion 计算UV

        /// <summary>
        /// 计算三角面的法向量
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="tri"></param>
        /// <returns></returns>
        public static Vector3D CalcNormal(ComputableMesh cmesh, IndexTriangle tri)
        {
            // Returns the unnormalised cross product of the edges V1→V2 and V1→V3. Its length is
            // twice the triangle's area, and its direction follows the winding of V1, V2, V3.
            Vector3D vec1 = new Vector3D(cmesh.Vertices[tri.V1], cmesh.Vertices[tri.V2]);
            Vector3D vec2 = new Vector3D(cmesh.Vertices[tri.V1], cmesh.Vertices[tri.V3]);
            return Vector3D.Cross(vec1, vec2);
        }

        /// <summary>
        /// Completes a selected tooth region. It adds mesh triangles already spanned by the
        /// region's vertices, finds the region's border vertices, groups them into adjacent
        /// clusters, keeps the largest cluster, and orders it into a loop. It then flood-fills from
        /// identifyPoint out to that loop. On success the caller's list is rewritten with the
        /// enlarged region, whose vertices are painted with color. On failure curBoundary is null,
        /// false is returned, and the list is left unchanged.
        /// </summary>
        public static bool RepairContentTriangles(ComputableMesh cmesh, List<IndexTriangle> dealingToothTriangle, out List<int> curBoundary, int identifyPoint, Color color)
        {
            Dictionary<int, int> boundary = new Dictionary<int, int>();
            Dictionary<int, int> triangleDic = new Dictionary<int, int>();
            Dictionary<IndexTriangle, int> triangleMap = new Dictionary<IndexTriangle, int>();
            for (int i = 0; i < dealingToothTriangle.Count; i++)
            {
                // A triangle that appears twice in the input list makes Add throw.
                triangleMap.Add(dealingToothTriangle[i], 0);
            }
            Dictionary<int, int> nodeMap = new Dictionary<int, int>();
            foreach (var tri in triangleMap.Keys)
            {
                if (!nodeMap.ContainsKey(tri.V1))
                    nodeMap.Add(tri.V1, 0);
                if (!nodeMap.ContainsKey(tri.V2))
                    nodeMap.Add(tri.V2, 0);
                if (!nodeMap.ContainsKey(tri.V3))
                    nodeMap.Add(tri.V3, 0);
            }
            for (int i = 0; i < cmesh.Triangles.Length; i++)
            {
                // Pulls in any mesh triangle whose three corners already belong to the region,
                // which fills triangle-sized holes the selection skipped.
                if (!triangleMap.ContainsKey(cmesh.Triangles[i]) && nodeMap.ContainsKey(cmesh.Triangles[i].V1) && nodeMap.ContainsKey(cmesh.Triangles[i].V2) && nodeMap.ContainsKey(cmesh.Triangles[i].V3))
                    triangleMap.Add(cmesh.Triangles[i], 0);
            }
            // After these three passes, nodeMap holds for each region vertex the number of region
            // triangles that touch it.
            foreach (var tri in triangleMap.Keys)
                nodeMap[tri.V1]++;
            foreach (var tri in triangleMap.Keys)
                nodeMap[tri.V2]++;
            foreach (var tri in triangleMap.Keys)
                nodeMap[tri.V3]++;
            foreach (int index in nodeMap.Keys)
            {
                // A vertex is on the region's border if some triangle around it in the whole mesh
                // lies outside the region, or if it sits on an open edge of the mesh itself (its
                // neighbour ring does not close).
                if (cmesh.p2Tri[index].Count > nodeMap[index])
                    boundary.Add(index, 0);
                else if (GetLoopedLine(cmesh, cmesh.p2Points[index]) == null)
                    boundary.Add(index, 0);
            }
            //计算边界集合
            Dictionary<Dictionary<int, int>, Dictionary<int, int>> bigBoundary = new Dictionary<Dictionary<int, int>, Dictionary<int, int>>();
            {
                // Each pass moves exactly one vertex out of boundary, so the pass count is fixed
                // up front. The key dictionary of bigBoundary holds a cluster's members, and the
                // value dictionary holds every neighbour of those members, which is how far the
                // cluster reaches.
                int boundaryCount = boundary.Count;
                for (int i = 0; i < boundaryCount; i++)
                {
                    bool has = false;
                    // Joins the first remaining vertex that lies within the reach of an existing
                    // cluster, then widens that cluster's reach by the vertex's neighbours.
                    foreach (var item in boundary.Keys)
                    {
                        foreach (var bb in bigBoundary.Keys)
                        {
                            if (bigBoundary[bb].ContainsKey(item))
                            {
                                for (int j = 0; j < cmesh.p2Points[item].Count; j++)
                                {
                                    if (!bigBoundary[bb].ContainsKey(cmesh.p2Points[item][j]))
                                        bigBoundary[bb].Add(cmesh.p2Points[item][j], 0);
                                }
                                // Mutating the key dictionary is harmless here, because the outer
                                // dictionary compares Dictionary keys by reference.
                                bb.Add(item, 0);
                                boundary.Remove(item);
                                has = true;
                                // The loop leaves right after Remove, so the enumeration over
                                // boundary is never resumed after that collection has changed.
                                break;
                            }
                        }
                        if (has) break;
                    }
                    // No remaining vertex touches any cluster, so the first remaining vertex seeds
                    // a new one. For example, with border {5, 6, 9} where only 5 and 6 are
                    // adjacent: 5 starts a cluster, 6 joins it, and 9 starts a second cluster.
                    if (!has)
                    {
                        Dictionary<int, int> newAdd = new Dictionary<int, int>();
                        Dictionary<int, int> newAddNeighbour = new Dictionary<int, int>();
                        int newIndex = boundary.Keys.ElementAt<int>(0);
                        newAdd.Add(newIndex, 0);
                        for (int j = 0; j < cmesh.p2Points[newIndex].Count; j++)
                        {
                            newAddNeighbour.Add(cmesh.p2Points[newIndex][j], 0);
                        }
                        bigBoundary.Add(newAdd, newAddNeighbour);
                        boundary.Remove(newIndex);
                    }
                }
            }
            //计算并取最大边界
            Dictionary<int, int> b = bigBoundary.Keys.ElementAt<Dictionary<int, int>>(0);
            int maxCount = b.Count();
            foreach (var item in bigBoundary.Keys)
            {
                if (item.Count > maxCount)
                {
                    b = item;
                    maxCount = item.Count;
                }
            }
            List<int> boundaryInt = new List<int>();
            foreach (var index in b.Keys)
                boundaryInt.Add(index);
            boundaryInt = GetLoopedLine(cmesh, boundaryInt);
            // curBoundary is assigned before the failure check, so the caller also receives null
            // on failure.
            curBoundary = boundaryInt;
            if (curBoundary == null)
                return false;//修复失败
            // The fill stops at the chosen loop and then includes the loop itself, so the returned
            // triangles cover the area enclosed around identifyPoint.
            IndexTriangle[] res = GetContentTriangles(cmesh, b, identifyPoint);
            //更新图元
            for (int i = 0; i < res.Length; i++)
                if (!triangleMap.ContainsKey(res[i]))
                    triangleMap.Add(res[i], 0);
            // The caller's list is cleared and refilled in place, so its reference is kept while
            // its contents change.
            dealingToothTriangle.Clear();
            foreach (var tri in triangleMap.Keys)
                dealingToothTriangle.Add(tri);
            for (int i = 0; i < dealingToothTriangle.Count; i++)
            {
                // Every vertex is recoloured, including those of triangles that were already
                // selected; ColorNode needs PointRGB vertices.
                ColorNode(cmesh.Vertices[dealingToothTriangle[i].V1], color);
                ColorNode(cmesh.Vertices[dealingToothTriangle[i].V2], color);
                ColorNode(cmesh.Vertices[dealingToothTriangle[i].V3], color);
            }
            return true;
        }

        /// <summary>
        /// Breadth-first flood over p2Points from identifyPoint that never enters a boundary
        /// vertex. Afterwards, all boundary vertices are added, and every mesh triangle with all
        /// three corners in the set is returned. If identifyPoint is itself a boundary vertex,
        /// nothing is flooded. If the boundary does not enclose it, the whole connected part of the
        /// mesh is covered.
        /// </summary>
        public static IndexTriangle[] GetContentTriangles(ComputableMesh cmesh, Dictionary<int, int> boundary, int identifyPoint)
        {
            Dictionary<int, int> pointMap = new Dictionary<int, int>();
            List<int> newAdd = new List<int>();
            newAdd.Add(identifyPoint);
            while (newAdd.Count > 0)
            {
                List<int> newAdd2 = new List<int>();
                for (int i = 0; i < newAdd.Count; i++)
                {
                    // A vertex can be queued more than once per wave; this check keeps it from
                    // being expanded twice.
                    if (!pointMap.ContainsKey(newAdd[i]) && !boundary.ContainsKey(newAdd[i]))
                    {
                        pointMap.Add(newAdd[i], 0);
                        for (int j = 0; j < cmesh.p2Points[newAdd[i]].Count; j++)
                        {
                            newAdd2.Add(cmesh.p2Points[newAdd[i]][j]);
                        }
                    }
                }
                newAdd = newAdd2;
            }
            // Boundary vertices were never put into pointMap during the fill, so Add cannot meet a
            // duplicate here.
            foreach (var item in boundary.Keys)
            {
                pointMap.Add(item, 0);
            }

            List<IndexTriangle> res = new List<IndexTriangle>();
            for (int i = 0; i < cmesh.Triangles.Length; i++)
            {
                if (pointMap.ContainsKey(cmesh.Triangles[i].V1) && pointMap.ContainsKey(cmesh.Triangles[i].V2) && pointMap.ContainsKey(cmesh.Triangles[i].V3))
                    res.Add(cmesh.Triangles[i]);
            }

            return res.ToArray();
        }

        /// <summary>
        /// Same flood as the three-argument overload, but it adds back only the boundary vertices
        /// the fill actually reached. Parts of the boundary on the far side of another region
        /// therefore do not contribute triangles.
        /// </summary>
        public static IndexTriangle[] GetContentTriangles(ComputableMesh cmesh, Dictionary<int, int> boundary, int identifyPoint, int n)
        {
            Dictionary<int, int> pointMap = new Dictionary<int, int>();
            Dictionary<int, int> bounds = new Dictionary<int, int>();
            List<int> newAdd = new List<int>();
            newAdd.Add(identifyPoint);
            while (newAdd.Count > 0)
            {
                List<int> newAdd2 = new List<int>();
                for (int i = 0; i < newAdd.Count; i++)
                {
                    if (!pointMap.ContainsKey(newAdd[i]))
                    {
                        // A reached boundary vertex is recorded but not expanded, so the fill
                        // stops there.
                        if (boundary.ContainsKey(newAdd[i]))
                        {
                            if (!bounds.ContainsKey(newAdd[i]))
                                bounds.Add(newAdd[i], 0);
                        }
                        else
                        {
                            pointMap.Add(newAdd[i], 0);
                            for (int j = 0; j < cmesh.p2Points[newAdd[i]].Count; j++)
                            {
                                newAdd2.Add(cmesh.p2Points[newAdd[i]][j]);
                            }
                        }
                    }
                }
                newAdd = newAdd2;
            }
            foreach (var item in bounds.Keys)
            {
                pointMap.Add(item, 0);
            }

            List<IndexTriangle> res = new List<IndexTriangle>();
            for (int i = 0; i < cmesh.Triangles.Length; i++)
            {
                if (pointMap.ContainsKey(cmesh.Triangles[i].V1) && pointMap.ContainsKey(cmesh.Triangles[i].V2) && pointMap.ContainsKey(cmesh.Triangles[i].V3))
                    res.Add(cmesh.Triangles[i]);
            }

            return res.ToArray();
        }

        /// <summary>
        /// 合并Mesh
        /// </summary>
        /// <param name="meshes"></param>
        /// <returns></returns>
        public static ComputableMesh MergeMesh(ComputableMesh[] meshes, bool calcUV)
        {
            // An empty array gives null. A single mesh is returned as the same instance, without
            // copying and without computing UV even when calcUV is set.
            if (meshes.Length == 0)
                return null;
            else if (meshes.Length == 1)
                return meshes[0];
            // Welds all input vertices into one index space by position, with first occurrence
            // first, so positions shared between meshes become one vertex.
            Dictionary<Point3D, int> point2Index = new Dictionary<Point3D, int>();
            for (int i = 0; i < meshes.Length; i++)
            {
                for (int j = 0; j < meshes[i].Vertices.Length; j++)
                {
                    if (!point2Index.ContainsKey(meshes[i].Vertices[j]))
                        point2Index.Add(meshes[i].Vertices[j], point2Index.Count);
                }
            }
            Point3D[] points = new Point3D[point2Index.Count];
            foreach (Point3D p in point2Index.Keys)
                points[point2Index[p]] = new Point3D(p.X, p.Y, p.Z);
            Dictionary<IndexTriangle, int> tris = new Dictionary<IndexTriangle, int>();
            for (int i = 0; i < meshes.Length; i++)
            {
                for (int j = 0; j < meshes[i].Triangles.Length; j++)
                {
                    IndexTriangle oldTriangle = meshes[i].Triangles[j];
                    // Each triangle is re-indexed through its vertex positions, so triangles that
                    // two meshes share collapse to the same IndexTriangle and are kept once.
                    IndexTriangle newTriangle = new IndexTriangle(point2Index[meshes[i].Vertices[oldTriangle.V1]], point2Index[meshes[i].Vertices[oldTriangle.V2]],
                        point2Index[meshes[i].Vertices[oldTriangle.V3]]);
                    if (!tris.ContainsKey(newTriangle))
                        tris.Add(newTriangle, tris.Count);
                }
            }
            IndexTriangle[] indexTris = new IndexTriangle[tris.Count];
            // The value stored with each triangle is its first-seen order, so this restores that
            // order in the array.
            foreach (IndexTriangle tri in tris.Keys)
                indexTris[tris[tri]] = tri;
            // The constructor welds again, finds nothing left to merge, converts the points to
            // pink PointRGB, and builds the adjacency tables.
            ComputableMesh cmesh = new ComputableMesh(new Mesh(points, indexTris));
            if (calcUV)
                cmesh.CalcUV();
            return cmesh;
        }

        /// <summary>
        /// 网格光滑,只负责坐标的光滑
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="it"></param>
        /// <param name="pIndex"></param>
        /// <param name="boundary"></param>
        /// <returns></returns>
        public static ComputableMesh Smooth(ComputableMesh cmesh, IndexTriangle it, int pIndex, List<int> boundary)
        {
            // Moves vertices near triangle it and vertex pIndex to the average of their mesh
            // neighbours, leaving vertices listed in boundary fixed. The result is a new mesh with
            // the same triangles; cmesh itself is not changed.
            List<IndexTriangle> outter = new List<IndexTriangle>();
            outter.Add(it);
            Dictionary<IndexTriangle, int> triangles = new Dictionary<IndexTriangle, int>();
            Dictionary<int, int> points = new Dictionary<int, int>();
            points.Add(pIndex, 0);
            // Triangles are reached ring by ring from it. A vertex is given the ring number at
            // which it first appeared as a corner of a frontier triangle, and pIndex gets 0.
            int rank = 0;//三角块从第RANk层向外光滑
            int spread = 5;
            // Runs spread passes, so rank takes the values 1 to 5. The corners of it get rank 1,
            // and the outermost collected vertices get rank 5.
            for (; rank < spread; )
            {
                rank++;
                List<IndexTriangle> newOutter = new List<IndexTriangle>();
                for (int i = 0; i < outter.Count; i++)
                {
                    for (int j = 0; j < cmesh.p2Tri[outter[i].V1].Count; j++)
                    {
                        if (!triangles.ContainsKey(cmesh.p2Tri[outter[i].V1][j]))
                        {
                            triangles.Add(cmesh.p2Tri[outter[i].V1][j], rank);
                            newOutter.Add(cmesh.p2Tri[outter[i].V1][j]);
                        }
                        if (!points.ContainsKey(outter[i].V1))
                            points.Add(outter[i].V1, rank);
                    }
                    for (int j = 0; j < cmesh.p2Tri[outter[i].V2].Count; j++)
                    {
                        if (!triangles.ContainsKey(cmesh.p2Tri[outter[i].V2][j]))
                        {
                            triangles.Add(cmesh.p2Tri[outter[i].V2][j], rank);
                            newOutter.Add(cmesh.p2Tri[outter[i].V2][j]);
                        }
                        if (!points.ContainsKey(outter[i].V2))
                            points.Add(outter[i].V2, rank);
                    }
                    for (int j = 0; j < cmesh.p2Tri[outter[i].V3].Count; j++)
                    {
                        if (!triangles.ContainsKey(cmesh.p2Tri[outter[i].V3][j]))
                        {
                            triangles.Add(cmesh.p2Tri[outter[i].V3][j], rank);
                            newOutter.Add(cmesh.p2Tri[outter[i].V3][j]);
                        }
                        if (!points.ContainsKey(outter[i].V3))
                            points.Add(outter[i].V3, rank);
                    }
                }
                outter.Clear();
                outter = newOutter;
                newOutter = null;
            }
            // Starts from copies of all current positions, so vertices outside the collected area
            // keep their coordinates (recoloured pink).
            List<PointRGB> tempPoints = new List<PointRGB>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                tempPoints.Add(new PointRGB(cmesh.Vertices[i].X, cmesh.Vertices[i].Y, cmesh.Vertices[i].Z, Color.Pink));
            }
            Dictionary<IndexTriangle, Vector3D> tempTriangles = new Dictionary<IndexTriangle, Vector3D>();
            for (int i = 0; i < cmesh.Triangles.Length; i++)
            {
                tempTriangles.Add(cmesh.Triangles[i], cmesh.Normals[i]);
            }
            // Vertices in this set keep their positions, whatever their rank.
            Dictionary<int, int> mapToSmooth = new Dictionary<int, int>();
            for (int i = 0; i < boundary.Count; i++)
            {
                mapToSmooth.Add(boundary[i], 0);
            }
            // r runs from spread − 1 down to 0, so rank-5 vertices on the outer edge are never
            // moved and the smoothed patch blends into the fixed surroundings. Averages are read
            // from cmesh, not tempPoints, so the order of ranks does not change the result.
            for (int r = spread - 1; r >= 0; r--)
            {
                foreach (int index in points.Keys)
                {
                    if (!mapToSmooth.ContainsKey(index) && points[index] == r)
                    {
                        Point3D sum = new Point3D(0, 0, 0);
                        int count = 0;
                        // The sum counts each other corner of each incident triangle. A neighbour
                        // shared by two triangles is therefore counted twice, which weights
                        // interior edges more than open ones.
                        for (int i = 0; i < cmesh.p2Tri[index].Count; i++)
                        {
                            if (cmesh.p2Tri[index][i].V1 != index)
                            {
                                sum += cmesh.Vertices[cmesh.p2Tri[index][i].V1];
                                count++;
                            }
                            if (cmesh.p2Tri[index][i].V2 != index)
                            {
                                sum += cmesh.Vertices[cmesh.p2Tri[index][i].V2];
                                count++;
                            }
                            if (cmesh.p2Tri[index][i].V3 != index)
                            {
                                sum += cmesh.Vertices[cmesh.p2Tri[index][i].V3];
                                count++;
                            }
                        }
                        sum /= count;
                        tempPoints[index] = new PointRGB(sum.X, sum.Y, sum.Z, Color.Pink);
                    }
                }
            }
            // The constructor welds again, so two smoothed vertices that land on exactly the same
            // position would be merged.
            return new ComputableMesh(new Mesh(tempPoints.ToArray(), cmesh.Triangles));
        }

        #region 边界 排序

        /// <summary>
        /// 根据给出的边界返回循环的边界
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="boundary"></param>
        /// <returns></returns>
        public static List<int> GetLoopedLine(ComputableMesh cmesh, List<int> boundary)
        {
            // Orders a set of vertex indices into a cycle in which consecutive entries, and the
            // last and first, are mesh neighbours. It returns null for null input, for fewer than
            // 3 vertices, or when no such cycle exists.
            if (boundary == null)
                return null;
            List<int> currentPath = new List<int>();
            Dictionary<int, int> hasVisited = new Dictionary<int, int>();
            if (boundary.Count <= 2)
                return null;
            bool canQuickly = true;
            // Fast path: if the list already wraps around through neighbours, the same list
            // instance is returned unchanged.
            for (int i = 0; i < boundary.Count; i++)
            {
                int second = i + 1;
                if (second >= boundary.Count)
                    second -= boundary.Count;
                if (!cmesh.p2Points[boundary[i]].Contains(boundary[second]))
                    canQuickly = false;
            }
            if (canQuickly)
                return boundary;
            // hasInsert is the set being ordered; search frames only list neighbours inside it.
            Dictionary<int, int> hasInsert = new Dictionary<int, int>();
            for (int i = 0; i < boundary.Count; i++)
                hasInsert.Add(boundary[i], 0);
            Stack<Path> stack = new Stack<Path>();
            // Depth-first search for a cycle through every vertex, starting at boundary[0].
            // Example: boundary [1, 3, 2, 4] on the ring 1-2-3-4-1 fails the fast path. If 2 is
            // listed before 4, the search goes 1, 2, 3, 4; 4 touches 1, so [1, 2, 3, 4] is
            // returned. The worst case is exponential in the set size.
            while (true)
            {
                if (stack.Count == 0)
                {
                    Path p = new Path();
                    p.path = new List<int>();
                    p.iterator = 0;
                    for (int i = 0; i < cmesh.p2Points[boundary[0]].Count; i++)
                    {
                        if (hasInsert.ContainsKey(cmesh.p2Points[boundary[0]][i]))//是否为边界上的点
                            p.path.Add(cmesh.p2Points[boundary[0]][i]);
                    }
                    stack.Push(p);
                    currentPath.Add(boundary[0]);
                    hasVisited.Add(boundary[0], 0);
                    continue;
                }
                else
                {
                    Path tempP = stack.Peek();
                    int p = tempP.path[tempP.iterator];
                    // Skips candidates already on the current path. When a frame runs out, the
                    // last path vertex is dropped, its frame popped, and the parent moved on to
                    // its next candidate.
                    while (hasVisited.ContainsKey(p))
                    {
                        tempP.iterator++;
                        while (tempP.iterator + 1 > tempP.path.Count)
                        {
                            // Only the start frame is left and it has no untried candidates, so no
                            // cycle exists.
                            if (currentPath.Count == 1)
                            {
                                return null;
                            }
                            hasVisited.Remove(currentPath[currentPath.Count - 1]);
                            currentPath.RemoveAt(currentPath.Count - 1);
                            stack.Pop();
                            tempP = stack.Peek();
                            tempP.iterator += 1;
                        }
                        p = tempP.path[tempP.iterator];
                       
                        // Stores the advanced iterator, because tempP is a copy of the top frame.
                        stack.Pop();
                        stack.Push(tempP);
                    }
                    // The new vertex is pushed with its own frame of unvisited-set neighbours and
                    // marked visited.
                    if (hasInsert.ContainsKey(p))
                    {
                        Path pp = new Path();
                        pp.path = new List<int>();
                        pp.iterator = 0;
                        for (int i = 0; i < cmesh.p2Points[p].Count; i++)
                        {
                            if (hasInsert.ContainsKey(cmesh.p2Points[p][i]))//是否为边界上的点
                                pp.path.Add(cmesh.p2Points[p][i]);
                        }
                        stack.Push(pp);
                        currentPath.Add(p);
                        hasVisited.Add(p, 0);
                    }
                    else
                    {
                        tempP.iterator++;
                        while (tempP.iterator + 1 > tempP.path.Count)
                        {
                            if (currentPath.Count == 1)
                            {
                                return null;
                            }
                            hasVisited.Remove(currentPath[currentPath.Count - 1]);
                            currentPath.RemoveAt(currentPath.Count - 1);
                            stack.Pop();
                            tempP = stack.Peek();
                            tempP.iterator += 1;
                        }
                        stack.Pop();
                        stack.Push(tempP);
                    }
                    // One frame per path vertex, so equal counts mean the path covers the whole
                    // set.
                    if (hasInsert.Count == stack.Count)
                    {
                        // The path is returned only if it also closes: its last vertex must
                        // neighbour the first.
                        if (cmesh.p2Points[currentPath[0]].Contains(currentPath[currentPath.Count - 1]))
                            return currentPath;
                        // The path does not close, so the last vertex is removed and the search
                        // backtracks to try another order.
                        hasVisited.Remove(currentPath[currentPath.Count - 1]);
                        currentPath.RemoveAt(currentPath.Count - 1);
                        stack.Pop();
                        Path p2 = stack.Peek();
                        p2.iterator++;
                        while (p2.iterator + 1 > p2.path.Count)
                        {
                            if (currentPath.Count == 1)
                            {
                                return null;
                            }
                            hasVisited.Remove(currentPath[currentPath.Count - 1]);
                            currentPath.RemoveAt(currentPath.Count - 1);
                            stack.Pop();
                            p2 = stack.Peek();
                            p2.iterator++;
                        }
                        stack.Pop();
                        stack.Push(p2);
                    }
                }
            }
        }

        /// <summary>
        /// Same search as GetLoopedLine, but it accepts the first path that visits every vertex
        /// without checking whether it closes. There is no fast path and no null check on boundary,
        /// and it returns null for fewer than 3 vertices or when no such path exists.
        /// </summary>
        public static List<int> GetConnectedLine(ComputableMesh cmesh, List<int> boundary)
        {
            List<int> currentPath = new List<int>();
            if (boundary.Count <= 2)
                return null;
            Dictionary<int, int> hasInsert = new Dictionary<int, int>();
            for (int i = 0; i < boundary.Count; i++)
                hasInsert.Add(boundary[i], 0);
            Stack<Path> stack = new Stack<Path>();
            while (true)
            {
                if (stack.Count == 0)
                {
                    Path p = new Path();
                    p.path = new List<int>();
                    p.iterator = 0;
                    for (int i = 0; i < cmesh.p2Points[boundary[0]].Count; i++)
                    {
                        if (hasInsert.ContainsKey(cmesh.p2Points[boundary[0]][i]))//是否为边界上的点
                            p.path.Add(cmesh.p2Points[boundary[0]][i]);
                    }
                    stack.Push(p);
                    currentPath.Add(boundary[0]);
                    continue;
                }
                else
                {
                    Path tempP = stack.Peek();

                    int p = tempP.path[tempP.iterator];
                    // Visited vertices are tested by scanning currentPath, so each check costs
                    // time linear in the path length.
                    while (currentPath.Contains(p))
                    {
                        tempP.iterator++;
                        while (tempP.iterator + 1 > tempP.path.Count)
                        {
                            if (currentPath.Count == 1)
                            {
                                return null; 
                            }
                            currentPath.RemoveAt(currentPath.Count - 1);
                            stack.Pop();
                            tempP = stack.Peek();
                            tempP.iterator += 1;
                        }
                        p = tempP.path[tempP.iterator];
                        stack.Pop();
                        stack.Push(tempP);
                    }
                    if (hasInsert.ContainsKey(p))
                    {
                        Path pp = new Path();
                        pp.path = new List<int>();
                        pp.iterator = 0;
                        for (int i = 0; i < cmesh.p2Points[p].Count; i++)
                        {
                            if (hasInsert.ContainsKey(cmesh.p2Points[p][i]))//是否为边界上的点
                                pp.path.Add(cmesh.p2Points[p][i]);
                        }
                        stack.Push(pp);
                        currentPath.Add(p);
                    }
                    else
                    {
                        tempP.iterator++;
                        while (tempP.iterator + 1 > tempP.path.Count)
                        {
                            if (currentPath.Count == 1)
                            {
                                return null; 
                            }
                            currentPath.RemoveAt(currentPath.Count - 1);
                            stack.Pop();
                            tempP = stack.Peek();
                            tempP.iterator += 1;
                        }
                        stack.Pop();
                        stack.Push(tempP);
                    }
                    // A frame for every vertex means every vertex is on the path, so the search
                    // ends with this ordering.
                    if (hasInsert.Count == stack.Count)
                        break;
                }
            }
            return currentPath;
        }

        #endregion 边界 排序

        #region 裁剪网格模型

        /// <summary>
        /// 裁剪网格，传进来的必须是保留点
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="vector"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static ComputableMesh Trim(ComputableMesh cmesh, Vector3D vector, Point3D p)
        {
            // Deletes every vertex strictly on the side of the plane through p that vector points
            // into, meaning the angle to vector is below π/2, and deletes every triangle touching
            // such a vertex. Example with vector (0,0,1) and p at the origin: (0,0,2) is deleted,
            // while (1,0,−1) and (1,0,0), at exactly π/2, are kept.
            Dictionary<int, int> deletePoints = new Dictionary<int, int>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (Vector3D.AngleBetween(vector, new Vector3D(p, cmesh.Vertices[i])) < Math.PI / 2)
                {
                    deletePoints.Add(i, 0);
                }
            }
            Dictionary<IndexTriangle, int> deleteTri = new Dictionary<IndexTriangle, int>();
            foreach (int index in deletePoints.Keys)
            {
                for (int i = 0; i < cmesh.p2Tri[index].Count; i++)
                {
                    if (!deleteTri.ContainsKey(cmesh.p2Tri[index][i]))
                        deleteTri.Add(cmesh.p2Tri[index][i], 0);
                }
            }
            // dic maps each kept old index to its compacted new index, in the original order.
            Dictionary<int, int> dic = new Dictionary<int, int>();
            Point3D[] points = new Point3D[cmesh.Vertices.Length - deletePoints.Count];
            int count = 0;
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (!deletePoints.ContainsKey(i))
                {
                    points[count] = cmesh.Vertices[i];
                    dic.Add(i, count);
                    count++;
                }
            }
            // A triangle survives only if none of its corners was deleted, so all three lookups in
            // dic succeed. Kept vertices whose triangles were all removed stay in the mesh as
            // isolated points.
            IndexTriangle[] tris = new IndexTriangle[cmesh.Triangles.Length - deleteTri.Count];
            count = 0;
            for (int i = 0; i < cmesh.Triangles.Length; i++)
            {
                if (!deleteTri.ContainsKey(cmesh.Triangles[i]))
                {
                    tris[count++] = new IndexTriangle(dic[cmesh.Triangles[i].V1], dic[cmesh.Triangles[i].V2], dic[cmesh.Triangles[i].V3]);
                }
            }
            Mesh mesh = new Mesh(points, tris);
            mesh.UpdateNormals();
            // This rebuilds the adjacency on the passed-in cmesh so that it matches the trimmed
            // mesh, although its Mesh is not replaced. The original tables are put back on the
            // caller's object before returning.
            List<IndexTriangle>[] oldP2Tri = cmesh.p2Tri;
            List<int>[] oldP2Points = cmesh.p2Points;
            cmesh.p2Tri = new List<IndexTriangle>[mesh.Vertices.Length];
            for (int i = 0; i < mesh.Vertices.Length; i++)
            {
                cmesh.p2Tri[i] = new List<IndexTriangle>();
            }
            foreach (IndexTriangle tri in mesh.Triangles)
            {
                cmesh.p2Tri[tri.V1].Add(tri);
                cmesh.p2Tri[tri.V2].Add(tri);
                cmesh.p2Tri[tri.V3].Add(tri);
            }

            cmesh.p2Points = new List<int>[mesh.Vertices.Length];
            for (int i = 0; i < mesh.Vertices.Length; i++)
            {
                cmesh.p2Points[i] = new List<int>();
                Dictionary<int, int> indexs = new Dictionary<int, int>();
                indexs.Add(i, 0);
                for (int j = 0; j < cmesh.p2Tri[i].Count; j++)
                {
                    if (!indexs.ContainsKey(cmesh.p2Tri[i][j].V1))
                        indexs.Add(cmesh.p2Tri[i][j].V1, 0);
                    if (!indexs.ContainsKey(cmesh.p2Tri[i][j].V2))
                        indexs.Add(cmesh.p2Tri[i][j].V2, 0);
                    if (!indexs.ContainsKey(cmesh.p2Tri[i][j].V3))
                        indexs.Add(cmesh.p2Tri[i][j].V3, 0);
                }
                indexs.Remove(i);
                foreach (int index in indexs.Keys)
                {
                    cmesh.p2Points[i].Add(index);
                }
            }
            cmesh.p2Tri = oldP2Tri;
            cmesh.p2Points = oldP2Points;
            // Returns a new wrapper; the constructor welds the trimmed mesh and builds fresh
            // adjacency tables for it.
            cmesh = new ComputableMesh(mesh);
            return cmesh;
        }

        #endregion 裁剪网格模型

        /// <summary>
        /// p must be a PointRGB, as the vertices built by the constructor are; otherwise the
        /// as-cast gives null and the assignment throws.
        /// </summary>
        public static void ColorNode(Point3D p, byte r, byte g, byte b)
        {
            (p as PointRGB).R = r;
            (p as PointRGB).G = g;
            (p as PointRGB).B = b;
        }

        public static void ColorNode(Point3D p, Color color)
        {
            ColorNode(p, color.R, color.G, color.B);
        }

        /// <summary>
        /// 贴上纹理
        /// </summary>
        /// <param name="bitmap"></param>
        public static void MapTexture(ComputableMesh cmesh, System.Drawing.Bitmap bitmap)
        {
            // UV is computed on first use and then reused, so it reflects the vertex positions at
            // that time.
            if (cmesh.UV == null)
                cmesh.CalcUV();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                // UV is scaled by Width − 1 and Height − 1 and truncated, so (0,0) samples pixel
                // (0,0) and (1,1) samples the far corner. For a width of 101, U = 0.5 gives column
                // 50. V = 0 reads the bitmap's top row.
                Color color = bitmap.GetPixel((int)((bitmap.Width - 1) * (cmesh.UV[i].X)), (int)((bitmap.Height - 1) * (cmesh.UV[i].Y)));
                Point3D p = cmesh.Vertices[i];
                (p as PointRGB).R = color.R;
                (p as PointRGB).G = color.G;
                (p as PointRGB).B = color.B;
            }
        }

        /// <summary>
        /// 优化网格
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="deleteCount"></param>
        /// <returns></returns>
        public static ComputableMesh DecimateModelData(ComputableMesh cmesh, int deleteCount)
        {
            // Reduces the mesh by collapsing one-rings. The boundary vertices and everything
            // within two edges of them are protected. Then each unprotected vertex, in index
            // order, pulls all of its neighbours onto its own position. The vertices are written
            // into cmesh's Vertices array, and the result is re-welded into a new mesh.
            List<int> boundary = GetBoundary(cmesh); 
            List<int> allPoints = new List<int>();
            List<IndexTriangle> allTri = new List<IndexTriangle>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                allPoints.Add(i);
            }
            for (int i = 0; i < cmesh.Triangles.Length; i++)
            {
                allTri.Add(cmesh.Triangles[i]);
            }
            Dictionary<int, int> hasModified = new Dictionary<int, int>();
            foreach (int index in boundary)
            {
                hasModified.Add(index, 0);
            }
            // Protects vertices within two edges of the boundary so that collapses leave the open
            // edge and its vicinity in place.
            for (int i = 0; i < boundary.Count; i++)
            {
                List<int> temp = Neighbour02Point(boundary[i], cmesh);
                for (int j = 0; j < temp.Count; j++)
                {
                    if (!hasModified.ContainsKey(temp[j]))
                        hasModified.Add(temp[j], 0);
                }
            }
            int count = 0;
            for (int i = 0; i < allPoints.Count; i++)
            {
                // The check runs before a vertex is processed, so the total can overshoot.
                // Example: with deleteCount 10 and count 9, a vertex with 6 neighbours raises
                // count to 15 before the loop stops. With deleteCount 0 the first eligible vertex
                // is still collapsed.
                if (count > deleteCount)
                    break;
                if (!hasModified.ContainsKey(allPoints[i]))
                {
                    List<int> neighbour = Neighbour12Point(allPoints[i], cmesh);
                    for (int j = 0; j < cmesh.p2Points[allPoints[i]].Count; j++)
                    {
                        // Each neighbour now refers to the same point object as the centre, so
                        // re-welding below merges them into one vertex.
                        cmesh.Vertices[cmesh.p2Points[allPoints[i]][j]] = cmesh.Vertices[allPoints[i]];
                        count++;
                        if (!hasModified.ContainsKey(cmesh.p2Points[allPoints[i]][j]))
                            hasModified.Add(cmesh.p2Points[allPoints[i]][j], 0);
                    }
                    // Marks the vertices exactly two edges away as well, so later collapses cannot
                    // overlap the ring just collapsed.
                    for (int j = 0; j < neighbour.Count; j++)
                    {
                        if (!hasModified.ContainsKey(neighbour[j]))
                            hasModified.Add(neighbour[j], 0);
                    }
                }
            }
            // Re-welds by position. Collapsed vertices map to the index of the first vertex
            // holding that position.
            Dictionary<Point3D, int> point2Index = new Dictionary<Point3D, int>();
            for (int i = 0; i < allPoints.Count; i++)
            {
                if (!point2Index.ContainsKey(cmesh.Vertices[allPoints[i]]))
                    point2Index.Add(cmesh.Vertices[allPoints[i]], point2Index.Count);
            }

            Dictionary<IndexTriangle, int> remainTri = new Dictionary<IndexTriangle, int>();
            foreach (IndexTriangle tri in allTri)
            {
                IndexTriangle newTri = new IndexTriangle(point2Index[cmesh.Vertices[tri.V1]], point2Index[cmesh.Vertices[tri.V2]], point2Index[cmesh.Vertices[tri.V3]]);
                // Triangles that became identical after remapping are kept once.
                if (!remainTri.ContainsKey(newTri))
                    remainTri.Add(newTri, 0);
            }
            List<IndexTriangle> deleteParrallelTri = new List<IndexTriangle>();
            foreach (var tri in remainTri.Keys)
            {
                // A triangle with a repeated corner has collapsed to an edge or a point and is
                // removed.
                if (tri.V1 == tri.V2 || tri.V2 == tri.V3 || tri.V1 == tri.V3)
                    deleteParrallelTri.Add(tri);
            }
            for (int i = 0; i < deleteParrallelTri.Count; i++)
            {
                remainTri.Remove(deleteParrallelTri[i]);
            }
            List<int> allPointsAfter = new List<int>();
            foreach (var item in point2Index.Values)
            {
                allPointsAfter.Add(item);
            }
            for (int i = 0; i < allPointsAfter.Count; i++)
            {
                if (cmesh.p2Tri[allPointsAfter[i]].Count > cmesh.p2Points[allPointsAfter[i]].Count)
                {
                    List<IndexTriangle> currentTri = new List<IndexTriangle>();
                    for (int j = 0; j < cmesh.p2Tri[allPointsAfter[i]].Count; j++)
                    {
                        currentTri.Add(cmesh.p2Tri[allPointsAfter[i]][j]);
                    }
                    for (int j = 0; j < currentTri.Count - 1; j++)
                    {
                        for (int k = j + 1; k < currentTri.Count; k++)
                        {
                            if (EqualTriangle(currentTri[j], currentTri[k]))
                                remainTri.Remove(currentTri[k]);
                        }
                    }
                }
            }
            Point3D[] points = new Point3D[point2Index.Count];
            IndexTriangle[] tris = new IndexTriangle[remainTri.Count];
            int nextSlot = 0;
                foreach (Point3D p in point2Index.Keys)
                    points[nextSlot++] = p;
                nextSlot = 0;
                foreach (IndexTriangle tri in remainTri.Keys)
                    tris[nextSlot++] = tri;
            // The constructor welds once more and rebuilds the adjacency tables for the reduced
            // mesh.
            return new ComputableMesh(new Mesh(points, tris));
        }

        /// <summary>
        /// 判断两个三角面是否相同
        /// </summary>
        /// <param name="tri1"></param>
        /// <param name="tri2"></param>
        /// <returns></returns>
        private static bool EqualTriangle(IndexTriangle tri1, IndexTriangle tri2)
        {
            // Compares corner sets regardless of order or winding, so (1,2,3) equals (3,1,2) and
            // (2,1,3). With repeated corners the test is loose: (1,1,2) equals (1,2,2).
            List<int> t1 = new List<int>();
            t1.Add(tri1.V1);
            t1.Add(tri1.V2);
            t1.Add(tri1.V3);
            if (t1.Contains(tri2.V1) && t1.Contains(tri2.V2) && t1.Contains(tri2.V3))
                return true;
            return false;
        }

        #region 三维模型计算法矢

        /// <summary>
        /// 获得边
        /// </summary>
        /// <returns></returns>
        private static List<int> GetBoundary(ComputableMesh cmesh)
        {
            // Finds vertices on an open edge, or on an edge shared by an odd number of triangles,
            // without ordering them.
            List<int> allBoundaryPoints = new List<int>();
            Dictionary<int, int> allPoints = new Dictionary<int, int>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                allPoints.Add(i, 0);
            }
            foreach (var key in allPoints.Keys)
            {
                // Toggles the other corners of each incident triangle in and out of a set. In a
                // closed fan every neighbour appears in two triangles and cancels. For a fan
                // (v,a,b), (v,b,c), (v,c,d), the vertices a and d appear once and remain.
                Dictionary<int, int> surround = new Dictionary<int, int>();
                for (int i = 0; i < cmesh.p2Tri[key].Count(); i++)
                {
                    if (surround.ContainsKey(cmesh.p2Tri[key][i].V1))
                        surround.Remove(cmesh.p2Tri[key][i].V1);
                    else
                        if (cmesh.p2Tri[key][i].V1 != key)
                            surround.Add(cmesh.p2Tri[key][i].V1, 0);
                    if (surround.ContainsKey(cmesh.p2Tri[key][i].V2))
                        surround.Remove(cmesh.p2Tri[key][i].V2);
                    else
                        if (cmesh.p2Tri[key][i].V2 != key)
                            surround.Add(cmesh.p2Tri[key][i].V2, 0);
                    if (surround.ContainsKey(cmesh.p2Tri[key][i].V3))
                        surround.Remove(cmesh.p2Tri[key][i].V3);
                    else
                        if (cmesh.p2Tri[key][i].V3 != key)
                            surround.Add(cmesh.p2Tri[key][i].V3, 0);
                }
                if (surround.Count > 0)
                {
                    allBoundaryPoints.Add(key);
                }
            }
            return allBoundaryPoints;
        }

        /// <summary>
        /// 计算改点是不是顶点
        /// </summary>
        /// <returns></returns>
        public static bool IsConcavePoints(int index, ComputableMesh cmesh)
        {
            // Builds an area-weighted average of the unit normals of the triangles around index,
            // then averages the angle in radians between that direction and the unit vectors
            // towards each neighbour. It returns true when the mean is below the fixed threshold.
            bool result = false;
            double sum = 0;
            List<int> neighbour = NeighbourhoodPoints(index, 1, cmesh);
            List<IndexTriangle> neighbourTri = NeighbourhoodTriangles(index, 1, cmesh);
            Vector3D center = new Vector3D(0, 0, 0);
            double sumArea = 0;
            for (int i = 0; i < neighbourTri.Count; i++)
            {
                double area = TriangleAera(neighbourTri[i], cmesh);
                sumArea += area;
                center += area * TriangleNormal(neighbourTri[i], cmesh);
            }
            // sumArea is zero when every surrounding triangle has zero area, and the division then
            // produces non-finite components.
            center /= sumArea;
            center.Normalize();
            for (int i = 0; i < neighbour.Count; i++)
            {
                Vector3D vec = new Vector3D(cmesh.Vertices[index], cmesh.Vertices[neighbour[i]]);
                vec.Normalize();
                double currentAngle = Math.Acos(Vector3D.Dot(center, vec));
                sum += currentAngle;
            }
            sum /= neighbour.Count;
            // A mean below the threshold means the neighbours lie, on average, towards the side
            // the averaged normal points to.
            if (sum < 1.517677610429852)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns the vertices within two edges of index, excluding index: the one-ring first,
        /// then the new second-ring vertices in discovery order. Membership is tested with
        /// List.Contains, so the cost grows with the square of the result size.
        /// </summary>
        private static List<int> Neighbour02Point(int index, ComputableMesh cmesh)
        {
            List<int> neighbour1 = new List<int>();
            List<int> allNeighbour = new List<int>();
            for (int i = 0; i < cmesh.p2Points[index].Count; i++)
            {
                neighbour1.Add(cmesh.p2Points[index][i]);
            }
            allNeighbour.AddRange(neighbour1);
            for (int i = 0; i < neighbour1.Count; i++)
            {
                for (int j = 0; j < cmesh.p2Points[neighbour1[i]].Count; j++)
                {
                    if (!allNeighbour.Contains(cmesh.p2Points[neighbour1[i]][j]) && cmesh.p2Points[neighbour1[i]][j] != index)
                        allNeighbour.Add(cmesh.p2Points[neighbour1[i]][j]);
                }
            }
            return allNeighbour;
        }

        /// <summary>
        /// Same collection as Neighbour02Point, with the one-ring then removed, so only vertices
        /// exactly two edges away remain. On a chain 0-1-2 seen from 0, the result is [2].
        /// </summary>
        private static List<int> Neighbour12Point(int index, ComputableMesh cmesh)
        {
            List<int> neighbour1 = new List<int>();
            List<int> allNeighbour = new List<int>();
            for (int i = 0; i < cmesh.p2Points[index].Count; i++)
            {
                neighbour1.Add(cmesh.p2Points[index][i]);
            }
            allNeighbour.AddRange(neighbour1);
            for (int i = 0; i < neighbour1.Count; i++)
            {
                for (int j = 0; j < cmesh.p2Points[neighbour1[i]].Count; j++)
                {
                    if (!allNeighbour.Contains(cmesh.p2Points[neighbour1[i]][j]) && cmesh.p2Points[neighbour1[i]][j] != index)
                        allNeighbour.Add(cmesh.p2Points[neighbour1[i]][j]);
                }
            }
            foreach (int index1 in neighbour1)
            {
                allNeighbour.Remove(index1);
            }
            return allNeighbour;
        }

        /// <summary>
        /// Breadth-first rings over p2Points. For n = 0 the result is [index] itself. For n ≥ 1 it
        /// is every vertex within n edges, excluding index. A negative n returns an empty list.
        /// </summary>
        public static List<int> NeighbourhoodPoints(int index, int n, ComputableMesh cmesh)
        {
            List<int> currentNeighbour = new List<int>();
            Dictionary<int, int> allNeighbourhood = new Dictionary<int, int>();
            currentNeighbour.Add(index);
            if (n == 0)
                return currentNeighbour;
            for (int level = 0; level < n; level++)
            {
                List<int> newPushBack = new List<int>();
                for (int i = 0; i < currentNeighbour.Count; i++)
                {
                    for (int j = 0; j < cmesh.p2Points[currentNeighbour[i]].Count; j++)
                    {
                        if (!allNeighbourhood.ContainsKey(cmesh.p2Points[currentNeighbour[i]][j]) && cmesh.p2Points[currentNeighbour[i]][j] != index)
                        {
                            allNeighbourhood.Add(cmesh.p2Points[currentNeighbour[i]][j], 0);
                            newPushBack.Add(cmesh.p2Points[currentNeighbour[i]][j]);
                        }
                    }
                }
                currentNeighbour = newPushBack;
            }
            List<int> res = new List<int>();
            foreach (int index1 in allNeighbourhood.Keys)
            {
                res.Add(index1);
            }
            return res;
        }

        /// <summary>
        /// For n = 1 the seed is index alone. Otherwise the seeds are the vertices within n − 1
        /// edges, which excludes index, though its triangles are still reached through its
        /// neighbours. The result is every distinct triangle touching a seed, and n = 0 gives an
        /// empty list.
        /// </summary>
        public static List<IndexTriangle> NeighbourhoodTriangles(int index, int n, ComputableMesh cmesh)
        {
            List<int> currentNeighbour = new List<int>();
            Dictionary<IndexTriangle, int> allNeighbourhoodTri = new Dictionary<IndexTriangle, int>();
            if (n == 1)
            {
                currentNeighbour.Add(index);
            }
            else
            {
                currentNeighbour = NeighbourhoodPoints(index, n - 1, cmesh);
            }
            for (int i = 0; i < currentNeighbour.Count; i++)
            {
                for (int j = 0; j < cmesh.p2Tri[currentNeighbour[i]].Count; j++)
                {
                    if (!allNeighbourhoodTri.ContainsKey(cmesh.p2Tri[currentNeighbour[i]][j]))
                        allNeighbourhoodTri.Add(cmesh.p2Tri[currentNeighbour[i]][j], 0);
                }
            }
            List<IndexTriangle> res = new List<IndexTriangle>();
            foreach (IndexTriangle tri in allNeighbourhoodTri.Keys)
            {
                res.Add(tri);
            }
            return res;
        }

        private static Vector3D TriangleNormal(IndexTriangle tri, ComputableMesh cmesh)
        {
            // Edge vectors V1→V2 and V1→V3 are formed by Point3D subtraction; their normalised
            // cross product gives a unit normal that follows the winding.
            Point3D vec13 = cmesh.Vertices[tri.V2] - cmesh.Vertices[tri.V1];
            Point3D vec23 = cmesh.Vertices[tri.V3] - cmesh.Vertices[tri.V1];
            Vector3D vec;
            vec = Vector3D.Cross(vec13, vec23);
            vec.Normalize();
            return vec;
        }

        private static double TriangleAera(IndexTriangle tri, ComputableMesh cmesh)
        {
            // Heron's formula from the three side lengths. A 3-4-5 triangle gives s = 6 and
            // √(6·3·2·1) = 6.
            double a = cmesh.Vertices[tri.V1].DistanceTo(cmesh.Vertices[tri.V2]);
            double b = cmesh.Vertices[tri.V1].DistanceTo(cmesh.Vertices[tri.V3]);
            double c = cmesh.Vertices[tri.V2].DistanceTo(cmesh.Vertices[tri.V3]);
            double s = (a + b + c) / 2;
            return Math.Sqrt(s * (s - a) * (s - b) * (s - c));
        }

        #endregion 三维模型计算法矢

        #region 光滑边界

        /// <summary>
        /// 光滑边界
        /// </summary>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        public static ComputableMesh SmoothBoundary(ComputableMesh cmesh,out Dictionary<Point3D,Point3D> couplePt)
        {
            // newMesh is the same object as cmesh, so the smoothed positions are written into the
            // caller's mesh, and the same instance is returned. If the boundary cannot be ordered
            // into a loop, nothing moves and couplePt stays empty.
            ComputableMesh newMesh = cmesh;
            couplePt = new Dictionary<Point3D, Point3D>();
            int iterator = 0;
            List<int> boundary = GetBoundary(newMesh);
            boundary = GetLoopedLine(newMesh, boundary);
            if (boundary == null)
                return newMesh;
            // Records each loop vertex's starting position so the caller can map old positions to
            // new ones afterwards.
            Dictionary<int,Point3D> oldPoint=new Dictionary<int,Point3D>();
            foreach(var b in boundary)
            {
                oldPoint.Add(b,newMesh.Vertices[b]);
            }
            // The do-while runs for iterator 0 through 5, which is six passes.
            do
            {
                Dictionary<int, Point3D> mid = new Dictionary<int, Point3D>();
                Dictionary<int, Point3D> mid1 = new Dictionary<int, Point3D>();

                // Snapshots the loop positions in loop order. The next loop reads the i-th entry
                // as loop vertex i, with wrap-around at both ends.
                for (int i = 0; i < boundary.Count; i++)
                {
                    mid.Add(boundary[i], newMesh.Vertices[boundary[i]]);
                }
                // Each vertex moves halfway towards the midpoint of its two loop neighbours.
                // Example: neighbours (0,0,0) and (2,0,0) around (1,1,0) give midpoint (1,0,0),
                // and the vertex moves to (1,0.5,0). All moves in a pass use the snapshot, so they
                // happen together.
                double k = .5;
                for (int i = 0; i < mid.Count; i++)
                {
                    int second = i + 1;
                    int first = i - 1;
                    if (second == mid.Count)
                        second -= mid.Count;
                    if (first < 0)
                        first += mid.Count;
                    Point3D mid02 = (mid.Values.ElementAt<Point3D>(second) + mid.Values.ElementAt<Point3D>(first)) / 2;
                    Point3D mid_xinbian = mid.Values.ElementAt<Point3D>(i) + (k) * (mid02 - mid.Values.ElementAt<Point3D>(i));
                    mid1.Add(mid.Keys.ElementAt(i), mid_xinbian);
                }
                mid = mid1;
                for (int i = 0; i < newMesh.Vertices.Length; i++)
                {
                    if (mid1.ContainsKey(i))
                        newMesh.Vertices[i] = AsColouredPoint(mid1[i], newMesh.Vertices[i]);
                }
                iterator++;
            } while (iterator <= 5);
            foreach (int ind in oldPoint.Keys)
            {
                // Pairs each starting position with the final one; the key is the old point object
                // recorded before smoothing.
                couplePt.Add(oldPoint[ind], newMesh.Vertices[ind]);
            }
            return newMesh;
        }

        /// <summary>
        /// 光滑边界
        /// </summary>
        /// <param name="cmesh"></param>
        /// <returns></returns>
        public static ComputableMesh SmoothBoundary(ComputableMesh cmesh)
        {
            // Same six halfway-to-midpoint passes as the overload with couplePt, applied to the
            // caller's object in place, without recording the old-to-new pairs.
            ComputableMesh newMesh = cmesh;
            int iterator = 0;
            List<int> boundary = GetBoundary(newMesh);
            boundary = GetLoopedLine(newMesh, boundary);
            if (boundary == null)
                return newMesh;
            do
            {
                Dictionary<int, Point3D> mid = new Dictionary<int, Point3D>();
                Dictionary<int, Point3D> mid1 = new Dictionary<int, Point3D>();

                for (int i = 0; i < boundary.Count; i++)
                {
                    mid.Add(boundary[i], newMesh.Vertices[boundary[i]]);
                }
                double k = .5;
                for (int i = 0; i < mid.Count; i++)
                {
                    int second = i + 1;
                    int first = i - 1;
                    if (second == mid.Count)
                        second -= mid.Count;
                    if (first < 0)
                        first += mid.Count;
                    Point3D mid02 = (mid.Values.ElementAt<Point3D>(second) + mid.Values.ElementAt<Point3D>(first)) / 2;
                    Point3D mid_xinbian = mid.Values.ElementAt<Point3D>(i) + (k) * (mid02 - mid.Values.ElementAt<Point3D>(i));
                    mid1.Add(mid.Keys.ElementAt(i), mid_xinbian);
                }
                mid = mid1;
                for (int i = 0; i < newMesh.Vertices.Length; i++)
                {
                    if (mid1.ContainsKey(i))
                        newMesh.Vertices[i] = AsColouredPoint(mid1[i], newMesh.Vertices[i]);
                }
                iterator++;
            } while (iterator <= 5);
            return newMesh;
        }

        /// <summary>
        /// Like the overload with couplePt, except that loop vertices whose current position is a
        /// key in hasRevised are held in place. Held vertices still act as neighbours for the
        /// others.
        /// </summary>
        public static ComputableMesh SmoothBoundary(ComputableMesh cmesh, Dictionary<Point3D, int> hasRevised, out Dictionary<Point3D, Point3D> couplePt)
        {
            ComputableMesh newMesh = cmesh;
            couplePt = new Dictionary<Point3D, Point3D>();
            int iterator = 0;
            List<int> boundary = GetBoundary(newMesh);
            boundary = GetLoopedLine(newMesh, boundary);
            if (boundary == null)
                return newMesh;
            Dictionary<int, Point3D> oldPoint = new Dictionary<int, Point3D>();
            foreach (var b in boundary)
            {
                oldPoint.Add(b, newMesh.Vertices[b]);
            }
            do
            {
                Dictionary<int, Point3D> mid = new Dictionary<int, Point3D>();
                Dictionary<int, Point3D> mid1 = new Dictionary<int, Point3D>();

                for (int i = 0; i < boundary.Count; i++)
                {
                    mid.Add(boundary[i], newMesh.Vertices[boundary[i]]);
                }
                double k = .5;
                for (int i = 0; i < mid.Count; i++)
                {
                    int second = i + 1;
                    int first = i - 1;
                    if (second == mid.Count)
                        second -= mid.Count;
                    if (first < 0)
                        first += mid.Count;
                    // The lookup uses Point3D key equality, the same equality the constructor
                    // welds with. A held vertex keeps its coordinates through every pass, so it
                    // stays matched even though each pass stores it as a new point object.
                    if (hasRevised.ContainsKey(mid.Values.ElementAt<Point3D>(i)))
                    {
                        mid1.Add(mid.Keys.ElementAt(i), mid.Values.ElementAt<Point3D>(i));
                    }
                    else
                    {
                        Point3D mid02 = (mid.Values.ElementAt<Point3D>(second) + mid.Values.ElementAt<Point3D>(first)) / 2;
                        Point3D mid_xinbian = mid.Values.ElementAt<Point3D>(i) + (k) * (mid02 - mid.Values.ElementAt<Point3D>(i));
                        mid1.Add(mid.Keys.ElementAt(i), mid_xinbian);
                    }
                }
                mid = mid1;
                for (int i = 0; i < newMesh.Vertices.Length; i++)
                {
                    if (mid1.ContainsKey(i))
                        newMesh.Vertices[i] = AsColouredPoint(mid1[i], newMesh.Vertices[i]);
                }
                iterator++;
            } while (iterator <= 5);
            foreach (int ind in oldPoint.Keys)
            {
                couplePt.Add(oldPoint[ind], newMesh.Vertices[ind]);
            }
            return newMesh;
        }

        /// <summary>
        /// Returns a new PointRGB at p's coordinates, with source's colour if source is a PointRGB
        /// and pink otherwise. The alpha of the colour used is always fully opaque.
        /// </summary>
        private static Point3D AsColouredPoint(Point3D p, Point3D source)
        {
            PointRGB rgb = source as PointRGB;
            Color color = rgb != null ? Color.FromArgb(rgb.R, rgb.G, rgb.B) : Color.Pink;
            return new PointRGB(p.X, p.Y, p.Z, color);
        }

        #endregion 光滑边界
    }
}
