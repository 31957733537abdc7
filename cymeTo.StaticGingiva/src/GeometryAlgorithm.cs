/*
 * Geometry helpers for projecting points, vectors and curves onto planes and onto a
 * ComputableMesh, plus small Eyeshot display and rounding utilities. The mesh projections share
 * one pattern: keep the triangles whose first vertex lies on the side of center that proVec points
 * to and store a Plane for each. Then, for each point, they intersect the line through it along
 * proVec with those planes and accept the first hit that IsPointInsideTriangle places inside its
 * triangle. ProjectCurveToMesh samples a curve, projects the samples this way and sweeps a thin
 * circle along the result to make a tube mesh. Display helpers add entities on layer 0 of the
 * given ViewportLayout.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MeshAlgorithm;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace cymeTo.StaticGingiva
{
    /// <summary>
    /// 针对于几何对象的一系列算法，比如投影等
    /// </summary>
    public class GeometryAlgorithm
    {
        /// <summary>
        /// 将一点投影到平面上
        /// </summary>
        /// <param name="point">三维点</param>
        /// <param name="plane">平面</param>
        /// <returns>投影点</returns>
        public static Point3D ProjectToPlane3D(Point3D point, Plane plane)
        {
            try
            {
                Point3D res;
                // The line runs from point along the plane normal, so the hit is the foot of the
                // perpendicular from point. A failed intersection or any exception gives null
                // instead of a throw.
                bool isExisted = Utility.LinePlaneIntersection(point, point + plane.AxisZ, plane.Equation, out res);
                if (!isExisted)
                    return null;
                else
                    return res;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 将一点投影到平面上，返回的是基于当前平面平面坐标系的二维坐标
        /// </summary>
        /// <param name="point">三维点</param>
        /// <param name="plane">平面</param>
        /// <returns>二维点</returns>
        public static Point2D ProjectToPlane2D(Point3D point, Plane plane)
        {
            try
            {
                // Coordinates are in the plane's own X/Y axes; exceptions are swallowed and
                // reported as null.
                return plane.Project(point);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 向量沿着z轴方向向平面投影
        /// </summary>
        /// <param name="vec">投影的方向</param>
        /// <param name="start">向量起点</param>
        /// <param name="plane">平面</param>
        /// <param name="isNormalize">是否需要标准化</param>
        /// <returns>向平面投影之后得到的向量（在平面内部）</returns>
        public static Vector3D ProjectToPlane(Vector3D vec, Point3D start, Plane plane, bool isNormalize = true)
        {
            try
            {
                // Both ends are dropped along the plane normal, so the part of vec along that
                // normal is removed. If vec is parallel to the normal, both ends meet and the
                // difference has zero length.
                Point3D end = start + vec;
                Point3D proStart = GeometryAlgorithm.ProjectToPlane3D(start, plane);
                Point3D proEnd = GeometryAlgorithm.ProjectToPlane3D(end, plane);
                Vector3D res = new Vector3D(proStart, proEnd);
                if (isNormalize)
                    res.Normalize();
                return res;
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// 将点投影到网格中，返回能够投影到网格上的投影点
        /// </summary>
        /// <param name="proPts">需要投影的点的数组</param>
        /// <param name="cmesh">带查询点的匹配算法的网格</param>
        /// <param name="center">网格的中心点</param>
        /// <param name="proVec">网格投影向量</param>
        private static Point3D[] ProjectPointsToMesh(Point3D[] proPts, ComputableMesh cmesh, Point3D center, Vector3D proVec)
        {
            try
            {
                Dictionary<Triangle, Plane> triPlnPair = new Dictionary<Triangle, Plane>();
                // A triangle is kept when its V1 lies on the proVec side of center (dot product
                // zero or more). The other two vertices are not checked, so a triangle crossing
                // that dividing plane counts by V1 alone.
                foreach (IndexTriangle item in cmesh.Triangles)
                {
                    Vector3D centerToVertex = new Vector3D(center, cmesh.Vertices[item.V1]);
                    if (Vector3D.Dot(proVec, centerToVertex) >= 0)
                    {
                        Triangle tmpTri = new Triangle(cmesh.Vertices[item.V1], cmesh.Vertices[item.V2], cmesh.Vertices[item.V3]);
                        // The key check stops Add from throwing when an equal Triangle key is
                        // already stored.
                        if (!triPlnPair.ContainsKey(tmpTri))
                        {
                            //求解平面
                            Plane plane = new Plane(cmesh.Vertices[item.V1], cmesh.Vertices[item.V2], cmesh.Vertices[item.V3]);
                            triPlnPair.Add(tmpTri, plane);
                        }
                    }
                }
                List<Point3D> res = new List<Point3D>();
                // Each point takes the first triangle, in dictionary order, that its line hits
                // inside. Points that hit none are dropped: 10 input points with 3 misses give 7
                // results, no longer aligned with proPts by index.
                for (int i = 0; i < proPts.Length; i++)
                {
                    foreach (var triPair in triPlnPair)
                    {
                        Point3D proPt;
                        if (Utility.LinePlaneIntersection(proPts[i], proPts[i] + proVec, triPair.Value.Equation,
                            out proPt) && IsPointInsideTriangle(triPair.Key, proPt))
                        {
                            res.Add(proPt);
                            break;
                        }
                    }

                }

                return res.ToArray();

            }
            catch (Exception e)
            {

                throw e;
            }
        }

        /// <summary>
        /// 将直线在正负方向上进行投影并求直线在网格上的交点
        /// </summary>
        /// <param name="point">投影的直线方向</param>
        /// <param name="cmesh">带查询点的匹配算法的网格</param>
        /// <param name="center">网格的中心点</param>
        /// <param name="proVec">投影向量</param>
        /// <returns>投影的交点，无交点时为null</returns>
        public static Point3D ProjectPointToMeshInter(Point3D point, ComputableMesh cmesh, Point3D center, Vector3D proVec)
        {
            try
            {
                // Same triangle filter and plane table as ProjectPointsToMesh, rebuilt on every
                // call.
                Dictionary<Triangle, Plane> triPlnPair = new Dictionary<Triangle, Plane>();
                foreach (IndexTriangle item in cmesh.Triangles)
                {
                    Vector3D centerToVertex = new Vector3D(center, cmesh.Vertices[item.V1]);
                    if (Vector3D.Dot(proVec, centerToVertex) >= 0)
                    {
                        Triangle tmpTri = new Triangle(cmesh.Vertices[item.V1], cmesh.Vertices[item.V2], cmesh.Vertices[item.V3]);
                        if (!triPlnPair.ContainsKey(tmpTri))
                        {
                            //求解平面
                            Plane plane = new Plane(cmesh.Vertices[item.V1], cmesh.Vertices[item.V2], cmesh.Vertices[item.V3]);
                            triPlnPair.Add(tmpTri, plane);
                        }
                    }
                }

                // This initial value is overwritten through the out argument in each test below.
                Point3D proPt = new Point3D();

                // If no triangle is hit, the result is null.
                foreach (var triPair in triPlnPair)
                {
                    // Returns at the first accepted triangle in dictionary enumeration order, not
                    // the one nearest to point.
                    if (Utility.LinePlaneIntersection(point, point + proVec, triPair.Value.Equation,
                        out proPt) && IsPointInsideTriangle(triPair.Key, proPt))
                    {
                        return proPt;
                    }
                }

                return null;
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        /// <summary>
        /// 将直线在正负方向上进行投影并求直线在网格上的交点，返回交点所在三角面上最近的顶点
        /// </summary>
        /// <param name="point">投影的直线方向</param>
        /// <param name="cmesh">待查询顶点的网格</param>
        /// <param name="center">网格的中心</param>
        /// <param name="proVec">投影的方向</param>
        /// <param name="closeVertex">坐标返回</param>
        /// <returns>能否找到投影的交点</returns>
        private static bool ProjectPointToMeshVertex(Point3D point, ComputableMesh cmesh, Point3D center, Vector3D proVec, out Point3D closeVertex)
        {
            try
            {
                // closeVertex has to be assigned before any return; a false result leaves it at
                // this default point.
                closeVertex = new Point3D();
                Dictionary<Triangle, Plane> triPlnPair = new Dictionary<Triangle, Plane>();
                foreach (IndexTriangle item in cmesh.Triangles)
                {
                    Vector3D centerToVertex = new Vector3D(center, cmesh.Vertices[item.V1]);
                    if (Vector3D.Dot(proVec, centerToVertex) >= 0)
                    {
                        Triangle tmpTri = new Triangle(cmesh.Vertices[item.V1], cmesh.Vertices[item.V2], cmesh.Vertices[item.V3]);
                        if (!triPlnPair.ContainsKey(tmpTri))
                        {
                            //求解平面
                            Plane plane = new Plane(cmesh.Vertices[item.V1], cmesh.Vertices[item.V2], cmesh.Vertices[item.V3]);
                            triPlnPair.Add(tmpTri, plane);
                        }
                    }
                }

                Point3D proPt = new Point3D();

                foreach (var triPair in triPlnPair)
                {
                    if (Utility.LinePlaneIntersection(point, point + proVec, triPair.Value.Equation,
                        out proPt) && IsPointInsideTriangle(triPair.Key, proPt))
                    {
                        //直线与平面有交点
                        double minDis = double.MaxValue;
                        // Picks whichever of the hit triangle's three corners is nearest the
                        // intersection; the strict comparison makes a tie keep the earlier corner.
                        foreach (var vertex in triPair.Key.Vertices)
                        {
                            if (vertex.DistanceTo(proPt) < minDis)
                            {
                                minDis = vertex.DistanceTo(proPt);
                                closeVertex = vertex;
                            }
                        }
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        /// <summary>
        /// 线网格停留在网格上
        /// </summary>
        private static Mesh ProjectCurveToMesh(ICurve curve, Vector3D proVec, ComputableMesh cmesh, Point3D center, double tol)
        {
            try
            {
                List<Point3D> ptsCurve = new List<Point3D>();
                // Example: domain [0, 2] steps by 0.04, and rounding in the repeated addition can
                // add one sample just below t1. An empty or reversed domain yields no samples, and
                // reading the last sample below then throws.
                double startPara = curve.Domain.t0;
                double endPara = curve.Domain.t1;
                // Steps by a fiftieth of the span, so about 50 samples wherever the domain lies.
                for (double dou = startPara; dou < endPara; dou += ((endPara - startPara) / 50))
                {
                    ptsCurve.Add(curve.PointAt(dou));
                }
                // The loop stops before t1, so the exact end point is appended unless the last
                // sample already compares equal to it.
                if (ptsCurve[ptsCurve.Count - 1] != curve.EndPoint)
                {
                    ptsCurve.Add(curve.EndPoint);
                }

                // Same triangle filter as the other mesh projections, built once and reused for
                // every sample.
                Dictionary<Triangle, Plane> triPlnPair = new Dictionary<Triangle, Plane>();
                foreach (IndexTriangle item in cmesh.Triangles)
                {
                    Vector3D centerToVertex = new Vector3D(center, cmesh.Vertices[item.V1]);
                    if (Vector3D.Dot(proVec, centerToVertex) >= 0)
                    {

                        //IndexTriangle代表三个点的索引，而非顶点
                        Triangle tmpTri = new Triangle(cmesh.Vertices[item.V1], cmesh.Vertices[item.V2], cmesh.Vertices[item.V3]);
                        if (!triPlnPair.ContainsKey(tmpTri))
                        {
                            //求解平面
                            Plane plane = new Plane(cmesh.Vertices[item.V1], cmesh.Vertices[item.V2], cmesh.Vertices[item.V3]);
                            triPlnPair.Add(tmpTri, plane);
                        }
                    }
                }
                // pts gets one entry per sample, in order, so the path keeps its shape where
                // samples miss the mesh.
                List<Point3D> pts = new List<Point3D>();
                for (int i = 0; i < ptsCurve.Count; i++)
                {
                    Point3D proPt;
                    bool isInter = false;
                    foreach (var triPair in triPlnPair)
                    {
                        if (Utility.LinePlaneIntersection(ptsCurve[i], ptsCurve[i] + proVec, triPair.Value.Equation, out proPt)
                                          && IsPointInsideTriangle(triPair.Key, proPt))
                        {
                            pts.Add(proPt);
                            isInter = true;
                            break;
                        }
                    }
                    if (!isInter)
                    {
                        //此处处理可能的已经算作点的投影
                        pts.Add(ptsCurve[i]);
                    }
                }

                // A degree-2 curve is built from the projected points; its start point and start
                // tangent fix the plane of the sweep profile.
                Curve cutterCurve = new Curve(2, pts);
                Point3D cutterStaPt = cutterCurve.StartPoint;
                Vector3D cutterTan = cutterCurve.StartTangent;
                // The profile is a circle of radius 0.1 perpendicular to the curve at its start.
                // Sweeping it along cutterCurve with rotation-minimizing frames, within tol, gives
                // a thin tube mesh that follows the projected path.
                Circle cutter = new Circle(new Plane(cutterStaPt, cutterTan), cutterStaPt, 0.1);

                Mesh res = cutter.SweepAsMesh(cutterCurve, tol, sweepMethodType.RotationMinimizing,
                    devDept.Eyeshot.Entities.Mesh.natureType.RichSmooth);
                return res;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 判断点是否在三角面内部
        /// </summary>
        /// <param name="tri">三维几何对象三角面</param>
        /// <param name="pt">三维空间点</param>
        static bool IsPointInsideTriangle(Triangle tri, Point3D pt)
        {
            try
            {
                // Barycentric test with A = Vertices[0]: v0 runs to Vertices[2], v1 to
                // Vertices[1], v2 to pt. u and v are pt's weights along v0 and v1, and pt counts
                // as inside when u ≥ 0, v ≥ 0 and u + v ≤ 1, edges included.
                Vector3D v0 = new Vector3D(tri.Vertices[0], tri.Vertices[2]);
                Vector3D v1 = new Vector3D(tri.Vertices[0], tri.Vertices[1]);
                Vector3D v2 = new Vector3D(tri.Vertices[0], pt);

                double dot00 = Vector3D.Dot(v0, v0);
                double dot01 = Vector3D.Dot(v0, v1);
                double dot02 = Vector3D.Dot(v0, v2);
                double dot11 = Vector3D.Dot(v1, v1);
                double dot12 = Vector3D.Dot(v1, v2);
                // For a degenerate triangle the divisor is zero, so denom becomes infinity instead
                // of throwing. u or v then comes out infinite or NaN, which either fails a range
                // check or makes u + v <= 1 false, so the result is false.
                double denom = 1 / (dot00 * dot11 - dot01 * dot01);
                // Example: A(0,0,0), B(1,0,0), C(0,1,0), pt(0.25,0.25,0) give dot00 = dot11 = 1,
                // dot01 = 0 and dot02 = dot12 = 0.25. So u = v = 0.25 and u + v = 0.5, inside. A
                // pt off the plane is judged by its perpendicular foot, since only dot products
                // with in-plane edges are used.
                double u = (dot11 * dot02 - dot01 * dot12) * denom;
                if (u < 0 || u > 1)
                    return false;
                double v = (dot00 * dot12 - dot01 * dot02) * denom;
                if (v < 0 || v > 1)
                    return false;
                return u + v <= 1;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 显示一个点
        /// </summary>
        /// <param name="p">显示的坐标点</param>
        /// <param name="size">点集中每个点的大小，默认0.1</param>
        public static void ShowPoint(Point3D p, ViewportLayout eyeshot, Color color, double size = 0.1)
        {
            // Draws p as a Joint of the given size on layer 0 in the given color.
            Joint joint = new Joint(p, size, 1);
            eyeshot.Entities.Add(joint, 0, color);
        }
        /// <summary>
        /// 搜索点在网格上的位置，这里暂时设置为如果离最近的点超过5mm则不合理，与模型单位的大小密切相关
        /// </summary>
        /// <param name="point">需要在网格上搜索的点</param>
        /// <param name="cmesh">匹配的网格</param>
        /// <returns>返回该点在网格顶点数组中的索引</returns>
        private static int PointIndex(Point3D point, ComputableMesh cmesh)
        {
            try
            {
                // Linear scan over every vertex; a tie keeps the lower index.
                double minDis = double.MaxValue;
                int index = -1;
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    if (point.DistanceTo(cmesh.Vertices[i]) < minDis)
                    {
                        minDis = point.DistanceTo(cmesh.Vertices[i]);
                        index = i;
                    }
                }
                // index stays -1 only for a mesh with no vertices. The limit of 5 is in model
                // units, so whether a point passes depends on the mesh's scale.
                if (index == -1 || minDis > 5)
                {
                    throw new Exception("point breaks away from mesh");
                }
                return index;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 直线与平面之间的交点，有可能是直线与平面无交点，如果直线与平面无交点则返回null，如果返回预期的交点则返回
        /// </summary>
        /// <param name="line">直线</param>
        /// <param name="pln">平面</param>
        /// <returns>交点或者null</returns>
        private static Point3D LinePlaneInter(Line line, Plane pln)
        {
            try
            {
                //存在直线平行于平面的可能
                if (Vector3D.Dot(line.Tangent, pln.AxisZ) == 0)
                    return null;
                Point3D start = line.StartPoint;
                Point3D end = line.EndPoint;
                Point3D proj = end - start;
                // For plane Ax + By + Cz + D = 0 and line start + t·(end − start), t solves the
                // plane equation. t is not limited to [0, 1], so the line is unbounded. Example:
                // plane z = 0 (C = 1, others 0), start (0,0,2), end (0,0,1): direction (0,0,−1), t
                // = −2/−1 = 2, point (0,0,0).
                double t = -1 * (pln.Equation.D + pln.Equation.X * start.X + pln.Equation.Y * start.Y + pln.Equation.Z * start.Z) /
                    (pln.Equation.X * proj.X + pln.Equation.Y * proj.Y + pln.Equation.Z * proj.Z);
                Point3D res;
                Utility.LinePlaneIntersection(start, end, pln.Equation, out res);
                return new Point3D(proj.X * t + start.X, proj.Y * t + start.Y, proj.Z * t + start.Z);
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        /// <summary>
        /// Möller–Trumbore intersection algorithm，线三角求交
        /// </summary>
        /// <param name="startPt">初始点，方向向量</param>
        /// <param name="tri">查询的三角面</param>
        /// <param name="interPt">初始点，方向向量和三角面所处的平面的交点</param>
        /// <returns>是否在平面上并且在三角面上</returns>
        private static bool IntersectRayTriangle(Point3D startPt, Vector3D dir, Triangle tri, out Point3D interPt)
        {
            try
            {
                // interPt is set first, so every false return leaves it at this default.
                interPt = new Point3D();

                //获取三角面上的三个点
                Point3D vert0 = tri.Vertices[0];
                Point3D vert1 = tri.Vertices[1];
                Point3D vert2 = tri.Vertices[2];

                //计算边
                Vector3D edge0 = new Vector3D(vert0, vert1);
                Vector3D edge1 = new Vector3D(vert0, vert2);

                //开始计算行列式的值
                Vector3D alphaVec = Vector3D.Cross(dir, edge1);
                // det is edge0 · (dir × edge1), and its sign follows the triangle's winding as
                // seen along dir.
                double det = Vector3D.Dot(edge0, alphaVec);//为负值则说明顺序相反

                Vector3D tvec;
                // For det ≤ 0 both tvec and det are negated. That leaves alpha/det, beta/det and
                // dist/det unchanged, so either winding is handled with one positive det.
                if (det > 0)
                {
                    tvec = new Vector3D(vert0, startPt);
                }
                else
                {
                    tvec = new Vector3D(startPt, vert0);
                    det *= -1;
                }

                //行列式等于0则无法计算
                if (det < 1.0e-4)
                    return false;

                double alpha = Vector3D.Dot(tvec, alphaVec);
                // alpha and beta are barycentric weights not yet divided by det; alpha, beta ≥ 0
                // with alpha + beta ≤ det is the inside test in that scaled form.
                if (alpha < 0 || alpha > det)
                    return false;

                Vector3D beatVec = Vector3D.Cross(tvec, edge0);
                double beta = Vector3D.Dot(dir, beatVec);

                //beta在合理区间内
                if (beta < 0 || alpha + beta > det)
                    return false;

                //距离
                double dist = Vector3D.Dot(edge1, beatVec);


                double invDet = 1.0f / det;
                dist *= invDet;
                alpha *= invDet;
                beta *= invDet;

                // The point is measured in multiples of dir, so dir need not be unit length.
                interPt = startPt + dist * dir;
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// 显示平面
        /// </summary>
        /// <param name="pln">显示的平面</param>
        /// <param name="size">网格每个矩形边的大小，默认5mm</param>
        public static void ShowPlane(Plane pln, ViewportLayout eyeshot, Color color, double size = 5.0)
        {
            try
            {
                // A null viewport or plane is skipped silently instead of throwing.
                if (eyeshot == null || pln == null)
                    return;
                // Corners are origin ± size along the plane's X and Y axes, taken in order around
                // the square. The quad is centred on the origin with edges of 2·size, so the
                // default 5 gives 10 by 10.
                Quad quad = new Quad(pln.Origin + pln.AxisX * size + pln.AxisY * size, pln.Origin + pln.AxisX * size - pln.AxisY * size,
                    pln.Origin - pln.AxisX * size - pln.AxisY * size, pln.Origin - pln.AxisX * size + pln.AxisY * size);
                eyeshot.Entities.Add(quad, 0, color);
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        /// <summary>
        /// 获取网格的中心点
        /// </summary>
        public static Point3D MeshCenter(Mesh mesh)
        {
            Point3D center = new Point3D();
            // Plain average of vertex positions, not area-weighted, so densely sampled regions
            // pull the center toward them.
            foreach (var point in mesh.Vertices)
            {
                center += point;
            }
            center /= mesh.Vertices.Length;
            return center;
        }

        /// <summary>
        /// 将点的坐标按照一定的精度转化
        /// </summary>
        /// <param name="p">待转化的点</param>
        /// <param name="value">最小精度</param>
        public static Point3D NormalizePointDouble(Point3D p, double value)
        {
            // The int cast truncates toward zero, so negatives move up. With value 0.5: X 1.3 →
            // 2.6 → 2 → 1.0, and X −1.3 → −2.6 → −2 → −1.0.
            Point3D np = new Point3D()
            {
                X = (int)(p.X / value) * value,
                Y = (int)(p.Y / value) * value,
                Z = (int)(p.Z / value) * value
            };
            return np;

        }

        /// <summary>
        /// 将点的坐标按照2D处理
        /// </summary>
        /// <param name="p">待转化的点</param>
        /// <param name="value">最小精度</param>
        public static Point3D NormalizePointDouble2D(Point3D p, double value)
        {
            // X and Y are truncated exactly as in NormalizePointDouble; Z is forced to 0, putting
            // the point in the XY plane.
            Point3D np = new Point3D()
            {
                X = (int)(p.X / value) * value,
                Y = (int)(p.Y / value) * value,
                Z = 0
            };
            return np;
        }
    }
}
