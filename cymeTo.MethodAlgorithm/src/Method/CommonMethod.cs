/*
 * Static geometry and numeric helpers: point-in-triangle and triangle-area tests, even resampling
 * of a polyline, coordinate truncation, cusp-vertex picking on a mesh, segment and curve–plane
 * intersection, list-as-vector helpers, B-spline span and basis evaluation, and a dense linear
 * solve. Nothing keeps state except the public Epslon tolerance, which several methods here and
 * UtilPlane read. CalcCuspPoints scores vertices with CalcTriangleArea, UtilCurve resamples curves
 * through CreatePointsByLength, and Solve runs LU before LUsolve because LUsolve replays the row
 * swaps LU recorded.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm.Models;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cymeTo.MethodAlgorithm.Method
{
    /// <summary>
    /// 基础方法和常数
    /// </summary>
    public class CommonMethod
    {
        /// <summary>
        /// Shared tolerance for snapping parameters to 0 or 1 and for zero-distance tests; being a
        /// writable static, a change reaches IsLineInter, IntersectCurvePlane, KnotSpanGivenN and
        /// UtilPlane at once.
        /// </summary>
        public static double Epslon = 1e-10;

        /// <summary>
        /// 判断点是否在三角片内部,(注意 只计算水平投影面上的 所以z不参与计算)
        /// </summary>
        /// <param name="triangle"></param>
        /// <param name="pt">点</param>
        /// <param name="epslon"></param>
        /// <returns>bool</returns>
        public static bool IsPointInsideTriangle(Triangle triangle, Point3D pt, double epslon = 1e-10)
        {
            return IsPointInsideTriangle(triangle.Vertices[0], triangle.Vertices[1], triangle.Vertices[2], pt, epslon);
        }

        /// <summary>
        /// Solves pt - a = u·(c - a) + v·(b - a) from dot products; pt is inside or on an edge when
        /// u ≥ 0, v ≥ 0 and u + v ≤ 1. The dots use all three components, so any offset of pt
        /// normal to the triangle drops out rather than being tested.
        /// </summary>
        public static bool IsPointInsideTriangle(Point3D a, Point3D b, Point3D c, Point3D pt, double epslon = 1e-10)
        {
            Vector3D vec0 = new Vector3D(a, c);
            Vector3D vec1 = new Vector3D(a, b);
            Vector3D vec2 = new Vector3D(a, pt);

            double dot00 = Vector3D.Dot(vec0, vec0);
            double dot01 = Vector3D.Dot(vec0, vec1);
            double dot02 = Vector3D.Dot(vec0, vec2);
            double dot11 = Vector3D.Dot(vec1, vec1);
            double dot12 = Vector3D.Dot(vec1, vec2);
            // denom is the reciprocal of |vec0|²|vec1|² − (vec0·vec1)². For a = (0,0,0), b =
            // (0,1,0), c = (1,0,0) it is 1, and pt = (0.25,0.25,0) gives u = v = 0.25, sum 0.5,
            // inside.
            double denom = 1 / (dot00 * dot11 - dot01 * dot01);
            double u = (dot11 * dot02 - dot01 * dot12) * denom;
            // Values within epslon of 0 or 1 are snapped so a point on an edge or vertex is not
            // rejected by rounding; the u + v sum itself is not snapped.
            if (Math.Abs(u) < epslon)
            {
                u = 0;
            }
            else if (Math.Abs(u - 1) < epslon)
            {
                u = 1;
            }

            if (u < 0 || u > 1)
            {
                return false;
            }

            double v = (dot00 * dot12 - dot01 * dot02) * denom;
            if (Math.Abs(v) < epslon)
            {
                v = 0;
            }
            else if (Math.Abs(v - 1) < epslon)
            {
                v = 1;
            }

            if (v < 0 || v > 1)
            {
                return false;
            }

            // Inclusive, so points on the edge from b to c count as inside.
            return (u + v) <= 1;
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
            double a = p1.DistanceTo(p2);
            double b = p1.DistanceTo(p3);
            double c = p2.DistanceTo(p3);
            // Heron's formula on the side lengths: sides 3, 4 and 5 give p = 6 and area √(6·3·2·1)
            // = 6.
            double p = (a + b + c) / 2;
            return Math.Sqrt(p * (p - a) * (p - b) * (p - c));
        }

        /// <summary>
        /// 获取按长度平均点（初始点和最终点为首尾点,内部点为中间点）
        /// </summary>
        /// <param name="points">内部点，首尾点</param>
        /// <param name="pointsNum"></param>
        /// <returns>Dictionary[Point3D, int]</returns>
        public static Dictionary<Point3D, int> CreatePointsByLength(IList<Point3D> points, int pointsNum)
        {
            // Maps each output point to the index of the input point starting its segment; the
            // last input point maps to points.Count - 1. Empty input gives an empty map, and one
            // point maps to 0 without reading pointsNum.
            Dictionary<Point3D, int> pointsdic = new Dictionary<Point3D, int>();
            if (points.Count == 0)
            {
                return pointsdic;
            }
            if (points.Count == 1)
            {
                pointsdic.Add(points[0], 0);
                return pointsdic;
            }

            // After the prefix sums, length[i] is the distance along the polyline from points[0]
            // to points[i + 1]; points at x = 0, 2 and 5 give [2, 5].
            List<double> length = new List<double>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                length.Add(points[i].DistanceTo(points[i + 1]));
            }

            for (int i = 1; i < length.Count; i++)
            {
                length[i] = length[i] + length[i - 1];
            }

            // pointsNum points split the total into pointsNum - 1 equal gaps; total 5 with
            // pointsNum 6 gives gaps of 1.
            double avgLength = length[length.Count - 1] / (pointsNum - 1);
            for (int i = 0; i < pointsNum; i++)
            {
                if (i == 0)
                {
                    pointsdic.Add(points[0], i);
                }
                else if (i == pointsNum - 1)
                {
                    // Added only if an equal key is not already present, since Dictionary.Add
                    // throws on a duplicate key.
                    if (pointsdic.ContainsKey(points[points.Count - 1]))
                    {
                        continue;
                    }
                    pointsdic.Add(points[points.Count - 1], points.Count - 1);
                }
                else
                {
                    double leng = avgLength * i;
                    // Picks segment 0 when leng is before length[0], otherwise the j + 1 with
                    // length[j] ≤ leng < length[j + 1]; with one segment the loop does not run and
                    // index starts at 0. For [2, 5] and leng = 3 it is 1.
                    int index = length.Count == 1 ? 0 : -1;
                    for (int j = 0; j < length.Count - 1; j++)
                    {
                        if (leng < length[0])
                        {
                            index = 0;
                            break;
                        }
                        else if (length[j] <= leng && leng < length[j + 1])
                        {
                            index = j + 1;
                            break;
                        }
                    }

                    // rate is the distance from the segment start to the target over the distance
                    // from the target to the segment end; leng = 3 on segment 1 of [2, 5] gives (3
                    // - 2) / (5 - 3) = 0.5.
                    double rate = 1;
                    if (index == 0)
                    {
                        rate = leng / (length[0] - leng);
                    }
                    else
                    {
                        rate = (leng - length[index - 1]) / (length[index] - leng);
                    }

                    // Divides the segment in the ratio rate : 1; with ends (2,0,0), (5,0,0) and
                    // rate 0.5 this gives (3,0,0), exactly 3 along the polyline.
                    Point3D p = (points[index] + rate * points[index + 1]) / (1 + rate);
                    pointsdic.Add(p, index);
                }
            }

            return pointsdic;
        }

        /// <summary>
        /// 坐标去尾（double）
        /// </summary>
        /// <param name="p"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Point3D NormalizePointDouble(Point3D p, double value)
        {
            // Casting the quotient to int truncates toward zero: with value 2, 7.9 becomes 6 and
            // -7.9 becomes -6, not -8.
            Point3D p1 = new Point3D
            {
                X = (int)(p.X / value) * value,
                Y = (int)(p.Y / value) * value,
                Z = (int)(p.Z / value) * value
            };
            return p1;
        }

        /// <summary>
        /// 坐标去尾（double）
        /// </summary>
        /// <param name="p"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Point2D NormalizePointDouble(Point2D p, double value)
        {
            Point2D p1 = new Point2D
            {
                X = (int)(p.X / value) * value,
                Y = (int)(p.Y / value) * value,
            };
            return p1;
        }

        /// <summary>
        /// 计算尖点
        /// </summary>
        /// <param name="cmesh"></param>
        /// <param name="count"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static List<Point3D> CalcCuspPoints(ComputableMesh cmesh, int count, Plane plane, double dis = 5)
        {
            double lambda = 0.5;
            Dictionary<double, int> CuspRate = new Dictionary<double, int>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                #region 点的切面面积
                List<Point3D> tmpPs = new List<Point3D>();
                for (int j = 0; j < cmesh.p2Points[i].Count; j++)
                {
                    tmpPs.Add(cmesh.Vertices[cmesh.p2Points[i][j]]);
                }
                // Fits a plane to the neighbours in p2Points[i]; each adjacent triangle in
                // p2Tri[i] is then measured as is and projected onto that plane.
                var pl = Utility.FitPlane(tmpPs);
                double tmpArea = 0.0;
                double tmpArea1 = 0.0;
                for (int j = 0; j < cmesh.p2Tri[i].Count; j++)
                {
                    var v1 = cmesh.Vertices[cmesh.p2Tri[i][j].V1];
                    var v2 = cmesh.Vertices[cmesh.p2Tri[i][j].V2];
                    var v3 = cmesh.Vertices[cmesh.p2Tri[i][j].V3];
                    var pp1 = pl.PointAt(pl.Project(v1));
                    var pp2 = pl.PointAt(pl.Project(v2));
                    var pp3 = pl.PointAt(pl.Project(v3));
                    tmpArea += CommonMethod.CalcTriangleArea(v1, v2, v3);
                    tmpArea1 += CommonMethod.CalcTriangleArea(pp1, pp2, pp3);
                }

                // Projected area is at most the true area, so the ratio falls as the neighbourhood
                // bends away from the fitted plane; it is blended half and half with
                // DistanceTo(plane), and a higher score ranks the vertex earlier.
                double tmpRate = (1 - lambda) * tmpArea1 / tmpArea + lambda * cmesh.Vertices[i].DistanceTo(plane);
                // Scores are keys, so a vertex whose score exactly equals an earlier one is
                // dropped.
                if (!CuspRate.ContainsKey(tmpRate))
                {
                    CuspRate.Add(tmpRate, i);
                }
                #endregion
            }

            // The sign of count is ignored. The limit is checked only after a pick, so count 0
            // never stops the loop and every well-separated vertex is returned.
            int cc = System.Math.Abs(count);
            var keys = CuspRate.Keys.ToList();
            keys.Sort();
            List<Point3D> re = new List<Point3D>();
            List<int> remove = new List<int>();
            // Walks scores from highest to lowest, accepting a vertex only when it is at least dis
            // from every vertex already accepted.
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                bool tooClose = false;
                foreach (var item in re)
                {
                    if (item.DistanceTo(cmesh.Vertices[CuspRate[keys[i]]]) < dis)
                    {
                        tooClose = true;
                    }
                }
                if (!tooClose)
                {
                    re.Add(cmesh.Vertices[CuspRate[keys[i]]]);
                    remove.Add(i);
                }

                if (cc == re.Count)
                {
                    break;
                }
            }

            return re;
        }

        /// <summary>
        /// 线段相交判断（出现重叠时放弃）
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <param name="interPoint"></param>
        /// <param name="includeLine2EdgePoints">是否包括lien2上的边界点</param>
        /// <returns></returns>
        public static bool IsLineInter(Line line1, Line line2, out Point3D interPoint, bool includeLine2EdgePoints = true)
        {
            interPoint = null;
            double t1, t2;
            Vector3D v1 = new Vector3D(line1.StartPoint, line1.EndPoint);
            Vector3D v2 = new Vector3D(line2.StartPoint, line2.EndPoint);
            // The direction vectors span whole segments, so t1 and t2 in [0, 1] place the
            // intersection within line1 and line2, with 0 at each StartPoint and 1 at each
            // EndPoint.
            Utility.Intersect3DLines(line1.StartPoint, v1, line2.StartPoint, v2, out t1, out t2, out interPoint);
            // Snapping keeps an intersection exactly at an endpoint from being lost to rounding.
            if (Math.Abs(t1) < CommonMethod.Epslon)
            {
                t1 = 0;
            }
            else if (Math.Abs(t1 - 1) < CommonMethod.Epslon)
            {
                t1 = 1;
            }
            if (Math.Abs(t2) < CommonMethod.Epslon)
            {
                t2 = 0;
            }
            else if (Math.Abs(t2 - 1) < CommonMethod.Epslon)
            {
                t2 = 1;
            }

            // With includeLine2EdgePoints set both segments are closed; otherwise line2's
            // endpoints are excluded by a strict t2 range and by comparing interPoint to them.
            // line1's endpoints count in both modes, and interPoint keeps its value even when
            // false is returned.
            if (includeLine2EdgePoints)
            {
                //交点存在的条件
                if (t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1 && interPoint != null)
                {
                    return true;
                }
            }
            else
            {
                //交点存在的条件
                if (t1 >= 0 && t1 <= 1 && t2 > 0 && t2 < 1 && interPoint != null && interPoint != line2.StartPoint && interPoint != line2.EndPoint)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 求曲线和平面的交点
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="plane"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static Point3D IntersectCurvePlane(Curve curve, Plane plane, Point3D point1, Point3D point2)
        {
            double t;
            // The search starts from the curve points nearest point1 and point2, so these need
            // only lie near the curve.
            curve.ClosestPointTo(point1, out t);
            double t1;
            curve.ClosestPointTo(point2, out t1);
            Point3D p = curve.PointAt(t);
            Point3D p1 = curve.PointAt(t1);
            double distanceP = p.DistanceTo(plane);
            double distanceP1 = p1.DistanceTo(plane);
            // DistanceTo(plane) is treated as signed: a positive product puts both ends on one
            // side, no crossing is bracketed, and null is returned.
            if (distanceP * distanceP1 > 0)
            {
                return null;
            }

            if (Math.Abs(distanceP) < Epslon)
            {
                return p;
            }

            if (Math.Abs(distanceP1) < Epslon)
            {
                return p1;
            }

            Point3D pPrime = null;

            // Swaps the ends so p is on the positive side and p1 on the negative side, as the
            // bisection below requires.
            if (p.DistanceTo(plane) < 0)
            {
                pPrime = (Point3D)p.Clone();
                p = p1;
                p1 = (Point3D)pPrime.Clone();
            }

            int index = 0;
            double time = 0;
            double time1 = 0;

            // Bisection on the curve parameter: both ends are mapped back to parameters, the
            // midpoint parameter is evaluated, and the end on the same side is replaced.
            do
            {
                curve.ClosestPointTo(p, out time);
                curve.ClosestPointTo(p1, out time1);
                pPrime = curve.PointAt((time + time1) / 2);
                double distance = pPrime.DistanceTo(plane);

                if (Math.Abs(distance) < Epslon)
                {
                    break;
                }

                if (distance > 0)
                {
                    p = pPrime;
                }
                else
                {
                    p1 = pPrime;
                }

                index++;
            } while (index < 100);
            // After 100 passes without meeting Epslon the last midpoint is returned anyway.
            return pPrime;
        }

        public static double NormSquared(List<double> x)
        {
            double x_norm_squared = 0.00000000;

            for (int i = 0; i < x.Count; i++)
            {
                x_norm_squared += x[i] * x[i];
            }
            return x_norm_squared;
        }

        /// <summary>
        /// Euclidean length of a list as a vector; [3, 4] gives 25 squared and 5.
        /// </summary>
        public static double Norm(List<double> x)
        {
            double x_norm_squared = NormSquared(x);
            if (x_norm_squared == 0)
            {
                return x_norm_squared;
            }
            else
            {
                return Math.Sqrt(x_norm_squared);
            }
        }

        /// <summary>
        /// 构造长度为rows的0数据
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static List<double> Zeros1d(int rows)
        {
            List<double> newList = new List<double>();

            for (int i = 0; i < rows; i++)
            {
                newList.Add(0.0);
            }
            return newList;
        }

        /// <summary>
        /// 两个维度相同的数的差
        /// </summary>
        /// <param name="arr1"></param>
        /// <param name="arr2"></param>
        /// <returns></returns>
        public static List<double> Sub(List<double> arr1, List<double> arr2)
        {
            // Runs over arr1's length, so arr2 needs at least that many entries.
            List<double> difference = new List<double>();

            for (int i = 0; i < arr1.Count; i++)
            {
                difference.Add(arr1[i] - arr2[i]);
            }

            return difference;
        }

        /// <summary>
        /// 返回num次ele
        /// </summary>
        /// <param name="num"></param>
        /// <param name="ele"></param>
        /// <returns></returns>
        public static List<double> Rep(int num, double ele)
        {
            List<double> n = new List<double>();

            for (int i = 0; i < num; i++)
            {
                n.Add(ele);
            }
            return n;
        }

        /// <summary>
        /// Binary search for the knot span holding u; knots[degree] and knots[n + 1] bound the
        /// domain, and u at or past either bound within Epslon returns degree or n directly. For
        /// degree 2, knots [0, 0, 0, 0.5, 1, 1, 1] and n = 3, u = 0.7 gives 3 and u = 0.2 gives 2.
        /// </summary>
        public static int KnotSpanGivenN(int n, int degree, double u, List<double> knots)
        {
            if (u > knots[n + 1] - Epslon)
            {
                return n;
            }
            if (u < knots[degree] + Epslon)
            {
                return degree;
            }
            int low = degree;
            int high = n + 1;
            int mid = (low + high) / 2;
            while (u < knots[mid] || u >= knots[mid + 1])
            {
                if (u < knots[mid])
                {
                    high = mid;
                }
                else
                {
                    low = mid;
                }
                mid = (low + high) / 2;
            }
            return mid;
        }

        /// <summary>
        /// Returns the degree + 1 basis values on the given span, raising the degree one step at a
        /// time from N[0] = 1 using the distances left[j] and right[j] from u to nearby knots.
        /// Degree 1, knots [0, 0, 1, 1], span 1 and u = 0.25 give [0.75, 0.25].
        /// </summary>
        public static List<double> BasisFunctionsGivenKnotSpanIndex(int knotSpan_index,
                                                                    double u,
                                                                    int degree,
                                                                    List<double> knots)
        {
            List<double> N = Zeros1d(degree + 1);
            List<double> left = Zeros1d(degree + 1);
            List<double> right = Zeros1d(degree + 1);
            double tmp = 0;
            double saved = 0;

            N[0] = 1;
            for (int j = 1; j < degree + 1; j++)
            {
                left[j] = u - knots[knotSpan_index + 1 - j];
                right[j] = knots[knotSpan_index + j] - u;
                tmp = 0.0;
                for (int r = 0; r < j; r++)
                {
                    saved = N[r] / (right[r + 1] + left[j - r]);
                    N[r] = tmp + right[r + 1] * saved;
                    tmp = left[j - r] * saved;
                }
                N[j] = tmp;
            }
            return N;
        }

        #region 方程组求解以及SVD分解求解相关
        /// <summary>
        /// 规定A1为行
        /// </summary>
        /// <param name="A"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static List<double> Solve(List<List<double>> A, List<double> b)
        {
            // Expects a square A as a list of rows and b of the same length; the solution is
            // written into b's own list, which is returned.
            return LUsolve(LU(A), b);
        }

        private static List<double> LUsolve(LUDecomp LUP, List<double> b)
        {
            var x = LUP.LU;
            var len = x.Count;
            var bx = b;
            var PP = LUP.P;
            var i = len - 1;
            //init bx 
            for (; i != -1; i--)
            {
                bx[i] = b[i];
            }

            // Forward substitution with the unit lower factor, applying each recorded swap when
            // reached; a swap at step i touches only entries from i on, which no earlier step has
            // used, so this matches swapping first.
            for (i = 0; i < len; i++)
            {
                var k = PP[i];
                if (PP[i] != i)
                {
                    var tmp = bx[i];
                    bx[i] = bx[k];
                    bx[k] = tmp;
                }
                var Li = x[i];
                var sum = bx[i];
                for (int j = 0; j < i; j++)
                {
                    sum -= bx[j] * Li[j];
                }
                bx[i] = sum;
            }

            for (i = len - 1; i >= 0; i--)
            {
                var sum = bx[i];
                var Ui = x[i];
                for (int j = i + 1; j < len; ++j)
                {
                    sum -= bx[j] * Ui[j];
                }
                bx[i] = sum / Ui[i];
            }
            return bx;
        }

        /// <summary>
        /// 方程组解算，方法-LU分解
        /// </summary>
        /// <param name="A1"></param>
        /// <returns></returns>
        private static LUDecomp LU(List<List<double>> A1)
        {
            List<double> tmp = new List<double>();
            List<double> tmp1 = new List<double>();

            var A = new List<List<double>>();
            // Works on a row-by-row copy, leaving the caller's A1 unchanged.
            for (int m = 0; m < A1.Count; m++)
            {
                var tmpA = new List<double>();
                for (int n = 0; n < A1[m].Count; n++)
                {
                    tmpA.Add(A1[m][n]);
                }
                A.Add(tmpA);
            }

            int rows = A.Count;
            int columns = rows - 1;
            var P = new List<int>();
            int k;
            // Partial pivoting: the row with the largest absolute entry in column m at or below
            // the diagonal is swapped up and its index stored in P, one entry per column.
            for (int m = 0; m < rows; m++)
            {
                int kk = m;
                tmp = A[m];

                var Max = Math.Abs(tmp[m]);
                for (int ss = m + 1; ss < rows; ss++)
                {
                    var v2 = Math.Abs(A[ss][m]);
                    if (Max < v2)
                    {
                        Max = v2;
                        kk = ss;
                    }
                }
                P.Add(kk);
                if (kk != m)
                {
                    A[m] = A[kk];
                    A[kk] = tmp;
                    tmp = A[m];
                }

                var Amm = tmp[m];
                //k每行的主对角线元素
                for (int n = m + 1; n < rows; n++)
                {
                    // Column m below the diagonal now holds the lower factor's multipliers; its
                    // unit diagonal is implied.
                    A[n][m] /= Amm;
                }
                //消去
                for (int n = m + 1; n < rows; n++)
                {
                    tmp1 = A[n];

                    // Updates columns m + 1 to rows - 1 two per pass; when one column is left
                    // over, k stops at columns and the check below handles it. Only columns below
                    // rows are touched, so A is treated as square.
                    for (k = m + 1; k < columns; k++)
                    {
                        tmp1[k] -= tmp1[m] * tmp[k];

                        k++;
                        tmp1[k] -= tmp1[m] * tmp[k];
                    }
                    if (k == columns)
                    {
                        tmp1[k] -= tmp1[m] * tmp[k];
                    }
                }
            }
            return new LUDecomp(A, P);
        }

        /// <summary>
        /// 矩阵转置
        /// </summary>
        /// <param name="m">矩阵</param>
        /// <returns></returns>
        public static List<Point3D> Transpose(List<List<double>> m)
        {
            if (m.Count == 0)
            {
                return new List<Point3D>();
            }

            List<Point3D> result = new List<Point3D>();
            // Each column becomes a point from rows 0, 1 and 2; [[1, 2], [3, 4], [5, 6]] gives (1,
            // 3, 5) and (2, 4, 6). Further rows are ignored.
            for (int j = 0; j < m[0].Count; j++)
            {
                var tmp = new List<double>();
                for (int i = 0; i < m.Count; ++i)
                {
                    tmp.Add(m[i][j]);
                }

                result.Add(new Point3D(tmp[0], tmp[1], tmp[2]));
            }
            return result;
        }
        #endregion SVD相关
    }
}
