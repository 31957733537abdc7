/*
 * Builds, from a row of tooth meshes, the outline that the lower edge of a gingiva follows. Each
 * non-null tooth becomes one BoundInfor record that holds its boundary loop, a local axis, and the
 * split of that loop into front, back, left and right runs. Construction runs in a fixed order:
 * records are made, CreateAxisByBothSideTooth turns each record's axis along the arch,
 * CreateBottomPlane places a plane under the teeth, and SplitBounds or SetBounds cuts every loop
 * where an upright section along the tooth's x direction meets it. Neighbouring records are then
 * joined, either by short curved bridges or by trimming the sides where two teeth come close.
 * GetGingivaBounds, GetToothBounds and GetMidBounds read the resulting lists back as rings of
 * points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyleLio.Core;
using devDept.Geometry;
using devDept.Eyeshot;
using cyleLio.Core.Model;
using cymeTo.MethodAlgorithm;
using cymeTo.Algorithm3D;

namespace cymeTo.DynamicGingiva.CloseTeeth
{
    using ComputableMesh = cymeTo.MethodAlgorithm.ComputableMesh;

    /// <summary>
    /// Only the constructors fill the state. The later steps change the records in boundInfors in
    /// place, so a caller reading BoundInfors sees the final split lists rather than a copy.
    /// </summary>
    public class GingivaInfor
    {
        /// <summary>
        /// Holds the records in the order of the non-null input teeth. A null tooth leaves no empty
        /// slot, so index i here need not match index i of the input list. The axis, plane and
        /// bridge steps treat consecutive entries as neighbours along the arch.
        /// </summary>
        List<BoundInfor> boundInfors;
        /// <summary>
        /// A plane under the teeth whose normal agrees with the first record's z axis. Its origin
        /// is the projection of the average tooth center, and its in-plane x runs from the first
        /// tooth's projected center toward the last tooth's.
        /// </summary>
        Plane bottomPlane;

        public List<BoundInfor> BoundInfors => boundInfors;
        public Plane BottomPlane => bottomPlane;
        #region 构造函数
        /// <summary>
        /// Turns the teeth into records, then runs the axis, plane and split steps in that order.
        /// CreateBottomPlane flips its plane against each record's Axis, and SplitBounds reads both
        /// Axis and bottomPlane, so neither may run earlier. addPtStep and extendWeight only reach
        /// SplitBounds, where they set the spacing and bulge of the bridges between neighbours. At
        /// least two non-null teeth are needed, because the axis step reads each record's
        /// neighbour.
        /// </summary>
        public GingivaInfor(IList<ToothBase> teeth, double gingivaDepth, double addPtStep, double extendWeight, double IncisorDis, double OdontoprisisDis, bool UpdataB, double height, List<int> SpecialTeeth = null, double SpecialHeight = 0)
        {
            boundInfors = new List<BoundInfor>();
            // Keeps the caller's height, so that a special tooth's SpecialHeight does not carry
            // over to the teeth after it.
            double temp_height = height;
            for (int i = 0; i < teeth.Count; i++)
            {
                // A tooth whose number is in SpecialTeeth gets UpdataB forced on and SpecialHeight
                // before its record is built; a pontic, numbered "P", is never one of them.
                if (teeth[i] != null && SpecialTeeth != null && !teeth[i].Num.Equals("P") && SpecialTeeth.Contains(int.Parse(teeth[i].Num)))
                {
                    UpdataB = true;
                    height = SpecialHeight;
                }
                // A null tooth makes no record. The special-tooth test above guards against null
                // itself, which is why this check can come after it.
                if (teeth[i] == null) { continue; }
                // The tooth's BoundPoints, when any are given, replace the mesh's own boundary.
                // Otherwise the Bound computed by ComputableMesh is used.
                ComputableMesh mesh = new ComputableMesh(teeth[i].Vertices, teeth[i].Triangles);
                if (teeth[i].BoundPoints != null && teeth[i].BoundPoints.Count > 0)
                {
                    mesh.SetBound(teeth[i].BoundPoints);
                }
                // ToList makes a new list, so each record gets its own sequence of boundary vertex
                // indices, in loop order.
                List<int> updataBound = mesh.Bound.ToList();
                boundInfors.Add(new BoundInfor(teeth[i], updataBound, UpdataB, height));
                // Undoes the override once this tooth's record is built. UpdataB is set to false,
                // not back to the value passed in, while height returns to temp_height.
                if (SpecialTeeth != null && !teeth[i].Num.Equals("P") && SpecialTeeth.Contains(int.Parse(teeth[i].Num)))
                {
                    UpdataB = false;
                    height = temp_height;
                }
            }
            #region 牙齿位姿处理
            //根据两侧牙齿坐标计算x轴
            CreateAxisByBothSideTooth();
            //创建牙龈面
            bottomPlane = CreateBottomPlane(teeth, gingivaDepth);
            //划分牙龈下缘点
            SplitBounds(addPtStep, extendWeight);
            #endregion
        }
        /// <summary>
        /// This constructor is built around a contact gap. Every record gets UpdataB false and
        /// height 1, and the bottom plane is placed with a fixed depth of 2. SetBounds then splits
        /// the loops, trimming the sides where neighbouring teeth come within gap of each other
        /// instead of adding bridge curves.
        /// </summary>
        public GingivaInfor(IList<ToothBase> teeth, double gap = 0.7)
        {
            boundInfors = new List<BoundInfor>();
            for (int i = 0; i < teeth.Count; i++)
            {
                if (teeth[i] == null) { continue; }
                ComputableMesh mesh = new ComputableMesh(teeth[i].Vertices, teeth[i].Triangles);
                if (teeth[i].BoundPoints != null && teeth[i].BoundPoints.Count > 0)
                {
                    mesh.SetBound(teeth[i].BoundPoints);
                }
                List<int> updataBound = mesh.Bound.ToList();
                boundInfors.Add(new BoundInfor(teeth[i], updataBound, false, 1));
            }
            #region 牙齿位姿处理
            //根据两侧牙齿坐标计算x轴
            CreateAxisByBothSideTooth();

            //创建牙龈面
            bottomPlane = CreateBottomPlane(teeth, 2);
            //划分牙龈下缘点
            SetBounds(gap);
            #endregion
        }
        #endregion

        #region 得到牙龈，牙齿下缘点
        /// <summary>
        /// 得到牙龈下缘包围盒的点
        /// </summary>
        /// <returns></returns>
        public List<Point3D> GetGingivaBounds(bool bRepeat = true)
        {
            // The keys keep each point once. The value records the point's position among the
            // distinct points when it is first seen, but only the keys are returned.
            Dictionary<Point3D, int> points = new Dictionary<Point3D, int>();
            List<Point3D> poses = new List<Point3D>();
            // The first pass runs along the front from the first record to the last: each record's
            // FrontBounds, then its bridge to the next record. FrontBounds of record i ends where
            // its FrontMidPoints begin, and those end where FrontBounds of record i + 1 starts, so
            // the points chain into one line.
            for (int i = 0; i < boundInfors.Count; i++)
            {
                BoundInfor boundInfor = boundInfors[i];
                if (boundInfor.FrontBounds != null)
                {
                    foreach (var item in boundInfor.FrontBounds)
                    {
                        if (!points.ContainsKey(item))
                        {
                            points.Add(item, points.Count);
                        }
                        poses.Add(item);
                    }
                }

                if (boundInfor.FrontMidPoints != null)
                {
                    // The loop starts at 1 and stops before the last item, because a bridge's two
                    // ends are the neighbouring FrontBounds points, which are already added. A
                    // two-point bridge adds nothing, and the last record has no bridge, so its
                    // list is null.
                    for (int j = 1; j < boundInfor.FrontMidPoints.Count - 1; j++)
                    {
                        if (!points.ContainsKey(boundInfor.FrontMidPoints[j]))
                        {
                            points.Add(boundInfor.FrontMidPoints[j], points.Count);
                        }
                        poses.Add(boundInfor.FrontMidPoints[j]);
                    }
                }
            }

            // The second pass returns along the back in reverse record order, putting each
            // record's back bridge before its BackBounds. BackMidPoints of record i run from the
            // last BackBounds point of record i + 1 to the first of record i, so the walk closes
            // into one ring: front side out, back side home.
            for (int i = boundInfors.Count - 1; i >= 0; i--)
            {
                BoundInfor boundInfor = boundInfors[i];

                if (boundInfor.BackMidPoints != null)
                {
                    for (int j = 1; j < boundInfor.BackMidPoints.Count - 1; j++)
                    {
                        if (!points.ContainsKey(boundInfor.BackMidPoints[j]))
                        {
                            points.Add(boundInfor.BackMidPoints[j], points.Count);
                        }
                        poses.Add(boundInfor.BackMidPoints[j]);
                    }
                }

                if (boundInfor.BackBounds != null)
                {
                    foreach (var item in boundInfor.BackBounds)
                    {
                        if (!points.ContainsKey(item))
                        {
                            points.Add(item, points.Count);
                        }

                        poses.Add(item);
                    }
                }
            }
            // With bRepeat true the result keeps every visit in ring order, including a point that
            // appears in two lists. With false, each distinct point is returned once.
            if (bRepeat)
                return poses;
            else
            {
                return points.Keys.ToList();
            }

        }
        /// <summary>
        /// 得到当前牙齿的底部包围盒坐标
        /// </summary>
        /// <param name="bf"></param>
        /// <param name="bSide"></param>
        /// <returns></returns>
        public List<Point3D> GetToothBounds(BoundInfor bf, bool bSide = false)
        {
            // Collects one record's points in loop order: front, right, back, then left, with the
            // two sides only when bSide is set. FrontBounds reads left to right, RightBounds front
            // to back, BackBounds right to left and LeftBounds back to front. A point found in two
            // lists is kept once. Null lists are skipped, so the outer side of an end record,
            // which is nulled by the split, adds nothing.
            Dictionary<Point3D, int> dic = new Dictionary<Point3D, int>();
            if (bf.FrontBounds != null)
            {
                foreach (var item in bf.FrontBounds)
                {
                    if (!dic.ContainsKey(item))
                    {
                        dic.Add(item, 0);
                    }
                }
            }

            if (bSide && bf.RightBounds != null)
            {
                foreach (var item in bf.RightBounds)
                {
                    if (!dic.ContainsKey(item))
                    {
                        dic.Add(item, 0);
                    }
                }
            }

            if (bf.BackBounds != null)
            {
                foreach (var item in bf.BackBounds)
                {
                    if (!dic.ContainsKey(item))
                    {
                        dic.Add(item, 0);
                    }
                }
            }

            if (bSide && bf.LeftBounds != null)
            {
                foreach (var item in bf.LeftBounds)
                {
                    if (!dic.ContainsKey(item))
                    {
                        dic.Add(item, 0);
                    }
                }
            }

            return dic.Keys.ToList();
        }

        /// <summary>
        /// 得到两个牙齿之间区域底部包围盒坐标
        /// </summary>
        /// <param name="bf1"></param>
        /// <param name="bf2"></param>
        /// <param name="bSide"></param>
        /// <returns></returns>
        public List<Point3D> GetMidBounds(BoundInfor bf1, BoundInfor bf2, bool bSide = false)
        {
            // Builds a ring around the gap between two records; the ring closes when bf2 is the
            // record after bf1. The front bridge runs from bf1 to bf2, and bf2's LeftBounds read
            // backward runs front to back. The back bridge then returns to bf1, and bf1's
            // RightBounds read backward runs back to front, ending at the start of the front
            // bridge. Unlike GetGingivaBounds, this keeps both ends of each bridge.
            Dictionary<Point3D, int> dic = new Dictionary<Point3D, int>();

            if (bf1.FrontMidPoints != null)
            {
                for (int i = 0; i < bf1.FrontMidPoints.Count; i++)
                {
                    var item = bf1.FrontMidPoints[i];
                    if (!dic.ContainsKey(item))
                    {
                        dic.Add(item, 0);
                    }
                }
            }

            if (bSide && bf2.LeftBounds != null)
            {
                // LeftBounds is ordered from back to front after the split, so walking it from its
                // end goes from the front bridge toward the back bridge.
                for (int i = bf2.LeftBounds.Count - 1; i >= 0; i--)
                {
                    var item = bf2.LeftBounds[i];
                    if (!dic.ContainsKey(item))
                    {
                        dic.Add(item, 0);
                    }
                }
            }

            if (bf1.BackMidPoints != null)
            {
                for (int i = 0; i < bf1.BackMidPoints.Count; i++)
                {
                    var item = bf1.BackMidPoints[i];
                    if (!dic.ContainsKey(item))
                    {
                        dic.Add(item, 0);
                    }
                }
            }

            // RightBounds runs front to back, so reading it from its end walks from the back
            // bridge toward the start of the front bridge.
            if (bSide && bf1.RightBounds != null)
            {
                for (int i = bf1.RightBounds.Count - 1; i >= 0; i--)
                {
                    var item = bf1.RightBounds[i];
                    if (!dic.ContainsKey(item))
                    {
                        dic.Add(item, 0);
                    }
                }
            }

            return dic.Keys.ToList();
        }
        #endregion

        #region 静态方法
        /// <summary>
        /// 创建一个点序列
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="pointCount"></param>
        /// <param name="extendVec"></param>
        /// <param name="extendDis"></param>
        /// <returns></returns>
        public static List<Point3D> CreateCurvePoints(Point3D p1, Point3D p2, int pointCount, Vector3D extendVec, double extendDis)
        {
            // Two points or fewer means only the endpoints are returned, with nothing between
            // them. pointCount comes from distance/step + 1, so a gap shorter than one step gives 1 and
            // falls here.
            if (pointCount <= 2)
            {
                return new List<Point3D>() { p1, p2 };
            }
            // Returns pointCount points from p1 to p2, both included. With a non-zero extendDis
            // and a non-null extendVec, the points come from a degree-2 curve whose middle control
            // point is the midpoint of p1 and p2 pushed extendDis along extendVec, so the line
            // bows that way. Otherwise they lie evenly on the straight segment. For example, p1
            // (0,0,0), p2 (4,0,0), extendVec (0,0,1) and extendDis 1 give the control point
            // (2,0,1).
            List<Point3D> pts = null;
            if (extendDis != 0 && (Point3D)extendVec != null)
            {
                // The three control points and the curve built from them go to
                // UtilCurve.CreateCurvePoints, which produces the pointCount samples.
                List<Point3D> ctrs1 = new List<Point3D>() { p1, (p1 + p2) / 2 + extendVec * extendDis, p2 };
                pts = cymeTo.MethodAlgorithm.UtilCurve.CreateCurvePoints(new devDept.Eyeshot.Entities.Curve(2, ctrs1), ctrs1, pointCount);
            }
            else
            {
                // Even spacing, e.g. a 3-unit gap with pointCount 4 gives dis 1 and points at 0, 1 and 2
                // units along, then p2.
                double dis = p1.DistanceTo(p2) / (pointCount - 1);
                Vector3D tmpvec = new Vector3D(p1, p2);
                tmpvec.Normalize();
                pts = new List<Point3D>();
                for (int i = 0; i < pointCount; i++)
                {
                    // The last point is p2 itself rather than p1 plus the summed steps. Rounding
                    // therefore cannot move the end off the neighbouring boundary point it has to
                    // meet.
                    if (i != pointCount - 1)
                    {
                        pts.Add(p1 + tmpvec * i * dis);
                    }
                    else
                    {
                        pts.Add(p2);
                    }
                }
            }

            return pts;
        }
        #endregion

        #region 创建底部平面
        /// <summary>
        /// 根据牙齿位置创建局部坐标系
        /// </summary>
        private void CreateAxisByBothSideTooth()
        {
            // Gives each record an axis that follows the arch. First it takes the unit direction
            // from each record's center to the next one's; then it blends and corrects these per
            // record against the record's original z axis.
            List<Vector3D> vecs = new List<Vector3D>();
            for (int i = 0; i < boundInfors.Count; i++)
            {
                Vector3D vec = null;
                // The last record has no successor, so it reuses the direction from its
                // predecessor. This is why at least two records are needed.
                if (i == boundInfors.Count - 1)
                {
                    vec = new Vector3D(boundInfors[i - 1].Center, boundInfors[i].Center);
                }
                else
                {
                    vec = new Vector3D(boundInfors[i].Center, boundInfors[i + 1].Center);
                }
                vec.Normalize();
                vecs.Add(vec);
            }
            for (int i = 0; i < boundInfors.Count; i++)
            {
                Vector3D vec = null;
                // The end records keep their one-sided direction. An inner record averages the
                // directions to and from its neighbours, giving a tangent to the arch at that
                // tooth. For example, (1,0,0) and (0,1,0) give (1,1,0), normalised to about
                // (0.707,0.707,0).
                if (i == 0 || i == boundInfors.Count - 1)
                {
                    vec = vecs[i];
                }
                else
                {
                    vec = vecs[i - 1] + vecs[i];

                }
                vec.Normalize();
                // The two cross products remove from the arch direction its part along the tooth's
                // original z axis. For z (0,0,1) and direction (1,0,0), yVec = direction × z =
                // (0,-1,0), and then z × yVec = (1,0,0). yVec is not normalised here, and its
                // length shrinks as the direction turns toward z.
                Vector3D yVec = Vector3D.Cross(vec, boundInfors[i].OrgAxis.zAxis);
                vec = Vector3D.Cross(boundInfors[i].OrgAxis.zAxis, yVec);
                // The origin and z axis stay those of OrgAxis. Only the two in-plane axes are
                // replaced, passed in the order yVec, then the corrected direction.
                boundInfors[i].Axis = new LocalAxis(boundInfors[i].OrgAxis.O, yVec, vec, boundInfors[i].OrgAxis.zAxis);
            }

        }
        /// <summary>
        /// 创建牙龈下表的下边缘面
        /// </summary>
        /// <param name="incisorDis">中间牙齿处将牙龈切面下移的距离</param>
        /// <param name="odontoprisisDis">两端牙齿处将牙龈切面下移的距离</param>
        private Plane CreateBottomPlane(double gingivaDepth, double incisorDis = 3, double odontoprisisDis = 3)
        {
            // Places the bottom plane from the boundaries alone. It fits a plane to the boundary
            // centers, finds each record's lowest boundary vertex, drops the end and middle ones
            // along the normal, and passes a plane through those three points. The result then
            // gets the same depth shift and reframing as the overload that works from reference
            // teeth.
            Point3D ct = new Point3D();
            List<Point3D> ctrs = new List<Point3D>();
            for (int i = 0; i < boundInfors.Count; i++)
            {
                ctrs.Add(boundInfors[i].BoundCenter);
                ct += boundInfors[i].BoundCenter;
            }
            ct /= boundInfors.Count;
            // Utility.FitPlane over the boundary centers gives the first estimate. Its normal is
            // turned to agree with the first record's z axis, so that "below" means the same thing
            // for every later step.
            Plane pl = Utility.FitPlane(ctrs);
            if (Vector3D.Dot(pl.AxisZ, boundInfors[0].Axis.zAxis) < 0)
            {
                pl.Flip();
            }
            ctrs = new List<Point3D>();
            List<double> vals = new List<double>();
            double tor = Double.MaxValue;
            // For each record, finds the boundary vertex with the smallest signed distance to the
            // fitted plane, that is, the lowest one along its normal. That distance is kept in
            // vals.
            for (int i = 0; i < boundInfors.Count; i++)
            {
                tor = Double.MaxValue;
                int idx = -1;
                for (int j = 0; j < boundInfors[i].BoundIdex.Count; j++)
                {
                    double d = boundInfors[i].Mesh.Vertices[boundInfors[i].BoundIdex[j]].DistanceTo(pl);
                    if (tor > d)
                    {
                        tor = d;
                        idx = boundInfors[i].BoundIdex[j];
                    }
                }
                ctrs.Add(boundInfors[i].Mesh.Vertices[idx]);
                vals.Add(tor);
            }
            Vector3D vec = pl.AxisZ;
            vec.Normalize();
            // The plane is rebuilt through three points dropped along the normal: the lowest
            // boundary vertices of the first and last records, each moved by odontoprisisDis, and
            // a middle one moved by incisorDis.
            Point3D p50 = ctrs[0] - vec * odontoprisisDis;
            Point3D p51 = ctrs[ctrs.Count - 1] - vec * odontoprisisDis;
            // Of the two middle records, the lower one is used. For example, with 14 records
            // vals[7] is compared with vals[6]. At least two records are needed for both indices
            // to exist.
            Point3D p52 = vals[vals.Count / 2] < vals[vals.Count / 2 - 1] ? ctrs[ctrs.Count / 2] - vec * incisorDis : ctrs[ctrs.Count / 2 - 1] - vec * incisorDis;
            pl = new Plane(p50, p51, p52);
            if (Vector3D.Dot(pl.AxisZ, boundInfors[0].Axis.zAxis) < 0)
            {
                pl.Flip();
            }
            // Finds the smallest signed distance, over every boundary vertex of every record, to
            // the rebuilt plane.
            tor = double.MaxValue;
            for (int i = 0; i < boundInfors.Count; i++)
            {
                for (int j = 0; j < boundInfors[i].BoundIdex.Count; j++)
                {
                    double d = boundInfors[i].Mesh.Vertices[boundInfors[i].BoundIdex[j]].DistanceTo(pl);
                    if (tor > d)
                    {
                        tor = d;
                    }
                }
            }
            // When the lowest vertex is closer than gingivaDepth, the plane moves along its normal
            // by tor - gingivaDepth. That amount is negative, so the plane ends exactly
            // gingivaDepth below that vertex. For example, tor 1.2 and depth 3 give a move of
            // -1.8. A plane that is already deep enough stays where it is.
            if (tor < gingivaDepth)
            {
                Transformation trans = new Transformation();
                trans.Translation(pl.AxisZ * (tor - gingivaDepth));
                pl.TransformBy(trans);
            }
            // Builds the final frame: origin at the projected average center, x from the first
            // record's projected center to the last's, and y = normal × x. Both ends lie on the
            // plane, so x is in it, and x × y points along the old normal, keeping the
            // orientation.
            Vector3D vecx = new Vector3D(pl.PointAt(pl.Project(boundInfors[0].Center)), pl.PointAt(pl.Project(boundInfors[boundInfors.Count - 1].Center)));
            Vector3D vecy = Vector3D.Cross(pl.AxisZ, vecx);
            pl = new Plane(pl.PointAt(pl.Project(ct)), vecx, vecy);
            return pl;
        }

        /// <summary>
        /// Builds the plane from reference teeth rather than from every boundary. The first non-P
        /// tooth number decides which set of number pairs is searched. A front pair gives the
        /// midpoint of its two cut-edge points, a back pair gives two cusp points, and the plane
        /// runs through these three. If either pair is missing, the plane is fitted through all
        /// boundary centers, or, with fewer than three records, made from the first record's z
        /// axis. The same depth shift and reframing as the other overload follow.
        /// </summary>
        private Plane CreateBottomPlane(IList<ToothBase> teeth, double gingivaDepth)
        {
            // Null teeth are gaps, skipped as the constructors skip them, so boundInfors lines up
            // with the teeth left here.
            teeth = teeth.Where(item => item != null).ToList();
            List<Point3D> boundPts = new List<Point3D>();
            // The average of the record centers; it is projected later to give the plane's origin.
            Point3D ct = new Point3D();
            for (int i = 0; i < boundInfors.Count; i++)
            {
                ct += boundInfors[i].Center;
            }
            ct /= boundInfors.Count;

            Plane pl = null;
            // int.Parse needs a numeric Num on every tooth not named P, and First needs at least
            // one such tooth. A number below 17 selects the first set of pairs; anything else
            // selects the second.
            if (int.Parse(teeth.First(item => { return !item.Num.Equals("P"); }).Num) < 17)
            {
                // Each fallback query replaces the list, so only one pair rule applies at a time.
                // The last rule accepts any of four numbers; when three or more are present, the
                // first two in tooth order are used.
                List<ToothBase> frintTeeth = teeth.Where(item => item.Num.Equals("08") || item.Num.Equals("09")).ToList();
                if (frintTeeth.Count < 2)
                {
                    frintTeeth = teeth.Where(item => item.Num.Equals("07") || item.Num.Equals("10")).ToList();
                }
                if (frintTeeth.Count < 2)
                {
                    frintTeeth = teeth.Where(item => item.Num.Equals("07") || item.Num.Equals("08") || item.Num.Equals("09") || item.Num.Equals("10")).ToList();
                }

                if (frintTeeth.Count >= 2)
                {
                    // A missing or zero CutEdgeCenterPoint is replaced by MolarMesialCuspPoint for
                    // that tooth.
                    Point3D p00 = frintTeeth[0].CutEdgeCenterPoint == null || frintTeeth[0].CutEdgeCenterPoint == new Point3D(0, 0, 0) ? frintTeeth[0].MolarMesialCuspPoint : frintTeeth[0].CutEdgeCenterPoint;
                    Point3D p01 = frintTeeth[1].CutEdgeCenterPoint == null || frintTeeth[1].CutEdgeCenterPoint == new Point3D(0, 0, 0) ? frintTeeth[1].MolarMesialCuspPoint : frintTeeth[1].CutEdgeCenterPoint;
                    Point3D p02 = (p00 + p01) / 2;

                    List<ToothBase> backTeeth = teeth.Where(item => item.Num.Equals("03") || item.Num.Equals("14")).ToList();
                    if (backTeeth.Count < 2)
                    {
                        backTeeth = teeth.Where(item => item.Num.Equals("02") || item.Num.Equals("15")).ToList();
                    }

                    if (backTeeth.Count < 2)
                    {
                        backTeeth = teeth.Where(item => item.Num.Equals("04") || item.Num.Equals("13")).ToList();
                    }
                    if (backTeeth.Count < 2)
                    {
                        backTeeth = teeth.Where(item => item.Num.Equals("05") || item.Num.Equals("12")).ToList();
                    }
                    if (backTeeth.Count >= 2)
                    {
                        // Here the fallback runs the other way: a missing or zero
                        // MolarMesialCuspPoint is replaced by the midpoint of MesialPoint and
                        // DistalPoint.
                        Point3D p10 = backTeeth[0].MolarMesialCuspPoint == null || backTeeth[0].MolarMesialCuspPoint == new Point3D(0, 0, 0) ? (backTeeth[0].MesialPoint + backTeeth[0].DistalPoint) / 2 : backTeeth[0].MolarMesialCuspPoint;
                        Point3D p11 = backTeeth[1].MolarMesialCuspPoint == null || backTeeth[1].MolarMesialCuspPoint == new Point3D(0, 0, 0) ? (backTeeth[1].MesialPoint + backTeeth[1].DistalPoint) / 2 : backTeeth[1].MolarMesialCuspPoint;
                        pl = new Plane(p02, p10, p11);
                    }

                    // Only the front pair's boundary points are used for the clearance check
                    // below, even when the plane came from all three references. A tooth without
                    // bound points gives its record's bounds (its mesh edge), as the constructor
                    // used for it; boundInfors lines up with teeth, which hold no null here.
                    boundPts.AddRange(frintTeeth[0].BoundPoints ?? boundInfors[teeth.IndexOf(frintTeeth[0])].Bounds);
                    boundPts.AddRange(frintTeeth[1].BoundPoints ?? boundInfors[teeth.IndexOf(frintTeeth[1])].Bounds);

                }
            }
            else
            {
                List<ToothBase> notTeeth = teeth.Where(item => item.Num.Equals("24") || item.Num.Equals("25")).ToList();
                if (notTeeth.Count < 2)
                {
                    notTeeth = teeth.Where(item => item.Num.Equals("23") || item.Num.Equals("26")).ToList();
                }
                
                if (notTeeth.Count < 2)
                {
                    notTeeth = teeth.Where(item => item.Num.Equals("23") || item.Num.Equals("24") || item.Num.Equals("25") || item.Num.Equals("26")).ToList();
                }

                if (notTeeth.Count >= 2)
                {
                    Point3D p00 = notTeeth[0].CutEdgeCenterPoint == null || notTeeth[0].CutEdgeCenterPoint == new Point3D(0, 0, 0) ? notTeeth[0].MolarMesialCuspPoint : notTeeth[0].CutEdgeCenterPoint;
                    Point3D p01 = notTeeth[1].CutEdgeCenterPoint == null || notTeeth[1].CutEdgeCenterPoint == new Point3D(0, 0, 0) ? notTeeth[1].MolarMesialCuspPoint : notTeeth[1].CutEdgeCenterPoint;
                    Point3D p02 = (p00 + p01) / 2;
                    List<ToothBase> backTeeth = teeth.Where(item => item.Num.Equals("19") || item.Num.Equals("30")).ToList();
                    if (backTeeth.Count < 2)
                    {
                        backTeeth = teeth.Where(item => item.Num.Equals("18") || item.Num.Equals("31")).ToList();
                    }

                    if (backTeeth.Count < 2)
                    {
                        backTeeth = teeth.Where(item => item.Num.Equals("20") || item.Num.Equals("29")).ToList();
                    }
                    if (backTeeth.Count < 2)
                    {
                        backTeeth = teeth.Where(item => item.Num.Equals("21") || item.Num.Equals("28")).ToList();
                    }

                    if (backTeeth.Count >= 2)
                    {
                        // In this branch, a missing cusp point falls back to CutEdgeCenterPoint,
                        // not to the mesial–distal midpoint used for the other numbers.
                        Point3D p10 = backTeeth[0].MolarMesialCuspPoint == null || backTeeth[0].MolarMesialCuspPoint == new Point3D(0, 0, 0) ? backTeeth[0].CutEdgeCenterPoint : backTeeth[0].MolarMesialCuspPoint;
                        Point3D p11 = backTeeth[1].MolarMesialCuspPoint == null || backTeeth[1].MolarMesialCuspPoint == new Point3D(0, 0, 0) ? backTeeth[1].CutEdgeCenterPoint : backTeeth[1].MolarMesialCuspPoint;
                        pl = new Plane(p02, p10, p11);
                    }

                    boundPts.AddRange(notTeeth[0].BoundPoints ?? boundInfors[teeth.IndexOf(notTeeth[0])].Bounds);
                    boundPts.AddRange(notTeeth[1].BoundPoints ?? boundInfors[teeth.IndexOf(notTeeth[1])].Bounds);

                }
            }

            // Reached when no front pair or no back pair was found. Any front-pair boundaries
            // already added stay in boundPts and still take part in the depth check.
            if (pl == null)
            {
                List<Point3D> centers = new List<Point3D>();

                for (int i = 0; i < boundInfors.Count; i++)
                {
                    centers.Add(boundInfors[i].BoundCenter);
                }

                if (centers.Count >= 3)
                {
                    pl = Utility.FitPlane(centers);
                    // The middle record's bounds join the depth check; with 5 records that is
                    // index 2.
                    boundPts.AddRange(boundInfors[boundInfors.Count / 2].Bounds);
                }
                else
                {
                    pl = new Plane(boundInfors[0].Axis.zAxis);
                    boundPts.AddRange(boundInfors[0].Bounds);
                }
            }

            // Points the normal the same way as the first record's z axis. The shift below
            // measures depth along this normal.
            if (Vector3D.Dot(pl.AxisZ, boundInfors[0].Axis.zAxis) < 0)
            {
                pl.Flip();
            }

            // Finds the smallest signed distance of the gathered boundary points to the plane.
            // Only these points, not every tooth's boundary, decide the depth shift.
            double tor = double.MaxValue;
            for (int i = 0; i < boundPts.Count; i++)
            {
                double d = boundPts[i].DistanceTo(pl);
                if (tor > d)
                {
                    tor = d;
                }
            }
            // Moves the plane by tor - gingivaDepth along its normal when the closest point sits
            // higher than gingivaDepth. For example, tor 0.5 with depth 2 moves it by -1.5, so
            // that point ends up exactly 2 above it.
            if (tor < gingivaDepth)
            {
                Transformation trans = new Transformation();
                trans.Translation(pl.AxisZ * (tor - gingivaDepth));
                pl.TransformBy(trans);
            }
            // As in the other overload, x joins the projected first and last centers and y is
            // normal × x. The normal therefore survives the rebuild, and the origin lands at the
            // projected average center.
            Vector3D vecx = new Vector3D(pl.PointAt(pl.Project(boundInfors[0].Center)), pl.PointAt(pl.Project(boundInfors[boundInfors.Count - 1].Center)));
            Vector3D vecy = Vector3D.Cross(pl.AxisZ, vecx);
            pl = new Plane(pl.PointAt(pl.Project(ct)), vecx, vecy);
            return pl;
        }
        #endregion

        #region 划分牙齿下缘点
        /// <summary>
        /// 划分牙龈下缘面，将牙齿的轮廓分为FrontBound，BackBound，LeftBound，RightBound四个区域
        /// </summary>
        private void SplitBounds(double addPtStep, double extendWeight, int amount = 0)
        {
            // Splits each record's loop into FrontBounds, BackBounds, LeftBounds and RightBounds.
            // It then folds the outer sides of the two end records into their front and back
            // lists. Finally it joins every pair of neighbours with a front and a back bridge of
            // CreateCurvePoints points.
            for (int i = 0; i < boundInfors.Count; i++)
            {
                // The tolerance within which a boundary vertex counts as lying on the section
                // plane.
                double minValue = 0.00000001;
                BoundInfor tmp = boundInfors[i];
                // The tooth's x axis is projected into the bottom plane by projecting p1 + x and
                // subtracting p1. The section below therefore stands upright on that plane,
                // whatever the tooth's tilt.
                Point3D p1 = bottomPlane.PointAt(bottomPlane.Project(tmp.BoundCenter));
                Vector3D xVecForTooth = tmp.Axis.xAxis;
                Vector3D xVec = new Vector3D(p1, bottomPlane.PointAt(bottomPlane.Project(p1 + xVecForTooth)));
                xVec.Normalize();
                // The section plane passes through the boundary center and is spanned by that
                // direction and the bottom plane's normal.
                Plane xSec = new Plane(tmp.BoundCenter, xVec, bottomPlane.AxisZ);
                //计算切割面上的点
                List<int> idx = new List<int>();
                // Walks the closed loop with wrap-around, where the last position pairs with 0,
                // and records positions where it meets the section. A position counts if its
                // vertex is within minValue of the section, or, at a sign change of the signed
                // distance, if it is the closer of the two ends. idx holds positions in BoundIdex,
                // not vertex numbers, and may list one position twice; that does not change the
                // extremes picked next.
                for (int j = 0; j < tmp.BoundIdex.Count; j++)
                {
                    int k = j == tmp.BoundIdex.Count - 1 ? 0 : j + 1;
                    double ld = tmp.Mesh.Vertices[tmp.BoundIdex[j]].DistanceTo(xSec);
                    double rd = tmp.Mesh.Vertices[tmp.BoundIdex[k]].DistanceTo(xSec);
                    if (Math.Abs(ld) <= minValue)
                    {
                        idx.Add(j);
                    }
                    else if (Math.Abs(rd) <= minValue)
                    {
                        idx.Add(k);
                    }
                    else
                    {
                        if (ld * rd < 0)
                        {
                            if (Math.Abs(ld) < Math.Abs(rd))
                            {
                                idx.Add(j);
                            }
                            else
                            {
                                idx.Add(k);
                            }
                        }
                    }
                }
                //得到x轴切割点
                double minX = double.MaxValue; double maxX = double.MinValue;
                int indx1 = -1, indx2 = -1;
                // Along the section's own x, the projected tooth x, the farthest crossing becomes
                // the front cut (indx1) and the nearest becomes the back cut (indx2). Both stay -1
                // when idx is empty.
                for (int j = 0; j < idx.Count; j++)
                {
                    Point2D p2 = xSec.Project(tmp.Mesh.Vertices[tmp.BoundIdex[idx[j]]]);
                    if (p2.X > maxX)
                    {
                        indx1 = idx[j];
                        maxX = p2.X;
                    }
                    if (p2.X < minX)
                    {
                        indx2 = idx[j];
                        minX = p2.X;
                    }
                }
                // The cut vertices are also stored on the record as FrontPt and BackPt, in
                // addition to heading the two lists below.
                tmp.FrontPt = tmp.Mesh.Vertices[tmp.BoundIdex[indx1]];
                tmp.BackPt = tmp.Mesh.Vertices[tmp.BoundIdex[indx2]];
                // The two cut positions split the loop into two arcs. lve takes the positions
                // after the larger cut, wrapping round to those before the smaller one; rle takes
                // the positions strictly between. For example, a loop of 10 with cuts at 7 and 2
                // gives lve = 8,9,0,1 and rle = 3,4,5,6. The cut points themselves belong to
                // neither arc.
                int lidx = indx1 > indx2 ? indx2 : indx1;
                int ridx = indx1 > indx2 ? indx1 : indx2;
                //创建边缘点份数组
                List<int> lve = new List<int>();
                List<int> rle = new List<int>();
                for (int j = ridx + 1; j < tmp.BoundIdex.Count; j++)
                {
                    lve.Add(j);
                }
                for (int j = 0; j < lidx; j++)
                {
                    lve.Add(j);
                }
                for (int j = lidx + 1; j < ridx; j++)
                {
                    rle.Add(j);
                }
                //视角面方向
                Vector3D vecyTooth = new Vector3D(p1, bottomPlane.PointAt(bottomPlane.Project(p1 + tmp.Axis.yAxis)));
                //创建根据视角左右方向向量
                Vector3D vecy = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[lve[lve.Count / 2]]])), bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[rle[rle.Count / 2]]])));
                // If the line from the middle of lve to the middle of rle points against the
                // tooth's projected y axis, the arcs are swapped. After this, rle is the arc on
                // the +y side and lve the one on the -y side. Each arc needs at least one point,
                // because its middle element is read.
                if (Vector3D.Dot(vecyTooth, vecy) < 0)
                {
                    List<int> tmpl = new List<int>();
                    tmpl.AddRange(lve);
                    lve = rle;
                    rle = tmpl;
                }
                //创建X轴向量，调整向量方向
                Vector3D vecxl = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[lve[0]]])), bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[lve[lve.Count - 1]]])));
                // After this check, lve runs in the +x direction, from the back cut toward the
                // front cut.
                if (Vector3D.Dot(xVec, vecxl) < 0)
                {
                    //lve中的点按x轴从小到大排序
                    lve.Reverse();
                }
                Vector3D vecxr = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[rle[0]]])), bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[rle[rle.Count - 1]]])));
                // rle is made to run the opposite way, from front to back, so that walking front
                // cut, rle, back cut, lve goes once round the loop.
                if (Vector3D.Dot(xVec, vecxr) > 0)
                {
                    rle.Reverse();
                }

                // FrontBounds and BackBounds each start with their cut point; arc ends may be
                // added on either side of it below.
                tmp.FrontBounds = new List<Point3D>();
                tmp.FrontBounds.Add(tmp.Mesh.Vertices[tmp.BoundIdex[indx1]]);
                tmp.BackBounds = new List<Point3D>();
                tmp.BackBounds.Add(tmp.Mesh.Vertices[tmp.BoundIdex[indx2]]);
                tmp.RightBounds = new List<Point3D>();

                List<Point3D> fpts = new List<Point3D>(); List<Point3D> npts = new List<Point3D>(); List<Point3D> bpts = new List<Point3D>();

                // amount points at each end of the right arc move to the neighbouring end lists.
                // The first amount, by the front cut, are appended to FrontBounds; the last
                // amount, by the back cut, go to the head of BackBounds; the rest form
                // RightBounds. With the default 0, the whole arc stays in RightBounds.
                int mid = amount;
                for (int m = 0; m < mid; m++)
                {
                    fpts.Add(new Point3D(tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].X, tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].Y, tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].Z));
                }
                for (int m = mid; m < rle.Count - mid; m++)
                {
                    npts.Add(new Point3D(tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].X, tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].Y, tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].Z));
                }
                for (int m = rle.Count - mid; m < rle.Count; m++)
                {
                    bpts.Add(new Point3D(tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].X, tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].Y, tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].Z));
                }

                foreach (var item in npts)
                {
                    tmp.RightBounds.Add(item);
                }
                if (fpts != null && fpts.Count > 0)
                {
                    tmp.FrontBounds.AddRange(fpts);
                }
                if (bpts != null && bpts.Count > 0)
                {
                    tmp.BackBounds.InsertRange(0, bpts);
                }

                tmp.LeftBounds = new List<Point3D>();
                fpts = new List<Point3D>();
                npts = new List<Point3D>();
                bpts = new List<Point3D>();

                // The left arc is split the same way, but because it runs back to front, its first
                // amount points join the tail of BackBounds and its last amount join the head of
                // FrontBounds. As a result FrontBounds reads left to right and BackBounds right to
                // left.
                mid = amount;
                for (int m = 0; m < mid; m++)
                {
                    fpts.Add(new Point3D(tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].X, tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].Y, tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].Z));
                }
                for (int m = mid; m < lve.Count - mid; m++)
                {
                    npts.Add(new Point3D(tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].X, tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].Y, tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].Z));
                }
                for (int m = lve.Count - mid; m < lve.Count; m++)
                {
                    bpts.Add(new Point3D(tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].X, tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].Y, tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].Z));
                }

                foreach (var item in npts)
                {
                    tmp.LeftBounds.Add(item);
                }
                if (fpts != null && fpts.Count > 0)
                {
                    tmp.BackBounds.AddRange(fpts);
                }
                if (bpts != null && bpts.Count > 0)
                {
                    tmp.FrontBounds.InsertRange(0, bpts);
                }
            }

            // The first record has no neighbour on its left, so its LeftBounds is shared out and
            // set to null. The first Count/2 points, the back half, go to the end of BackBounds
            // and the rest to the head of FrontBounds; for example, 7 points give 3 to the back
            // and 4 to the front. GetToothBounds, GetMidBounds and the contact pass in SetBounds
            // test for this null.
            BoundInfor firstBound = boundInfors[0];
            List<Point3D> fpt = new List<Point3D>();
            List<Point3D> bpt = new List<Point3D>();
            if (firstBound.LeftBounds != null)
            {
                for (int i = 0; i < firstBound.LeftBounds.Count / 2; i++)
                {
                    fpt.Add(new Point3D(firstBound.LeftBounds[i].X, firstBound.LeftBounds[i].Y, firstBound.LeftBounds[i].Z));
                }
                for (int i = firstBound.LeftBounds.Count / 2; i < firstBound.LeftBounds.Count; i++)
                {
                    bpt.Add(new Point3D(firstBound.LeftBounds[i].X, firstBound.LeftBounds[i].Y, firstBound.LeftBounds[i].Z));
                }
                firstBound.BackBounds.AddRange(fpt);
                firstBound.FrontBounds.InsertRange(0, bpt);
                firstBound.LeftBounds = null;
            }
            // The last record's right side is handled the same way. Its first half, nearer the
            // front, is appended to FrontBounds, the rest goes to the head of BackBounds, and
            // RightBounds becomes null.
            BoundInfor lastBound = boundInfors[boundInfors.Count - 1];
            fpt = new List<Point3D>();
            bpt = new List<Point3D>();
            if (lastBound.RightBounds != null)
            {
                for (int i = 0; i < lastBound.RightBounds.Count / 2; i++)
                {
                    fpt.Add(new Point3D(lastBound.RightBounds[i].X, lastBound.RightBounds[i].Y, lastBound.RightBounds[i].Z));
                }
                for (int i = lastBound.RightBounds.Count / 2; i < lastBound.RightBounds.Count; i++)
                {
                    bpt.Add(new Point3D(lastBound.RightBounds[i].X, lastBound.RightBounds[i].Y, lastBound.RightBounds[i].Z));
                }
                lastBound.FrontBounds.AddRange(fpt);
                lastBound.BackBounds.InsertRange(0, bpt);
                lastBound.RightBounds = null;
            }

            // Bridges every pair of neighbours. p0 is the right end of record i's front list and
            // p1 the left end of the next record's. p2 is the left end of record i + 1's back list
            // and p3 the right end of record i's, so the back bridge runs in the same
            // right-to-left sense as BackBounds.
            for (int i = 0; i < boundInfors.Count - 1; i++)
            {
                var p0 = boundInfors[i].FrontBounds[boundInfors[i].FrontBounds.Count - 1];
                var p1 = boundInfors[i + 1].FrontBounds[0];
                var p2 = boundInfors[i + 1].BackBounds[boundInfors[i + 1].BackBounds.Count - 1];
                var p3 = boundInfors[i].BackBounds[0];
                // Both bridges get the same point count: the smaller of the two gap lengths
                // divided by addPtStep, floored, plus one. For example, gaps of 2.3 and 1.2 with
                // step 0.5 give 5 and 3, so each bridge gets 3 points. A gap shorter than one step
                // yields 1, and CreateCurvePoints then returns just the two ends.
                int frontPointCount = (int)(p0.DistanceTo(p1) / addPtStep) + 1;
                int backPointCount = (int)(p2.DistanceTo(p3) / addPtStep) + 1;
                int pointCount = frontPointCount < backPointCount ? frontPointCount : backPointCount;
                // Both bridges bow along the normalised sum of the two records' z axes, by their
                // own length times extendWeight. vec0 and vec1 are the same vector here.
                Vector3D yv = boundInfors[i].Axis.zAxis + boundInfors[i + 1].Axis.zAxis;
                Vector3D vec0 = 1 * yv;
                vec0.Normalize();
                Vector3D vec1 = 1 * yv;
                vec1.Normalize();
                boundInfors[i].FrontMidPoints = CreateCurvePoints(p0, p1, pointCount, vec0, p0.DistanceTo(p1) * extendWeight);
                boundInfors[i].BackMidPoints = CreateCurvePoints(p2, p3, pointCount, vec1, p2.DistanceTo(p3) * extendWeight);
            }

        }
        /// <summary>
        /// 划分牙龈下缘面，将牙齿的轮廓分为FrontBound，BackBound，LeftBound，RightBound四个区域
        /// </summary>
        private void SplitBounds1(double addPtStep, double extendWeight, double neargap = 0.8)
        {
            // Cuts and orders the arcs as SplitBounds does, with two differences. The section
            // direction comes from the tooth's original x axis, and every arc point goes to the
            // side lists, with none moved into the front or back lists. Its bridges also lean: the
            // front one bows along the summed z axes minus the summed x axes, the back one along
            // the summed z axes plus x.
            for (int i = 0; i < boundInfors.Count; i++)
            {
                double minValue = 0.00000001;
                BoundInfor tmp = boundInfors[i];
                Point3D p1 = bottomPlane.PointAt(bottomPlane.Project(tmp.BoundCenter));
                Vector3D xVecForTooth = tmp.OrgAxis.xAxis;
                // OrgAxis x is first turned to agree with Axis x. If it still differs by more than
                // π/6 (30 degrees), Axis x is used instead, so a tooth whose original axis is far
                // off falls back to the arch direction.
                if (Vector3D.Dot(tmp.Axis.xAxis, tmp.OrgAxis.xAxis) < 0)
                {
                    xVecForTooth *= -1;
                }
                if (Vector3D.AngleBetween(xVecForTooth, tmp.Axis.xAxis) > Math.PI / 6)
                {
                    xVecForTooth = tmp.Axis.xAxis;
                }
                Vector3D xVec = new Vector3D(p1, bottomPlane.PointAt(bottomPlane.Project(p1 + xVecForTooth)));
                xVec.Normalize();
                Plane xSec = new Plane(tmp.BoundCenter, xVec, bottomPlane.AxisZ);
                //计算切割面上的点
                List<int> idx = new List<int>();
                for (int j = 0; j < tmp.BoundIdex.Count; j++)
                {
                    int k = j == tmp.BoundIdex.Count - 1 ? 0 : j + 1;
                    double ld = tmp.Mesh.Vertices[tmp.BoundIdex[j]].DistanceTo(xSec);
                    double rd = tmp.Mesh.Vertices[tmp.BoundIdex[k]].DistanceTo(xSec);
                    if (Math.Abs(ld) <= minValue)
                    {
                        idx.Add(j);
                    }
                    else if (Math.Abs(rd) <= minValue)
                    {
                        idx.Add(k);
                    }
                    else
                    {
                        if (ld * rd < 0)
                        {
                            if (Math.Abs(ld) < Math.Abs(rd))
                            {
                                idx.Add(j);
                            }
                            else
                            {
                                idx.Add(k);
                            }
                        }
                    }
                }
                //得到x轴切割点
                double minX = double.MaxValue; double maxX = double.MinValue;
                int indx1 = -1, indx2 = -1;
                for (int j = 0; j < idx.Count; j++)
                {
                    Point2D p2 = xSec.Project(tmp.Mesh.Vertices[tmp.BoundIdex[idx[j]]]);
                    if (p2.X > maxX)
                    {
                        indx1 = idx[j];
                        maxX = p2.X;
                    }
                    if (p2.X < minX)
                    {
                        indx2 = idx[j];
                        minX = p2.X;
                    }
                }
                tmp.FrontPt = tmp.Mesh.Vertices[tmp.BoundIdex[indx1]];
                tmp.BackPt = tmp.Mesh.Vertices[tmp.BoundIdex[indx2]];

                int lidx = indx1 > indx2 ? indx2 : indx1;
                int ridx = indx1 > indx2 ? indx1 : indx2;

                List<int> lve = new List<int>();
                List<int> rle = new List<int>();
                for (int j = ridx + 1; j < tmp.BoundIdex.Count; j++)
                {
                    lve.Add(j);
                }
                for (int j = 0; j < lidx; j++)
                {
                    lve.Add(j);
                }
                for (int j = lidx + 1; j < ridx; j++)
                {
                    rle.Add(j);
                }

                //视角面方向
                Vector3D vecyTooth = new Vector3D(p1, bottomPlane.PointAt(bottomPlane.Project(p1 + tmp.Axis.yAxis)));
                //创建根据视角左右方向向量
                Vector3D vecy = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[lve[lve.Count / 2]]])), bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[rle[rle.Count / 2]]])));
                if (Vector3D.Dot(vecyTooth, vecy) < 0)
                {
                    List<int> tmpl = new List<int>();
                    tmpl.AddRange(lve);
                    lve = rle;
                    rle = tmpl;
                }
                //创建X轴向量，调整向量方向
                Vector3D vecxl = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[lve[0]]])), bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[lve[lve.Count - 1]]])));
                if (Vector3D.Dot(xVec, vecxl) < 0)
                {
                    lve.Reverse();
                }
                Vector3D vecxr = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[rle[0]]])), bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[rle[rle.Count - 1]]])));
                if (Vector3D.Dot(xVec, vecxr) > 0)
                {
                    rle.Reverse();
                }
                tmp.FrontBounds = new List<Point3D>();
                tmp.FrontBounds.Add(tmp.Mesh.Vertices[tmp.BoundIdex[indx1]]);
                tmp.RightBounds = new List<Point3D>();
                // All of rle, ordered front to back, becomes RightBounds, and all of lve, ordered
                // back to front, becomes LeftBounds. FrontBounds and BackBounds hold only their
                // cut point until the end-record merge below.
                foreach (var item in rle)
                {
                    tmp.RightBounds.Add(tmp.Mesh.Vertices[tmp.BoundIdex[item]]);
                }
                tmp.BackBounds = new List<Point3D>();
                tmp.BackBounds.Add(tmp.Mesh.Vertices[tmp.BoundIdex[indx2]]);
                tmp.LeftBounds = new List<Point3D>();
                foreach (var item in lve)
                {
                    tmp.LeftBounds.Add(tmp.Mesh.Vertices[tmp.BoundIdex[item]]);
                }
            }
            BoundInfor firstBound = boundInfors[0];
            List<Point3D> fpt = new List<Point3D>();
            List<Point3D> bpt = new List<Point3D>();
            if (firstBound.LeftBounds != null)
            {
                for (int i = 0; i < firstBound.LeftBounds.Count / 2; i++)
                {
                    fpt.Add(new Point3D(firstBound.LeftBounds[i].X, firstBound.LeftBounds[i].Y, firstBound.LeftBounds[i].Z));
                }
                for (int i = firstBound.LeftBounds.Count / 2; i < firstBound.LeftBounds.Count; i++)
                {
                    bpt.Add(new Point3D(firstBound.LeftBounds[i].X, firstBound.LeftBounds[i].Y, firstBound.LeftBounds[i].Z));
                }
                firstBound.BackBounds.AddRange(fpt);
                firstBound.FrontBounds.InsertRange(0, bpt);
                firstBound.LeftBounds = null;
            }
            BoundInfor lastBound = boundInfors[boundInfors.Count - 1];
            fpt = new List<Point3D>();
            bpt = new List<Point3D>();
            if (lastBound.RightBounds != null)
            {
                for (int i = 0; i < lastBound.RightBounds.Count / 2; i++)
                {
                    fpt.Add(new Point3D(lastBound.RightBounds[i].X, lastBound.RightBounds[i].Y, lastBound.RightBounds[i].Z));
                }
                for (int i = lastBound.RightBounds.Count / 2; i < lastBound.RightBounds.Count; i++)
                {
                    bpt.Add(new Point3D(lastBound.RightBounds[i].X, lastBound.RightBounds[i].Y, lastBound.RightBounds[i].Z));
                }
                lastBound.FrontBounds.AddRange(fpt);
                lastBound.BackBounds.InsertRange(0, bpt);
                lastBound.RightBounds = null;
            }
            for (int i = 0; i < boundInfors.Count - 1; i++)
            {
                var p0 = boundInfors[i].FrontBounds[boundInfors[i].FrontBounds.Count - 1];
                var p1 = boundInfors[i + 1].FrontBounds[0];
                var p2 = boundInfors[i + 1].BackBounds[boundInfors[i + 1].BackBounds.Count - 1];
                var p3 = boundInfors[i].BackBounds[0];
                int frontPointCount = (int)(p0.DistanceTo(p1) / addPtStep) + 1;
                int backPointCount = (int)(p2.DistanceTo(p3) / addPtStep) + 1;
                int pointCount = frontPointCount < backPointCount ? frontPointCount : backPointCount;
                // xv is minus the summed x axes, so vec0 = xv + yv and vec1 = -xv + yv. The front
                // and back bridges therefore lean to opposite sides along x while both rise with
                // the z axes. For example, an x sum of (2,0,0) and a z sum of (0,0,2) give vec0
                // about (-0.707,0,0.707) and vec1 about (0.707,0,0.707).
                Vector3D xv = (boundInfors[i].Axis.xAxis + boundInfors[i + 1].Axis.xAxis) * (-1);
                Vector3D yv = boundInfors[i].Axis.zAxis + boundInfors[i + 1].Axis.zAxis;
                Vector3D vec0 = xv * 1 + 1 * yv;
                vec0.Normalize();
                Vector3D vec1 = xv * (-1) + 1 * yv;
                vec1.Normalize();
                boundInfors[i].FrontMidPoints = CreateCurvePoints(p0, p1, pointCount, vec0, p0.DistanceTo(p1) * extendWeight);
                boundInfors[i].BackMidPoints = CreateCurvePoints(p2, p3, pointCount, vec1, p2.DistanceTo(p3) * extendWeight);
            }
        }
        /// <summary>
        /// 划分牙龈下缘面，将牙齿的轮廓分为FrontBound，BackBound，LeftBound，RightBound四个区域
        /// </summary>
        private void SplitBounds2(double addPtStep, double extendWeight)
        {
            // Runs the SplitBounds1 split. Then, for each inner record, it moves the ends of the
            // side lists into FrontBounds and BackBounds where they reach past the gap toward a
            // neighbour, and finally builds the same leaning bridges as SplitBounds1.
            for (int i = 0; i < boundInfors.Count; i++)
            {
                double minValue = 0.00000001;
                BoundInfor tmp = boundInfors[i];
                Point3D p1 = bottomPlane.PointAt(bottomPlane.Project(tmp.BoundCenter));
                Vector3D xVecForTooth = tmp.OrgAxis.xAxis;
                if (Vector3D.Dot(tmp.Axis.xAxis, tmp.OrgAxis.xAxis) < 0)
                {
                    xVecForTooth *= -1;
                }
                if (Vector3D.AngleBetween(xVecForTooth, tmp.Axis.xAxis) > Math.PI / 6)
                {
                    xVecForTooth = tmp.Axis.xAxis;
                }
                Vector3D xVec = new Vector3D(p1, bottomPlane.PointAt(bottomPlane.Project(p1 + xVecForTooth)));
                xVec.Normalize();
                Plane xSec = new Plane(tmp.BoundCenter, xVec, bottomPlane.AxisZ);
                //计算切割面上的点
                List<int> idx = new List<int>();
                for (int j = 0; j < tmp.BoundIdex.Count; j++)
                {
                    int k = j == tmp.BoundIdex.Count - 1 ? 0 : j + 1;
                    double ld = tmp.Mesh.Vertices[tmp.BoundIdex[j]].DistanceTo(xSec);
                    double rd = tmp.Mesh.Vertices[tmp.BoundIdex[k]].DistanceTo(xSec);
                    if (Math.Abs(ld) <= minValue)
                    {
                        idx.Add(j);
                    }
                    else if (Math.Abs(rd) <= minValue)
                    {
                        idx.Add(k);
                    }
                    else
                    {
                        if (ld * rd < 0)
                        {
                            if (Math.Abs(ld) < Math.Abs(rd))
                            {
                                idx.Add(j);
                            }
                            else
                            {
                                idx.Add(k);
                            }
                        }
                    }
                }
                //得到x轴切割点
                double minX = double.MaxValue; double maxX = double.MinValue;
                int indx1 = -1, indx2 = -1;
                for (int j = 0; j < idx.Count; j++)
                {
                    Point2D p2 = xSec.Project(tmp.Mesh.Vertices[tmp.BoundIdex[idx[j]]]);
                    if (p2.X > maxX)
                    {
                        indx1 = idx[j];
                        maxX = p2.X;
                    }
                    if (p2.X < minX)
                    {
                        indx2 = idx[j];
                        minX = p2.X;
                    }
                }
                tmp.FrontPt = tmp.Mesh.Vertices[tmp.BoundIdex[indx1]];
                tmp.BackPt = tmp.Mesh.Vertices[tmp.BoundIdex[indx2]];
                int lidx = indx1 > indx2 ? indx2 : indx1;
                int ridx = indx1 > indx2 ? indx1 : indx2;
                List<int> lve = new List<int>();
                List<int> rle = new List<int>();
                for (int j = ridx + 1; j < tmp.BoundIdex.Count; j++)
                {
                    lve.Add(j);
                }
                for (int j = 0; j < lidx; j++)
                {
                    lve.Add(j);
                }
                for (int j = lidx + 1; j < ridx; j++)
                {
                    rle.Add(j);
                }
                //视角面方向
                Vector3D vecyTooth = new Vector3D(p1, bottomPlane.PointAt(bottomPlane.Project(p1 + tmp.Axis.yAxis)));
                //创建根据视角左右方向向量
                Vector3D vecy = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[lve[lve.Count / 2]]])), bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[rle[rle.Count / 2]]])));
                if (Vector3D.Dot(vecyTooth, vecy) < 0)
                {
                    List<int> tmpl = new List<int>();
                    tmpl.AddRange(lve);
                    lve = rle;
                    rle = tmpl;
                }
                //创建X轴向量，调整向量方向
                Vector3D vecxl = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[lve[0]]])), bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[lve[lve.Count - 1]]])));
                if (Vector3D.Dot(xVec, vecxl) < 0)
                {
                    //lve中的点按x轴从小到大排序
                    lve.Reverse();
                }
                Vector3D vecxr = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[rle[0]]])), bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[rle[rle.Count - 1]]])));
                if (Vector3D.Dot(xVec, vecxr) > 0)
                {
                    rle.Reverse();
                }
                // As in SplitBounds1, the whole arcs become the side lists here; the loop below
                // then moves their ends.
                tmp.FrontBounds = new List<Point3D>();
                tmp.FrontBounds.Add(tmp.Mesh.Vertices[tmp.BoundIdex[indx1]]);
                tmp.RightBounds = new List<Point3D>();
                foreach (var item in rle)
                {
                    tmp.RightBounds.Add(tmp.Mesh.Vertices[tmp.BoundIdex[item]]);
                }
                tmp.BackBounds = new List<Point3D>();
                tmp.BackBounds.Add(tmp.Mesh.Vertices[tmp.BoundIdex[indx2]]);
                tmp.LeftBounds = new List<Point3D>();
                foreach (var item in lve)
                {
                    tmp.LeftBounds.Add(tmp.Mesh.Vertices[tmp.BoundIdex[item]]);
                }
            }
            // The end records are merged before the trimming loop, which does not visit them.
            BoundInfor firstBound = boundInfors[0];
            List<Point3D> fpt = new List<Point3D>();
            List<Point3D> bpt = new List<Point3D>();
            if (firstBound.LeftBounds != null)
            {
                for (int i = 0; i < firstBound.LeftBounds.Count / 2; i++)
                {
                    fpt.Add(new Point3D(firstBound.LeftBounds[i].X, firstBound.LeftBounds[i].Y, firstBound.LeftBounds[i].Z));
                }
                for (int i = firstBound.LeftBounds.Count / 2; i < firstBound.LeftBounds.Count; i++)
                {
                    bpt.Add(new Point3D(firstBound.LeftBounds[i].X, firstBound.LeftBounds[i].Y, firstBound.LeftBounds[i].Z));
                }
                firstBound.BackBounds.AddRange(fpt);
                firstBound.FrontBounds.InsertRange(0, bpt);
                firstBound.LeftBounds = null;
            }
            BoundInfor lastBound = boundInfors[boundInfors.Count - 1];
            fpt = new List<Point3D>();
            bpt = new List<Point3D>();
            if (lastBound.RightBounds != null)
            {
                for (int i = 0; i < lastBound.RightBounds.Count / 2; i++)
                {
                    fpt.Add(new Point3D(lastBound.RightBounds[i].X, lastBound.RightBounds[i].Y, lastBound.RightBounds[i].Z));
                }
                for (int i = lastBound.RightBounds.Count / 2; i < lastBound.RightBounds.Count; i++)
                {
                    bpt.Add(new Point3D(lastBound.RightBounds[i].X, lastBound.RightBounds[i].Y, lastBound.RightBounds[i].Z));
                }
                lastBound.FrontBounds.AddRange(fpt);
                lastBound.BackBounds.InsertRange(0, bpt);
                lastBound.RightBounds = null;
            }
            // The loop starts at 1 and stops before the last record, so lb and rb are never null
            // inside it. The end records keep the lists set by the merge above.
            for (int i = 1; i < boundInfors.Count - 1; i++)
            {
                BoundInfor pb = boundInfors[i];
                BoundInfor lb = i - 1 >= 0 ? boundInfors[i - 1] : null;
                BoundInfor rb = i + 1 >= boundInfors.Count ? null : boundInfors[i + 1];
                Point3D pnt;
                Point3D pnt1;
                Vector3D vec;
                Plane pln;
                List<Point3D> fpts = new List<Point3D>();
                List<Point3D> bpts = new List<Point3D>();
                if (lb != null)
                {
                    // Left-front end: a plane through the midpoint of the front gap, spanned by
                    // the gap direction (from this record toward the previous one) and the
                    // record's z axis. The first LeftBounds point with a negative signed distance
                    // marks where the side crosses it.
                    pnt = lb.FrontBounds[lb.FrontBounds.Count - 1];
                    pnt1 = pb.FrontBounds[0];
                    vec = new Vector3D(pnt1, pnt);
                    vec.Normalize();
                    pln = new Plane((pnt1 + pnt) / 2, vec, pb.Axis.zAxis);
                    int indx = -1;
                    for (int j = 0; j < pb.LeftBounds.Count; j++)
                    {
                        if (pb.LeftBounds[j].DistanceTo(pln) < 0)
                        {
                            indx = j;
                            break;
                        }
                    }
                    if (indx != -1)
                    {
                        // At most min(10, Count/3) points move, all taken from the front end of
                        // LeftBounds, which runs back to front, and placed at the head of
                        // FrontBounds. For example, with 24 points and a crossing at 5, the cap is
                        // 8, indx becomes max(5, 16) = 16, and points 16 to 23 move.
                        int maxIndx = 10;
                        maxIndx = maxIndx > (pb.LeftBounds.Count / 3) ? (pb.LeftBounds.Count / 3) : maxIndx;
                        indx = indx > pb.LeftBounds.Count - maxIndx ? indx : (pb.LeftBounds.Count - maxIndx);
                        for (int j = 0; j < indx; j++)
                        {
                            fpts.Add(new Point3D(pb.LeftBounds[j].X, pb.LeftBounds[j].Y, pb.LeftBounds[j].Z));
                        }
                        for (int j = indx; j < pb.LeftBounds.Count; j++)
                        {
                            bpts.Add(new Point3D(pb.LeftBounds[j].X, pb.LeftBounds[j].Y, pb.LeftBounds[j].Z));
                        }
                        pb.LeftBounds = fpts;
                        pb.FrontBounds.InsertRange(0, bpts);
                    }

                    fpts = new List<Point3D>();
                    bpts = new List<Point3D>();
                    pnt = lb.BackBounds[0];
                    pnt1 = pb.BackBounds[pb.BackBounds.Count - 1];
                    vec = new Vector3D(pnt1, pnt);
                    // When both points coincide there is no gap direction, so the record's -y axis
                    // is used.
                    if ((Point3D)vec == null || (Point3D)vec == new Vector3D(0, 0, 0))
                    {
                        vec = pb.Axis.yAxis * (-1);
                    }
                    vec.Normalize();
                    pln = new Plane((pnt1 + pnt) / 2, vec, pb.Axis.zAxis);
                    indx = -1;
                    for (int j = 0; j < pb.LeftBounds.Count; j++)
                    {
                        if (pb.LeftBounds[j].DistanceTo(pln) < 0)
                        {
                            indx = j;
                            break;
                        }
                    }
                    if (indx != -1)
                    {
                        int maxIndx = 10;
                        maxIndx = maxIndx > (pb.LeftBounds.Count / 3) ? (pb.LeftBounds.Count / 3) : maxIndx;
                        // At the back end, the number moved is the crossing index capped at
                        // min(10, Count/3); those points are taken from the start of LeftBounds
                        // and appended to BackBounds. For example, a crossing at 4 with 30 points
                        // moves points 0 to 3.
                        indx = indx < maxIndx ? indx : maxIndx;
                        for (int j = 0; j < indx; j++)
                        {
                            fpts.Add(new Point3D(pb.LeftBounds[j].X, pb.LeftBounds[j].Y, pb.LeftBounds[j].Z));
                        }
                        for (int j = indx; j < pb.LeftBounds.Count; j++)
                        {
                            bpts.Add(new Point3D(pb.LeftBounds[j].X, pb.LeftBounds[j].Y, pb.LeftBounds[j].Z));
                        }
                        pb.LeftBounds = bpts;
                        pb.BackBounds.AddRange(fpts);
                    }
                }
                fpts = new List<Point3D>();
                bpts = new List<Point3D>();
                if (rb != null)
                {
                    // Right-front end: the gap direction runs from this record's last front point
                    // to the next record's first, with +y as the fallback for a zero gap.
                    pnt = rb.FrontBounds[0];
                    pnt1 = pb.FrontBounds[pb.FrontBounds.Count - 1];
                    vec = new Vector3D(pnt1, pnt);
                    if ((Point3D)vec == null || (Point3D)vec == new Vector3D(0, 0, 0))
                    {
                        vec = pb.Axis.yAxis;
                    }
                    vec.Normalize();
                    pln = null;
                    try
                    {
                        pln = new Plane((pnt1 + pnt) / 2, vec, pb.Axis.zAxis);
                    }
                    catch (Exception)
                    {

                        throw;
                    }

                    int indx = -1;
                    for (int j = 0; j < pb.RightBounds.Count; j++)
                    {
                        if (pb.RightBounds[j].DistanceTo(pln) < 0)
                        {
                            indx = j;
                            break;
                        }
                    }
                    if (indx != -1)
                    {
                        int maxIndx = 10;
                        maxIndx = maxIndx > (pb.RightBounds.Count / 3) ? (pb.RightBounds.Count / 3) : maxIndx;
                        // RightBounds runs front to back, so here the leading points, capped as
                        // above, are appended to FrontBounds.
                        indx = indx < maxIndx ? indx : maxIndx;
                        for (int j = 0; j < indx; j++)
                        {
                            fpts.Add(new Point3D(pb.RightBounds[j].X, pb.RightBounds[j].Y, pb.RightBounds[j].Z));
                        }
                        for (int j = indx; j < pb.RightBounds.Count; j++)
                        {
                            bpts.Add(new Point3D(pb.RightBounds[j].X, pb.RightBounds[j].Y, pb.RightBounds[j].Z));
                        }
                        pb.RightBounds = bpts;
                        pb.FrontBounds.AddRange(fpts);
                    }

                    fpts = new List<Point3D>();
                    bpts = new List<Point3D>();
                    pnt1 = rb.BackBounds[rb.BackBounds.Count - 1];
                    pnt = pb.BackBounds[0];
                    vec = new Vector3D(pnt, pnt1);
                    if ((Point3D)vec == null || (Point3D)vec == new Vector3D(0, 0, 0))
                    {
                        vec = pb.Axis.yAxis;
                    }
                    vec.Normalize();
                    pln = new Plane((pnt1 + pnt) / 2, vec, pb.Axis.zAxis);
                    indx = -1;
                    for (int j = 0; j < pb.RightBounds.Count; j++)
                    {
                        if (pb.RightBounds[j].DistanceTo(pln) < 0)
                        {
                            indx = j;
                            break;
                        }
                    }
                    if (indx != -1)
                    {
                        int maxIndx = 10;
                        maxIndx = maxIndx > (pb.RightBounds.Count / 3) ? (pb.RightBounds.Count / 3) : maxIndx;
                        // The trailing points, nearest the back cut, move to the head of
                        // BackBounds; at most min(10, Count/3) of them move.
                        indx = indx > pb.RightBounds.Count - maxIndx ? indx : pb.RightBounds.Count - maxIndx;
                        for (int j = 0; j < indx; j++)
                        {
                            fpts.Add(new Point3D(pb.RightBounds[j].X, pb.RightBounds[j].Y, pb.RightBounds[j].Z));
                        }
                        for (int j = indx; j < pb.RightBounds.Count; j++)
                        {
                            bpts.Add(new Point3D(pb.RightBounds[j].X, pb.RightBounds[j].Y, pb.RightBounds[j].Z));
                        }
                        pb.RightBounds = fpts;
                        pb.BackBounds.InsertRange(0, bpts);
                    }
                }
            }

            // The bridges are built after all the trimming, so their ends are the trimmed list
            // ends.
            for (int i = 0; i < boundInfors.Count - 1; i++)
            {
                var p0 = boundInfors[i].FrontBounds[boundInfors[i].FrontBounds.Count - 1];
                var p1 = boundInfors[i + 1].FrontBounds[0];
                var p2 = boundInfors[i + 1].BackBounds[boundInfors[i + 1].BackBounds.Count - 1];
                var p3 = boundInfors[i].BackBounds[0];
                int frontPointCount = (int)(p0.DistanceTo(p1) / addPtStep) + 1;
                int backPointCount = (int)(p2.DistanceTo(p3) / addPtStep) + 1;
                int pointCount = frontPointCount < backPointCount ? frontPointCount : backPointCount;
                Vector3D xv = (boundInfors[i].Axis.xAxis + boundInfors[i + 1].Axis.xAxis) * (-1);
                Vector3D yv = boundInfors[i].Axis.zAxis + boundInfors[i + 1].Axis.zAxis;
                Vector3D vec0 = xv * 1 + 1 * yv;
                vec0.Normalize();
                Vector3D vec1 = xv * (-1) + 1 * yv;
                vec1.Normalize();
                boundInfors[i].FrontMidPoints = CreateCurvePoints(p0, p1, pointCount, vec0, p0.DistanceTo(p1) * extendWeight);
                boundInfors[i].BackMidPoints = CreateCurvePoints(p2, p3, pointCount, vec1, p2.DistanceTo(p3) * extendWeight);
            }
        }
        /// <summary>
        /// 划分牙齿边界点
        /// </summary>
        /// <param name="gap"></param>
        /// <param name="amount"></param>
        private void SetBounds(double gap, int amount = 0)
        {
            // Splits the loops for the gap constructor. Each loop is cut as in SplitBounds1, using
            // the original x with the 30-degree fallback, and amount end points are shared out as
            // in SplitBounds; then the outer sides of the end records are merged. A contact pass
            // finds where each side comes within gap of the neighbouring tooth's facing side,
            // keeps only that stretch, sends the parts before and after it to FrontBounds and
            // BackBounds, and redraws the kept stretch as a chain of mesh vertices. No bridge
            // curves are set here.
            foreach (BoundInfor tmp in boundInfors)
            {
                double minValue = 0.00000001;
                Point3D p1 = bottomPlane.PointAt(bottomPlane.Project(tmp.BoundCenter));
                Vector3D xVecForTooth = tmp.OrgAxis.xAxis;
                if (Vector3D.Dot(tmp.Axis.xAxis, tmp.OrgAxis.xAxis) < 0)
                {
                    xVecForTooth *= -1;
                }
                if (Vector3D.AngleBetween(xVecForTooth, tmp.Axis.xAxis) > Math.PI / 6)
                {
                    xVecForTooth = tmp.Axis.xAxis;
                }
                Vector3D xVec = new Vector3D(p1, bottomPlane.PointAt(bottomPlane.Project(p1 + xVecForTooth)));
                xVec.Normalize();
                Plane xSec = new Plane(tmp.BoundCenter, xVec, bottomPlane.AxisZ);

                //计算切割面上的点
                List<int> idx = new List<int>();
                for (int j = 0; j < tmp.BoundIdex.Count; j++)
                {
                    int k = j == tmp.BoundIdex.Count - 1 ? 0 : j + 1;
                    double ld = tmp.Mesh.Vertices[tmp.BoundIdex[j]].DistanceTo(xSec);
                    double rd = tmp.Mesh.Vertices[tmp.BoundIdex[k]].DistanceTo(xSec);
                    if (Math.Abs(ld) <= minValue)
                    {
                        idx.Add(j);
                    }
                    else if (Math.Abs(rd) <= minValue)
                    {
                        idx.Add(k);
                    }
                    else
                    {
                        if (ld * rd < 0)
                        {
                            if (Math.Abs(ld) < Math.Abs(rd))
                            {
                                idx.Add(j);
                            }
                            else
                            {
                                idx.Add(k);
                            }
                        }
                    }
                }
                //得到x轴切割点
                double minX = double.MaxValue;
                double maxX = double.MinValue;
                int indx1 = -1;
                int indx2 = -1;
                for (int j = 0; j < idx.Count; j++)
                {
                    Point2D p2 = xSec.Project(tmp.Mesh.Vertices[tmp.BoundIdex[idx[j]]]);
                    if (p2.X > maxX)
                    {
                        indx1 = idx[j];
                        maxX = p2.X;
                    }
                    if (p2.X < minX)
                    {
                        indx2 = idx[j];
                        minX = p2.X;
                    }
                }
                // The cut vertices are stored as FrontPt and BackPt, as in the other split
                // methods.
                tmp.FrontPt = tmp.Mesh.Vertices[tmp.BoundIdex[indx1]];
                tmp.BackPt = tmp.Mesh.Vertices[tmp.BoundIdex[indx2]];

                int lidx = indx1 > indx2 ? indx2 : indx1;
                int ridx = indx1 > indx2 ? indx1 : indx2;

                List<int> lve = new List<int>();
                List<int> rle = new List<int>();
                for (int j = ridx + 1; j < tmp.BoundIdex.Count; j++)
                {
                    lve.Add(j);
                }
                for (int j = 0; j < lidx; j++)
                {
                    lve.Add(j);
                }
                for (int j = lidx + 1; j < ridx; j++)
                {
                    rle.Add(j);
                }

                //视角面方向
                Vector3D vecyTooth = new Vector3D(p1, bottomPlane.PointAt(bottomPlane.Project(p1 + tmp.Axis.yAxis)));
                //创建根据视角左右方向向量
                Vector3D vecy = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[lve[lve.Count / 2]]])), bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[rle[rle.Count / 2]]])));
                if (Vector3D.Dot(vecyTooth, vecy) < 0)
                {
                    List<int> tmpl = new List<int>();
                    tmpl.AddRange(lve);
                    lve = rle;
                    rle = tmpl;
                }
                //创建X轴向量，调整向量方向
                Vector3D vecxl = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[lve[0]]])), bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[lve[lve.Count - 1]]])));
                if (Vector3D.Dot(xVec, vecxl) < 0)
                {
                    lve.Reverse();
                }
                Vector3D vecxr = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[rle[0]]])), bottomPlane.PointAt(bottomPlane.Project(tmp.Mesh.Vertices[tmp.BoundIdex[rle[rle.Count - 1]]])));
                if (Vector3D.Dot(xVec, vecxr) > 0)
                {
                    rle.Reverse();
                }

                tmp.FrontBounds = new List<Point3D>();
                tmp.FrontBounds.Add(tmp.Mesh.Vertices[tmp.BoundIdex[indx1]]);
                tmp.BackBounds = new List<Point3D>();
                tmp.BackBounds.Add(tmp.Mesh.Vertices[tmp.BoundIdex[indx2]]);
                tmp.RightBounds = new List<Point3D>();

                List<Point3D> fpts = new List<Point3D>(); List<Point3D> npts = new List<Point3D>(); List<Point3D> bpts = new List<Point3D>();

                int mid = amount;
                for (int m = 0; m < mid; m++)
                {
                    fpts.Add(new Point3D(tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].X, tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].Y, tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].Z));
                }
                for (int m = mid; m < rle.Count - mid; m++)
                {
                    npts.Add(new Point3D(tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].X, tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].Y, tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].Z));
                }
                for (int m = rle.Count - mid; m < rle.Count; m++)
                {
                    bpts.Add(new Point3D(tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].X, tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].Y, tmp.Mesh.Vertices[tmp.BoundIdex[rle[m]]].Z));
                }

                foreach (var item in npts)
                {
                    tmp.RightBounds.Add(item);
                }
                if (fpts != null && fpts.Count > 0)
                {
                    tmp.FrontBounds.AddRange(fpts);
                }
                if (bpts != null && bpts.Count > 0)
                {
                    tmp.BackBounds.InsertRange(0, bpts);
                }

                tmp.LeftBounds = new List<Point3D>();
                fpts = new List<Point3D>();
                npts = new List<Point3D>();
                bpts = new List<Point3D>();

                mid = amount;
                // The left share is capped at a third of lve; for example, amount 5 with 12 points
                // gives 4. The right share above has no such cap.
                mid = mid > (lve.Count / 3) ? (lve.Count / 3) : mid;
                for (int m = 0; m < mid; m++)
                {
                    fpts.Add(new Point3D(tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].X, tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].Y, tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].Z));
                }
                for (int m = mid; m < lve.Count - mid; m++)
                {
                    npts.Add(new Point3D(tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].X, tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].Y, tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].Z));
                }
                for (int m = lve.Count - mid; m < lve.Count; m++)
                {
                    bpts.Add(new Point3D(tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].X, tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].Y, tmp.Mesh.Vertices[tmp.BoundIdex[lve[m]]].Z));
                }

                foreach (var item in npts)
                {
                    tmp.LeftBounds.Add(item);
                }
                if (fpts != null && fpts.Count > 0)
                {
                    tmp.BackBounds.AddRange(fpts);
                }
                if (bpts != null && bpts.Count > 0)
                {
                    tmp.FrontBounds.InsertRange(0, bpts);
                }

            }

            // As in SplitBounds, the outer sides of the end records are shared out and set to
            // null; the contact pass relies on that null.
            BoundInfor firstBound = boundInfors[0];
            List<Point3D> fpt = new List<Point3D>();
            List<Point3D> bpt = new List<Point3D>();
            if (firstBound.LeftBounds != null)
            {
                for (int i = 0; i < firstBound.LeftBounds.Count / 2; i++)
                {
                    fpt.Add(new Point3D(firstBound.LeftBounds[i].X, firstBound.LeftBounds[i].Y, firstBound.LeftBounds[i].Z));
                }
                for (int i = firstBound.LeftBounds.Count / 2; i < firstBound.LeftBounds.Count; i++)
                {
                    bpt.Add(new Point3D(firstBound.LeftBounds[i].X, firstBound.LeftBounds[i].Y, firstBound.LeftBounds[i].Z));
                }
                firstBound.BackBounds.AddRange(fpt);
                firstBound.FrontBounds.InsertRange(0, bpt);
                firstBound.LeftBounds = null;
            }
            BoundInfor lastBound = boundInfors[boundInfors.Count - 1];
            fpt = new List<Point3D>();
            bpt = new List<Point3D>();
            if (lastBound.RightBounds != null)
            {
                for (int i = 0; i < lastBound.RightBounds.Count / 2; i++)
                {
                    fpt.Add(new Point3D(lastBound.RightBounds[i].X, lastBound.RightBounds[i].Y, lastBound.RightBounds[i].Z));
                }
                for (int i = lastBound.RightBounds.Count / 2; i < lastBound.RightBounds.Count; i++)
                {
                    bpt.Add(new Point3D(lastBound.RightBounds[i].X, lastBound.RightBounds[i].Y, lastBound.RightBounds[i].Z));
                }
                lastBound.FrontBounds.AddRange(fpt);
                lastBound.BackBounds.InsertRange(0, bpt);
                lastBound.RightBounds = null;
            }
            #region
            // t divides a side's length to cap a split index; at 1 the cap is the whole list.
            int t = 1;
            for (int i = 0; i < boundInfors.Count; i++)
            {
                BoundInfor lb = i - 1 >= 0 ? boundInfors[i - 1] : null;
                BoundInfor pb = boundInfors[i];
                BoundInfor rb = i + 1 >= boundInfors.Count ? null : boundInfors[i + 1];
                // Both end records' outer sides were set to null above. For the last record, the
                // && therefore stops before rb, which is null, is read; the same holds for lb on
                // the first record below.
                if (pb.RightBounds != null && rb.LeftBounds != null)
                {
                    int indx = -1;
                    List<Point3D> rts = new List<Point3D>();
                    // The reversed copy only changes the order. Near checks against every point,
                    // so any point of the neighbour's left side within gap counts.
                    for (int j = 0; j < rb.LeftBounds.Count; j++)
                    {
                        rts.Add(new Point3D(rb.LeftBounds[j].X, rb.LeftBounds[j].Y, rb.LeftBounds[j].Z));
                    }
                    rts.Reverse();
                    // RightBounds runs front to back. The first point within gap of the neighbour
                    // marks the start of contact, and every point before it goes to the end of
                    // FrontBounds. With no contact at all, indx becomes Count, so the whole side
                    // moves to the front and RightBounds is left empty.
                    for (int j = 0; j < pb.RightBounds.Count; j++)
                    {
                        if (Near(pb.RightBounds[j], rts, gap))
                        {
                            indx = j; break;
                        }
                    }
                    List<Point3D> fpts = new List<Point3D>();
                    List<Point3D> bpts = new List<Point3D>();
                    indx = indx == -1 || indx > pb.RightBounds.Count / t ? pb.RightBounds.Count / t : indx;
                    for (int j = 0; j < indx; j++)
                    {
                        fpts.Add(new Point3D(pb.RightBounds[j].X, pb.RightBounds[j].Y, pb.RightBounds[j].Z));
                    }
                    for (int j = indx; j < pb.RightBounds.Count; j++)
                    {
                        bpts.Add(new Point3D(pb.RightBounds[j].X, pb.RightBounds[j].Y, pb.RightBounds[j].Z));
                    }
                    pb.RightBounds = bpts;
                    pb.FrontBounds.AddRange(fpts);


                    // A second search runs from the back end; the first contact point counted from
                    // there sets how many trailing points go to the head of BackBounds. For
                    // example, with 20 right points in contact at positions 6 to 14, the first
                    // search moves 0–5 to the front and leaves 14. In the reversed copy, old point
                    // 14 is found at 5, so indx = 14 - 5 = 9: old points 6–14 stay and old 15–19
                    // move to the back.
                    indx = -1;
                    List<Point3D> lts = new List<Point3D>();
                    for (int j = 0; j < pb.RightBounds.Count; j++)
                    {
                        lts.Add(new Point3D(pb.RightBounds[j].X, pb.RightBounds[j].Y, pb.RightBounds[j].Z));
                    }
                    lts.Reverse();
                    for (int j = 0; j < lts.Count; j++)
                    {
                        if (Near(lts[j], rb.LeftBounds, gap))
                        {
                            indx = j; break;
                        }
                    }
                    fpts = new List<Point3D>();
                    bpts = new List<Point3D>();
                    indx = indx == -1 || indx > pb.RightBounds.Count / t ? pb.RightBounds.Count / t : indx;
                    indx = pb.RightBounds.Count - indx;
                    for (int j = 0; j < indx; j++)
                    {
                        fpts.Add(new Point3D(pb.RightBounds[j].X, pb.RightBounds[j].Y, pb.RightBounds[j].Z));
                    }
                    for (int j = indx; j < pb.RightBounds.Count; j++)
                    {
                        bpts.Add(new Point3D(pb.RightBounds[j].X, pb.RightBounds[j].Y, pb.RightBounds[j].Z));
                    }
                    pb.RightBounds = fpts;
                    pb.BackBounds.InsertRange(0, bpts);


                    // Collects the mesh vertex numbers of every front and back point, each found
                    // as the nearest boundary vertex. GetPath skips these numbers, so the redrawn
                    // side does not reuse a vertex already in the front or back lists.
                    Dictionary<int, int> dic = new Dictionary<int, int>();
                    for (int j = 0; j < pb.FrontBounds.Count; j++)
                    {
                        var idx = GetIndex(pb.FrontBounds[j], pb.Mesh, pb.BoundIdex);
                        if (!dic.ContainsKey(idx))
                        {
                            dic.Add(idx, 0);
                        }
                    }
                    for (int j = 0; j < pb.BackBounds.Count; j++)
                    {
                        var idx = GetIndex(pb.BackBounds[j], pb.Mesh, pb.BoundIdex);
                        if (!dic.ContainsKey(idx))
                        {
                            dic.Add(idx, 0);
                        }
                    }


                    // A kept side of more than two points is replaced by GetPath's chain of mesh
                    // vertices, sampled 100 times along the straight segment between its first and
                    // last points. GetPath also adds that chain's vertices to dic.
                    if (indx != -1)
                    {
                        if (pb.RightBounds != null && pb.RightBounds.Count > 2)
                        {
                            var pth = GetPath(pb.Mesh, pb.RightBounds[0], pb.RightBounds[pb.RightBounds.Count - 1], dic, 100);
                            List<Point3D> path = new List<Point3D>();
                            for (int p = 0; p < pth.Count; p++)
                            {
                                path.Add(pb.Mesh.Vertices[pth[p]]);
                            }
                            pb.RightBounds = path;
                        }
                    }
                    else
                    {
                        // In the other branch, the side is kept up to the first crossing and after
                        // the last crossing that BoundHight reports at 0.4 of the mesh height.
                        // Only the stretch between the crossings is redrawn, and repeated points
                        // are dropped.
                        if (pb.RightBounds != null && pb.RightBounds.Count > 2)
                        {
                            List<int> indxs = BoundHight(pb.Mesh, pb.Axis, pb.RightBounds, 0.4);
                            if (indxs.Count >= 2)
                            {
                                int idx1 = indxs[0];
                                int idx2 = indxs[indxs.Count - 1];
                                List<Point3D> path = new List<Point3D>();
                                Dictionary<Point3D, int> ps = new Dictionary<Point3D, int>();
                                for (int j = 0; j < idx1; j++)
                                {
                                    if (!ps.ContainsKey(pb.RightBounds[j]))
                                    {
                                        ps.Add(pb.RightBounds[j], 0);
                                        path.Add(pb.RightBounds[j]);
                                    }
                                }
                                List<int> pth;
                                pth = GetPath(pb.Mesh, pb.RightBounds[idx1], pb.RightBounds[idx2], dic, 100);
                                for (int p = 0; p < pth.Count; p++)
                                {
                                    if (!ps.ContainsKey(pb.Mesh.Vertices[pth[p]]))
                                    {
                                        ps.Add(pb.Mesh.Vertices[pth[p]], 0);
                                        path.Add(pb.Mesh.Vertices[pth[p]]);
                                    }
                                }
                                for (int j = idx2 + 1; j < pb.RightBounds.Count; j++)
                                {
                                    if (!ps.ContainsKey(pb.RightBounds[j]))
                                    {
                                        ps.Add(pb.RightBounds[j], 0);
                                        path.Add(pb.RightBounds[j]);
                                    }
                                }
                                pb.RightBounds = path;
                            }
                        }
                    }
                }
                // The left side is handled as a mirror image. LeftBounds runs back to front, so
                // leading non-contact points go to BackBounds and trailing ones to the head of
                // FrontBounds. lb.RightBounds was already trimmed and redrawn in the previous
                // iteration, so this side is matched against that result, not the raw arc.
                if (pb.LeftBounds != null && lb.RightBounds != null)
                {
                    int indx = -1;
                    List<Point3D> rpts = new List<Point3D>();
                    for (int j = 0; j < lb.RightBounds.Count; j++)
                    {
                        rpts.Add(new Point3D(lb.RightBounds[j].X, lb.RightBounds[j].Y, lb.RightBounds[j].Z));
                    }
                    rpts.Reverse();
                    for (int j = 0; j < pb.LeftBounds.Count; j++)
                    {
                        if (Near(pb.LeftBounds[j], rpts, gap))
                        {
                            indx = j; break;
                        }
                    }
                    List<Point3D> fpts = new List<Point3D>();
                    List<Point3D> bpts = new List<Point3D>();
                    indx = indx == -1 || indx > pb.LeftBounds.Count / t ? pb.LeftBounds.Count / t : indx;
                    for (int j = 0; j < indx; j++)
                    {
                        fpts.Add(new Point3D(pb.LeftBounds[j].X, pb.LeftBounds[j].Y, pb.LeftBounds[j].Z));
                    }
                    for (int j = indx; j < pb.LeftBounds.Count; j++)
                    {
                        bpts.Add(new Point3D(pb.LeftBounds[j].X, pb.LeftBounds[j].Y, pb.LeftBounds[j].Z));
                    }
                    pb.LeftBounds = bpts;
                    pb.BackBounds.AddRange(fpts);

                    indx = -1;
                    List<Point3D> lpts = new List<Point3D>();
                    for (int j = 0; j < pb.LeftBounds.Count; j++)
                    {
                        lpts.Add(new Point3D(pb.LeftBounds[j].X, pb.LeftBounds[j].Y, pb.LeftBounds[j].Z));
                    }
                    lpts.Reverse();
                    for (int j = 0; j < lpts.Count; j++)
                    {
                        if (Near(lpts[j], lb.RightBounds, gap))
                        {
                            indx = j; break;
                        }
                    }
                    fpts = new List<Point3D>();
                    bpts = new List<Point3D>();
                    indx = indx == -1 || indx > pb.LeftBounds.Count / t ? pb.LeftBounds.Count / t : indx;
                    // Count - indx turns the index found in the reversed copy into a position in
                    // LeftBounds; points from there on join the head of FrontBounds.
                    indx = pb.LeftBounds.Count - indx;
                    for (int j = 0; j < indx; j++)
                    {
                        fpts.Add(new Point3D(pb.LeftBounds[j].X, pb.LeftBounds[j].Y, pb.LeftBounds[j].Z));
                    }
                    for (int j = indx; j < pb.LeftBounds.Count; j++)
                    {
                        bpts.Add(new Point3D(pb.LeftBounds[j].X, pb.LeftBounds[j].Y, pb.LeftBounds[j].Z));
                    }
                    pb.LeftBounds = fpts;
                    pb.FrontBounds.InsertRange(0, bpts);


                    Dictionary<int, int> dic = new Dictionary<int, int>();
                    for (int j = 0; j < pb.FrontBounds.Count; j++)
                    {
                        var idx = GetIndex(pb.FrontBounds[j], pb.Mesh, pb.BoundIdex);
                        if (!dic.ContainsKey(idx))
                        {
                            dic.Add(idx, 0);
                        }
                    }
                    for (int j = 0; j < pb.BackBounds.Count; j++)
                    {
                        var idx = GetIndex(pb.BackBounds[j], pb.Mesh, pb.BoundIdex);
                        if (!dic.ContainsKey(idx))
                        {
                            dic.Add(idx, 0);
                        }
                    }
                    if (indx != -1)
                    {
                        if (pb.LeftBounds != null && pb.LeftBounds.Count > 2)
                        {
                            var pth = GetPath(pb.Mesh, pb.LeftBounds[0], pb.LeftBounds[pb.LeftBounds.Count - 1], dic, 100);
                            List<Point3D> path = new List<Point3D>();
                            for (int p = 0; p < pth.Count; p++)
                            {
                                path.Add(pb.Mesh.Vertices[pth[p]]);
                            }
                            pb.LeftBounds = path;
                        }
                    }
                    else
                    {
                        if (pb.LeftBounds != null && pb.LeftBounds.Count > 2)
                        {
                            List<int> indxs = BoundHight(pb.Mesh, pb.Axis, pb.LeftBounds, 0.4);
                            if (indxs.Count >= 2)
                            {
                                int idx1 = indxs[0];
                                int idx2 = indxs[indxs.Count - 1];
                                List<Point3D> path = new List<Point3D>();
                                Dictionary<Point3D, int> ps = new Dictionary<Point3D, int>();
                                for (int j = 0; j < idx1; j++)
                                {
                                    if (!ps.ContainsKey(pb.LeftBounds[j]))
                                    {
                                        ps.Add(pb.LeftBounds[j], 0);
                                        path.Add(pb.LeftBounds[j]);
                                    }
                                }
                                var pth = GetPath(pb.Mesh, pb.LeftBounds[idx1], pb.LeftBounds[idx2], dic, 100);
                                for (int p = 0; p < pth.Count; p++)
                                {
                                    if (!ps.ContainsKey(pb.Mesh.Vertices[pth[p]]))
                                    {
                                        ps.Add(pb.Mesh.Vertices[pth[p]], 0);
                                        path.Add(pb.Mesh.Vertices[pth[p]]);
                                    }
                                }
                                for (int j = idx2 + 1; j < pb.LeftBounds.Count; j++)
                                {
                                    if (!ps.ContainsKey(pb.LeftBounds[j]))
                                    {
                                        ps.Add(pb.LeftBounds[j], 0);
                                        path.Add(pb.LeftBounds[j]);
                                    }
                                }
                                pb.LeftBounds = path;
                            }
                        }
                    }
                }
            }
            #endregion
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// 判断牙齿之间是否接触
        /// </summary>
        /// <param name="point"></param>
        /// <param name="pos"></param>
        /// <param name="near"></param>
        /// <returns></returns>
        private bool Near(Point3D point, List<Point3D> pos, double near = 1)
        {
            // Returns true as soon as any point of pos lies strictly closer than near to point. An
            // empty list gives false.
            for (int i = 0; i < pos.Count; i++)
            {
                Point3D p = point;
                if (Math.Abs(pos[i].DistanceTo(p)) < near)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Maps a point back to a vertex number among the boundary indices. An exact coordinate
        /// match returns at once; otherwise the nearest boundary vertex is kept. An empty bound
        /// gives -1.
        /// </summary>
        private int GetIndex(Point3D point, ComputableMesh mesh, List<int> bound)
        {
            int indx = -1;
            double dis = double.MaxValue;
            for (int m = 0; m < bound.Count; m++)
            {
                Point3D bp = mesh.Vertices[bound[m]];
                if (bp.X == point.X && bp.Y == point.Y && bp.Z == point.Z)
                {
                    return bound[m];
                }
                else
                {
                    if (mesh.Vertices[bound[m]].DistanceTo(point) < dis)
                    {
                        indx = bound[m];
                        dis = mesh.Vertices[bound[m]].DistanceTo(point);
                    }
                }
            }
            return indx;
        }
        /// <summary>
        /// Runs the same search over all mesh vertices, skipping numbers that are keys of map.
        /// GetPath passes null, so there any vertex can be chosen.
        /// </summary>
        private int GetMeshIndex(Point3D point, ComputableMesh mesh, Dictionary<int, int> map = null)
        {
            int indx = -1;
            double dis = double.MaxValue;
            for (int m = 0; m < mesh.Vertices.Length; m++)
            {
                if (map == null || !map.ContainsKey(m))
                {
                    Point3D bp = mesh.Vertices[m];
                    // An exact coordinate match ends the scan early; otherwise the nearest vertex
                    // found so far is kept.
                    if (bp.X == point.X && bp.Y == point.Y && bp.Z == point.Z)
                    {
                        return m;
                    }
                    else
                    {
                        if (mesh.Vertices[m].DistanceTo(point) < dis)
                        {
                            indx = m;
                            dis = mesh.Vertices[m].DistanceTo(point);
                        }
                    }
                }
            }
            return indx;
        }

        /// <summary>
        /// Traces a vertex path back from endIdx to startIdx through the rings built by the
        /// breadth-first GetPath. At each ring it takes a neighbour of the last chosen vertex that
        /// lies in the next ring toward the start, preferring the one nearest the start point. It
        /// returns null when endIdx was not reached; the returned list runs from start to end.
        /// </summary>
        private List<int> GetMinPath_MinDis(ComputableMesh mesh, int startIdx, int endIdx, Dictionary<int, int> exist = null)
        {
            int step;
            Dictionary<int, int> path = GetPath(mesh, startIdx, endIdx, out step, exist);
            if (!path.ContainsKey(endIdx))
            {
                return null;
            }
            List<int> idxArr = new List<int>();
            idxArr.Add(endIdx);
            Vector3D vec = new Vector3D(mesh.Vertices[startIdx], mesh.Vertices[endIdx]);
            vec.Normalize();
            // GetPath leaves step one past the ring of endIdx, so step - 2 is the ring just before
            // it. For example, endIdx in ring 3 gives step 4; rings 2 and 1 are filled here, and
            // startIdx is ring 0. The loop over keys repeats the same neighbour scan for each
            // vertex of ring i, so the choice depends only on the neighbours of the last vertex
            // added.
            for (int i = step - 2; i > 0; i--)
            {
                double minVal = double.MaxValue;
                int indx = -1;
                foreach (int key in path.Keys)
                {
                    if (path[key] == i)
                    {
                        for (int j = 0; j < mesh.p2Points[idxArr[idxArr.Count - 1]].Count; j++)
                        {
                            var x = mesh.p2Points[idxArr[idxArr.Count - 1]][j];
                            if (path.ContainsKey(x) && path[x] == i)
                            {
                                if (exist == null || !exist.ContainsKey(x))
                                {
                                    double dis = mesh.Vertices[startIdx].DistanceTo(mesh.Vertices[x]);
                                    if (dis < minVal)
                                    {
                                        minVal = dis;
                                        indx = x;
                                    }
                                }
                            }
                        }
                    }
                }
                // A dead end, where no neighbour of the last vertex lies in the required ring,
                // makes the whole result null rather than a partial path.
                if (indx == -1)
                {
                    return null;
                }
                idxArr.Add(indx);
            }
            idxArr.Add(startIdx);
            idxArr.Reverse();
            return idxArr;
        }
        /// <summary>
        /// Walks the rings the same way, but each step picks the neighbour whose direction from the
        /// start point makes the smallest angle with the start-to-end line, so the path stays close
        /// to that line.
        /// </summary>
        private List<int> GetMinPath_MinAngle(ComputableMesh mesh, int startIdx, int endIdx, Dictionary<int, int> exist = null)
        {
            int step;
            Dictionary<int, int> path = GetPath(mesh, startIdx, endIdx, out step, exist);
            if (!path.ContainsKey(endIdx))
            {
                return null;
            }
            List<int> idxArr = new List<int>();
            idxArr.Add(endIdx);
            Vector3D orgVec = new Vector3D(mesh.Vertices[startIdx], mesh.Vertices[endIdx]);
            orgVec.Normalize();
            for (int i = step - 2; i > 0; i--)
            {
                double minVal = double.MaxValue;
                int indx = -1;
                foreach (int key in path.Keys)
                {
                    if (path[key] == i)
                    {
                        for (int j = 0; j < mesh.p2Points[idxArr[idxArr.Count - 1]].Count; j++)
                        {
                            var x = mesh.p2Points[idxArr[idxArr.Count - 1]][j];
                            if (path.ContainsKey(x) && path[x] == i)
                            {
                                if (exist == null || !exist.ContainsKey(x))
                                {
                                    Vector3D vec = new Vector3D(mesh.Vertices[startIdx], mesh.Vertices[x]);
                                    vec.Normalize();
                                    double ang = Vector3D.AngleBetween(orgVec, vec);
                                    if (ang < minVal)
                                    {
                                        minVal = ang;
                                        indx = x;
                                    }
                                }
                            }
                        }
                    }
                }
                idxArr.Add(indx);
            }
            idxArr.Add(startIdx);
            idxArr.Reverse();
            return idxArr;
        }
        /// <summary>
        /// Breadth-first search over mesh.p2Points from startIdx, giving each reached vertex its
        /// ring number, its edge count from the start. Vertices that are keys of exist are never
        /// entered. The search stops when endIdx is recorded or nothing new is reachable; on
        /// return, step is one more than the last ring processed.
        /// </summary>
        private Dictionary<int, int> GetPath(ComputableMesh mesh, int startIdx, int endIdx, out int step, Dictionary<int, int> exist = null)
        {
            List<int> arr = new List<int>();
            arr.Add(startIdx);
            Dictionary<int, int> path = new Dictionary<int, int>();
            step = 0;
            while (arr.Count != 0)
            {
                HashSet<int> updateds = new HashSet<int>();
                for (int i = 0; i < arr.Count; i++)
                {
                    if (!path.ContainsKey(arr[i]))
                    {
                        // An excluded vertex is skipped without being recorded, so it may be met
                        // again from a later ring and skipped again.
                        if (exist == null || !exist.ContainsKey(arr[i]))
                        {
                            path.Add(arr[i], step);
                        }
                        else
                        {
                            continue;
                        }

                    }
                    else { continue; }
                    if (arr[i] == endIdx)
                    {
                        // Emptying the next ring ends the while loop, so the rings beyond endIdx
                        // are never explored.
                        updateds = new HashSet<int>(); break;
                    }
                    for (int j = 0; j < mesh.p2Points[arr[i]].Count; j++)
                    {
                        if (!path.ContainsKey(mesh.p2Points[arr[i]][j]) && !updateds.Contains(mesh.p2Points[arr[i]][j]))
                        {
                            updateds.Add(mesh.p2Points[arr[i]][j]);
                        }
                    }
                }
                step++;
                arr = updateds.ToList();
            }
            return path;
        }
        /// <summary>
        /// Not a mesh search: it samples sampleCount points on the straight segment and snaps each to its
        /// nearest mesh vertex. It adds each new vertex to exist, which changes the caller's
        /// dictionary, and leaves out vertices already there.
        /// </summary>
        private List<int> GetPath(ComputableMesh mesh, Point3D start, Point3D end, Dictionary<int, int> exist, int sampleCount = 8)
        {
            // sampleCount must be at least 2. E.g. a 9.9-unit segment with 100 samples spaces them 0.1
            // apart.
            double dis = start.DistanceTo(end) / (sampleCount - 1);
            // The samples lie on the straight line between start and end. Each one is snapped to
            // its nearest mesh vertex, so the resulting chain may pass through inner vertices, not
            // only boundary ones.
            Vector3D vec = new Vector3D(start, end);
            vec.Normalize();
            List<int> pts = new List<int>();
            for (int i = 0; i < sampleCount; i++)
            {
                if (i != sampleCount - 1)
                {
                    Point3D t = start + vec * i * dis;
                    // Nearby samples can snap to the same vertex. A vertex is added only when it
                    // is not yet in exist, which also drops vertices that the caller put there
                    // beforehand.
                    int x = GetMeshIndex(t, mesh, null);
                    if (!exist.ContainsKey(x))
                    {
                        exist.Add(x, 0);
                        pts.Add(x);
                    }
                }
                else
                {
                    Point3D t = end;
                    int x = GetMeshIndex(t, mesh, null);
                    if (!exist.ContainsKey(x))
                    {
                        exist.Add(x, 0);
                        pts.Add(x);
                    }
                }
            }
            return pts;
        }
        /// <summary>
        /// Finds where a side list crosses a level set above its lowest point. The level's height
        /// is ratio times the mesh's full extent along the given axis's z. For example, an extent
        /// of 10 with ratio 0.4 puts the level 4 above the lowest bound point. It returns the
        /// positions j where bound[j] and bound[j + 1] lie on opposite sides, or null when fewer
        /// than two crossings are found.
        /// </summary>
        private List<int> BoundHight(ComputableMesh Mesh, LocalAxis OrgAxis, List<Point3D> bound, double ratio = 0.25)
        {
            double md = double.MinValue;
            double ml = double.MaxValue;
            // Measures signed distances to a plane through the axis origin with normal z. Only
            // their spread r is kept, so where the origin lies does not affect it.
            Plane pl = new Plane(OrgAxis.O, OrgAxis.zAxis);
            for (int i = 0; i < Mesh.Vertices.Length; i++)
            {
                double d = Mesh.Vertices[i].DistanceTo(pl);
                if (d >= md)
                {
                    md = d;
                }
                if (d <= ml)
                {
                    ml = d;
                }
            }
            double r = Math.Abs(md - ml);

            Point3D p = new Point3D(0, 0, 0);
            ml = double.MaxValue;
            // Finds the lowest point of the list along z, using the same signed distance.
            for (int i = 0; i < bound.Count; i++)
            {
                double d = bound[i].DistanceTo(pl);
                if (d <= ml)
                {
                    ml = d;
                    p = bound[i];
                }
            }
            pl = new Plane(p, OrgAxis.zAxis);
            // The level plane passes ratio times r above p along z and keeps the same normal.
            pl = new Plane(p + OrgAxis.zAxis * (r * ratio), OrgAxis.zAxis);
            List<int> indexs = new List<int>();
            // Only consecutive pairs are checked. The list is open, so its last point is not
            // paired with its first.
            for (int j = 0; j < bound.Count - 1; j++)
            {
                int x = j + 1;
                double l = pl.DistanceTo(bound[j]);
                double r2 = pl.DistanceTo(bound[x]);
                if (l * r2 < 0)
                {
                    indexs.Add(j);
                }
            }
            if (indexs.Count <= 1)
            {
                return null;
            }
            return indexs;
        }
        #endregion
    }
}
