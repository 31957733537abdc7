/*
 * Static geometry helpers over Eyeshot points, curves, planes and a ComputableMesh. A barycentric
 * point-in-triangle test underlies the mesh queries. These gather candidate triangles through the
 * vertex-to-triangle lists in p2Tri, intersect a line with each triangle's plane, and keep hits
 * inside the triangle before choosing a hit and its nearest vertex. Curve helpers bisect a curve
 * against a plane, or resample a polyline by arc length and snap it onto a curve. CalcSlicePoints
 * walks p2Points in breadth-first layers from a boundary vertex. Several methods read the public
 * static Epslon directly or through the triangle test, so changing it shifts all their tolerances.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cymeTo.Algorithm3D.Model
{
    /// <summary>
    /// 公共方法类
    /// </summary>
    public class CommonMethod
    {
        /// <summary>
        /// 默认精度值
        /// </summary>
        public static double Epslon = 0.0000000001;

        /// <summary>
        /// 计算点是否在三角型内（前置条件：所有点与三角形处于同一平面内）
        /// </summary>
        /// <param name="tri"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static bool IsPointInsideTriangle(Triangle tri, Point3D pt)
        {
            //Compute vectors        
            Vector3D v0 = new Vector3D(tri.Vertices[0], tri.Vertices[2]);
            // pt is written as Vertices[0] + u*v0 + v*v1, where v0 runs from vertex 0 to vertex 2,
            // v1 from vertex 0 to vertex 1, and v2 is the offset of pt from vertex 0.
            Vector3D v1 = new Vector3D(tri.Vertices[0], tri.Vertices[1]);
            Vector3D v2 = new Vector3D(tri.Vertices[0], pt);
            //Compute dot products
            double dot00 = Vector3D.Dot(v0, v0);
            double dot01 = Vector3D.Dot(v0, v1);
            double dot02 = Vector3D.Dot(v0, v2);
            double dot11 = Vector3D.Dot(v1, v1);
            double dot12 = Vector3D.Dot(v1, v2);
            // Compute barycentric coordinates          
            double inverDeno = 1d / (dot00 * dot11 - dot01 * dot01);
            // The denominator is the Gram determinant |v0|²|v1|² − (v0·v1)², and u is solved by
            // Cramer's rule. Example: triangle (0,0,0),(1,0,0),(0,1,0) with pt (0.25,0.25,0) gives
            // dot00=1, dot11=1, dot01=0, dot02=0.25 and dot12=0.25, so u=0.25, v=0.25 and the sum
            // 0.5 passes. When the vertices are collinear and the determinant is exactly zero, the
            // weights become infinite or NaN and every range check fails, giving false.
            double u = (dot11 * dot02 - dot01 * dot12) * inverDeno;
            // Values within Epslon of 0 or 1 are snapped so that points on an edge count as inside
            // despite rounding, e.g. u = -1e-12 becomes 0 and is accepted.
            if (Math.Abs(u) < Epslon)
            {
                u = 0;
            }
            else if (Math.Abs(u - 1) < Epslon)
            {
                u = 1;
            }

            // u is tested before v is computed, so a point beyond the vertex-2 direction returns
            // without further work.
            if (u < 0 || u > 1) // if u out of range, return directly                        
            {
                return false;
            }

            // v is the weight along the edge from vertex 0 to vertex 1 and gets the same snapping
            // and range test as u.
            double v = (dot00 * dot12 - dot01 * dot02) * inverDeno;
            if (Math.Abs(v) < Epslon)
            {
                v = 0;
            }
            else if (Math.Abs(v - 1) < Epslon)
            {
                v = 1;
            }
            if (v < 0 || v > 1) // if v out of range, return directly                        
            {
                return false;
            }
            // The third edge, between vertices 1 and 2, is checked through the sum. The sum itself
            // is not snapped, so a point on that edge whose sum rounds to just above 1 is
            // rejected.
            return u + v <= 1;
        }
        /// <summary>
        /// 计算点是否在至少由3个点形成的平面内多边形内（前置条件：所有点与三角形处于同一平面内）
        /// 当pt等于pa,或pa,pb构成的线会返回false
        /// </summary>
        /// <param name="pa"></param>
        /// <param name="pb"></param>
        /// <param name="pc"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static bool IsPointInsideTriangle(Point3D pa, Point3D pb, Point3D pc, Point3D pt)
        {
            //Compute vectors        
            Vector3D v0 = new Vector3D(pa, pc);
            // Same barycentric test as the Triangle overload, with pa as the shared corner, pc
            // along the u direction and pb along the v direction. CalcVectorInterPoint uses it so
            // it need not build a Triangle. pt equal to pa gives v2 = 0 and so u = v = 0, which is
            // reported inside.
            Vector3D v1 = new Vector3D(pa, pb);
            Vector3D v2 = new Vector3D(pa, pt);

            // Compute dot v0*v1,v0*v1,v0*v2,v1*v1,v1*v2  
            double dot00 = Vector3D.Dot(v0, v0);
            double dot01 = Vector3D.Dot(v0, v1);
            double dot02 = Vector3D.Dot(v0, v2);
            double dot11 = Vector3D.Dot(v1, v1);
            double dot12 = Vector3D.Dot(v1, v2);

            // Compute barycentric coordinates          
            double inverDeno = 1d / (dot00 * dot11 - dot01 * dot01);
            // Example: pa (0,0,0), pb (0,2,0), pc (2,0,0), pt (1,1,0) gives dot00=4, dot11=4,
            // dot01=0, dot02=2 and dot12=2. The inverse denominator is 1/16, so u = 0.5 and v =
            // 0.5. Their sum is exactly 1, so a point on the pb–pc edge is accepted.
            double u = (dot11 * dot02 - dot01 * dot12) * inverDeno;
            if (Math.Abs(u) < Epslon)
            {
                u = 0;
            }
            else if (Math.Abs(u - 1) < Epslon)
            {
                u = 1;
            }
            // An out-of-range u returns before v is computed; values within Epslon of the bounds
            // were already snapped onto them.
            if (u < 0 || u > 1) // if u out of range, return directly                        
            {
                return false;
            }

            double v = (dot00 * dot12 - dot01 * dot02) * inverDeno;
            if (Math.Abs(v) < Epslon)
            {
                v = 0;
            }
            else if (Math.Abs(v - 1) < Epslon)
            {
                v = 1;
            }

            if (v < 0 || v > 1) // if v out of range, return directly                        
            {
                return false;
            }

            // Exact comparison, so the pb–pc edge relies on the sum not rounding above 1.
            return u + v <= 1;
        }
        /// <summary>
        /// 计算两条直线是否有交点，在2线段共线时没有交点
        /// includeLine2EdgePoints:是否包含线2端点，默认包含
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <param name="interPoint"></param>
        /// <param name="includeLine2EdgePoints"></param>
        /// <returns></returns>
        public static bool IsLineInter(Line line1, Line line2, out Point3D interPoint, bool includeLine2EdgePoints = true)
        {
            // The out value is cleared first; the library call below then assigns it, and the
            // checks require it to be non-null.
            interPoint = null;

            Vector3D line1Vector = new Vector3D(line1.StartPoint, line1.EndPoint);
            Vector3D line2Vector = new Vector3D(line2.StartPoint, line2.EndPoint);
            // Each direction vector is the full start-to-end vector, so a parameter in [0,1]
            // places the point on that segment, e.g. tA = 0.5 is line1's midpoint. tA belongs to
            // line1 and tB to line2.
            Utility.Intersect3DLines(line1.StartPoint, line1Vector, line2.StartPoint, line2Vector, out double tA, out double tB, out interPoint);

            // Parameters within Epslon of 0 or 1 are snapped onto the bounds, so intersections at
            // segment ends survive rounding.
            if (Math.Abs(tA) < Epslon)
            {
                tA = 0;
            }
            else if (Math.Abs(tA - 1) < Epslon)
            {
                tA = 1;
            }
            if (Math.Abs(tB) < Epslon)
            {
                tB = 0;
            }
            else if (Math.Abs(tB - 1) < Epslon)
            {
                tB = 1;
            }
            // With the flag set, both segments use closed ranges. Otherwise line2 uses the open
            // range (0,1) and the point must also differ from line2's endpoints, while line1 keeps
            // its closed range. Because of the snapping above, a tB within Epslon of an end
            // becomes exactly 0 or 1 and is excluded.
            if (includeLine2EdgePoints)
            {
                if ((tB >= 0) && tB <= 1 && tA >= 0 && tA <= 1 && interPoint != null)
                {
                    return true;
                }
            }
            else if ((tB > 0) && (tB < 1) && tA >= 0 && tA <= 1 && interPoint != null && interPoint != line2.StartPoint && interPoint != line2.EndPoint)
            {
                return true;
            }
            // Reached when a parameter is out of range or no intersection point was produced.
            return false;
        }

        /// <summary>
        /// 计算三角形面积
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        public static double CalcTriangleArea(Point3D p1, Point3D p2, Point3D p3)
        {
            // Heron's formula from the three side lengths. Example: sides 3, 4 and 5 give s = 6
            // and sqrt(6*3*2*1) = 6.
            var a = p1.DistanceTo(p2);
            var b = p1.DistanceTo(p3);
            var c = p2.DistanceTo(p3);
            var s = (a + b + c) / 2;
            return Math.Sqrt(s * (s - a) * (s - b) * (s - c));
        }
        /// <summary>
        /// 平面与曲线的交点,如果被平面穿过则返回交点没穿过则返回null
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static Point3D IntersectCurvePlane(Curve curve, Plane plane)
        {
            // The curve's own endpoints form the bracket for the search.
            return IntersectCurvePlane(curve, plane, curve.StartPoint, curve.EndPoint);
        }

        /// <summary>
        /// 平面与曲线的交点,如果被平面穿过则返回交点没穿过则返回null
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static Point3D IntersectCurvePlane(Curve curve, Plane plane, Point3D point1, Point3D point2)
        {
            // Both bracket points are first projected onto the curve, so the caller's points may
            // lie off it. The code relies on the sign of DistanceTo(plane) to tell which side each
            // point is on.
            curve.ClosestPointTo(point1, out double t1);
            curve.ClosestPointTo(point2, out double t2);
            Point3D p1 = curve.PointAt(t1);
            Point3D p2 = curve.PointAt(t2);
            double d1 = p1.DistanceTo(plane);
            double d2 = p2.DistanceTo(plane);

            // Both ends on the same side means no sign change in the bracket, so null is returned.
            // Example: d1 = 2 and d2 = 3 give 6 > 0. With d1 = 2 and d2 = -3, the product is -6
            // and the search goes on.
            if (d1 * d2 > 0)
            {
                return null;
            }
            else if (Math.Abs(d1) < Epslon)
            {
                return p1;
            }
            else if (Math.Abs(d2) < Epslon)
            {
                return p2;
            }

            Point3D result = null;
            // The ends are swapped if needed so that p1 is on the positive side and p2 on the
            // negative side. The loop keeps this order: a positive midpoint replaces p1 and a
            // negative one replaces p2.
            if (p1.DistanceTo(plane) < 0)
            {
                result = (Point3D)p1.Clone();
                p1 = p2;
                p2 = (Point3D)result.Clone();
            }

            // Bisection in curve parameter, capped at 100 rounds. Each round re-projects both ends
            // to recover their parameters and evaluates the curve at their average, e.g. t1 = 0
            // and t2 = 1 give t = 0.5. If that point is positive, the next midpoint is 0.75. When
            // the cap is hit, the last midpoint is returned even if it is not within Epslon of the
            // plane.
            int count = 0;
            do
            {
                curve.ClosestPointTo(p1, out t1);
                curve.ClosestPointTo(p2, out t2);
                result = curve.PointAt((t1 + t2) / 2);
                double dif = result.DistanceTo(plane);
                if (Math.Abs(dif) < Epslon)
                {
                    break;
                }
                else if (dif > 0)
                {
                    p1 = result;
                }
                else
                {
                    p2 = result;
                }
                count++;
            } while (count < 100);

            return result;
        }
        /// <summary>
        /// 计算根据长度的比例获取POINT
        /// </summary>
        /// <param name="points"></param>
        /// <param name="pointsNum"></param>
        /// <returns></returns>
        public static Dictionary<Point3D, int> CreatePointsByLength(IList<Point3D> points, int pointsNum)
        {
            // Resamples the polyline into pointsNum points spaced evenly along its length. Each
            // key is a sample and its value is the index of the polyline segment it lies on. The
            // first sample gets 0 and the last gets points.Count − 1. Empty input gives an empty
            // dictionary, and a single point maps to 0.
            Dictionary<Point3D, int> results = new Dictionary<Point3D, int>();
            if (points.Count == 0)
            {
                return results;
            }
            else if (points.Count == 1)
            {
                results.Add(points[0], 0);
                return results;
            }
            List<double> lengths = new List<double>();
            double avgLength;
            for (int i = 0; i < points.Count - 1; i++)
            {
                lengths.Add(points[i].DistanceTo(points[i + 1]));
            }
            // lengths becomes cumulative, so lengths[k] is the distance along the polyline from
            // points[0] to points[k+1]. Example: (0,0,0),(2,0,0),(2,2,0) gives [2, 4].
            for (int i = 1; i < lengths.Count; i++)
            {
                lengths[i] += lengths[i - 1];
            }

            // Spacing between samples: for the example with pointsNum = 5, avgLength = 4 / 4 = 1.
            // With pointsNum = 1 the division is by zero, but only points[0] is then added.
            avgLength = lengths[lengths.Count - 1] / (pointsNum - 1);
            for (int i = 0; i < pointsNum; i++)
            {
                if (i == 0)
                {
                    results.Add(points[0], i);
                    continue;
                }
                else if (i == pointsNum - 1)
                {
                    // Dictionary.Add would throw on a repeated key, so the last point is skipped
                    // when an equal key is already present, for example when a closed polyline
                    // ends at its start.
                    if (results.ContainsKey(points[points.Count - 1]))
                    {
                        break;
                    }
                    results.Add(points[points.Count - 1], points.Count - 1);
                    break;
                }
                double dis = avgLength * i;
                // A single segment needs no search, so it starts at index 0. Otherwise the loop
                // finds the segment whose cumulative interval [lengths[j], lengths[j+1]) holds
                // dis, or segment 0 when dis is shorter than the first segment.
                int pointIndex = lengths.Count == 1 ? 0 : -1;
                for (int j = 0; j < lengths.Count - 1; j++)
                {
                    if (dis < lengths[0])
                    {
                        pointIndex = 0;
                        break;
                    }
                    else if (lengths[j] <= dis && dis < lengths[j + 1])
                    {
                        pointIndex = j + 1;
                        break;
                    }
                }
                double weight = 1;
                if (pointIndex == 0)
                {
                    // weight is the distance already covered on the segment divided by the
                    // distance still left on it. Example: dis = 1 on a first segment of length 2
                    // gives weight 1.
                    weight = dis / (lengths[0] - dis);
                }
                else
                {
                    weight = (dis - lengths[pointIndex - 1]) / (lengths[pointIndex] - dis);
                }
                // (A + w·B)/(1 + w) is linear interpolation at fraction w/(1+w) of the segment.
                // Example: weight 1 gives the midpoint (1,0,0). For dis = 2 in the example,
                // segment 1 and weight 0 give exactly (2,0,0). Like the last point, an
                // interpolated point equal to an existing key would make Add throw.
                Point3D result = (points[pointIndex] + weight * points[pointIndex + 1]) / (1 + weight);
                results.Add(result, pointIndex);
            }

            return results;
        }

        /// <summary>
        /// 计算第一个最近的面片
        /// 可能性能较差不建议频繁调用
        /// ***********慎用
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="range">搜索范围的像素点</param>
        /// <param name="pt"></param>
        /// <param name="vec"></param>
        /// <param name="index"></param>
        /// <param name="interPoint"></param>
        /// <returns></returns>
        public static IndexTriangle FindFirstClosestTriangle(ComputableMesh cmesh, List<int> range, Point3D pt, Vector3D vec, out int index, out Point3D interPoint)
        {
            // range holds vertex indices; each one's triangle list in p2Tri supplies candidates.
            // The out values stay -1 and null when no candidate is hit.
            index = -1;
            interPoint = null;
            IndexTriangle result = null;
            // A triangle shared by several vertices in range appears in several lists, so the set
            // makes sure each is tested once.
            HashSet<IndexTriangle> indexTriSet = new HashSet<IndexTriangle>();
            for (int i = 0; i < range.Count; i++)
            {
                foreach (var item in cmesh.p2Tri[range[i]])
                {
                    if (!indexTriSet.Contains(item))
                    {
                        indexTriSet.Add(item);

                        Triangle tri = new Triangle(cmesh.Vertices[item.V1], cmesh.Vertices[item.V2], cmesh.Vertices[item.V3]);
                        Plane tPlane = new Plane(tri.Vertices[0], tri.Vertices[1], tri.Vertices[2]);

                        // The line through pt and pt + vec is intersected with the triangle's
                        // plane, and the hit is kept only if it falls inside the triangle. The
                        // first hit in range and list order is taken; hits are not compared by
                        // distance from pt.
                        Utility.LinePlaneIntersection(pt, pt + vec, tPlane.Equation, out interPoint);
                        if (interPoint != null)
                        {
                            if (CommonMethod.IsPointInsideTriangle(tri, interPoint))
                            {
                                result = item;
                                break;
                            }
                            else
                            {
                                // interPoint is also the out parameter, so a miss is cleared here
                                // and cannot be returned alongside a later triangle or a null
                                // result.
                                interPoint = null;
                            }
                        }
                    }
                }

                if (result != null)
                {
                    // index becomes the vertex of the hit triangle nearest the intersection point.
                    // Strict comparisons mean ties keep the earlier vertex, in V1, V2, V3 order.
                    Point3D p1 = cmesh.Vertices[result.V1];
                    Point3D p2 = cmesh.Vertices[result.V2];
                    Point3D p3 = cmesh.Vertices[result.V3];
                    Point3D p1Temp = new Point3D(p1.X, p1.Y, p1.Z);
                    index = result.V1;
                    if (interPoint.DistanceTo(p2) < interPoint.DistanceTo(p1Temp))
                    {
                        p1Temp = new Point3D(p2.X, p2.Y, p2.Z);
                        index = result.V2;
                    }
                    if (interPoint.DistanceTo(p3) < interPoint.DistanceTo(p1Temp))
                    {
                        p1Temp = new Point3D(p3.X, p3.Y, p3.Z);
                        index = result.V3;
                    }
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// 计算所有的面片
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="range"></param>
        /// <param name="pt"></param>
        /// <param name="vec"></param>
        /// <param name="indexes"></param>
        /// <param name="interPts"></param>
        /// <returns></returns>
        public static List<IndexTriangle> FindAllClosestTriangle(ComputableMesh cmesh, List<int> range, Point3D pt, Vector3D vec, out List<int> indexes, out List<Point3D> interPts)
        {
            // Collects every triangle hit by the line. results, interPts and indexes stay aligned
            // by position, in range and p2Tri order, and all are empty when nothing is hit.
            List<IndexTriangle> results = new List<IndexTriangle>();
            interPts = new List<Point3D>();
            indexes = new List<int>();
            HashSet<IndexTriangle> indexTriSet = new HashSet<IndexTriangle>();
            for (int i = 0; i < range.Count; i++)
            {
                foreach (var item in cmesh.p2Tri[range[i]])
                {
                    if (!indexTriSet.Contains(item))
                    {
                        indexTriSet.Add(item);

                        Triangle tri = new Triangle(cmesh.Vertices[item.V1], cmesh.Vertices[item.V2], cmesh.Vertices[item.V3]);
                        Plane tPlane = new Plane(tri.Vertices[0], tri.Vertices[1], tri.Vertices[2]);

                        Point3D interPoint;
                        Utility.LinePlaneIntersection(pt, pt + vec, tPlane.Equation, out interPoint);
                        if (interPoint != null)
                        {
                            if (CommonMethod.IsPointInsideTriangle(tri, interPoint))
                            {
                                results.Add(item);
                                interPts.Add(interPoint);
                            }
                        }
                    }
                }
            }
            // A second pass picks, for each hit, the triangle vertex nearest its intersection
            // point, using the same tie rule as FindFirstClosestTriangle.
            for (int i = 0; i < results.Count; i++)
            {
                Point3D p1 = cmesh.Vertices[results[i].V1];
                Point3D p2 = cmesh.Vertices[results[i].V2];
                Point3D p3 = cmesh.Vertices[results[i].V3];
                Point3D p1Temp = new Point3D(p1.X, p1.Y, p1.Z);
                int index = results[i].V1;
                if (interPts[i].DistanceTo(p2) < interPts[i].DistanceTo(p1Temp))
                {
                    p1Temp = new Point3D(p2.X, p2.Y, p2.Z);
                    index = results[i].V2;
                }
                if (interPts[i].DistanceTo(p3) < interPts[i].DistanceTo(p1Temp))
                {
                    p1Temp = new Point3D(p3.X, p3.Y, p3.Z);
                    index = results[i].V3;
                }
                indexes.Add(index);
            }
            return results;
        }

        /// <summary>
        /// 压缩点
        /// </summary>
        /// <param name="p"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Point3D NormalizePointDouble(Point3D p, double value)
        {
            // Each coordinate snaps to a multiple of value by truncation toward zero. Example with
            // value 0.5: 1.26 → 2.52 → 2 → 1.0, and -1.26 → -2.52 → -2 → -1.0, not -1.5.
            return new Point3D()
            {
                X = (int)(p.X / value) * value,
                Y = (int)(p.Y / value) * value,
                Z = (int)(p.Z / value) * value
            };
        }
        /// <summary>
        /// 压缩点
        /// </summary>
        /// <param name="p"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Point2D NormalizePointDouble(Point2D p, double value)
        {
            // Same truncation toward zero as the Point3D overload, applied to X and Y only.
            return new Point2D()
            {
                X = (int)(p.X / value) * value,
                Y = (int)(p.Y / value) * value
            };
        }
        /// <summary>
        /// 判断2矩阵是否一致（如果矩阵1为空返回false矩阵2为空返回flase，如果都为空返回true）
        /// </summary>
        /// <param name="trans1"></param>
        /// <param name="trans2"></param>
        /// <returns></returns>
        public static bool IsSameMatrix(Transformation trans1, Transformation trans2)
        {
            if (trans1 == null && trans2 != null)
            {
                return false;
            }
            else if (trans1 != null && trans2 == null)
            {
                return false;
            }
            else if (trans1 == null && trans2 == null)
            {
                return true;
            }
            // Once both are non-null, the column-ordered matrix entries are compared exactly, with
            // no tolerance, so matrices that differ only by rounding count as different.
            double[] mas1 = trans1.MatrixAsVectorByColumn;
            double[] mas2 = trans2.MatrixAsVectorByColumn;
            for (int i = 0; i < mas1.Length; i++)
            {
                if (mas1[i] != mas2[i])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 根据曲线创建分割点
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="points"></param>
        /// <param name="pointCount"></param>
        /// <returns></returns>
        public static List<Point3D> CreateCurvePoints(Curve curve, List<Point3D> points, int pointCount)
        {
            // Four refinement passes double the point count each time before the final resample,
            // e.g. 5 input points become 10, 20, 40 and then 80. Each pass resamples by polyline
            // length and snaps onto the curve, so the polyline follows the curve more closely
            // before the pointCount samples are taken.
            List<Point3D> pointList = new List<Point3D>();
            for (int i = 0; i < 4; i++)
            {
                List<Point3D> tempPoints = i == 0 ? points : pointList;
                pointList = CreateCurvePoints_(curve, tempPoints, tempPoints.Count * 2);
            }
            // The final pass also snaps onto the curve, so the result lies on the curve with
            // spacing even along the refined polyline.
            pointList = CreateCurvePoints_(curve, pointList, pointCount);
            return pointList;
        }

        /// <summary>
        /// 根据曲线创建分割点的子过程
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="points"></param>
        /// <param name="pointCount"></param>
        /// <returns></returns>
        static List<Point3D> CreateCurvePoints_(Curve curve, List<Point3D> points, int pointCount)
        {
            // The segment indices in the values are dropped; only the points are kept, in the
            // dictionary's enumeration order.
            List<Point3D> pointList = CommonMethod.CreatePointsByLength(points, pointCount).Keys.ToList();
            double t;
            for (int i = 0; i < pointList.Count; i++)
            {
                // Each resampled point is replaced by its nearest point on the curve, so chords of
                // the polyline are pulled back onto the curve.
                curve.ClosestPointTo(pointList[i], out t);
                pointList[i] = curve.PointAt(t);
            }
            return pointList;
        }
        /// <summary>
        /// 计算局部坐标系原点与X轴交点
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="axis"></param>
        /// <param name="pIndex"></param>
        /// <param name="triIndex"></param>
        /// <param name="extend"></param>
        /// <returns></returns>
        public static Point3D CalcXAxisInterPoint(ComputableMesh cmesh, LocalAxis axis, out int pIndex, out IndexTriangle triIndex, double extend = 0.5)
        {
            // The out values are reset first, so every early return leaves pIndex = -1 and
            // triIndex = null.
            pIndex = -1;
            triIndex = null;
            if (axis == null || cmesh == null)
            {
                return null;
            }
            // The query line runs through the frame origin along xAxis.
            Point3D positionPoint = axis.O;
            Point3D endPoint = positionPoint + axis.xAxis;

            // The four planes face inward and bound a square tube around the x axis, extend times
            // each axis length from it. A vertex is kept only if all four signed distances are
            // non-negative. Example with unit axes and extend 0.5: a vertex at O + 0.3y + 0.6z is
            // 0.1 past plane2 and is dropped.
            Plane plane2 = new Plane(positionPoint + axis.zAxis * extend, axis.zAxis * -1);
            Plane plane1 = new Plane(positionPoint - axis.zAxis * extend, axis.zAxis);

            Plane plane4 = new Plane(positionPoint - axis.yAxis * extend, axis.yAxis);
            Plane plane3 = new Plane(positionPoint + axis.yAxis * extend, axis.yAxis * -1);


            List<int> LList = new List<int>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (cmesh.Vertices[i].DistanceTo(plane1) >= 0 && cmesh.Vertices[i].DistanceTo(plane2) >= 0 && cmesh.Vertices[i].DistanceTo(plane3) >= 0 && cmesh.Vertices[i].DistanceTo(plane4) >= 0)
                {
                    LList.Add(i);
                }
            }
            // If no vertex lies in the tube, every vertex becomes a candidate.
            if (LList.Count == 0)
            {
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    LList.Add(i);
                }
            }

            Dictionary<Point3D, IndexTriangle> indexTriangleDic = new Dictionary<Point3D, IndexTriangle>();
            // At most two passes. If the tube's triangles give no hit, the second pass retries
            // with every vertex; when the list already held all vertices, the retry repeats the
            // same search. A hit point already in the dictionary, such as one on an edge shared by
            // two triangles, keeps the first triangle.
            for (int m = 0; m < 2; m++)
            {
                Dictionary<IndexTriangle, int> addedTri = new Dictionary<IndexTriangle, int>();//已经添加了的三角形索引
                for (int i = 0; i < LList.Count; i++)
                {
                    for (int j = 0; j < cmesh.p2Tri[LList[i]].Count; j++)
                    {
                        IndexTriangle it = cmesh.p2Tri[LList[i]][j];
                        if (!addedTri.ContainsKey(it))
                        {
                            addedTri.Add(it, 0);
                            Triangle tri = new Triangle(cmesh.Vertices[it.V1], cmesh.Vertices[it.V2], cmesh.Vertices[it.V3]);
                            Plane tPlane = new Plane(tri.Vertices[0], tri.Vertices[1], tri.Vertices[2]);
                            Point3D inter = null;
                            Utility.LinePlaneIntersection(positionPoint, endPoint, tPlane.Equation, out inter);

                            if (inter != null && CommonMethod.IsPointInsideTriangle(tri, inter) && !indexTriangleDic.ContainsKey(inter))
                            {
                                indexTriangleDic.Add(inter, it);
                            }
                        }
                    }
                }
                if (indexTriangleDic.Count != 0)
                {
                    break;
                }
                else
                {
                    LList = new List<int>();
                    for (int i = 0; i < cmesh.Vertices.Length; i++)
                    {
                        LList.Add(i);
                    }
                }
            }



            Point3D result = null;
            List<Point3D> inters = indexTriangleDic.Keys.ToList();
            // First choice: among hits at most 90° from xAxis, the one farthest from the origin.
            // Starting from MinValue lets the first such hit win. Example: hits 2 and 5 ahead and
            // 1 behind give the one at 5.
            double resultDis = double.MinValue;
            //先判断方向正确的情况
            for (int m = 0; m < inters.Count; m++)
            {
                Vector3D vec = new Vector3D(positionPoint, inters[m]);
                vec.Normalize();
                if (Vector3D.AngleBetween(vec, axis.xAxis) > Math.PI / 2)
                {
                    continue;
                }
                else
                {
                    double dis = positionPoint.DistanceTo(inters[m]);
                    if (resultDis < dis)
                    {
                        resultDis = dis;
                        result = inters[m];
                        triIndex = indexTriangleDic[result];
                    }
                }
            }
            //再判断方向错误的情况
            if (triIndex == null)
            {
                double dis2 = double.MaxValue;

                for (int m = 0; m < inters.Count; m++)
                {
                    double dis = positionPoint.DistanceTo(inters[m]);
                    if (dis2 > dis)
                    {
                        dis2 = dis;
                        result = inters[m];
                        triIndex = indexTriangleDic[result];
                    }
                }
            }
            // pIndex is the chosen triangle's vertex nearest the frame origin, not nearest the hit
            // point.
            if (triIndex != null)
            {
                Point3D p1 = cmesh.Vertices[triIndex.V1];
                Point3D p2 = cmesh.Vertices[triIndex.V2];
                Point3D p3 = cmesh.Vertices[triIndex.V3];
                Point3D pTemp = p1;
                pIndex = triIndex.V1;
                if (positionPoint.DistanceTo(p2) < positionPoint.DistanceTo(pTemp))
                {
                    pTemp = p2;
                    pIndex = triIndex.V2;
                }
                if (positionPoint.DistanceTo(p3) < positionPoint.DistanceTo(pTemp))
                {
                    pTemp = p3;
                    pIndex = triIndex.V3;
                }
            }

            // null, with pIndex -1 and triIndex null, when no triangle was hit in either pass.
            return result;
        }

        /// <summary>
        /// 计算根据点和向量相交的交点
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="start"></param>
        /// <param name="vec"></param>
        /// <param name="pIndex"></param>
        /// <param name="triIndex"></param>
        /// <param name="extend"></param>
        /// <returns></returns>
        public static Point3D CalcVectorInterPoint(ComputableMesh cmesh, Point3D start, Vector3D vec, out int pIndex, out IndexTriangle triIndex, double extend = 0.5)
        {
            // The out values are reset so a null mesh or a miss leaves pIndex = -1 and triIndex =
            // null.
            pIndex = -1;
            triIndex = null;
            if (cmesh == null)
            {
                return null;
            }
            Point3D endPoint = start + vec;
            // cutPlane has vec as its normal, so its AxisX and AxisY are perpendicular to vec and
            // serve as the sides of the square tube around the query line.
            Plane cutPlane = new Plane(start, vec);

            Vector3D xAxis = cutPlane.AxisX;
            Vector3D yAxis = cutPlane.AxisY;

            Plane plane2 = new Plane(start + xAxis * extend, xAxis * -1);
            Plane plane1 = new Plane(start - xAxis * extend, xAxis);

            Plane plane4 = new Plane(start - yAxis * extend, yAxis);
            Plane plane3 = new Plane(start + yAxis * extend, yAxis * -1);

            List<int> LList = new List<int>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                // Besides lying within the tube, a vertex must be on the side of cutPlane that vec
                // points to, so only vertices ahead of start are candidates.
                if (cmesh.Vertices[i].DistanceTo(cutPlane) >= 0 && cmesh.Vertices[i].DistanceTo(plane1) >= 0 && cmesh.Vertices[i].DistanceTo(plane2) >= 0 && cmesh.Vertices[i].DistanceTo(plane3) >= 0 && cmesh.Vertices[i].DistanceTo(plane4) >= 0)
                {
                    LList.Add(i);
                }
            }
            // If the filter finds nothing, every vertex becomes a candidate. There is no second
            // pass: if the filtered vertices' triangles give no hit, the result is null.
            if (LList.Count <= 0)
            {
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    LList.Add(i);
                }
            }
            Dictionary<Point3D, IndexTriangle> indexTriangleDic = new Dictionary<Point3D, IndexTriangle>();
            Dictionary<IndexTriangle, int> addedTri = new Dictionary<IndexTriangle, int>();//已经添加了的三角形索引
            for (int i = 0; i < LList.Count; i++)
            {
                for (int j = 0; j < cmesh.p2Tri[LList[i]].Count; j++)
                {
                    IndexTriangle it = cmesh.p2Tri[LList[i]][j];
                    if (!addedTri.ContainsKey(it))
                    {
                        addedTri.Add(it, 0);
                        Plane tPlane = new Plane(cmesh.Vertices[it.V1], cmesh.Vertices[it.V2], cmesh.Vertices[it.V3]);
                        Point3D inter = null;
                        Utility.LinePlaneIntersection(start, endPoint, tPlane.Equation, out inter);

                        // Uses the point overload with V1 as the shared corner, V3 along u and V2
                        // along v. A hit point already recorded keeps its first triangle.
                        if ((inter != null) && CommonMethod.IsPointInsideTriangle(cmesh.Vertices[it.V1], cmesh.Vertices[it.V2], cmesh.Vertices[it.V3], inter) && !indexTriangleDic.ContainsKey(inter))
                        {
                            indexTriangleDic.Add(inter, it);
                        }
                    }
                }
            }

            Point3D result = null;
            List<Point3D> inters = indexTriangleDic.Keys.ToList();
            double resultDis = double.MinValue;
            //先判断方向正确的情况
            for (int i = 0; i < inters.Count; i++)
            {
                Vector3D vec1 = new Vector3D(start, inters[i]);
                vec1.Normalize();
                if (Vector3D.AngleBetween(vec1, vec) > Math.PI / 2)
                {
                    continue;
                }
                else
                {
                    double dis = start.DistanceTo(inters[i]);
                    if (resultDis < dis)
                    {
                        resultDis = dis;
                        result = inters[i];
                        triIndex = indexTriangleDic[result];
                    }
                }
            }
            //再判断方向错误的情况
            if (triIndex == null)
            {
                double dis2 = double.MaxValue;
                for (int i = 0; i < inters.Count; i++)
                {
                    double dis = start.DistanceTo(inters[i]);
                    if (dis2 > dis)
                    {
                        dis2 = dis;
                        result = inters[i];
                        triIndex = indexTriangleDic[result];
                    }
                }
            }
            // pIndex is the chosen triangle's vertex nearest start, with ties kept in V1, V2, V3
            // order.
            if (triIndex != null)
            {
                Point3D p1 = cmesh.Vertices[triIndex.V1];
                Point3D p2 = cmesh.Vertices[triIndex.V2];
                Point3D p3 = cmesh.Vertices[triIndex.V3];
                Point3D pTemp = p1;
                pIndex = triIndex.V1;
                if (start.DistanceTo(p2) < start.DistanceTo(pTemp))
                {
                    pTemp = p2;
                    pIndex = triIndex.V2;
                }
                if (start.DistanceTo(p3) < start.DistanceTo(pTemp))
                {
                    pTemp = p3;
                    pIndex = triIndex.V3;
                }
            }

            return result;
        }
        /// <summary>
        /// 计算切片点
        /// 在孔洞边缘附近时可能不太精准
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="slicePlane"></param>
        /// <param name="epslon"></param>
        /// <returns></returns>
        public static List<Point3D> CalcSlicePoints(ComputableMesh cmesh, Plane slicePlane, double epslon = 0.0000000001)
        {
            //找到最近边缘的点 起始点
            #region 找到最近边缘的点

            int startIndex = -1;
            // The start is the boundary vertex nearest the slice plane, taking absolute distance,
            // among those within 90° of AxisX as seen from the plane origin. If no boundary vertex
            // qualifies, startIndex stays -1.
            double minLength = double.MaxValue;//只找上半部分最近的点
            for (int i = 0; i < cmesh.Bound.Length; i++)
            {
                var vec = new Vector3D(slicePlane.Origin, cmesh.Vertices[cmesh.Bound[i]]);
                vec.Normalize();
                if (Vector3D.AngleBetween(vec, slicePlane.AxisX) <= Math.PI / 2)
                {
                    var length = Math.Abs(cmesh.Vertices[cmesh.Bound[i]].DistanceTo(slicePlane));
                    if (minLength > length)
                    {
                        minLength = length;
                        startIndex = cmesh.Bound[i];
                    }
                }
            }

            #endregion
            //寻找所有层
            #region 寻找所有层
            List<int> next = new List<int>();
            // Breadth-first walk over p2Points: dic maps each reached vertex to its hop count from
            // the start. Example: the start is layer 0, its neighbours layer 1, and their
            // unvisited neighbours layer 2. When the walk ends, layer equals the number of layers.
            next.Add(startIndex);
            Dictionary<int, int> dic = new Dictionary<int, int>();//整数代表第几层
            int layer = 0;
            while (next.Count != 0)
            {
                HashSet<int> tempNext = new HashSet<int>();
                for (int i = 0; i < next.Count; i++)
                {
                    if (!dic.ContainsKey(next[i]))
                    {
                        dic.Add(next[i], layer);
                        for (int j = 0; j < cmesh.p2Points[next[i]].Count; j++)
                        {
                            if (!dic.ContainsKey(cmesh.p2Points[next[i]][j]) && !tempNext.Contains(cmesh.p2Points[next[i]][j]))
                            {
                                tempNext.Add(cmesh.p2Points[next[i]][j]);
                            }
                        }
                    }
                }
                layer++;
                next = tempNext.ToList();
            }
            #endregion
            //分割点
            #region 分割点
            Plane planeN = new Plane(slicePlane.Origin, slicePlane.AxisX);
            List<Point3D> results = new List<Point3D>();
            // The start vertex leads the result whatever its distance to the slice plane.
            results.Add(cmesh.Vertices[startIndex]);
            // Each layer, in order outward from the start, contributes the crossing points found
            // among its vertices, so the results run along the slice away from the start.
            for (int i = 1; i < layer; i++)
            {
                int layerIndex = -1;
                foreach (var item in dic.Keys)
                {
                    if (dic[item] == i)
                    {
                        double dis = cmesh.Vertices[item].DistanceTo(slicePlane);
                        // Vertices with a signed distance of 3 or more are skipped; the test does
                        // not limit negative distances.
                        if (dis >= 3 || (cmesh.Vertices[item].DistanceTo(planeN)) < 0)
                        {
                            continue;
                        }
                        if (Math.Abs(dis) <= epslon)
                        {
                            results.Add(cmesh.Vertices[item]);
                        }
                        // A same-layer neighbour on the plane is added directly. A same-layer
                        // neighbour on the other side triggers an edge–plane intersection, e.g.
                        // dis = 0.4 and dis2 = -0.2 give a product of -0.08. Only the sign change
                        // sets layerIndex and stops the scan of the layer; after an on-plane
                        // neighbour the scan goes on and may add more points.
                        for (int j = 0; j < cmesh.p2Points[item].Count; j++)
                        {
                            int index = cmesh.p2Points[item][j];
                            if (dic.ContainsKey(index) && dic[index] == i)
                            {
                                if (cmesh.Vertices[index].DistanceTo(planeN) < 0)
                                {
                                    continue;
                                }
                                double dis2 = cmesh.Vertices[index].DistanceTo(slicePlane);
                                if (Math.Abs(dis2) <= epslon)
                                {
                                    results.Add(cmesh.Vertices[index]);
                                    break;
                                }
                                if (dis * dis2 < 0)
                                {
                                    layerIndex = item;
                                    Utility.LinePlaneIntersection(cmesh.Vertices[layerIndex], cmesh.Vertices[index], slicePlane.Equation, out Point3D inter);
                                    if (inter != null)
                                    {
                                        results.Add(inter);
                                        break;
                                    }
                                }
                            }
                        }
                        if (layerIndex != -1)
                        {
                            break;
                        }
                    }
                }
            }
            #endregion
            return results;
        }
        /// <summary>
        /// 转换向量到局部坐标系
        /// </summary>
        /// <param name="vec"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static Vector3D projVec(Vector3D vec, Plane plane)
        {
            // Both the origin and origin + vec are mapped to their feet on the plane. The
            // difference is vec's in-plane component, normalized. Example: on the XY plane, vec
            // (1,0,1) gives (1,0,0).
            var start = plane.PointAt(plane.Project(Point3D.Origin));
            var end = plane.PointAt(plane.Project(Point3D.Origin + vec));
            Vector3D result = new Vector3D(start, end);
            result.Normalize();
            return result;
        }
        /// <summary>
        /// 将局部坐标系转换到与全局坐标系一致的向量
        /// </summary>
        /// <param name="plane_"></param>
        /// <returns></returns>
        public static Transformation FitGlobalPlane(Plane plane_)
        {
            //因为plane的axisZ始终保持垂直所以为了以防错误重建这里创建一个临时面片
            Plane plane = new Plane(plane_.Origin, plane_.AxisX, plane_.AxisY);
            //将局部坐标系转换为世界坐标系
            Transformation translation1 = new Transformation();
            // A rotation about the plane origin turns the rebuilt plane's normal onto world Z. It
            // is applied to the plane, so the next step sees the rotated axes.
            translation1.Rotation(plane.AxisZ, Vector3D.AxisZ, plane.Origin);
            plane.TransformBy(translation1);
            Transformation translation2 = new Transformation();
            // With Z already aligned, turning AxisY onto world Y also brings AxisX onto world X
            // for a right-handed orthonormal frame.
            translation2.Rotation(plane.AxisY, Vector3D.AxisY, plane.Origin);
            plane.TransformBy(translation2);
            // The translation moves the rotated origin to the world origin.
            Transformation translation3 = new Translation(new Vector3D(plane.Origin, Point3D.Origin));
            plane.TransformBy(translation3);
            // The combined transform maps the input plane's frame onto the world frame.
            // translation1 is the rightmost factor, matching the order the steps were applied to
            // the plane.
            return translation3 * translation2 * translation1;
        }
    }
}
