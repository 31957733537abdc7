/*
 * Computes geometric measurements on tooth meshes: signed gaps between neighbouring crowns, jaw
 * planes and arcs, crown torque and inclination, extrusion, overbite, overjet, and molar and
 * canine relations. Each public entry method reads its inputs from IODataBuffer.Instance
 * (ToothList, InputToothIndexs, StringList, PlaneList, ArcList), passes them to a private
 * geometric helper, and writes the result back into the buffer's DoubleList, IntList,
 * classification fields or ToothTransData. ToothList positions below 16 belong to the upper jaw
 * and positions from 16 on belong to the lower jaw. GetDenturePlane must fill PlaneList and GetArc
 * must fill ArcList before any method that reads them. The gap and collision helpers snap vertices
 * into grid cells with NormalizePointDouble, so that only vertices of two teeth that land in the
 * same cell are compared.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Eyeshot;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using cymeTo.MethodAlgorithm.Models;

namespace cymeTo.MethodAlgorithm.Method
{
    /// <summary>
    /// 测量单元
    /// </summary>
    public class Measurement
    {
        /// <summary>
        /// Backing field for the shared instance. It stays null until Instance is first read, and
        /// from then on it is never reassigned.
        /// </summary>
        private static Measurement instance;
        /// <summary>
        /// Created on first access. Every caller shares this one instance, and all results go to
        /// IODataBuffer.Instance.
        /// </summary>
        public static Measurement Instance
        {
            get
            {
                // Lazy creation on the first read. Later reads return the same object, so any
                // state set through it is shared by every caller.
                if(instance == null)
                {
                    instance = new Measurement();
                }
                return instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to obtain an object of this class.
        /// </summary>
        private Measurement()
        {
        }

        /// <summary>
        /// 获取间隙量
        /// </summary>
        /// <param name="tooth1"></param>
        /// <param name="tooth2"></param>
        /// <returns></returns>
        private double GetDiastema(Tooth tooth1,Tooth tooth2)
        {
            // Both teeth are required. A null tooth throws ArgumentNullException without a
            // parameter name, before any collision test runs.
            if (tooth1 == null)
            {
                throw new ArgumentNullException();
            }
            if (tooth2 == null)
            {
                throw new ArgumentNullException();
            }

            // The list created here is always replaced, because DetectCollision assigns its out
            // parameter on every path.
            List<Point3D> collisionPoints = new List<Point3D>();

            // The collision branch yields zero or a negative overlap. The other branch yields a
            // positive separation or a nearest-vertex distance.
            if (DetectCollision(tooth1, tooth2, out collisionPoints))
            {
                // A plane fit needs at least three points. Teeth that touch in only one or two
                // snapped cells are therefore treated as just touching, with a gap of 0.
                if (collisionPoints.Count < 3)
                {
                    return 0;
                }
                else //面片有交点，求交点拟合平面
                {
                    //拟合平面
                    Plane plane = Utility.FitPlane(collisionPoints);

                    // The sentinels start at the opposite extremes, so the first vertex replaces
                    // both the max and the min of its tooth.
                    double tooth1DiastemaMax = double.MinValue;
                    double tooth1DiastemaMin = double.MaxValue;
                    double tooth2DiastemaMax = double.MinValue;
                    double tooth2DiastemaMin = double.MaxValue;
                    // The distance of each tooth1 vertex to the fitted contact plane widens
                    // tooth1's band. Tooth2 gets its own band in the next loop.
                    for (int i = 0; i < tooth1.Vertices.Length; i++)
                    {
                        double dis = tooth1.Vertices[i].DistanceTo(plane);
                        if (tooth1DiastemaMax < dis)
                        {
                            tooth1DiastemaMax = dis;
                        }
                        if (tooth1DiastemaMin > dis)
                        {
                            tooth1DiastemaMin = dis;
                        }
                    }
                    for (int i = 0; i < tooth2.Vertices.Length; i++)
                    {
                        double dis = tooth2.Vertices[i].DistanceTo(plane);
                        if (tooth2DiastemaMax < dis)
                        {
                            tooth2DiastemaMax = dis;
                        }
                        if (tooth2DiastemaMin > dis)
                        {
                            tooth2DiastemaMin = dis;
                        }
                    }
                    // Each tooth's vertices spread over a band of signed distances from the
                    // contact plane. The overlap is whichever band edge pair lies closer. Example:
                    // tooth1 spans [-4, 0.2] and tooth2 spans [-0.3, 5]. Then difMax = |0.2 -
                    // (-0.3)| = 0.5 and difMin = |-4 - 5| = 9, so the result is -0.5.
                    double difMax = Math.Abs(tooth1DiastemaMax - tooth2DiastemaMin);
                    double difMin = Math.Abs(tooth1DiastemaMin - tooth2DiastemaMax);
                    //取二者偏差较小值作为间隙量
                    if (difMax > difMin)
                    {
                        // The smaller edge difference is negated, so any collision with at least
                        // three contact points gives a result of zero or below.
                        return difMin * -1;
                    }
                    else
                    {
                        return difMax * -1;
                    }
                }
            }
            else
            {
                // The two axis origins set the direction along which separation is tested. This
                // direction does not depend on the mesh shapes.
                Point3D pticenter1 = tooth1.axis.O;
                Point3D pticenter2 = tooth2.axis.O;
                // Both teeth are projected from pticenter1 onto the same unit direction, so their
                // extents are measured on one common axis and can be compared directly.
                Vector3D vec = new Vector3D(pticenter1, pticenter2);
                // Normalizing the direction makes each projection below come out in model length
                // units.
                vec.Normalize();
                double tooth1DisMax = double.MinValue;
                double tooth1DisMin = double.MaxValue;
                double tooth2DisMax = double.MinValue;
                double tooth2DisMin = double.MaxValue;
                // Tooth1's extent along the axis, measured from its own origin pticenter1.
                for (int i = 0; i < tooth1.Vertices.Length; i++)
                {
                    Vector3D nvec = new Vector3D(pticenter1, tooth1.Vertices[i]);
                    // Length times the cosine of the angle is the signed projection onto vec.
                    // Because only the angle of vec enters, this would hold even if vec were not
                    // unit length.
                    double dis = nvec.Length * Math.Cos(Vector3D.AngleBetween(vec, nvec));
                    if (tooth1DisMax < dis)
                    {
                        tooth1DisMax = dis;
                    }
                    if (tooth1DisMin > dis)
                    {
                        tooth1DisMin = dis;
                    }
                }
                // Tooth2's extent is also measured from pticenter1, so both ranges lie on one
                // scale.
                for (int i = 0; i < tooth2.Vertices.Length; i++)
                {
                    Vector3D nvec = new Vector3D(pticenter1, tooth2.Vertices[i]);
                    double dis = nvec.Length * Math.Cos(Vector3D.AngleBetween(vec, nvec));
                    if (tooth2DisMax < dis)
                    {
                        tooth2DisMax = dis;
                    }
                    if (tooth2DisMin > dis)
                    {
                        tooth2DisMin = dis;
                    }
                }
                // When tooth2's nearest extent lies beyond tooth1's farthest extent along the
                // axis, the teeth are separated along it and the difference is the gap. Example:
                // tooth1 reaches 4.0 and tooth2 starts at 4.6, giving 0.6.
                if(tooth2DisMin > tooth1DisMax)
                {
                    return tooth2DisMin - tooth1DisMax; 
                }
                //求两物体间面片间最短距离
                double minDis = double.MaxValue;
                // Fallback when the two ranges overlap along the axis but no snapped cell is
                // shared: a brute-force search for the closest vertex pair. The cost grows with
                // the product of the vertex counts. For example, 2000 × 2000 vertices gives four
                // million pairs, and each pair is measured twice.
                for (int i = 0; i < tooth1.Vertices.Length; i++)
                {
                    for (int j = 0; j < tooth2.Vertices.Length; j++)
                    {
                        if (minDis > tooth1.Vertices[i].DistanceTo(tooth2.Vertices[j]))
                        {
                            minDis = tooth1.Vertices[i].DistanceTo(tooth2.Vertices[j]);
                        }
                    }
                }
                // Always a non-negative distance here. If either tooth has no vertices, the loop
                // never runs and double.MaxValue is returned.
                return minDis;
            }
        }

        /// <summary>
        /// 重载间隙量
        /// </summary>
        /// <param name="tooth1"></param>
        /// <param name="tooth2"></param>
        /// <param name="vec">近远中方向</param>
        /// <returns></returns>
        private double GetDiastema1(Tooth tooth1, Tooth tooth2, Vector3D vec)
        {
            // Returns a signed gap along vec, working from each tooth's extreme vertex. The sign
            // of the direction between those two vertices chooses between the separated branch and
            // the overlapping branch.
            if (tooth1 == null)
            {
                throw new ArgumentException("牙齿1为空");
            }
            if (tooth2 == null)
            {
                throw new ArgumentException("牙齿2为空");
            }
            if (vec == null || vec == Point3D.Origin)
            {
                throw new ArgumentException("方向为空");
            }

            Point3D toothPoint1 = new Point3D();
            double maxDis = double.MinValue;
            int index1 = -1;
            //在牙齿1上找到向近远中方向最靠前的点
            for (int i = 0; i < tooth1.Vertices.Length; i++)
            {
                Vector3D nvec = new Vector3D(tooth1.axis.O, tooth1.Vertices[i]);
                double dis = nvec.Length;
                nvec.Normalize();
                // The length is read before normalizing. The angle does not depend on length, so
                // dis times the cosine is the signed projection of the offset onto vec.
                if (dis * Math.Cos(Vector3D.AngleBetween(vec, nvec)) > maxDis)
                {
                    index1 = i;
                    maxDis = dis * Math.Cos(Vector3D.AngleBetween(vec, nvec));
                }
            }
            toothPoint1 = tooth1.Vertices[index1];
            Point3D toothPoint2 = new Point3D();
            // Reset to MaxValue because this loop looks for the minimum: tooth2's vertex that lies
            // farthest back along vec from tooth2's axis origin.
            maxDis = double.MaxValue;
            int index2 = -1;
            //在牙齿2上找到向近远中方向最靠后的点
            for (int i = 0; i < tooth2.Vertices.Length; i++)
            {
                Vector3D nvec = new Vector3D(tooth2.axis.O, tooth2.Vertices[i]);
                double dis = nvec.Length;
                nvec.Normalize();
                if (dis * Math.Cos(Vector3D.AngleBetween(vec, nvec)) < maxDis)
                {
                    index2 = i;
                    maxDis = dis * Math.Cos(Vector3D.AngleBetween(vec, nvec));
                }
            }
            // With no vertices on tooth2, index2 is still -1 at this point and the array read
            // throws.
            toothPoint2 = tooth2.Vertices[index2];

            //建立两点间的方向向量
            Vector3D vec1 = new Vector3D(toothPoint1, toothPoint2);
            // Only the angle of vec1 to vec is used. Below 90° means tooth2's rearmost point lies
            // ahead of tooth1's frontmost point.
            vec1.Normalize();
            //若与近远中方向夹角小于90°则两牙未交叠
            if (Vector3D.AngleBetween(vec1, vec) < Math.PI / 2)
            {
                //建立二维网格 以二维平面坐标精度为准，用字典记录面片坐标在网格中的结果
                //网格值为网格内顶点在两牙冠上的索引
                Dictionary<Point2D, List<List<int>>> gridDic = new Dictionary<Point2D, List<List<int>>>();
                // The grid lies in a plane with normal vec. A cell therefore groups vertices that
                // sit roughly in line along vec, and only such pairs are compared.
                Plane plane = new Plane(toothPoint1, vec);
                //遍历当前牙所有点
                for (int i = 0; i < tooth1.Vertices.Length; i++)
                {
                    //投影到平面
                    Point2D point2d = plane.Project(tooth1.Vertices[i]);
                    // A cell size of 0.3 is used when the teeth do not overlap, and 1 in the
                    // overlapping branch below. A larger cell lets more vertex pairs match.
                    point2d = NormalizePointDouble(point2d, 0.3);
                    //记入网格
                    if (gridDic.ContainsKey(point2d))
                    {
                        // Slot 0 of a cell collects tooth1 vertex indices and slot 1 collects
                        // tooth2 vertex indices.
                        gridDic[point2d][0].Add(i);
                    }
                    else
                    {
                        // Each new cell gets both lists at once, so later reads of slot 0 or slot
                        // 1 never go out of range.
                        List<List<int>> lis = new List<List<int>>();
                        lis.Add(new List<int>());
                        lis.Add(new List<int>());
                        lis[0].Add(i);
                        gridDic.Add(point2d, lis);
                    }
                }

                // Tooth2 vertices are projected into the same plane, so a shared cell key means
                // the two vertices lie close to one line parallel to vec.
                for (int i = 0; i < tooth2.Vertices.Length; i++)
                {
                    //投影到平面
                    Point2D point2d = plane.Project(tooth2.Vertices[i]);
                    point2d = NormalizePointDouble(point2d, 0.3);
                    if (gridDic.ContainsKey(point2d))
                    {
                        gridDic[point2d][1].Add(i);
                    }
                    else
                    {
                        List<List<int>> lis = new List<List<int>>();
                        lis.Add(new List<int>());
                        lis.Add(new List<int>());
                        lis[1].Add(i);
                        gridDic.Add(point2d, lis);
                    }
                }
                //当前最小间隙量
                double nowDis = double.MaxValue;
                //遍历网格
                foreach (var item in gridDic.Keys)
                {
                    // A cell filled by only one tooth has one empty list, so the nested loops
                    // below do nothing for it.
                    List<int> tooth1Lis = gridDic[item][0];
                    List<int> tooth2Lis = gridDic[item][1];
                    //遍历两个牙的顶点求差，若值比当前间隙量值小则更新
                    for (int i = 0; i < tooth1Lis.Count; i++)
                    {
                        for (int j = 0; j < tooth2Lis.Count; j++)
                        {
                            // Each pair runs from the tooth1 vertex to the tooth2 vertex. A
                            // positive projection on vec therefore means tooth2's vertex lies
                            // ahead of tooth1's.
                            Vector3D v = new Vector3D(tooth1.Vertices[tooth1Lis[i]], tooth2.Vertices[tooth2Lis[j]]);
                            double dis = v.Length;
                            v.Normalize();
                            // Keeps the smallest signed projection along vec among aligned pairs,
                            // which is the narrowest gap.
                            if (dis * Math.Cos(Vector3D.AngleBetween(v, vec)) < nowDis)
                            {
                                nowDis = dis * Math.Cos(Vector3D.AngleBetween(v, vec));
                            }
                        }
                    }
                }
                //没找到则使用普通方法求
                if (nowDis == double.MaxValue)
                {
                    // Reached only when no cell holds vertices of both teeth. In that case the gap
                    // is the projection of the extreme-point separation onto vec.
                    Vector3D v = new Vector3D(toothPoint1, toothPoint2);
                    return v.Length * Math.Cos(Vector3D.AngleBetween(v, vec));
                }
                else
                {
                    // The narrowest gap among aligned vertex pairs. It can be negative if some
                    // aligned pair is reversed along vec.
                    return nowDis;
                }
            }
            else
            {
                // In this branch toothPoint2 lies behind toothPoint1 along vec, so the crowns
                // overlap along the mesial-distal line. Only vertices on the overlapping side of
                // the other tooth's extreme plane go on to pairing.
                Plane plane1 = new Plane(toothPoint1, vec);
                // plane1 passes through tooth1's frontmost point and plane2 through tooth2's
                // rearmost point. Both planes have normal vec.
                Plane plane2 = new Plane(toothPoint2, vec);
                //遍历两个牙每个点保存在另一个牙内侧的点，减少算法量，让运算更快
                Dictionary<Point3D, int> t1List = new Dictionary<Point3D, int>();
                for (int i = 0; i < tooth1.Vertices.Length; i++)
                {
                    // Keeps the tooth1 vertices on the positive side of plane2, which is the part
                    // of tooth1 past tooth2's rear extreme along vec.
                    if (tooth1.Vertices[i].DistanceTo(plane2) > 0)
                        t1List.Add(tooth1.Vertices[i], i);
                }
                Dictionary<Point3D, int> t2List = new Dictionary<Point3D, int>();
                for (int i = 0; i < tooth2.Vertices.Length; i++)
                {
                    // Keeps the tooth2 vertices on the negative side of plane1, which is the part
                    // of tooth2 behind tooth1's front extreme.
                    if (tooth2.Vertices[i].DistanceTo(plane1) < 0)
                        t2List.Add(tooth2.Vertices[i], i);
                }
                //建立二维网格 以二维平面坐标精度为准，用字典记录面片坐标在网格中的结果
                //网格值为网格内顶点在两牙冠上的索引
                Dictionary<Point2D, List<List<int>>> gridDic = new Dictionary<Point2D, List<List<int>>>();
                // The grid plane is the same as plane1. Projections are taken perpendicular to
                // vec, as in the separated branch.
                Plane plane = new Plane(toothPoint1, vec);
                //遍历当前牙所有点
                foreach (var tt in t1List.Values)
                {
                    //投影到平面
                    Point2D point2d = plane.Project(tooth1.Vertices[tt]);
                    point2d = NormalizePointDouble(point2d, 1);
                    //记入网格
                    if (gridDic.ContainsKey(point2d))
                    {
                        gridDic[point2d][0].Add(tt);
                    }
                    else
                    {
                        List<List<int>> lis = new List<List<int>>();
                        lis.Add(new List<int>());
                        lis.Add(new List<int>());
                        lis[0].Add(tt);
                        gridDic.Add(point2d, lis);
                    }
                }

                // Only the stored indices are used. The Point3D keys served just to collect the
                // filtered vertices.
                foreach (var tt in t2List.Values)
                {
                    //投影到平面
                    Point2D point2d = plane.Project(tooth2.Vertices[tt]);
                    point2d = NormalizePointDouble(point2d, 1);
                    //记入网格
                    if (gridDic.ContainsKey(point2d))
                    {
                        gridDic[point2d][1].Add(tt);
                    }
                    else
                    {
                        List<List<int>> lis = new List<List<int>>();
                        lis.Add(new List<int>());
                        lis.Add(new List<int>());
                        lis[1].Add(tt);
                        gridDic.Add(point2d, lis);
                    }
                }
                //当前最大间隙量
                double nowDis = double.MinValue;
                //遍历网格
                foreach (var item in gridDic.Keys)
                {
                    // As in the other branch, cells with vertices from only one tooth add nothing.
                    List<int> tooth1Lis = gridDic[item][0];
                    List<int> tooth2Lis = gridDic[item][1];
                    //遍历两个牙的顶点求差，若值比当前间隙量值大则更新
                    for (int i = 0; i < tooth1Lis.Count; i++)
                    {
                        for (int j = 0; j < tooth2Lis.Count; j++)
                        {
                            // The vector runs from tooth1 to tooth2, so in the overlap region its
                            // projection on vec is usually zero or negative.
                            Vector3D v = new Vector3D(tooth1.Vertices[tooth1Lis[i]], tooth2.Vertices[tooth2Lis[j]]);
                            double dis = v.Length;
                            v.Normalize();
                            if (v.Length * Math.Cos(Vector3D.AngleBetween(v, vec)) > nowDis)
                            {
                                // The stored value is the pair's full signed projection on vec.
                                // The largest of these is kept, which is the pair with the least
                                // negative value.
                                nowDis = dis * Math.Cos(Vector3D.AngleBetween(v, vec));
                            }
                        }
                    }
                }
                // No aligned pair in the overlap region gives 0.
                if (nowDis == double.MinValue)
                {
                    return 0;
                }
                else
                {
                    return nowDis;
                }
            }
        }


        /// <summary>
        /// 重载间隙量
        /// </summary>
        /// <param name="tooth1"></param>
        /// <param name="tooth2"></param>
        /// <param name="vec">近远中方向</param>
        /// <returns></returns>
        public double GetDiastema(Tooth tooth1, Tooth tooth2, Vector3D vec)
        {
            // Grid cell size in plane coordinates. Two vertices are paired only if their
            // projections into plane1 cut down to the same multiple of 0.2 on both axes.
            double factor = 0.2;
            if (tooth1 == null)
            {
                throw new ArgumentException("牙齿1为空");
            }
            if (tooth2 == null)
            {
                throw new ArgumentException("牙齿2为空");
            }
            // vec is only used through angles and as a plane normal, so it does not need unit
            // length on entry.
            if (vec == null || vec == Point3D.Origin)
            {
                throw new ArgumentException("方向为空");
            }
            // Centroids are plain vertex averages. An empty vertex array divides zero by zero and
            // gives a NaN centroid. No vertex then passes the side test, so the result is NaN.
            Point3D center1 = new Point3D();
            Point3D center2 = new Point3D();
            for (int i = 0; i < tooth1.Vertices.Length; i++)
            {
                center1 += tooth1.Vertices[i];
            }
            // The centroid is the plain average of the vertices. For example, three vertices at x
            // = 0, 3 and 6 give x = 3.
            center1 /= tooth1.Vertices.Length;
            for (int i = 0; i < tooth2.Vertices.Length; i++)
            {
                center2 += tooth2.Vertices[i];
            }
            center2 /= tooth2.Vertices.Length;

            //两牙两面之间进
            Plane plane1 = new Plane(center1, vec);
            // plane2 faces back toward tooth1, so both filters keep each tooth's half that faces
            // the other tooth.
            Plane plane2 = new Plane(center2, vec * -1);
            //遍历两个牙每个点保存在另一个牙内侧的点，减少算法量，让运算更快
            List<int> t1List = new List<int>();
            for (int i = 0; i < tooth1.Vertices.Length; i++)
            {
                // Only tooth1 vertices ahead of tooth1's centroid along vec go on, which roughly
                // halves the pair search.
                if (tooth1.Vertices[i].DistanceTo(plane1) > 0)
                    t1List.Add(i);
            }
            List<int> t2List = new List<int>();
            for (int i = 0; i < tooth2.Vertices.Length; i++)
            {
                // plane2 has normal -vec, so this keeps tooth2 vertices that lie behind tooth2's
                // centroid along vec.
                if (tooth2.Vertices[i].DistanceTo(plane2) > 0)
                    t2List.Add(i);
            }
            //建立二维网格 以二维平面坐标精度为准，用字典记录面片坐标在网格中的结果
            //网格值为网格内顶点在两牙冠上的索引
            Dictionary<Point2D, List<List<int>>> gridDic = new Dictionary<Point2D, List<List<int>>>();
            //遍历当前牙所有点
            for (int i = 0; i < t1List.Count; i++)
            {
                //投影到平面
                Point2D point2d = plane1.Project(tooth1.Vertices[t1List[i]]);
                // Tooth1 vertices are projected into plane1 and snapped. Vertices that lie along
                // one line parallel to vec share a key.
                point2d = NormalizePointDouble(point2d, factor);
                //记入网格
                if (!gridDic.ContainsKey(point2d))
                {
                    // Cells are created only for tooth1 vertices. Every later key lookup therefore
                    // finds both lists.
                    gridDic.Add(point2d, new List<List<int>>() { new List<int>(), new List<int>() });
                }
                gridDic[point2d][0].Add(t1List[i]);
            }

            for (int i = 0; i < t2List.Count; i++)
            {
                //投影到平面
                Point2D point2d = plane1.Project(tooth2.Vertices[t2List[i]]);
                point2d = NormalizePointDouble(point2d, factor);
                // A tooth2 vertex whose cell holds no tooth1 vertex is dropped, since it has no
                // partner to pair with.
                if (gridDic.ContainsKey(point2d))
                {
                    gridDic[point2d][1].Add(t2List[i]);
                }
            }
            // Collects at most one candidate per tooth1 vertex: the projection of its best-aligned
            // partner in the same cell.
            List<double> allDis = new List<double>();
            foreach (var item in gridDic.Keys)
            {
                List<int> tooth1Lis = gridDic[item][0];
                List<int> tooth2Lis = gridDic[item][1];
                //遍历两个牙的顶点，取与近远中方向夹角最小的点对的投影距离
                for (int i = 0; i < tooth1Lis.Count; i++)
                {
                    // min tracks the smallest folded angle seen for this tooth1 vertex. abc holds
                    // the projection of the pair that gave it.
                    double min = double.MaxValue;
                    double abc = double.NaN; ;
                    for (int j = 0; j < tooth2Lis.Count; j++)
                    {
                        Vector3D v = new Vector3D(tooth1.Vertices[tooth1Lis[i]], tooth2.Vertices[tooth2Lis[j]]);
                        double dis = v.Length;
                        v.Normalize();
                        // The angle is folded into [0, π/2], so a pair pointing against vec counts
                        // as aligned as well. Example: 170° becomes 10°. The stored value still
                        // uses the unfolded angle, so its sign shows the side. At 170° it is about
                        // -0.985 times the pair length.
                        double angle = Vector3D.AngleBetween(vec, v);
                        if (angle > Math.PI - angle)
                        {
                            angle = Math.PI - angle;
                        }

                        // Strictly smaller, so among pairs with equal angles the first tooth2
                        // vertex in the cell's list is kept.
                        if (angle < min)
                        {
                            min = angle;
                            abc = dis * Math.Cos(Vector3D.AngleBetween(v, vec));
                        }
                    }
                    // A tooth1 vertex whose cell has no tooth2 vertex leaves abc as NaN and is
                    // skipped.
                    if (!double.IsNaN(abc))
                    {
                        allDis.Add(abc);
                    }
                }
            }
            if (allDis.Count == 0)
            {
                // NaN means no cell held vertices from both filtered halves. GetDiastema() stores
                // this NaN unchanged in DoubleList.
                return double.NaN;
            }
            // After sorting ascending, element 0 is the smallest projection, which is the deepest
            // overlap or the narrowest gap.
            allDis.Sort();
            // For example, candidates {0.4, -0.2, 1.1} sort to {-0.2, 0.4, 1.1}, so -0.2 is
            // returned.
            return allDis[0];
        }

        /// <summary>
        /// 检测碰撞
        /// </summary>
        /// <param name="mesh1"></param>
        /// <param name="mesh2"></param>
        /// <param name="collisionPoints"></param>
        /// <returns></returns>
        private bool DetectCollision(Tooth mesh1, Tooth mesh2, out List<Point3D> collisionPoints)
        {
            // Two meshes count as colliding when a mesh2 vertex falls in the same 0.05 cell as
            // some mesh1 vertex. The returned points are the unsnapped mesh2 vertices, so they can
            // be fed straight into a plane fit. Cells shared by mesh1 vertices alone never produce
            // points.
            collisionPoints = new List<Point3D>();
            //建立Hash集合保存网格节点
            Dictionary<Point3D, int> gridCube = new Dictionary<Point3D, int>();
            //遍历mesh1顶点，若没有该节点插入Dictionary
            for (int i = 0; i < mesh1.Vertices.Length; i++)
            {
                // Cells are 0.05 wide on each axis. Each cell keeps a count of mesh1 vertices, but
                // only whether the key exists is checked later.
                Point3D point = NormalizePointDouble(mesh1.Vertices[i], 0.05);
                if (gridCube.ContainsKey(point))
                {
                    gridCube[point]++;
                }
                else
                {
                    gridCube.Add(point, 1);
                }
            }
            //遍历mesh2的顶点，判断是否存在同一点，若有，取并集
            for (int i = 0; i < mesh2.Vertices.Length; i++)
            {
                Point3D point = NormalizePointDouble(mesh2.Vertices[i], 0.05);
                if (gridCube.ContainsKey(point))
                {
                    // Every mesh2 vertex in a mesh1 cell is added. Several mesh2 vertices in one
                    // cell each count as a separate point.
                    collisionPoints.Add(mesh2.Vertices[i]);
                }
            }
            // The method returns true exactly when at least one point was collected, so the
            // caller's branch choice and the point list always agree.
            if (collisionPoints.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Snaps each coordinate to a multiple of value by cutting toward zero, so points that fall
        /// in the same cell share one dictionary key. With value 0.05, X = 1.234 gives (int)24.68 =
        /// 24, so 1.2, and X = -1.234 gives -24, so -1.2. Because the cast cuts toward zero, the
        /// cell around zero spans (-value, value) and is twice as wide as the others.
        /// </summary>
        private Point3D NormalizePointDouble(Point3D p, double value)
        {
            Point3D np = new Point3D()
            {
                X = (int)(p.X / value) * value,
                Y = (int)(p.Y / value) * value,
                Z = (int)(p.Z / value) * value
            };
            return np;
        }
        /// <summary>
        /// Same snapping for plane coordinates. With value 0.3, (1.0, -0.7) becomes (0.9, -0.6),
        /// since 3.33 cuts to 3 and -2.33 cuts to -2.
        /// </summary>
        private Point2D NormalizePointDouble(Point2D p, double value)
        {
            Point2D np = new Point2D()
            {
                X = (int)(p.X / value) * value,
                Y = (int)(p.Y / value) * value,
            };
            return np;
        }

        /// <summary>
        /// 是否牙齿可以随便移动
        /// </summary>
        /// <param name="tooth"></param>
        /// <returns></returns>
        private bool IsMovable(Tooth tooth)
        {
            // Reads the tooth's own isMovable flag and does nothing else. A null tooth throws
            // ArgumentNullException.
            if (tooth == null)
            {
                throw new ArgumentNullException();
            }
            return tooth.isMovable;
        }

        /// <summary>
        /// 获取需要随同移动的牙齿
        /// 先确定牙齿标记区域，再求大的区域中顺序号小的牙和小的区域中顺序号大的牙，存在即存在映射牙
        /// </summary>
        /// <param name="teeth"></param>
        /// <param name="index1"></param>
        /// <param name="index2"></param>
        /// <returns></returns>
        private List<int> GetNeedMoveToothIndex(Tooth[] teeth, int index1, int index2)
        {
            // Both positions must lie inside the array and hold a tooth. Negative positions are
            // not checked here, and the public wrapper rejects them.
            if (teeth == null)
            {
                throw new ArgumentNullException();
            }
            if (teeth.Length <= index1)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (teeth.Length <= index2)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (teeth[index1] == null)
            {
                throw new ArgumentNullException();
            }
            if (teeth[index2] == null)
            {
                throw new ArgumentNullException();
            }
            bool isUp;
            // The jaw is taken from index1 as passed, before the two indices are ordered. A pair
            // across jaws therefore scans index1's jaw.
            if (index1 < 16)//是上牙?
            {
                isUp = true;
            }
            else
            {
                isUp = false;
            }
            // Ordering the two positions does not change maxIndex, because Math.Max is symmetric.
            int minIndex = Math.Min(index1, index2);
            int maxInputIndex = Math.Max(index1, index2);
            index1 = minIndex;
            index2 = maxInputIndex;
            //得到需要移动牙的最大边界值
            int maxIndex = Math.Max(teeth[index1].index, teeth[index2].index);
            List<int> result = new List<int>();
            //遍历所有牙，若不大于最大边界 则添加进结果集中
            for (int i = isUp ? 0 : 16; i < (isUp ? 16 : teeth.Length); i++)
            {
                if (teeth[i] != null)
                {
                    // The limit is never below 8. Index fields 3 and 5 give a limit of 8, so every
                    // tooth of that jaw with index ≤ 8 is returned. Fields 6 and 10 give a limit
                    // of 10. The result lists array positions.
                    if (teeth[i].index <= (maxIndex > 8 ? maxIndex : 8))
                    {
                        result.Add(i);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取临床类随意移动
        /// </summary>
        /// <param name="tooth"></param>
        /// <returns></returns>
        private ClinicalType GetToothClinicalType(Tooth tooth)
        {
            // Returns the tooth's clinicalType field. A null tooth throws ArgumentNullException.
            if (tooth == null)
            {
                throw new ArgumentNullException();
            }
            return tooth.clinicalType;
        }

        /// <summary>
        /// 获取两牙齿特征点的距离
        /// </summary>
        /// <param name="tooth1"></param>
        /// <param name="pointName1"></param>
        /// <param name="tooth2"></param>
        /// <param name="pointName2"></param>
        /// <returns></returns>
        private double GetDisBetweenCharacteristicPoints(Tooth tooth1, string pointName1, Tooth tooth2, string pointName2)
        {
            // featurePoints maps a point name to a vertex index on the tooth. Both names must
            // exist, or ArgumentException is thrown.
            if (tooth1 == null)
            {
                throw new ArgumentNullException();
            }
            if (tooth2 == null)
            {
                throw new ArgumentNullException();
            }
            if (!tooth1.featurePoints.ContainsKey(pointName1))
            {
                throw new ArgumentException("目标牙齿1不存在对应特征点");
            }
            if (!tooth2.featurePoints.ContainsKey(pointName2))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            Point3D point1 = tooth1.Vertices[tooth1.featurePoints[pointName1]];
            Point3D point2 = tooth2.Vertices[tooth2.featurePoints[pointName2]];
            return point1.DistanceTo(point2);
        }

        /// <summary>
        /// 牙齿关系
        /// </summary>
        /// <param name="dis1"></param>
        /// <param name="dis2"></param>
        /// <param name="dis3"></param>
        /// <returns></returns>
        private int GetRelationshipBetweenTwoMolars(double dis1, double dis2, double dis3)
        {
            // The class is chosen by which of the three offsets is smallest. For example, d1 =
            // 1.2, d2 = 0.4 and d3 = 2.0 give 1. The tie d1 == d2 < d3 gives 2 and the tie d2 ==
            // d3 < d1 gives 3. The tie d1 == d3 < d2, three equal values, or any NaN fall through
            // to -1.
            if (dis2 < dis1 && dis2 < dis3)
            {
                return 1;
            }
            else if (dis1 < dis2 && dis1 < dis3)
            {
                return 2;
            }
            else if (dis3 < dis1 && dis3 < dis2)
            {
                return 3;
            }
            else if (dis1 == dis2 && dis1 < dis3)
            {
                return 2;
            }
            else if (dis2 == dis3 && dis2 < dis1)
            {
                return 3;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// 伸长量
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="tooth"></param>
        /// <returns></returns>
        private double GetToothStretch(Plane plane, Tooth tooth, out double angle)
        {
            // Each failure path sets angle to NaN and then throws. The out value is therefore
            // never returned as NaN.
            if (plane == null)
            {
                angle = double.NaN;
                throw new ArgumentNullException();
            }
            if (tooth == null)
            {
                angle = double.NaN;
                throw new ArgumentNullException();
            }
            if (!tooth.featurePoints.ContainsKey("FAPoint"))
            {
                angle = double.NaN;
                throw new ArgumentException("目标牙齿不存在对应特征点");
            }
            // Distance from the tooth's FA vertex to the plane. The sign is adjusted next.
            double dis = tooth.Vertices[tooth.featurePoints["FAPoint"]].DistanceTo(plane);
            // When the tooth's z axis points against the plane normal, the sign is reversed. The
            // distance is then measured relative to the tooth's own z direction.
            if (Vector3D.AngleBetween(plane.AxisZ, tooth.axis.zAxis) > Math.PI / 2)
            {
                dis *= -1;
            }
            // The angle between the plane normal and the tooth's z axis, folded into [0, π/2]. For
            // example, 120° becomes the 60° measured against the reversed normal.
            angle = Vector3D.AngleBetween(plane.AxisZ, tooth.axis.zAxis);
            if(angle > Math.PI/2)
            {
                angle = Vector3D.AngleBetween(plane.AxisZ * -1, tooth.axis.zAxis);
            }
            return dis;
        }

        /// <summary>
        /// 牙冠转矩
        /// </summary>
        /// <param name="tooth"></param>
        /// <param name="teeth"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        private double GetToothCrownTorque(Tooth[] teeth, Tooth tooth, Plane plane)
        {
            // Returns a signed torque angle in radians. The magnitude comes from the tilt of the
            // tooth's z axis, and the sign from whether its x axis faces the centroid of all tooth
            // origins.
            if (teeth == null)
            {
                throw new ArgumentNullException();
            }
            if (tooth == null)
            {
                throw new ArgumentNullException();
            }
            if (plane == null)
            {
                throw new ArgumentNullException();
            }
            // Uses the tooth's FAPoint member directly, not the featurePoints lookup used
            // elsewhere in this class.
            Point3D point3D = tooth.FAPoint;
            Vector3D vec = tooth.axis.zAxis;
            // The axis must be unit length, because the distance it yields is read directly as a
            // sine.
            vec.Normalize();
            //若向量夹角大于90° 则平面反向
            if (Vector3D.AngleBetween(plane.AxisZ, vec) > Math.PI / 2)
            {
                // Flip changes the passed plane itself. From GetToothCrownTorque() that plane is
                // the PlaneList entry, so the buffer's plane stays flipped afterward.
                plane.Flip();
            }
            // plane1 contains the tooth axis direction projected into the occlusal frame. The
            // angle of the unit z axis out of plane1 is then the arcsine of how far the point one
            // unit along it lies from plane1. Example: a signed distance of 0.174 gives about
            // 0.175 rad, close to 10°.
            Vector3D yAxis = Vector3D.Cross(tooth.axis.yAxis, plane.AxisZ);
            yAxis.Normalize();
            Plane plane1 = new Plane(point3D, yAxis);
            // The point lies exactly one unit along the normalized axis, so its distance to plane1
            // stays within [-1, 1] and Asin is defined for it.
            double ang = Math.Asin((point3D + vec).DistanceTo(plane1));
            Point3D pt = new Point3D();
            int sum = 0;
            // The centroid of all present tooth origins serves as an inward reference point.
            for (int i = 0; i < teeth.Length; i++)
            {
                if (teeth[i] != null)
                {
                    pt += teeth[i].axis.O;
                    sum++;
                }
            }
            // The average of the origins of every non-null entry. Missing teeth simply leave it
            // out of the sum.
            pt /= sum;
            Vector3D nv = new Vector3D(tooth.axis.O, pt);
            nv.Normalize();
            // The sign is negative when the tooth's x axis points toward that centroid, that is,
            // within 90° of it.
            if (Vector3D.AngleBetween(nv, tooth.axis.xAxis) < Math.PI / 2)
            {
                ang *= -1;
            }
            return ang;
        }

        /// <summary>
        /// 由三点构造颌面
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="point3"></param>
        /// <returns></returns>
        private Plane GetDenturePlane(Point3D point1, Point3D point2, Point3D point3)
        {
            // Builds a plane through three given points. Any null point throws before the plane is
            // built.
            if (point1 == null)
            {
                throw new ArgumentNullException();
            }
            if (point2 == null)
            {
                throw new ArgumentNullException();
            }
            if (point3 == null)
            {
                throw new ArgumentNullException();
            }
            return new Plane(point1, point2, point3);
        }

        /// <summary>
        /// 冠垂直向
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="tooth"></param>
        /// <param name="teeth"></param>
        /// <returns></returns>
        private double GetToothCrownInclineAngle(Tooth[] teeth, Tooth tooth, Plane plane)
        {
            // Returns a signed crown inclination in radians, measured as the tilt of the tooth's z
            // axis out of the plane spanned by its x axis and the jaw plane normal.
            if (teeth == null)
            {
                throw new ArgumentNullException();
            }
            if (tooth == null)
            {
                throw new ArgumentNullException();
            }
            if (plane == null)
            {
                throw new ArgumentNullException();
            }

            Point3D point = tooth.FAPoint;
            // Despite its name, this variable holds the tooth's z axis. It is normalized next, so
            // it can yield a sine below.
            Vector3D xAxis = tooth.axis.zAxis;
            //若向量夹角大于90°
            xAxis.Normalize();
            // The plane is turned to face the tooth's z axis. As in the torque method, this
            // mutates the caller's plane object.
            if (Vector3D.AngleBetween(plane.AxisZ, xAxis) > Math.PI / 2)
            {
                plane.Flip();
            }
            //把牙长轴当做中间平面，求Fa点到内外平面的方向向量运算得到绝对值
            Plane plane1 = new Plane(point, tooth.axis.xAxis, plane.AxisZ);
            // The unit z axis tip lies at distance sin θ from plane1, so Asin returns θ. For
            // example, a distance of 0.2 gives about 0.201 rad. Abs drops the sign so it can be
            // set separately.
            double angle = Math.Abs(Math.Asin((point + xAxis).DistanceTo(plane1)));
            
            //向量夹角大于90度可以反向，偏正常区域，一正一负表示该向量不在正常区域，若都大于或小于90度，则在一个方向
            if(Vector3D.AngleBetween(plane1.AxisZ, tooth.axis.yAxis )> Math.PI / 2)
            {
                // plane1's normal is turned toward the tooth's y axis, so the sign test below
                // always refers to the y side.
                plane1.Flip();
            }
            // The angle is negative when the z axis leans away from the y side. In the example
            // above, that gives -0.201.
            if(Vector3D.AngleBetween(xAxis,plane1.AxisZ) > Math.PI / 2)
            {
                angle *= -1;
            }
            return angle;
        }

        /// <summary>
        /// 深覆
        /// </summary>
        /// <param name="upperCut"></param>
        /// <param name="lowerCut"></param>
        /// <param name="arc"></param>
        /// <returns></returns>
        private int DeepMalocclusionMeasure(Tooth[] upperCut, Tooth[] lowerCut, Arc arc)
        {
            // Any missing input gives -1 rather than an exception, so callers receive -1 cast to
            // the enum.
            if (arc == null)
            {
                // Returns a DeepOverbite code from 0 to 6 when all inputs are present, and -1
                // otherwise.
                return -1;
            }
            // The arc's z axis is used as the vertical direction. Its reverse points toward the
            // upper incisor edges.
            Vector3D verticalVec = arc.zAxis;
            if (upperCut == null)
            {
                return -1;
            }
            if (lowerCut == null)
            {
                return -1;
            }
            if (upperCut.Length == 0)
            {
                return -1;
            }
            if (lowerCut.Length == 0)
            {
                return -1;
            }
            // arcCenter is a default Point3D and serves only as a common reference. Moving the
            // reference shifts every projection by the same amount, so it never changes which
            // vertex is extreme.
            Point3D arcCenter = new Point3D();
            Point3D u1EdgePoint = new Point3D();
            verticalVec.Normalize();
            Vector3D vVerticalVec = verticalVec * -1;
            //在上切牙中寻找向量垂直方向最接近弓弧中心的点
            double maxValue = double.MinValue;
            // Not used by the upper loop. It is set here for the lower-incisor search.
            double minValue = double.MaxValue;
            // Finds the upper incisor vertex that reaches farthest along the reversed vertical,
            // which is treated as the incisal edge.
            for (int i = 0; i < upperCut.Length; i++)
            {
                if (upperCut[i] != null)
                {
                    for (int j = 0; j < upperCut[i].Vertices.Length; j++)
                    {
                        Vector3D v = new Vector3D(arcCenter, upperCut[i].Vertices[j]);
                        if (v.Length * Math.Cos(Vector3D.AngleBetween(v, vVerticalVec)) > maxValue)
                        {
                            maxValue = v.Length * Math.Cos(Vector3D.AngleBetween(v, vVerticalVec));
                            u1EdgePoint = upperCut[i].Vertices[j];
                        }
                    }
                }
            }
            //在下切牙中寻找垂直方向最高和最低的两点
            maxValue = double.MinValue;
            // p1 is the lower incisor vertex highest along the vertical and p2 the lowest. Their
            // vertical spread becomes arcPathLength.
            Point3D p1 = new Point3D();
            Point3D p2 = new Point3D();
            double arcPathLength = -1;
            for (int i = 0; i < lowerCut.Length; i++)
            {
                if (lowerCut[i] != null)
                {
                    for (int j = 0; j < lowerCut[i].Vertices.Length; j++)
                    {
                        Vector3D v = new Vector3D(arcCenter, lowerCut[i].Vertices[j]);
                        if (v.Length * Math.Cos(Vector3D.AngleBetween(v, verticalVec)) > maxValue)
                        {
                            maxValue = v.Length * Math.Cos(Vector3D.AngleBetween(v, verticalVec));
                            p1 = lowerCut[i].Vertices[j];
                        }
                        if (v.Length * Math.Cos(Vector3D.AngleBetween(v, verticalVec)) < minValue)
                        {
                            minValue = v.Length * Math.Cos(Vector3D.AngleBetween(v, verticalVec));
                            p2 = lowerCut[i].Vertices[j];
                        }
                    }
                }
            }
            //求下切牙冠高
            arcPathLength = p1.DistanceTo(p2) * Math.Cos(Vector3D.AngleBetween(verticalVec, new Vector3D(p2, p1)));
            // vec runs from the top of the lower incisors to the upper edge point. Its projection
            // on the reversed vertical is the overbite.
            Vector3D vec = new Vector3D(p1, u1EdgePoint);
            // Positive when the upper edge sits below the top of the lower incisors along the
            // vertical, which is a vertical overlap.
            double overbite = vec.Length * Math.Cos(Vector3D.AngleBetween(vec, vVerticalVec));
            //计算描述结果
            if (overbite >= 0 && overbite <= arcPathLength / 3)
            {
                // The bands are fractions of the lower crown height. With arcPathLength = 9:
                // values 0 to 3 give 0, above 3 up to 4.5 give 1, above 4.5 up to 6 give 2, and
                // above 6 give 3. Negative values use fixed limits: 0 down to -3 gives 4, below -3
                // down to -5 gives 5, and below -5 gives 6.
                return 0;
            }
            else if (overbite > arcPathLength / 3 && overbite <= arcPathLength / 2)
            {
                return 1;
            }
            else if (overbite > arcPathLength / 2 && overbite <= arcPathLength * 2 / 3)
            {
                return 2;
            }
            else if (overbite > arcPathLength * 2 / 3)
            {
                return 3;
            }
            else if (overbite < 0 && overbite >= -3)
            {
                return 4;
            }
            else if (overbite < -3 && overbite >= -5)
            {
                return 5;
            }
            else if (overbite < -5)
            {
                return 6;
            }
            // Reached only when overbite is NaN, since every real value falls into one of the
            // bands above.
            return -1;
        }

        /// <summary>
        /// 重载深覆
        /// </summary>
        /// <param name="up"></param>
        /// <param name="upperFeaturePoint"></param>
        /// <param name="lowerFeaturePoint"></param>
        /// <returns></returns>
        public double DeepMalocclusionMeasure(Vector3D up, Point3D upperFeaturePoint, Point3D lowerFeaturePoint)
        {
            // The tooth arrays built below do not enter the result. Reading ToothList still makes
            // this overload throw when the buffer holds no teeth.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] upperTooth = new Tooth[2];
            Tooth[] lowerTooth = new Tooth[2];
            // Positions 7, 8, 23 and 24 are read, so ToothList must have at least 25 entries or an
            // index exception is thrown.
            Tooth[] ts = buffer.ToothList;
            if (ts == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            upperTooth[0] = ts[7];
            upperTooth[1] = ts[8];
            lowerTooth[0] = ts[23];
            lowerTooth[1] = ts[24];
            if (upperTooth == null)
            {
                return -1;
            }
            if (lowerTooth == null)
            {
                return -1;
            }
            if (upperTooth.Length == 0)
            {
                return -1;
            }
            if (lowerTooth.Length == 0)
            {
                return -1;
            }
            // Only the direction of up matters, because it enters solely through the angle with
            // vec.
            up.Normalize();
            Vector3D down = up * -1;
            Vector3D vec = new Vector3D(lowerFeaturePoint, upperFeaturePoint);
            double len = vec.Length;
            vec.Normalize();
            // A signed projection of the lower-to-upper feature point vector onto the downward
            // direction. It is positive when the upper point lies below the lower point. For
            // example, an upper point 2 units lower gives 2.
            return len * Math.Cos(Vector3D.AngleBetween(vec, down));
        }

        /// <summary>
        /// 覆盖
        /// </summary>
        /// <param name="upperCut"></param>
        /// <param name="lowerCut"></param>
        /// <param name="arc"></param>
        /// <returns></returns>
        private int OverjetMeasure(Tooth[] upperCut, Tooth[] lowerCut, Arc arc)
        {
            // Returns a DeepOverjet code from 0 to 4, or -1 when an input is missing.
            if (arc == null)
            {
                return -1;
            }
            Vector3D verticalVec = arc.zAxis;
            // The arc's y axis serves as the forward direction. It is only used through an angle,
            // so its length does not matter.
            Vector3D frontVec = arc.yAxis;
            if (upperCut == null)
            {
                return -1;
            }
            if (lowerCut == null)
            {
                return -1;
            }
            if (upperCut.Length == 0)
            {
                return -1;
            }
            if (lowerCut.Length == 0)
            {
                return -1;
            }
            Point3D arcCenter = new Point3D();
            Point3D u1EdgePoint = new Point3D();
            verticalVec.Normalize();
            Vector3D vVerticalVec = verticalVec * -1;
            //在上切牙中寻找向量对面垂直方向最接近弓弧中心的点
            double maxValue = double.MinValue;
            // The same edge search as in the overbite measure: the upper incisor vertex farthest
            // along the reversed vertical.
            for (int i = 0; i < upperCut.Length; i++)
            {
                if (upperCut[i] != null)
                {
                    for (int j = 0; j < upperCut[i].Vertices.Length; j++)
                    {
                        Vector3D v = new Vector3D(arcCenter, upperCut[i].Vertices[j]);
                        if (v.Length * Math.Cos(Vector3D.AngleBetween(v, vVerticalVec)) > maxValue)
                        {
                            maxValue = v.Length * Math.Cos(Vector3D.AngleBetween(v, vVerticalVec));
                            u1EdgePoint = upperCut[i].Vertices[j];
                        }
                    }
                }
            }
            Point3D p = new Point3D();
            double distance = double.MaxValue;
            //在下切牙中寻找离上切牙切缘最近的点作参考点（唇面）
            for (int i = 0; i < lowerCut.Length; i++)
            {
                if (lowerCut[i] != null)
                {
                    for (int j = 0; j < lowerCut[i].Vertices.Length; j++)
                    {
                        if (u1EdgePoint.DistanceTo(lowerCut[i].Vertices[j]) < distance)
                        {
                            p = lowerCut[i].Vertices[j];
                            distance = u1EdgePoint.DistanceTo(lowerCut[i].Vertices[j]);
                        }
                    }
                }
            }
            Vector3D vec = new Vector3D(p, u1EdgePoint);
            // The signed forward component of the offset from the lower reference point to the
            // upper edge.
            double overjet = vec.Length * Math.Cos(Vector3D.AngleBetween(vec, frontVec));
            //计算结果
            if (overjet >= 0 && overjet <= 3)
            {
                // Fixed limits: [0, 3] gives 0, above 3 up to 5 gives 1, above 5 up to 8 gives 2,
                // and above 8 gives 3. A negative or NaN value gives 4. For example, 4.2 gives 1
                // and -1 gives 4.
                return 0;
            }
            else if (overjet > 3 && overjet <= 5)
            {
                return 1;
            }
            else if (overjet > 5 && overjet <= 8)
            {
                return 2;
            }
            else if (overjet > 8)
            {
                return 3;
            }
            else
            {
                return 4;
            }
        }

        /// <summary>
        /// 重载覆盖
        /// </summary>
        /// <param name="up"></param>
        /// <param name="front"></param>
        /// <param name="upperFeaturePoint"></param>
        /// <param name="lowerFeaturePoint"></param>
        /// <returns></returns>
        public double OverjetMeasure(Vector3D up, Vector3D front, Point3D upperFeaturePoint, Point3D lowerFeaturePoint)
        {
            // As in the overbite overload, the tooth lookups below only guard that ToothList
            // exists and is long enough.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] upperTooth = new Tooth[2];
            Tooth[] lowerTooth = new Tooth[2];
            Tooth[] ts = buffer.ToothList;
            if (ts == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            upperTooth[0] = ts[7];
            upperTooth[1] = ts[8];
            lowerTooth[0] = ts[23];
            lowerTooth[1] = ts[24];
            if (upperTooth == null)
            {
                return -1;
            }
            if (lowerTooth == null)
            {
                return -1;
            }
            if (upperTooth.Length == 0)
            {
                return -1;
            }
            if (lowerTooth.Length == 0)
            {
                return -1;
            }
            up.Normalize();
            Vector3D vec = new Vector3D(lowerFeaturePoint, upperFeaturePoint);
            double len = vec.Length;
            vec.Normalize();
            // The negated forward component of the lower-to-upper vector. It is positive when the
            // upper feature point lies behind the lower one along front. For example, an upper
            // point 3 units ahead gives -3.
            return -len * Math.Cos(Vector3D.AngleBetween(vec, front));
        }

        /// <summary>
        /// 尖窝数
        /// </summary>
        /// <param name="tooth1"></param>
        /// <param name="tooth2"></param>
        /// <param name="tooth"></param>
        /// <param name="arc"></param>
        /// <returns></returns>
        private double GetCuspQuantity(Tooth tooth1, Tooth tooth2, Tooth tooth, Arc arc)
        {
            // All three teeth need an FA point. The first two fix a reference point on the arc and
            // the third is the tooth being measured.
            if (tooth1 == null)
            {
                throw new ArgumentNullException();
            }
            if (tooth2 == null)
            {
                throw new ArgumentNullException();
            }
            if (tooth == null)
            {
                throw new ArgumentNullException();
            }
            if (arc == null)
            {
                throw new ArgumentNullException();
            }
            if (!tooth1.featurePoints.ContainsKey("FAPoint"))
            {
                throw new ArgumentException("目标牙齿1不存在对应特征点");
            }
            if (!tooth2.featurePoints.ContainsKey("FAPoint"))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            if (!tooth.featurePoints.ContainsKey("FAPoint"))
            {
                throw new ArgumentException("目标牙齿不存在对应特征点");
            }
            // The FA points are expressed in the arc's local frame, in which the arc curve is
            // described by CalcY.
            Point3D A = arc.GlobalToLocal(tooth1.Vertices[tooth1.featurePoints["FAPoint"]]);
            Point3D B = arc.GlobalToLocal(tooth2.Vertices[tooth2.featurePoints["FAPoint"]]);
            Point3D curPoint = arc.GlobalToLocal(tooth.Vertices[tooth.featurePoints["FAPoint"]]);

            Vector3D vec = tooth.axis.xAxis;
            if (Vector3D.AngleBetween(new Vector3D(arc.o, tooth.axis.O), vec) > Math.PI / 2)
            {
                vec *= -1;
            }
            vec = arc.GlobalToLocal(vec);
            // c is the measured tooth's FA point reduced to the arc plane's X and Y.
            Point2D c = new Point2D(curPoint.X, curPoint.Y);
            // e lies on the arc curve at the mean local X of A and B. For example, A.X = -10 and
            // B.X = -6 give e = (-8, CalcY(-8)).
            Point2D e = new Point2D((A.X + B.X) / 2, arc.CalcY((A.X + B.X) / 2));
            // The magnitude of the result is the planar distance from c to e. The sign is set
            // below.
            double dis = e.DistanceTo(c);
            Vector2D v1 = new Vector2D(c, e);
            Vector2D v2 = new Vector2D(new Point2D(0, 0), c);
            // Positive when e lies on the far side of c as seen from the arc's origin (0, 0 in its
            // own frame, like c and e), meaning the FA point sits inside the curve, and negative
            // otherwise.
            if (Vector2D.AngleBetween(v1, v2) < Math.PI / 2)
            {
                return dis;
            }
            else
            {
                return dis * -1;
            }
        }

        /// <summary>
        /// 离断度
        /// </summary>
        /// <param name="tooth1"></param>
        /// <param name="tooth2"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        private double GetCongestion(Tooth tooth1, Tooth tooth2, Plane plane)
        {
            // Each tooth must have both a mesialPoint and a distalPoint. Each name is checked just
            // before its vertex is read.
            if (tooth1 == null)
            {
                throw new ArgumentNullException();
            }
            if (tooth2 == null)
            {
                throw new ArgumentNullException();
            }
            if (plane == null)
            {
                throw new ArgumentNullException();
            }
            if (!tooth1.featurePoints.ContainsKey("mesialPoint"))
            {
                throw new ArgumentException("目标牙齿1不存在对应特征点");
            }
            Point3D mesialPoint1 = tooth1.Vertices[tooth1.featurePoints["mesialPoint"]];
            if (!tooth1.featurePoints.ContainsKey("distalPoint"))
            {
                throw new ArgumentException("目标牙齿1不存在对应特征点");
            }
            Point3D distalPoint1 = tooth1.Vertices[tooth1.featurePoints["distalPoint"]];
            if (!tooth2.featurePoints.ContainsKey("mesialPoint"))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            Point3D mesialPoint2 = tooth2.Vertices[tooth2.featurePoints["mesialPoint"]];
            if (!tooth2.featurePoints.ContainsKey("distalPoint"))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            Point3D distalPoint2 = tooth2.Vertices[tooth2.featurePoints["distalPoint"]];
            //求对应到达距离最近的点
            if (mesialPoint1.DistanceTo(mesialPoint2) > distalPoint1.DistanceTo(mesialPoint2))
            {
                mesialPoint1 = distalPoint1;
            }
            // Then picks tooth2's contact end by comparing its two points against the end already
            // chosen on tooth1.
            if (mesialPoint1.DistanceTo(mesialPoint2) > mesialPoint1.DistanceTo(distalPoint2))
            {
                mesialPoint2 = distalPoint2;
            }
            //得到对应牙发生接触的面的两个点，分别投影到平面
            Point2D one = plane.Project(mesialPoint1);
            Point2D two = plane.Project(mesialPoint2);
            return one.DistanceTo(two);
        }

        /// <summary>
        /// 尖牙关系
        /// </summary>
        /// <param name="dis1"></param>
        /// <param name="dis2"></param>
        /// <param name="dis3"></param>
        /// <returns></returns>
        private int GetCanineRelationship(double dis1, double dis2, double dis3)
        {
            // The same ranking as the molar helper: 1, 2 or 3 by the smallest offset, the two
            // listed ties resolved to 2 or 3, and everything else -1.
            if (dis2 < dis1 && dis2 < dis3)
            {
                return 1;
            }
            else if (dis1 < dis2 && dis1 < dis3)
            {
                return 2;
            }
            else if (dis3 < dis1 && dis3 < dis2)
            {
                return 3;
            }
            else if (dis1 == dis2 && dis1 < dis3)
            {
                return 2;
            }
            else if (dis2 == dis3 && dis2 < dis1)
            {
                return 3;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// 获取近远中方向
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="tooth1"></param>
        /// <param name="tooth2"></param>
        private Vector3D GetDistalMesialDirection(Plane plane, Tooth tooth1, Tooth tooth2)
        {
            // The two teeth must each have a distalPoint and a mesialPoint. Their distal-to-mesial
            // directions inside the plane are averaged.
            if (plane == null)
            {
                throw new ArgumentNullException();
            }
            if (tooth1 == null)
            {
                throw new ArgumentNullException();
            }
            if (tooth2 == null)
            {
                throw new ArgumentNullException();
            }
            if (!tooth1.featurePoints.ContainsKey("distalPoint"))
            {
                throw new ArgumentException("目标牙齿1不存在对应特征点");
            }
            if (!tooth1.featurePoints.ContainsKey("mesialPoint"))
            {
                throw new ArgumentException("目标牙齿1不存在对应特征点");
            }
            if (!tooth2.featurePoints.ContainsKey("distalPoint"))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            if (!tooth2.featurePoints.ContainsKey("mesialPoint"))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            // These are 2D vectors in the plane's own coordinates, running from the projected
            // distal point to the projected mesial point.
            Vector2D vec1 = new Vector2D(plane.Project(tooth1.Vertices[tooth1.featurePoints["distalPoint"]])
                , plane.Project(tooth1.Vertices[tooth1.featurePoints["mesialPoint"]]));
            Vector2D vec2 = new Vector2D(plane.Project(tooth2.Vertices[tooth2.featurePoints["distalPoint"]])
                , plane.Project(tooth2.Vertices[tooth2.featurePoints["mesialPoint"]]));
            // Each direction is normalized before summing, so both teeth weigh equally whatever
            // their width.
            vec1.Normalize();
            vec2.Normalize();
            Vector2D mergeVec = vec1 + vec2;
            // For example, vec1 = (1, 0) and vec2 = (0, 1) sum to (1, 1), which normalizes to
            // about (0.707, 0.707).
            mergeVec.Normalize();
            // The summed 2D direction is turned into a plane point and measured from the plane
            // origin. This lifts it back into 3D as a direction in the plane.
            Point2D p = new Point2D(mergeVec.X, mergeVec.Y);
            Vector3D v = new Vector3D(plane.Origin, plane.PointAt(p));
            v.Normalize();
            // A unit vector lying in the plane. The plane's normal component is always zero.
            return v;
        }

        /// <summary>
        /// 获取Fa点拟合平面
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private Plane GetFAPointFitPlane(List<Point3D> points)
        {
            // Fits a plane through a list of points such as FA points. The list must not be null.
            if (points == null)
            {
                throw new ArgumentNullException();
            }
            // A plane fit needs at least three points.
            if (points.Count < 3)
            {
                throw new ArgumentException("平面拟合顶点数过少");
            }
            return Utility.FitPlane(points);
        }

        /// <summary>
        /// 获取间隙量
        /// </summary>
        public void GetDiastema()
        {
            // Measures the gap between the first two InputToothIndexs along the line joining their
            // centroids, and stores the result in DoubleList.
            IODataBuffer buffer = IODataBuffer.Instance;

            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            // Only the first two entries are read. Any further entries are ignored.
            if (buffer.InputToothIndexs.Count < 2)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index1 = buffer.InputToothIndexs[0];
            int index2 = buffer.InputToothIndexs[1];

            if (index1 >= teeth.Length || index1 < 0)
            {
                throw new ArgumentException("索引1超出索引范围");
            }
            if (index2 >= teeth.Length || index2 < 0)
            {
                throw new ArgumentException("索引2超出索引范围");
            }
            Plane plane = null;

            // Upper teeth (positions below 16) use PlaneList[0] and lower teeth use PlaneList[1],
            // as written by GetDenturePlane. The same rule is used in every method below that
            // picks a jaw plane.
            if (index1 < 16)
            {
                plane = buffer.PlaneList[0];
            }
            else
            {
                plane = buffer.PlaneList[1];
            }
            if (plane == null)
            {
                throw new ArgumentException("目标颌面为空");
            }
            Point3D point1 = new Point3D();
            Point3D point2 = new Point3D();
            for (int i = 0; i < teeth[index1].Vertices.Length; i++)
            {
                point1 += teeth[index1].Vertices[i];
            }
            point1 /= teeth[index1].Vertices.Length;
            for (int i = 0; i < teeth[index2].Vertices.Length; i++)
            {
                point2 += teeth[index2].Vertices[i];
            }
            // Plain vertex averages, as in the public overload. An empty mesh gives a NaN
            // centroid.
            point2 /= teeth[index2].Vertices.Length;

            // The centroids are projected into the occlusal plane first, so a height difference
            // between the teeth does not tilt the direction. The direction points from tooth1
            // toward tooth2.
            Vector3D vec = new Vector3D(plane.PointAt(plane.Project(point1)), plane.PointAt(plane.Project(point2)));
            vec.Normalize();
            // Delegates to the public overload. Its grid and plane filters work in the direction
            // just computed.
            double diaste = GetDiastema(teeth[index1], teeth[index2], vec);
            // Stores one value: the signed gap, or NaN when no aligned vertices were found.
            buffer.DoubleList = new List<double>() { diaste };
        }

        /// <summary>
        /// 获取需要移动牙的index
        /// </summary>
        public void GetNeedMoveToothIndex()
        {
            // Stores in IntList the ToothList positions chosen by the private overload for the
            // first two input indices.
            IODataBuffer buffer = IODataBuffer.Instance;

            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 2)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index1 = buffer.InputToothIndexs[0];
            int index2 = buffer.InputToothIndexs[1];

            if (index1 >= teeth.Length || index1 < 0)
            {
                throw new ArgumentException("索引1超出索引范围");
            }
            if (index2 >= teeth.Length || index2 < 0)
            {
                throw new ArgumentException("索引2超出索引范围");
            }
            // The list returned here is assigned directly to the buffer.
            List<int> indexs = GetNeedMoveToothIndex(teeth, index1, index2);
            buffer.IntList = indexs;
        }

        /// <summary>
        /// 获取两牙齿特征点距离
        /// </summary>
        public void GetDisBetweenFeaturePoints()
        {
            // Reads two tooth positions from InputToothIndexs and two feature point names from
            // StringList, paired by order.
            IODataBuffer buffer = IODataBuffer.Instance;

            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 2)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index1 = buffer.InputToothIndexs[0];
            int index2 = buffer.InputToothIndexs[1];

            if (index1 >= teeth.Length || index1 < 0)
            {
                throw new ArgumentException("索引1超出索引范围");
            }
            if (index2 >= teeth.Length || index2 < 0)
            {
                throw new ArgumentException("索引2超出索引范围");
            }
            if (buffer.StringList.Count < 2)
            {
                throw new ArgumentException("输入参数缺失");
            }
            string indexName1 = buffer.StringList[0];
            string indexName2 = buffer.StringList[1];

            // Tooth null checks and the name lookups happen inside the helper, which throws
            // ArgumentException for an unknown name.
            double dis = GetDisBetweenCharacteristicPoints(teeth[index1], indexName1, teeth[index2], indexName2);

            buffer.DoubleList = new List<double>() { dis };
        }

        /// <summary>
        /// 获取两牙齿的近远中关系
        /// </summary>
        public void GetRelationshipBetweenTwoMolars()
        {
            // Classifies the relation of two teeth along the mesial-distal direction taken in
            // PlaneList[2]. Both teeth must be present.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 2)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index1 = buffer.InputToothIndexs[0];
            int index2 = buffer.InputToothIndexs[1];

            if (index1 >= teeth.Length || index1 < 0)
            {
                throw new ArgumentException("索引1超出索引范围");
            }
            if (index2 >= teeth.Length || index2 < 0)
            {
                throw new ArgumentException("索引2超出索引范围");
            }
            Tooth tooth1 = teeth[index1];
            Tooth tooth2 = teeth[index2];
            if (tooth1 == null)
            {
                throw new ArgumentException("目标牙齿1为空");
            }
            if (tooth2 == null)
            {
                throw new ArgumentException("目标牙齿2为空");
            }
            if (buffer.PlaneList.Count < 3)
            {
                throw new ArgumentException("输入参数缺失");
            }
            Plane plane = buffer.PlaneList[2];
            if (plane == null)
            {
                throw new ArgumentException("目标安德鲁平面为空");
            }
            // The direction averages both teeth's distal-to-mesial lines. This needs distalPoint
            // and mesialPoint on both teeth in addition to the cusp points below.
            Vector3D distalLorMeialVector = GetDistalMesialDirection(plane, tooth1, tooth2);
            if (!tooth1.featurePoints.ContainsKey("mesialCuspPoint"))
            {
                throw new ArgumentException("目标牙齿1不存在对应特征点");
            }
            if (!tooth2.featurePoints.ContainsKey("mesialCuspPoint"))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            // d1, d2 and d3 are the unsigned mesial-distal offsets from tooth1's mesial cusp to
            // tooth2's mesial cusp, groove and distal cusp. The smallest offset selects the class.
            Vector3D vec = new Vector3D(tooth1.Vertices[tooth1.featurePoints["mesialCuspPoint"]]
                , tooth2.Vertices[tooth2.featurePoints["mesialCuspPoint"]]);
            double d1 = Math.Abs(vec.Length * Math.Cos(Vector3D.AngleBetween(distalLorMeialVector, vec)));
            if (!tooth2.featurePoints.ContainsKey("groovePoint"))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            Vector3D vec2 = new Vector3D(tooth1.Vertices[tooth1.featurePoints["mesialCuspPoint"]]
                , tooth2.Vertices[tooth2.featurePoints["groovePoint"]]);
            double d2 = Math.Abs(vec2.Length * Math.Cos(Vector3D.AngleBetween(distalLorMeialVector, vec2)));
            if (!tooth2.featurePoints.ContainsKey("distalCuspPoint"))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            Vector3D vec3 = new Vector3D(tooth1.Vertices[tooth1.featurePoints["mesialCuspPoint"]]
                , tooth2.Vertices[tooth2.featurePoints["distalCuspPoint"]]);
            double d3 = Math.Abs(vec3.Length * Math.Cos(Vector3D.AngleBetween(distalLorMeialVector, vec3)));
            // d1, d2 and d3 come from tooth2's mesial cusp, groove and distal cusp in that order.
            // The helper returns 1 when the groove is nearest, 2 for the mesial cusp and 3 for the
            // distal cusp.
            int result = GetRelationshipBetweenTwoMolars(d1, d2, d3);
            // A tie or NaN gives -1, and that value is still cast to the enum.
            buffer.AngleClassification = (AngleClassification)result;
        }

        /// <summary>
        /// 获取伸长量
        /// </summary>
        public void GetToothStretch()
        {
            // Uses only the first input index. The plane comes from that tooth's jaw.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 1)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index = buffer.InputToothIndexs[0];

            if (index >= teeth.Length || index < 0)
            {
                throw new ArgumentException("索引超出索引范围");
            }
            Plane plane;
            if (index < 16)
            {
                plane = buffer.PlaneList[0];
            }
            else
            {
                plane = buffer.PlaneList[1];
            }
            if (plane == null)
            {
                throw new ArgumentException("目标安德鲁平面为空");
            }
            double angle;
            // Null and FA-point checks for the tooth happen inside the helper.
            double dis = GetToothStretch(plane, teeth[index], out angle);
            // Stored as the distance followed by the angle in radians.
            buffer.DoubleList = new List<double> { dis, angle };
        }

        /// <summary>
        /// 获取牙冠转矩
        /// </summary>
        public void GetToothCrownTorque()
        {
            // Uses the first input index and its jaw's PlaneList entry. That entry may be flipped
            // in place by the helper.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 1)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index = buffer.InputToothIndexs[0];

            if (index >= teeth.Length || index < 0)
            {
                throw new ArgumentException("索引超出索引范围");
            }
            Plane plane;
            if (index < 16)
            {
                plane = buffer.PlaneList[0];
            }
            else
            {
                plane = buffer.PlaneList[1];
            }
            if (plane == null)
            {
                throw new ArgumentException("目标安德鲁平面为空");
            }
            // The signed torque in radians is stored as the only DoubleList entry.
            double angle = GetToothCrownTorque(teeth, teeth[index], plane);
            buffer.DoubleList = new List<double> { angle };
        }

        /// <summary>
        /// No null check here. A null plane throws ArgumentNullException in the private overload,
        /// and a non-null plane is flipped in place there.
        /// </summary>
        public void GetToothCrownTorque(Plane plane)
        {
            // Same steps as the overload without parameters, except that the plane comes from the
            // caller instead of PlaneList.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 1)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index = buffer.InputToothIndexs[0];

            if (index >= teeth.Length || index < 0)
            {
                throw new ArgumentException("索引超出索引范围");
            }
            double angle = GetToothCrownTorque(teeth, teeth[index], plane);
            buffer.DoubleList = new List<double> { angle };
        }

        /// <summary>
        /// 获取颌面
        /// </summary>
        public void GetDenturePlane()
        {
            // Writes PlaneList in a fixed order: upper Andrews plane, lower Andrews plane, then a
            // plane fitted to all FA points of both jaws. Other methods read positions 0, 1 and 2
            // by this order.
            IODataBuffer buffer = IODataBuffer.Instance;
            // Needs only ToothList. It does not read InputToothIndexs.
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            // FA points are split by position: below 16 into the upper list, and from 16 on into
            // the lower list.
            List<Point3D> upFAPoints = new List<Point3D>();
            List<Point3D> downFAPoints = new List<Point3D>();
            for (int i = 0; i < teeth.Length; i++)
            {
                if (teeth[i] != null)
                {
                    if (teeth[i].featurePoints.ContainsKey("FAPoint"))
                    {
                        if (i < 16)
                        {
                            upFAPoints.Add(teeth[i].Vertices[teeth[i].featurePoints["FAPoint"]]);
                        }
                        else
                        {
                            downFAPoints.Add(teeth[i].Vertices[teeth[i].featurePoints["FAPoint"]]);
                        }
                    }
                }
            }
            // Copies the teeth into two 16-slot arrays by jaw, so that GetAndrewPlane sees each
            // jaw separately.
            Tooth[] upperTeeth = new Tooth[16];
            Tooth[] lowerTeeth = new Tooth[16];
            //遍历牙齿集把不同部分的牙齿记录进去
            for (int i = 0; i < teeth.Length; i++)
            {
                if (i < 16)
                {
                    upperTeeth[i] = teeth[i];
                }
                else
                {
                    // Positions 16-31 map to 0-15. The split assumes ToothList holds at most 32
                    // entries, because position 32 would wrap onto 0.
                    lowerTeeth[i % 16] = teeth[i];
                }
            }

            //安德鲁平面只与自身牙有关，所有牙弓分开使用

            Plane upperPlane = GetAndrewPlane(upperTeeth);
            // Each jaw's plane is fitted to its own FA points and turned to face that jaw's first
            // present tooth's z axis.
            Plane lowerPlane = GetAndrewPlane(lowerTeeth);
            List<Point3D> allPoint3D = new List<Point3D>();
            for (int i = 0; i < upFAPoints.Count; i++)
            {
                allPoint3D.Add(upFAPoints[i]);
            }
            for (int i = 0; i < downFAPoints.Count; i++)
            {
                allPoint3D.Add(downFAPoints[i]);
            }
            // The third plane is fitted to the union of both FA point lists. No orientation step
            // is applied to it.
            Plane plane = Utility.FitPlane(allPoint3D);
            buffer.PlaneList = new List<Plane>() { upperPlane, lowerPlane, plane };
        }

        /// <summary>
        /// 获取冠垂直向值
        /// </summary>
        public void GetToothCrownInclineAngle()
        {
            // Uses the first input index and its jaw's PlaneList entry. That entry may be flipped
            // in place by the helper.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 1)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index = buffer.InputToothIndexs[0];

            if (index >= teeth.Length || index < 0)
            {
                throw new ArgumentException("索引超出索引范围");
            }
            Plane plane;
            if (index < 16)
            {
                plane = buffer.PlaneList[0];
            }
            else
            {
                plane = buffer.PlaneList[1];
            }
            if (plane == null)
            {
                throw new ArgumentException("目标安德鲁平面为空");
            }
            double dis = GetToothCrownInclineAngle(teeth, teeth[index], plane);
            buffer.DoubleList = new List<double> { dis };
        }

        /// <summary>
        /// Same steps as the overload without parameters, but with the caller's plane. A null plane
        /// throws ArgumentNullException in the helper, and a non-null plane may be flipped in place
        /// there.
        /// </summary>
        public void GetToothCrownInclineAngle(Plane plane)
        {
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 1)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index = buffer.InputToothIndexs[0];

            if (index >= teeth.Length || index < 0)
            {
                throw new ArgumentException("索引超出索引范围");
            }
            double dis = GetToothCrownInclineAngle(teeth, teeth[index], plane);
            buffer.DoubleList = new List<double> { dis };
        }

        /// <summary>
        /// 深覆合
        /// </summary>
        public void DeepMalocclusionMeasure()
        {
            // Fixed positions 7 and 8 serve as the upper pair and 23 and 24 as the lower pair. A
            // null entry in either pair is skipped by the helper's loops.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] upperCut = new Tooth[2];
            Tooth[] lowerCut = new Tooth[2];
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            upperCut[0] = teeth[7];
            upperCut[1] = teeth[8];
            lowerCut[0] = teeth[23];
            lowerCut[1] = teeth[24];
            // ArcList[1] is the lower arc written by GetArc(), so GetArc must run before this. Its
            // axes give the vertical and front directions.
            Arc arc = buffer.ArcList[1];
            int result = DeepMalocclusionMeasure(upperCut, lowerCut, arc);

            // The code from 0 to 6, or -1, is cast directly to DeepOverbite.
            buffer.DeepOverbite = (DeepOverbite)result;
        }

        /// <summary>
        /// 覆盖
        /// </summary>
        public void OverjetMeasure()
        {
            // Uses the same fixed incisor positions and the same lower arc as the overbite
            // measure.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] upperCut = new Tooth[2];
            Tooth[] lowerCut = new Tooth[2];
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            upperCut[0] = teeth[7];
            upperCut[1] = teeth[8];
            lowerCut[0] = teeth[23];
            lowerCut[1] = teeth[24];
            Arc arc = buffer.ArcList[1];
            int result = OverjetMeasure(upperCut, lowerCut, arc);
            // The code from 0 to 4, or -1, is cast directly to DeepOverjet.
            buffer.DeepOverJet = (DeepOverjet)result;
        }

        /// <summary>
        /// 获取尖窝数
        /// </summary>
        public void GetCuspQuantity()
        {
            // The first two input indices give the teeth whose FA points fix the reference spot on
            // the arc. The third gives the measured tooth.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 3)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index = buffer.InputToothIndexs[0];
            int index2 = buffer.InputToothIndexs[1];
            int index3 = buffer.InputToothIndexs[2];

            if (index >= teeth.Length || index < 0)
            {
                throw new ArgumentException("索引1超出索引范围");
            }
            if (index2 >= teeth.Length || index2 < 0)
            {
                throw new ArgumentException("索引2超出索引范围");
            }
            if (index3 >= teeth.Length || index3 < 0)
            {
                throw new ArgumentException("索引超出索引范围");
            }
            Tooth tooth = teeth[index];
            Tooth tooth2 = teeth[index2];
            Tooth tooth3 = teeth[index3];

            if (tooth == null)
            {
                throw new ArgumentException("目标牙齿1为空");
            }
            if (tooth2 == null)
            {
                throw new ArgumentException("目标牙齿2为空");
            }
            if (tooth3 == null)
            {
                throw new ArgumentException("目标牙齿为空");
            }
            Arc arc;
            // The arc follows the jaw of the third index, which is the tooth being measured.
            if (index3 < 16)
            {
                arc = buffer.ArcList[0];
            }
            else
            {
                arc = buffer.ArcList[1];
            }
            if (arc == null)
            {
                throw new ArgumentException("目标牙弓为空");
            }
            // Stored as the only DoubleList entry: a signed distance inside the arc plane.
            double buccalLinguvalAxisDistance = GetCuspQuantity(tooth, tooth2, tooth3, arc);

            buffer.DoubleList = new List<double>() { buccalLinguvalAxisDistance };
        }

        /// <summary>
        /// 获取离断度
        /// </summary>
        public void GetCongestion()
        {
            // Uses the first two input indices. The plane follows the jaw of the first index.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 2)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index = buffer.InputToothIndexs[0];
            int index2 = buffer.InputToothIndexs[1];

            if (index >= teeth.Length || index < 0)
            {
                throw new ArgumentException("索引1超出索引范围");
            }
            if (index2 >= teeth.Length || index2 < 0)
            {
                throw new ArgumentException("索引2超出索引范围");
            }
            Tooth tooth = teeth[index];
            Tooth tooth2 = teeth[index2];
            if (tooth == null)
            {
                throw new ArgumentException("目标牙齿1为空");
            }
            if (tooth2 == null)
            {
                throw new ArgumentException("目标牙齿2为空");
            }
            Plane plane;
            if (index < 16)
            {
                plane = buffer.PlaneList[0];
            }
            else
            {
                plane = buffer.PlaneList[1];
            }
            if (plane == null)
            {
                throw new ArgumentException("目标安德鲁平面为空");
            }

            // The returned distance is unsigned, because it is a plain 2D distance in the plane.
            double congestion = GetCongestion(tooth, tooth2, plane);
            // Only this result is kept in the list, which is reused and not replaced.
            buffer.DoubleList.Clear();
            buffer.DoubleList.Add(congestion);
        }

        /// <summary>
        /// Computes two canine classes, one from positions 10, 21 and 20 and one from 5, 26 and 27,
        /// and stores them in IntList in that order. ToothList needs at least 28 entries. The first
        /// result is added before the second set is checked, so a throw there leaves a single
        /// entry.
        /// </summary>
        public void GetCanineRelationship()
        {
            // Reads fixed positions and PlaneList[2]. It does not use InputToothIndexs.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            // First set: the marginPoint of position 10 is compared against position 21's
            // marginPoint and position 20's mesialPoint and mesialCuspPoint.
            Tooth tooth1 = teeth[10];
            Tooth tooth2 = teeth[21];
            Tooth tooth3 = teeth[20];

            if (tooth1 == null)
            {
                throw new ArgumentException("目标牙齿1为空");
            }
            if (tooth2 == null)
            {
                throw new ArgumentException("目标牙齿2为空");
            }
            if (tooth3 == null)
            {
                throw new ArgumentException("目标牙齿3为空");
            }
            Plane plane = buffer.PlaneList[2];
            if (plane == null)
            {
                throw new ArgumentException("目标安德鲁平面1为空");
            }
            // The direction comes from positions 10 and 21. Both need distalPoint and mesialPoint
            // for it.
            Vector3D MidAndDis = GetDistalMesialDirection(plane, tooth1, tooth2);
            if (MidAndDis == null)
            {
                throw new ArgumentNullException();
            }
            if (!tooth1.featurePoints.ContainsKey("marginPoint"))
            {
                throw new ArgumentException("目标牙齿1不存在对应特征点");
            }
            if (!tooth2.featurePoints.ContainsKey("marginPoint"))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            if (!tooth3.featurePoints.ContainsKey("mesialPoint"))
            {
                throw new ArgumentException("目标牙齿3不存在对应特征点");
            }
            if (!tooth3.featurePoints.ContainsKey("mesialCuspPoint"))
            {
                throw new ArgumentException("目标牙齿3不存在对应特征点");
            }
            Vector3D vec1 = new Vector3D(tooth1.Vertices[tooth1.featurePoints["marginPoint"]]
                , tooth2.Vertices[tooth2.featurePoints["marginPoint"]]);
            // Each offset is unsigned, so only which reference point is closest along the
            // mesial-distal line matters.
            double dis1 = Math.Abs(vec1.Length * Math.Cos(Vector3D.AngleBetween(MidAndDis, vec1)));

            Vector3D vec2 = new Vector3D(tooth1.Vertices[tooth1.featurePoints["marginPoint"]]
                , tooth3.Vertices[tooth3.featurePoints["mesialPoint"]]);
            double dis2 = Math.Abs(vec2.Length * Math.Cos(Vector3D.AngleBetween(MidAndDis, vec2)));

            Vector3D vec3 = new Vector3D(tooth1.Vertices[tooth1.featurePoints["marginPoint"]]
                , tooth3.Vertices[tooth3.featurePoints["mesialCuspPoint"]]);
            double dis3 = Math.Abs(vec3.Length * Math.Cos(Vector3D.AngleBetween(MidAndDis, vec3)));
            int result = GetCanineRelationship(dis1, dis2, dis3);

            // IntList is emptied and refilled. After a full run it holds exactly two codes.
            buffer.IntList.Clear();
            buffer.IntList.Add(result);

            // Second set: position 5 measured against positions 26 and 27, using the same plane
            // and the same feature point names.
            tooth1 = teeth[5];
            tooth2 = teeth[26];
            tooth3 = teeth[27];

            if (tooth1 == null)
            {
                throw new ArgumentException("目标牙齿1为空");
            }
            if (tooth2 == null)
            {
                throw new ArgumentException("目标牙齿2为空");
            }
            if (tooth3 == null)
            {
                throw new ArgumentException("目标牙齿3为空");
            }
            MidAndDis = GetDistalMesialDirection(plane, tooth1, tooth2);
            if (MidAndDis == null)
            {
                throw new ArgumentException("目标安德鲁平面2为空");
            }
            if (!tooth1.featurePoints.ContainsKey("marginPoint"))
            {
                throw new ArgumentException("目标牙齿1不存在对应特征点");
            }
            if (!tooth2.featurePoints.ContainsKey("marginPoint"))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            if (!tooth3.featurePoints.ContainsKey("mesialPoint"))
            {
                throw new ArgumentException("目标牙齿3不存在对应特征点");
            }
            if (!tooth3.featurePoints.ContainsKey("mesialCuspPoint"))
            {
                throw new ArgumentException("目标牙齿3不存在对应特征点");
            }
            vec1 = new Vector3D(tooth1.Vertices[tooth1.featurePoints["marginPoint"]]
                , tooth2.Vertices[tooth2.featurePoints["marginPoint"]]);
            dis1 = Math.Abs(vec1.Length * Math.Cos(Vector3D.AngleBetween(MidAndDis, vec1)));

            vec2 = new Vector3D(tooth1.Vertices[tooth1.featurePoints["marginPoint"]]
                , tooth3.Vertices[tooth3.featurePoints["mesialPoint"]]);
            dis2 = Math.Abs(vec2.Length * Math.Cos(Vector3D.AngleBetween(MidAndDis, vec2)));

            vec3 = new Vector3D(tooth1.Vertices[tooth1.featurePoints["marginPoint"]]
                , tooth3.Vertices[tooth3.featurePoints["mesialCuspPoint"]]);
            dis3 = Math.Abs(vec3.Length * Math.Cos(Vector3D.AngleBetween(MidAndDis, vec3)));
            result = GetCanineRelationship(dis1, dis2, dis3);
            buffer.IntList.Add(result);
        }

        /// <summary>
        /// 获取近远中方向
        /// </summary>
        public void GetDistalMesialDirection()
        {
            // PlaneList[2] is read before ToothList, so a missing plane is reported before a
            // missing tooth set. An empty or short PlaneList throws from the list indexer.
            IODataBuffer buffer = IODataBuffer.Instance;
            Plane plane = buffer.PlaneList[2];
            if (plane == null)
            {
                throw new ArgumentException("目标安德鲁平面为空");
            }

            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 2)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index1 = buffer.InputToothIndexs[0];
            int index2 = buffer.InputToothIndexs[1];

            if (index1 >= teeth.Length || index1 < 0)
            {
                throw new ArgumentException("索引1超出索引范围");
            }
            if (index2 >= teeth.Length || index2 < 0)
            {
                throw new ArgumentException("索引2超出索引范围");
            }

            // A unit direction in the plane from the first two input teeth. Null teeth throw
            // ArgumentNullException in the helper.
            Vector3D v = GetDistalMesialDirection(plane, teeth[index1], teeth[index2]);

            ToothTransData transData = new ToothTransData()
            {
                TranslateDirection = v
            };
            // Only TranslateDirection is set. TranslateDistance keeps whatever default
            // ToothTransData gives it.
            buffer.ToothTransData = transData;
        }

        /// <summary>
        /// 获取调整方向及值
        /// </summary>
        public void GetMolarAdjustDirectionAndDistance()
        {
            // Computes how far, and in which mesial-distal direction, tooth1's mesial cusp lies
            // from tooth2's groove, and stores it as a translation.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 2)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index1 = buffer.InputToothIndexs[0];
            int index2 = buffer.InputToothIndexs[1];

            if (index1 >= teeth.Length || index1 < 0)
            {
                throw new ArgumentException("索引1超出索引范围");
            }
            if (index2 >= teeth.Length || index2 < 0)
            {
                throw new ArgumentException("索引2超出索引范围");
            }

            Tooth tooth1 = teeth[index1];
            Tooth tooth2 = teeth[index2];
            Plane plane = buffer.PlaneList[2];
            if (plane == null)
            {
                throw new ArgumentException("目标安德鲁平面为空");
            }
            // Null teeth are not checked here. GetDistalMesialDirection throws
            // ArgumentNullException for them.
            Vector3D distalOrMesialVec = GetDistalMesialDirection(plane, tooth1, tooth2);
            if (distalOrMesialVec == null)
            {
                throw new ArgumentException("近远中方向为空");
            }
            if (!tooth1.featurePoints.ContainsKey("mesialCuspPoint"))
            {
                throw new ArgumentException("目标牙齿1不存在对应特征点");
            }
            if (!tooth2.featurePoints.ContainsKey("groovePoint"))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            Vector3D v = new Vector3D(tooth1.Vertices[tooth1.featurePoints["mesialCuspPoint"]]
                , tooth2.Vertices[tooth2.featurePoints["groovePoint"]]);
            // The signed offset along the direction, from tooth1's mesial cusp to tooth2's groove
            // point.
            double dis = v.Length * Math.Cos(Vector3D.AngleBetween(distalOrMesialVec, v));
            // A negative offset reverses both values, so the stored distance is never negative.
            // For example, -1.5 becomes 1.5 with the direction flipped.
            if (dis < 0)
            {
                distalOrMesialVec *= -1;
                dis *= -1;
            }
            ToothTransData transData = new ToothTransData()
            {
                TranslateDirection = distalOrMesialVec,
                TranslateDistance = dis
            };
            buffer.ToothTransData = transData;
        }

        /// <summary>
        /// 获取调整方向及值
        /// </summary>
        public void GetCanineAdjustDirectionAndDistance()
        {
            // Same steps as the molar adjustment, but from tooth1's marginPoint to tooth2's
            // distalPoint.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (buffer.InputToothIndexs.Count < 2)
            {
                throw new ArgumentException("输入参数缺失");
            }
            int index1 = buffer.InputToothIndexs[0];
            int index2 = buffer.InputToothIndexs[1];

            if (index1 >= teeth.Length || index1 < 0)
            {
                throw new ArgumentException("索引1超出索引范围");
            }
            if (index2 >= teeth.Length || index2 < 0)
            {
                throw new ArgumentException("索引2超出索引范围");
            }

            Tooth tooth1 = teeth[index1];
            Tooth tooth2 = teeth[index2];
            Plane plane = buffer.PlaneList[2];
            if (plane == null)
            {
                throw new ArgumentException("目标安德鲁平面为空");
            }
            Vector3D distalOrMesialVec = GetDistalMesialDirection(plane, tooth1, tooth2);
            if (distalOrMesialVec == null)
            {
                throw new ArgumentException("近远中方向为空");
            }
            if (!tooth1.featurePoints.ContainsKey("marginPoint"))
            {
                throw new ArgumentException("目标牙齿1不存在对应特征点");
            }
            if (!tooth2.featurePoints.ContainsKey("distalPoint"))
            {
                throw new ArgumentException("目标牙齿2不存在对应特征点");
            }
            Vector3D v = new Vector3D(tooth1.Vertices[tooth1.featurePoints["marginPoint"]]
                , tooth2.Vertices[tooth2.featurePoints["distalPoint"]]);
            // The signed offset along the direction. The reversal below keeps the stored distance
            // non-negative.
            double dis = v.Length * Math.Cos(Vector3D.AngleBetween(distalOrMesialVec, v));
            if (dis < 0)
            {
                distalOrMesialVec *= -1;
                dis *= -1;
            }
            ToothTransData transData = new ToothTransData()
            {
                TranslateDirection = distalOrMesialVec,
                TranslateDistance = dis
            };
            buffer.ToothTransData = transData;
        }

        /// <summary>
        /// 获取安德鲁平面
        /// </summary>
        /// <param name="teeth"></param>
        /// <returns></returns>
        public static Plane GetAndrewPlane(Tooth[] teeth)
        {
            // Static, so it needs no instance. Only the FA points of present teeth enter the fit.
            List<Point3D> point3Ds = new List<Point3D>();
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            //获取FA点点集
            for (int i = 0; i < teeth.Length; i++)
            {
                if (teeth[i] != null)
                {
                    if (teeth[i].featurePoints.ContainsKey("FAPoint"))
                    {
                        point3Ds.Add(teeth[i].Vertices[teeth[i].featurePoints["FAPoint"]]);
                    }
                }
            }

            // Fitted through the FA points of the present teeth. Teeth without an FA point are
            // left out.
            Plane plane = Utility.FitPlane(point3Ds);
            if (plane == null)
            {
                throw new ArgumentException("目标安德鲁平面为空");
            }
            //获取安德鲁平面法向量
            Vector3D v1 = plane.AxisZ;
            //获取牙齿中第一个不为空的牙齿 取其Z轴方向
            Vector3D v2 = null;
            // The normal is oriented by the first non-null tooth's z axis, even if that tooth has
            // no FA point.
            for (int i = 0; i < teeth.Length; i++)
            {
                if (teeth[i] != null)
                {
                    v2 = teeth[i].axis.zAxis;
                    break;
                }
            }
            if (v2 == null)
            {
                throw new ArgumentException("所有牙齿为空");
            }
            //若向量夹角大于90° 则平面反向
            if (Vector3D.AngleBetween(v1, v2) > Math.PI / 2)
            {
                // After the flip the normal lies within 90° of that tooth's z axis, which the
                // torque and inclination measures rely on when testing their own flips.
                plane.Flip();
            }
            return plane;
        }

        /// <summary>
        /// 获取所有牙齿伸长量
        /// </summary>
        public void GetAllToothStretch()
        {
            // Walks every ToothList position in order. The entries of DoubleList match the
            // positions one to one.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            // The list is cleared before the loop, so a throw part way leaves the results for
            // earlier positions. Every position must hold a tooth with an FA point, because a null
            // entry throws.
            buffer.DoubleList.Clear();
            for (int i = 0; i < teeth.Length; i++)
            {
                Plane plane;
                if (i < 16)
                {
                    plane = buffer.PlaneList[0];
                }
                else
                {
                    plane = buffer.PlaneList[1];
                }
                if (plane == null)
                {
                    throw new ArgumentException("目标安德鲁平面为空");
                }
                double angle;
                double dis = GetToothStretch(plane, teeth[i], out angle);
                // Only the distance is stored. The angle from the out parameter is discarded here.
                buffer.DoubleList.Add(dis);
            }
        }

        /// <summary>
        /// 获取所有牙齿伸长角度
        /// </summary>
        public void GetAllToothStretchAngle()
        {
            // The same checks and plane choice as GetAllToothStretch.
            IODataBuffer buffer = IODataBuffer.Instance;
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            buffer.DoubleList.Clear();
            for (int i = 0; i < teeth.Length; i++)
            {
                Plane plane;
                if (i < 16)
                {
                    plane = buffer.PlaneList[0];
                }
                else
                {
                    plane = buffer.PlaneList[1];
                }
                if (plane == null)
                {
                    throw new ArgumentException("目标安德鲁平面为空");
                }
                double angle;
                // The distance is computed but not stored in this method.
                double dis = GetToothStretch(plane, teeth[i], out angle);
                // Same walk as GetAllToothStretch, but only the angles in radians are kept, one
                // per ToothList position.
                buffer.DoubleList.Add(angle);
            }
        }


        /// <summary>
        /// 获取上下牙弓
        /// </summary>
        public static void GetArc()
        {
            // ArcList ends as upper arc at 0 and lower arc at 1. Each arc is fitted against its
            // own jaw's Andrews plane.
            IODataBuffer buffer = IODataBuffer.Instance;
            // Only ToothList is needed. The planes are rebuilt here rather than read from
            // PlaneList.
            Tooth[] teeth = buffer.ToothList;
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            Tooth[] upperTeeth = new Tooth[16];
            Tooth[] lowerTeeth = new Tooth[16];
            //遍历牙齿集把不同部分的牙齿记录进去
            for (int i = 0; i < teeth.Length; i++)
            {
                if (i < 16)
                {
                    upperTeeth[i] = teeth[i];
                }
                else
                {
                    lowerTeeth[i % 16] = teeth[i];
                }
            }
            //安德鲁平面只与自身牙有关，所有牙弓分开使用

            Plane upperPlane = GetAndrewPlane(upperTeeth);
            // The same per-jaw Andrews planes as in GetDenturePlane, recomputed from the same FA
            // points.
            Plane lowerPlane = GetAndrewPlane(lowerTeeth);

            // Each arc is built and then fitted against its own jaw's teeth and plane.
            Arc upperArc = GetArc(upperTeeth, upperPlane);
            Arc lowerArc = GetArc(lowerTeeth, lowerPlane);
            // Cleared and refilled through the same singleton that buffer refers to, so ArcList
            // always ends with exactly these two arcs.
            IODataBuffer.Instance.ArcList.Clear();
            IODataBuffer.Instance.ArcList.Add(upperArc);
            IODataBuffer.Instance.ArcList.Add(lowerArc);
        }

        /// <summary>
        /// 获取牙弓
        /// </summary>
        /// <param name="teeth"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static Arc GetArc(Tooth[] teeth, Plane plane)
        {
            // Builds a local frame on the plane from the outermost mirrored pair of teeth, then
            // hands it to FittingArc.
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (plane == null)
            {
                throw new ArgumentException("目标安德鲁平面为空");
            }
            Point3D o = new Point3D();
            int k = -1;
            // Pairs mirror positions i and Length-1-i from the outside in, stopping at the middle.
            // For 16 teeth the pairs are (0,15), (1,14) up to (7,8). The first pair with both
            // teeth present sets the origin.
            for (int i = 0; i < teeth.Length - 1 - i; i++)
            {

                // Both teeth of a pair must be present. An unpaired outer tooth is passed over in
                // favour of a more inward pair.
                if (teeth[i] != null && teeth[teeth.Length - 1 - i] != null)
                {
                    //求一对牙齿的中心在安德鲁平面上的投影，作为起始点
                    o = (teeth[i].axis.O + teeth[teeth.Length - 1 - i].axis.O) / 2;
                    k = i;
                    break;
                }
            }
            if (k == -1)
            {
                throw new ArgumentException("没有牙齿对象");
            }
            // The pair's midpoint is dropped onto the plane so that the arc origin lies in it.
            o = plane.PointAt(plane.Project(o));

            //求安德鲁平面法向量
            Vector3D zAxis = plane.AxisZ;
            //为计算方便构建向量
            Vector3D yAxis = new Vector3D(o, plane.PointAt(plane.Project(teeth[teeth.Length - 1 - k].axis.O)));
            // yAxis points in the plane from the origin toward the higher-position tooth of the
            // pair. For example, with the pair (0, 15) it points toward tooth 15.
            yAxis.Normalize();
            // The cross product of the plane normal and yAxis is perpendicular to both, which
            // completes the frame in the plane.
            Vector3D xAxis = Vector3D.Cross(zAxis, yAxis);
            Arc arc = new Arc(o, yAxis, xAxis, zAxis);

            // The frame is passed on for fitting. The returned Arc is the same object that was
            // built here.
            return FittingArc(arc, teeth, plane);
        }

        /// <summary>
        /// 获取牙弓拟合后的放入
        /// </summary>
        /// <param name="arc"></param>
        /// <param name="teeth"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static Arc FittingArc(Arc arc, Tooth[] teeth, Plane plane)
        {
            // Fits the arc to the FA points, which are expressed in the arc's local frame and
            // indexed by tooth position.
            if (arc == null)
            {
                throw new ArgumentException("目标牙弓为空");
            }
            if (teeth == null)
            {
                throw new ArgumentException("牙齿集为空");
            }
            if (plane == null)
            {
                throw new ArgumentException("目标安德鲁平面为空");
            }
            // arr keeps tooth positions as indices. Missing teeth, or teeth without an FA point,
            // stay null and are skipped by the fit.
            Point3D[] arr = new Point3D[teeth.Length];
            // arr has one slot per position. Positions without a tooth or without an FA point stay
            // null.
            for (int i = 0; i < teeth.Length; i++)
            {
                if (teeth[i] != null)
                {
                    if (teeth[i].featurePoints.ContainsKey("FAPoint"))
                    {
                        arr[i] = teeth[i].Vertices[teeth[i].featurePoints["FAPoint"]];
                    }
                }
            }
            // Every present FA point is converted into the arc's local frame before the fit.
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] != null)
                {
                    arr[i] = arc.GlobalToLocal(arr[i]);
                }
            }
            int l = -1;
            int r = -1;
            int ml = -1;
            int mr = -1;
            int mm1 = -1;
            int mm2 = -1;
            //左右牙齿索引，如果缺失，找对应缺失的索引
            for (int i = 0; i < teeth.Length - 1 - i; i++)
            {
                // The outermost mirrored pair gives the end indices l and r.
                if (teeth[i] != null && teeth[teeth.Length - 1 - i] != null)
                {
                    l = i;
                    r = teeth.Length - 1 - i;
                    break;
                }
            }
            // Without any mirrored pair, each end is searched on its own. l >= r throws, and that
            // includes the case where both stay -1.
            if (l == -1)
            {
                // Each end is searched separately from the outside in. For example, with 16 slots
                // and only positions 2 and 10 present, l becomes 2 at i = 2 and r becomes 10 at i
                // = 5, where the loop stops.
                for (int i = 0; i < teeth.Length - 1 - i; i++)
                {
                    if (teeth[i] != null)
                    {
                        if (l == -1)
                        {
                            l = i;
                        }
                        if (r != -1)
                        {
                            break;
                        }
                    }
                    if (teeth[teeth.Length - 1 - i] != null)
                    {
                        if (r == -1)
                        {
                            r = teeth.Length - 1 - i;
                        }
                        if (l != -1)
                        {
                            break;
                        }
                    }

                }
            }
            // At least two present positions are needed, with l lower than r.
            if (l >= r)
            {
                throw new ArgumentException("没有牙齿对象");
            }
            //控制点初始值设置 索引
            for (int i = teeth.Length / 2 - 1; i > l; i--)
            {
                // Starts from the middle pair (7, 8) when there are 16 slots and moves outward
                // while staying inside l. The first mirrored pair found becomes ml and mr.
                if (teeth[i] != null && teeth[teeth.Length - 1 - i] != null)
                {
                    ml = i;
                    mr = teeth.Length - 1 - i;
                    break;
                }
            }
            // Fallback: the range is split at (l + r + 1) / 2. For l = 2 and r = 10 the split is
            // 6, so ml is searched from 5 down to 3 and mr from 6 up to 9.
            if (ml == -1)
            {
                for (int i = (l + r + 1) / 2 - 1; i > l; i--)
                {
                    if (teeth[i] != null)
                    {
                        ml = i;
                        break;
                    }
                }
                for (int i = (l + r + 1) / 2; i < r; i++)
                {
                    if (teeth[i] != null)
                    {
                        mr = i;
                        break;
                    }
                }
            }
            // Both middle control indices must be found, or the fit cannot start.
            if (ml == -1 || mr == -1)
            {
                throw new ArgumentException("没有牙齿对象");
            }
            //控制点 α方向,α控制在π/2到π-弧度差值
            for (int i = teeth.Length / 2 - 3 < ml - 1 ? teeth.Length / 2 - 3 : ml - 1; i > l; i--)
            {
                // Searches from min(Length / 2 - 3, ml - 1) outward for another mirrored pair. For
                // 16 slots and ml = 7 it starts at 5. If no pair is found, mm1 and mm2 stay -1 and
                // are passed on as they are.
                if (teeth[i] != null && teeth[teeth.Length - 1 - i] != null)
                {
                    mm1 = i;
                    mm2 = teeth.Length - 1 - i;
                    break;
                }
            }
            double R;
            double arfA;
            double y0;
            // Fitting updates arc in place and the same object is returned. The R, arfA and y0
            // outputs are not kept.
            arc.Fitting(arr, l, r, ml, mr, mm1, mm2, out R, out arfA, out y0);
            // The arc holds its fitted parameters after Fitting. Callers store this object in
            // ArcList.
            return arc;
        }
    }
}
