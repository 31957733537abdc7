/*
 * Wraps a triangle mesh with per-vertex numeric properties and with adjacency and geometry data
 * that mesh algorithms can query. The constructor copies the input mesh and builds
 * vertex-to-triangle and vertex-to-vertex lists right away. The public getters for triangle
 * normals, boundary loops, point-to-triangle and edge-to-triangle maps, vertex normals and local
 * axes each compute their cache on first access. Vertex normals build on triangle normals and the
 * point-to-triangle map, and local axes build on neighbourhood queries over that map. Smoothing
 * moves vertices and clears only the normal and axis caches, since boundaries and adjacency depend
 * on connectivity alone. Static helpers read and write a tab-separated format, merge meshes by
 * welding equal points, and build a patch mesh that fills a hole from a boundary polyline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.IO;
using devDept.Graphics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using cymeTo.Core.ExtException;
using MathNet.Numerics.LinearAlgebra.Double.Factorization;
using cymeTo.Core;

namespace cymeTo.Outsource.MeshAlgorithm
{
    /// <summary>
    /// 封装携带属性的网格,进行可计算的网格
    /// </summary>
    public class ComputableMesh
    {
        //封装的基本网格
        private Mesh mesh;
        /// <summary>
        /// 基本网格
        /// </summary>
        public Mesh Mesh
        {
            get { return mesh; }
        }
        /// <summary>
        /// 唯一标识
        /// </summary>
        public String Key
        {
            get;
            set;
        }
        /// <summary>
        /// 点
        /// </summary>
        public Point3D[] Vertices
        {
            get { return mesh.Vertices; }
        }
        /// <summary>
        /// 三角形
        /// </summary>
        public IndexTriangle[] Triangles
        {
            get { return mesh.Triangles; }
        }
        //每个三角形的法向量
        private Vector3D[] normalOfTriangle;
        /// <summary>
        /// 三角形法向量
        /// </summary>
        public Vector3D[] NormalsOfTriangle
        {
            get
            {
                // Null means not yet computed; Smooth and SmoothBoundary reset it to null, so the
                // next read recomputes it from the moved vertices.
                if (normalOfTriangle == null)
                {
                    this.CalcNormalOfTriangle();
                }
                return normalOfTriangle;
            }
        }
        /// <summary>
        /// 边界，按从大到小排序（决定孔的大小）
        /// </summary>
        private List<List<int>> boundaries;
        /// <summary>
        /// 最大边界边界
        /// </summary>
        public int[] Bound
        {
            get
            {
                // CalcBound leaves the loops sorted by vertex count, longest first, so index 0 is
                // the loop with the most vertices. A mesh with no boundary edges gets an empty
                // array.
                if (boundaries == null)
                {
                    this.CalcBound();
                }
                if (boundaries.Count > 0)
                {
                    return boundaries[0].ToArray();
                }
                return new int[0];
            }
        }
        /// <summary>
        /// 边界列
        /// </summary>
        public List<List<int>> Boundaries
        {
            get
            {
                // Same lazily built loops as Bound, returned as the cached list itself rather than
                // a copy, longest loop first.
                if (boundaries == null)
                {
                    this.CalcBound();
                }
                return boundaries;
            }
        }

        //每个点处所属的三角形
        private Dictionary<int, List<int>> trianglesOfPoint;
        /// <summary>
        /// 包含该点的所有三角形
        /// </summary>
        public Dictionary<int, List<int>> TrianglesOfPoint
        {
            get
            {
                // Built once from connectivity. A vertex used by no triangle gets no key, so
                // callers look it up with TryGetValue.
                if (trianglesOfPoint == null)
                {
                    this.CalcTrianglesOfPoint();
                }
                return trianglesOfPoint;
            }
        }

        //每个点的法向量，需要经过n-Ring邻域的迭代
        private Vector3D[] normalOfPoint;
        /// <summary>
        /// 点的法向量
        /// </summary>
        public Vector3D[] NormalOfPoint
        {
            get
            {
                // The first read also fills the triangle-normal and point-to-triangle caches if
                // they are still empty.
                if (normalOfPoint == null)
                {
                    this.CalcNormalOfPoint();
                }
                return normalOfPoint;
            }
        }
        /// <summary>
        /// 0-Ring邻域
        /// 每个点临近的点
        /// </summary>
        private List<int>[] p2Points;
        /// <summary>
        /// 0-Ring邻域
        /// 每个点临近的三角形
        /// </summary>
        private List<IndexTriangle>[] p2Tris;

        /// <summary>
        /// 每条边所属的三角形，
        /// 同一边可能存在两个三角形
        /// </summary>
        private Dictionary<MeshEdge, List<int>> trianglesOfEdge;
        /// <summary>
        /// 每条边所属的三角形
        /// </summary>
        public Dictionary<MeshEdge, List<int>> TrianglesOfEdge
        {
            get
            {
                // Each of a triangle's three edges maps to the indices of the triangles that use
                // it.
                if (trianglesOfEdge == null)
                {
                    this.CalcTrianglesOfEdge();
                }
                return trianglesOfEdge;
            }
        }

        /// <summary>
        /// 每个点的局部坐标系
        /// </summary>
        private LocalAxis[] axisOfPoints;
        /// <summary>
        /// 每个点的PCA坐标系
        /// </summary>
        public LocalAxis[] AxisOfPoint
        {
            get
            {
                // Computed for every vertex at once; CalcAxisOfPoint throws if a vertex's PCA
                // normal cannot be normalized.
                if (axisOfPoints == null)
                {
                    this.CalcAxisOfPoint();
                }
                return axisOfPoints;
            }
        }

        #region 携带属性
        /// <summary>
        /// 携带的属性数据
        /// </summary>
        private Dictionary<String, Double[]> property = new Dictionary<string, double[]>();
        /// <summary>
        /// 为算法运行添加属性，算法必须先已知属性名称（唯一标识属性的key）
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool AddProperty(String p)
        {
            // A property is one double per vertex, sized to the current vertex count and starting
            // at zero. A name that already exists returns false and keeps its data.
            if (property.ContainsKey(p))
            {
                return false;
            }
            property.Add(p, new Double[this.mesh.Vertices.Length]);
            return true;
        }
        /// <summary>
        /// 获取网格的属性数据
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public Double[] GetProtertyData(String p)
        {
            // Returns the stored array itself, so callers fill a property by writing into it, as
            // ExportPart and ReadMesh do. An unknown name gives null.
            if (property.ContainsKey(p))
            {
                return property[p];
            }
            return null;
        }
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="m"></param>
        public ComputableMesh(Mesh m)
        {
            if (m == null)
            {
                throw new ArgumentNullException();
            }
            //fixed # 20151203 使用Mesh(IList<Point3D> vertices, IList<IndexTriangle> triList)会导致，三角形的属性造成无限循环，溢出问题，暂修复V1 V2 V3属性代替vertexIndexes属性
            Point3D[] ps = new Point3D[m.Vertices.Length];
            // Every vertex is rebuilt as a new Point3D, so the wrapped mesh shares no point
            // objects with the caller's mesh, and moving points here leaves the caller's points
            // untouched.
            for (var i = 0; i < m.Vertices.Length; i++)
            {
                ps[i] = new Point3D(m.Vertices[i].X, m.Vertices[i].Y, m.Vertices[i].Z);
            }
            SmoothTriangle[] sts = new SmoothTriangle[m.Triangles.Length];
            for (var i = 0; i < m.Triangles.Length; i++)
            {
                sts[i] = new SmoothTriangle(m.Triangles[i].V1, m.Triangles[i].V2, m.Triangles[i].V3);
            }
            this.mesh = new Mesh(ps, sts);

            // Refreshes the library mesh's own normals. The class's triangle and vertex normals
            // are separate caches computed on demand.
            this.mesh.UpdateNormals();

            // p2Tris[i] holds the triangle objects that touch vertex i. Here it is only read to
            // build p2Points.
            this.p2Tris = new List<IndexTriangle>[this.Vertices.Length];
            for (int i = 0; i < this.Vertices.Length; i++)
            {
                this.p2Tris[i] = new List<IndexTriangle>();
            }
            //计算每个点对应的三角形
            foreach (IndexTriangle it in this.Triangles)
            {
                this.p2Tris[it.V1].Add(it);
                this.p2Tris[it.V2].Add(it);
                this.p2Tris[it.V3].Add(it);
            }
            // p2Points[i] collects the distinct vertices that share a triangle with i. The
            // dictionary works as a set; seeding it with i and removing i afterwards keeps i out.
            // Example: triangles (0,1,2) and (0,2,3) give vertex 0 the neighbours 1, 2 and 3.
            this.p2Points = new List<int>[this.Vertices.Length];
            for (int i = 0; i < this.Vertices.Length; i++)
            {
                this.p2Points[i] = new List<int>();
                Dictionary<int, int> pDic = new Dictionary<int, int>();//判重
                pDic.Add(i, 0);
                for (int j = 0; j < this.p2Tris[i].Count; j++)
                {
                    if (!pDic.ContainsKey(this.p2Tris[i][j].V1))
                    {
                        pDic.Add(this.p2Tris[i][j].V1, 0);
                    }
                    if (!pDic.ContainsKey(this.p2Tris[i][j].V2))
                    {
                        pDic.Add(this.p2Tris[i][j].V2, 0);
                    }
                    if (!pDic.ContainsKey(this.p2Tris[i][j].V3))
                    {
                        pDic.Add(this.p2Tris[i][j].V3, 0);
                    }
                }
                pDic.Remove(i);
                foreach (int j in pDic.Keys)
                {
                    this.p2Points[i].Add(j);
                }
            }
        }
        /// <summary>
        /// 计算三角形的发向量
        /// </summary>
        public void CalcNormalOfTriangle()
        {
            // Takes the edge directions V1 to V2 and V2 to V3, normalizes them and computes
            // Cross(v2, v1), which faces opposite to the right-hand normal of the V1, V2, V3
            // winding. Example: V1=(0,0,0), V2=(1,0,0) and V3=(1,1,0) give v1=(1,0,0), v2=(0,1,0)
            // and the normal (0,0,-1).
            normalOfTriangle = new Vector3D[this.mesh.Triangles.Length];
            for (int i = 0; i < this.mesh.Triangles.Length; i++)
            {
                IndexTriangle it = this.mesh.Triangles[i];
                Vector3D v1 = new Vector3D(mesh.Vertices[it.V1], mesh.Vertices[it.V2]);
                Vector3D v2 = new Vector3D(mesh.Vertices[it.V2], mesh.Vertices[it.V3]);
                v1.Normalize();
                v2.Normalize();
                normalOfTriangle[i] = Vector3D.Cross(v2, v1);//修改法向量与8.9数据源不符
                normalOfTriangle[i].Normalize();
            }
        }
        /// <summary>
        /// 计算边界
        /// </summary>
        public void CalcBound()
        {
            // Runs only once. Later calls keep the cached loops after vertices move, because
            // boundary edges depend on connectivity and not on positions.
            if (this.boundaries == null)
            {
                HashSet<MeshEdge> boundSet = new HashSet<MeshEdge>();
                //所有可能的边界
                foreach (IndexTriangle it in this.mesh.Triangles)
                {
                    // An edge used by exactly one triangle is a boundary edge. Each edge toggles
                    // in the set: it is added when first seen and removed when seen again, so
                    // edges shared by two triangles cancel out. For that to happen, the two
                    // triangles' MeshEdge values must compare equal in the set, even though they
                    // come from different triangles.
                    foreach (MeshEdge me in new MeshEdge[] { new MeshEdge(it.V1, it.V2), new MeshEdge(it.V2, it.V3), new MeshEdge(it.V1, it.V3) })
                    {
                        //通过Hash集合对所有可能的边界进行排重
                        bool wasSeen = false;
                        if (boundSet.Contains(me))
                        {
                            boundSet.Remove(me);
                            wasSeen = true;
                        }
                        if (!wasSeen)
                        {
                            boundSet.Add(me);
                        }
                    }
                }
                //边界有序排序
                this.boundaries = new List<List<int>>();
                // Chains the unordered boundary edges into vertex loops. It starts from any edge,
                // then repeatedly finds a remaining edge that touches the current end point,
                // appends that point and steps on to the edge's other end.
                List<MeshEdge> meList = new List<MeshEdge>(boundSet);
                if (meList.Count != 0)
                {

                    List<int> newBoundary = new List<int>();
                    this.boundaries.Add(newBoundary);
                    // The first edge's V1 opens the loop and its V2 becomes the point to match
                    // next. V2 is appended only when an edge continuing from it is found.
                    newBoundary.Add(meList[0].V1);
                    int nextPoint = meList[0].V2;
                    meList.RemoveAt(0);
                    while (meList.Count != 0)
                    {
                        bool chainContinued = false;
                        for (int i = 0; i < meList.Count; i++)
                        {
                            // A result other than -1 is used as the matched edge's other endpoint,
                            // which becomes the next point to match. The search is linear over the
                            // remaining edges, so chaining is quadratic in the number of boundary
                            // edges.
                            int j = meList[i].Contains(nextPoint);
                            if (j != -1)
                            {
                                meList.RemoveAt(i);
                                newBoundary.Add(nextPoint);
                                nextPoint = j;
                                chainContinued = true;
                                break;
                            }
                        }
                        // No remaining edge continues from nextPoint, so the current loop ends and
                        // a new one starts from the first remaining edge. Example: a hole with
                        // edges (a,b), (b,c), (c,a) yields the loop [a, b, c], and the start point
                        // is not repeated; two such holes give two loops of three points each.
                        if (!chainContinued && meList.Count != 0)
                        {
                            newBoundary = new List<int>();
                            this.boundaries.Add(newBoundary);
                            newBoundary.Add(meList[0].V1);
                            nextPoint = meList[0].V2;
                            meList.RemoveAt(0);
                        }
                    }
                    //按边界大小排序，第一个边界一般是最大的孔
                    boundaries.Sort(new ListCountComparer());
                }
            }
        }
        /// <summary>
        /// 计算每个点对应的三角形
        /// </summary>
        public void CalcTrianglesOfPoint()
        {
            // Maps each vertex index to the indices of the triangles that use it. Unlike p2Tris it
            // stores triangle indices, and it has no key for unused vertices. A triangle that
            // names one vertex twice is listed twice under that vertex.
            trianglesOfPoint = new Dictionary<int, List<int>>();
            IndexTriangle[] its = this.mesh.Triangles;
            for (int i = 0; i < its.Length; i++)
            {
                if (!trianglesOfPoint.ContainsKey(its[i].V1))
                {
                    trianglesOfPoint[its[i].V1] = new List<int>();
                }
                if (!trianglesOfPoint.ContainsKey(its[i].V2))
                {
                    trianglesOfPoint[its[i].V2] = new List<int>();
                }
                if (!trianglesOfPoint.ContainsKey(its[i].V3))
                {
                    trianglesOfPoint[its[i].V3] = new List<int>();
                }
                trianglesOfPoint[its[i].V1].Add(i);
                trianglesOfPoint[its[i].V2].Add(i);
                trianglesOfPoint[its[i].V3].Add(i);
            }
        }
        /// <summary>
        /// 计算每个点的法向量
        /// </summary>
        public void CalcNormalOfPoint()
        {
            // Each vertex normal is the area-weighted average of its triangles' normals: the sum
            // of normal times area, divided by the total area. The result is not normalized.
            // Example: triangles of area 1 with normal (0,0,1) and area 3 with normal (1,0,0) give
            // (0.75, 0, 0.25).
            normalOfPoint = new Vector3D[this.mesh.Vertices.Length];
            for (int i = 0; i < this.Vertices.Length; i++)
            {
                // A vertex that belongs to no triangle gets a zero normal.
                List<int> tris;
                if (!TrianglesOfPoint.TryGetValue(i, out tris))
                {
                    normalOfPoint[i] = new Vector3D(0, 0, 0);
                    continue;
                }
                Vector3D v = new Vector3D(0, 0, 0);
                double sum = 0;
                foreach (int it in tris)
                {
                    try
                    {
                        //按每个三角形的面积加权
                        double a = AreaOfTriangle(this.Triangles[it]);
                        sum += a;
                        v += this.NormalsOfTriangle[it] * a;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }
                v /= sum;
                normalOfPoint[i] = v;
            }
        }
        /// <summary>
        /// 计算每边的三角形
        /// </summary>
        public void CalcTrianglesOfEdge()
        {
            // Returns at once if the map already exists. Otherwise each edge collects its
            // triangles, so on a manifold mesh an interior edge gets two indices and a boundary
            // edge one, provided MeshEdge compares (a,b) equal to (b,a).
            if (trianglesOfEdge != null)
            {
                return;
            }
            this.trianglesOfEdge = new Dictionary<MeshEdge, List<int>>();
            for (int i = 0; i < this.Triangles.Length; i++)
            {
                IndexTriangle tri = this.Triangles[i];
                MeshEdge me1 = new MeshEdge(tri.V1, tri.V2);
                MeshEdge me2 = new MeshEdge(tri.V2, tri.V3);
                MeshEdge me3 = new MeshEdge(tri.V3, tri.V1);
                if (!trianglesOfEdge.ContainsKey(me1))
                {
                    trianglesOfEdge[me1] = new List<int>();
                }
                if (!trianglesOfEdge.ContainsKey(me2))
                {
                    trianglesOfEdge[me2] = new List<int>();
                }
                if (!trianglesOfEdge.ContainsKey(me3))
                {
                    trianglesOfEdge[me3] = new List<int>();
                }
                trianglesOfEdge[me1].Add(i);
                trianglesOfEdge[me2].Add(i);
                trianglesOfEdge[me3].Add(i);
            }
        }
        /// <summary>
        /// 计算点的局部坐标系（PCA）
        /// </summary>
        public void CalcAxisOfPoint()
        {
            // Runs PCA over the 2-ring neighbour points of each vertex. The points' scatter matrix
            // about their centroid goes through SVD, and the third column of U, the direction of
            // least spread, is taken as the normal.
            axisOfPoints = new LocalAxis[this.Vertices.Length];
            for (int i = 0; i < this.Vertices.Length; i++)
            {
                //邻域大小可调整
                List<int> neighboorhoods = NeighboorhoodPoints(i, 2);
                // The centroid of the neighbourhood; the vertex itself is among the points, so the
                // count is never zero.
                Point3D center = new Point3D(0, 0, 0);
                for (int j = 0; j < neighboorhoods.Count; j++)
                {
                    center += this.Vertices[neighboorhoods[j]];
                }
                //求点的中心
                center /= neighboorhoods.Count;

                // Adds up the outer products p·pᵀ of the centred points into a 3×3 matrix. Each
                // 3×1 by 1×3 product gives one term.
                Matrix<double> m = new DenseMatrix(3);

                foreach (int index in neighboorhoods)
                {
                    //中心转换到原点
                    Point3D p = this.Vertices[index] - center;

                    Matrix<double> a = new DenseMatrix(1, 3, new double[] { p.X, p.Y, p.Z });
                    Matrix<double> b = new DenseMatrix(3, 1, new double[] { p.X, p.Y, p.Z });
                    m += b * a;
                }
                //SVD( U*S*V)=M,V 行向量，既协方差矩阵的特征向量， S的对角矩阵为特征值
                var svd = m.Svd(true); //MathNet.Numerics.LinearAlgebra
                //根据SVD结果，可以求出点的法向量

                //矩阵U转置后与本版本法向量正确显示相符合
                Vector3D directionNormal = new Vector3D(svd.U.At(0, 2), svd.U.At(1, 2), svd.U.At(2, 2));
                // The sign of an SVD singular vector is arbitrary, so this normal may face either
                // side of the surface. If Normalize reports failure, the whole computation stops
                // with an exception.
                if (directionNormal.Normalize())
                {
                    //旋转主轴向量至法向量垂直于该点所在xy平面，以使根据主轴锁定的两个意义明确的轴进行坐标转换，
                    //求坐标轴与旋转主轴向量的偏角，以及单位旋转向量，利用三维坐标系绕任意主轴旋转求解

                    Vector3D d;
                    double angle;
                    // RotateAngle returns the axis and angle that rotate +Z onto the normal.
                    // Rotating the unit X and Y vectors by the same rotation gives two unit axes
                    // perpendicular to the normal and to each other.
                    RotateAngle(directionNormal, new Vector3D(0, 0, 1), out d, out angle);
                    devDept.Eyeshot.Entities.Point p = new devDept.Eyeshot.Entities.Point(new Point3D(1, 0, 0));
                    p.Rotate(angle, d);
                    Vector3D v1 = new Vector3D(p.Position.X, p.Position.Y, p.Position.Z);
                    v1.Normalize();
                    p = new devDept.Eyeshot.Entities.Point(new Point3D(0, 1, 0));
                    p.Rotate(angle, d);
                    Vector3D v2 = new Vector3D(p.Position.X, p.Position.Y, p.Position.Z);
                    v2.Normalize();
                    // The local frame has the vertex as its origin, the two rotated axes, and the
                    // PCA normal as its third axis.
                    axisOfPoints[i] = new LocalAxis(this.Vertices[i], v1, v2, directionNormal);
                }
                else
                {
                    throw new Exception();
                }
            }
        }

        //获取点或三角形的邻域
        /// <summary>
        /// 邻域
        /// 1-邻域为其一邻域，既与该点直接连接的领域
        /// l-邻域为 在(l-1)-邻域的基础上扩充1个领域
        /// </summary>
        /// <param name="pointIndex"></param>
        /// <param name="n"></param>
        public List<int> NeighboorhoodTriangles(int pointIndex, int n = 1)
        {
            // Grows a set of triangles ring by ring. Ring 1 is the triangles at the point, and
            // each further ring adds every triangle that touches any vertex of the current set.
            // Example: n=2 returns the triangles at the point plus every triangle that shares a
            // vertex with them. n of zero or less gives an empty list.
            if (n <= 0)
            {
                return new List<int>();
            }
            Dictionary<int, int> triPos = new Dictionary<int, int>();

            int ln = 0;
            //一邻域直接加点
            List<int> startTris;
            // A vertex used by no triangle has no entry, so it starts with an empty set and every
            // later ring stays empty.
            if (!TrianglesOfPoint.TryGetValue(pointIndex, out startTris))
            {
                startTris = new List<int>();
            }
            foreach (int index in startTris)
            {
                if (!triPos.ContainsKey(index))
                {
                    triPos.Add(index, 0);
                }
                else
                {
                    ln++;
                }
            }
            for (int i = 1; i < n; i++)
            {
                //计算n-邻域涉及到的点
                Dictionary<int, int> pPos = new Dictionary<int, int>();
                // The vertices of all triangles gathered so far, including earlier rings, are
                // collected first. The loop below then adds to triPos while it reads pPos, not the
                // dictionary it changes.
                foreach (int key in triPos.Keys)
                {
                    IndexTriangle it = this.Triangles[key];
                    if (!pPos.ContainsKey(it.V1))
                    {
                        pPos.Add(it.V1, 0);
                    }
                    if (!pPos.ContainsKey(it.V2))
                    {
                        pPos.Add(it.V2, 0);
                    }
                    if (!pPos.ContainsKey(it.V3))
                    {
                        pPos.Add(it.V3, 0);
                    }
                }
                //点的共有的三角形，也是n-邻域的
                foreach (int key in pPos.Keys)
                {
                    // Every point here comes from a triangle, so it has an entry.
                    foreach (int key2 in TrianglesOfPoint[key])
                    {
                        if (!triPos.ContainsKey(key2))
                        {
                            triPos.Add(key2, 0);
                        }
                    }
                }
            }
            return triPos.Keys.ToList();
        }
        /// <summary>
        /// 点的邻域
        /// </summary>
        /// <param name="pointIndex"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public List<int> NeighboorhoodPoints(int pointIndex, int n = 1)
        {
            // Smooth reads element 0 of the result as the centre point and the rest as its
            // neighbours, which depends on the dictionary listing this first insertion first.
            Dictionary<int, int> pointPos = new Dictionary<int, int>();
            //初值设自己
            pointPos.Add(pointIndex, 0);
            //可以降为求三角形的算法K nr -ring
            List<int> trip = NeighboorhoodTriangles(pointIndex, n);
            foreach (int index in trip)
            {
                IndexTriangle it = this.Triangles[index];
                if (!pointPos.ContainsKey(it.V1))
                {
                    pointPos.Add(it.V1, 0);
                }
                if (!pointPos.ContainsKey(it.V2))
                {
                    pointPos.Add(it.V2, 0);
                }
                if (!pointPos.ContainsKey(it.V3))
                {
                    pointPos.Add(it.V3, 0);
                }
            }
            return pointPos.Keys.ToList();
        }

        /// <summary>
        /// 三角形的面积
        /// </summary>
        /// <param name="it"></param>
        /// <returns></returns>
        public Double AreaOfTriangle(IndexTriangle it)
        {
            // Heron's formula from the three side lengths, with c as the half perimeter. Example:
            // sides 3, 4 and 5 give c=6 and sqrt(6·3·2·1)=6.
            double l = mesh.Vertices[it.V1].DistanceTo(mesh.Vertices[it.V2]);
            double r = mesh.Vertices[it.V1].DistanceTo(mesh.Vertices[it.V3]);
            double d = mesh.Vertices[it.V2].DistanceTo(mesh.Vertices[it.V3]);
            double c = (l + r + d) / 2;
            return Math.Sqrt(c * (c - l) * (c - r) * (c - d));
        }

        /// <summary>
        /// 部分网格的导出
        /// </summary>
        /// <param name="ps"></param>
        /// <returns></returns>
        public ComputableMesh ExportPart(Double[] ps)
        {
            //点映射，三角形映射关系建立,备用
            Dictionary<int, int> vIndexMap = new Dictionary<int, int>();
            //建立新mesh的点在原mesh中的下标
            int pi = 0;
            // ps holds one value per vertex, and vertices with a value of at least 1 are kept.
            // vIndexMap sends each kept old index to a new one, numbered in order of selection.
            // Example: ps = {1, 0.4, 1, 2} keeps vertices 0, 2 and 3 as new 0, 1 and 2.
            for (int i = 0; i < ps.Length; i++)
            {
                if (ps[i] >= 1)//修改浮点误差
                {
                    vIndexMap.Add(i, pi++);
                }
            }

            //确定新Mesh中所包含的三角形
            List<int> tris = new List<int>();
            // A triangle is kept only when all three of its vertices are kept. Triangles crossing
            // the edge of the selection are dropped, so a kept vertex can end up in no triangle.
            for (int i = 0; i < this.Triangles.Length; i++)
            {
                IndexTriangle it = this.Triangles[i];
                if (vIndexMap.ContainsKey(it.V1) && vIndexMap.ContainsKey(it.V2) && vIndexMap.ContainsKey(it.V3))
                {
                    tris.Add(i);
                }
            }
            //找出所有的点形成新的mesh
            List<Point3D> ps2 = new List<Point3D>();
            // Points are appended in vIndexMap key order, and that order must match the new
            // indices assigned above.
            foreach (int i in vIndexMap.Keys)
            {
                ps2.Add(new Point3D(this.Vertices[i].X, this.Vertices[i].Y, this.Vertices[i].Z));
            }
            //建立新的网格的三角形，注意重新映射
            List<IndexTriangle> its = new List<IndexTriangle>();
            foreach (int i in tris)
            {
                its.Add(new IndexTriangle(vIndexMap[this.Triangles[i].V1],
                    vIndexMap[this.Triangles[i].V2],
                    vIndexMap[this.Triangles[i].V3]));
            }
            //形成所占部位
            Mesh m = new Mesh(ps2, its);
            m.UpdateNormals();
            // Wrapping the part runs the constructor, which copies the mesh again and builds the
            // adjacency lists for it.
            ComputableMesh cm = new ComputableMesh(m);
            //更新cm的携带属性
            List<String> useProNames = new List<string>();
            foreach (String key in this.property.Keys)
            {
                useProNames.Add(key);
            }
            // Every carried property is copied to the part, with each kept vertex's value moved
            // from its old index to its new one.
            for (int i = 0; i < useProNames.Count; i++)
            {
                cm.AddProperty(useProNames[i]);
                Double[] nds = cm.GetProtertyData(useProNames[i]);
                Double[] ods = this.GetProtertyData(useProNames[i]);
                foreach (int pni in vIndexMap.Keys)
                {
                    nds[vIndexMap[pni]] = ods[pni];
                }
            }
            return cm;
        }
        /// <summary>
        /// 导出文件驱动形式，使用特定的文件格式
        /// </summary>
        /// <param name="path"></param>
        /// <param name="pn"></param>
        public void Save(String path, params String[] pn)
        {
            // File layout: a header line with the vertex, triangle and property counts, one
            // property name per line, then per vertex X, Y, Z and each named property, then per
            // triangle its three indices. Everything is tab-separated with a trailing tab. Numbers
            // use the current culture's format, the same one ReadMesh parses with.
            if (pn == null)
            {
                pn = new String[] { };
            }
            StreamWriter wr = new StreamWriter(path);
            wr.WriteLine(this.Vertices.Length + "\t" + this.Triangles.Length + "\t" + pn.Length);
            foreach (String s in pn)
            {
                wr.WriteLine(s);
            }
            for (int i = 0; i < this.Vertices.Length; i++)
            {
                //导出坐标
                wr.Write(this.Vertices[i].X + "\t");
                wr.Write(this.Vertices[i].Y + "\t");
                wr.Write(this.Vertices[i].Z + "\t");
                //导出属性
                foreach (String s in pn)
                {
                    // A name not added through AddProperty throws KeyNotFoundException here.
                    wr.Write(this.property[s][i] + "\t");
                }
                wr.WriteLine("");
            }
            for (int i = 0; i < this.Triangles.Length; i++)
            {
                //导出三角形
                wr.WriteLine(this.Triangles[i].V1 + "\t" + this.Triangles[i].V2 + "\t" + this.Triangles[i].V3 + "\t");
            }
            wr.Close();
        }

        #region smooth
        /// <summary>
        /// 光滑操作的接口
        /// </summary>
        public interface SmoothAlgorithm
        {
            /// <summary>
            /// Returns the new position of p, given its neighbour points; p itself is passed
            /// separately from the list.
            /// </summary>
            Point3D Smooth(Point3D p, List<Point3D> ps);
        }
        //平均光滑
        private class AvgSmoothAlgorithm : SmoothAlgorithm
        {
            public Point3D Smooth(Point3D p, List<Point3D> ps)
            {
                // Plain mean of p and all of its neighbours. Example: p=(0,0,0) with neighbours
                // (2,0,0) and (0,2,0) gives (2/3, 2/3, 0).
                Point3D np = new Point3D();
                np += p;
                foreach (Point3D tp in ps)
                {
                    np += tp;
                }
                return np / (ps.Count + 1);
            }
        }
        //考虑距离因素
        private class GaussSmoothAlgorithm : SmoothAlgorithm
        {

            public Point3D Smooth(Point3D p, List<Point3D> ps)
            {
                // d is the largest distance to any neighbour and scales the weights. p has weight
                // 1 and each neighbour gets exp(-distance/d), so the farthest one gets about 0.37.
                // Example: p=(0,0,0) with neighbours (1,0,0) and (2,0,0) gives d=2, weights 1,
                // 0.61 and 0.37, and x ≈ 1.34/1.97 ≈ 0.68. With no neighbours the result is p.
                double d = double.MinValue;
                foreach (Point3D tp in ps)
                {
                    if (p.DistanceTo(tp) > d)
                    {
                        d = p.DistanceTo(tp);
                    }
                }
                Point3D sp = new Point3D();
                sp += p;
                double ss = 1;
                foreach (Point3D tp in ps)
                {
                    double s = Math.Exp(-1 * tp.DistanceTo(p) / d);
                    sp += s * tp;
                    ss += s;
                }
                return sp / ss;
            }
        }

        private static AvgSmoothAlgorithm asa;
        /// <summary>
        /// Creates one shared instance on the first call. The smoother holds no state, so the same
        /// instance can serve every mesh.
        /// </summary>
        public static SmoothAlgorithm AvgSA()
        {
            if (asa == null)
            {
                asa = new AvgSmoothAlgorithm();
            }
            return asa;
        }
        private static GaussSmoothAlgorithm gsa;
        /// <summary>
        /// Same lazily created shared instance as AvgSA, for the distance-weighted smoother.
        /// </summary>
        public static SmoothAlgorithm GaussSA()
        {
            if (gsa == null)
            {
                gsa = new GaussSmoothAlgorithm();
            }
            return gsa;
        }
        /// <summary>
        /// 根据光滑算法对网格进行光滑操作
        /// </summary>
        /// <param name="sa"></param>
        /// <param name="n"></param>
        /// <param name="keepboundary">是否保留边界点</param>
        public void Smooth(SmoothAlgorithm sa, int n, bool keepboundary)
        {
            // New positions go into a separate array, so every vertex is computed from the old
            // positions and not from neighbours that have already moved. n is the ring size of
            // each vertex's neighbourhood.
            Point3D[] nps = new Point3D[this.Vertices.Length];
            // Holds every vertex on any boundary loop; only the keys matter.
            Dictionary<int, int> boundPointSet = new Dictionary<int, int>();
            foreach (List<int> b in this.Boundaries)
            {
                foreach (int bb in b)
                {
                    if (!boundPointSet.ContainsKey(bb))
                    {
                        boundPointSet.Add(bb, 0);
                    }
                }
            }
            for (int i = 0; i < nps.Length; i++)
            {
                // Boundary vertices stay in place only when keepboundary is true. All other
                // vertices are always smoothed.
                if (!keepboundary || !boundPointSet.ContainsKey(i))
                {
                    List<int> pnt = this.NeighboorhoodPoints(i, n);
                    List<Point3D> nnp = new List<Point3D>();
                    // pnt[0] is the vertex itself, so the neighbour list starts at index 1.
                    for (int j = 1; j < pnt.Count; j++)
                    {
                        nnp.Add(this.Vertices[pnt[j]]);
                    }
                    nps[i] = sa.Smooth(this.Vertices[pnt[0]], nnp);
                }
                else
                {
                    nps[i] = this.Vertices[i];
                }
            }
            // Replacing the vertex array clears cached triangle normals, point normals and local
            // axes so they are computed again from the new positions.
            this.mesh.Vertices = nps;
            this.mesh.UpdateNormals();
            this.normalOfTriangle = null;
            this.normalOfPoint = null;
            this.axisOfPoints = null;
        }
        /// <summary>
        /// 边界光滑处理
        /// </summary>
        /// <param name="sa"></param>
        /// <param name="n"></param>
        public void SmoothBoundary(SmoothAlgorithm sa, int n)
        {
            //边界有序
            Dictionary<int, Point3D> nps = new Dictionary<int, Point3D>();
            // For each position i on a loop, the neighbours are the loop points up to n-1 steps
            // ahead and behind, wrapping around the loop. Since j=0 adds the point itself, the
            // smoother also sees p among its neighbours. Example: n=2 on the loop [a,b,c,d] at b
            // gives {b, c, a}. Coinciding positions count once, because points are the keys.
            foreach (List<int> b in this.Boundaries)
            {
                for (int i = 0; i < b.Count; i++)
                {//根据n确定相关边界点的个数
                    Dictionary<Point3D, int> pnp = new Dictionary<Point3D, int>();
                    for (int j = 0; j < n; j++)
                    {
                        int jj = (i + j) % b.Count;
                        int jjj = i - j;
                        while (jjj < 0)
                        {
                            jjj += b.Count;
                        }
                        if (!pnp.ContainsKey(this.Vertices[b[jj]]))
                        {
                            pnp.Add(this.Vertices[b[jj]], 0);
                        }
                        if (!pnp.ContainsKey(this.Vertices[b[jjj]]))
                        {
                            pnp.Add(this.Vertices[b[jjj]], 0);
                        }
                    }
                    // Results are collected first and written only after all loops are done, so
                    // each point is smoothed from unmoved neighbours.
                    nps[b[i]] = sa.Smooth(this.Vertices[b[i]], pnp.Keys.ToList<Point3D>());
                }

            }
            foreach (int i in nps.Keys)
            {
                this.mesh.Vertices[i] = nps[i];
            }
            this.mesh.UpdateNormals();
            this.normalOfTriangle = null;
            this.normalOfPoint = null;
            this.axisOfPoints = null;
        }
        #endregion

        /// <summary>
        /// 从特定的文件格式读取网格，带携带属性
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static ComputableMesh ReadMesh(string path)
        {
            // Reads the layout that Save writes. Fields are split on spaces, tabs and line breaks,
            // with empty entries dropped, so the trailing tabs are ignored. The header order is
            // vertex count, triangle count, property count.
            StreamReader re = new StreamReader(path);
            String[] args = re.ReadLine().Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int n1 = int.Parse(args[0]);
            int n3 = int.Parse(args[1]);
            int n2 = int.Parse(args[2]);
            List<String> names = new List<String>();
            Dictionary<String, Double[]> pns = new Dictionary<string, double[]>();
            for (int i = 0; i < n2; i++)
            {
                String k = re.ReadLine();
                names.Add(k);
                pns.Add(k, new Double[n1]);
            }
            List<Point3D> ps = new List<Point3D>();
            for (int i = 0; i < n1; i++)
            {
                args = re.ReadLine().Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                ps.Add(new Point3D(Double.Parse(args[0]), Double.Parse(args[1]), Double.Parse(args[2])));
                for (int j = 0; j < names.Count; j++)
                {
                    // Property values follow the three coordinates, so property j is field 3+j.
                    pns[names[j]][i] = Double.Parse(args[3 + j]);
                }
            }
            List<IndexTriangle> its = new List<IndexTriangle>();
            for (int i = 0; i < n3; i++)
            {
                args = re.ReadLine().Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                its.Add(new IndexTriangle(int.Parse(args[0]), int.Parse(args[1]), int.Parse(args[2])));
            }
            re.Close();
            Mesh m = new Mesh(ps, its);
            m.UpdateNormals();
            // The constructor copies the read mesh; properties are then filled into the new
            // wrapper by name.
            ComputableMesh cm = new ComputableMesh(m);
            foreach (String s in names)
            {
                cm.AddProperty(s);
                Double[] nds = cm.GetProtertyData(s);
                for (int i = 0; i < nds.Length; i++)
                {
                    nds[i] = pns[s][i];
                }
            }
            return cm;
        }


        /// <summary>
        /// 这个算法将多个网格融合成一个大网格，相关啊点，三角形，特征得到一个汇总。
        /// </summary>
        /// <param name="meshes"></param>
        /// <returns></returns>
        public static ComputableMesh MergeMesh(ComputableMesh[] meshes)
        {
            //异常和正常的考虑
            if (meshes.Length == 0)
            {
                return null;
            }
            // A single input is returned as it is, not as a merged copy, so the caller gets the
            // same object back.
            if (meshes.Length == 1)
            {
                return meshes[0];
            }
            //去除数组中的null，得到紧凑的数组
            List<ComputableMesh> cmeshes = new List<ComputableMesh>();
            // Null entries are dropped, and the count checks are repeated on what remains.
            for (int i = 0; i < meshes.Length; i++)
            {
                if (meshes[i] != null)
                {
                    cmeshes.Add(meshes[i]);
                }
            }
            if (cmeshes.Count == 0)
            {
                return null;
            }
            if (cmeshes.Count == 1)
            {
                return cmeshes[0];
            }
            meshes = cmeshes.ToArray();
            //建立重新的点，进行排重并建立映射
            Dictionary<Point3D, int> v2Index = new Dictionary<Point3D, int>();
            // Points that are equal as dictionary keys are welded into one vertex, numbered by
            // first occurrence across the meshes in order. Example: two meshes that share an edge
            // with identical coordinates get one vertex for each shared point.
            for (int i = 0; i < meshes.Length; i++)
            {
                for (int j = 0; j < meshes[i].Vertices.Length; j++)
                {
                    if (!v2Index.ContainsKey(meshes[i].Vertices[j]))
                    {
                        v2Index.Add(meshes[i].Vertices[j], v2Index.Count);
                    }
                }
            }
            //反映射得到点的列表
            Point3D[] vertices = new Point3D[v2Index.Count];
            foreach (Point3D p in v2Index.Keys)
            {
                vertices[v2Index[p]] = new Point3D(p.X, p.Y, p.Z);
            }
            //合并三角形，排重，重新建立映射
            Dictionary<IndexTriangle, int> ti = new Dictionary<IndexTriangle, int>();
            for (int i = 0; i < meshes.Length; i++)
            {
                for (int j = 0; j < meshes[i].Triangles.Length; j++)
                {
                    IndexTriangle it = meshes[i].Triangles[j];
                    // Each triangle is re-indexed through its points' coordinates. It is dropped
                    // only if an equal IndexTriangle is already present, and otherwise keeps its
                    // first-seen position.
                    IndexTriangle nit = new IndexTriangle(v2Index[meshes[i].Vertices[it.V1]], v2Index[meshes[i].Vertices[it.V2]], v2Index[meshes[i].Vertices[it.V3]]);
                    if (!ti.ContainsKey(nit))
                    {
                        ti.Add(nit, ti.Count);
                    }
                }
            }
            IndexTriangle[] tis = new IndexTriangle[ti.Count];
            foreach (IndexTriangle it in ti.Keys)
            {
                tis[ti[it]] = it;
            }
            //根据得到的列表创建mesh
            Mesh m = new Mesh(vertices, tis);
            //创建ComputableMesh
            return new ComputableMesh(m);
        }
        public static ComputableMesh MergeMesh(params Mesh[] meshes)
        {
            //异常和正常的考虑
            if (meshes.Length == 0)
            {
                return null;
            }
            // Unlike the ComputableMesh overload, a single mesh is wrapped, which copies it
            // through the constructor. Several meshes are welded the same way as there.
            if (meshes.Length == 1)
            {
                return new ComputableMesh(meshes[0]);
            }
            //建立重新的点，进行排重并建立映射
            Dictionary<Point3D, int> v2Index = new Dictionary<Point3D, int>();
            for (int i = 0; i < meshes.Length; i++)
            {
                for (int j = 0; j < meshes[i].Vertices.Length; j++)
                {
                    if (!v2Index.ContainsKey(meshes[i].Vertices[j]))
                    {
                        v2Index.Add(meshes[i].Vertices[j], v2Index.Count);
                    }
                }
            }
            //反映射得到点的列表
            Point3D[] vertices = new Point3D[v2Index.Count];
            foreach (Point3D p in v2Index.Keys)
            {
                vertices[v2Index[p]] = new Point3D(p.X, p.Y, p.Z);
            }
            //合并三角形，排重，重新建立映射
            Dictionary<IndexTriangle, int> ti = new Dictionary<IndexTriangle, int>();
            for (int i = 0; i < meshes.Length; i++)
            {
                for (int j = 0; j < meshes[i].Triangles.Length; j++)
                {
                    IndexTriangle it = meshes[i].Triangles[j];
                    IndexTriangle nit = new IndexTriangle(v2Index[meshes[i].Vertices[it.V1]], v2Index[meshes[i].Vertices[it.V2]], v2Index[meshes[i].Vertices[it.V3]]);
                    if (!ti.ContainsKey(nit))
                    {
                        ti.Add(nit, ti.Count);
                    }
                }
            }
            IndexTriangle[] tis = new IndexTriangle[ti.Count];
            foreach (IndexTriangle it in ti.Keys)
            {
                tis[ti[it]] = it;
            }
            //根据得到的列表创建mesh
            Mesh m = new Mesh(vertices, tis);
            //创建ComputableMesh
            return new ComputableMesh(m);
        }
        /// <summary>
        /// 合并网格
        /// </summary>
        /// <param name="meshes"></param>
        /// <returns></returns>
        public static Mesh MergeMesh_(params Mesh[] meshes)
        {
            //异常和正常的考虑
            if (meshes.Length == 0)
            {
                return null;
            }
            // Same welding as MergeMesh, but it returns a plain Mesh. A single input is returned
            // as it is.
            if (meshes.Length == 1)
            {
                return meshes[0];
            }
            //建立重新的点，进行排重并建立映射
            Dictionary<Point3D, int> v2Index = new Dictionary<Point3D, int>();
            for (int i = 0; i < meshes.Length; i++)
            {
                for (int j = 0; j < meshes[i].Vertices.Length; j++)
                {
                    if (!v2Index.ContainsKey(meshes[i].Vertices[j]))
                    {
                        v2Index.Add(meshes[i].Vertices[j], v2Index.Count);
                    }
                }
            }
            //反映射得到点的列表
            Point3D[] vertices = new Point3D[v2Index.Count];
            foreach (Point3D p in v2Index.Keys)
            {
                vertices[v2Index[p]] = new Point3D(p.X, p.Y, p.Z);
            }
            //合并三角形，排重，重新建立映射
            Dictionary<IndexTriangle, int> ti = new Dictionary<IndexTriangle, int>();
            for (int i = 0; i < meshes.Length; i++)
            {
                for (int j = 0; j < meshes[i].Triangles.Length; j++)
                {
                    IndexTriangle it = meshes[i].Triangles[j];
                    IndexTriangle nit = new IndexTriangle(v2Index[meshes[i].Vertices[it.V1]], v2Index[meshes[i].Vertices[it.V2]], v2Index[meshes[i].Vertices[it.V3]]);
                    if (!ti.ContainsKey(nit))
                    {
                        ti.Add(nit, ti.Count);
                    }
                }
            }
            IndexTriangle[] tis = new IndexTriangle[ti.Count];
            foreach (IndexTriangle it in ti.Keys)
            {
                tis[ti[it]] = it;
            }
            //根据得到的列表创建mesh
            return new Mesh(vertices, tis);
        }
        /// <summary>
        /// 网格旋转角度
        /// </summary>
        /// <param name="v"></param>
        /// <param name="n"></param>
        /// <param name="axis"></param>
        /// <param name="angle"></param>
        public static void RotateAngle(Vector3D v, Vector3D n, out Vector3D axis, out double angle)
        {
            // Finds the axis and angle that rotate n onto v. The axis is v×n; when v and n are
            // parallel that cross product is zero, so a fallback axis perpendicular to n comes
            // from n×X, or from n×Y when n lies along X.
            axis = Vector3D.Cross(v, n);
            if (!axis.Normalize())
            {
                axis = Vector3D.Cross(n, new Vector3D(1, 0, 0));
                if (!axis.Normalize())
                {
                    axis = Vector3D.Cross(n, new Vector3D(0, 1, 0));
                }
            }
            // AngleBetween is unsigned, in [0, π], so rotating n by it may turn n away from v. The
            // rotation is tried, and if n does not land within 0.0001 rad of v, the angle becomes
            // 2π minus itself.
            angle = Vector3D.AngleBetween(v, n);
            devDept.Eyeshot.Entities.Point p = new devDept.Eyeshot.Entities.Point(n.X, n.Y, n.Z);
            p.Rotate(angle, axis);
            if (Vector3D.AngleBetween(new Vector3D(p.Position.X, p.Position.Y, p.Position.Z), v) > 0.0001)
            {
                angle = 2 * Math.PI - angle;
            }
        }
        class ListCountComparer : IComparer<List<int>>
        {
            /// <summary>
            /// Sorts lists by descending count. Example: counts 3 and 7 give -(3-7)=4, so the
            /// 7-element list comes first.
            /// </summary>
            public int Compare(List<int> x, List<int> y)
            {
                return -1 * (x.Count - y.Count);
            }

        }

        /// <summary>
        /// Builds a patch mesh for a hole from an ordered open boundary polyline. It fills the gap
        /// from the last point back to the first with evenly spaced points, then shrinks this ring
        /// toward its centroid over lk rings. Consecutive rings are joined with two triangles per
        /// segment, and a fan closes at the centroid. Interior vertices are then placed radially
        /// around Center. interPoints returns the gap's two ends and the points inserted between
        /// them.
        /// </summary>
        public static  ComputableMesh GetherRepair(List<Point3D> bound_,Point3D Center,out List<Point3D> interPoints)
        {
            try{
                // h is the lower bound for the step length te.
                double h = 0.35;
            List<Point3D> bound = new List<Point3D>();
            for (int i = 0; i < bound_.Count; i++)
            {
                bound.Add(new Point3D(bound_[i].X, bound_[i].Y, bound_[i].Z));
            }
            interPoints = new List<Point3D>();
            // Fewer than three points gives null, and interPoints is then an empty list.
            if(bound.Count <= 2)
            {
                return null;
            }
            // te is the mean segment length of the polyline, but at least h. Example: segments of
            // 0.2 give te=0.35, and segments of 0.5 give 0.5.
            double te = 0;
            for(int i = 0;i <  bound.Count - 1;i++)
            {
                te += bound[i].DistanceTo(bound[i + 1]);
            }
            te /= bound.Count - 1;
            if (te <= h)
            {
                te = h;
            }
            // ck points are added from the last point toward the first, te apart. Example: a gap
            // of 1.2 with te=0.5 gives ck=2, so points 0.5 and 1.0 from the last point are added.
            int ck = (int)Math.Floor(bound[0].DistanceTo(bound[bound.Count - 1]) / te);
            Vector3D dv = new Vector3D(bound[bound.Count - 1], bound[0]);
            dv.Normalize();
            interPoints.Add(bound[bound.Count -1]);
            for(int i = 1;i <= ck;i++)
            {
                bound.Add(new Point3D(bound[bound.Count - 1].X, bound[bound.Count - 1].Y, bound[bound.Count - 1].Z) + dv * te);
                interPoints.Add(bound[bound.Count - 1]);
            }
            interPoints.Add(bound[0]);
            List<Point3D> ip = new List<Point3D>();
            // pindex gives each boundary point its vertex index, which is its position in bound.
            Dictionary<Point3D, int> pindex = new Dictionary<Point3D, int>();
            for (int i = 0; i < bound.Count; i++)
            {
                ip.Add(bound[i]);
                if (!pindex.ContainsKey(bound[i]))
                {
                    pindex.Add(bound[i], i);
                }
            }
            Point3D cen = new Point3D(0, 0, 0);
            for (int i = 0; i < bound.Count; i++)
            {
                cen += bound[i];
            }
            cen /= bound.Count;
            // d is the smallest distance from any boundary point to the centroid cen.
            double d = bound[0].DistanceTo(cen);
            for (int i = 0; i < bound.Count; i++)
            {
                if (d > bound[i].DistanceTo(cen))
                {
                    d = bound[i].DistanceTo(cen);
                }
            }
            // lk is the number of rings, the last one being the fan to the centre. Example: d=1.0
            // and te=0.35 give floor(2.86)+1=3.
            int lk = (int)Math.Floor(d / te) + 1;
            List<Point3D> ps = new List<Point3D>();
                List<Vector3D> dvs = new List<Vector3D>();
                List<IndexTriangle> its = new List<IndexTriangle>();
                // dvs[j] runs from boundary point j to the centroid. Each ring steps 1/lk of it,
                // so ring k lies k/lk of the way in.
                for (int i = 0; i < bound.Count; i++)
                {
                    dvs.Add(new Vector3D(bound[i],cen));
                }
                for (int i = 0; i < bound.Count; i++)
                {
                    ps.Add(bound[i]);
                }
                for (int i = 0; i < lk; i++)
                {
                    if (i != lk - 1)
                    {
                        List<Point3D> ps_ = new List<Point3D>();
                        for (int j = 0; j < ps.Count; j++)
                        {
                            ps_.Add(new Point3D(ps[j].X, ps[j].Y, ps[j].Z) + dvs[j] * 1.0 / (double)lk);
                            ip.Add(ps_[j]);
                            if (!pindex.ContainsKey(ps_[j]))
                            {
                                pindex.Add(ps_[j], pindex.Count);
                            }
                        }
                        // Splits the quad between segment j to j+1 on the outer ring and the same
                        // segment on the inner ring into two triangles. j_ wraps to 0 so the ring
                        // closes.
                        for (int j = 0; j < ps.Count; j++)
                        {
                            int j_ = j + 1;
                            if (j_ == ps.Count)
                            {
                                j_ -= ps.Count;
                            }
                            its.Add(new IndexTriangle(pindex[ps[j]], pindex[ps[j_]], pindex[ps_[j_]]));
                            its.Add(new IndexTriangle(pindex[ps[j]], pindex[ps_[j_]], pindex[ps_[j]]));
                        }
                        ps = ps_;
                    }
                    else
                    {
                        // In the last ring every segment of the innermost ring forms one triangle
                        // with the centroid.
                        ip.Add(cen);
                        if (!pindex.ContainsKey(cen))
                        {
                            pindex.Add(cen, pindex.Count);
                        }
                        for (int j = 0; j < ps.Count; j++)
                        {
                            int j_ = j + 1;
                            if (j_ == ps.Count)
                            {
                                j_ -= ps.Count;
                            }
                            its.Add(new IndexTriangle(pindex[ps[j]], pindex[ps[j_]], pindex[cen]));
                        }
                    }
                }

                // Vertex array ordered by the indices given in pindex.
                Point3D[] vs = new Point3D[pindex.Count];
                foreach(Point3D key in pindex.Keys)
                {
                    vs[pindex[key]] = key;
                }
                //调整点的顶点到离质心最近的边界距离
                Dictionary<Point3D, double> pdcen = new Dictionary<Point3D, double>();
                // Maps each boundary point to its distance from the Center argument, which can
                // differ from the centroid cen.
                for(int i = 0;i < bound.Count;i++)
                {
                    pdcen.Add(bound[i], bound[i].DistanceTo(Center));
                }
                Random rd = new Random();
                // Each non-boundary vertex moves onto the ray from Center through its current
                // position, at distance tl. tl is an inverse-cube distance-weighted mean of the
                // boundary points' distances to Center, so nearer boundary points dominate.
                // Example: distance 1 to A at radius 2 and distance 2 to B at radius 4 give tl =
                // (2+0.5)/1.125 ≈ 2.22.
                for(int i = 0;i < vs.Length;i++)
                {
                    if(!pdcen.ContainsKey(vs[i]))
                    {
                        Dictionary<Point3D, double> pdw = new Dictionary<Point3D, double>();
                        foreach(Point3D key in pdcen.Keys)
                        {
                            pdw.Add(key, 1 / (key.DistanceTo(vs[i]) * key.DistanceTo(vs[i]) * key.DistanceTo(vs[i])));
                        }
                        double ws = 0;
                        foreach(double w in pdw.Values)
                        {
                            ws += w;
                        }
                        double tl = 0;
                        foreach(Point3D key in pdcen.Keys)
                        {
                            tl += pdcen[key] * pdw[key] / ws;
                        }
                        Vector3D nv = new Vector3D(Center, vs[i]);
                        nv.Normalize();
                        // Adds a jitter of length 0.05·te along a random direction with
                        // non-negative components. Random is seeded anew on each call, so results
                        // vary between runs.
                        Vector3D nv2 = new Vector3D(rd.NextDouble(), rd.NextDouble(), rd.NextDouble());
                        nv2.Normalize();
                        vs[i] = new Point3D(Center.X,Center.Y,Center.Z) + nv * tl + nv2 * te * 0.05;
                    }
                }
                // The patch is wrapped in a new ComputableMesh with no carried properties.
                return new ComputableMesh(new Mesh(vs, its.ToArray()));
            }catch(cymeTo.Core.ExtException.KnownException e)
            {
                throw e;
            }catch(Exception e)
            {
                throw e;
            }
        }
    }
}
