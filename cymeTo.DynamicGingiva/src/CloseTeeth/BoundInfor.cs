/*
 * Builds an ordered ring of boundary vertex indices for one tooth mesh, plus the centroids of the
 * mesh and of the ring. The constructor copies the tooth into a ComputableMesh and may reshape the
 * supplied boundary with UpdataBound1. A non-empty Mesh.Bound then overrides that result before
 * Bounds and BoundCenter are filled. Reshaping cuts the ring with a plane offset along
 * OrgAxis.zAxis and keeps the runs on the non-positive side. Each run on the positive side is
 * replaced by a fewest-edge mesh path, layered by GetPath and walked back by GetMinPath_MinDis or
 * GetMinPath_MinAngle. ClosedBound and SiftBound bridge gaps and drop corner vertices, while an
 * exclusion dictionary keeps the paths off vertices already used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;

using cyleLio.Core.Model;

using cymeTo.MethodAlgorithm;
namespace cymeTo.DynamicGingiva.CloseTeeth
{
    using ComputableMesh = cymeTo.MethodAlgorithm.ComputableMesh;

    /// <summary>
    ///Compute some boundingInfo.
    /// </summary>
    public class BoundInfor
    {
        public System.Collections.Generic.List<Point3D> FrontBounds { get; set; }
        public System.Collections.Generic.List<Point3D> BackBounds { get; set; }
        public List<Point3D> LeftBounds { get; set; }
        public System.Collections.Generic.List<Point3D> RightBounds { get; set; }
        public System.Collections.Generic.List<Point3D> FrontMidPoints { get; set; }
        public System.Collections.Generic.List<Point3D> BackMidPoints { get; set; }
        /// <summary>
        /// Positions of the BoundIdex vertices in the same order, filled once by the constructor.
        /// </summary>
        public System.Collections.Generic.List<Point3D> Bounds { get; set; }
        public Point3D FrontPt { get; set; }
        public Point3D BackPt { get; set; }
        public ComputableMesh Mesh { get; set; }
        public LocalAxis OrgAxis { get; set; }
        /// <summary>
        /// Average of every mesh vertex, not only of the boundary.
        /// </summary>
        public Point3D Center { get; set; }
        public Point3D BoundCenter { get; set; }
        public LocalAxis Axis { get; set; }
        /// <summary>
        /// Final ring as indices into Mesh.Vertices; Bounds and BoundCenter are derived from it
        /// once, so they go stale if this list is changed afterwards.
        /// </summary>
        public List<int> BoundIdex { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tooth">牙齿模型</param>
        /// <param name="bound">边界点</param>
        /// <param name="Updata">是否对边界点进行二次筛选</param>
        /// <param name="height">筛选标准：点到中冠垂面的距离占牙齿模型长（Z）度百分比</param>
        public BoundInfor(ToothBase tooth, List<int> bound, bool Updata = true, double height = 0.5)
        {
            // The mesh comes first because every later step indexes its Vertices, p2Points and
            // p2Tri with the integers in bound, which must therefore be valid vertex indices of
            // this tooth.
            this.Mesh = new ComputableMesh(tooth.Vertices.ToList(), tooth.Triangles.ToList());
            // Only O, xAxis and zAxis of this frame are read below; they fix the reference plane,
            // the side split and the cutting direction.
            this.OrgAxis = new LocalAxis(tooth.Position, tooth.BuccalVector, tooth.DistalVector, tooth.ExtrusionVector);

            this.Center = new Point3D();
            for (int i = 0; i < this.Mesh.Vertices.Length; i++)
            {
                this.Center += this.Mesh.Vertices[i];
            }
            this.Center /= this.Mesh.Vertices.Length;
            if (Updata)
            {
                // height becomes the fraction of the mesh extent by which the cutting plane is
                // shifted along zAxis; an extent of 10 with height 0.5 puts it 5 units from the
                // ring's projected centroid.
                this.BoundIdex = this.UpdataBound1(this.Mesh, this.OrgAxis, bound,height);
            }
            else
            {
                this.BoundIdex = bound;
            }

            // A non-empty Mesh.Bound replaces whatever was chosen above, filtered or not, so bound
            // and Updata only matter when the mesh reports no boundary of its own.
            if (this.Mesh.Bound.Length != 0)
            {
                this.BoundIdex = this.Mesh.Bound.ToList();
            }
            
            this.BoundCenter = new Point3D();
            List<Point3D> bounds = new List<Point3D>();
            for (int i = 0; i < this.BoundIdex.Count; i++)
            {
                bounds.Add(this.Mesh.Vertices[this.BoundIdex[i]]);
                this.BoundCenter += this.Mesh.Vertices[this.BoundIdex[i]];
            }
            this.Bounds = bounds;
            this.BoundCenter /= this.BoundIdex.Count;
        }
        //筛选边界点
        private List<int> UpdataBound(ComputableMesh Mesh, LocalAxis OrgAxis, List<int> bound, double ratio = 0.25)
        {
            //筛选边界点-------------------------------------------------------
            //From Mesh Points Use m_OrgPlane to determine max and minimum point
            //compute the distance between Max and Min Point.
            double maxDis = double.MinValue;
            // len, the gap between the largest and smallest vertex distance to orgPlane, is the
            // mesh extent that scales the cutting-plane offset.
            double minDis = double.MaxValue;
            Plane orgPlane = new Plane(OrgAxis.O, OrgAxis.zAxis);
            for (int i = 0; i < Mesh.Vertices.Length; i++)
            {
                double dis = Mesh.Vertices[i].DistanceTo(orgPlane);
                if (dis >= maxDis)
                {
                    maxDis = dis;
                }
                if (dis <= minDis)
                {
                    minDis = dis;
                }
            }

            double len = Math.Abs(maxDis - minDis);

            //Use boundary points to determine which points need to be removed.
            Point3D point3D = new Point3D(0, 0, 0);
            // minDis is reused to find the boundary vertex nearest orgPlane; because of <=, a
            // later tie wins.
            minDis = double.MaxValue;
            for (int i = 0; i < bound.Count; i++)
            {
                double dis = Mesh.Vertices[bound[i]].DistanceTo(orgPlane);
                if (dis <= minDis)
                {
                    minDis = dis;
                    point3D = Mesh.Vertices[bound[i]];
                }
            }
            // The cutting plane is parallel to orgPlane and shifted from that nearest vertex by
            // len * ratio along zAxis; len 8 and ratio 0.25 give an offset of 2.
            Plane m_Plane = new Plane(point3D + OrgAxis.zAxis * len * ratio, OrgAxis.zAxis);
            List<int> d = new List<int>();
            Dictionary<int, int> exit = new Dictionary<int, int>();
            bool isFirstAngIn = false;
            List<int> change = new List<int>();
            // The ring is walked cyclically, with the last vertex paired with the first. change
            // collects each i where bound[i] and its successor lie strictly on opposite sides; a
            // vertex exactly on the plane gives a zero product and never counts as a crossing.
            for (int i = 0; i < bound.Count; i++)
            {
                int iAddOneIdx = (i + 1 > bound.Count - 1) ? 0 : i + 1;
                double distanceCur2 = m_Plane.DistanceTo(Mesh.Vertices[bound[i]]);
                double distanceNext2 = m_Plane.DistanceTo(Mesh.Vertices[bound[iAddOneIdx]]);
                if (distanceCur2 <= 0)
                {
                    // Dictionary.Add throws on a repeated key, so bound must not list a vertex
                    // twice.
                    exit.Add(bound[i], 0);
                }
                if ((i == 0) && (distanceCur2 > 0))
                {
                    isFirstAngIn = true;
                }
                else if ((distanceCur2 * distanceNext2 < 0))
                {
                    change.Add(i);
                }
            }

            // With zero or one crossing there are no runs to pair, so the input list itself is
            // returned.
            if (change.Count <= 1)
            {
                return bound;
            }
            List<int> indexs = new List<int>();
            // indexs is ordered so each even pair (indexs[i], indexs[i+1]) spans a positive-side
            // run and each odd pair a non-positive run. With change = [2, 7, 12, 15] and bound[0]
            // positive, indexs = [7, 12, 15, 2]: (7,12) and (15,2) are positive runs, while
            // (12,15) and (2,7) are kept.
            if (isFirstAngIn == true)
            {
                for (int i = 1; i < change.Count; i++)
                {
                    indexs.Add(change[i]);
                }
                indexs.Add(change[0]);
            }
            else
            {
                indexs = change;
            }

            // exit is rebuilt, so only the kept runs of odd pairs are excluded and the paths
            // cannot cross them.
            exit = new Dictionary<int, int>();
            for (int i = 0; i < indexs.Count; i++)
            {
                int first = i;
                int second = (i + 1 > indexs.Count - 1) ? 0 : i + 1;
                int nexstart1II = indexs[first];
                int nexstart2II = indexs[second];
                // An odd pair marks bound[start + 1] through bound[end - 2], leaving the vertices
                // at the crossings free for the connecting paths. When start > end the run wraps;
                // the pair (18, 3) in a ring of 20 marks indices 19, 0 and 1.
                if (i % 2 == 1)//parity
                {
                    if (nexstart1II > nexstart2II)
                    {
                        for (int j = nexstart1II + 1; j < bound.Count; j++)
                        {
                            if (!exit.ContainsKey(bound[j]))
                            {
                                exit.Add(bound[j], 0);
                            }
                        }
                        for (int j = 0; j < nexstart2II - 1; j++)
                        {
                            if (!exit.ContainsKey(bound[j]))
                            {
                                exit.Add(bound[j], 0);
                            }
                        }
                    }
                    else
                    {
                        for (int j = nexstart1II + 1; j < (nexstart2II - 1); j++)
                        {
                            if (!exit.ContainsKey(bound[j]))
                            {
                                exit.Add(bound[j], 0);
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < indexs.Count; i++)
            {
                int first = i;
                int second = (i + 1 > indexs.Count - 1) ? 0 : i + 1;
                int nexstart1II = indexs[first];
                int nexstart2II = indexs[second];

                // Even pairs become min-angle mesh paths that avoid exit. Each added vertex joins
                // exit, so later paths cannot reuse it. Odd pairs copy into d the same runs the
                // previous loop marked.
                if (i % 2 == 0)//parity
                {
                    List<int> m_Index = GetMinPath_MinAngle(Mesh, bound[nexstart1II], bound[nexstart2II], exit);
                    // A null path, meaning the end is unreachable without crossing exit, leaves
                    // that run out of d.
                    if (m_Index != null)
                    {
                        m_Index = this.SiftBound(Mesh, m_Index);
                        for (int j = 0; j < m_Index.Count; j++)
                        {
                            if (!exit.ContainsKey(m_Index[j]))
                            {
                                exit.Add(m_Index[j], 0);
                                d.Add(m_Index[j]);
                            }
                        }
                    }
                }
                else if (nexstart1II > nexstart2II)
                {
                    for (int j = nexstart1II + 1; j < bound.Count; j++)
                    {
                        d.Add(bound[j]);
                    }
                    for (int j = 0; j < nexstart2II - 1; j++)
                    {
                        d.Add(bound[j]);
                    }
                }
                else
                {
                    for (int j = nexstart1II + 1; j < (nexstart2II - 1); j++)
                    {
                        d.Add(bound[j]);
                    }
                }
            }

            // d is bridged wherever consecutive entries are not mesh neighbours, then sifted once
            // more as a whole.
            d = this.ClosedBound(Mesh, d);

            d = this.SiftBound(Mesh, d);
            return d;
        }
        /// <summary>
        /// Uses the same cutting scheme as UpdataBound, with three differences. The plane is offset
        /// from the ring's projected centroid, paths use GetMinPath_MinDis, and two low side points
        /// decide whether the first positive run is forced through the lower one. The result is
        /// closed but not sifted as a whole.
        /// </summary>
        private List<int> UpdataBound1(ComputableMesh Mesh, LocalAxis OrgAxis, List<int> bound, double ratio = 0.25)
        {
            //筛选边界点-------------------------------------------------------

            //From Mesh Points Use m_OrgPlane to determine max and minimum point
            //compute the distance between Max and Min Point.
            double maxDis = double.MinValue;
            double minDis = double.MaxValue;
            Plane orgPlane = new Plane(OrgAxis.O, OrgAxis.zAxis);
            for (int i = 0; i < Mesh.Vertices.Length; i++)
            {
                double dis = Mesh.Vertices[i].DistanceTo(orgPlane);
                if (dis >= maxDis)
                {
                    maxDis = dis;
                }
                if (dis <= minDis)
                {
                    minDis = dis;
                }
            }
            double len = Math.Abs(maxDis - minDis);

            //获取离视图平面最近的点
            Point3D point = new Point3D(0, 0, 0);
            minDis = double.MaxValue;
            for (int i = 0; i < bound.Count; i++)
            {
                double dis = Mesh.Vertices[bound[i]].DistanceTo(orgPlane);
                if (dis <= minDis)
                {
                    minDis = dis;
                    point = Mesh.Vertices[bound[i]];
                }
            }
            // orgPlane is moved through the boundary vertex nearest the original plane, and the
            // ring's vertex average is projected onto it.
            orgPlane = new Plane(point, OrgAxis.zAxis);

            Point3D midPoint = new Point3D(0, 0, 0);
            for (int i = 0; i < bound.Count; i++)
            {
                midPoint += Mesh.Vertices[bound[i]];
            }
            midPoint /= bound.Count;
            midPoint = orgPlane.PointAt(orgPlane.Project(midPoint));

            // m_Plane spans OrgAxis.xAxis and zAxis through midPoint, so Project yields X along
            // xAxis and Y along zAxis.
            Plane m_Plane = new Plane(midPoint, OrgAxis.xAxis, OrgAxis.zAxis);
            List<int> d = new List<int>();

            ////////////////////////寻找两个端点////////////////////////
            double left = double.MaxValue;
            double right = double.MaxValue;
            double maxAbove = double.MinValue;
            int leftIndex = -1;
            int rightIndex = -1;
            // leftIndex is the positive-X vertex with the smallest Y. If no vertex has positive X
            // it stays -1 and indexing bound with it throws, so the ring must reach that side.
            for (int i = 0; i < bound.Count; i++)
            {
                Point2D point2D = m_Plane.Project(Mesh.Vertices[bound[i]]);
                if (point2D.X > 0)
                {
                    if (left > point2D.Y)
                    {
                        leftIndex = i;
                        left = point2D.Y;
                    }
                }
            }
            // rightIndex is the lowest negative-X vertex whose direction from midPoint, flattened
            // onto the plane with normal zAxis, points away from the left point (negative dot
            // product).
            for (int i = 0; i < bound.Count; i++)
            {
                Point2D point2D = m_Plane.Project(Mesh.Vertices[bound[i]]);
                Plane plane = new Plane(midPoint, OrgAxis.zAxis);
                Point3D point3D = plane.PointAt(plane.Project(Mesh.Vertices[bound[i]]));
                Point3D point3D2 = plane.PointAt(plane.Project(Mesh.Vertices[bound[leftIndex]]));
                if (point2D.X < 0 && Vector3D.Dot(new Vector3D(midPoint, point3D), new Vector3D(midPoint, point3D2)) < 0)
                {
                    if (right > point2D.Y)
                    {
                        rightIndex = i;
                        right = point2D.Y;
                    }
                }
                if (maxAbove < point2D.Y)
                {
                    maxAbove = point2D.Y;
                }
            }

            // The offset starts at midPoint: len 10 and ratio 0.5 give a plane 5 units from it
            // along zAxis.
            orgPlane = new Plane(midPoint + OrgAxis.zAxis * (len * ratio), OrgAxis.zAxis);
            Dictionary<int, int> exist = new Dictionary<int, int>();
            bool isFirstAngIn = false;
            List<int> change = new List<int>();
            for (int i = 0; i < bound.Count; i++)
            {
                int iAddOneIdx = (i + 1 > bound.Count - 1) ? 0 : i + 1;
                double distanceCur2 = orgPlane.DistanceTo(Mesh.Vertices[bound[i]]);
                double distanceNext2 = orgPlane.DistanceTo(Mesh.Vertices[bound[iAddOneIdx]]);
                if (distanceCur2 <= 0)
                {
                    // The same no-duplicates precondition on bound applies here.
                    exist.Add(bound[i], 0);
                }
                if ((i == 0) && (distanceCur2 > 0))
                {
                    isFirstAngIn = true;
                }
                else if ((distanceCur2 * distanceNext2 < 0))
                {
                    change.Add(i);
                }
            }
            if (change.Count <= 1)
            {
                return bound;
            }
            List<int> indexs = new List<int>();
            if (isFirstAngIn == true)
            {
                for (int i = 1; i < change.Count; i++)
                {
                    indexs.Add(change[i]);
                }
                indexs.Add(change[0]);
            }
            else
            {
                indexs = change;
            }
            exist = new Dictionary<int, int>();
            for (int i = 0; i < indexs.Count; i++)
            {
                int first = i;
                int second = (i + 1 > indexs.Count - 1) ? 0 : i + 1;
                int start = indexs[first];
                int end = indexs[second];
                if (i % 2 == 1)//parity
                {
                    if (start > end)
                    {
                        for (int j = start + 1; j < bound.Count; j++)
                        {
                            if (!exist.ContainsKey(bound[j]))
                            {
                                exist.Add(bound[j], 0);
                            }
                        }
                        for (int j = 0; j < end - 1; j++)
                        {
                            if (!exist.ContainsKey(bound[j]))
                            {
                                exist.Add(bound[j], 0);
                            }
                        }
                    }
                    else
                    {
                        for (int j = start + 1; j < (end - 1); j++)
                        {
                            if (!exist.ContainsKey(bound[j]))
                            {
                                exist.Add(bound[j], 0);
                            }
                        }
                    }
                }
            }
            // When both side points already lie in kept runs, the pairs are handled as in
            // UpdataBound. rightIndex must have been found, since -1 would throw here.
            if (exist.ContainsKey(bound[leftIndex]) && exist.ContainsKey(bound[rightIndex]))
            {
                for (int i = 0; i < indexs.Count; i++)
                {
                    int first = i;
                    int second = (i + 1 > indexs.Count - 1) ? 0 : i + 1;
                    int start = indexs[first];
                    int end = indexs[second];

                    if (i % 2 == 0)//parity
                    {
                        List<int> m_Index = GetMinPath_MinDis(Mesh, bound[start], bound[end], exist);
                        if (m_Index != null)
                        {
                            m_Index = this.SiftBound(Mesh, m_Index);
                            for (int j = 0; j < m_Index.Count; j++)
                            {
                                if (!exist.ContainsKey(m_Index[j]))
                                {
                                    exist.Add(m_Index[j], 0);
                                    d.Add(m_Index[j]);
                                }
                            }
                        }
                    }
                    else if (start > end)
                    {
                        for (int j = start + 1; j < bound.Count; j++)
                        {
                            d.Add(bound[j]);
                        }
                        for (int j = 0; j < end - 1; j++)
                        {
                            d.Add(bound[j]);
                        }
                    }
                    else
                    {
                        for (int j = start + 1; j < (end - 1); j++)
                        {
                            d.Add(bound[j]);
                        }
                    }
                }
            }
            else
            {
                // Otherwise the lower side point (smaller Y) is inserted twice after the first
                // crossing. indexs [7, 12, 15, 2] with index 10 becomes [7, 10, 10, 12, 15, 2]:
                // (7,10) and (10,12) become paths, the odd pair (10,10) adds nothing, and later
                // pairs keep their parity. exist still holds the kept runs of the original
                // pairing.
                int index =  left > right? leftIndex: rightIndex;
                indexs.InsertRange(1, new List<int> { index, index });

                for (int i = 0; i < indexs.Count; i++)
                {
                    int first = i;
                    int second = (i + 1 > indexs.Count - 1) ? 0 : i + 1;
                    int start = indexs[first];
                    int end = indexs[second];
                    if (i % 2 == 0)//parity
                    {
                        List<int> m_Index = GetMinPath_MinDis(Mesh, bound[start], bound[end], exist);
                        if (m_Index != null)
                        {
                            m_Index = this.SiftBound(Mesh, m_Index);
                            for (int j = 0; j < m_Index.Count; j++)
                            {
                                if (!exist.ContainsKey(m_Index[j]))
                                {
                                    exist.Add(m_Index[j], 0);
                                    d.Add(m_Index[j]);
                                }
                            }
                        }
                    }
                    else if (start > end)
                    {
                        for (int j = start + 1; j < bound.Count; j++)
                        {
                            d.Add(bound[j]);
                        }
                        for (int j = 0; j < end - 1; j++)
                        {
                            d.Add(bound[j]);
                        }
                    }
                    else
                    {
                        for (int j = start + 1; j < (end - 1); j++)
                        {
                            d.Add(bound[j]);
                        }
                    }
                }
            }
            d = this.ClosedBound(Mesh, d);
            return d;
        }
        /// <summary>
        /// For each consecutive pair, including last to first, that shares no mesh edge, this
        /// inserts the interior of a min-angle path avoiding every vertex already in the ring. A
        /// ring a, d with path a-b-c-d yields a, b, c, then d on d's own turn. Path vertices
        /// already present are skipped, and the final one is left out because it is the next entry.
        /// Null or up to two entries are returned unchanged.
        /// </summary>
        private List<int> ClosedBound(ComputableMesh cmesh, List<int> bound)
        {
            if (bound == null || bound.Count <= 2)
            {
                return bound;
            }

            List<int> newBound = new List<int>();
            Dictionary<int, int> bP = new Dictionary<int, int>();
            for (int i = 0; i < bound.Count; i++)
            {
                if (!bP.ContainsKey(bound[i]))
                {
                    bP.Add(bound[i], 0);
                }
            }

            for (int i = 0; i < bound.Count; i++)
            {
                newBound.Add(bound[i]);
                bool isSearch = true;
                List<int> p2p = cmesh.p2Points[bound[i]];

                int pNext = (i + 1 > bound.Count - 1) ? 0 : i + 1;
                for (int j = 0; j < cmesh.p2Points[bound[i]].Count; j++)
                {
                    if (cmesh.p2Points[bound[i]][j] == bound[pNext])
                    {
                        isSearch = false;
                        break;
                    }
                }
                if (isSearch)
                {
                    // bP is both the search's exclusion set and the duplicate guard; GetPath still
                    // admits the two endpoints although both are in bP.
                    var idxs = GetMinPath_MinAngle(cmesh, bound[i], bound[pNext], bP);
                    if (idxs != null)
                    {
                        for (int j = 0; j < idxs.Count - 1; j++)
                        {
                            if (!bP.ContainsKey(idxs[j]))
                            {
                                bP.Add(idxs[j], 0);
                                newBound.Add(idxs[j]);
                            }
                        }
                    }
                }
            }
            return newBound;
        }
        /// <summary>
        /// Repeatedly removes an interior vertex that forms a mesh triangle with its previous and
        /// next entries, a corner the ring could cut across. Each pass collects entries from index
        /// 1, so the first entry is dropped every pass, and a pass that removes nothing also omits
        /// the last. [a, b, c, d, e] with triangle (b, c, d) gives [b, d, e], then [d] if no corner
        /// remains. One or two entries give an empty list.
        /// </summary>
        private List<int> SiftBound(ComputableMesh cmesh, List<int> bound)
        {
            bool isEffe = true;
            List<int> newBound = new List<int>();
            while (bound.Count > 0)
            {
                newBound = new List<int>();
                isEffe = true;
                for (int i = 1; i < bound.Count - 1; i++)
                {
                    int pLastIdx = (i - 1 < 0) ? bound.Count - 1 : i - 1;
                    int pNextIdx = (i + 1 > bound.Count - 1) ? 0 : i + 1;
                    var tris = cmesh.p2Tri[bound[i]];
                    for (int j = 0; j < tris.Count; j++)
                    {
                        Dictionary<int, int> dic = new Dictionary<int, int>();
                        dic.Add(tris[j].V1, 0);
                        dic.Add(tris[j].V2, 0);
                        dic.Add(tris[j].V3, 0);
                        if (dic.ContainsKey(bound[i]) && dic.ContainsKey(bound[pLastIdx]) && dic.ContainsKey(bound[pNextIdx]))
                        {
                            isEffe = false;
                            break;
                        }
                    }
                    if (isEffe == false)
                    {
                        for (int j = i + 1; j < bound.Count; j++)
                        {
                            newBound.Add(bound[j]);
                        }
                        break;
                    }
                    else
                    {
                        newBound.Add(bound[i]);
                    }
                }

                bound = newBound;
                if (isEffe == true)
                {
                    break;
                }
            }

            return newBound;
        }
        /// <summary>
        /// Gives a fewest-edge path from startIdx to endIdx, listed start first. Walking back from
        /// endIdx, each step takes the neighbour of the last chosen vertex that lies one layer
        /// closer and is nearest in space to the start vertex. Returns null when endIdx is
        /// unreachable or a layer has no candidate. Equal start and end give [start, start].
        /// </summary>
        private List<int> GetMinPath_MinDis(ComputableMesh mesh, int startIdx, int endIdx, Dictionary<int, int> exist = null)
        {
            int step;
            Dictionary<int, int> stepDic = GetPath(mesh, startIdx, endIdx, out step, exist);
            if (!stepDic.ContainsKey(endIdx))
                return null;
            List<int> idx = new List<int>();
            idx.Add(endIdx);
            Vector3D dir = new Vector3D(mesh.Vertices[startIdx], mesh.Vertices[endIdx]);
            dir.Normalize();
            // down -> top
            for (int i = step - 2; i > 0; i--)
            {
                // With endIdx on layer L, GetPath leaves step = L + 1, so i runs over layers L - 1
                // down to 1; an end two edges away gives step 3 and the single pass i = 1. The
                // name maxDis holds the smallest distance seen.
                double maxDis = double.MaxValue;
                int maxIdx = -1;
                // Candidates come only from the neighbours of the last path vertex; the key scan
                // just repeats that search once per vertex on layer i, with the same pick each
                // time.
                foreach (int j in stepDic.Keys)
                {
                    if (stepDic[j] == i)
                    {
                        for (int k = 0; k < mesh.p2Points[idx[idx.Count - 1]].Count; k++)
                        {
                            int curIdx = mesh.p2Points[idx[idx.Count - 1]][k];
                            if (stepDic.ContainsKey(curIdx) && stepDic[curIdx] == i)
                            {
                                if (exist == null || !exist.ContainsKey(curIdx))
                                {
                                    double dis = mesh.Vertices[startIdx].DistanceTo(mesh.Vertices[curIdx]);
                                    if (dis < maxDis)
                                    {
                                        maxDis = dis;
                                        maxIdx = curIdx;
                                    }
                                }
                            }
                        }
                    }
                }
                if (maxIdx == -1)
                {
                    return null;
                }
                idx.Add(maxIdx);
            }
            idx.Add(startIdx);
            idx.Reverse();
            return idx;
        }
        /// <summary>
        /// Uses the same backtracking as GetMinPath_MinDis, but the pick minimises the angle at the
        /// start vertex between start→end and start→candidate, which keeps the path near the
        /// straight start-end direction. Returns null only when endIdx is unreachable.
        /// </summary>
        private List<int> GetMinPath_MinAngle(ComputableMesh mesh, int startIdx, int endIdx, Dictionary<int, int> exist = null)
        {
            int step;
            Dictionary<int, int> stepDic = GetPath(mesh, startIdx, endIdx, out step, exist);
            if (!stepDic.ContainsKey(endIdx))
                return null;
            List<int> idx = new List<int>();
            idx.Add(endIdx);
            Vector3D dir = new Vector3D(mesh.Vertices[startIdx], mesh.Vertices[endIdx]);
            dir.Normalize();
            // down -> top
            for (int i = step - 2; i > 0; i--)
            {
                double maxAngle = double.MaxValue;
                int maxIdx = -1;
                foreach (int j in stepDic.Keys)
                {
                    if (stepDic[j] == i)
                    {
                        for (int k = 0; k < mesh.p2Points[idx[idx.Count - 1]].Count; k++)
                        {
                            int curIdx = mesh.p2Points[idx[idx.Count - 1]][k];
                            if (stepDic.ContainsKey(curIdx) && stepDic[curIdx] == i)
                            {
                                if (exist == null || !exist.ContainsKey(curIdx))
                                {
                                    Vector3D dir2 = new Vector3D(mesh.Vertices[startIdx], mesh.Vertices[curIdx]);
                                    dir2.Normalize();
                                    double angle = Vector3D.AngleBetween(dir, dir2);
                                    if (angle < maxAngle)
                                    {
                                        maxAngle = angle;
                                        maxIdx = curIdx;
                                    }
                                }
                            }
                        }
                    }
                }
                idx.Add(maxIdx);
            }
            idx.Add(startIdx);
            idx.Reverse();
            return idx;
        }
        /// <summary>
        /// Breadth-first search over p2Points: stepDic maps each reached vertex to its edge count
        /// from startIdx. Vertices in exist are never entered, except startIdx and endIdx. The
        /// search stops once endIdx is recorded, leaving the rest of that layer unrecorded, and
        /// step ends one past that layer. If endIdx is unreachable, the reachable part is layered
        /// and stepDic lacks it.
        /// </summary>
        private Dictionary<int, int> GetPath(ComputableMesh mesh, int startIdx, int endIdx, out int step, Dictionary<int, int> exist = null)
        {
            List<int> pIdx = new List<int>();
            pIdx.Add(startIdx);
            Dictionary<int, int> stepDic = new Dictionary<int, int>();
            step = 0;
            while (pIdx.Count != 0)
            {
                HashSet<int> hashSet = new HashSet<int>();
                //队列中的每一个节点（点）
                for (int i = 0; i < pIdx.Count; i++)
                {
                    if (stepDic.ContainsKey(pIdx[i]))
                        continue;
                    if (exist != null && exist.ContainsKey(pIdx[i]) && pIdx[i] != startIdx && pIdx[i] != endIdx)
                        continue;
                    stepDic.Add(pIdx[i], step);
                    if (pIdx[i] == endIdx)
                    {
                        // Emptying the next frontier ends the while loop after step is
                        // incremented.
                        hashSet = new HashSet<int>();
                        break;
                    }
                    // 在当前节点周边，寻找没有到达过的节点
                    for (int j = 0; j < mesh.p2Points[pIdx[i]].Count; j++)
                    {
                        if (!stepDic.ContainsKey(mesh.p2Points[pIdx[i]][j]) && !hashSet.Contains(mesh.p2Points[pIdx[i]][j]))
                        {
                            hashSet.Add(mesh.p2Points[pIdx[i]][j]);
                        }
                    }
                }
                step++;
                pIdx = hashSet.ToList();
            }
            return stepDic;
        }
    }
}
