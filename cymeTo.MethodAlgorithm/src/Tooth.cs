/*
 * Extends an Eyeshot mesh with per-tooth dental data: an integer position index taken from the
 * tooth number, a local axis frame, a lingual-to-labial direction, a clinical type, feature point
 * indices, an arch point, and an FA point with its tangent. The constructor takes the geometry of
 * a given mesh and derives the index and tongueToLip from the number and the x axis. Refresh
 * stores the FA point and computes FATangent. To do this, Tangent reads the mesh's BoundPoints by
 * reflection and builds a plane through the FA point parallel to the z axis. CalcSlicePoints then
 * walks the vertex adjacency breadth-first from one boundary vertex, collecting points where that
 * plane crosses the surface, and the cut points beside the FA point give the tangent. TransformBy
 * moves the frame and stored points along with the mesh, and Clone deep-copies geometry and
 * per-tooth state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace cymeTo.MethodAlgorithm
{
    public class Tooth : Mesh
    {
        /// <summary>
        /// Built in the constructor from the given origin and axes; Refresh passes its xAxis and
        /// zAxis to Tangent, and TransformBy moves it with the mesh.
        /// </summary>
        public LocalAxis axis;          // 牙面坐标系

        // 牙位号, ISO 3950:Universal Notation
        public string number;

        // 牙位号转换为整数 1-32, 1-16上牙，17-32下牙
        public int index;

        // 牙齿临床类型
        public ClinicalType clinicalType;

        // 当前牙齿是否可移动
        public bool isMovable;

        // 牙齿地标特征点Dictionary
        public Dictionary<string, int> featurePoints = new Dictionary<string, int>();//牙齿地标特征点索引，用来修改显示点点的颜色

        //舌指向唇的矢量，牙齿腭方向
        public Vector3D tongueToLip;

        //牙齿上颌牙弓的点（FA点和切缘中点的连线靠近cej位置的点），暂叫牙高点（special point）
        public Point3D archPoint;

        /// <summary>
        /// Starts as a real point rather than null, so the null checks in TransformBy and Clone act
        /// on it until Refresh replaces it.
        /// </summary>
        public Point3D FAPoint = new Point3D(); //牙齿FA点
        public Vector3D FATangent;  //FA点切向量

        /// <summary>
        /// One tolerance serves three checks: matching a cut point to the FA point, snapping line
        /// parameters to 0 or 1, and treating a vertex as lying on the slice plane.
        /// </summary>
        private double epslon = 1e-10;    //容差值

        /// <summary>
        /// A clinicalType string other than the four names handled below leaves the field at the
        /// enum's default value.
        /// </summary>
        public Tooth(string number, Mesh mesh, Point3D o, Vector3D xAxis, Vector3D yAxis, Vector3D zAxis, string clinicalType)
        {
            //根据ISO 3950，以牙弓中线为准，左右两侧排序，舌侧舌指向唇为正方向
            //上牙列: 右侧 1-8 左侧 9-16   下牙列：左侧17-24  右侧25-32

            this.number = number;
            // Numbers with a dot go through Helper.ConvertToothNum before conversion; other
            // strings are parsed directly, so a non-numeric string without a dot makes
            // Convert.ToInt32 throw FormatException.
            int toothIndex = number.Contains(".") ? Convert.ToInt32(MethodAlgorithm.Models.Helper.ConvertToothNum(number)) : Convert.ToInt32(number); // 整型牌位号，方便判断上下牙列
            this.index = toothIndex;
            // Examples: index 5 gives group 1, 12 gives 2, 20 gives 3, 30 gives 4; anything up to
            // 8, including 0, falls in group 1 and anything above 24 in group 4.
            int type = toothIndex <= 8 ? 1 : toothIndex <= 16 ? 2 : toothIndex <= 24 ? 3 : 4; // 右上牙组1|左上牙组2|左下牙组3|右下牙组4

            //xAxis方向为: 右牙列，舌指向唇；左牙列，唇指向舌(由外至内)
            this.tongueToLip = new Vector3D(xAxis.X, xAxis.Y, xAxis.Z);
            // Groups 1 and 3 store the negated x axis and groups 2 and 4 keep it as given;
            // tongueToLip is a fresh copy, so negating it leaves xAxis untouched for the LocalAxis
            // built below.
            if (type == 1 || type == 3)
            {
                //右侧，由唇 -> 舌
                this.tongueToLip *= -1;
            }

            this.Vertices = mesh.Vertices;

            this.Triangles = mesh.Triangles;

            // Runs after both vertices and triangles are assigned, because normals are computed
            // from them.
            this.UpdateNormals();

            // 是否可移动
            this.isMovable = true;

            // 牙齿局部坐标系
            this.axis = new LocalAxis(o, xAxis, yAxis, zAxis);

            // 临床状态
            if (clinicalType == "Absence")
                this.clinicalType = ClinicalType.Absence;
            else if (clinicalType == "Eruption")
                this.clinicalType = ClinicalType.Eruption;
            else if (clinicalType == "Normal")
                this.clinicalType = ClinicalType.Normal;
            else if (clinicalType == "Prosthesis")
                this.clinicalType = ClinicalType.Prosthesis;
        }

        //取几何中心
        private Point3D GetCentroid(Point3D[] Vertices)
        {
            // Every vertex is summed with equal weight and divided by the count, so dense regions
            // pull the centre toward them regardless of triangle area.
            Point3D center = new Point3D(0, 0, 0);
            foreach (Point3D v in Vertices)
            {
                center += v;
            }
            center /= Vertices.Length;
            return center;
        }

        public void SetArchPoint(Point3D p)
        {
            // Stores a copy, so later changes to p do not move archPoint, while TransformBy
            // transforms this copy in place.
            this.archPoint = new Point3D(p.X, p.Y, p.Z);
        }

        /**
        * @brief 计算切向量
        * 计算网格面片间接缝线e的切线向量
        * xAxis 方向为 舌 | 指向 唇
        * p 接触面FA点
        * zAxis 穿龈方向
        */
        private Vector3D Tangent(Mesh toothBase, ComputableMesh cmesh, Point3D p, Vector3D xAxis, Vector3D zAxis)
        {
            //计算边界点
            var value = toothBase.GetType().GetProperty("BoundPoints").GetValue(toothBase) as List<Point3D>;
            // The mesh's runtime type must expose a BoundPoints property; a null or empty value
            // leaves whatever bound cmesh already has.
            if (value != null && value.Count > 0)
            {
                cmesh.SetBound(value);
            }

            // Returning null here makes Refresh store a null FATangent, which TransformBy and
            // Clone both tolerate.
            if (cmesh.Bound == null || cmesh.Bound.Length == 0 || p == null) return null;

            Point3D center = new Point3D();
            for (int i = 0; i < cmesh.Bound.Length; i++)
                center += cmesh.Vertices[cmesh.Bound[i]];
            // The centre is the mean of the boundary vertices only, not of the whole mesh.
            center /= cmesh.Bound.Length;   //几何中心

            // With orthonormal axes, Cross(zAxis, xAxis) is the y direction, so this is the plane
            // through the boundary centre with normal zAxis.
            Plane plane = new Plane(center, xAxis, Vector3D.Cross(zAxis, xAxis));
            Vector3D vecAxis = new Vector3D(center, plane.PointAt(plane.Project(p)));
            // Picks xAxis or its negation, whichever points from the centre toward p's side; e.g.
            // if p projects 2 units along -x from the centre, the dot product is negative and
            // vecAxis becomes -xAxis.
            vecAxis = Vector3D.Dot(vecAxis, xAxis) > 0 ? xAxis : -1 * xAxis;

            //用来计算的平面(保证是和Z轴平行的切面)
            Plane sccPlane = new Plane(p, vecAxis, zAxis);
            // Same plane spanned by vecAxis and zAxis, but its origin is moved to the centre's
            // projection, so CalcSlicePoints' start search (angle to AxisX within 90°) only
            // accepts boundary vertices on p's side.
            sccPlane = new Plane(sccPlane.PointAt(sccPlane.Project(center)), vecAxis, zAxis);

            List<Point3D> sltPoints = CalcSlicePoints(toothBase, cmesh, sccPlane);
            // Snaps every cut point onto the plane so the exact coordinate match below is not
            // defeated by roundoff.
            for (int i = 0; i < sltPoints.Count; i++)
                sltPoints[i] = sccPlane.PointAt(sccPlane.Project(sltPoints[i]));   //确保是在平面上的点

            int idx = -1;
            //根据tangentPoint查找相应的点
            for (int i = 0; i < sltPoints.Count; i++)
            {
                // Matches only when a cut point equals p within 1e-10 on each coordinate, i.e.
                // when p itself was collected as a vertex or crossing on the cut.
                if (Math.Abs(sltPoints[i].X - p.X) < epslon && Math.Abs(sltPoints[i].Y - p.Y) < epslon && Math.Abs(sltPoints[i].Z - p.Z) < epslon)
                {
                    idx = i;
                    break;
                }
            }

            int startIdx = -1;
            int endIdx = -1;

            // Without a match, consecutive cut points form segments, and the first segment crossed
            // by a 20-unit line through p along xAxis supplies the two neighbours.
            if (idx == -1) //没有匹配上
            {
                //计算p点方向线
                List<Line> large = new List<Line>();
                for (int i = 0; i < sltPoints.Count - 1; i++)
                    large.Add(new Line(sltPoints[i], sltPoints[i + 1]));
                Line lp = new Line(p - 10 * xAxis, p + 10 * xAxis);

                Point3D interP;
                for (int i = 0; i < large.Count; i++)
                {
                    if (IsLineInter(large[i], lp, out interP, true))
                    {
                        startIdx = i;
                        endIdx = i + 1;
                        break;
                    }
                }
            }
            else
            {
                // With a match, the points before and after it on the cut are the neighbours; a
                // match at either end gets rejected by the range check below.
                startIdx = idx - 1;
                endIdx = idx + 1;
            }

            // 正在计算的点有问题，线延伸出去距离变长
            if (startIdx < 0 || endIdx >= sltPoints.Count) return null;

            //根据startIdx和endIdx计算切向量
            double delta = .001;
            Vector3D v_1 = new Vector3D(p, sltPoints[startIdx]);
            Vector3D v_2 = new Vector3D(p, sltPoints[endIdx]);
            v_1.Normalize();
            v_2.Normalize();
            Point3D t1 = p + v_1 * delta;
            Point3D t2 = p + v_2 * delta;
            // Stepping a unit distance toward each neighbour weighs both equally regardless of
            // their spacing; e.g. neighbours at p+(0,0,-1) and p+(0,0,2) give (0,0,0.002),
            // normalized to (0,0,1).
            Vector3D tangent = new Vector3D(t1, t2);
            // Orients the tangent so it never points against zAxis.
            if (Vector3D.Dot(tangent, zAxis) < 0)
            {
                tangent *= -1;
            }

            tangent.Normalize();
            return tangent;
        }

        /// <summary>
        /// 判断线和线是否相交
        /// </summary>
        /// <param name="line1">线条1</param>
        /// <param name="line2">线条2</param>
        /// <param name="interPoint">相交点</param>
        /// <param name="includeLine2EdgePoints">线条2的起终点是否计入相交范围中</param>
        /// <returns></returns>
        public bool IsLineInter(Line line1, Line line2, out Point3D interPoint, bool includeLine2EdgePoints = true)
        {
            // Stays null unless Intersect3DLines provides a point, and both branches below require
            // a non-null point.
            interPoint = null;
            Vector3D dir1 = new Vector3D(line1.StartPoint, line1.EndPoint);
            Vector3D dir2 = new Vector3D(line2.StartPoint, line2.EndPoint);

            //计算线条到线条两个参数(下面算法)
            Utility.Intersect3DLines(line1.StartPoint, dir1, line2.StartPoint, dir2, out double param1, out double param2, out interPoint);

            //由于计算不精确，加一个容错的判断，曲线上某个点的值在(-1e-10, 0)或(1, 1+1e-10)区间内都不进行相应的调整
            if (Math.Abs(param1) < epslon)
            {
                // Snapping lets a parameter such as -5e-11 count as exactly 0, inside the segment.
                param1 = 0;
            }
            else if (Math.Abs(param1 - 1) < epslon)
            {
                param1 = 1;
            }

            if (Math.Abs(param2) < epslon)
            {
                param2 = 0;
            }
            else if (Math.Abs(param2 - 1) < epslon)
            {
                param2 = 1;
            }

            // Here both segments include their endpoints; the other branch requires param2
            // strictly between 0 and 1 and an intersection point distinct from line2's ends.
            if (includeLine2EdgePoints)
            {
                if (param1 >= 0 && param1 <= 1 && param2 >= 0 && param2 <= 1 && interPoint != null)
                {
                    return true;
                }
            }
            else
            {
                // Line(line2.StartPoint, line2.EndPoint)算出的参数代表的是线条2里的比例
                // 需保证比例在(0,1)区间，并且交点(interPoint)不为line2的两个端点
                if (param1 >= 0 && param1 <= 1
                    && param2 > 0 && param2 < 1
                    && interPoint != null
                    && interPoint != line2.StartPoint
                    && interPoint != line2.EndPoint)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary> 用无穷长的切平面去切分 mesh 得到的由切面点组成的切痕拆分点 </summary>
        /// <param name="toothBase">目标网格</param>
        /// <param name="cmesh">目标网格的可计算网格</param>
        /// <param name="slicePlane">切平面, 用于切分 mesh</param>
        /// <returns>切痕点</returns>
        private List<Point3D> CalcSlicePoints(Mesh toothBase, ComputableMesh cmesh, Plane slicePlane)
        {
            // If no boundary vertex passes the angle test, start stays -1 and that value becomes
            // the BFS seed and the first cut point's index.
            int start = -1;
            double minDist = Double.MaxValue;

            List<Point3D> bound = toothBase.GetType().GetProperty("BoundPoints").GetValue(toothBase) as List<Point3D>;
            if (bound != null && bound.Count > 0)
            {
                cmesh.SetBound(bound);
            }

            // Among boundary vertices on the +AxisX side of the plane origin, the one with the
            // smallest absolute distance to the slice plane becomes the start.
            for (int i = 0; i < cmesh.Bound.Length; i++)
            {
                Vector3D dir = new Vector3D(slicePlane.Origin, cmesh.Vertices[cmesh.Bound[i]]);
                dir.Normalize();
                // 计算cutPlane与舌侧比例向量的夹角
                // 当cutPlane的AxisX或AxisY与比例向量trip同向并且中点cp距离齿冠最近时将其作为起始划分点
                double angle = Vector3D.AngleBetween(dir, slicePlane.AxisX);
                if (angle > Math.PI / 2) continue;

                double distance = Math.Abs(cmesh.Vertices[cmesh.Bound[i]].DistanceTo(slicePlane));
                if (minDist > distance)
                {
                    minDist = distance;
                    start = cmesh.Bound[i];//start为舌侧边界的起始点索引，具有相应的三维坐标值
                }
            }

            //接下来将对存在边界的牙齿网格mesh进行分割
            //BFS分层标记
            //从start开始找索引，相应的将x, y坐标值相同的点，还有x, z相同以及y, z相同的点
            List<int> curSeg = new List<int>() { start };
            Dictionary<int, int> record = new Dictionary<int, int>(); //将牙齿进行分层，主要是统计出来哪些面片是具有相同的x轴坐标值的点
            int level = 0;
            // Breadth-first walk over the p2Points adjacency: record maps each reached vertex to
            // its hop count from start. E.g. start with two neighbours and nothing beyond gives
            // start at 0, the neighbours at 1, and level ends at 2.
            while (curSeg.Count != 0)
            {
                HashSet<int> nextSeg = new HashSet<int>();
                for (int i = 0; i < curSeg.Count; i++)
                {
                    if (!record.ContainsKey(curSeg[i]))
                    {
                        record.Add(curSeg[i], level);
                        for (int j = 0; j < cmesh.p2Points[curSeg[i]].Count; j++)
                        {
                            if (!record.ContainsKey(cmesh.p2Points[curSeg[i]][j]) && !nextSeg.Contains(cmesh.p2Points[curSeg[i]][j]))
                            {
                                nextSeg.Add(cmesh.p2Points[curSeg[i]][j]);
                            }
                        }
                    }
                }
                level += 1;
                curSeg = nextSeg.ToList();
            }

            // Plane through the slice origin with normal AxisX; vertices with negative signed
            // distance to it lie behind the origin and are skipped below.
            Plane palne = new Plane(slicePlane.Origin, slicePlane.AxisX);


            List<Point3D> slicePoints = new List<Point3D>();
            // The cut begins at the start boundary vertex, and later points follow in BFS layer
            // order, which Tangent relies on when treating consecutive entries as neighbours.
            slicePoints.Add(cmesh.Vertices[start]);

            //将点排序，因为row作为key存储在字典中,并且所有的key被自动排序。
            //当BFS算法被分为多层的情况下，对每层进行分析，处理
            for (int i = 1; i < level; i++)
            {
                // Each layer from 1 upward adds at most one edge crossing, since the scan of a
                // layer stops after its first crossing; vertices lying on the plane are added
                // without stopping it.
                int startIdx = -1;

                // Lingual Side
                foreach (int key in record.Keys)
                {
                    if (record[key] != i)
                    {
                        continue;
                    }
                    // Signed distance: vertices at 1.5 or farther on the positive side are
                    // skipped, while negative distances always pass this test.
                    double dist = cmesh.Vertices[key].DistanceTo(slicePlane);
                    // 无穷长的切平面离该点超过1.5时跳过该点
                    if (dist >= 1.5) continue;

                    // 当拆分后的某个三角形面片顶点跑到了新坐标系Y轴后, 说明这个三角形面片已经不属于LabiaOrLingual当前侧了
                    if (cmesh.Vertices[key].DistanceTo(palne) < 0)
                    {
                        continue;
                    }

                    // 小于0的一侧利用切平面得到边界切点
                    if (Math.Abs(dist) <= epslon)
                    {
                        slicePoints.Add(cmesh.Vertices[key]);
                    }

                    // Looks for a neighbour in the same layer on the opposite side of the plane;
                    // e.g. dist 0.4 and toPlane -0.2 multiply to -0.08, so the edge crosses and
                    // its intersection with the plane is added.
                    for (int j = 0; j < cmesh.p2Points[key].Count; j++)
                    {
                        int idx = cmesh.p2Points[key][j];
                        if (record.ContainsKey(idx) && record[idx] == i)
                        {
                            if (cmesh.Vertices[idx].DistanceTo(palne) < 0) continue;

                            double toPlane = cmesh.Vertices[idx].DistanceTo(slicePlane);
                            if (Math.Abs(toPlane) <= epslon)  // 当表面顶点为0时，加入详细划分点集
                            {
                                slicePoints.Add(cmesh.Vertices[idx]);
                                // This break leaves only the neighbour loop; startIdx stays unset,
                                // so the layer scan continues.
                                break;
                            }
                            else if (dist * toPlane < 0)
                            {
                                startIdx = key;
                                //当dist > 0, toPlane < 0
                                //当dist < 0, toPlane > 0
                                Point3D interPoint;
                                Utility.LinePlaneIntersection(cmesh.Vertices[startIdx], cmesh.Vertices[idx], slicePlane.Equation, out interPoint);
                                if (interPoint != null)
                                {
                                    slicePoints.Add(interPoint);
                                    break;
                                }
                            }
                        }
                    }

                    if (startIdx != -1) break;
                }
            }
            return slicePoints;
        }

        public void Refresh(Point3D point, Mesh mesh)
        {
            this.FAPoint = point;
            // A new ComputableMesh is built on every call, and the tooth's current axis is used,
            // so any transform should be applied before refreshing.
            this.FATangent = Tangent(mesh, new ComputableMesh(mesh), point, axis.xAxis, axis.zAxis);
        }

        public override void TransformBy(Transformation transform)
        {
            if (this.FAPoint != null)
            {
                // Replaces FAPoint with a copy before transforming, so a point handed in through
                // Refresh is not moved in place for the caller.
                this.FAPoint = new Point3D(this.FAPoint.X, this.FAPoint.Y, this.FAPoint.Z);
            }
            base.TransformBy(transform);
            // The frame, direction, arch point, FA point and tangent are transformed with the mesh
            // so they stay consistent with the moved vertices.
            this.axis.TransformBy(transform);
            if (this.tongueToLip != null)
            {
                this.tongueToLip.TransformBy(transform);
            }

            if (this.archPoint != null)
            {
                this.archPoint.TransformBy(transform); 
            }

            if (this.FAPoint != null)
            {
                this.FAPoint.TransformBy(transform);
            }

            if (this.FATangent != null)
            {
                this.FATangent.TransformBy(transform);
            }
        }

        public int Point2Index(Point3D p)
        {
            if (p == null)
            {
                throw new ArgumentNullException("The feature point can not be null");
            }

            // A linear scan returning the nearest vertex; on ties the first one wins, and an empty
            // vertex array returns -1.
            int index = -1;
            double min = Double.MaxValue;
            for (int i = 0; i < this.Vertices.Length; i++)
            {
                if (this.Vertices[i].DistanceTo(p) < min)
                {
                    min = this.Vertices[i].DistanceTo(p);
                    index = i;
                }
            }
            return index;
        }

        public override object Clone()
        {
            // List类型属于引用复制类型
            Mesh clone;
          
            // Vertices and triangles are copied element by element into a new Mesh, so the clone
            // shares no geometry arrays with this tooth.
            List<Point3D> pts = new List<Point3D>();
            for (int i = 0; i < this.Vertices.Length; i++)
                pts.Add(new Point3D(this.Vertices[i].X, this.Vertices[i].Y, this.Vertices[i].Z));

            List<IndexTriangle> faces = new List<IndexTriangle>();
            for (int i = 0; i < this.Triangles.Length; i++)
                faces.Add(new IndexTriangle(this.Triangles[i].V1, this.Triangles[i].V2,
                this.Triangles[i].V3));

            clone = new Mesh(pts, faces);

            // Converts the enum back to the string form the constructor parses, so the clone keeps
            // the same clinical type.
            string clinicalType = "";
            switch (this.clinicalType)
            {
                case ClinicalType.Absence:
                    clinicalType = "Absence";
                    break;
                case ClinicalType.Eruption:
                    clinicalType = "Eruption";
                    break;
                case ClinicalType.Normal:
                    clinicalType = "Normal";
                    break;
                case ClinicalType.Prosthesis:
                    clinicalType = "Prosthesis";
                    break;
            }
            Point3D o = new Point3D(axis.O.X, axis.O.Y, axis.O.Z);
            Vector3D xAxis = new Vector3D(axis.xAxis.X, axis.xAxis.Y, axis.xAxis.Z);
            Vector3D yAxis = new Vector3D(axis.yAxis.X, axis.yAxis.Y, axis.yAxis.Z);
            Vector3D zAxis = new Vector3D(axis.zAxis.X, axis.zAxis.Y, axis.zAxis.Z);

            // The constructor resets isMovable to true and featurePoints to empty. These, FAPoint and
            // FATangent are copied from this tooth afterwards.
            Tooth tooth = new Tooth(this.number, clone, o, xAxis, yAxis, zAxis, clinicalType);
            tooth.isMovable = this.isMovable;
            // The dictionary copy holds string keys and int values, so later edits to either
            // tooth's feature points do not affect the other.
            tooth.featurePoints = this.featurePoints != null ? new Dictionary<string, int>(this.featurePoints) : null;
            tooth.FAPoint = this.FAPoint != null ? new Point3D(this.FAPoint.X, this.FAPoint.Y, this.FAPoint.Z) : null;
            tooth.FATangent = this.FATangent != null ? new Vector3D(this.FATangent.X, this.FATangent.Y, this.FATangent.Z) : null;
            // Overrides the value the constructor just derived, so the clone keeps this tooth's
            // current direction, including any transforms applied since construction.
            tooth.tongueToLip = new Vector3D(this.tongueToLip.X, this.tongueToLip.Y, this.tongueToLip.Z);
            tooth.archPoint = this.archPoint != null ? new Point3D(this.archPoint.X, this.archPoint.Y, this.archPoint.Z) : null;
            return tooth;
        }
    }
}
