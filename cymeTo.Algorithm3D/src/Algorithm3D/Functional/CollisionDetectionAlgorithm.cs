/*
 * Finds where two meshes touch or overlap and reports it as contact points, a depth value, or face
 * meshes. IsMeshCollision first rejects pairs whose bounding spheres are apart. It then has
 * DetectCollision snap the vertices of both meshes onto a cubic grid of edge BOUNDING_BOX_SIZE,
 * taking the mesh2 vertices that share a cell with mesh1 as contact points; a plane fitted to
 * those points feeds CalculateOverlapDistance. The two ToothCollisionDetection overloads run this
 * test of one moved mesh against a list, gathering either a red point cloud tagged with the shared
 * static PointCloudEntityData or face meshes keyed to mesh numbers. GetCollisionMesh works on its
 * own: it matches facing vertices of two teeth on a 2D grid across the direction vec and rebuilds
 * the faces they form as new meshes.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core.Model;
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Color = System.Drawing.Color;
using Line = devDept.Eyeshot.Entities.Line;

namespace cymeTo.Algorithm3D.Functional
{
    /// <summary>
    /// Every member is static, so the class is used without an instance; its only mutable state is
    /// the entity-data prefix below.
    /// </summary>
    public class CollisionDetectionAlgorithm
    {

        /// <summary>
        /// 包围盒大小
        /// </summary>
        public const double BOUNDING_BOX_SIZE = 0.2;

        /// <summary>
        /// 点云实体数据
        /// </summary>
        private static string pointCloudEntityData = "CollisionDetection";
        /// <summary>
        /// Shared by all callers: setting it changes the EntityData prefix of every point cloud
        /// built afterwards by ToothCollisionDetection.
        /// </summary>
        public static string PointCloudEntityData
        {
            get { return CollisionDetectionAlgorithm.pointCloudEntityData; }
            set { CollisionDetectionAlgorithm.pointCloudEntityData = value; }
        }

        /// <summary>
        /// 用于判断两牙齿网格是否产生碰撞
        /// </summary>
        /// <param name="mesh1">包围盒网格1</param>
        /// <param name="mesh2">包围盒网格2</param>
        /// <param name="distance">冲突深度</param>
        /// <param name="points">冲突点</param>
        /// <returns>返回判断结果，true表示产生碰撞，false表示未产生碰撞</returns>
        public static bool IsMeshCollision(BoundingMesh mesh1, BoundingMesh mesh2, out double distance, out List<devDept.Geometry.Point3D> points)
        {

            // Left at -1 whenever the method returns false.
            distance = -1;

            // Stays empty when the sphere test fails; when the vertex test runs, it is replaced by
            // the list DetectCollision creates.
            points = new List<devDept.Geometry.Point3D>();

            //包围球求两牙齿中心的距离
            var distanceBetweenTwoMeshCentroid = mesh1.Centroid.DistanceTo(mesh2.Centroid);

            //两包围球半径之和
            var distanceOfBoundingSphereDiameter = mesh1.BoundingSphereRadius + mesh2.BoundingSphereRadius;

            // Cheap bounding-sphere rejection, e.g. centroids 10 apart with radii 4 and 5 (sum 9)
            // return false without touching vertices; spheres that exactly touch are rejected too,
            // since the test is strict.
            if (distanceBetweenTwoMeshCentroid < distanceOfBoundingSphereDiameter)
            {
                // points receives the mesh2 vertices that fall in a grid cell holding any mesh1
                // vertex.
                if (DetectCollision(mesh1.OriginalMesh, mesh2.OriginalMesh, out points))
                {

                    // The plane is fitted to the contact points only and is the reference surface
                    // for the depth.
                    var plane = Utility.FitPlane(points);//拟合平面，根据点集拟合平面

                    distance = CalculateOverlapDistance(plane, mesh1.OriginalMesh, mesh2.OriginalMesh);//计算最佳点集的距离
                    return true;
                }
            }
            else return false;

            return false;

        }

        /// <summary>
        /// 检测最小冲突深度以及冲突对象
        /// </summary>
        /// <param name="toothMoved">相对移动的牙齿</param>
        /// <param name="meshList">对象集</param>
        /// <param name="pointCloud">冲突点集</param>
        public static void ToothCollisionDetection(BoundingMesh toothMoved, List<BoundingMesh> meshList, out PointCloud pointCloud)
        {
            //用于存储冲突点的列表
            List<devDept.Geometry.Point3D> collectionPoints = new List<devDept.Geometry.Point3D>();

            double collectionDistance = 0;

            //遍历网格对象集
            foreach (BoundingMesh mesh in meshList)
            {
                List<devDept.Geometry.Point3D> points = new List<devDept.Geometry.Point3D>();

                // The return value is not checked; non-colliding pairs add nothing only because
                // their points list comes back empty.
                IsMeshCollision(toothMoved, mesh, out collectionDistance, out points);

                collectionPoints.AddRange(points);
            }

            // Built even when no point was collected, so the caller always receives a cloud,
            // possibly empty.
            pointCloud = new PointCloud(collectionPoints, 4.5f);

            if (pointCloud != null)
            {
                pointCloud.ColorMethod = colorMethodType.byEntity;
                pointCloud.Color = System.Drawing.Color.Red;
                // The tag is the prefix plus the moved mesh's OriginalMeshNum, e.g.
                // "CollisionDetection" and 12 give "CollisionDetection12", so the cloud can be
                // found again per mesh.
                pointCloud.EntityData = PointCloudEntityData + toothMoved.OriginalMeshNum;
            }
        }

        /// <summary>
        /// 获取碰撞面网格
        /// </summary>
        /// <param name="tooth1"></param>
        /// <param name="tooth2"></param>
        /// <param name="vec"></param>
        /// <param name="collisionMeshes"></param>
        public static void GetCollisionMesh(Tooth tooth1, Tooth tooth2, Vector3D vec, out Mesh[] collisionMeshes)
        {
            // Stays null on every early exit below: a null tooth, a null or zero direction, or no
            // cell shared by both teeth.
            collisionMeshes = null;
            //计算两个网格组成点集的中心点
            Point3D center1 = new Point3D();
            Point3D center2 = new Point3D();
            //判断直径，网格聚合的最小距离
            double distanceOfSurround = 0.35;
            if (tooth1 == null)
            {
                return;
            }
            if (tooth2 == null)
            {
                return;
            }
            if (vec == null || vec == Point3D.Origin)
            {
                return;
            }

            // Centroid as the plain average of vertex positions; with no vertices it stays at the
            // origin.
            for (int i = 0; i < tooth1.Vertices.Length; i++)
            {
                center1 += tooth1.Vertices[i];
            }
            if (tooth1.Vertices.Length > 0)
                center1 /= tooth1.Vertices.Length;


            for (int i = 0; i < tooth2.Vertices.Length; i++)
            {
                center2 += tooth2.Vertices[i];
            }
            if (tooth2.Vertices.Length > 0)
                center2 /= tooth2.Vertices.Length;




            // 经过点center1，法方向与vec方向相同的平面1
            var plane1 = new Plane(center1, vec);
            // 经过点center2，法方向与vec方向相反的平面2
            var plane2 = new Plane(center2, vec * -1);


            // Keeps tooth1 vertices on the side plane1's normal points to, i.e. those ahead of its
            // centre along vec; vertices exactly on the plane are dropped because the test is
            // strict.
            List<int> surroundingVerticesOfTooth1 = new List<int>();
            for (int i = 0; i < tooth1.Vertices.Length; i++)
            {
                if (tooth1.Vertices[i].DistanceTo(plane1) > 0)
                {
                    surroundingVerticesOfTooth1.Add(i);
                }
            }

            // Mirror of the above with normal -vec: tooth2 keeps the vertices lying behind its
            // centre along vec.
            List<int> surroundingVerticesOfTooth2 = new List<int>();
            for (int i = 0; i < tooth2.Vertices.Length; i++)
            {
                if (tooth2.Vertices[i].DistanceTo(plane2) > 0)
                {
                    surroundingVerticesOfTooth2.Add(i);
                }
            }



            // 把平面1上的所有点都投影（垂直贴着平面1）到平面1上
            // 如果投影后的两个点距离小于某个值d，那么认为这两个点在同一个位置
            double d = distanceOfSurround;//d是聚合距离
            // Key is a snapped 2D cell on plane1; the value holds two index lists, [0] for tooth1
            // vertices and [1] for tooth2 vertices in that cell.
            Dictionary<Point2D, List<List<int>>> dictionaryOfTooth1AndTooth2 = new Dictionary<Point2D, List<List<int>>>();
            for (int k = 0; k < surroundingVerticesOfTooth1.Count; k++)
            {
                var pointOfTooth1 = plane1.Project(tooth1.Vertices[surroundingVerticesOfTooth1[k]]);

                // Snapping lets nearby projections share a key, e.g. (0.80, -0.40) with d 0.35
                // becomes (0.70, -0.35), since 0.80/0.35 = 2.29 truncates to 2 and -0.40/0.35 =
                // -1.14 truncates to -1.
                pointOfTooth1 = NormalizePointDouble(pointOfTooth1, d);

                if (!dictionaryOfTooth1AndTooth2.ContainsKey(pointOfTooth1))
                {
                    dictionaryOfTooth1AndTooth2.Add(pointOfTooth1, new List<List<int>> {new List<int>(),new List<int>() });
                }

                dictionaryOfTooth1AndTooth2[pointOfTooth1][0].Add(surroundingVerticesOfTooth1[k]);

            }

            // 把平面2上的所有点都投影到平面1上，投影方向和vec的方向一致。
            // 如果投影后的两个点距离小于d，那么认为这两个点在同一个位置
            for (int k = 0; k < surroundingVerticesOfTooth2.Count; k++)
            {
                // Tooth2 is projected onto plane1, not plane2, so both teeth share one 2D frame;
                // the projection runs along the plane normal, i.e. along vec.
                var pointOfTooth2 = plane1.Project(tooth2.Vertices[surroundingVerticesOfTooth2[k]]);
                pointOfTooth2 = NormalizePointDouble(pointOfTooth2, d);
                // Tooth2 vertices are recorded only in cells where tooth1 already has a vertex;
                // the rest are ignored.
                if (dictionaryOfTooth1AndTooth2.ContainsKey(pointOfTooth2))
                {
                    dictionaryOfTooth1AndTooth2[pointOfTooth2][1].Add(surroundingVerticesOfTooth2[k]);
                }
            }




            // 遍历两个集合中相同点的集合，计算出这两个相同点集合内的距离最小的两点，找出两个点之间做vec变换后的距离。
            List<double> surroundingDistanceList = new List<double>();

            // Indices of vertices that will form the output meshes; the Contains checks below keep
            // each index once.
            List<int> surroundVerticesOfTooth1 = new List<int>();
            List<int> surroundVerticesOfTooth2 = new List<int>();

            foreach (var pointsInPlane1 in dictionaryOfTooth1AndTooth2.Keys)
            {
                var tooth1CellVertices = dictionaryOfTooth1AndTooth2[pointsInPlane1][0];
                var tooth2CellVertices = dictionaryOfTooth1AndTooth2[pointsInPlane1][1];

                // Each tooth1 vertex is compared only with the tooth2 vertices of its own cell,
                // never with neighbouring cells.
                for (int i = 0; i < tooth1CellVertices.Count; i++)
                {
                    double mindistance = double.MaxValue;
                    double mincosdistance = double.NaN;

                    for (int j = 0; j < tooth2CellVertices.Count; j++)
                    {
                        Vector3D vector = new Vector3D(tooth1.Vertices[tooth1CellVertices[i]], tooth2.Vertices[tooth2CellVertices[j]]);
                        var distance = vector.Length;
                        vector.Normalize();
                        var angle = Vector3D.AngleBetween(vec, vector);
                        // Folds the angle into [0, π/2], so a vector along vec and one against it
                        // count as equally aligned, e.g. 170° becomes 10°.
                        if (angle > Math.PI - angle)
                        {
                            angle = Math.PI - angle;
                        }

                        // Tracks the tooth2 vertex best aligned with vec and keeps its signed
                        // offset along vec, length times cosine of the unfolded angle; e.g. vector
                        // (0,0,-0.1) with vec (0,0,1) has angle π, folded 0, offset 0.1·cos π =
                        // -0.1.
                        if (angle < mindistance)
                        {
                            mindistance = angle;
                            mincosdistance = distance * Math.Cos(Vector3D.AngleBetween(vector, vec));
                        }

                        // Marks both vertices of any pair whose offset along vec is below 0.15:
                        // every pair where the tooth2 vertex lies behind the tooth1 vertex
                        // (negative offset) plus gaps under 0.15; the -0.1 pair above qualifies.
                        if (distance * Math.Cos(Vector3D.AngleBetween(vector, vec)) < 0.15)
                        {
                            if (!surroundVerticesOfTooth1.Contains(tooth1CellVertices[i]))
                            {
                                surroundVerticesOfTooth1.Add(tooth1CellVertices[i]);

                            }

                            if (!surroundVerticesOfTooth2.Contains(tooth2CellVertices[j]))
                            {
                                surroundVerticesOfTooth2.Add(tooth2CellVertices[j]);
                            }
                        }

                    }

                    // Stays NaN only when the cell has no tooth2 vertex, because any real angle is
                    // below double.MaxValue.
                    if (!double.IsNaN(mincosdistance))
                    {
                        surroundingDistanceList.Add(mincosdistance);
                    }
                }
            }

            // No cell held vertices from both teeth, so collisionMeshes stays null.
            if (surroundingDistanceList.Count == 0)
            {
                return;
            }
            surroundingDistanceList.Sort();

            // 和构造包围盒Mesh一样，使用surrounding网格点索引集中的点，
            // 构造两个平台Mesh。
            Dictionary<devDept.Geometry.Point3D, int> dictPoints = new Dictionary<devDept.Geometry.Point3D, int>();
            // Rebuilds tooth1's marked region as a standalone mesh: a triangle is taken only when
            // all three corners are marked, and vertices get compact new indices in order of first
            // use, keyed by position so equal coordinates share one index.
            List<IndexTriangle> triangles = new List<IndexTriangle>();

            for (int k = 0; k < tooth1.Triangles.Length; k++)
            {
                if (surroundVerticesOfTooth1.Contains(tooth1.Triangles[k].V1) &&
                    surroundVerticesOfTooth1.Contains(tooth1.Triangles[k].V2) &&
                    surroundVerticesOfTooth1.Contains(tooth1.Triangles[k].V3))
                {

                    if (!dictPoints.ContainsKey(tooth1.Vertices[tooth1.Triangles[k].V1]))
                    {
                        dictPoints.Add(tooth1.Vertices[tooth1.Triangles[k].V1], dictPoints.Count);
                    }
                    if (!dictPoints.ContainsKey(tooth1.Vertices[tooth1.Triangles[k].V2]))
                    {
                        dictPoints.Add(tooth1.Vertices[tooth1.Triangles[k].V2], dictPoints.Count);
                    }
                    if (!dictPoints.ContainsKey(tooth1.Vertices[tooth1.Triangles[k].V3]))
                    {
                        dictPoints.Add(tooth1.Vertices[tooth1.Triangles[k].V3], dictPoints.Count);
                    }

                    triangles.Add(new IndexTriangle(dictPoints[tooth1.Vertices[tooth1.Triangles[k].V1]],
                        dictPoints[tooth1.Vertices[tooth1.Triangles[k].V2]],
                         dictPoints[tooth1.Vertices[tooth1.Triangles[k].V3]]));
                }
            }

            Mesh surroundMesh1 = null;

            // Left null when no triangle qualified, e.g. when the marked vertices never make a
            // complete triangle.
            if (dictPoints.Count > 0 && triangles.Count > 0)
            {
                surroundMesh1 = new Mesh();
                surroundMesh1.Vertices = dictPoints.Keys.ToArray();
                surroundMesh1.Triangles = triangles.ToArray();
            }

            // Fresh containers so tooth2's mesh gets its own index space starting at 0.
            dictPoints = new Dictionary<Point3D, int>();
            triangles = new List<IndexTriangle>();

            // Same rebuild for tooth2, using its own marked indices.
            for (int k = 0; k < tooth2.Triangles.Length; k++)
            {
                if (surroundVerticesOfTooth2.Contains(tooth2.Triangles[k].V1) &&
                    surroundVerticesOfTooth2.Contains(tooth2.Triangles[k].V2) &&
                    surroundVerticesOfTooth2.Contains(tooth2.Triangles[k].V3))
                {

                    if (!dictPoints.ContainsKey(tooth2.Vertices[tooth2.Triangles[k].V1]))
                    {
                        dictPoints.Add(tooth2.Vertices[tooth2.Triangles[k].V1], dictPoints.Count);
                    }
                    if (!dictPoints.ContainsKey(tooth2.Vertices[tooth2.Triangles[k].V2]))
                    {
                        dictPoints.Add(tooth2.Vertices[tooth2.Triangles[k].V2], dictPoints.Count);
                    }
                    if (!dictPoints.ContainsKey(tooth2.Vertices[tooth2.Triangles[k].V3]))
                    {
                        dictPoints.Add(tooth2.Vertices[tooth2.Triangles[k].V3], dictPoints.Count);
                    }

                    triangles.Add(new IndexTriangle(dictPoints[tooth2.Vertices[tooth2.Triangles[k].V1]],
                        dictPoints[tooth2.Vertices[tooth2.Triangles[k].V2]],
                         dictPoints[tooth2.Vertices[tooth2.Triangles[k].V3]]));
                }
            }

            Mesh surroundMesh2 = null;



            if (dictPoints.Count > 0 && triangles.Count > 0)
            {
                surroundMesh2 = new Mesh();
                surroundMesh2.Vertices = dictPoints.Keys.ToArray();
                surroundMesh2.Triangles = triangles.ToArray();
            }

            // Always two slots, tooth1 then tooth2; either may be null on its own.
            collisionMeshes = new Mesh[] { surroundMesh1, surroundMesh2 };
        }

        /// <summary>
        /// 两网格是否接触
        /// </summary>
        /// <param name="toothMoved"></param>
        /// <param name="meshList"></param>
        /// <param name="collectionMeshs"></param>
        public static void ToothCollisionDetection(BoundingMesh toothMoved, List<BoundingMesh> meshList, out Dictionary<Mesh, string> collectionMeshs)
        {
            // Any exception inside, including from CreateCollisionFace, surfaces as a new
            // Exception with a fixed message and no inner exception.
            try
            {
                //用于存储冲突网格的对象列表
                collectionMeshs = new Dictionary<Mesh, string>();

                double collectionDistance = 0;

                //遍历网格对象集
                foreach (BoundingMesh mesh in meshList)
                {
                    List<devDept.Geometry.Point3D> points = new List<devDept.Geometry.Point3D>();

                    // Only pairs that pass both the sphere test and the grid test produce faces.
                    if (CollisionDetectionAlgorithm.IsMeshCollision(toothMoved, mesh, out collectionDistance, out points))
                    {
                        // The contact points and both meshes go to Area.CreateCollisionFace; the
                        // code labels its first result with the moved mesh's number and its second
                        // with the other mesh's.
                        var meshes = Area.CreateCollisionFace(points, toothMoved, mesh, 5, Color.Black);

                        if (meshes != null)
                        {
                            var entity1 = meshes[0].Item1;//第一个网格

                            var entity2 = meshes[1].Item1;//第二个网格

                            // The moved mesh number is zero-padded to two digits (7 gives "07")
                            // while the other uses plain formatting (7 gives "7"); the indexer
                            // overwrites rather than throws if a face mesh is already a key.
                            collectionMeshs[entity1] = toothMoved.Num.ToString("D2");
                            collectionMeshs[entity2] = mesh.Num.ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw new Exception("An error has occurred in method that cymeTo.Algorithm3D.ToothCollisionDetection");
            }
        }


        /// <summary>
        /// 冲突检测：遍历包围盒顶点列表，查看平分值过后是否在碰撞点集之中，是返回true，不是返回false
        /// </summary>
        /// <param name="mesh1">包围盒网格1</param>
        /// <param name="mesh2">包围盒网格2</param>
        /// <param name="collisionPoints">用于存储碰撞点集</param>
        /// <returns>bool</returns>
        private static bool DetectCollision(Mesh mesh1, Mesh mesh2, out List<devDept.Geometry.Point3D> collisionPoints)
        {
            double bounding_box_size = BOUNDING_BOX_SIZE;// 包围盒大小
            collisionPoints = new List<Point3D>();//用于存储碰撞点集

            // Maps each occupied grid cell of mesh1 to its vertex count; later only the presence
            // of a key is checked.
            var dictEpsilonVertices = new Dictionary<devDept.Geometry.Point3D, int>();

            for (int i = 0; i < mesh1.Vertices.Length; i++)
            {
                // With cell edge 0.2, x 0.53 snaps to 0.4 and x -0.53 to -0.4, because the cast
                // truncates toward zero.
                devDept.Geometry.Point3D p = NormalizePointDouble(mesh1.Vertices[i], bounding_box_size);
                if (dictEpsilonVertices.ContainsKey(p))
                {
                    dictEpsilonVertices[p]++;
                }
                else
                {
                    dictEpsilonVertices.Add(p, 1);
                }
            }

            for (int i = 0; i < mesh2.Vertices.Length; i++)
            {
                devDept.Geometry.Point3D p = NormalizePointDouble(mesh2.Vertices[i], bounding_box_size);
                // A mesh2 vertex counts as contact when it lands in any cell holding a mesh1
                // vertex; vertices that are close but on opposite sides of a cell border are not
                // matched.
                if (dictEpsilonVertices.ContainsKey(p))
                {
                    // The unsnapped mesh2 vertex is stored, so the plane fit works on real
                    // coordinates.
                    collisionPoints.Add(mesh2.Vertices[i]);
                }
            }

            if (collisionPoints.Count > 0) { return true; }

            return false;
        }

        /// <summary>
        /// 点集归一化
        /// </summary>
        /// <param name="p">点集</param>
        /// <param name="value">阈值</param>
        /// <returns>归一化后点坐标</returns>
        public static Point3D NormalizePointDouble(Point3D p, double value)
        {
            // The truncating cast snaps each coordinate toward zero to a multiple of value, so the
            // cell around zero spans (-value, value), twice as wide as the others; e.g. value 0.2
            // maps both 0.19 and -0.19 to 0.
            return new Point3D()
            {
                X = ((int)(p.X / value)) * value,
                Y = ((int)(p.Y / value)) * value,
                Z = ((int)(p.Z / value)) * value
            };
        }

        /// <summary>
        /// 点集归一化
        /// </summary>
        /// <param name="p">点集</param>
        /// <param name="value">阈值</param>
        /// <returns>归一化后点坐标</returns>
        public static Point2D NormalizePointDouble(Point2D p, double value)
        {
            // Same truncation on X and Y; GetCollisionMesh uses the result as the cell key on
            // plane1.
            return new Point3D()
            {
                X = ((int)(p.X / value)) * value,
                Y = ((int)(p.Y / value)) * value,
            };
        }

        /// <summary>
        /// 计算平均碰撞深度
        /// </summary>
        /// <param name="plane">拟合结果后基准平面</param>
        /// <param name="mesh1">包围盒网格1</param>
        /// <param name="mesh2">包围盒网格2</param>
        /// <returns>平均碰撞深度</returns>
        private static double CalculateOverlapDistance(Plane plane, Mesh mesh1, Mesh mesh2)
        {
            // Sum of one reach value per mesh.
            double commonTotalDistance = 0;//用于存储公共距离

            var mindistance = double.MaxValue;//最小距离
            var maxDistance = double.MinValue;//最大距离
            int plusNum = 0;//+数
            int minusNum = 0;//-数
            // The code uses the sign of each distance to split the vertices into the two sides of
            // the plane.
            foreach (var p in mesh1.Vertices)
            {
                double currentDistance = p.DistanceTo(plane);
                if (currentDistance > maxDistance) { maxDistance = currentDistance; }
                if (currentDistance < mindistance) { mindistance = currentDistance; }
                if (currentDistance > 0) { plusNum += 1; }
                if (currentDistance < 0) { minusNum += 1; }

            }
            // The majority side decides: a mesh mostly on the positive side adds how far it
            // reaches into the negative side (|min|), otherwise how far it reaches into the
            // positive side (max), ties included; e.g. mesh1 {3, 2, -0.5} adds 0.5 and mesh2 {-4,
            // -1, 0.3} adds 0.3, giving 0.8.
            if (plusNum > minusNum) { commonTotalDistance += Math.Abs(mindistance); }
            else { commonTotalDistance += maxDistance; }

            // Reset so mesh2 is measured independently of mesh1.
            mindistance = double.MaxValue;
            maxDistance = double.MinValue;
            plusNum = 0;
            minusNum = 0;
            foreach (var p in mesh2.Vertices)
            {
                double currentDistance = p.DistanceTo(plane);

                if (currentDistance > maxDistance) { maxDistance = currentDistance; }
                if (currentDistance < mindistance) { mindistance = currentDistance; }
                if (currentDistance > 0) { plusNum += 1; }
                if (currentDistance < 0) { minusNum += 1; }

            }
            // With no vertices both counts are 0 and maxDistance is still double.MinValue, which
            // is then added.
            if (plusNum > minusNum) { commonTotalDistance += Math.Abs(mindistance); }
            else { commonTotalDistance += maxDistance; }

            return commonTotalDistance;
        }

    }
}
