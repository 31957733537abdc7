/*
 * Finds the triangles of two meshes that lie in their zone of contact, starting from a cloud of
 * contact points, and turns each side into a display mesh with boundary lines. CreateCollisionFace
 * calls InspectCollisionTriangles, which groups nearby points into clusters of at least three and
 * builds one Area per cluster. Each Area fits a plane to its cluster and keeps a bounding
 * rectangle in that plane's axes. SearchInterTriangles then grows a set of vertices from each mesh
 * inside the rectangle, pairs vertices that fall into the same grid cell, keeps pairs by their
 * distances to the plane and collects the triangles whose three vertices are all kept. CreateMesh
 * re-indexes those triangles, removes triangles made only of boundary vertices, smooths the
 * boundary and emits lines along it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;

namespace cymeTo.Algorithm3D.Functional
{
    /// <summary>
    /// An instance holds the state of one cluster (plane, projections, rectangle and boundary
    /// keys); only the static methods create instances, and instance methods require a non-null
    /// plane.
    /// </summary>
    public class Area
    {
        private Plane plane; // плоскость области пересечения
        private List<Point2D> points2d; // точки границы области в 2д
        private List<Point3D> points3d; // точки границы области в 3д
        /// <summary>
        /// Bounds are coordinates along plane.AxisX and plane.AxisY measured from plane.Origin;
        /// they are set once in the constructor and read only by PointProjectInArea.
        /// </summary>
        private double maxX, minX, maxY, minY; // границы области на плоскости

        /// <summary>
        /// Used as a set: every value is 0 and only key membership is tested, so a mesh vertex
        /// matches the boundary when it yields the same key from NormalizePointDouble with step
        /// 0.2.
        /// </summary>
        private Dictionary<Point3D, int> _points3d; // нормализованные точки границы области в 3д для поиска вершин

        /// <summary>
        /// Создание пустой области
        /// </summary>
        private Area()
        {
        }

        /// <summary>
        /// Создание области с заданными границей и плоскостью
        /// </summary>
        /// <param name="points">точки границы области</param>
        /// <param name="v12">направление от первого меша ко второму</param>
        private Area(List<Point3D> points, Vector3D v12)
        {
            try
            {
                // Returning early leaves plane null, and InspectCollisionTriangles skips any Area
                // whose plane is null, so a cluster of fewer than three points produces no
                // triangles.
                if (points == null || points.Count < 3)
                    return;
                plane = Utility.FitPlane(points);
                if (plane == null)
                {
                    return;
                }

                // The origin is replaced by the centroid of the points, so the rectangle bounds
                // below are measured from the cluster's centre.
                plane.Origin = CalcCenter(points); // центр тяжести особенностей границы
                // Flipping only when the dot product is negative makes the plane normal point from
                // the first mesh's side toward the second's; with AxisZ (0,0,1) and v12 (0,0,-1)
                // the dot is -1, so AxisZ becomes (0,0,-1).
                if (Vector3D.Dot(plane.AxisZ, v12) < 0) // ориентация плоскости
                    plane.AxisZ *= -1;

                points2d = new List<Point2D>();
                points3d = new List<Point3D>();
                _points3d = new Dictionary<Point3D, int>();

                double mx = double.MinValue;
                double my = double.MinValue;
                double mix = double.MaxValue;
                double miy = double.MaxValue;
                for (int i = 0; i < points.Count; i++)
                {
                    // Each point is copied, so the stored boundary does not share Point3D objects
                    // with the caller's list.
                    Point3D pi = new Point3D(points[i].X, points[i].Y, points[i].Z);
                    Point2D p = plane.Project(pi); // точки границы в плоскости области
                    points2d.Add(p);
                    points3d.Add(pi);

                    // Duplicate keys are skipped, so boundary points that give the same key are
                    // stored once.
                    Point3D key = CollisionDetectionAlgorithm.NormalizePointDouble(pi, 0.2);

                    if (!_points3d.ContainsKey(key))
                        _points3d.Add(key, 0);

                    // The offset of the projection from the origin is dotted with each axis to get
                    // its coordinates in the plane frame, which feed the running extremes.
                    Vector2D vec = new Vector2D(plane.Origin, p);
                    if (Vector2D.Dot(vec, plane.AxisX) > mx)
                        mx = Vector2D.Dot(vec, plane.AxisX);
                    if (Vector2D.Dot(vec, plane.AxisX) < mix)
                        mix = Vector2D.Dot(vec, plane.AxisX);
                    if (Vector2D.Dot(vec, plane.AxisY) > my)
                        my = Vector2D.Dot(vec, plane.AxisY);
                    if (Vector2D.Dot(vec, plane.AxisY) < miy)
                        miy = Vector2D.Dot(vec, plane.AxisY);
                }

                // The loop runs for at least three points, so the MinValue and MaxValue starting
                // values are always replaced before being stored.
                maxX = mx;
                maxY = my;
                minX = mix;
                minY = miy;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Метод поиска пересекающихся треугольников в области плоскости.
        /// Вершины обоих мешей, попадающие в область, раскладываются по коробкам,
        /// в общих коробках ищутся ближайшие пары вершин, по положению
        /// относительно плоскости отбираются пересекающиеся вершины,
        /// а по ним - треугольники каждого меша.
        /// </summary>
        /// <param name="mesh1">первый меш</param>
        /// <param name="mesh2">второй меш</param>
        /// <returns>треугольники первого и второго мешей</returns>
        private List<IndexTriangle>[] SearchInterTriangles(BoundingMesh mesh1, BoundingMesh mesh2)
        {
            try
            {
                // Slot 0 always refers to mesh1 and slot 1 to mesh2; CreateCollisionFace relies on
                // this order.
                List<IndexTriangle>[] interTriangles =
                        new List<IndexTriangle>[] {new List<IndexTriangle>(), new List<IndexTriangle>()};
                //**************************************************************//
                // Каждая точка в плоскости области отображается в треугольники,
                // которые содержат данную точку первого меша
                var ps1 = MapMeshToArea(mesh1);
                //**************************************************************//
                // Аналогично первому шагу только для второго меша
                var ps2 = MapMeshToArea(mesh2);

                // Cell size for grouping projections: with step 0.5, projections that
                // NormalizePointDouble maps to the same key share a cell, and only vertices of the
                // two meshes that land in a shared cell are compared later.
                double boxLen = 0.5;
                var box1 = CalcVerticesBox(ps1, boxLen);
                var box2 = CalcVerticesBox(ps2, boxLen);

                //**************************************************************//
                // Основные точки, которые реально находятся в пересечении 
                // для первого и второго мешей
                var mesh1Points = CheckInterVertices(box1, mesh1, ps1, box2, mesh2, ps2);
                //**************************************************************//
                // Треугольники, которые входят в пересечения
                // Из точек для первого и второго мешей
                interTriangles[0] = VerticesOnTriangles(mesh1, mesh1Points[0]);
                // VerticesOnTriangles adds vertices to the dictionary it is given, so each mesh
                // gets its own dictionary from CheckInterVertices and the two sets do not mix.
                interTriangles[1] = VerticesOnTriangles(mesh2, mesh1Points[1]);

                return interTriangles;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Отображение треугольников в точках coords
        /// </summary>
        /// <param name="mesh">треугольники на входе всего лишь индексы точек mesh-а</param>
        /// <param name="indices">Индексы точек mesh-а принадлежащих коллизии</param>
        /// <returns>Треугольники на выходе</returns>
        private List<IndexTriangle> VerticesOnTriangles(BoundingMesh mesh, Dictionary<int, int> indices)
        {
            try
            {
                List<IndexTriangle> tris = new List<IndexTriangle>();
                // The pass runs in index order and adds to indices as it goes, so a vertex added
                // here counts as selected for every later vertex; with a vertex 5 whose neighbours
                // are 2 and 7 both selected, 5 joins the set even though no pair chose it.
                for (int i = 0; i < mesh.OriginalMesh.Vertices.Length; i++)
                {
                    int selectedNeighbours = 0;
                    for (int j = 0; j < mesh.P2Points[i].Count; j++)
                    {
                        if (indices.ContainsKey(mesh.P2Points[i][j]))
                            selectedNeighbours++;
                    }

                    // A vertex with no neighbours has a count of zero, which equals selectedNeighbours, so
                    // isolated vertices are always added.
                    if (selectedNeighbours == mesh.P2Points[i].Count)
                        if (!indices.ContainsKey(i))
                            indices.Add(i, 0);
                }
                // A triangle is kept only when all three of its vertices are in the set, so a
                // triangle with one vertex outside the set is dropped.
                for (int i = 0; i < mesh.OriginalMesh.Triangles.Length; i++)
                    if (indices.ContainsKey(mesh.OriginalMesh.Triangles[i].V1) &&
                        indices.ContainsKey(mesh.OriginalMesh.Triangles[i].V2) &&
                        indices.ContainsKey(mesh.OriginalMesh.Triangles[i].V3))
                        tris.Add(mesh.OriginalMesh.Triangles[i]);
                return tris;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Метод проверки точек треугольников, попавших в коробки,
        /// возможно пересекающихся точек.  
        /// </summary>
        /// <param name="box1">коробки первого меша</param>
        /// <param name="ps1">проецируемы точки треугольников на плоскость</param>
        /// <param name="box2">коробки второго меша</param>
        /// <param name="ps2">проецируемы точки треугольников на плоскость</param>
        /// <returns>индексы пересекающихся вершин первого и второго мешей</returns>
        private Dictionary<int, int>[] CheckInterVertices(
            Dictionary<Point2D, List<int>> box1,
            BoundingMesh mesh1, Dictionary<Point2D, List<int>> ps1,
            Dictionary<Point2D, List<int>> box2,
            BoundingMesh mesh2, Dictionary<Point2D, List<int>> ps2)
        {
            try
            {
                Dictionary<int, int>[] ptsIndex =
                    new Dictionary<int, int>[] { new Dictionary<int, int>(), new Dictionary<int, int>() };
                // First pass: each first-mesh vertex in a cell shared with the second mesh is
                // paired with the nearest second-mesh vertex in that same cell.
                foreach (Point2D pt1 in box1.Keys)
                {
                    if (box2.ContainsKey(pt1))
                    {
                        foreach (int ind1 in box1[pt1])
                        {
                            double mind = double.MaxValue;
                            // The sentinel -1 stays only when no candidate in the cell is closer
                            // than double.MaxValue, and then the vertex is skipped.
                            int ind2 = -1;
                            foreach (int ind in box2[pt1])
                            {
                                double h = mesh1.OriginalMesh.Vertices[ind1].DistanceTo(mesh2.OriginalMesh.Vertices[ind]);
                                if (h < mind)
                                {
                                    mind = h;
                                    ind2 = ind;
                                }
                            }
                            if (ind2 != -1)
                            {
                                double dist1 = mesh1.OriginalMesh.Vertices[ind1].DistanceTo(plane);
                                double dist2 = mesh2.OriginalMesh.Vertices[ind2].DistanceTo(plane);
                                // Both vertices are marked when the first-mesh vertex is at least
                                // as far from the plane as its partner; with dist1 0.3 and dist2
                                // 0.1 the difference 0.2 is not negative, so both indices are
                                // added.
                                if (dist1 - dist2 >= 0)
                                {
                                    if (!ptsIndex[0].ContainsKey(ind1))
                                        ptsIndex[0].Add(ind1, 0);
                                    if (!ptsIndex[1].ContainsKey(ind2))
                                        ptsIndex[1].Add(ind2, 0);
                                }
                            }
                        }
                    }
                }
                // Second pass with the roles swapped: each second-mesh vertex is paired with its
                // nearest first-mesh vertex, so pairs the first pass missed are found from the
                // other side.
                foreach (Point2D pt1 in box2.Keys)
                {
                    if (box1.ContainsKey(pt1))
                    {
                        foreach (int ind1 in box2[pt1])
                        {
                            double mind = double.MaxValue;
                            int ind2 = -1;
                            foreach (int ind in box1[pt1])
                            {
                                double h = mesh2.OriginalMesh.Vertices[ind1].DistanceTo(mesh1.OriginalMesh.Vertices[ind]);
                                if (h < mind)
                                {
                                    mind = h;
                                    ind2 = ind;
                                }
                            }
                            if (ind2 != -1)
                            {
                                double dist1 = mesh2.OriginalMesh.Vertices[ind1].DistanceTo(plane);
                                double dist2 = mesh1.OriginalMesh.Vertices[ind2].DistanceTo(plane);
                                // The test is reversed because the roles are swapped, so it keeps
                                // the same rule as the first pass: the first-mesh vertex must be
                                // at least as far from the plane as the second-mesh vertex.
                                if (dist1 - dist2 <= 0)
                                {
                                    if (!ptsIndex[0].ContainsKey(ind2))
                                        ptsIndex[0].Add(ind2, 0);
                                    if (!ptsIndex[1].ContainsKey(ind1))
                                        ptsIndex[1].Add(ind1, 0);
                                }
                            }
                        }
                    }
                }
                return ptsIndex;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Проверка того, что данная точка в области
        /// </summary>
        /// <param name="p">проверяемая точка</param>
        /// <returns>true, если проекция точки лежит в границах области</returns>
        private bool PointProjectInArea(Point3D p)
        {
            try
            {
                Point2D pro = plane.Project(p);

                Vector2D vec = new Vector2D(plane.Origin, pro);
                double x = Vector2D.Dot(vec, plane.AxisX);
                double y = Vector2D.Dot(vec, plane.AxisY);
                // The bounds are inclusive; with minX -1 and maxX 2 a projection at x = 2 is
                // inside and one at x = 2.01 is outside.
                return x <= maxX && x >= minX && y <= maxY && y >= minY;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        
        /// <summary>
        /// Индексы вершин меша, совпадающих с точками границы области
        /// в пределах точности
        /// </summary>
        private List<int> PointsToIndices(BoundingMesh mesh)
        {
            try
            {
                List<int> indices = new List<int>();
                // Every vertex of the mesh is keyed with step 0.2 and tested, so the seeds are the
                // vertices that match a stored boundary point within that grid.
                for (int i = 0; i < mesh.OriginalMesh.Vertices.Length; i++)
                    if (_points3d.ContainsKey(CollisionDetectionAlgorithm.NormalizePointDouble(mesh.OriginalMesh.Vertices[i], 0.2)))
                        indices.Add(i);
                return indices;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private Dictionary<Point2D, List<int>> MapMeshToArea(BoundingMesh mesh)
        {
            try
            {
                // Каждой вершине mesh, которая попадает в область плоскости,
                // Сопоставляется ключ с координатой вершины точки на плоскости
                Dictionary<Point2D, List<int>> ps = new Dictionary<Point2D, List<int>>();
                // The seeds are boundary-matching vertices; the search below spreads from them
                // through mesh neighbours.
                List<int> newActive = PointsToIndices(mesh);

                List<int> newActive1 = new List<int>();
                // dict marks vertices already visited and dict1 marks vertices already placed in
                // ps; in both, only the keys are used.
                Dictionary<int, int> dict = new Dictionary<int, int>();

                Dictionary<int, int> dict1 = new Dictionary<int, int>();

                newActive1.AddRange(newActive);

                // Breadth-first spread: each round expands the vertices found in the previous
                // round, and it stops when a round finds nothing new.
                while (newActive1.Count > 0)
                {
                    List<int> newActive2 = new List<int>();
                    for (int i = 0; i < newActive1.Count; i++)
                    {
                        // A vertex is marked visited before its neighbours are examined, so it
                        // enters ps only if an earlier vertex first discovered it as a neighbour.
                        if (!dict.ContainsKey(newActive1[i]))
                            dict.Add(newActive1[i], 0);
                        for (int j = 0; j < mesh.P2Points[newActive1[i]].Count; j++)
                        {
                            if (!dict.ContainsKey(mesh.P2Points[newActive1[i]][j]))
                            {
                                // Neighbours are marked visited even when their projection falls
                                // outside the rectangle, so the spread never passes through
                                // vertices outside the area.
                                dict.Add(mesh.P2Points[newActive1[i]][j], 0);
                                if (PointProjectInArea(mesh.OriginalMesh.Vertices[mesh.P2Points[newActive1[i]][j]])
                                    && !dict1.ContainsKey(mesh.P2Points[newActive1[i]][j]))
                                {
                                    dict1.Add(mesh.P2Points[newActive1[i]][j], 0);
                                    newActive2.Add(mesh.P2Points[newActive1[i]][j]);
                                    Point2D pro = plane.Project(mesh.OriginalMesh.Vertices[mesh.P2Points[newActive1[i]][j]]);
                                    // The key is the projected point itself, so vertices with the
                                    // same projection share one list.
                                    if (ps.ContainsKey(pro))
                                        ps[pro].Add(mesh.P2Points[newActive1[i]][j]);
                                    else
                                        ps.Add(pro, new List<int> { mesh.P2Points[newActive1[i]][j] });
                                }
                            }
                        }
                    }
                    // Every vertex enters newActive2 at most once because of the visited check, so
                    // the loop ends after at most one round per reachable vertex.
                    newActive1 = newActive2;
                }

                return ps;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Заключение полученной коллизии в коробки для 
        /// последующей обработки пересекающихся вершин, которые вначале
        /// проверяются на попадание в одинаковые коробки точек треугольников для двух мешей,
        /// а потом уже в этих коробках ищутся действительно пересекающиеся точки
        /// и по ним находятся пересекающиеся треугольники.
        /// </summary>
        /// <param name="ps">проекции вершин на плоскость</param>
        /// <param name="value">размер коробки</param>
        /// <returns>вершины, сгруппированные по коробкам</returns>
        private Dictionary<Point2D, List<int>> CalcVerticesBox(Dictionary<Point2D, List<int>> ps, double value)
        {
            try
            {
                Dictionary<Point2D, List<int>> box = new Dictionary<Point2D, List<int>>();
                foreach (Point2D p in ps.Keys)
                {
                    // Projections are snapped to the grid of size value, so several projections
                    // can fall into one cell and their vertex lists are merged.
                    Point2D normPoint = CollisionDetectionAlgorithm.NormalizePointDouble(p, value);
                    if (box.ContainsKey(normPoint))
                        box[normPoint].AddRange(ps[p]);
                    else
                        box.Add(normPoint, ps[p]);
                }

                return box;
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Вычисления центра тяжести вершин
        /// </summary>
        /// <param name="pts">Вершины</param>
        /// <returns>Центр тяжести</returns>
        private static Point3D CalcCenter(IList<Point3D> pts)
        {
            try
            {
                // Находим центральную точку
                Point3D pt = new Point3D(0, 0, 0);
                for (int i = 0; i < pts.Count; i++)
                    pt += pts[i];
                // An empty list would divide by zero; the constructor only calls this with at
                // least three points.
                pt /= pts.Count;
                return pt;
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Вычисление пересекающихся треугольников.
        /// </summary>
        /// <param name="points">Точки пересечения мешей. 
        /// Предполагается, что треугольники, входящие в пересечение, находится вблизи данных точек.
        /// Алгоритм пытается найти треугольники начиная с начальной точки итеративно постепенно двигаясь вдоль точек вместе с 
        /// sphere field</param>
        /// <param name="mesh1">Первый меш</param>
        /// <param name="mesh2">Второй меш</param>
        /// <returns>Треугольники первого и второго мешей или null, если точек меньше трёх</returns>
        private static List<IndexTriangle>[] InspectCollisionTriangles(List<Point3D> points,
            BoundingMesh mesh1, BoundingMesh mesh2)
        {
            try
            {
                // Fewer than three points cannot form a plane, so null is returned and
                // CreateCollisionFace passes it on to its caller.
                if (points.Count < 3)
                    return null;

                // Distance threshold for linking contact points: two points closer than 2 units
                // belong to the same cluster.
                double cnt = 2; // Константа основного инспектирующего цикла

                List<List<Point3D>> listOfpoints = new List<List<Point3D>>();
                Dictionary<Point3D, int> dict = new Dictionary<Point3D, int>();

                List<Point3D> ptIter = new List<Point3D>();
                ptIter.Add(points[0]);
                dict.Add(points[0], 0);

                List<Point3D> actualArea = new List<Point3D>();
                actualArea.Add(points[0]);

                // Clustering example: points A(0,0,0), B(1.5,0,0), C(3,0,0) and D(10,0,0) give A
                // then B then C, after which the frontier is empty and [A,B,C] is saved; D starts
                // a new cluster, all points are then visited, and [D] is dropped because it has
                // fewer than three points.
                while (true)
                {
                    List<Point3D> newPtIter = new List<Point3D>();
                    for (int i = 0; i < ptIter.Count; i++)
                        for (int j = 0; j < points.Count; j++)
                            if (!dict.ContainsKey(points[j]) &&
                                points[j].DistanceTo(ptIter[i]) < cnt) // Поиск областей в поле точек пересечения
                            {
                                dict.Add(points[j], 0);
                                newPtIter.Add(points[j]);
                                actualArea.Add(points[j]);
                            }
                    // Once every point is visited, the current cluster is saved if it has at least
                    // three points, and the loop ends.
                    if (points.All(p => dict.ContainsKey(p)))
                    {
                        if (actualArea.Count == 0 || actualArea.Count < 3)
                            break;
                        listOfpoints.Add(actualArea);
                        break;
                    }

                    // An empty frontier with points still unvisited closes the current cluster and
                    // starts a new one from the first unvisited point.
                    if (newPtIter.Count == 0)
                    {
                        if (actualArea.Count >= 3)
                            listOfpoints.Add(actualArea);
                        actualArea = new List<Point3D>();
                        for (int j = 0; j < points.Count; j++)
                            if (!dict.ContainsKey(points[j]))
                            {
                                // The new seed is neither marked nor added to the cluster here;
                                // the next round adds it through its zero distance to itself, so
                                // progress is guaranteed and the loop terminates.
                                newPtIter.Add(points[j]);
                                break;
                            }
                    }
                    ptIter = newPtIter;
                }

                Point3D cpoint = mesh1.Centroid;

                Point3D spoint = mesh2.Centroid;

                // Direction from the first mesh's centroid to the second's; each Area uses it to
                // orient its plane normal.
                Vector3D v12 = new Vector3D(cpoint, spoint);
                v12.Normalize();

                Area[] areas = new Area[listOfpoints.Count];
                for (int i = 0; i < areas.Length; i++)
                    areas[i] = new Area(listOfpoints[i], v12);

                List<IndexTriangle>[] tris =
                    new List<IndexTriangle>[] {new List<IndexTriangle>(), new List<IndexTriangle>()};

                for (int i = 0; i < areas.Length; i++)
                {
                    // Areas whose plane could not be fitted are skipped, so the result can hold
                    // empty lists even when clusters exist.
                    if (areas[i].plane != null)
                    {
                        var x = areas[i].SearchInterTriangles(mesh1, mesh2); // Поиск треугольников в заданной области
                        // Triangles from all areas are concatenated; a triangle found by two areas
                        // appears twice here.
                        tris[0].AddRange(x[0]);
                        tris[1].AddRange(x[1]);
                    }
                }

                return tris;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Метод визуальной репрезентации полученных данных о коллизии.
        /// Найденные треугольники упаковываются в формат Mesh трёхмерной библиотеки
        /// с переиндексацией вершин, у меша удаляются наплывы,
        /// затем создается объект ComputableMesh, граница которого сглаживается.
        /// После по граничным рёбрам получившегося меша
        /// генерируются линии объекта визуализации.
        /// </summary>
        /// <param name="origMesh">Исходный меш</param>
        /// <param name="tris">Найденные треугольники</param>
        /// <param name="edgesWidth">Толщина линий границы</param>
        /// <param name="edgesColor">Цвет линий границы</param>
        /// <returns>Меш зоны коллизии и линии его границы</returns>
        private static Tuple<Mesh, List<Line>> CreateMesh(BoundingMesh origMesh, List<IndexTriangle> tris,
            float edgesWidth, Color edgesColor)
        {
            try
            {
                // New vertex indices are given in order of first appearance, so vertices with
                // equal coordinates share one index in the output mesh.
                Dictionary<Point3D, int> dpts = new Dictionary<Point3D, int>();
                Dictionary<IndexTriangle, int> dtris = new Dictionary<IndexTriangle, int>();
                for (int i = 0; i < tris.Count; i++)
                {
                    int[] indices = new int[] {tris[i].V1, tris[i].V2, tris[i].V3};
                    for (int j = 0; j < indices.Length; j++)
                    {
                        Point3D pt =
                            new Point3D(origMesh.OriginalMesh.Vertices[indices[j]].X, origMesh.OriginalMesh.Vertices[indices[j]].Y, origMesh.OriginalMesh.Vertices[indices[j]].Z);
                        if (!dpts.ContainsKey(pt))
                            dpts.Add(pt, dpts.Count);
                    }

                }
                // Проставление правильных индексов для треугольников
                for (int i = 0; i < tris.Count; i++)
                {
                    // Each triangle is rebuilt with indices into dpts and passed through dtris
                    // before the mesh is built.
                    IndexTriangle tri = new SmoothTriangle(
                        dpts[origMesh.OriginalMesh.Vertices[tris[i].V1]],
                        dpts[origMesh.OriginalMesh.Vertices[tris[i].V2]],
                        dpts[origMesh.OriginalMesh.Vertices[tris[i].V3]]);
                    if (!dtris.ContainsKey(tri))
                        dtris.Add(tri, 0);
                }
                // Строим меш
                Mesh m = new Mesh(dpts.Keys.ToArray<Point3D>(), dtris.Keys.ToArray<IndexTriangle>());

                // Удаление наплывов у меша
                m = DeleteMeshEdges(m);
                // Используем библиотеку вычислений с мешами
                ComputableMesh msh =
                    new ComputableMesh(m, ComputableMesh.meshType.withPoints2PointsAndPoints2FacetsAndUnsortedBound);

                // The boundary set is taken once, before smoothing, and is not recomputed while
                // vertices move.
                HashSet<int> bound = new HashSet<int>();
                for (int i = 0; i < msh.UnsortedBound.Length; i++)
                    bound.Add(msh.UnsortedBound[i]);

                // Buffer for the new positions, so each iteration reads only the previous
                // iteration's positions; the name does not mean these vertices are removed.
                Point3D[] todelete = new Point3D[msh.UnsortedBound.Length];

                int iter = 0;
                const int maxIter = 5;
                const double wheight = 0.5;
                
                // Сильное сглаживание наплывов
                while (iter != maxIter)
                {
                    for (int i = 0; i < msh.UnsortedBound.Length; i++)
                    {
                        Point3D pt = new Point3D(0, 0, 0);
                        int boundaryNeighbours = 0;
                        for (int j = 0; j < msh.p2Points[msh.UnsortedBound[i]].Count; j++)
                        {
                            if (bound.Contains(msh.p2Points[msh.UnsortedBound[i]][j]))
                            {
                                boundaryNeighbours++;
                                pt += msh.Vertices[msh.p2Points[msh.UnsortedBound[i]][j]];
                            }
                        }
                        // Vertices with fewer than two boundary neighbours keep their position; a
                        // vertex at (0,0,0) with boundary neighbours (2,0,0) and (0,2,0) averages
                        // to (1,1,0) and moves to (0.5,0.5,0).
                        if (boundaryNeighbours < 2)
                            todelete[i] = msh.Vertices[msh.UnsortedBound[i]];
                        else
                            todelete[i] = (1d - wheight) * msh.Vertices[msh.UnsortedBound[i]] + wheight * pt / boundaryNeighbours;
                    }
                    // Positions are written only after all of them are computed, so the order of
                    // UnsortedBound does not affect the result.
                    for (int i = 0; i < msh.UnsortedBound.Length; i++)
                        msh.Vertices[msh.UnsortedBound[i]] = todelete[i];
                    iter++;
                }

                // Построение линий границ по граням
                List<Line> lns = new List<Line>();
                // A line is created for every neighbour of a boundary vertex that is also in the
                // boundary set, using the smoothed positions.
                for (int i = 0; i < msh.UnsortedBound.Length; i++)
                {
                    for (int j = 0; j < msh.p2Points[msh.UnsortedBound[i]].Count; j++)
                    {
                        if (bound.Contains(msh.p2Points[msh.UnsortedBound[i]][j]))
                        {
                            Line ln = new Line(msh.Vertices[msh.UnsortedBound[i]],
                                msh.Vertices[msh.p2Points[msh.UnsortedBound[i]][j]])
                            {
                                LineWeightMethod = colorMethodType.byLayer,
                                LineWeight = edgesWidth,
                                ColorMethod = colorMethodType.byLayer,
                                Color = edgesColor
                            };

                            lns.Add(ln);
                        }
                    }
                }

                return new Tuple<Mesh, List<Line>>(msh.Mesh, lns);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Удаление наплывов меша
        /// </summary>
        /// <param name="mesh">Меш с наплывами</param>
        /// <returns>Меш без наплывов</returns>
        private static Mesh DeleteMeshEdges(Mesh mesh)
        {
            // A triangle is dropped only when all three of its vertices are boundary vertices;
            // triangles with at least one other vertex are kept and re-indexed.
            ComputableMesh compMesh = new ComputableMesh(mesh, ComputableMesh.meshType.withPoints2PointsAndUnsortedBound);
            HashSet<int> bound = new HashSet<int>();
            for (int i = 0; i < compMesh.UnsortedBound.Length; i++)
                bound.Add(compMesh.UnsortedBound[i]);

            Dictionary<Point3D, int> dPoints = new Dictionary<Point3D, int>();
            for (int i = 0; i < compMesh.Triangles.Length; i++)
            {
                if (!bound.Contains(compMesh.Triangles[i].V1) ||
                    !bound.Contains(compMesh.Triangles[i].V2) ||
                    !bound.Contains(compMesh.Triangles[i].V3))
                {
                    // Vertices are numbered in order of first appearance among the kept triangles,
                    // so vertices used only by dropped triangles disappear from the result.
                    if (!dPoints.ContainsKey(compMesh.Vertices[compMesh.Triangles[i].V1]))
                        dPoints.Add(compMesh.Vertices[compMesh.Triangles[i].V1], dPoints.Count);
                    if (!dPoints.ContainsKey(compMesh.Vertices[compMesh.Triangles[i].V2]))
                        dPoints.Add(compMesh.Vertices[compMesh.Triangles[i].V2], dPoints.Count);
                    if (!dPoints.ContainsKey(compMesh.Vertices[compMesh.Triangles[i].V3]))
                        dPoints.Add(compMesh.Vertices[compMesh.Triangles[i].V3], dPoints.Count);
                }
            }
            // Проставляем правильные индексы для треугольников
            List<IndexTriangle> tris = new List<IndexTriangle>();
            for (int i = 0; i < compMesh.Triangles.Length; i++)
            {
                // The same keep rule as above; every vertex of a kept triangle is already in
                // dPoints, so each lookup succeeds.
                if ((!bound.Contains(compMesh.Triangles[i].V1) ||
                     !bound.Contains(compMesh.Triangles[i].V2) ||
                     !bound.Contains(compMesh.Triangles[i].V3)) &&
                    dPoints.ContainsKey(compMesh.Vertices[compMesh.Triangles[i].V1]) &&
                    dPoints.ContainsKey(compMesh.Vertices[compMesh.Triangles[i].V2]) &&
                    dPoints.ContainsKey(compMesh.Vertices[compMesh.Triangles[i].V3]))
                {
                    tris.Add(new IndexTriangle(dPoints[compMesh.Vertices[compMesh.Triangles[i].V1]],
                        dPoints[compMesh.Vertices[compMesh.Triangles[i].V2]],
                        dPoints[compMesh.Vertices[compMesh.Triangles[i].V3]]));
                }
            }

            return new Mesh(dPoints.Keys.ToArray(), tris.ToArray());
        }

        /// <summary>
        /// Public entry point: returns null when fewer than three contact points are given;
        /// otherwise slot 0 holds the first mesh's collision zone and lines, and slot 1 the
        /// second's.
        /// </summary>
        public static Tuple<Mesh, List<Line>>[] CreateCollisionFace(List<Point3D> points, BoundingMesh mesh1,
            BoundingMesh mesh2, float edgesWidth, Color edgesColor)
        {
            try
            {
                List<IndexTriangle>[] indices = InspectCollisionTriangles(points, mesh1, mesh2);

                if (indices == null)
                    return null;

                // Создание фигур, способных визуализировать пересекающиеся треугольники
                return new[]
                {
                    CreateMesh(mesh1, indices[0], edgesWidth, edgesColor),
                    CreateMesh(mesh2, indices[1], edgesWidth, edgesColor)
                };
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
