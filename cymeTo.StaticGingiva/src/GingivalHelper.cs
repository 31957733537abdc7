/*
 * Builds an ordered boundary loop for each tooth mesh and splits each loop into front and back
 * segments, plus side runs that face the neighbouring teeth. AssignTeeth is called once per tooth,
 * in the order the teeth sit side by side, because every split pairs loop i with loop i+1. For
 * each mesh it rebuilds the vertex adjacency arrays, finds the open-edge vertices, chains them
 * into a closed loop by backtracking search, and appends the loop with area-weighted normals to
 * boundaries. After all teeth are assigned, GetSplitBoundary (or a split method called directly)
 * removes the runs where adjacent loops come close and fills the front, back and side lists and
 * isZAxisPositive. GenMidGum joins point chains into a ring for Triangulation.GetherRepair, and
 * ResetBoundaries maps tooth boundary points back to vertex indices of a combined mesh. The
 * adjacency arrays describe only the most recently assigned mesh, so every helper that reads them
 * must run on that mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using cymeTo.MeshAlgorithm;
using MathNet.Numerics;
using cymeTo.Core.ExtException;
using MathNet.Numerics.LinearAlgebra.Double;




namespace cymeTo.StaticGingiva
{
    public class GingivalHelper
    {
        /// <summary>
        /// For each vertex of the mesh most recently passed to AssignTeeth, this holds the index of
        /// every other vertex that shares a triangle with it, each listed once. GetLoopedLine reads
        /// it to choose which boundary vertex may follow another, and to test whether the finished
        /// chain closes back on its first vertex.
        /// </summary>
        List<int>[] p2Points;

        /// <summary>
        /// For each vertex of the latest assigned mesh, this holds every triangle that uses it;
        /// each triangle appears in the lists of all three of its vertices. GetBoundary,
        /// PointNormal and therefore PointToNormalPoint and ShrinkBound index into it, so their
        /// results are meaningful only for that same mesh.
        /// </summary>
        List<IndexTriangle>[] p2Tris;

        /// <summary>
        /// Boundary vertex indices of the latest mesh. It first holds them in ascending index order
        /// from GetBoundary, then the ordered closed chain from GetLoopedLine, or null when no
        /// chain was found.
        /// </summary>
        List<int> bound;

        /// <summary>
        /// The ordered loop of the latest mesh as positions with vertex normals. The same list
        /// object is appended to boundaries, so changing one changes the other.
        /// </summary>
        List<NormalPoint> boundary;

        /// <summary>
        /// Filled only by ResetBoundaries: one list per new tooth of vertex indices into the
        /// combined mesh passed there. It is cleared on every call of either overload.
        /// </summary>
        public List<List<int>> bounds = new List<List<int>>();

        /// <summary>
        /// One ordered loop per tooth that AssignTeeth accepted, in call order. The distance-based
        /// splits rewrite entry i+1 in place so that it drops the points near tooth i. After a
        /// split these entries are therefore no longer full loops, and a second split starts from
        /// the trimmed data.
        /// </summary>
        public List<List<NormalPoint>> boundaries = new List<List<NormalPoint>>();

        /// <summary>
        /// Every mesh that got past the null and empty check in AssignTeeth, in call order. The
        /// angular split takes its per-tooth vertex centroids from this list.
        /// </summary>
        public List<Mesh> tooth = new List<Mesh>();

        /// <summary>
        /// Split output: for each tooth, the segment of its loop that belongs to the front chain.
        /// The segments are oriented so that each one starts near the point where the previous
        /// tooth's segment ends.
        /// </summary>
        public List<List<NormalPoint>> frontGingivalBound = new List<List<NormalPoint>>();

        /// <summary>
        /// Split output: for each tooth, the other non-contact segment. It is oriented by the same
        /// rule as the front chain, so both chains run in the same tooth order.
        /// </summary>
        public List<List<NormalPoint>> backGingivalBound = new List<List<NormalPoint>>();

        /// <summary>
        /// Split output: for each tooth, the side run that the splits tie to the start points of
        /// its segments. The first tooth has no predecessor, so it gets its only run, the one
        /// facing the next tooth.
        /// </summary>
        public List<List<NormalPoint>> rightSideFaceBound = new List<List<NormalPoint>>();

        /// <summary>
        /// Split output: for each tooth, the side run tied to the end points of its segments. The
        /// first and last teeth, which have one neighbour each, get the same run as in
        /// rightSideFaceBound.
        /// </summary>
        public List<List<NormalPoint>> leftSideFaceBound = new List<List<NormalPoint>>();

        public List<List<NormalPoint>> exFrontGingivalBound = new List<List<NormalPoint>>();

        public List<List<NormalPoint>> exBackGingivalBound = new List<List<NormalPoint>>();

        public List<Mesh> bridgeMesh = new List<Mesh>();

        /// <summary>
        /// Set at the end of every split. It is true when the middle point of the middle tooth's
        /// front segment has a larger Z than that segment's first point, and false otherwise,
        /// including when the two Z values are equal.
        /// </summary>
        public bool isZAxisPositive = true;

        public List<Dictionary<int, int>> needChangePoints = new List<Dictionary<int, int>>();

        /// <summary>
        /// Meshes keyed by the caller's tooth key. During a split, the i-th key is passed to
        /// GetToothNum to label the errors thrown for pair i. Adding a key that is already present
        /// makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public Dictionary<string, Mesh> tooth_ = new Dictionary<string, Mesh>();

        /// <summary>
        /// Positions reported with BoundSortError. Points are only ever added here, never removed,
        /// so a later failure also carries the points collected by earlier ones.
        /// </summary>
        public Dictionary<Point3D, int> errorBoundPoints = new Dictionary<Point3D, int>();

        /// <summary>
        /// One frame of the depth-first search in GetLoopedLine: the boundary neighbours of one
        /// chain vertex, and the index of the candidate now being tried. Because this is a struct,
        /// Stack.Peek returns a copy. Every change to iterator must be stored back by popping the
        /// frame and pushing the copy.
        /// </summary>
        private struct Path
        {
            public List<int> path;

            /// <summary>
            /// Index into path of the candidate currently followed. Once it passes the last
            /// candidate, the frame is exhausted and the search backs up one vertex.
            /// </summary>
            public int iterator;
        }

        /// <summary>
        /// Registers one tooth mesh. It builds adjacency for the mesh, extracts and orders the
        /// boundary loop, and appends the loop with normals to boundaries. A null or vertex-free
        /// mesh raises DataError. A loop that cannot be ordered raises BoundSortError. Both errors
        /// carry the label that GetToothNum gives the key.
        /// </summary>
        public void AssignTeeth(Mesh mesh, string key)
        {
            try
            {
                // This check runs before any field is touched, so a rejected mesh leaves the
                // helper exactly as it was.
                if (null==mesh||mesh.Vertices.Length==0)
                {
                    throw new KnownException(KnownExceptionType.DataError, GetToothNum(key));
                }
                // 得到点和面片的邻域关系
                p2Tris = new List<IndexTriangle>[mesh.Vertices.Count()];
                // Both adjacency arrays are allocated fresh on each call, so after the call they
                // describe only this mesh, and indices of earlier teeth no longer apply.
                for (int i = 0; i < mesh.Vertices.Count(); i++)
                {
                    p2Tris[i] = new List<IndexTriangle>();
                }
                // Each triangle is recorded under all three of its vertices, so a vertex's list
                // ends up as its full fan of incident triangles.
                for (int i = 0; i < mesh.Triangles.Count(); i++)
                {
                    p2Tris[mesh.Triangles[i].V1].Add(mesh.Triangles[i]);
                    p2Tris[mesh.Triangles[i].V2].Add(mesh.Triangles[i]);
                    p2Tris[mesh.Triangles[i].V3].Add(mesh.Triangles[i]);
                }

                // 点与点的邻域关系
                p2Points = new List<int>[mesh.Vertices.Count()];
                for (int i = 0; i < mesh.Vertices.Count(); i++)
                {
                    p2Points[i] = new List<int>();
                }
                // Neighbours are gathered through a dictionary, so a vertex shared by several
                // incident triangles is listed once. The vertex itself is seeded first and removed
                // at the end, so it never lists itself. Example: triangles (0,1,2) and (0,2,3)
                // give vertex 0 the neighbours 1, 2 and 3.
                for (int i = 0; i < mesh.Vertices.Count(); i++)
                {
                    Dictionary<int, int> dic = new Dictionary<int, int>();
                    dic.Add(i, 0);
                    for (int j = 0; j < p2Tris[i].Count; j++)
                    {
                        if (!dic.ContainsKey(p2Tris[i][j].V1))
                        {
                            dic.Add(p2Tris[i][j].V1, 0);
                        }
                        if (!dic.ContainsKey(p2Tris[i][j].V2))
                        {
                            dic.Add(p2Tris[i][j].V2, 0);
                        }
                        if (!dic.ContainsKey(p2Tris[i][j].V3))
                        {
                            dic.Add(p2Tris[i][j].V3, 0);
                        }
                    }
                    dic.Remove(i);
                    foreach (var item in dic.Keys)
                    {
                        p2Points[i].Add(item);
                    }

                }
                // GetBoundary returns boundary vertices in ascending index order, not along the
                // edge. GetLoopedLine reorders them into a chain whose ends share a triangle. It
                // returns null when there are fewer than three boundary vertices or when no such
                // chain exists.
                bound = GetBoundary(mesh);
                bound = GetLoopedLine(bound);
                // The mesh is recorded in tooth and tooth_ before the null check. When
                // BoundSortError is thrown, those two collections still hold the mesh while
                // boundaries gains no entry.
                tooth.Add(mesh);
                tooth_.Add(key, mesh);
                if (bound==null)
                {
                    throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(key));                    
                }
                // Normals come from PointNormal, and so from p2Tris, which at this point was built
                // for this mesh.
                boundary = PointToNormalPoint(mesh, bound);
                this.boundaries.Add(boundary);
                

            }
            catch (KnownException exp)
            {
                throw exp;
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 边界光顺
        /// </summary>
        /// <param name="bound"></param>
        /// <param name="n"></param>
        private void SmoothBoundary(Mesh mesh, List<int> bound, int n = 5)
        {
            try
            {
                // Runs n+1 passes of closed-loop neighbour averaging on the listed boundary
                // vertices. The do-while loop tests t <= n after incrementing t, so the default n
                // = 5 gives six passes. A null bound returns without changing anything.
                int t = 0;
                if (bound == null)
                {
                    return;
                }
                do
                {
                    // Both dictionaries are rebuilt in every pass from the current vertex
                    // positions. Entries are read back by position with ElementAt, pairing them
                    // with their place in bound. A vertex index listed twice in bound makes Add
                    // throw.
                    Dictionary<int, Point3D> dic = new Dictionary<int, Point3D>();
                    Dictionary<int, Point3D> newDic = new Dictionary<int, Point3D>();
                    for (int i = 0; i < bound.Count; i++)
                    {
                        dic.Add(bound[i], mesh.Vertices[bound[i]]);
                    }
                    double factor = 0.5;
                    // Every new position is computed from old positions only and stored in newDic,
                    // so moving one vertex does not affect its neighbours in the same pass. The
                    // neighbour indices wrap around, which treats bound as a closed loop.
                    for (int i = 0; i < dic.Count; i++)
                    {
                        int upindex = i + 1;
                        int downindex = i - 1;
                        if (upindex == dic.Count)
                        {
                            upindex -= dic.Count;
                        }
                        if (downindex < 0)
                        {
                            downindex += dic.Count;
                        }
                        Point3D midpoint = (dic.Values.ElementAt(upindex) + dic.Values.ElementAt(downindex)) / 2;
                        // Moves the point halfway toward the midpoint of its two neighbours.
                        // Example: neighbours (0,0,0) and (2,0,0) around (1,1,0) give the midpoint
                        // (1,0,0) and the new position (1,0.5,0). With a single entry in bound,
                        // both neighbours are the point itself, so it stays where it is.
                        Point3D newP = dic.Values.ElementAt(i) + factor * (midpoint - dic.Values.ElementAt(i));
                        newDic.Add(dic.Keys.ElementAt(i), newP);
                    }
                    dic = newDic;
                    // Writes the pass back into the mesh, so the next pass smooths the updated
                    // positions. Only indices present in newDic, the boundary vertices, change.
                    for (int i = 0; i < mesh.Vertices.Length; i++)
                    {
                        if (newDic.ContainsKey(i))
                        {
                            mesh.Vertices[i] = newDic[i];
                        }
                    }
                    t++;
                } while (t <= n);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 收缩边界
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="bound"></param>
        private void ShrinkBound(Mesh mesh, List<int> bound)
        {
            // Pulls each listed vertex 0.05 units along the negative of its area-weighted vertex
            // normal. All normals are computed first through PointToNormalPoint, so moving one
            // vertex cannot change the normal used for the next. p2Tris must belong to this mesh.
            double mag = 0.05;
            List<NormalPoint> normalPoint = PointToNormalPoint(mesh, bound);
            for (int i = 0; i < bound.Count; i++)
            {
                // Example: a vertex at (1,2,3) with unit normal (0,0,1) moves to (1,2,2.95).
                Point3D targetPoint = normalPoint[i].Point - (normalPoint[i].Normal * mag);
                mesh.Vertices[bound[i]] = targetPoint;
            }
        }


        /// <summary>
        /// 模型边缘光顺
        /// </summary>
        private void SmoothModelEdge(Mesh mesh, List<int> bound, int n = 2)
        {
            try
            {
                // Smooths a band of vertices around the boundary and leaves the boundary vertices
                // themselves fixed. The band is every vertex that
                // ComputableMesh.NeighbourhoodPoints returns for depth n around any boundary
                // vertex, minus the boundary. Each band vertex is then averaged with its depth-2
                // neighbourhood, over five passes.
                ComputableMesh cmesh = new ComputableMesh(mesh);
                Dictionary<int, int> dic = new Dictionary<int, int>();
                Dictionary<int, int> boudaryDic = new Dictionary<int, int>();
                // boudaryDic acts as a set of boundary vertices, used to keep them out of the
                // band. Duplicate entries in bound are tolerated here because of the ContainsKey
                // check.
                foreach (var item in bound)
                {
                    if (!boudaryDic.ContainsKey(item))
                    {
                        boudaryDic.Add(item, 0);
                    }
                }
                for (int i = 0; i < bound.Count; i++)
                {
                    List<int> points = ComputableMesh.NeighbourhoodPoints(bound[i], n, cmesh);
                    foreach (var item in points)
                    {
                        // Each band vertex is collected once, even when several boundary vertices
                        // reach it.
                        if (!dic.ContainsKey(item) && !boudaryDic.ContainsKey(item))
                        {
                            dic.Add(item, 0);
                        }
                    }
                }
                int k = 2;
                int iterator = 0;
                // The condition reduces to ++iterator <= 5, so the loop runs exactly five passes.
                while (true && ++iterator <= 5)
                {
                    foreach (var item in dic.Keys)
                    {
                        List<int> points = ComputableMesh.NeighbourhoodPoints(item, k, cmesh);
                        List<Point3D> vs = new List<Point3D>();
                        foreach (var it in points)
                        {
                            vs.Add(cmesh.Vertices[it]);
                        }
                        // Neighbour positions are read from cmesh.Vertices, and the averaged
                        // result is written into mesh.Vertices at the same index.
                        Point3D tarPoint = AvgSmooth(cmesh.Vertices[item], vs);
                        mesh.Vertices[item] = tarPoint;
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Returns the plain mean of pt and all points in pts, so pt carries the same weight as
        /// each neighbour. Example: pt (0,0,0) with (3,0,0) and (0,3,0) gives (1,1,0). An empty pts
        /// returns pt itself.
        /// </summary>
        private static Point3D AvgSmooth(Point3D pt, List<Point3D> pts)
        {
            Point3D point = new Point3D(0, 0, 0);
            point += pt;
            foreach (var p in pts)
            {
                point += p;
            }
            return point / (pts.Count+1);
        }


        /// <summary>
        /// In each of n passes (one by default), fits a least-squares curve through the current
        /// boundary positions and snaps each boundary vertex to its closest point on that curve. A
        /// vertex moves only when that point lies within disTol = 2, so vertices far from the fit
        /// stay where they are. A null bound returns at once.
        /// </summary>
        private void SmoothBoundaryByFiting(Mesh mesh, List<int> bound, int n = 1)
        {
            try
            {
                if (bound == null)
                {
                    return;
                }
                Dictionary<int, Point3D> dic = new Dictionary<int, Point3D>();
                int t = 0;
                double disTol = 2;
                for (int i = 0; i < bound.Count; i++)
                {
                    dic.Add(bound[i], mesh.Vertices[bound[i]]);
                }
                // The condition reduces to ++t <= n, so exactly n passes run, and none run when n
                // is zero or negative.
                while (true && ++t <= n)
                {
                    List<Point3D> pts = new List<Point3D>();
                    for (int i = 0; i < bound.Count; i++)
                    {
                        pts.Add(mesh.Vertices[bound[i]]);
                    }
                    // The points are fed to Curve.LeastSquares in bound order, with 3 and 10 as
                    // the remaining arguments. bound must therefore already be ordered along the
                    // edge for the fit to follow it.
                    Curve curve = Curve.LeastSquares(pts, 3, 10);
                    for (int i = 0; i < bound.Count; i++)
                    {
                        double paramt = 0;
                        // ClosestPointTo returns the curve parameter through paramt, and PointAt
                        // turns that parameter back into a position. The result is checked for
                        // null before its distance is measured.
                        curve.ClosestPointTo(mesh.Vertices[bound[i]], out paramt);
                        Point3D temp = curve.PointAt(paramt);                        
                        if (temp!=null&&temp.DistanceTo(mesh.Vertices[bound[i]])<disTol)
                        {
                            mesh.Vertices[bound[i]] = temp;
                        }                        
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Pairs each listed vertex position with its area-weighted normal and keeps the order of
        /// point. Normals read p2Tris, so mesh must be the one last given to AssignTeeth.
        /// </summary>
        private List<NormalPoint> PointToNormalPoint(Mesh mesh, List<int> point)
        {
            try
            {
                List<NormalPoint> normalPoint = new List<NormalPoint>();
                for (int i = 0; i < point.Count; i++)
                {
                    NormalPoint npoint = new NormalPoint();
                    npoint.Point = mesh.Vertices[point[i]];
                    npoint.Normal = PointNormal(point[i], mesh);
                    normalPoint.Add(npoint);
                }
                return normalPoint;
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Drops the normals and returns the positions in the same order. The method is static
        /// because it reads no instance state.
        /// </summary>
        public static List<Point3D> NormalPointToPoint(List<NormalPoint> normalPoint)
        {
            try
            {
                List<Point3D> p = new List<Point3D>();
                foreach (var item in normalPoint)
                {
                    p.Add(item.Point);
                }
                return p;
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 得到Mesh的边界
        /// </summary>
        /// <param name="mesh">待求边界的Mesh</param>
        /// <returns>结果边界</returns>
        private List<int> GetBoundary(Mesh mesh)
        {
            try
            {
                // Finds boundary vertices by parity. For vertex i, every other vertex of each
                // incident triangle is toggled in edges: added the first time it is seen, removed
                // the second time. An inner edge i-j is shared by two triangles, so j cancels out.
                // An open edge belongs to one triangle, so j survives and i is kept. Example:
                // triangles (0,1,2) and (0,2,3) around vertex 0 leave {1,3}, so vertex 0 is a
                // boundary vertex.
                Dictionary<int, int> dic = new Dictionary<int, int>();
                Dictionary<int, int> edges = new Dictionary<int, int>();
                List<int> boundary = new List<int>();
                for (int i = 0; i < mesh.Vertices.Length; i++)
                {
                    dic.Add(i, 0);
                }

                // dic only enumerates 0 to Vertices.Length-1, so the result is in ascending index
                // order and mixes the vertices of every opening in the mesh. A vertex with no
                // triangles never qualifies.
                foreach (int i in dic.Keys)
                {
                    for (int j = 0; j < p2Tris[i].Count(); j++)
                    {
                        if (edges.ContainsKey(p2Tris[i][j].V1))
                        {
                            edges.Remove(p2Tris[i][j].V1);
                        }
                        else if (p2Tris[i][j].V1 != i)
                        {
                            edges.Add(p2Tris[i][j].V1, 0);
                        }
                        if (edges.ContainsKey(p2Tris[i][j].V2))
                        {
                            edges.Remove(p2Tris[i][j].V2);
                        }
                        else if (p2Tris[i][j].V2 != i)
                        {
                            edges.Add(p2Tris[i][j].V2, 0);
                        }
                        if (edges.ContainsKey(p2Tris[i][j].V3))
                        {
                            edges.Remove(p2Tris[i][j].V3);
                        }
                        else if (p2Tris[i][j].V3 != i)
                        {
                            edges.Add(p2Tris[i][j].V3, 0);
                        }
                    }
                    // Clearing here leaves edges empty for the next vertex. When nothing survived,
                    // edges is already empty.
                    if (edges.Count() > 0)
                    {
                        boundary.Add(i);
                        edges.Clear();
                    }

                }
                return boundary;
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 得到在边界上连续的边界线
        /// </summary>
        /// <param name="boundary">边界点</param>
        /// <returns>连续的边界线</returns>
        private List<int> GetLoopedLine(List<int> boundary)
        {
            try
            {
                // Orders the boundary vertices into one closed chain by depth-first search.
                // Starting at boundary[0], the chain is extended with an unused neighbour that is
                // also a boundary vertex, and the search backs up when a vertex has no untried
                // candidates. It succeeds when the chain holds every boundary vertex and its last
                // vertex shares a triangle with the first. It returns null when it backs up to the
                // start with nothing left to try.
                List<int> linePointIndex = new List<int>();
                // Fewer than three boundary vertices cannot form a loop, so null is returned
                // before any search starts.
                if (boundary.Count <= 2)
                {
                    return null;
                }
                // boundaryDic serves as a set for membership tests. An index listed twice in
                // boundary makes Add throw.
                Dictionary<int, int> boundaryDic = new Dictionary<int, int>();
                for (int i = 0; i < boundary.Count; i++)
                {
                    boundaryDic.Add(boundary[i], 0);
                }
                // stack and linePointIndex always grow and shrink together. The k-th frame from
                // the bottom holds the candidates of linePointIndex[k], and the stack depth always
                // equals the chain length.
                Stack<Path> stack = new Stack<Path>();
                // Example: boundary vertices 0,1,2,3 forming the cycle 0-1-2-3-0. The root frame
                // lists {1,3}, so 1 is taken. Its frame {0,2} skips 0, which is already on the
                // chain, and takes 2. The frame of 2 gives 3. The depth now equals four, and 3
                // neighbours 0, so [0,1,2,3] is returned.
                while (true)
                {
                    // This branch runs only at the start. The root frame lists the boundary
                    // neighbours of boundary[0], which becomes the first chain vertex.
                    if (stack.Count==0)
                    {
                        Path path;
                        path.path = new List<int>();
                        path.iterator = 0;
                        for (int i = 0; i < p2Points[boundary[0]].Count; i++)
                        {
                            if (boundaryDic.ContainsKey(p2Points[boundary[0]][i]))
                            {
                                path.path.Add(p2Points[boundary[0]][i]);
                            }
                        }
                        stack.Push(path);
                        linePointIndex.Add(boundary[0]);
                    }
                    else
                    {
                        // Peek returns a copy of the top frame. current is the candidate that
                        // frame's iterator points at.
                        Path ei = stack.Peek();
                        int current = ei.path[ei.iterator];

                        // Skips candidates already on the chain. When a frame runs out, the inner
                        // loop drops that frame and its vertex and advances the parent, repeating
                        // until some frame has a candidate left. Once only the root vertex
                        // remains, it returns null.
                        while (linePointIndex.Contains(current))
                        {
                            ei.iterator++;
                            // The test iterator + 1 > Count means iterator has moved past the last
                            // candidate of this frame.
                            while (ei.iterator + 1 > ei.path.Count)
                            {
                                if (linePointIndex.Count == 1)
                                {
                                    return null;
                                }
                                else
                                {
                                    linePointIndex.RemoveAt(linePointIndex.Count - 1);
                                    stack.Pop();
                                    // The parent's iterator still points at the child just
                                    // abandoned, so adding one moves it to the next sibling
                                    // candidate.
                                    ei = stack.Peek();
                                    ei.iterator += 1;
                                }
                            }
                            current = ei.path[ei.iterator];
                            // Popping and pushing stores the updated copy of the frame; changing
                            // ei alone would not change the struct held on the stack.
                            stack.Pop();
                            stack.Push(ei);
                        }
                        if (boundaryDic.ContainsKey(current))
                        {
                            // Extends the chain with current and pushes a frame of its boundary
                            // neighbours. The parent frame's iterator is left on current, so a
                            // later backtrack resumes at the candidate after it.
                            Path path;
                            path.path = new List<int>();
                            path.iterator = 0;
                            for (int i = 0; i < p2Points[current].Count; i++)
                            {
                                if (boundaryDic.ContainsKey(p2Points[current][i]))
                                {
                                    path.path.Add(p2Points[current][i]);
                                }
                            }
                            stack.Push(path);
                            linePointIndex.Add(current);
                        }
                        else
                        {
                            ei.iterator++;
                            while (ei.iterator + 1 > ei.path.Count)
                            {
                                if (linePointIndex.Count == 1)
                                {
                                    return null;
                                }
                                else
                                {
                                    linePointIndex.RemoveAt(linePointIndex.Count - 1);
                                    stack.Pop();
                                    ei = stack.Peek();
                                    ei.iterator += 1;
                                }
                            }
                            stack.Pop();
                            stack.Push(ei);
                        }
                        // The depth equals the number of boundary vertices only when the chain has
                        // used every boundary vertex exactly once, because vertices already on the
                        // chain are skipped.
                        if (boundaryDic.Count == stack.Count)
                        {
                            // The loop closes only if the last vertex shares a triangle with the
                            // first. p2Points lists every vertex that shares a triangle, not only
                            // vertices joined by an open edge, so the chain may also step across a
                            // triangle between two boundary vertices.
                            if (p2Points[linePointIndex[0]].Contains(linePointIndex[linePointIndex.Count - 1]))
                            {
                                return linePointIndex;
                            }
                            else
                            {
                                // A full but open chain is rejected. Its last vertex is dropped
                                // and the parent tries its next candidate, backing further up as
                                // frames run out.
                                linePointIndex.RemoveAt(linePointIndex.Count - 1);
                                stack.Pop();
                                Path ei2 = stack.Peek();
                                ei2.iterator++;
                                while (ei2.iterator + 1 > ei2.path.Count)
                                {
                                    if (linePointIndex.Count == 1)
                                    {
                                        return null;
                                    }
                                    else
                                    {
                                        linePointIndex.RemoveAt(linePointIndex.Count - 1);
                                        stack.Pop();
                                        ei2 = stack.Peek();
                                        ei2.iterator++;
                                    }
                                }
                                stack.Pop();
                                stack.Push(ei2);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 三角形法向
        /// </summary>
        /// <param name="tri">三角形</param>
        /// <param name="mesh">Mesh</param>
        /// <returns>法向</returns>
        private Vector3D TriangleNormal(IndexTriangle tri, Mesh mesh)
        {
            try
            {
                // Unit normal from the cross product (V2−V1)×(V3−V1). It points to the side from
                // which V1, V2, V3 appear counter-clockwise, so reversing a triangle's winding
                // flips its normal.
                Point3D p21 = mesh.Vertices[tri.V2] - mesh.Vertices[tri.V1];
                Point3D p31 = mesh.Vertices[tri.V3] - mesh.Vertices[tri.V1];
                Vector3D  normal = Vector3D.Cross(p21, p31);
                normal.Normalize();
                return normal;
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 三角形面积
        /// </summary>
        /// <param name="tri">三角形</param>
        /// <param name="mesh">Mesh</param>
        /// <returns>三角形面积</returns>
        private double TriangleAera(IndexTriangle tri, Mesh mesh)
        {
            try
            {
                // Heron's formula from the three edge lengths: with semi-perimeter l, the area is
                // sqrt(l(l−a)(l−b)(l−c)). Example: edges 3, 4 and 5 give l = 6 and sqrt(6·3·2·1) =
                // 6.
                double v12 = mesh.Vertices[tri.V1].DistanceTo(mesh.Vertices[tri.V2]);
                double v13 = mesh.Vertices[tri.V1].DistanceTo(mesh.Vertices[tri.V3]);
                double v23 = mesh.Vertices[tri.V2].DistanceTo(mesh.Vertices[tri.V3]);
                double l = (v12 + v13 + v23) / 2;
                return Math.Sqrt(l * (l - v12) * (l - v13) * (l - v23));
            }
            catch (Exception exp)
            {
                throw exp;
            }
           
        }

        /// <summary>
        /// 顶点法向
        /// </summary>
        /// <param name="point">索引号</param>
        /// <returns>法向</returns>
        private Vector3D PointNormal(int point, Mesh mesh)
        {
            try
            {
                // Area-weighted average of the unit normals of the triangles in p2Tris[point], so
                // large triangles dominate. Example: areas 1 and 3 with normals (0,0,1) and
                // (1,0,0) sum to (3,0,1); dividing by 4 and normalizing gives about
                // (0.949,0,0.316). Dividing by the total area does not change the direction before
                // Normalize.
                Vector3D normal = new Vector3D(0, 0, 0);
                double aera = 0;
                for (int i = 0; i < p2Tris[point].Count; i++)
                {
                    double temp = TriangleAera(p2Tris[point][i], mesh);
                    aera += TriangleAera(p2Tris[point][i], mesh);
                    normal += temp * TriangleNormal(p2Tris[point][i], mesh);
                }
                normal /= aera;
                normal.Normalize();
                return normal;
            }
            catch (Exception exp)
            {
                throw exp;
            }            
        }

        /// <summary>
        /// Returns the closest of the given sample points to point, a nearest-sample lookup rather
        /// than a projection onto a continuous curve. A tie keeps the earlier sample, and an empty
        /// list yields new Point3D().
        /// </summary>
        private Point3D ProjectToCurve(List<Point3D> discrectPoints, Point3D point)
        {
            Point3D cur = new Point3D();
            double minDis = Double.MaxValue;
            for (int i = 0; i < discrectPoints.Count; i++)
            {
                if (point.DistanceTo(discrectPoints[i]) < minDis)
                {
                    minDis = point.DistanceTo(discrectPoints[i]);
                    cur = discrectPoints[i];
                }
            }
            return cur;
        }

        /// <summary>
        /// Chooses the split strategy. The default, GetSplitBoundaryByDistance, matches close
        /// points between neighbouring loops. Passing false selects the angular split, which cuts
        /// each loop by directions toward the neighbouring tooth centroids. Both fill the same
        /// front, back and side lists.
        /// </summary>
        public void GetSplitBoundary(bool IsSplitByDistance=true)
        {
            if (IsSplitByDistance)
            {
                GetSplitBoundaryByDistance();
                return;
            }
            GetSplitBoundaryByAngular();
        }

        /// <summary>
        /// Splits each loop by direction from its tooth's vertex centroid toward the neighbouring
        /// centroids. It then applies the same chain repair, orientation and side-run steps as the
        /// distance splits. Unlike those methods, it does not clear the output lists first, so
        /// results are appended to whatever they already hold. It reads meshCenters[i + 1] and
        /// frontGingivalBound[1], so it needs at least two teeth.
        /// </summary>
        private void GetSplitBoundaryByAngular()
        {
            List<ComputableMesh> teeth = new List<ComputableMesh>();
            List<Point3D> meshCenters = new List<Point3D>();
            // The centroid is the plain mean of the vertex positions. The direction between two
            // such centroids is what CalcSplitBound uses to locate the boundary points facing that
            // neighbour.
            for (int i = 0; i < tooth.Count; i++)
            {
                ComputableMesh cmesh = new ComputableMesh(tooth[i]);
                Point3D center = new Point3D(0, 0, 0);
                foreach (var item in cmesh.Vertices)
                {
                    center += item;
                }
                center /= cmesh.Vertices.Length;
                teeth.Add(cmesh);
                meshCenters.Add(center);
            }
            Curve curve = Curve.LeastSquares(meshCenters, 3, meshCenters.Count);
            List<double> distances = new List<double>();
            for (int i = 0; i < boundaries.Count - 1; i++)
            {
                double distance = Double.MaxValue;
                for (int j = 0; j < boundaries[i].Count; j++)
                {
                    for (int k = 0; k < boundaries[i + 1].Count(); k++)
                    {
                        if (boundaries[i][j].DistanceTo(boundaries[i + 1][k]) < distance)
                        {
                            distance = boundaries[i][j].DistanceTo(boundaries[i + 1][k]);
                        }
                    }
                }
                distances.Add(distance);
            }
            double averageDistance = 0;
            foreach (var item in distances)
            {
                averageDistance += item;
            }
            averageDistance /= distances.Count;

            List<List<NormalPoint>> rightBound = new List<List<NormalPoint>>();
            List<List<NormalPoint>> leftBound = new List<List<NormalPoint>>();
            // CalcSplitBound returns four lists: front candidate, back candidate, the run facing
            // its first vector, and the run facing its second. The first tooth only has a next
            // neighbour and the last tooth only a previous one, so the missing vector is passed as
            // null and that run comes back empty.
            for (int i = 0; i < teeth.Count; i++)
            {
                if (i == 0)
                {
                    Vector3D vec = new Vector3D(meshCenters[i], meshCenters[i + 1]);
                    List<List<NormalPoint>> ret = CalcSplitBound(teeth[i], vec, null);
                    frontGingivalBound.Add(ret[0]);
                    backGingivalBound.Add(ret[1]);
                    rightBound.Add(ret[2]);
                    leftBound.Add(ret[3]);
                }
                else if (i == teeth.Count - 1)
                {
                    Vector3D vec = new Vector3D(meshCenters[i], meshCenters[i - 1]);
                    List<List<NormalPoint>> ret = CalcSplitBound(teeth[i], null, vec);
                    frontGingivalBound.Add(ret[0]);
                    backGingivalBound.Add(ret[1]);
                    rightBound.Add(ret[2]);
                    leftBound.Add(ret[3]);
                }
                else
                {
                    Vector3D vec1 = new Vector3D(meshCenters[i], meshCenters[i + 1]);
                    Vector3D vec2 = new Vector3D(meshCenters[i], meshCenters[i - 1]);
                    List<List<NormalPoint>> ret = CalcSplitBound(teeth[i], vec1, vec2);
                    frontGingivalBound.Add(ret[0]);
                    backGingivalBound.Add(ret[1]);
                    rightBound.Add(ret[2]);
                    leftBound.Add(ret[3]);
                }
            }
            // Every tooth must produce non-empty front and back segments, otherwise
            // BoundSplitError is thrown. The steps below read the first and last point of each
            // segment.
            if (frontGingivalBound.Count != backGingivalBound.Count)
            {
                throw new KnownException(KnownExceptionType.BoundSplitError);
            }
            for (int i = 0; i < frontGingivalBound.Count; i++)
            {
                if (frontGingivalBound[i].Count == 0 || backGingivalBound[i].Count == 0)
                {
                    throw new KnownException(KnownExceptionType.BoundSplitError);
                }
            }

            // Chains the front segments. For each pair, four end-to-end distances from front[i]
            // are measured to front[i+1] (entries 0–3) and four to back[i+1] (entries 4–7). If the
            // nearest end belongs to back[i+1], tooth i+1's segments are swapped. Pairs are
            // handled in order, so a swap at i+1 is already in place when the next pair is
            // checked. Example: front[i]'s last point lies 0.4 from back[i+1][0] and at least 1
            // from every end of front[i+1], so index 6 wins and the swap happens.
            for (int i = 0; i < frontGingivalBound.Count - 1; i++)
            {
                List<NormalPoint> temp = new List<NormalPoint>();
                double[] dis = new double[8];
                dis[0] = frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i + 1][0]);
                dis[1] = frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i + 1][frontGingivalBound[i + 1].Count - 1]);
                dis[2] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i + 1][0]);
                dis[3] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i + 1][frontGingivalBound[i + 1].Count - 1]);
                dis[4] = frontGingivalBound[i][0].DistanceTo(backGingivalBound[i + 1][0]);
                dis[5] = frontGingivalBound[i][0].DistanceTo(backGingivalBound[i + 1][backGingivalBound[i + 1].Count - 1]);
                dis[6] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i + 1][0]);
                dis[7] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i + 1][backGingivalBound[i + 1].Count - 1]);
                double temDis = Double.MaxValue;
                int index = -1;
                for (int j = 0; j < 8; j++)
                {
                    if (dis[j] < temDis)
                    {
                        temDis = dis[j];
                        index = j;
                    }
                }
                if (index != 0 && index != 1 && index != 2 && index != 3)
                {
                    temp.AddRange(frontGingivalBound[i + 1]);
                    frontGingivalBound[i + 1].Clear();
                    frontGingivalBound[i + 1].AddRange(backGingivalBound[i + 1]);
                    backGingivalBound[i + 1].Clear();
                    backGingivalBound[i + 1].AddRange(temp);
                }
            }

            // Compares the distance between the middle points of the first and last tooth's
            // segments in each chain. The chain whose ends lie farther apart becomes front, so
            // both chains are named the same way whichever way individual teeth were split.
            if (frontGingivalBound[0][frontGingivalBound[0].Count / 2].DistanceTo(frontGingivalBound[frontGingivalBound.Count - 1][frontGingivalBound[frontGingivalBound.Count - 1].Count / 2])
                < backGingivalBound[0][backGingivalBound[0].Count / 2].DistanceTo(backGingivalBound[backGingivalBound.Count - 1][backGingivalBound[backGingivalBound.Count - 1].Count / 2]))
            {
                List<List<NormalPoint>> temp = new List<List<NormalPoint>>();
                temp.AddRange(frontGingivalBound);
                frontGingivalBound.Clear();
                frontGingivalBound.AddRange(backGingivalBound);
                backGingivalBound.Clear();
                backGingivalBound.AddRange(temp);
            }

            // Orients the first segment so that its last point is the end nearer tooth 1. It is
            // reversed when its first point is the one closer to front[1][0]. List.Reverse works
            // in place.
            if (frontGingivalBound[0][0].DistanceTo(frontGingivalBound[1][0]) < frontGingivalBound[0][frontGingivalBound[0].Count - 1].DistanceTo(frontGingivalBound[1][0]))
            {
                frontGingivalBound[0].Reverse();
            }
            // Each following segment is reversed when its end, rather than its start, lies nearer
            // the previous segment's end. The chain then runs from tooth 0 to the last tooth
            // without doubling back.
            for (int i = 1; i < frontGingivalBound.Count; i++)
            {
                if (frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i - 1][frontGingivalBound[i - 1].Count - 1])
                    > frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i - 1][frontGingivalBound[i - 1].Count - 1]))
                {
                    frontGingivalBound[i].Reverse();
                }
            }

            // The back chain is oriented by the same rule, so both chains run in the same tooth
            // order.
            if (backGingivalBound[0][0].DistanceTo(backGingivalBound[1][0]) < backGingivalBound[0][backGingivalBound[0].Count - 1].DistanceTo(backGingivalBound[1][0]))
            {
                backGingivalBound[0].Reverse();
            }
            for (int i = 1; i < backGingivalBound.Count; i++)
            {
                if (backGingivalBound[i][0].DistanceTo(backGingivalBound[i - 1][backGingivalBound[i - 1].Count - 1])
                    > backGingivalBound[i][backGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i - 1][backGingivalBound[i - 1].Count - 1]))
                {
                    backGingivalBound[i].Reverse();
                }
            }

            // Assigns the side runs per tooth. For the first and last tooth, the right and left
            // entries are the same list object, so the insertions made below through one list also
            // show in the other.
            for (int i = 0; i < frontGingivalBound.Count; i++)
            {
                if (i == 0)
                {
                    rightSideFaceBound.Add(rightBound[i]);
                    leftSideFaceBound.Add(rightBound[i]);
                }
                else if (i == frontGingivalBound.Count - 1)
                {
                    rightSideFaceBound.Add(leftBound[i - 1]);
                    leftSideFaceBound.Add(leftBound[i - 1]);
                }
                else
                {
                    rightSideFaceBound.Add(leftBound[i - 1]);
                    leftSideFaceBound.Add(rightBound[i]);
                }
            }
            // Ties each side run to segment endpoints. If the run's first point is more than 0.8
            // from the chosen front endpoint, the run is reversed; then that front endpoint is
            // inserted at its start and the matching back endpoint appended. The first tooth's
            // right run uses the last points of its segments and the last tooth's right run uses
            // the first points. Middle teeth use first points for the right run and last points
            // for the left run.
            for (int i = 0; i < frontGingivalBound.Count; i++)
            {
                if (i == 0)
                {
                    if (rightSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][frontGingivalBound[i].Count - 1]) > 0.8)
                    {
                        rightSideFaceBound[i].Reverse();
                    }
                    rightSideFaceBound[i].Insert(0, frontGingivalBound[i][frontGingivalBound[i].Count - 1]);
                    rightSideFaceBound[i].Add(backGingivalBound[i][backGingivalBound[i].Count - 1]);
                }
                else if (i == frontGingivalBound.Count - 1)
                {
                    if (rightSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][0]) > 0.8)
                    {
                        rightSideFaceBound[i].Reverse();
                    }
                    rightSideFaceBound[i].Insert(0, frontGingivalBound[i][0]);
                    rightSideFaceBound[i].Add(backGingivalBound[i][0]);
                }
                else
                {
                    if (rightSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][0]) > 0.8)
                    {
                        rightSideFaceBound[i].Reverse();
                    }
                    rightSideFaceBound[i].Insert(0, frontGingivalBound[i][0]);
                    rightSideFaceBound[i].Add(backGingivalBound[i][0]);
                    if (leftSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][frontGingivalBound[i].Count - 1]) > 0.8)
                    {
                        leftSideFaceBound[i].Reverse();
                    }
                    leftSideFaceBound[i].Insert(0, frontGingivalBound[i][frontGingivalBound[i].Count - 1]);
                    leftSideFaceBound[i].Add(backGingivalBound[i][backGingivalBound[i].Count - 1]);
                }
            }
            // Uses the middle tooth's front segment; Count/2 picks the upper middle index for even
            // counts. Example: with five teeth, tooth 2 is used, and for a 9-point segment point 4
            // is compared with point 0.
            if (frontGingivalBound[frontGingivalBound.Count/2][frontGingivalBound[frontGingivalBound.Count/2].Count/2].Z>frontGingivalBound[frontGingivalBound.Count/2][0].Z)
            {
                isZAxisPositive = true;
            }
            else
            {
                isZAxisPositive = false;
            }
        }

        /// <summary>
        /// Splits one tooth's sorted boundary into four runs by direction from its vertex centroid:
        /// the run around leftVec, the run around rightVec, and the leftover points divided into
        /// two more lists. It returns null for a null mesh or when CalculateMeshSortBound is null.
        /// Both vectors are normalized in place, which changes the caller's objects.
        /// </summary>
        private List<List<NormalPoint>> CalcSplitBound(ComputableMesh cmesh, Vector3D leftVec, Vector3D rightVec)
        {
            try
            {
                if (cmesh==null)
                {
                    return null;
                }
                if (cmesh.CalculateMeshSortBound==null)
                {
                    return null;
                }
                List<List<NormalPoint>> linesBounds = new List<List<NormalPoint>>();
                List<int> fblb = new List<int>();
                List<int> bblb = new List<int>();
                List<int> tempfb = new List<int>();
                List<int> tempbb = new List<int>();
                List<int> meshBoundary = cmesh.CalculateMeshSortBound.ToList();
                //开始计算边界线的中点位置
                Point3D center = new Point3D(0, 0, 0);
                // Centroid of all vertices. The angular tests below measure directions from this
                // point to the boundary vertices.
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    center += cmesh.Vertices[i];
                }
                center /= cmesh.Vertices.Length;
                Point3D centerOfBound = new Point3D(0, 0, 0);
                for (int i = 0; i < meshBoundary.Count; i++)
                {
                    centerOfBound += cmesh.Vertices[meshBoundary[i]];
                }
                centerOfBound /= meshBoundary.Count;
                Vector3D temopairVec = new Vector3D(center, centerOfBound);
                temopairVec.Normalize();
                #region 分割边界线
                // Picks the boundary point whose direction from the centroid has the largest
                // cosine with leftVec, which is the smallest angle. A tie keeps the earlier index.
                if (leftVec != null)
                {
                    //找到与leftVec方向最接近的索引
                    leftVec.Normalize();
                    int index = 0;
                    Vector3D ve = new Vector3D(center, cmesh.Vertices[meshBoundary[0]]);
                    ve.Normalize();
                    double cosfb = Vector3D.Dot(ve, leftVec);
                    for (int i = 0; i < meshBoundary.Count; i++)
                    {
                        Vector3D vv = new Vector3D(center, cmesh.Vertices[meshBoundary[i]]);
                        vv.Normalize();
                        if (cosfb < Vector3D.Dot(vv, leftVec))
                        {
                            index = i;
                            cosfb = Vector3D.Dot(vv, leftVec);
                        }
                    }
                    // Grows a window from the best index in both directions along the sorted
                    // boundary, wrapping at the ends. A point joins while its direction stays
                    // within 60° (π/3) of the seed's direction. Forward points are appended and
                    // backward points inserted at the front, so tempfb stays in boundary order.
                    // Each side stops for good at its first point outside the cone, which sets its
                    // cursor to -1.
                    int forwardInedx = index;
                    int backwardIndex = index;
                    Vector3D vec1 = new Vector3D(center, cmesh.Vertices[meshBoundary[index]]);
                    vec1.Normalize();
                    while (forwardInedx != -1 || backwardIndex != -1)
                    {
                        // True only on the first pass: the seed itself is added, and both cursors
                        // step away from it.
                        if (forwardInedx == backwardIndex)
                        {
                            Vector3D vk = new Vector3D(center, cmesh.Vertices[meshBoundary[forwardInedx]]);
                            vk.Normalize();
                            tempfb.Add(meshBoundary[forwardInedx]);
                            forwardInedx++;
                            backwardIndex--;
                            if (forwardInedx >= meshBoundary.Count)
                            {
                                forwardInedx -= meshBoundary.Count;
                            }
                            if (backwardIndex < 0)
                            {
                                backwardIndex += meshBoundary.Count;
                            }
                        }
                        else
                        {
                            if (forwardInedx != -1)
                            {
                                Vector3D vn = new Vector3D(center, cmesh.Vertices[meshBoundary[forwardInedx]]);
                                vn.Normalize();
                                double temangle = Math.Acos(Vector3D.Dot(vn, vec1));
                                if (Math.Acos(Vector3D.Dot(vn, vec1)) < (Math.PI / 3))
                                {
                                    tempfb.Add(meshBoundary[forwardInedx]);
                                    forwardInedx++;
                                    if (forwardInedx >= meshBoundary.Count)
                                    {
                                        forwardInedx -= meshBoundary.Count;
                                    }
                                }
                                else
                                {
                                    forwardInedx = -1;
                                }
                            }
                            if (backwardIndex != -1)
                            {
                                Vector3D vm = new Vector3D(center, cmesh.Vertices[meshBoundary[backwardIndex]]);
                                vm.Normalize();
                                if (Math.Acos(Vector3D.Dot(vm, vec1)) < (Math.PI / 3))
                                {
                                    tempfb.Insert(0, meshBoundary[backwardIndex]);
                                    backwardIndex--;
                                    if (backwardIndex < 0)
                                    {
                                        backwardIndex += meshBoundary.Count;
                                    }
                                }
                                else
                                {
                                    backwardIndex = -1;
                                }
                            }
                        }
                    }
                    // The window is passed to ComputableMesh.GetConnectedLine and replaced by the
                    // list that call returns.
                    tempfb = ComputableMesh.GetConnectedLine(cmesh, tempfb);
                }
                // The same window search around rightVec, collected in tempbb.
                if (rightVec != null)
                {
                    rightVec.Normalize();
                    int index = 0;
                    Vector3D ve = new Vector3D(center, cmesh.Vertices[meshBoundary[0]]);
                    ve.Normalize();
                    double cosfb = Vector3D.Dot(ve, rightVec);
                    for (int i = 0; i < meshBoundary.Count; i++)
                    {
                        Vector3D vv = new Vector3D(center, cmesh.Vertices[meshBoundary[i]]);
                        vv.Normalize();
                        if (cosfb < Vector3D.Dot(vv, rightVec))
                        {
                            index = i;
                            cosfb = Vector3D.Dot(vv, rightVec);
                        }
                    }
                    Vector3D vec1 = new Vector3D(center, cmesh.Vertices[meshBoundary[index]]);
                    vec1.Normalize();
                    int forwardInedx = index;
                    int backwardIndex = index;
                    while (forwardInedx != -1 || backwardIndex != -1)
                    {
                        if (forwardInedx == backwardIndex)
                        {
                            Vector3D vk = new Vector3D(center, cmesh.Vertices[meshBoundary[forwardInedx]]);
                            vk.Normalize();
                            tempbb.Add(meshBoundary[forwardInedx]);
                            forwardInedx++;
                            backwardIndex--;
                            if (forwardInedx >= meshBoundary.Count)
                            {
                                forwardInedx -= meshBoundary.Count;
                            }
                            if (backwardIndex < 0)
                            {
                                backwardIndex += meshBoundary.Count;
                            }
                        }
                        else
                        {
                            if (forwardInedx != -1)
                            {
                                Vector3D vn = new Vector3D(center, cmesh.Vertices[meshBoundary[forwardInedx]]);
                                vn.Normalize();
                                if (Math.Acos(Vector3D.Dot(vn, vec1)) < (Math.PI / 3))
                                {
                                    tempbb.Add(meshBoundary[forwardInedx]);
                                    forwardInedx++;
                                    if (forwardInedx >= meshBoundary.Count)
                                    {
                                        forwardInedx -= meshBoundary.Count;
                                    }
                                }
                                else
                                {
                                    forwardInedx = -1;
                                }
                            }
                            if (backwardIndex != -1)
                            {
                                Vector3D vm = new Vector3D(center, cmesh.Vertices[meshBoundary[backwardIndex]]);
                                vm.Normalize();
                                if (Math.Acos(Vector3D.Dot(vm, vec1)) < (Math.PI / 3))
                                {
                                    tempbb.Insert(0, meshBoundary[backwardIndex]);
                                    backwardIndex--;
                                    if (backwardIndex < 0)
                                    {
                                        backwardIndex += meshBoundary.Count;
                                    }
                                }
                                else
                                {
                                    backwardIndex = -1;
                                }
                            }
                        }
                    }
                    tempbb = ComputableMesh.GetConnectedLine(cmesh, tempbb);
                }
                // These are sets of both windows. Boundary points in neither window, kept in
                // boundary order, form tempsidebound, which is divided into the two remaining
                // lists below. An index present twice in a window makes Add throw.
                Dictionary<int, int> fbdic = new Dictionary<int, int>();
                Dictionary<int, int> bbdic = new Dictionary<int, int>();
                for (int i = 0; i < tempfb.Count; i++)
                {
                    fbdic.Add(tempfb[i], 0);
                }
                for (int i = 0; i < tempbb.Count; i++)
                {
                    bbdic.Add(tempbb[i], 0);
                }
                List<int> tempsidebound = new List<int>();
                for (int i = 0; i < meshBoundary.Count; i++)
                {
                    if (!fbdic.ContainsKey(meshBoundary[i]) && !bbdic.ContainsKey(meshBoundary[i]))
                    {
                        tempsidebound.Add(meshBoundary[i]);
                    }
                }
                //将剩下的两侧的线分离
                int change = 0;
                List<int> rightIndex = new List<int>();
                List<int> leftIndex = new List<int>();
                // End tooth, one window. The leftover points form a single run that may begin part
                // way through, because the window was cut out of the sorted list. The first jump
                // over 1 between consecutive points marks the cut, so the list is rotated to start
                // right after it and then halved. Example: 9 points with the jump after index 3
                // become 4..8,0..3; entries 0..4 go to the first list and 4..8 to the second,
                // sharing the middle point. With no jump, point 0 simply moves to the end.
                if (leftVec == null || rightVec == null)
                {
                    for (int i = 0; i < tempsidebound.Count - 1; i++)
                    {
                        if (cmesh.Vertices[tempsidebound[i]].DistanceTo(cmesh.Vertices[tempsidebound[i + 1]]) > 1)
                        {
                            change = i;
                            break;
                        }
                    }
                    for (int i = change + 1; i < tempsidebound.Count; i++)
                    {
                        leftIndex.Add(tempsidebound[i]);
                    }
                    for (int i = 0; i <= change; i++)
                    {
                        leftIndex.Add(tempsidebound[i]);
                    }
                    for (int i = 0; i <= leftIndex.Count / 2; i++)
                    {
                        rightIndex.Add(leftIndex[i]);
                    }
                    fblb.AddRange(rightIndex);
                    rightIndex = new List<int>();
                    for (int i = leftIndex.Count / 2; i < leftIndex.Count; i++)
                    {
                        rightIndex.Add(leftIndex[i]);
                    }
                    bblb.AddRange(rightIndex);
                }
                else
                {
                    // Middle tooth, two windows, so two leftover runs remain. A jump means more
                    // than 2 units of difference in X or in Y; Z is not compared. If the first and
                    // last leftover points are that far apart, neither run wraps past the list
                    // start, and the first jump divides them: entries 0..change form the first
                    // list and the rest the second.
                    int change2 = 0;
                    double dis = Math.Abs(cmesh.Vertices[tempsidebound[0]].X - cmesh.Vertices[tempsidebound[tempsidebound.Count - 1]].X);
                    double disy = Math.Abs(cmesh.Vertices[tempsidebound[0]].Y - cmesh.Vertices[tempsidebound[tempsidebound.Count - 1]].Y);
                    if (dis > 2 || disy > 2)
                    {
                        for (int i = 0; i < tempsidebound.Count - 1; i++)
                        {
                            double dis2 = Math.Abs(cmesh.Vertices[tempsidebound[i]].X - cmesh.Vertices[tempsidebound[i + 1]].X);
                            disy = Math.Abs(cmesh.Vertices[tempsidebound[i]].Y - cmesh.Vertices[tempsidebound[i + 1]].Y);
                            if (dis2 > 2 || disy > 2)
                            {
                                change = i;
                                break;
                            }
                        }
                        for (int i = 0; i <= change; i++)
                        {
                            rightIndex.Add(tempsidebound[i]);
                        }
                        fblb.AddRange(rightIndex);
                        rightIndex = new List<int>();
                        for (int i = change + 1; i < tempsidebound.Count; i++)
                        {
                            rightIndex.Add(tempsidebound[i]);
                        }
                        bblb.AddRange(rightIndex);
                    }
                    else
                    {
                        // Otherwise one run wraps around the end of the list. The loop ends with
                        // change2 at the first jump and change at the second. The wrapped run
                        // change+1..end followed by 0..change2 becomes the first list, and
                        // change2+1..change the second. Example: 10 points with jumps after
                        // indices 2 and 6 give 7,8,9,0,1,2 and 3,4,5,6. With fewer than two jumps
                        // the second list is empty, which the angular split rejects with
                        // BoundSplitError.
                        int chg = 0;
                        for (int i = 0; i < tempsidebound.Count - 1; i++)
                        {
                            double disTemp = Math.Abs(cmesh.Vertices[tempsidebound[i]].X - cmesh.Vertices[tempsidebound[i + 1]].X);
                            disy = Math.Abs(cmesh.Vertices[tempsidebound[i]].Y - cmesh.Vertices[tempsidebound[i + 1]].Y);
                            if (disTemp > 2 || disy > 2)
                            {
                                change = i;
                                chg++;
                            }
                            if (chg == 2)
                            {
                                break;
                            }
                            else
                            {
                                change2 = change;
                            }
                        }
                        for (int i = change + 1; i < tempsidebound.Count; i++)
                        {
                            rightIndex.Add(tempsidebound[i]);
                        }
                        for (int i = 0; i <= change2; i++)
                        {
                            rightIndex.Add(tempsidebound[i]);
                        }
                        fblb.AddRange(rightIndex);
                        rightIndex = new List<int>();
                        for (int i = change2 + 1; i <= change; i++)
                        {
                            rightIndex.Add(tempsidebound[i]);
                        }
                        bblb.AddRange(rightIndex);
                    }
                }
                #endregion

                #region 得到边界点及边界点的法向
                // Converts each run into positions with normals from ComputableMesh.PointNormal.
                // The lists are returned in a fixed order: first leftover list, second leftover
                // list, leftVec window, rightVec window.
                List<NormalPoint> fnps = new List<NormalPoint>();
                if (fblb != null)
                {
                    for (int i = 0; i < fblb.Count; i++)
                    {
                        NormalPoint npoint = new NormalPoint();
                        npoint.Point = cmesh.Vertices[fblb[i]];
                        npoint.Normal = ComputableMesh.PointNormal(fblb[i], cmesh);
                        fnps.Add(npoint);
                    }
                }
                linesBounds.Add(fnps);
                fnps = new List<NormalPoint>();
                if (bblb != null)
                {
                    for (int i = 0; i < bblb.Count; i++)
                    {
                        NormalPoint npoint = new NormalPoint();
                        npoint.Point = cmesh.Vertices[bblb[i]];
                        npoint.Normal = ComputableMesh.PointNormal(bblb[i], cmesh);
                        fnps.Add(npoint);
                    }
                }
                linesBounds.Add(fnps);
                fnps = new List<NormalPoint>();
                if (tempfb != null)
                {
                    for (int i = 0; i < tempfb.Count; i++)
                    {
                        NormalPoint npoint = new NormalPoint();
                        npoint.Point = cmesh.Vertices[tempfb[i]];
                        npoint.Normal = ComputableMesh.PointNormal(tempfb[i], cmesh);
                        fnps.Add(npoint);
                    }
                }
                linesBounds.Add(fnps);
                fnps = new List<NormalPoint>();
                if (tempbb != null)
                {
                    for (int i = 0; i < tempbb.Count; i++)
                    {
                        NormalPoint npoint = new NormalPoint();
                        npoint.Point = cmesh.Vertices[tempbb[i]];
                        npoint.Normal = ComputableMesh.PointNormal(tempbb[i], cmesh);
                        fnps.Add(npoint);
                    }
                }
                linesBounds.Add(fnps);
                return linesBounds;
                #endregion
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 将边界线分离，得到牙齿颈缘线和牙齿侧面边界线，
        /// 得到牙齿颈缘线和牙齿侧面边界线的法向信息
        /// </summary>
        public void GetSplitBoundaryByDistance_old()
        {
            try
            {
                // Distance split that treats any point of loop i lying within the cutoff of some
                // point of loop i+1 as contact, whether or not those points are contiguous along
                // the loop. The output lists are reset first, so repeated calls do not append.
                // boundaries is trimmed in place, though, so a repeated call starts from the
                // already trimmed loops.
                if (frontGingivalBound == null)
                {
                    frontGingivalBound = new List<List<NormalPoint>>();
                }
                else
                {
                    frontGingivalBound.Clear();
                }
                if (backGingivalBound == null)
                {
                    backGingivalBound = new List<List<NormalPoint>>();
                }
                else
                {
                    backGingivalBound.Clear();
                }
                if (rightSideFaceBound == null)
                {
                    rightSideFaceBound = new List<List<NormalPoint>>();
                }
                else
                {
                    rightSideFaceBound.Clear();
                }
                if (leftSideFaceBound == null)
                {
                    leftSideFaceBound = new List<List<NormalPoint>>();
                }
                else
                {
                    leftSideFaceBound.Clear();
                }
                // Each pair's cutoff is its closest point distance plus 1.3, so it follows how far
                // apart the two teeth sit. Example: a closest distance of 0.2 gives a cutoff of
                // 1.5.
                double baseTol = 1.3;
                double tol = 0;
                List<List<NormalPoint>> rightSide = new List<List<NormalPoint>>();
                List<List<NormalPoint>> leftSide = new List<List<NormalPoint>>();
                for (int i = 0; i < boundaries.Count() - 1; i++)
                {
                    tol = Double.MaxValue;
                    for (int j = 0; j < boundaries[i].Count; j++)
                    {
                        for (int k = 0; k < boundaries[i + 1].Count(); k++)
                        {
                            if (boundaries[i][j].DistanceTo(boundaries[i+1][k]) < tol)
                            {
                                tol = boundaries[i][j].DistanceTo(boundaries[i+1][k]);
                            }
                        }
                    }
                    double distol = baseTol+tol;
                    Dictionary<int, int> dic = new Dictionary<int, int>();
                    List<NormalPoint> gingivalBound = new List<NormalPoint>();
                    // tempFrontBound gathers the points of loop i+1 that lie near loop i, keyed by
                    // index, so the SortedDictionary yields them in loop order. backDic flags
                    // which points of loop i+1 remain after trimming.
                    SortedDictionary<int, NormalPoint> tempFrontBound = new SortedDictionary<int, NormalPoint>();
                    List<NormalPoint> temp = new List<NormalPoint>();
                    List<NormalPoint> backBound = new List<NormalPoint>();
                    Dictionary<NormalPoint, bool> backDic = new Dictionary<NormalPoint, bool>();
                    backBound.AddRange(boundaries[i + 1]);
                    for (int s = 0; s < backBound.Count; s++)
                    {
                        backDic.Add(backBound[s], true);
                    }
                    // Points of loop i with no partner inside the cutoff go to gingivalBound. The
                    // others form temp, tooth i's contact run facing tooth i+1. Both lists keep
                    // loop order.
                    for (int j = 0; j < boundaries[i].Count(); j++)
                    {
                        int count = 0;
                        int pos = -1;
                        for (int k = 0; k < boundaries[i + 1].Count(); k++)
                        {
                            if (boundaries[i][j].DistanceTo(boundaries[i + 1][k]) < distol)
                            {
                                count++;
                                pos = k;
                                if (!dic.ContainsKey(pos))
                                {
                                    dic.Add(pos, 0);
                                    // dic guards the insert, so a point of loop i+1 that is near
                                    // several points of loop i is recorded once.
                                    tempFrontBound.Add(pos, boundaries[i + 1][pos]);
                                    backDic[boundaries[i + 1][pos]] = false;
                                }
                            }
                        }
                        if (count == 0)
                        {
                            gingivalBound.Add(boundaries[i][j]);
                        }
                        else
                        {
                            temp.Add(boundaries[i][j]);
                        }
                    }
                    // Rewrites loop i+1 without its points near tooth i. The next pair therefore
                    // works on tooth i+1 with that contact already removed, and only its contact
                    // with tooth i+2 remains to be found.
                    boundaries[i + 1].Clear();
                    // Removing from the end backwards keeps the indices of the entries not yet
                    // checked valid.
                    for (int s = backBound.Count - 1; s >= 0; s--)
                    {
                        if (!backDic[backBound[s]])
                        {
                            backBound.RemoveAt(s);
                        }
                    }
                    boundaries[i + 1].AddRange(backBound);
                    int change = 0;
                    List<NormalPoint> one = new List<NormalPoint>();
                    List<NormalPoint> two = new List<NormalPoint>();
                    // The first tooth has one contact, so its remaining points form one run. If
                    // the run's ends are more than 1 apart, the run does not wrap and is halved
                    // directly. Otherwise the first gap over 1 marks where the contact was cut,
                    // and the run is rotated to start after that gap before halving. The two
                    // halves share the middle point.
                    if (i == 0)
                    {
                        if (gingivalBound[0].DistanceTo(gingivalBound[gingivalBound.Count - 1]) > 1)
                        {
                            for (int j = 0; j <= gingivalBound.Count / 2; j++)
                            {
                                one.Add(gingivalBound[j]);
                            }
                            frontGingivalBound.Add(one);
                            one = new List<NormalPoint>();
                            for (int j = gingivalBound.Count / 2; j < gingivalBound.Count; j++)
                            {
                                one.Add(gingivalBound[j]);
                            }
                            backGingivalBound.Add(one);
                        }
                        else
                        {
                            for (int j = 0; j < gingivalBound.Count() - 1; j++)
                            {
                                if (gingivalBound[j].DistanceTo(gingivalBound[j + 1]) > 1)
                                {
                                    change = j;
                                    break;
                                }
                            }
                            for (int j = change + 1; j < gingivalBound.Count; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            for (int j = 0; j <= change; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            for (int j = 0; j <= two.Count / 2; j++)
                            {
                                one.Add(two[j]);
                            }
                            frontGingivalBound.Add(one);
                            one = new List<NormalPoint>();
                            for (int j = two.Count / 2; j < two.Count; j++)
                            {
                                one.Add(two[j]);
                            }
                            backGingivalBound.Add(one);
                        }
                        // When this first pair is also the last pair, the second tooth is the last
                        // tooth. Its only contact was removed above, so it is split by the same
                        // one-run rule.
                        if (i==boundaries.Count-2)
                        {
                            change = 0;
                            one = new List<NormalPoint>();
                            two = new List<NormalPoint>();
                            if (boundaries[i+1][0].DistanceTo(boundaries[i+1][boundaries[i+1].Count-1])>1)
                            {
                                for (int j = 0; j <= boundaries[i+1].Count / 2; j++)
                                {
                                    one.Add(boundaries[i+1][j]);
                                }
                                frontGingivalBound.Add(one);
                                one = new List<NormalPoint>();
                                for (int j = boundaries[i+1].Count / 2; j < boundaries[i+1].Count; j++)
                                {
                                    one.Add(boundaries[i+1][j]);
                                }
                                backGingivalBound.Add(one);
                            }
                            else
                            {
                                for (int j = 0; j < boundaries[i+1].Count() - 1; j++)
                                {
                                    if (boundaries[i+1][j].DistanceTo(boundaries[i+1][j + 1]) > 1)
                                    {
                                        change = j;
                                        break;
                                    }
                                }
                                for (int j = change + 1; j < boundaries[i+1].Count; j++)
                                {
                                    two.Add(boundaries[i+1][j]);
                                }
                                for (int j = 0; j <= change; j++)
                                {
                                    two.Add(boundaries[i+1][j]);
                                }
                                for (int j = 0; j <= two.Count / 2; j++)
                                {
                                    one.Add(two[j]);
                                }
                                frontGingivalBound.Add(one);
                                one = new List<NormalPoint>();
                                for (int j = two.Count / 2; j < two.Count; j++)
                                {
                                    one.Add(two[j]);
                                }
                                backGingivalBound.Add(one);
                            }
                        }
                        
                    }
                    else
                    {
                        // Middle teeth have lost two contacts, leaving two runs separated by jumps
                        // of more than 2 in X or Y. If the ends of the list are that far apart,
                        // neither run wraps, and the first jump divides them.
                        int count = 0;
                        double dis = Math.Abs(gingivalBound[0].X - gingivalBound[gingivalBound.Count-1].X);
                        double disy = Math.Abs(gingivalBound[0].Y - gingivalBound[gingivalBound.Count - 1].Y);
                        if (dis > 2||disy>2)
                        {
                            for (int j = 0; j < gingivalBound.Count() - 1; j++)
                            {
                                double dis2 = Math.Abs(gingivalBound[j].X - gingivalBound[j + 1].X);
                                disy = Math.Abs(gingivalBound[j].Y - gingivalBound[j + 1].Y);
                                if (dis2 > 2||disy>2)
                                {
                                    change = j;
                                    break;
                                }
                            }
                            for (int j = 0; j <= change; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            // Each part must have at least two points and no internal step over 2.
                            // Otherwise its points are added to errorBoundPoints, and
                            // BoundSortError is thrown with the label of tooth_'s i-th key.
                            if (two.Count<2)
                            {
                                foreach (var item in two)
                                {
                                    if (!errorBoundPoints.ContainsKey(item.Point))
                                    {
                                        errorBoundPoints.Add(item.Point, 0);
                                    }
                                }
                                throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()),errorBoundPoints);
                            }
                            // On a step over 2 at position j, the points on one side of the step
                            // are reported: those after it when j lies past the middle, otherwise
                            // those before it (0..j−1). Example: 10 points with a step at j = 7
                            // report points 8 and 9, while a step at j = 2 reports points 0 and 1.
                            for (int j = 0; j < two.Count()-1; j++)
                            {                                
                                if (two[j].DistanceTo(two[j+1])>2)
                                {
                                    if (j>two.Count/2)
                                    {
                                        for (int k = j+1; k < two.Count(); k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int k = 0; k < j; k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }  
                                    }
                                    throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                                }
                            }
                            // The first part is stored as front, and the second, checked the same
                            // way, as back. The chain-level swaps further down may still exchange
                            // them.
                            frontGingivalBound.Add(two);
                            two = new List<NormalPoint>();
                            for (int j = change + 1; j < gingivalBound.Count; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            if (two.Count < 2)
                            {
                                foreach (var item in two)
                                {
                                    if (!errorBoundPoints.ContainsKey(item.Point))
                                    {
                                        errorBoundPoints.Add(item.Point, 0);
                                    }
                                }
                                throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                            }
                            for (int j = 0; j < two.Count() - 1; j++)
                            {
                                if (two[j].DistanceTo(two[j + 1]) > 2)
                                {
                                    if (j > two.Count / 2)
                                    {
                                        for (int k = j + 1; k < two.Count(); k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int k = 0; k < j; k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }                                        
                                    }
                                    throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                                }
                            }
                            backGingivalBound.Add(two);
                            
                        }
                        else
                        {
                            // Otherwise one run wraps around the list end. count ends at the first
                            // jump and change at the second. The wrapped run change+1..end plus
                            // 0..count becomes the front part, and count+1..change the back part.
                            int count2 = 0;
                            for (int j = 0; j < gingivalBound.Count() - 1; j++)
                            {
                                double dis2 = Math.Abs(gingivalBound[j].X - gingivalBound[j + 1].X);
                                disy = Math.Abs(gingivalBound[j].Y - gingivalBound[j + 1].Y);
                                if (dis2 > 2||disy>2)
                                {
                                    change = j;
                                    count2++;
                                }
                                if (count2 == 2)
                                {
                                    break;
                                }
                                else
                                {
                                    count = change;
                                }
                            }
                            for (int j = change + 1; j < gingivalBound.Count; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            for (int j = 0; j <= count; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            if (two.Count < 2)
                            {
                                foreach (var item in two)
                                {
                                    if (!errorBoundPoints.ContainsKey(item.Point))
                                    {
                                        errorBoundPoints.Add(item.Point, 0);
                                    }
                                }
                                throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                            }
                            for (int j = 0; j < two.Count() - 1; j++)
                            {
                                if (two[j].DistanceTo(two[j + 1]) > 2)
                                {
                                    if (j > two.Count / 2)
                                    {
                                        for (int k = j + 1; k < two.Count(); k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int k = 0; k < j; k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }
                                        
                                    }
                                    throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                                }
                            }
                            frontGingivalBound.Add(two);
                            two = new List<NormalPoint>();
                            for (int j = count + 1; j <= change; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            if (two.Count < 2)
                            {
                                foreach (var item in two)
                                {
                                    if (!errorBoundPoints.ContainsKey(item.Point))
                                    {
                                        errorBoundPoints.Add(item.Point, 0);
                                    }
                                }
                                throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                            }
                            for (int j = 0; j < two.Count() - 1; j++)
                            {
                                if (two[j].DistanceTo(two[j + 1]) > 2)
                                {
                                    if (j > two.Count / 2)
                                    {
                                        for (int k = j + 1; k < two.Count(); k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int k = 0; k < j; k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }
                                        
                                    }
                                    throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                                }
                            }
                            
                            backGingivalBound.Add(two);
                        }
                        // After the last pair, the last tooth, which has lost only its contact
                        // with tooth i, is split by the one-run rule used for the first tooth.
                        if (i == boundaries.Count - 2)
                        {
                            change = 0;
                            one = new List<NormalPoint>();
                            two = new List<NormalPoint>();
                            if (boundaries[i+1][0].DistanceTo(boundaries[i + 1][boundaries[i+1].Count - 1])>1)
                            {
                                for (int j = 0; j <= boundaries[i+1].Count / 2; j++)
                                {
                                    one.Add(boundaries[i+1][j]);
                                }
                                frontGingivalBound.Add(one);
                                one = new List<NormalPoint>();
                                for (int j = boundaries[i+1].Count / 2; j < boundaries[i+1].Count; j++)
                                {
                                    one.Add(boundaries[i+1][j]);
                                }
                                backGingivalBound.Add(one);
                            }
                            else
                            {
                                for (int j = 0; j < boundaries[i+1].Count() - 1; j++)
                                {
                                    if (boundaries[i+1][j].DistanceTo(boundaries[i+1][j + 1]) > 1)
                                    {
                                        change = j;
                                        break;
                                    }
                                }
                                for (int j = change + 1; j < boundaries[i+1].Count; j++)
                                {
                                    two.Add(boundaries[i+1][j]);
                                }
                                for (int j = 0; j <= change; j++)
                                {
                                    two.Add(boundaries[i+1][j]);
                                }
                                for (int j = 0; j <= two.Count / 2; j++)
                                {
                                    one.Add(two[j]);
                                }
                                frontGingivalBound.Add(one);
                                one = new List<NormalPoint>();
                                for (int j = two.Count / 2; j < two.Count; j++)
                                {
                                    one.Add(two[j]);
                                }
                                backGingivalBound.Add(one);
                            }
                        }
                    }
                    // Rotates tooth i's contact run so it starts after its first gap over 1, which
                    // makes the run contiguous when it was cut across the loop start. With no such
                    // gap, point stays 0 and the order is kept.
                    int point = 0;
                    for (int j = 0; j < temp.Count()-1; j++)
                    {
                        if (temp[j].DistanceTo(temp[j+1])>1)
                        {
                            point = j+1;
                            break;
                        }
                    }
                    // These locals shadow the fields of the same names, which is why the fields
                    // are reached through this further down.
                    List<NormalPoint> rightSideFaceBound = new List<NormalPoint>();
                    for (int j = point; j < temp.Count; j++)
                    {
                        rightSideFaceBound.Add(temp[j]);
                    }
                    for (int j = 0; j < point; j++)
                    {
                        rightSideFaceBound.Add(temp[j]);
                    }
                    rightSide.Add(rightSideFaceBound);
                    point = 0;
                    // The points of tooth i+1 that lie near tooth i are rotated by the same gap
                    // rule and stored as that tooth's run facing tooth i.
                    for (int j = 0; j < tempFrontBound.Count - 1; j++)
                    {
                        if (tempFrontBound.Values.ElementAt(j).DistanceTo(tempFrontBound.Values.ElementAt(j+1))>1)
                        {
                            point = j+1;
                            break;
                        }
                    }
                    List<NormalPoint> leftSideFaceBound = new List<NormalPoint>();
                    for (int j = point; j < tempFrontBound.Count; j++)
                    {
                        leftSideFaceBound.Add(tempFrontBound.Values.ElementAt(j));
                    }
                    for (int j = 0; j < point; j++)
                    {
                        leftSideFaceBound.Add(tempFrontBound.Values.ElementAt(j));
                    }
                    leftSide.Add(leftSideFaceBound);
                }
                if (frontGingivalBound.Count != backGingivalBound.Count)
                {
                    throw new KnownException(KnownExceptionType.BoundSplitError);
                }
                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    if (frontGingivalBound[i].Count == 0 || backGingivalBound[i].Count == 0)
                    {
                        throw new KnownException(KnownExceptionType.BoundSplitError);
                    }
                }
                // Same front-chain repair by nearest segment ends as in the angular split,
                // followed by the whole-chain swap and orientation.
                for (int i = 0; i < frontGingivalBound.Count - 1; i++)
                {
                    List<NormalPoint> temp = new List<NormalPoint>();
                    double[] dis = new double[8];
                    dis[0] = frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i + 1][0]);
                    dis[1] = frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i + 1][frontGingivalBound[i + 1].Count - 1]);
                    dis[2] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i + 1][0]);
                    dis[3] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i + 1][frontGingivalBound[i + 1].Count - 1]);
                    dis[4] = frontGingivalBound[i][0].DistanceTo(backGingivalBound[i + 1][0]);
                    dis[5] = frontGingivalBound[i][0].DistanceTo(backGingivalBound[i + 1][backGingivalBound[i + 1].Count - 1]);
                    dis[6] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i + 1][0]);
                    dis[7] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i + 1][backGingivalBound[i + 1].Count - 1]);
                    double temDis = Double.MaxValue;
                    int index = -1;
                    for (int j = 0; j < 8; j++)
                    {
                        if (dis[j] < temDis)
                        {
                            temDis = dis[j];
                            index = j;
                        }
                    }
                    if (index != 0 && index != 1 && index != 2 && index != 3)
                    {
                        temp.AddRange(frontGingivalBound[i + 1]);
                        frontGingivalBound[i + 1].Clear();
                        frontGingivalBound[i + 1].AddRange(backGingivalBound[i + 1]);
                        backGingivalBound[i + 1].Clear();
                        backGingivalBound[i + 1].AddRange(temp);
                    }
                }
                if (frontGingivalBound[0][frontGingivalBound[0].Count / 2].DistanceTo(frontGingivalBound[frontGingivalBound.Count - 1][frontGingivalBound[frontGingivalBound.Count - 1].Count / 2])
                    < backGingivalBound[0][backGingivalBound[0].Count / 2].DistanceTo(backGingivalBound[backGingivalBound.Count - 1][backGingivalBound[backGingivalBound.Count - 1].Count / 2]))
                {
                    List<List<NormalPoint>> temp = new List<List<NormalPoint>>();
                    temp.AddRange(frontGingivalBound);
                    frontGingivalBound.Clear();
                    frontGingivalBound.AddRange(backGingivalBound);
                    backGingivalBound.Clear();
                    backGingivalBound.AddRange(temp);
                }

                if (frontGingivalBound[0][0].DistanceTo(frontGingivalBound[1][0])<frontGingivalBound[0][frontGingivalBound[0].Count-1].DistanceTo(frontGingivalBound[1][0]))
                {
                    frontGingivalBound[0].Reverse();
                }
                for (int i = 1; i < frontGingivalBound.Count; i++)
                {
                    if (frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i-1][frontGingivalBound[i-1].Count-1])
                        >frontGingivalBound[i][frontGingivalBound[i].Count-1].DistanceTo(frontGingivalBound[i - 1][frontGingivalBound[i - 1].Count - 1]))
                    {
                        frontGingivalBound[i].Reverse();
                    }
                }

                if (backGingivalBound[0][0].DistanceTo(backGingivalBound[1][0])<backGingivalBound[0][backGingivalBound[0].Count-1].DistanceTo(backGingivalBound[1][0]))
                {
                    backGingivalBound[0].Reverse();
                }
                for (int i = 1; i < backGingivalBound.Count; i++)
                {
                    if (backGingivalBound[i][0].DistanceTo(backGingivalBound[i - 1][backGingivalBound[i - 1].Count - 1])
                        > backGingivalBound[i][backGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i - 1][backGingivalBound[i - 1].Count - 1]))
                    {
                        backGingivalBound[i].Reverse();
                    }
                }
                
                // rightSide[i] is tooth i's run facing i+1, and leftSide[i] is tooth i+1's run
                // facing i. A middle tooth therefore gets leftSide[i−1] as its right run and
                // rightSide[i] as its left run. The first and last teeth get their single run in
                // both lists as one shared object.
                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    if (i==0)
                    {
                        this.rightSideFaceBound.Add(rightSide[i]);
                        this.leftSideFaceBound.Add(rightSide[i]);
                    }
                    else if (i==frontGingivalBound.Count-1)
                    {
                        this.rightSideFaceBound.Add(leftSide[i-1]);
                        this.leftSideFaceBound.Add(leftSide[i-1]);
                    }
                    else
                    {
                        this.rightSideFaceBound.Add(leftSide[i - 1]);
                        this.leftSideFaceBound.Add(rightSide[i]);
                    }
                }
                // Ties the side runs to segment endpoints with the 0.8 reversal test, using the
                // same endpoint choice as the angular split.
                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    if (i==0)
                    {
                        if (this.rightSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][frontGingivalBound[i].Count - 1])>0.8)
                        {
                            this.rightSideFaceBound[i].Reverse();
                        }
                        this.rightSideFaceBound[i].Insert(0, frontGingivalBound[i][frontGingivalBound[i].Count - 1]);
                        this.rightSideFaceBound[i].Add(backGingivalBound[i][backGingivalBound[i].Count - 1]);
                    }
                    else if (i==frontGingivalBound.Count-1)
                    {
                        if (this.rightSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][0]) > 0.8)
                        {
                            this.rightSideFaceBound[i].Reverse();
                        }
                        this.rightSideFaceBound[i].Insert(0, frontGingivalBound[i][0]);
                        this.rightSideFaceBound[i].Add(backGingivalBound[i][0]);
                    }
                    else
                    {
                        if (this.rightSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][0]) > 0.8)
                        {
                            this.rightSideFaceBound[i].Reverse();
                        }
                        this.rightSideFaceBound[i].Insert(0, frontGingivalBound[i][0]);
                        this.rightSideFaceBound[i].Add(backGingivalBound[i][0]);
                        if (this.leftSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][frontGingivalBound[i].Count-1]) > 0.8)
                        {
                            this.leftSideFaceBound[i].Reverse();
                        }
                        this.leftSideFaceBound[i].Insert(0, frontGingivalBound[i][frontGingivalBound[i].Count-1]);
                        this.leftSideFaceBound[i].Add(backGingivalBound[i][backGingivalBound[i].Count-1]);
                    }
                }
                if (frontGingivalBound[frontGingivalBound.Count/2][frontGingivalBound[frontGingivalBound.Count/2].Count/2].Z>frontGingivalBound[frontGingivalBound.Count/2][0].Z)
                {
                    isZAxisPositive = true;
                }
                else
                {
                    isZAxisPositive = false;
                }

            }
            catch (Exception exp)
            {                
                throw exp;
            }
        }

        /// <summary>
        /// 将边界线分离，得到牙齿颈缘线和牙齿侧面边界线，
        /// 得到牙齿颈缘线和牙齿侧面边界线的法向信息
        /// </summary>
        public void GetSplitBoundaryByDistance()
        {
            try
            {
                // Distance split that takes as contact only the contiguous run of loop points
                // around the closest point pair between two neighbouring teeth. The outputs are
                // reset first. boundaries entries after the first are trimmed in place as the
                // pairs are processed, so repeated calls see trimmed loops.
                if (frontGingivalBound == null)
                {
                    frontGingivalBound = new List<List<NormalPoint>>();
                }
                else
                {
                    frontGingivalBound.Clear();
                }
                if (backGingivalBound == null)
                {
                    backGingivalBound = new List<List<NormalPoint>>();
                }
                else
                {
                    backGingivalBound.Clear();
                }
                if (rightSideFaceBound == null)
                {
                    rightSideFaceBound = new List<List<NormalPoint>>();
                }
                else
                {
                    rightSideFaceBound.Clear();
                }
                if (leftSideFaceBound == null)
                {
                    leftSideFaceBound = new List<List<NormalPoint>>();
                }
                else
                {
                    leftSideFaceBound.Clear();
                }
                //基础误差
                double baseTol = 1.3;
                double tol = 0;
                List<List<NormalPoint>> rightSide = new List<List<NormalPoint>>();
                List<List<NormalPoint>> leftSide = new List<List<NormalPoint>>();

                // Pairs are processed in tooth order. boundary2 is tooth i's loop, already trimmed
                // of its contact with tooth i−1 when i > 0, and boundary3 is tooth i+1's loop.
                // With fewer than two loops this loop never runs, the chains stay empty, and the
                // indexing after the checks throws ArgumentOutOfRangeException.
                for (int i = 0; i < boundaries.Count() - 1; i++)
                {
                    List<NormalPoint> boundary2 = boundaries[i];
                    List<NormalPoint> boundary3 = boundaries[i + 1];
                    tol = Double.MaxValue;
                    int row = -1;
                    int column = -1;
                    // Finds the closest point pair between the two loops; row and column are their
                    // indices and tol their distance. The cutoff is that distance plus 1.3.
                    for (int j = 0; j < boundary2.Count; j++)
                    {
                        for (int k = 0; k < boundary3.Count(); k++)
                        {
                            if (boundary2[j].DistanceTo(boundary3[k]) < tol)
                            {
                                tol = boundary2[j].DistanceTo(boundary3[k]);
                                row = j;
                                column = k;
                            }
                        }
                    }
                    double distol = baseTol + tol;
                    HashSet<NormalPoint> ts = new HashSet<NormalPoint>();
                    List<NormalPoint> ids = new List<NormalPoint>();
                    List<NormalPoint> gingivalBound = new List<NormalPoint>();
                    List<NormalPoint> backBound = new List<NormalPoint>();
                    // Grows tooth i's contact run from row, first backwards by inserting at the
                    // front, then forwards by appending, wrapping around the loop in both
                    // directions. A point joins while it lies within the cutoff of some point of
                    // tooth i+1. The ts check stops a walk that comes back to points already
                    // taken, so the walks end even when every point is close.
                    ids.Add(boundary2[row]);
                    ts.Add(boundary2[row]);
                    int forward = row - 1;
                    while (true)
                    {
                        // forward can reach −1 after the decrement; adding Count wraps it to the
                        // last index.
                        if (forward < 0)
                        {
                            forward += boundary2.Count;
                        }
                        bool isExist = false;
                        for (int j = 0; j < boundary3.Count; j++)
                        {
                            if (boundary2[forward].DistanceTo(boundary3[j]) < distol && !ts.Contains(boundary2[forward]))
                            {
                                isExist = true;
                                ids.Insert(0, boundary2[forward]);
                                ts.Add(boundary2[forward]);
                                break;
                            }
                        }
                        if (isExist == false)
                        {
                            break;
                        }
                        else
                        {
                            forward--;
                        }
                    }
                    forward = row + 1;
                    while (true)
                    {
                        if (forward == boundary2.Count)
                        {
                            forward -= boundary2.Count;
                        }
                        bool isExist = false;
                        for (int j = 0; j < boundary3.Count; j++)
                        {
                            if (boundary2[forward].DistanceTo(boundary3[j]) < distol && !ts.Contains(boundary2[forward]))
                            {
                                isExist = true;
                                ids.Add(boundary2[forward]);
                                ts.Add(boundary2[forward]);
                                break;
                            }
                        }
                        if (isExist == false)
                        {
                            break;
                        }
                        else
                        {
                            forward++;
                        }
                    }
                    // Points not in the contact run remain as tooth i's non-contact points, in
                    // loop order.
                    for (int j = 0; j < boundary2.Count; j++)
                    {
                       if (!ts.Contains(boundary2[j]))
                        {
                            gingivalBound.Add(boundary2[j]);
                        }
                    }
                    // The same two-way walk, starting from column with a fresh ts, builds tooth
                    // i+1's contact run facing tooth i.
                    ts = new HashSet<NormalPoint>();
                    List<NormalPoint> ids2 = new List<NormalPoint>();
                    List<NormalPoint> backBound2 = new List<NormalPoint>();
                    ids2.Add(boundary3[column]);
                    ts.Add(boundary3[column]);
                    forward = column - 1;
                    while (true)
                    {
                        if (forward < 0)
                        {
                            forward += boundary3.Count;
                        }
                        bool isExist = false;
                        for (int j = 0; j < boundary2.Count; j++)
                        {
                            if (boundary3[forward].DistanceTo(boundary2[j]) < distol && !ts.Contains(boundary3[forward]))
                            {
                                isExist = true;
                                ids2.Insert(0, boundary3[forward]);
                                ts.Add(boundary3[forward]);
                                break;
                            }
                        }
                        if (isExist == false)
                        {
                            break;
                        }
                        else
                        {
                            forward--;
                        }
                    }
                    forward = column + 1;
                    while (true)
                    {
                        if (forward == boundary3.Count)
                        {
                            forward -= boundary3.Count;
                        }
                        bool isExist = false;
                        for (int j = 0; j < boundary2.Count; j++)
                        {
                            if (boundary3[forward].DistanceTo(boundary2[j]) < distol && !ts.Contains(boundary3[forward]))
                            {                                
                                isExist = true;
                                ids2.Add(boundary3[forward]);
                                ts.Add(boundary3[forward]);
                                break;
                            }
                        }
                        if (isExist == false)
                        {
                            break;
                        }
                        else
                        {
                            forward++;
                        }
                    }
                    for (int j = 0; j < boundary3.Count; j++)
                    {
                        if (!ts.Contains(boundary3[j]))
                        {
                            backBound2.Add(boundary3[j]);
                        }
                    }
                    // Loop i+1 is replaced by its points outside that run. When it becomes
                    // boundary2 in the next pair, only its other contact remains to be found.
                    backBound.Clear();
                    backBound.AddRange(backBound2);
                    // boundary3 refers to this same list object, so ids2 and backBound2 are both
                    // built before it is cleared.
                    boundaries[i + 1].Clear();
                    boundaries[i + 1].AddRange(backBound);
                    

                    int change = 0;
                    List<NormalPoint> one = new List<NormalPoint>();
                    List<NormalPoint> two = new List<NormalPoint>();
                    // First tooth: one gap separates the ends of the remaining run. All gaps
                    // between consecutive points, including the closing gap from last back to
                    // first, are sorted, and the largest marks where the contact was cut. If the
                    // closing gap is that largest one, the list is already in run order and is
                    // halved. Otherwise the run is rotated to start after the first gap of that
                    // size. Example: gaps 0.3, 0.4 and a closing 2.5 mean no rotation.
                    if (i == 0)
                    {
                        List<double> dis = new List<double>();
                        for (int j = 0; j < gingivalBound.Count; j++)
                        {
                            // (j+1) % Count makes the last entry the closing gap from the final
                            // point back to the first.
                            dis.Add( gingivalBound[j].DistanceTo(gingivalBound[(j+1) % gingivalBound.Count]));
                        }
                        dis.Sort();
                        if (gingivalBound[0].DistanceTo(gingivalBound[gingivalBound.Count - 1]) >= dis[dis.Count-1])
                        {
                            for (int j = 0; j <= gingivalBound.Count / 2; j++)
                            {
                                one.Add(gingivalBound[j]);
                            }
                            frontGingivalBound.Add(one);
                            one = new List<NormalPoint>();
                            for (int j = gingivalBound.Count / 2; j < gingivalBound.Count; j++)
                            {
                                one.Add(gingivalBound[j]);
                            }
                            backGingivalBound.Add(one);
                        }
                        else
                        {
                            for (int j = 0; j < gingivalBound.Count() - 1; j++)
                            {
                                if (gingivalBound[j].DistanceTo(gingivalBound[j + 1]) >= dis[dis.Count - 1])
                                {
                                    change = j;
                                    break;
                                }
                            }
                            for (int j = change + 1; j < gingivalBound.Count; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            for (int j = 0; j <= change; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            for (int j = 0; j <= two.Count / 2; j++)
                            {
                                one.Add(two[j]);
                            }
                            frontGingivalBound.Add(one);
                            one = new List<NormalPoint>();
                            for (int j = two.Count / 2; j < two.Count; j++)
                            {
                                one.Add(two[j]);
                            }
                            backGingivalBound.Add(one);
                        }
                        // When this is the only pair, the second tooth is also the last tooth and
                        // is split by the same largest-gap rule.
                        if (i == boundaries.Count - 2)
                        {
                            change = 0;
                            one = new List<NormalPoint>();
                            two = new List<NormalPoint>();
                            dis = new List<double>();
                            for (int j = 0; j < boundaries[i + 1].Count; j++)
                            {
                                dis.Add(boundaries[i + 1][j].DistanceTo(boundaries[i + 1][(j + 1) % boundaries[i + 1].Count]));
                            }
                            dis.Sort();
                            if (boundaries[i + 1][0].DistanceTo(boundaries[i + 1][boundaries[i + 1].Count - 1]) >= dis[dis.Count - 1])
                            {
                                for (int j = 0; j <= boundaries[i + 1].Count / 2; j++)
                                {
                                    one.Add(boundaries[i + 1][j]);
                                }
                                frontGingivalBound.Add(one);
                                one = new List<NormalPoint>();
                                for (int j = boundaries[i + 1].Count / 2; j < boundaries[i + 1].Count; j++)
                                {
                                    one.Add(boundaries[i + 1][j]);
                                }
                                backGingivalBound.Add(one);
                            }
                            else
                            {
                                for (int j = 0; j < boundaries[i + 1].Count() - 1; j++)
                                {
                                    if (boundaries[i + 1][j].DistanceTo(boundaries[i + 1][j + 1]) >= dis[dis.Count - 1])
                                    {
                                        change = j;
                                        break;
                                    }
                                }
                                for (int j = change + 1; j < boundaries[i + 1].Count; j++)
                                {
                                    two.Add(boundaries[i + 1][j]);
                                }
                                for (int j = 0; j <= change; j++)
                                {
                                    two.Add(boundaries[i + 1][j]);
                                }
                                for (int j = 0; j <= two.Count / 2; j++)
                                {
                                    one.Add(two[j]);
                                }
                                frontGingivalBound.Add(one);
                                one = new List<NormalPoint>();
                                for (int j = two.Count / 2; j < two.Count; j++)
                                {
                                    one.Add(two[j]);
                                }
                                backGingivalBound.Add(one);
                            }
                        }

                    }
                    else
                    {
                        // Middle tooth: two contacts were removed, so the two largest gaps
                        // separate the remaining runs. dis[Count−2] is the second largest gap, and
                        // any gap at least that size counts as a cut. If the closing gap is one of
                        // the cuts, neither run wraps, and the first interior cut divides them:
                        // 0..change is front and the rest is back.
                        int count = 0;
                        List<double> dis = new List<double>();
                        for (int j = 0; j < gingivalBound.Count; j++)
                        {
                            dis.Add(gingivalBound[j].DistanceTo(gingivalBound[(j + 1)% gingivalBound.Count]));
                        }
                        dis.Sort();
                        if (gingivalBound[0].DistanceTo(gingivalBound[gingivalBound.Count - 1]) >= dis[dis.Count - 2])
                        {
                            for (int j = 0; j < gingivalBound.Count() - 1; j++)
                            {
                                if (gingivalBound[j].DistanceTo(gingivalBound[j + 1]) >= dis[dis.Count - 2])
                                {
                                    change = j;
                                    break;
                                }
                            }
                            for (int j = 0; j <= change; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            // A part with fewer than two points, or with a step over 2 inside it,
                            // counts as a sorting failure. Its points go to errorBoundPoints, and
                            // BoundSortError carries the label of tooth_'s i-th key.
                            if (two.Count < 2)
                            {
                                foreach (var item in two)
                                {
                                    if (!errorBoundPoints.ContainsKey(item.Point))
                                    {
                                        errorBoundPoints.Add(item.Point, 0);
                                    }
                                }
                                throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                            }
                            for (int j = 0; j < two.Count() - 1; j++)
                            {
                                // Only the points on one side of the step are reported. Example: 6
                                // points with a step at j = 4, past 6/2 = 3, report point 5; a
                                // step at j = 1 reports point 0.
                                if (two[j].DistanceTo(two[j + 1]) > 2)
                                {
                                    if (j > two.Count / 2)
                                    {
                                        for (int k = j + 1; k < two.Count(); k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int k = 0; k < j; k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }
                                    }
                                    throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                                }
                            }
                            // The checked first part is stored as front and the second part as
                            // back; the chain-level swaps below may still exchange them.
                            frontGingivalBound.Add(two);
                            two = new List<NormalPoint>();
                            for (int j = change + 1; j < gingivalBound.Count; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            if (two.Count < 2)
                            {
                                foreach (var item in two)
                                {
                                    if (!errorBoundPoints.ContainsKey(item.Point))
                                    {
                                        errorBoundPoints.Add(item.Point, 0);
                                    }
                                }
                                throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                            }
                            for (int j = 0; j < two.Count() - 1; j++)
                            {
                                if (two[j].DistanceTo(two[j + 1]) > 2)
                                {
                                    if (j > two.Count / 2)
                                    {
                                        for (int k = j + 1; k < two.Count(); k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int k = 0; k < j; k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }
                                    }
                                    throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                                }
                            }
                            backGingivalBound.Add(two);

                        }
                        else
                        {
                            // Both cuts are inside the list. The loop leaves count at the first
                            // cut and change at the second. The wrapped run change+1..end followed
                            // by 0..count becomes front, and count+1..change becomes back.
                            // Example: 12 points with cuts after 3 and 8 give 9,10,11,0,1,2,3 and
                            // 4,5,6,7,8.
                            int count2 = 0;
                            for (int j = 0; j < gingivalBound.Count() - 1; j++)
                            {
                                if (gingivalBound[j].DistanceTo(gingivalBound[j + 1]) >= dis[dis.Count - 2])
                                {
                                    change = j;
                                    count2++;
                                }
                                if (count2 == 2)
                                {
                                    break;
                                }
                                else
                                {
                                    count = change;
                                }
                            }
                            for (int j = change + 1; j < gingivalBound.Count; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            for (int j = 0; j <= count; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            if (two.Count < 2)
                            {
                                foreach (var item in two)
                                {
                                    if (!errorBoundPoints.ContainsKey(item.Point))
                                    {
                                        errorBoundPoints.Add(item.Point, 0);
                                    }
                                }
                                throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                            }
                            for (int j = 0; j < two.Count() - 1; j++)
                            {
                                if (two[j].DistanceTo(two[j + 1]) > 2)
                                {
                                    if (j > two.Count / 2)
                                    {
                                        for (int k = j + 1; k < two.Count(); k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int k = 0; k < j; k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }

                                    }
                                    throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                                }
                            }
                            frontGingivalBound.Add(two);
                            two = new List<NormalPoint>();
                            for (int j = count + 1; j <= change; j++)
                            {
                                two.Add(gingivalBound[j]);
                            }
                            if (two.Count < 2)
                            {
                                foreach (var item in two)
                                {
                                    if (!errorBoundPoints.ContainsKey(item.Point))
                                    {
                                        errorBoundPoints.Add(item.Point, 0);
                                    }
                                }
                                throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                            }
                            for (int j = 0; j < two.Count() - 1; j++)
                            {
                                if (two[j].DistanceTo(two[j + 1]) > 2)
                                {
                                    if (j > two.Count / 2)
                                    {
                                        for (int k = j + 1; k < two.Count(); k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int k = 0; k < j; k++)
                                        {
                                            if (!errorBoundPoints.ContainsKey(two[k].Point))
                                            {
                                                errorBoundPoints.Add(two[k].Point, 0);
                                            }
                                        }

                                    }
                                    throw new KnownException(KnownExceptionType.BoundSortError, GetToothNum(tooth_.Keys.ElementAt(i).ToString()), errorBoundPoints);
                                }
                            }

                            backGingivalBound.Add(two);
                        }
                        // After the last pair, the last tooth, trimmed only of its contact with
                        // tooth i, is split by the single largest-gap rule, like the first tooth.
                        if (i == boundaries.Count - 2)
                        {
                            change = 0;
                            one = new List<NormalPoint>();
                            two = new List<NormalPoint>();
                            dis = new List<double>();
                            for (int j = 0; j < boundaries[i + 1].Count; j++)
                            {
                                dis.Add(boundaries[i + 1][j].DistanceTo(boundaries[i + 1][(j+1) % boundaries[i + 1].Count]));
                            }
                            dis.Sort();
                            if (boundaries[i + 1][0].DistanceTo(boundaries[i + 1][boundaries[i + 1].Count - 1]) >= dis[dis.Count - 1])
                            {
                                for (int j = 0; j <= boundaries[i + 1].Count / 2; j++)
                                {
                                    one.Add(boundaries[i + 1][j]);
                                }
                                frontGingivalBound.Add(one);
                                one = new List<NormalPoint>();
                                for (int j = boundaries[i + 1].Count / 2; j < boundaries[i + 1].Count; j++)
                                {
                                    one.Add(boundaries[i + 1][j]);
                                }
                                backGingivalBound.Add(one);
                            }
                            else
                            {
                                for (int j = 0; j < boundaries[i + 1].Count() - 1; j++)
                                {
                                    if (boundaries[i + 1][j].DistanceTo(boundaries[i + 1][j + 1]) >= dis[dis.Count - 1])
                                    {
                                        change = j;
                                        break;
                                    }
                                }
                                for (int j = change + 1; j < boundaries[i + 1].Count; j++)
                                {
                                    two.Add(boundaries[i + 1][j]);
                                }
                                for (int j = 0; j <= change; j++)
                                {
                                    two.Add(boundaries[i + 1][j]);
                                }
                                for (int j = 0; j <= two.Count / 2; j++)
                                {
                                    one.Add(two[j]);
                                }
                                frontGingivalBound.Add(one);
                                one = new List<NormalPoint>();
                                for (int j = two.Count / 2; j < two.Count; j++)
                                {
                                    one.Add(two[j]);
                                }
                                backGingivalBound.Add(one);
                            }
                        }
                    }                  
                    // ids is tooth i's run facing tooth i+1, and ids2 is tooth i+1's run facing
                    // tooth i.
                    rightSide.Add(ids);
                    leftSide.Add(ids2);
                }
                if (frontGingivalBound.Count != backGingivalBound.Count)
                {
                    throw new KnownException(KnownExceptionType.BoundSplitError);
                }
                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    if (frontGingivalBound[i].Count == 0 || backGingivalBound[i].Count == 0)
                    {
                        throw new KnownException(KnownExceptionType.BoundSplitError);
                    }
                }
                // From here on, the front-chain repair, whole-chain swap and orientation match the
                // other two split methods.
                for (int i = 0; i < frontGingivalBound.Count - 1; i++)
                {
                    List<NormalPoint> temp = new List<NormalPoint>();
                    double[] dis = new double[8];
                    dis[0] = frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i + 1][0]);
                    dis[1] = frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i + 1][frontGingivalBound[i + 1].Count - 1]);
                    dis[2] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i + 1][0]);
                    dis[3] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i + 1][frontGingivalBound[i + 1].Count - 1]);
                    dis[4] = frontGingivalBound[i][0].DistanceTo(backGingivalBound[i + 1][0]);
                    dis[5] = frontGingivalBound[i][0].DistanceTo(backGingivalBound[i + 1][backGingivalBound[i + 1].Count - 1]);
                    dis[6] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i + 1][0]);
                    dis[7] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i + 1][backGingivalBound[i + 1].Count - 1]);
                    double temDis = Double.MaxValue;
                    int index = -1;
                    for (int j = 0; j < 8; j++)
                    {
                        if (dis[j] < temDis)
                        {
                            temDis = dis[j];
                            index = j;
                        }
                    }
                    if (index != 0 && index != 1 && index != 2 && index != 3)
                    {
                        temp.AddRange(frontGingivalBound[i + 1]);
                        frontGingivalBound[i + 1].Clear();
                        frontGingivalBound[i + 1].AddRange(backGingivalBound[i + 1]);
                        backGingivalBound[i + 1].Clear();
                        backGingivalBound[i + 1].AddRange(temp);
                    }
                }
                if (frontGingivalBound[0][frontGingivalBound[0].Count / 2].DistanceTo(frontGingivalBound[frontGingivalBound.Count - 1][frontGingivalBound[frontGingivalBound.Count - 1].Count / 2])
                    < backGingivalBound[0][backGingivalBound[0].Count / 2].DistanceTo(backGingivalBound[backGingivalBound.Count - 1][backGingivalBound[backGingivalBound.Count - 1].Count / 2]))
                {
                    List<List<NormalPoint>> temp = new List<List<NormalPoint>>();
                    temp.AddRange(frontGingivalBound);
                    frontGingivalBound.Clear();
                    frontGingivalBound.AddRange(backGingivalBound);
                    backGingivalBound.Clear();
                    backGingivalBound.AddRange(temp);
                }

                if (frontGingivalBound[0][0].DistanceTo(frontGingivalBound[1][0]) < frontGingivalBound[0][frontGingivalBound[0].Count - 1].DistanceTo(frontGingivalBound[1][0]))
                {
                    frontGingivalBound[0].Reverse();
                }
                for (int i = 1; i < frontGingivalBound.Count; i++)
                {
                    if (frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i - 1][frontGingivalBound[i - 1].Count - 1])
                        > frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i - 1][frontGingivalBound[i - 1].Count - 1]))
                    {
                        frontGingivalBound[i].Reverse();
                    }
                }

                if (backGingivalBound[0][0].DistanceTo(backGingivalBound[1][0]) < backGingivalBound[0][backGingivalBound[0].Count - 1].DistanceTo(backGingivalBound[1][0]))
                {
                    backGingivalBound[0].Reverse();
                }
                for (int i = 1; i < backGingivalBound.Count; i++)
                {
                    if (backGingivalBound[i][0].DistanceTo(backGingivalBound[i - 1][backGingivalBound[i - 1].Count - 1])
                        > backGingivalBound[i][backGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i - 1][backGingivalBound[i - 1].Count - 1]))
                    {
                        backGingivalBound[i].Reverse();
                    }
                }
                /************分离侧面边界************/
                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    // Side runs are copied into fresh lists, so in this method the right and left
                    // entries never share an object. Middle teeth get the run facing the previous
                    // tooth on the right and the run facing the next tooth on the left.
                    List<NormalPoint> temp = new List<NormalPoint>();
                    List<NormalPoint> temp2 = new List<NormalPoint>();
                    if (i == 0)
                    {
                        foreach (var item in rightSide[i])
                        {
                            temp.Add(item);
                            temp2.Add(item);
                        }
                        this.rightSideFaceBound.Add(temp);
                        this.leftSideFaceBound.Add(temp2);
                    }
                    else if (i == frontGingivalBound.Count - 1)
                    {
                        foreach (var item in leftSide[i - 1])
                        {
                            temp.Add(item);
                            temp2.Add(item);
                        }
                        this.rightSideFaceBound.Add(temp);
                        this.leftSideFaceBound.Add(temp2);
                    }
                    else
                    {
                        foreach (var item in leftSide[i - 1])
                        {
                            temp.Add(item);
                        }
                        foreach (var item in rightSide[i])
                        {
                            temp2.Add(item);
                        }
                        this.rightSideFaceBound.Add(temp);
                        this.leftSideFaceBound.Add(temp2);
                    }
                }
                // Closes each side run with segment endpoints. For every tooth except the last,
                // each end of the left run gets whichever of the four ends of this tooth's front
                // and back segments lies nearest it. For every tooth except the first, the right
                // run is treated the same way. The runs themselves are never reversed here.
                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    List<NormalPoint> fgb = frontGingivalBound[i];
                    List<NormalPoint> bgb = backGingivalBound[i];
                    List<double> dis = new List<double>();
                    // pts maps a distance back to the endpoint it was measured to; when two
                    // distances are exactly equal, the endpoint added first is kept. The smallest
                    // sorted distance selects the winner. Example: distances 0.2, 1.5, 3.0 and 0.9
                    // insert the endpoint that lies 0.2 away.
                    Dictionary<double, NormalPoint> pts = new Dictionary<double, NormalPoint>();
                    if (i!=frontGingivalBound.Count-1)
                    {
                        dis.Add(leftSideFaceBound[i][0].DistanceTo(fgb[0]));
                        if (!pts.ContainsKey(leftSideFaceBound[i][0].DistanceTo(fgb[0])))
                        {
                            pts.Add(leftSideFaceBound[i][0].DistanceTo(fgb[0]), fgb[0]);
                        }
                        dis.Add(leftSideFaceBound[i][0].DistanceTo(fgb[fgb.Count-1]));
                        if (!pts.ContainsKey(leftSideFaceBound[i][0].DistanceTo(fgb[fgb.Count - 1])))
                        {
                            pts.Add(leftSideFaceBound[i][0].DistanceTo(fgb[fgb.Count - 1]), fgb[fgb.Count - 1]);
                        }
                        dis.Add(leftSideFaceBound[i][0].DistanceTo(bgb[0]));
                        if (!pts.ContainsKey(leftSideFaceBound[i][0].DistanceTo(bgb[0])))
                        {
                            pts.Add(leftSideFaceBound[i][0].DistanceTo(bgb[0]), bgb[0]);
                        }
                        dis.Add(leftSideFaceBound[i][0].DistanceTo(bgb[bgb.Count - 1]));
                        if (!pts.ContainsKey(leftSideFaceBound[i][0].DistanceTo(bgb[bgb.Count - 1])))
                        {
                            pts.Add(leftSideFaceBound[i][0].DistanceTo(bgb[bgb.Count - 1]), bgb[bgb.Count - 1]);
                        }
                        dis.Sort();
                        leftSideFaceBound[i].Insert(0, pts[dis[0]]);
                        dis.Clear();
                        pts.Clear();
                        // The far end is measured after the insert at index 0, which leaves the
                        // last point unchanged, so it still refers to the run's original end.
                        dis.Add(leftSideFaceBound[i][leftSideFaceBound[i].Count-1].DistanceTo(fgb[0]));
                        if (!pts.ContainsKey(leftSideFaceBound[i][leftSideFaceBound[i].Count-1].DistanceTo(fgb[0])))
                        {
                            pts.Add(leftSideFaceBound[i][leftSideFaceBound[i].Count - 1].DistanceTo(fgb[0]), fgb[0]);
                        }
                        dis.Add(leftSideFaceBound[i][leftSideFaceBound[i].Count-1].DistanceTo(fgb[fgb.Count - 1]));
                        if (!pts.ContainsKey(leftSideFaceBound[i][leftSideFaceBound[i].Count-1].DistanceTo(fgb[fgb.Count - 1])))
                        {
                            pts.Add(leftSideFaceBound[i][leftSideFaceBound[i].Count - 1].DistanceTo(fgb[fgb.Count - 1]), fgb[fgb.Count - 1]);
                        }
                        dis.Add(leftSideFaceBound[i][leftSideFaceBound[i].Count - 1].DistanceTo(bgb[0]));
                        if (!pts.ContainsKey(leftSideFaceBound[i][leftSideFaceBound[i].Count - 1].DistanceTo(bgb[0])))
                        {
                            pts.Add(leftSideFaceBound[i][leftSideFaceBound[i].Count - 1].DistanceTo(bgb[0]), bgb[0]);
                        }
                        dis.Add(leftSideFaceBound[i][leftSideFaceBound[i].Count - 1].DistanceTo(bgb[bgb.Count - 1]));
                        if (!pts.ContainsKey(leftSideFaceBound[i][leftSideFaceBound[i].Count - 1].DistanceTo(bgb[bgb.Count - 1])))
                        {
                            pts.Add(leftSideFaceBound[i][leftSideFaceBound[i].Count - 1].DistanceTo(bgb[bgb.Count - 1]), bgb[bgb.Count - 1]);
                        }
                        dis.Sort();
                        leftSideFaceBound[i].Add(pts[dis[0]]);
                    }
                    if (i!=0)
                    {
                        dis.Clear();
                        pts.Clear();
                        dis.Add(rightSideFaceBound[i][0].DistanceTo(fgb[0]));
                        if (!pts.ContainsKey(rightSideFaceBound[i][0].DistanceTo(fgb[0])))
                        {
                            pts.Add(rightSideFaceBound[i][0].DistanceTo(fgb[0]), fgb[0]);
                        }
                        dis.Add(rightSideFaceBound[i][0].DistanceTo(fgb[fgb.Count - 1]));
                        if (!pts.ContainsKey(rightSideFaceBound[i][0].DistanceTo(fgb[fgb.Count - 1])))
                        {
                            pts.Add(rightSideFaceBound[i][0].DistanceTo(fgb[fgb.Count - 1]), fgb[fgb.Count - 1]);
                        }
                        dis.Add(rightSideFaceBound[i][0].DistanceTo(bgb[0]));
                        if (!pts.ContainsKey(rightSideFaceBound[i][0].DistanceTo(bgb[0])))
                        {
                            pts.Add(rightSideFaceBound[i][0].DistanceTo(bgb[0]), bgb[0]);
                        }
                        dis.Add(rightSideFaceBound[i][0].DistanceTo(bgb[bgb.Count - 1]));
                        if (!pts.ContainsKey(rightSideFaceBound[i][0].DistanceTo(bgb[bgb.Count - 1])))
                        {
                            pts.Add(rightSideFaceBound[i][0].DistanceTo(bgb[bgb.Count - 1]), bgb[bgb.Count - 1]);
                        }
                        dis.Sort();
                        rightSideFaceBound[i].Insert(0, pts[dis[0]]);
                        dis.Clear();
                        pts.Clear();
                        dis.Add(rightSideFaceBound[i][rightSideFaceBound[i].Count - 1].DistanceTo(fgb[0]));
                        if (!pts.ContainsKey(rightSideFaceBound[i][rightSideFaceBound[i].Count - 1].DistanceTo(fgb[0])))
                        {
                            pts.Add(rightSideFaceBound[i][rightSideFaceBound[i].Count - 1].DistanceTo(fgb[0]), fgb[0]);
                        }
                        dis.Add(rightSideFaceBound[i][rightSideFaceBound[i].Count - 1].DistanceTo(fgb[fgb.Count - 1]));
                        if (!pts.ContainsKey(rightSideFaceBound[i][rightSideFaceBound[i].Count - 1].DistanceTo(fgb[fgb.Count - 1])))
                        {
                            pts.Add(rightSideFaceBound[i][rightSideFaceBound[i].Count - 1].DistanceTo(fgb[fgb.Count - 1]), fgb[fgb.Count - 1]);
                        }
                        dis.Add(rightSideFaceBound[i][rightSideFaceBound[i].Count - 1].DistanceTo(bgb[0]));
                        if (!pts.ContainsKey(rightSideFaceBound[i][rightSideFaceBound[i].Count - 1].DistanceTo(bgb[0])))
                        {
                            pts.Add(rightSideFaceBound[i][rightSideFaceBound[i].Count - 1].DistanceTo(bgb[0]), bgb[0]);
                        }
                        dis.Add(rightSideFaceBound[i][rightSideFaceBound[i].Count - 1].DistanceTo(bgb[bgb.Count - 1]));
                        if (!pts.ContainsKey(rightSideFaceBound[i][rightSideFaceBound[i].Count - 1].DistanceTo(bgb[bgb.Count - 1])))
                        {
                            pts.Add(rightSideFaceBound[i][rightSideFaceBound[i].Count - 1].DistanceTo(bgb[bgb.Count - 1]), bgb[bgb.Count - 1]);
                        }
                        dis.Sort();
                        rightSideFaceBound[i].Add(pts[dis[0]]);
                    }                    
                }
                // The same Z test as in the other splits, taken on the middle tooth's front
                // segment after all reordering.
                if (frontGingivalBound[frontGingivalBound.Count / 2][frontGingivalBound[frontGingivalBound.Count / 2].Count / 2].Z > frontGingivalBound[frontGingivalBound.Count / 2][0].Z)
                {
                    isZAxisPositive = true;
                }
                else
                {
                    isZAxisPositive = false;
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 使用Delaunay方法剖分hole，得到生成面片
        /// </summary>
        /// <returns>生成面片</returns>
        public Mesh GenMidGum(List<Point3D> points1,List<Point3D> points2, Point3D center)
        {
            try
            {
                // Builds a closed ring from two point chains, fills the two gaps between them with
                // evenly spaced points, and triangulates the ring with Triangulation.GetherRepair.
                // points2 may be reversed in place, which changes the caller's list.
                List<Point3D> meshPoints = new List<Point3D>();                
                // The four end-to-end distances decide the orientation. When the nearest ends are
                // start-start (0) or end-end (3), points2 is reversed, so that points1's end faces
                // points2's start and points2's end faces points1's start.
                double[] tol = new double[] { points1[0].DistanceTo(points2[0]), points1[0].DistanceTo(points2[points2.Count - 1]), points1[points1.Count - 1].DistanceTo(points2[0]), points1[points1.Count - 1].DistanceTo(points2[points2.Count - 1]) };
                double minTol = Double.MaxValue;
                int index = -1;
                for (int i = 0; i < 4; i++)
                {
                    if (minTol>tol[i])
                    {
                        minTol = tol[i];
                        index = i;
                    }
                }
                if (index==0||index==3)
                {
                    points2.Reverse();
                }
                // avgDis is the mean segment length over both chains: total length divided by (n1
                // − 1) + (n2 − 1) segments. Example: chains of 4 and 3 points whose segments are
                // all 0.5 give 2.5 / 5 = 0.5.
                double avgDis = 0;
                for (int i = 0; i < points1.Count-1; i++)
                {
                    avgDis += points1[i].DistanceTo(points1[i + 1]);
                }
                for (int i = 0; i < points2.Count-1; i++)
                {
                    avgDis += points2[i].DistanceTo(points2[i + 1]);
                }
                avgDis /= (points1.Count +points2.Count- 2);
                // Fills the gap with floor(gap / avgDis) points spaced avgDis along the straight
                // line from points1's end. Example: a 2.5 gap with avgDis 0.8 gives 3 points, at
                // 0.8, 1.6 and 2.4; the last step to points2[0] is then shorter than avgDis.
                int cnt = (int)Math.Floor(points1[points1.Count - 1].DistanceTo(points2[0]) / avgDis);
                Vector3D vec = new Vector3D(points1[points1.Count - 1], points2[0]);
                vec.Normalize();
                meshPoints.AddRange(points1);
                for (int i = 1; i <= cnt; i++)
                {
                    meshPoints.Add(points1[points1.Count - 1] + i * vec * avgDis);
                }
                // The second gap, from points2's end back to points1's start, is filled the same
                // way and closes the ring.
                cnt = (int)Math.Floor(points2[points2.Count - 1].DistanceTo(points1[0]) / avgDis);
                vec = new Vector3D(points2[points2.Count - 1], points1[0]);
                vec.Normalize();
                meshPoints.AddRange(points2);
                for (int i = 1; i <= cnt; i++)
                {
                    meshPoints.Add(points2[points2.Count - 1] + i * vec * avgDis);
                }
                // The ring goes to GetherRepair in order: points1, the first fill, points2, then
                // the second fill, with 10 as the second argument.
                return Triangulation.GetherRepair(meshPoints,10);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Maps the two-digit keys "01" to "32" onto labels in four groups of eight. In the first
        /// and third groups the second digit counts down from 8 to 1; in the second and fourth it
        /// counts up from 1 to 8. Example: "09" gives "2.1" and "17" gives "3.8". Any other key,
        /// including unpadded ones such as "1", returns string.Empty.
        /// </summary>
        private string GetToothNum(string key)
        {
            switch (key)
            {
                case "01":
                    return "1.8";
                case "02":
                    return "1.7";
                case "03":
                    return "1.6";
                case "04":
                    return "1.5";
                case "05":
                    return "1.4";
                case "06":
                    return "1.3";
                case "07":
                    return "1.2";
                case "08":
                    return "1.1";
                case "09":
                    return "2.1";
                case "10":
                    return "2.2";
                case "11":
                    return "2.3";
                case "12":
                    return "2.4";
                case "13":
                    return "2.5";
                case "14":
                    return "2.6";
                case "15":
                    return "2.7";
                case "16":
                    return "2.8";
                case "17":
                    return "3.8";
                case "18":
                    return "3.7";
                case "19":
                    return "3.6";
                case "20":
                    return "3.5";
                case "21":
                    return "3.4";
                case "22":
                    return "3.3";
                case "23":
                    return "3.2";
                case "24":
                    return "3.1";
                case "25":
                    return "4.1";
                case "26":
                    return "4.2";
                case "27":
                    return "4.3";
                case "28":
                    return "4.4";
                case "29":
                    return "4.5";
                case "30":
                    return "4.6";
                case "31":
                    return "4.7";
                case "32":
                    return "4.8";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 重设边界
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="newTooth"></param>
        public void ResetBoundaries(ComputableMesh cmesh, List<ComputableMesh> newTooth)
        {
            try
            {
                // Rebuilds bounds. Each new tooth's boundary points from GetBoundaryPoints are
                // looked up among cmesh's vertex positions and replaced by the vertex index. When
                // several vertices share a position, the first index wins. A boundary point with
                // no matching vertex is skipped, so a list can be shorter than the tooth's
                // boundary, or empty.
                Dictionary<Point3D, int> dic = new Dictionary<Point3D, int>();
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    if (!dic.ContainsKey(cmesh.Vertices[i]))
                    {
                        dic.Add(cmesh.Vertices[i], i);
                    }
                }
                bounds.Clear();
                for (int i = 0; i < newTooth.Count; i++)
                {
                    List<int> boundary = new List<int>();
                    List<Point3D> bpoints = newTooth[i].GetBoundaryPoints();
                    for (int j = 0; j < bpoints.Count; j++)
                    {
                        // The lookup uses Point3D as the dictionary key, so a match needs the key
                        // comparison to treat the two positions as equal; this overload applies no
                        // distance tolerance.
                        if (dic.ContainsKey(bpoints[j]))
                        {
                            boundary.Add(dic[bpoints[j]]);
                        }
                    }
                    bounds.Add(boundary);
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 重设边界
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="newTooth"></param>
        /// <param name="tol">误差</param>
        public void ResetBoundaries(ComputableMesh cmesh, List<ComputableMesh> newTooth, double tol)
        {
            try
            {
                // Works like the overload without tol, except that both the combined mesh's
                // vertices and the boundary points are keyed through
                // GeometryAlgorithm.NormalizePointDouble with the same tol. Points match when that
                // function maps them to the same key. The vertex is copied into a new Point3D
                // first, so the mesh's own vertex object is never passed to that function.
                Dictionary<Point3D, int> dic = new Dictionary<Point3D, int>();
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    Point3D temppoint = GeometryAlgorithm.NormalizePointDouble(new Point3D(cmesh.Vertices[i].X, cmesh.Vertices[i].Y, cmesh.Vertices[i].Z), tol);
                    if (!dic.ContainsKey(temppoint))
                    {
                        dic.Add(temppoint, i);
                    }
                }
                bounds.Clear();
                for (int i = 0; i < newTooth.Count; i++)
                {
                    List<int> boundary = new List<int>();
                    List<Point3D> bpoints = newTooth[i].GetBoundaryPoints();
                    for (int j = 0; j < bpoints.Count; j++)
                    {
                        Point3D temppoint = GeometryAlgorithm.NormalizePointDouble(bpoints[j], tol);
                        if (dic.ContainsKey(temppoint))
                        {
                            boundary.Add(dic[temppoint]);
                        }
                    }
                    bounds.Add(boundary);
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 使用Delaunay方法剖分hole，得到生成面片
        /// </summary>
        /// <returns>生成面片</returns>
        public Mesh GenMidGum(List<Point3D> points1, List<Point3D> points2, List<Point3D> points3,List<Point3D> points4,double ratio,out List<Point3D> loopBound)
        {
            try
            {
                // Assembles a loop from four chains: points1, one connector, points2, then the
                // other connector. It triangulates that loop with Triangulation.GetherRepair using
                // ratio, and also returns the loop through loopBound. points2, points3 and points4
                // may be reversed in place, which changes the caller's lists.
                loopBound = new List<Point3D>();                                
                #region 重排第一条边
                // points2 is oriented against points1 by the same nearest-ends rule as the
                // two-chain overload, so afterwards it starts near points1's end.
                double[] firTol = new double[] { points1[0].DistanceTo(points2[0]), points1[0].DistanceTo(points2[points2.Count - 1]), points1[points1.Count - 1].DistanceTo(points2[0]), points1[points1.Count - 1].DistanceTo(points2[points2.Count - 1]) };
                double minTol = Double.MaxValue;
                int index = -1;
                for (int i = 0; i < 4; i++)
                {
                    if (minTol > firTol[i])
                    {
                        minTol = firTol[i];
                        index = i;
                    }
                }
                if (index == 0 || index == 3)
                {
                    points2.Reverse();
                }
                #endregion
                //p1对应p3 p2 p4
                loopBound.AddRange(points1);
                // Whichever end of points3 or points4 lies nearest points1's last point decides
                // which connector follows points1 and in which direction. Entries 0 and 1 are
                // points3's start and end; entries 2 and 3 are points4's start and end. The chosen
                // connector is reversed if needed so it starts at that nearest end. The other
                // connector goes after points2, reversed in cases 0 and 2 and unchanged in cases 1
                // and 3.
                double[] seTol = new double[]{points1[points1.Count-1].DistanceTo(points3[0]),points1[points1.Count-1].DistanceTo(points3[points3.Count-1])
                ,points1[points1.Count-1].DistanceTo(points4[0]),points1[points1.Count-1].DistanceTo(points4[points4.Count-1])};
                minTol = Double.MaxValue;
                index = -1;
                for (int i = 0; i < 4; i++)
                {
                    if (minTol>seTol[i])
                    {
                        minTol = seTol[i];
                        index = i;
                    }
                }
                switch (index)
                {
                    case 0:
                        loopBound.AddRange(points3);
                        loopBound.AddRange(points2);
                        points4.Reverse();
                        loopBound.AddRange(points4);
                        break;
                    case 1:
                        points3.Reverse();
                        loopBound.AddRange(points3);
                        loopBound.AddRange(points2);
                        loopBound.AddRange(points4);
                        break;
                    case 2:
                        loopBound.AddRange(points4);
                        loopBound.AddRange(points2);
                        points3.Reverse();
                        loopBound.AddRange(points3);
                        break;
                    case 3:
                        points4.Reverse();
                        loopBound.AddRange(points4);
                        loopBound.AddRange(points2);
                        loopBound.AddRange(points3);
                        break;
                    default:
                        break;
                }

                // Example: if points4's end lies 0.1 from points1's end and every other end is
                // farther, index 3 applies and the loop is points1, reversed points4, points2,
                // points3. The loop is passed without repeating its first point at the end.
                return Triangulation.GetherRepair(loopBound, ratio);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
    }
}
