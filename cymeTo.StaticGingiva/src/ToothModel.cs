/*
 * Works out boundary curves for a row of open tooth meshes, then uses them to build extra geometry
 * and to move vertices of a gingiva mesh. InitialTooth finds each tooth's open-boundary vertices
 * and gives each one an area-weighted normal. GetSplitBoundary compares each pair of neighbouring
 * teeth to sort those points into a front chain, a back chain and two side faces per tooth, orders
 * the chains end to end, and sets isZAxisPositive. ExpandBoundary pushes each chain a short step
 * outward and fills the gap with layered strip meshes. On the gingiva side, ResetBoundaries maps
 * tooth boundaries to vertex indices, FindNeedChange gathers nearby vertices per tooth, and
 * SplitMesh or Follow then act on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using MathNet.Numerics.LinearAlgebra.Double;
using cymeTo.StaticGingiva;
using cymeTo.Core.ExtException;
using cymeTo.MeshAlgorithm;

namespace cymeTo.StaticGingiva
{
    /// <summary>
    /// Instances hold state, and each method reads what an earlier one stored. GetSplitBoundary
    /// needs InitialTooth first, and ExpandBoundary needs the split. On the gingiva side the order
    /// is ResetBoundaries, then FindNeedChange once per bound, then SplitMesh or Follow. Calling
    /// them in another order reads empty or stale lists.
    /// </summary>
    public class ToothModel
    {
        /// <summary>
        /// Neighbour vertex indices for each vertex of the tooth mesh InitialTooth handled last. It
        /// is overwritten for every tooth, so GetLoopedLine only ever sees the last mesh's
        /// adjacency.
        /// </summary>
        private List<int>[] p2Points;

        /// <summary>
        /// Triangles touching each vertex of the tooth mesh InitialTooth handled last. GetBoundary
        /// and PointNormal index into it by vertex, so they only give correct results for that same
        /// mesh.
        /// </summary>
        private List<IndexTriangle>[] p2Tris;

        /// <summary>
        /// 3D tooth model
        /// </summary>
        private List<Mesh> tooth;
        /// <summary>
        /// The getter creates an empty list on first read, and again after null is assigned, so
        /// this property never returns null. ExpandBoundary reads the field tooth directly, which
        /// stays null until this property has been read or assigned.
        /// </summary>
        public List<Mesh> Tooth
        {
            get
            {
                if (tooth == null)
                {
                    tooth = new List<Mesh>();
                }
                return tooth;
            }
            set { tooth = value; }
        }

        /// <summary>
        /// Boundary vertex indices of the tooth InitialTooth is working on; replaced on every pass
        /// of its loop.
        /// </summary>
        private List<int> edgePointIndex;

        /// <summary>
        /// The NormalPoint list for the current tooth. A new list is built for each tooth, so each
        /// entry of EdgeNormalPointWhole is a separate object.
        /// </summary>
        private List<NormalPoint> edgeNormalPointSingle;

        //General
        private List<List<NormalPoint>> edgeNormalPointWhole;
        /// <summary>
        /// One list per tooth, in the order the meshes were given to InitialTooth. GetSplitBoundary
        /// reads these lists and also removes points from them in place, so their contents change
        /// after a split.
        /// </summary>
        public List<List<NormalPoint>> EdgeNormalPointWhole
        {
            get
            {
                if (edgeNormalPointWhole == null)
                {
                    edgeNormalPointWhole = new List<List<NormalPoint>>();
                }
                return edgeNormalPointWhole;
            }
            set { edgeNormalPointWhole = value; }
        }

        /// <summary>
        /// After a split, holds one ordered point chain per tooth, matched by index to Tooth and
        /// backGingivalBound. ExpandBoundary and TranslateTooth look it up by tooth index.
        /// </summary>
        private List<List<NormalPoint>> frontGingivalBound;
        public List<List<NormalPoint>> FrontGingivalBound
        {
            get
            {
                if (frontGingivalBound == null)
                {
                    frontGingivalBound = new List<List<NormalPoint>>();
                }
                return frontGingivalBound;
            }
            set { frontGingivalBound = value; }
        }

        /// <summary>
        /// The second chain per tooth, with the same count and index as frontGingivalBound. The
        /// split code swaps single entries, and sometimes the whole list, with the front list, so
        /// those swaps decide which chain ends up here.
        /// </summary>
        private List<List<NormalPoint>> backGingivalBound;
        public List<List<NormalPoint>> BackGingivalBound
        {
            get
            {
                if (backGingivalBound == null)
                {
                    backGingivalBound = new List<List<NormalPoint>>();
                }
                return backGingivalBound;
            }
            set { backGingivalBound = value; }
        }

        /// <summary>
        /// Per tooth, the points facing the previous tooth, with one front point added at the start
        /// and one back point at the end. For the first and last tooth it holds the only neighbour
        /// face.
        /// </summary>
        private List<List<NormalPoint>> rightSideFaceBound;
        public List<List<NormalPoint>> RightSideFaceBound
        {
            get
            {
                if (rightSideFaceBound == null)
                {
                    rightSideFaceBound = new List<List<NormalPoint>>();
                }
                return rightSideFaceBound;
            }
            set { rightSideFaceBound = value; }
        }

        /// <summary>
        /// Per tooth, the points facing the next tooth. For the first and last tooth this entry is
        /// the same list object as the right-side entry, so a change to one shows in the other.
        /// </summary>
        private List<List<NormalPoint>> leftSideFaceBound;
        public List<List<NormalPoint>> LeftSideFaceBound
        {
            get
            {
                if (leftSideFaceBound == null)
                {
                    leftSideFaceBound = new List<List<NormalPoint>>();
                }
                return leftSideFaceBound;
            }
            set { leftSideFaceBound = value; }
        }

        /// <summary>
        /// Filled by ExpandBoundary with the offset and smoothed chain points of each tooth, whose
        /// normals come from the extended mesh. Entries are only appended here, never cleared.
        /// </summary>
        private List<List<NormalPoint>> exFrontGingivaBound;
        public List<List<NormalPoint>> ExFrontGingivaBound
        {
            get
            {
                if (exFrontGingivaBound == null)
                {
                    exFrontGingivaBound = new List<List<NormalPoint>>();
                }
                return exFrontGingivaBound;
            }
            set { exFrontGingivaBound = value; }
        }

        /// <summary>
        /// Back-chain counterpart of ExFrontGingivaBound; one entry is appended per tooth on each
        /// ExpandBoundary call.
        /// </summary>
        private List<List<NormalPoint>> exBackGingivaBound;
        public List<List<NormalPoint>> ExBackGingivaBound
        {
            get
            {
                if (exBackGingivaBound == null)
                {
                    exBackGingivaBound = new List<List<NormalPoint>>();
                }
                return exBackGingivaBound;
            }
            set { exBackGingivaBound = value; }
        }

        /// <summary>
        /// Strip meshes made by FillGumHole. For each tooth, ExpandBoundary appends the front
        /// strips and then the back strips. With the layer count fixed at three, that is four
        /// meshes per chain and eight per tooth.
        /// </summary>
        private List<Mesh> bridgeMesh;
        public List<Mesh> BridgeMesh
        {
            get
            {
                if (bridgeMesh == null)
                {
                    bridgeMesh = new List<Mesh>();
                }
                return bridgeMesh;
            }
            set { bridgeMesh = value; }
        }

        /// <summary>
        /// One list per tooth of vertex indices into a gingiva mesh, rebuilt by ResetBoundaries.
        /// FindNeedChange and Follow pick one entry by tooth index and treat the vertices of all
        /// other entries as where their search stops.
        /// </summary>
        public List<List<int>> bounds = new List<List<int>>();
        /// <summary>
        /// Sets of gingiva vertex indices that move with each tooth, appended by FindNeedChange in
        /// call order. Follow reads entry index, so FindNeedChange must run once per bound in
        /// ascending order. SplitMesh replaces the keys with indices of the mesh it returns.
        /// </summary>
        public List<Dictionary<int, int>> needChangePoints = new List<Dictionary<int, int>>();

        //如果为TRUE则牙齿后面的一块为边界点数较多的一块，如果为FALSE则牙齿后面的一块为边界点数较少的一块
        public bool isZAxisPositive = true;

        /// <summary>
        /// Set by CalcGingivalFixedPoints: gingiva vertex indices at the extreme Z level or on any
        /// tooth boundary.
        /// </summary>
        private HashSet<int> gingivalFixedPoint;

        /// <summary>
        /// Creates an empty model. The lists are created later, either by their property getters or
        /// by the methods that fill them.
        /// </summary>
        public ToothModel()
        {
        }

        /// <summary>
        /// 计算边界数据
        /// </summary>
        /// <param name="toothes"></param>
        public void InitialTooth(List<Mesh> toothes)
        {
            // Stores the caller's list itself, not a copy. EdgeNormalPointWhole is appended to
            // without being cleared, so a second call adds a second set of boundaries after the
            // first set.
            Tooth = toothes;

            // Per tooth, the steps must run in this order: triangle adjacency comes first because
            // the neighbour lists, the boundary test and the normals all read it through the
            // p2Tris field.
            try
            {
                //计算Tooth的边界数据，生成Tooth的外圈
                for (int i = 0; i < Tooth.Count; i++)
                {
                    Mesh toothPhantom = Tooth[i];

                    //将OriginalToothModel转为MeshData
                    //OriginalToothModel据的是老牙齿的信息
                    p2Tris = CalculateMeshPointToTriangleInfo(toothPhantom);

                    //得到当前牙齿Mesh的所有顶点的相邻顶点列表
                    p2Points = CalcuteMeshPointToPointsInfo(toothPhantom, p2Tris);

                    //得到边界点的索引
                    edgePointIndex = GetBoundryPointIndexs(toothPhantom);
                    //将边界点的索引替换为点

                    edgeNormalPointSingle = PointToNormalPoint(toothPhantom, edgePointIndex);
                    // One entry per tooth, in mesh order. GetSplitBoundary depends on this order
                    // to treat entries i and i+1 as neighbouring teeth.
                    EdgeNormalPointWhole.Add(edgeNormalPointSingle);
                }
            }
            catch (Exception ex)
            {
                // Pauses in an attached debugger, then passes the exception on to the caller.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                }
                throw ex;
            }
        }

        /// <summary>
        /// 得到边界
        /// </summary>
        public void GetSplitBoundary()//Upper, Lower
        {
            // Needs at least two teeth, because the ordering steps below read
            // frontGingivalBound[1]. A second run works on edge lists the first run has already
            // shortened, so its result differs.
            try
            {
                // An alias, not a copy. Removing points from totalEdgeNormalPoints[i + 1] below
                // changes the lists held in EdgeNormalPointWhole.
                List<List<NormalPoint>> totalEdgeNormalPoints = EdgeNormalPointWhole;

                // The output lists are cleared in place rather than replaced, so a list a caller
                // already got from a property shows the new result.
                if (frontGingivalBound == null)
                {
                    frontGingivalBound = new List<List<NormalPoint>>();
                }
                else
                {
                    frontGingivalBound.Clear();
                }
                if (backGingivalBound == null)
                {
                    backGingivalBound = new List<List<NormalPoint>>();
                }
                else
                {
                    backGingivalBound.Clear();
                }
                if (rightSideFaceBound == null)
                {
                    rightSideFaceBound = new List<List<NormalPoint>>();
                }
                else
                {
                    rightSideFaceBound.Clear();
                }
                if (leftSideFaceBound == null)
                {
                    leftSideFaceBound = new List<List<NormalPoint>>();
                }
                else
                {
                    leftSideFaceBound.Clear();
                }

                //是边界点的判据
                double isBoundPoint = 1.3;
                //牙齿之间最近的点的距离
                double distance = 0;

                // For each pair i, firstLoopRightSideFaceBound receives tooth i's points near
                // tooth i+1 and firstLoopLeftSideFaceBound receives tooth i+1's points near tooth
                // i. Both are later handed out per tooth.
                List<List<NormalPoint>> firstLoopRightSideFaceBound = new List<List<NormalPoint>>();
                List<List<NormalPoint>> firstLoopLeftSideFaceBound = new List<List<NormalPoint>>();


                // Walks neighbouring pairs (i, i+1); N teeth give N−1 pairs. The last pair also
                // splits the last tooth, so every tooth ends with one front chain and one back
                // chain.
                for (int i = 0; i < totalEdgeNormalPoints.Count - 1; i++)
                {
                    // Brute-force minimum over every point pair of the two teeth, which costs n·m
                    // distance calls.
                    distance = double.MaxValue;

                    for (int j = 0; j < totalEdgeNormalPoints[i].Count; j++)
                    {
                        for (int k = 0; k < totalEdgeNormalPoints[i + 1].Count(); k++)
                        {
                            if (totalEdgeNormalPoints[i][j].DistanceTo(totalEdgeNormalPoints[i + 1][k]) < distance)
                            {
                                distance = totalEdgeNormalPoints[i][j].DistanceTo(totalEdgeNormalPoints[i + 1][k]);
                            }
                        }
                    }

                    #region
                    // The contact threshold is the closest gap plus 1.3. With a closest gap of
                    // 0.4, points of the two teeth within 1.7 of each other count as facing each
                    // other.
                    double finalDistance = isBoundPoint + distance;

                    // addedRearIndices keeps each matched point of tooth i+1 from being added
                    // twice. rearBound is sorted by that point's list index, so the face keeps
                    // edge-list order rather than match order.
                    Dictionary<int, int> addedRearIndices = new Dictionary<int, int>();
                    List<NormalPoint> frontBound = new List<NormalPoint>();
                    SortedDictionary<int, NormalPoint> rearBound = new SortedDictionary<int, NormalPoint>();
                    List<NormalPoint> sideFaceBound = new List<NormalPoint>();

                    // A snapshot of tooth i+1's points. tempNormalFlag marks with false the points
                    // matched to tooth i so they can be dropped after the scan. Because it is
                    // keyed by NormalPoint, two equal points in one list would make Add throw.
                    List<NormalPoint> tempCurNormalPoint = new List<NormalPoint>();
                    tempCurNormalPoint.AddRange(totalEdgeNormalPoints[i + 1]);

                    Dictionary<NormalPoint, bool> tempNormalFlag = new Dictionary<NormalPoint, bool>();
                    for (int count = 0; count < tempCurNormalPoint.Count; count++)//Initialize the dictionary
                    {
                        tempNormalFlag.Add(tempCurNormalPoint[count], true);
                    }

                    #region
                    // A point of tooth i with no partner within finalDistance goes to frontBound,
                    // the part away from tooth i+1. A point with any partner goes to
                    // sideFaceBound.
                    for (int k = 0; k < totalEdgeNormalPoints[i].Count(); k++)
                    {
                        int isWithinDisRange = 0;
                        int indexOfRear = -1;
                        for (int j = 0; j < totalEdgeNormalPoints[i + 1].Count(); j++)
                        {
                            if (totalEdgeNormalPoints[i][k].DistanceTo(totalEdgeNormalPoints[i + 1][j]) < finalDistance)
                            {
                                isWithinDisRange++;

                                indexOfRear = j;
                                if (!addedRearIndices.ContainsKey(indexOfRear))
                                {
                                    addedRearIndices.Add(indexOfRear, 0);
                                    rearBound.Add(indexOfRear, totalEdgeNormalPoints[i + 1][indexOfRear]);
                                    tempNormalFlag[totalEdgeNormalPoints[i + 1][indexOfRear]] = false;
                                }

                            }

                        }

                        if (isWithinDisRange == 0)//当前点不是边界点
                        {

                            frontBound.Add(totalEdgeNormalPoints[i][k]);
                        }
                        else
                        {
                            sideFaceBound.Add(totalEdgeNormalPoints[i][k]);
                        }//end if
                    }

                    // Tooth i+1 loses its points facing tooth i here. When the loop reaches pair
                    // (i+1, i+2), that tooth's frontBound therefore holds neither face. The inner
                    // list is cleared and refilled in place, so the same object stays in
                    // EdgeNormalPointWhole.
                    totalEdgeNormalPoints[i + 1].Clear();

                    // Runs backwards so RemoveAt does not shift entries that have not been checked
                    // yet.
                    for (int k = tempCurNormalPoint.Count - 1; k >= 0; k--)
                    {
                        if (!tempNormalFlag[tempCurNormalPoint[k]])
                        {
                            tempCurNormalPoint.RemoveAt(k);

                        }
                    }

                    totalEdgeNormalPoints[i + 1].AddRange(tempCurNormalPoint);

                    #endregion

                    #region
                    // separator marks the last index before the first gap. pos2 holds the rotated
                    // chain and pos1 holds each half in turn.
                    int separator = 0;
                    List<NormalPoint> pos1 = new List<NormalPoint>();
                    List<NormalPoint> pos2 = new List<NormalPoint>();
                    // For the first tooth, the remaining points are rotated to start just after
                    // the first step longer than 1 between consecutive points, then cut at the
                    // middle into a front half and a back half.
                    if (i == 0)
                    {

                        // If no step is longer than 1, separator stays 0 and the rotation only
                        // moves the first point to the end.
                        for (int k = 0; k < frontBound.Count() - 1; k++)
                        {
                            if (frontBound[k].DistanceTo(frontBound[k + 1]) > 1)
                            {
                                separator = k;
                                break;
                            }

                        }

                        for (int k = separator + 1; k < frontBound.Count; k++)
                        {
                            pos2.Add(frontBound[k]);
                        }
                        for (int k = 0; k <= separator; k++)
                        {
                            pos2.Add(frontBound[k]);
                        }

                        // Both halves include the middle point. With 9 points, front gets rotated
                        // indices 0–4 and back gets 4–8, so the two chains share index 4.
                        for (int k = 0; k <= pos2.Count / 2; k++)
                        {
                            pos1.Add(pos2[k]);
                        }
                        frontGingivalBound.Add(pos1);


                        pos1 = new List<NormalPoint>();
                        for (int k = pos2.Count / 2; k < pos2.Count; k++)
                        {
                            pos1.Add(pos2[k]);
                        }
                        backGingivalBound.Add(pos1);

                        //在循环中添加的后面一块的边界，在这里需要再添加一次才能都包含进去
                        //直接在循环中存储后面的，那么一半的情况会再缓冲区单独内存情况下出错
                        //添加直接存储数据会有一部分矛盾的情况需要处理，之前出错的原因。
                        if (i == totalEdgeNormalPoints.Count() - 2)
                        {
                            // The last tooth has no pair after it, so its remaining points are
                            // split here the same way as the first tooth's. The points facing
                            // tooth i were already removed above.
                            separator = 0;
                            pos1 = new List<NormalPoint>();
                            pos2 = new List<NormalPoint>();
                            for (int k = 0; k < totalEdgeNormalPoints[i + 1].Count() - 1; k++)
                            {
                                if (totalEdgeNormalPoints[i + 1][k].DistanceTo(totalEdgeNormalPoints[i + 1][k + 1]) > 1)
                                {
                                    separator = k;
                                    break;
                                }

                            }

                            for (int k = separator + 1; k < totalEdgeNormalPoints[i + 1].Count; k++)
                            {
                                pos2.Add(totalEdgeNormalPoints[i + 1][k]);
                            }
                            for (int k = 0; k <= separator; k++)
                            {
                                pos2.Add(totalEdgeNormalPoints[i + 1][k]);
                            }

                            for (int k = 0; k <= pos2.Count / 2; k++)
                            {
                                pos1.Add(pos2[k]);
                            }
                            frontGingivalBound.Add(pos1);


                            pos1 = new List<NormalPoint>();
                            for (int k = pos2.Count / 2; k < pos2.Count; k++)
                            {
                                pos1.Add(pos2[k]);
                            }
                            backGingivalBound.Add(pos1);
                        }
                    }
                    else
                    {
                        // For inner teeth both contact faces have been removed. The split looks
                        // for jumps larger than 2 in X or in Y between consecutive points,
                        // ignoring Z.
                        int breakPoint = 0;

                        // If the first and last points are far apart in X or Y, the list does not
                        // wrap around its end, so one jump splits it. Front takes the indices up
                        // to the jump and back takes the rest.
                        double xDistance = Math.Abs(frontBound[0].X - frontBound[frontBound.Count - 1].X);
                        double yDistance = Math.Abs(frontBound[0].Y - frontBound[frontBound.Count - 1].Y);

                        if (xDistance > 2 || yDistance > 2)
                        {
                            // Example: a jump after index 3 in a list of 8 gives front 0–3 and
                            // back 4–7. With no jump, separator stays 0, so front holds only the
                            // first point and back holds the rest.
                            for (int k = 0; k < frontBound.Count() - 1; k++)
                            {
                                double xDis = Math.Abs(frontBound[k].X - frontBound[k + 1].X);
                                yDistance = Math.Abs(frontBound[k].Y - frontBound[k + 1].Y);
                                if (xDis > 2
                                || yDistance > 2)
                                {
                                    separator = k;
                                    break;
                                }

                            }

                            for (int k = 0; k <= separator; k++)
                            {
                                pos1.Add(frontBound[k]);
                            }

                            frontGingivalBound.Add(pos1);

                            pos1 = new List<NormalPoint>();

                            for (int k = separator + 1; k < frontBound.Count; k++)
                            {
                                pos1.Add(frontBound[k]);
                            }
                            backGingivalBound.Add(pos1);
                        }
                        else
                        {
                            // If the ends are close, one run wraps across the end of the list, so
                            // the first two jumps are found. breakPoint keeps the first jump and
                            // separator the second. With 10 points and jumps after 2 and 6, front
                            // is 7, 8, 9, 0, 1, 2 and back is 3–6.
                            int count = 0;
                            for (int k = 0; k < frontBound.Count() - 1; k++)
                            {
                                double xDis = Math.Abs(frontBound[k].X - frontBound[k + 1].X);
                                yDistance = Math.Abs(frontBound[k].Y - frontBound[k + 1].Y);
                                if (xDis > 2
                                || yDistance > 2)
                                {
                                    separator = k;
                                    count++;
                                }

                                // The loop breaks before breakPoint is updated, so breakPoint
                                // keeps the first jump. With one jump or none, breakPoint equals
                                // separator, back comes out empty, and the emptiness check after
                                // the loop throws.
                                if (count == 2)
                                {
                                    break;
                                }

                                breakPoint = separator;
                            }

                            for (int k = separator + 1; k < frontBound.Count; k++)
                            {
                                pos1.Add(frontBound[k]);
                            }
                            for (int k = 0; k <= breakPoint; k++)
                            {
                                pos1.Add(frontBound[k]);
                            }

                            frontGingivalBound.Add(pos1);

                            pos1 = new List<NormalPoint>();

                            for (int k = breakPoint + 1; k <= separator; k++)
                            {
                                pos1.Add(frontBound[k]);
                            }
                            backGingivalBound.Add(pos1);

                        }

                        //在循环中添加的后面一块的边界，在这里需要再添加一次才能都包含进去
                        //直接在循环中存储后面的，那么一半的情况会再缓冲区单独内存情况下出错
                        //添加直接存储数据会有一部分矛盾的情况需要处理，之前出错的原因。
                        if (i == totalEdgeNormalPoints.Count() - 2)
                        {
                            separator = 0;
                            pos1 = new List<NormalPoint>();
                            pos2 = new List<NormalPoint>();
                            for (int k = 0; k < totalEdgeNormalPoints[i + 1].Count() - 1; k++)
                            {
                                if (totalEdgeNormalPoints[i + 1][k].DistanceTo(totalEdgeNormalPoints[i + 1][k + 1]) > 1)
                                {
                                    separator = k;
                                    break;
                                }

                            }

                            for (int k = separator + 1; k < totalEdgeNormalPoints[i + 1].Count; k++)
                            {
                                pos2.Add(totalEdgeNormalPoints[i + 1][k]);
                            }
                            for (int k = 0; k <= separator; k++)
                            {
                                pos2.Add(totalEdgeNormalPoints[i + 1][k]);
                            }

                            for (int k = 0; k <= pos2.Count / 2; k++)
                            {
                                pos1.Add(pos2[k]);
                            }
                            frontGingivalBound.Add(pos1);


                            pos1 = new List<NormalPoint>();
                            for (int k = pos2.Count / 2; k < pos2.Count; k++)
                            {
                                pos1.Add(pos2[k]);
                            }
                            backGingivalBound.Add(pos1);
                        }
                    }


                    #endregion

                    #region
                    ///问题：如果右侧和左侧面边界排列起来不是按顺序或者说不是最好
                    ///重新排列边界，从而使得两侧顺序最好

                    #region
                    separator = 0;
                    // Side-face points are rotated to start just after their first step longer
                    // than 1. Unlike the chain split, finding no gap leaves the order unchanged.
                    for (int j = 0; j < sideFaceBound.Count - 1; j++)
                    {
                        if (sideFaceBound[j].DistanceTo(sideFaceBound[j + 1]) > 1)
                        {
                            separator = j + 1;
                            break;
                        }
                    }

                    List <NormalPoint> firNor = new List<NormalPoint>();
                    for (int j = separator; j < sideFaceBound.Count; j++)
                    {
                        firNor.Add(sideFaceBound[j]);
                    }
                    for (int j = 0; j < separator; j++)
                    {
                        firNor.Add(sideFaceBound[j]);
                    }
                    firstLoopRightSideFaceBound.Add(firNor);
                    #endregion

                    #region
                    separator = 0;
                    // The same rotation for tooth i+1's face, read in ascending list-index order.
                    // ElementAt walks the sorted dictionary from its start on every call.
                    for (int j = 0; j < rearBound.Count - 1; j++)
                    {
                        if (rearBound.Values.ElementAt(j).DistanceTo(rearBound.Values.ElementAt(j + 1)) > 1)
                        {
                            separator = j + 1;
                            break;
                        }
                    }
                    firNor = new List<NormalPoint>();
                    for (int j = separator; j < rearBound.Count; j++)
                    {
                        firNor.Add(rearBound.Values.ElementAt(j));
                    }
                    for (int j = 0; j < separator; j++)
                    {
                        firNor.Add(rearBound.Values.ElementAt(j));
                    }
                    firstLoopLeftSideFaceBound.Add(firNor);
                    #endregion

                    #endregion //对Normal进行排序

                    #endregion
                }//end ploop

                // N teeth should give N chains on each side. Unequal counts, or any empty chain,
                // raise KnownException with GingivalBoundry.
                if (frontGingivalBound.Count != backGingivalBound.Count)
                {
                    throw new KnownException(KnownExceptionType.GingivalBoundry);
                }

                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    if (frontGingivalBound[i].Count == 0 || backGingivalBound[i].Count == 0)
                    {
                        throw new KnownException(KnownExceptionType.GingivalBoundry);
                    }
                }

                // Links each front chain to the next. Eight distances are taken from front[i]'s
                // two ends: to the ends of front[i+1] (0–3) and to the ends of back[i+1] (4–7). If
                // the shortest one reaches back[i+1], tooth i+1's two chains swap contents. The
                // pass runs in order, so each swap affects the next comparison.
                for (int i = 0; i < frontGingivalBound.Count - 1; i++)
                {

                    List<NormalPoint> temp = new List<NormalPoint>();
                    double[] tempDistance = new double[8];

                    //第一边界的左端，频闭边界的左端
                    tempDistance[0] = frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i + 1][0]);
                    //第一边界的左端到频闭边界的右端
                    tempDistance[1] = frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i + 1][frontGingivalBound[i + 1].Count - 1]);

                    //第一边界的右端，频闭边界的左端
                    tempDistance[2] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i + 1][0]);
                    //第一边界的右端的右端，频闭边界的右端
                    tempDistance[3] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i + 1][frontGingivalBound[i + 1].Count - 1]);

                    //第一边界的左端
                    tempDistance[4] = frontGingivalBound[i][0].DistanceTo(backGingivalBound[i + 1][0]);
                    //第一边界的左端到后边界的右端
                    tempDistance[5] = frontGingivalBound[i][0].DistanceTo(backGingivalBound[i + 1][backGingivalBound[i + 1].Count - 1]);

                    //第一边界的右端
                    tempDistance[6] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i + 1][0]);
                    //第一边界的右端到后边界的右端
                    tempDistance[7] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i + 1][backGingivalBound[i + 1].Count - 1]);


                    double minTempDis = double.MaxValue;
                    int index = -1;
                    for (int j = 0; j < 8; j++)
                    {
                        if (tempDistance[j] < minTempDis)
                        {
                            minTempDis = tempDistance[j];
                            index = j;
                        }
                    }



                    // Example: if tempDistance[6], from front[i]'s last point to back[i+1]'s first
                    // point, is the smallest, index is 6 and the swap happens.
                    if (index != 0 && index != 1 && index != 2 && index != 3)
                    {
                        temp.AddRange(frontGingivalBound[i + 1]);
                        frontGingivalBound[i + 1].Clear();
                        frontGingivalBound[i + 1].AddRange(backGingivalBound[i + 1]);
                        backGingivalBound[i + 1].Clear();
                        backGingivalBound[i + 1].AddRange(temp);
                    }



                }

                // Compares the distance between the middle points of the first and last chains on
                // each side. The shorter span is moved to back, so frontGingivalBound ends with a
                // span at least as long as the back one.
                if (frontGingivalBound[0][frontGingivalBound[0].Count / 2].DistanceTo(frontGingivalBound[frontGingivalBound.Count - 1][frontGingivalBound[frontGingivalBound.Count - 1].Count / 2]) < backGingivalBound[0][backGingivalBound[0].Count / 2].DistanceTo(backGingivalBound[backGingivalBound.Count - 1][backGingivalBound[backGingivalBound.Count - 1].Count / 2]))
                {
                    // The lists swap contents, not references, so lists returned earlier by the
                    // properties stay in use.
                    List<List<NormalPoint>> temp = new List<List<NormalPoint>>();
                    temp.AddRange(frontGingivalBound);
                    frontGingivalBound.Clear();
                    frontGingivalBound.AddRange(backGingivalBound);
                    backGingivalBound.Clear();
                    backGingivalBound.AddRange(temp);
                }

                ///如果靠的比较近，排序一下，使两边差距最小
                if (frontGingivalBound[0][0].DistanceTo(frontGingivalBound[1][0]) < frontGingivalBound[0][frontGingivalBound[0].Count - 1].DistanceTo(frontGingivalBound[1][0]))
                {
                    // The first chain is reversed when its start is nearer front[1]'s start than
                    // its end is, so it ends on the side toward tooth 1. Example: start 2 away and
                    // end 5 away from front[1][0] causes a reversal.
                    frontGingivalBound[0].Reverse();
                }


                //反转过来，让两个边界之间的距离越近越好
                for (int i = 1; i < frontGingivalBound.Count; i++)
                {
                    // Each later chain is flipped if its end, rather than its start, is nearer the
                    // previous chain's end. Afterwards each chain starts beside the one before it,
                    // and the chains run head to tail.
                    if (frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i - 1][frontGingivalBound[i - 1].Count - 1]) > frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i - 1][frontGingivalBound[i - 1].Count - 1]))
                    {
                        frontGingivalBound[i].Reverse();
                    }
                }

                // The same head-to-tail ordering for the back chains, done without reference to
                // the front ones.
                if (backGingivalBound[0][0].DistanceTo(backGingivalBound[1][0]) < backGingivalBound[0][backGingivalBound[0].Count - 1].DistanceTo(backGingivalBound[1][0]))
                {
                    backGingivalBound[0].Reverse();
                }
                //反转过来，让两个边界之间的距离越近越好
                for (int i = 1; i < backGingivalBound.Count; i++)
                {
                    if (backGingivalBound[i][0].DistanceTo(backGingivalBound[i - 1][backGingivalBound[i - 1].Count - 1]) > backGingivalBound[i][backGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i - 1][backGingivalBound[i - 1].Count - 1]))
                    {
                        backGingivalBound[i].Reverse();
                    }
                }


                //将侧边的区域的边界连接起来

                #region//连接边界
                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    // The end teeth have one neighbour face, stored as the same list object in
                    // both right and left. An inner tooth i gets firstLoopLeftSideFaceBound[i−1],
                    // its face toward the previous tooth, as right, and
                    // firstLoopRightSideFaceBound[i], its face toward the next tooth, as left.
                    if (i == 0)
                    {
                        rightSideFaceBound.Add(firstLoopRightSideFaceBound[i]);
                        leftSideFaceBound.Add(firstLoopRightSideFaceBound[i]);
                    }//end if
                    else if (i == frontGingivalBound.Count - 1)
                    {
                        rightSideFaceBound.Add(firstLoopLeftSideFaceBound[i - 1]);
                        leftSideFaceBound.Add(firstLoopLeftSideFaceBound[i - 1]);
                    }//end if
                    else
                    {
                        rightSideFaceBound.Add(firstLoopLeftSideFaceBound[i - 1]);

                        leftSideFaceBound.Add(firstLoopRightSideFaceBound[i]);
                    }
                }//end for
                #endregion


                #region//连接边界
                // Caps each face with chain end points so it runs from a front point to a back
                // point. A face is first reversed if its start is more than 0.8 from the front
                // point it will join. For the end teeth only right is edited, and left shows the
                // same change because it is the same list.
                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    if (i == 0)
                    {
                        // First tooth: its front chain ends toward tooth 1, so the face joins the
                        // last front point and the last back point.
                        if (rightSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][frontGingivalBound[i].Count - 1]) > 0.8)
                        {
                            rightSideFaceBound[i].Reverse();
                        }
                        rightSideFaceBound[i].Insert(0, frontGingivalBound[i][frontGingivalBound[i].Count - 1]);
                        rightSideFaceBound[i].Add(backGingivalBound[i][backGingivalBound[i].Count - 1]);

                    }//end if
                    else if (i == frontGingivalBound.Count - 1)
                    {
                        // Last tooth: its chains start toward the previous tooth, so the face
                        // joins their first points.
                        if (rightSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][0]) > 0.8)
                        {
                            rightSideFaceBound[i].Reverse();
                        }
                        rightSideFaceBound[i].Insert(0, frontGingivalBound[i][0]);
                        rightSideFaceBound[i].Add(backGingivalBound[i][0]);

                    }//end if
                    else
                    {
                        if (rightSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][0]) > 0.8)
                        {
                            rightSideFaceBound[i].Reverse();
                        }
                        rightSideFaceBound[i].Insert(0, frontGingivalBound[i][0]);
                        rightSideFaceBound[i].Add(backGingivalBound[i][0]);

                        // An inner tooth's left face, toward the next tooth, joins the last points
                        // of both chains.
                        if (leftSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][frontGingivalBound[i].Count - 1]) > 0.8)
                        {
                            leftSideFaceBound[i].Reverse();
                        }
                        leftSideFaceBound[i].Insert(0, frontGingivalBound[i][frontGingivalBound[i].Count - 1]);
                        leftSideFaceBound[i].Add(backGingivalBound[i][backGingivalBound[i].Count - 1]);
                    }
                }//end for
                #endregion


                //通过整个牙床中间的点及其两边的点判断牙床的z轴
                if (frontGingivalBound[frontGingivalBound.Count / 2][frontGingivalBound[frontGingivalBound.Count / 2].Count / 2].Z > frontGingivalBound[frontGingivalBound.Count / 2][0].Z)
                {
                    // Compares the middle point of the middle tooth's front chain with that
                    // chain's first point. With 5 teeth and 11 points, that is tooth 2's point 5
                    // against its point 0. A higher middle sets true, and ExpandBoundary and
                    // FillGumHole then grow along +Z; otherwise they use −Z.
                    isZAxisPositive = true;
                }
                else
                {
                    isZAxisPositive = false;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Carries out the same steps, with the same thresholds, as GetSplitBoundary: the pair
        /// contact test, the chain split, chain ordering, side-face capping and the Z direction
        /// test.
        /// </summary>
        public void GetSplitBoundaryByDistance()//Upper, Lower
        {
            try
            {
                // This also works on EdgeNormalPointWhole through an alias and removes contact
                // points from it, so running either split method after the other sees shorter
                // lists.
                List<List<NormalPoint>> totalEdgeNormalPoints = EdgeNormalPointWhole;

                if (frontGingivalBound == null)
                {
                    frontGingivalBound = new List<List<NormalPoint>>();
                }
                else
                {
                    frontGingivalBound.Clear();
                }
                if (backGingivalBound == null)
                {
                    backGingivalBound = new List<List<NormalPoint>>();
                }
                else
                {
                    backGingivalBound.Clear();
                }
                if (rightSideFaceBound == null)
                {
                    rightSideFaceBound = new List<List<NormalPoint>>();
                }
                else
                {
                    rightSideFaceBound.Clear();
                }
                if (leftSideFaceBound == null)
                {
                    leftSideFaceBound = new List<List<NormalPoint>>();
                }
                else
                {
                    leftSideFaceBound.Clear();
                }

                //是边界点的判据
                double isBoundPoint = 1.3;
                //牙齿之间最近的点的距离
                double distance = 0;

                List<List<NormalPoint>> firstLoopRightSideFaceBound = new List<List<NormalPoint>>();
                List<List<NormalPoint>> firstLoopLeftSideFaceBound = new List<List<NormalPoint>>();


                // Each neighbouring pair of teeth is handled once. Tooth i's remaining points are
                // split into chains, and tooth i+1's face toward i is removed before the next pair
                // is handled.
                for (int i = 0; i < totalEdgeNormalPoints.Count - 1; i++)
                {
                    distance = double.MaxValue;

                    for (int j = 0; j < totalEdgeNormalPoints[i].Count; j++)
                    {
                        for (int k = 0; k < totalEdgeNormalPoints[i + 1].Count(); k++)
                        {
                            if (totalEdgeNormalPoints[i][j].DistanceTo(totalEdgeNormalPoints[i + 1][k]) < distance)
                            {
                                distance = totalEdgeNormalPoints[i][j].DistanceTo(totalEdgeNormalPoints[i + 1][k]);
                            }
                        }
                    }

                    #region
                    // Example: if the two teeth come no closer than 0.25, any point of tooth i
                    // within 1.55 of a point of tooth i+1 is treated as part of the shared side
                    // face.
                    double finalDistance = isBoundPoint + distance;

                    Dictionary<int, int> addedRearIndices = new Dictionary<int, int>();
                    List<NormalPoint> frontBound = new List<NormalPoint>();
                    SortedDictionary<int, NormalPoint> rearBound = new SortedDictionary<int, NormalPoint>();
                    List<NormalPoint> sideFaceBound = new List<NormalPoint>();

                    List<NormalPoint> tempCurNormalPoint = new List<NormalPoint>();
                    tempCurNormalPoint.AddRange(totalEdgeNormalPoints[i + 1]);

                    Dictionary<NormalPoint, bool> tempNormalFlag = new Dictionary<NormalPoint, bool>();
                    for (int count = 0; count < tempCurNormalPoint.Count; count++)//Initialize the dictionary
                    {
                        tempNormalFlag.Add(tempCurNormalPoint[count], true);
                    }

                    #region
                    // A point with at least one partner goes to the side face. All of its partners
                    // on tooth i+1 go to rearBound, keyed by their position in that tooth's list.
                    for (int k = 0; k < totalEdgeNormalPoints[i].Count(); k++)
                    {
                        int isWithinDisRange = 0;
                        int indexOfRear = -1;
                        for (int j = 0; j < totalEdgeNormalPoints[i + 1].Count(); j++)
                        {
                            if (totalEdgeNormalPoints[i][k].DistanceTo(totalEdgeNormalPoints[i + 1][j]) < finalDistance)
                            {
                                isWithinDisRange++;

                                indexOfRear = j;
                                if (!addedRearIndices.ContainsKey(indexOfRear))
                                {
                                    addedRearIndices.Add(indexOfRear, 0);
                                    rearBound.Add(indexOfRear, totalEdgeNormalPoints[i + 1][indexOfRear]);
                                    tempNormalFlag[totalEdgeNormalPoints[i + 1][indexOfRear]] = false;
                                }

                            }

                        }

                        if (isWithinDisRange == 0)//当前点不是边界点
                        {

                            frontBound.Add(totalEdgeNormalPoints[i][k]);
                        }
                        else
                        {
                            sideFaceBound.Add(totalEdgeNormalPoints[i][k]);
                        }//end if
                    }

                    // Dropping the matched points here is what leaves the next tooth with only its
                    // two chains once its other face is removed in the following pass.
                    totalEdgeNormalPoints[i + 1].Clear();

                    for (int k = tempCurNormalPoint.Count - 1; k >= 0; k--)
                    {
                        if (!tempNormalFlag[tempCurNormalPoint[k]])
                        {
                            tempCurNormalPoint.RemoveAt(k);

                        }
                    }

                    totalEdgeNormalPoints[i + 1].AddRange(tempCurNormalPoint);

                    #endregion

                    #region
                    int separator = 0;
                    List<NormalPoint> pos1 = new List<NormalPoint>();
                    List<NormalPoint> pos2 = new List<NormalPoint>();
                    // The first and last teeth are split by rotating at the first step over 1 and
                    // halving. Inner teeth are split at jumps over 2 in X or Y.
                    if (i == 0)
                    {

                        for (int k = 0; k < frontBound.Count() - 1; k++)
                        {
                            if (frontBound[k].DistanceTo(frontBound[k + 1]) > 1)
                            {
                                separator = k;
                                break;
                            }

                        }

                        for (int k = separator + 1; k < frontBound.Count; k++)
                        {
                            pos2.Add(frontBound[k]);
                        }
                        for (int k = 0; k <= separator; k++)
                        {
                            pos2.Add(frontBound[k]);
                        }

                        // Halving uses Count/2 in both loops, so the two halves overlap by one
                        // point. Example: with 6 points, front gets 0–3 and back gets 3–5.
                        for (int k = 0; k <= pos2.Count / 2; k++)
                        {
                            pos1.Add(pos2[k]);
                        }
                        frontGingivalBound.Add(pos1);


                        pos1 = new List<NormalPoint>();
                        for (int k = pos2.Count / 2; k < pos2.Count; k++)
                        {
                            pos1.Add(pos2[k]);
                        }
                        backGingivalBound.Add(pos1);

                        //在循环中添加的后面一块的边界，在这里需要再添加一次才能都包含进去
                        //直接在循环中存储后面的，那么一半的情况会再缓冲区单独内存情况下出错
                        //添加直接存储数据会有一部分矛盾的情况需要处理，之前出错的原因。
                        if (i == totalEdgeNormalPoints.Count() - 2)
                        {
                            // The same rotation and halving for the last tooth, using what is left
                            // of its edge list after the face toward tooth i was removed.
                            separator = 0;
                            pos1 = new List<NormalPoint>();
                            pos2 = new List<NormalPoint>();
                            for (int k = 0; k < totalEdgeNormalPoints[i + 1].Count() - 1; k++)
                            {
                                if (totalEdgeNormalPoints[i + 1][k].DistanceTo(totalEdgeNormalPoints[i + 1][k + 1]) > 1)
                                {
                                    separator = k;
                                    break;
                                }

                            }

                            for (int k = separator + 1; k < totalEdgeNormalPoints[i + 1].Count; k++)
                            {
                                pos2.Add(totalEdgeNormalPoints[i + 1][k]);
                            }
                            for (int k = 0; k <= separator; k++)
                            {
                                pos2.Add(totalEdgeNormalPoints[i + 1][k]);
                            }

                            for (int k = 0; k <= pos2.Count / 2; k++)
                            {
                                pos1.Add(pos2[k]);
                            }
                            frontGingivalBound.Add(pos1);


                            pos1 = new List<NormalPoint>();
                            for (int k = pos2.Count / 2; k < pos2.Count; k++)
                            {
                                pos1.Add(pos2[k]);
                            }
                            backGingivalBound.Add(pos1);
                        }
                    }
                    else
                    {
                        // breakPoint is only used by the wrap-around case below, where it keeps
                        // the first of two jumps.
                        int breakPoint = 0;

                        double xDistance = Math.Abs(frontBound[0].X - frontBound[frontBound.Count - 1].X);
                        double yDistance = Math.Abs(frontBound[0].Y - frontBound[frontBound.Count - 1].Y);

                        // Example: ends at x = 0 and x = 5 differ by more than 2, so the list is
                        // cut at its first jump without wrapping.
                        if (xDistance > 2 || yDistance > 2)
                        {
                            for (int k = 0; k < frontBound.Count() - 1; k++)
                            {
                                double xDis = Math.Abs(frontBound[k].X - frontBound[k + 1].X);
                                yDistance = Math.Abs(frontBound[k].Y - frontBound[k + 1].Y);
                                if (xDis > 2
                                || yDistance > 2)
                                {
                                    separator = k;
                                    break;
                                }

                            }

                            for (int k = 0; k <= separator; k++)
                            {
                                pos1.Add(frontBound[k]);
                            }

                            frontGingivalBound.Add(pos1);

                            pos1 = new List<NormalPoint>();

                            for (int k = separator + 1; k < frontBound.Count; k++)
                            {
                                pos1.Add(frontBound[k]);
                            }
                            backGingivalBound.Add(pos1);
                        }
                        else
                        {
                            // count stops the scan at the second jump. The part between the two
                            // jumps becomes back, and the wrapped rest becomes front.
                            int count = 0;
                            for (int k = 0; k < frontBound.Count() - 1; k++)
                            {
                                double xDis = Math.Abs(frontBound[k].X - frontBound[k + 1].X);
                                yDistance = Math.Abs(frontBound[k].Y - frontBound[k + 1].Y);
                                if (xDis > 2
                                || yDistance > 2)
                                {
                                    separator = k;
                                    count++;
                                }

                                // The check comes before breakPoint is updated, so after two jumps
                                // breakPoint still holds the first one.
                                if (count == 2)
                                {
                                    break;
                                }

                                breakPoint = separator;
                            }

                            for (int k = separator + 1; k < frontBound.Count; k++)
                            {
                                pos1.Add(frontBound[k]);
                            }
                            for (int k = 0; k <= breakPoint; k++)
                            {
                                pos1.Add(frontBound[k]);
                            }

                            frontGingivalBound.Add(pos1);

                            pos1 = new List<NormalPoint>();

                            for (int k = breakPoint + 1; k <= separator; k++)
                            {
                                pos1.Add(frontBound[k]);
                            }
                            backGingivalBound.Add(pos1);

                        }

                        //在循环中添加的后面一块的边界，在这里需要再添加一次才能都包含进去
                        //直接在循环中存储后面的，那么一半的情况会再缓冲区单独内存情况下出错
                        //添加直接存储数据会有一部分矛盾的情况需要处理，之前出错的原因。
                        if (i == totalEdgeNormalPoints.Count() - 2)
                        {
                            separator = 0;
                            pos1 = new List<NormalPoint>();
                            pos2 = new List<NormalPoint>();
                            for (int k = 0; k < totalEdgeNormalPoints[i + 1].Count() - 1; k++)
                            {
                                if (totalEdgeNormalPoints[i + 1][k].DistanceTo(totalEdgeNormalPoints[i + 1][k + 1]) > 1)
                                {
                                    separator = k;
                                    break;
                                }

                            }

                            for (int k = separator + 1; k < totalEdgeNormalPoints[i + 1].Count; k++)
                            {
                                pos2.Add(totalEdgeNormalPoints[i + 1][k]);
                            }
                            for (int k = 0; k <= separator; k++)
                            {
                                pos2.Add(totalEdgeNormalPoints[i + 1][k]);
                            }

                            for (int k = 0; k <= pos2.Count / 2; k++)
                            {
                                pos1.Add(pos2[k]);
                            }
                            frontGingivalBound.Add(pos1);


                            pos1 = new List<NormalPoint>();
                            for (int k = pos2.Count / 2; k < pos2.Count; k++)
                            {
                                pos1.Add(pos2[k]);
                            }
                            backGingivalBound.Add(pos1);
                        }
                    }


                    #endregion

                    #region
                    ///问题：如果右侧和左侧面边界排列起来不是按顺序或者说不是最好
                    ///重新排列边界，从而使得两侧顺序最好

                    #region
                    separator = 0;
                    // The rotation starts at the point after the first step longer than 1 between
                    // side-face points. If there is no such step, the order is kept.
                    for (int j = 0; j < sideFaceBound.Count - 1; j++)
                    {
                        if (sideFaceBound[j].DistanceTo(sideFaceBound[j + 1]) > 1)
                        {
                            separator = j + 1;
                            break;
                        }
                    }

                    List<NormalPoint> firNor = new List<NormalPoint>();
                    for (int j = separator; j < sideFaceBound.Count; j++)
                    {
                        firNor.Add(sideFaceBound[j]);
                    }
                    for (int j = 0; j < separator; j++)
                    {
                        firNor.Add(sideFaceBound[j]);
                    }
                    firstLoopRightSideFaceBound.Add(firNor);
                    #endregion

                    #region
                    separator = 0;
                    // rearBound is sorted by list index, so this rotation works on tooth i+1's
                    // face in its original edge-list order.
                    for (int j = 0; j < rearBound.Count - 1; j++)
                    {
                        if (rearBound.Values.ElementAt(j).DistanceTo(rearBound.Values.ElementAt(j + 1)) > 1)
                        {
                            separator = j + 1;
                            break;
                        }
                    }
                    firNor = new List<NormalPoint>();
                    for (int j = separator; j < rearBound.Count; j++)
                    {
                        firNor.Add(rearBound.Values.ElementAt(j));
                    }
                    for (int j = 0; j < separator; j++)
                    {
                        firNor.Add(rearBound.Values.ElementAt(j));
                    }
                    firstLoopLeftSideFaceBound.Add(firNor);
                    #endregion

                    #endregion //对Normal进行排序

                    #endregion
                }//end ploop

                // Both chain lists must have one entry per tooth, and none may be empty; otherwise
                // KnownException with GingivalBoundry is thrown.
                if (frontGingivalBound.Count != backGingivalBound.Count)
                {
                    throw new KnownException(KnownExceptionType.GingivalBoundry);
                }

                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    if (frontGingivalBound[i].Count == 0 || backGingivalBound[i].Count == 0)
                    {
                        throw new KnownException(KnownExceptionType.GingivalBoundry);
                    }
                }

                // Only front[i] is compared with both chains of tooth i+1, so an earlier swap
                // decides which chain the next comparison starts from.
                for (int i = 0; i < frontGingivalBound.Count - 1; i++)
                {

                    List<NormalPoint> temp = new List<NormalPoint>();
                    double[] tempDistance = new double[8];

                    //第一边界的左端，频闭边界的左端
                    tempDistance[0] = frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i + 1][0]);
                    //第一边界的左端到频闭边界的右端
                    tempDistance[1] = frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i + 1][frontGingivalBound[i + 1].Count - 1]);

                    //第一边界的右端，频闭边界的左端
                    tempDistance[2] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i + 1][0]);
                    //第一边界的右端的右端，频闭边界的右端
                    tempDistance[3] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i + 1][frontGingivalBound[i + 1].Count - 1]);

                    //第一边界的左端
                    tempDistance[4] = frontGingivalBound[i][0].DistanceTo(backGingivalBound[i + 1][0]);
                    //第一边界的左端到后边界的右端
                    tempDistance[5] = frontGingivalBound[i][0].DistanceTo(backGingivalBound[i + 1][backGingivalBound[i + 1].Count - 1]);

                    //第一边界的右端
                    tempDistance[6] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i + 1][0]);
                    //第一边界的右端到后边界的右端
                    tempDistance[7] = frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i + 1][backGingivalBound[i + 1].Count - 1]);


                    double minTempDis = double.MaxValue;
                    int index = -1;
                    for (int j = 0; j < 8; j++)
                    {
                        if (tempDistance[j] < minTempDis)
                        {
                            minTempDis = tempDistance[j];
                            index = j;
                        }
                    }



                    // Indices 0–3 mean the nearest chain is already front[i+1]. Any of 4–7 swaps
                    // the contents of tooth i+1's two chains.
                    if (index != 0 && index != 1 && index != 2 && index != 3)
                    {
                        temp.AddRange(frontGingivalBound[i + 1]);
                        frontGingivalBound[i + 1].Clear();
                        frontGingivalBound[i + 1].AddRange(backGingivalBound[i + 1]);
                        backGingivalBound[i + 1].Clear();
                        backGingivalBound[i + 1].AddRange(temp);
                    }



                }

                // Example: if the middle points of the first and last front chains are 10 apart
                // and those of the back chains are 14 apart, the two lists trade contents.
                if (frontGingivalBound[0][frontGingivalBound[0].Count / 2].DistanceTo(frontGingivalBound[frontGingivalBound.Count - 1][frontGingivalBound[frontGingivalBound.Count - 1].Count / 2]) < backGingivalBound[0][backGingivalBound[0].Count / 2].DistanceTo(backGingivalBound[backGingivalBound.Count - 1][backGingivalBound[backGingivalBound.Count - 1].Count / 2]))
                {
                    List<List<NormalPoint>> temp = new List<List<NormalPoint>>();
                    temp.AddRange(frontGingivalBound);
                    frontGingivalBound.Clear();
                    frontGingivalBound.AddRange(backGingivalBound);
                    backGingivalBound.Clear();
                    backGingivalBound.AddRange(temp);
                }

                ///如果靠的比较近，排序一下，使两边差距最小
                if (frontGingivalBound[0][0].DistanceTo(frontGingivalBound[1][0]) < frontGingivalBound[0][frontGingivalBound[0].Count - 1].DistanceTo(frontGingivalBound[1][0]))
                {
                    // Done only for the first chain; later chains are oriented by comparing them
                    // with the chain before them.
                    frontGingivalBound[0].Reverse();
                }


                //反转过来，让两个边界之间的距离越近越好
                for (int i = 1; i < frontGingivalBound.Count; i++)
                {
                    // Example: if the previous chain's end is 0.3 from this chain's last point and
                    // 4 from its first point, this chain is reversed.
                    if (frontGingivalBound[i][0].DistanceTo(frontGingivalBound[i - 1][frontGingivalBound[i - 1].Count - 1]) > frontGingivalBound[i][frontGingivalBound[i].Count - 1].DistanceTo(frontGingivalBound[i - 1][frontGingivalBound[i - 1].Count - 1]))
                    {
                        frontGingivalBound[i].Reverse();
                    }
                }

                // The back chains are oriented the same way. Front and back orientation are
                // decided separately.
                if (backGingivalBound[0][0].DistanceTo(backGingivalBound[1][0]) < backGingivalBound[0][backGingivalBound[0].Count - 1].DistanceTo(backGingivalBound[1][0]))
                {
                    backGingivalBound[0].Reverse();
                }
                //反转过来，让两个边界之间的距离越近越好
                for (int i = 1; i < backGingivalBound.Count; i++)
                {
                    if (backGingivalBound[i][0].DistanceTo(backGingivalBound[i - 1][backGingivalBound[i - 1].Count - 1]) > backGingivalBound[i][backGingivalBound[i].Count - 1].DistanceTo(backGingivalBound[i - 1][backGingivalBound[i - 1].Count - 1]))
                    {
                        backGingivalBound[i].Reverse();
                    }
                }


                //将侧边的区域的边界连接起来

                #region//连接边界
                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    // Tooth 0 and the last tooth each put one list object into both side lists, so
                    // their right and left entries stay identical.
                    if (i == 0)
                    {
                        rightSideFaceBound.Add(firstLoopRightSideFaceBound[i]);
                        leftSideFaceBound.Add(firstLoopRightSideFaceBound[i]);
                    }//end if
                    else if (i == frontGingivalBound.Count - 1)
                    {
                        rightSideFaceBound.Add(firstLoopLeftSideFaceBound[i - 1]);
                        leftSideFaceBound.Add(firstLoopLeftSideFaceBound[i - 1]);
                    }//end if
                    else
                    {
                        rightSideFaceBound.Add(firstLoopLeftSideFaceBound[i - 1]);

                        leftSideFaceBound.Add(firstLoopRightSideFaceBound[i]);
                    }
                }//end for
                #endregion


                #region//连接边界
                // The 0.8 test decides whether a face already starts at the front point it joins.
                // If not, it is reversed before both caps are added.
                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    if (i == 0)
                    {
                        if (rightSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][frontGingivalBound[i].Count - 1]) > 0.8)
                        {
                            rightSideFaceBound[i].Reverse();
                        }
                        rightSideFaceBound[i].Insert(0, frontGingivalBound[i][frontGingivalBound[i].Count - 1]);
                        rightSideFaceBound[i].Add(backGingivalBound[i][backGingivalBound[i].Count - 1]);

                    }//end if
                    else if (i == frontGingivalBound.Count - 1)
                    {
                        // The last tooth's shared face is capped with the first front point and
                        // the first back point, which lie toward the previous tooth.
                        if (rightSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][0]) > 0.8)
                        {
                            rightSideFaceBound[i].Reverse();
                        }
                        rightSideFaceBound[i].Insert(0, frontGingivalBound[i][0]);
                        rightSideFaceBound[i].Add(backGingivalBound[i][0]);

                    }//end if
                    else
                    {
                        if (rightSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][0]) > 0.8)
                        {
                            rightSideFaceBound[i].Reverse();
                        }
                        rightSideFaceBound[i].Insert(0, frontGingivalBound[i][0]);
                        rightSideFaceBound[i].Add(backGingivalBound[i][0]);

                        // An inner tooth's face toward the next tooth is capped with the last
                        // front point and the last back point.
                        if (leftSideFaceBound[i][0].DistanceTo(frontGingivalBound[i][frontGingivalBound[i].Count - 1]) > 0.8)
                        {
                            leftSideFaceBound[i].Reverse();
                        }
                        leftSideFaceBound[i].Insert(0, frontGingivalBound[i][frontGingivalBound[i].Count - 1]);
                        leftSideFaceBound[i].Add(backGingivalBound[i][backGingivalBound[i].Count - 1]);
                    }
                }//end for
                #endregion


                //通过整个牙床中间的点及其两边的点判断牙床的z轴
                if (frontGingivalBound[frontGingivalBound.Count / 2][frontGingivalBound[frontGingivalBound.Count / 2].Count / 2].Z > frontGingivalBound[frontGingivalBound.Count / 2][0].Z)
                {
                    // Only the middle tooth's front chain decides the direction, comparing its
                    // middle Z with its first point's Z.
                    isZAxisPositive = true;
                }
                else
                {
                    isZAxisPositive = false;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Keeps the order and count of the points and drops the normals.
        /// </summary>
        public static List<Point3D> NormalPointToPoint(List<NormalPoint> normalPoint)
        {
            List<Point3D> temp = new List<Point3D>();
            foreach (NormalPoint p in normalPoint)
            {
                temp.Add(p.Point);
            }
            return temp;
        }

        /// <summary>
        /// 计算模型Mesh的每个顶点相邻顶点Index的索引
        /// </summary>
        /// <param name="mesh"></param>
        /// <returns></returns>
        private List<int>[] CalcuteMeshPointToPointsInfo(Mesh mesh, List<IndexTriangle>[] pointToTris)
        {
            // Neighbours are the distinct other corners of each incident triangle, in the order
            // first seen. A vertex in no triangle gets an empty list. pointToTris must come from
            // the same mesh.
            List<int>[] point2Points = new List<int>[mesh.Vertices.Count()];
            for (int i = 0; i < mesh.Vertices.Count(); i++)
            {
                point2Points[i] = new List<int>();
            }

            for (int i = 0; i < mesh.Vertices.Count(); i++)
            {
                Dictionary<int, int> pointToPoints = new Dictionary<int, int>();
                // Seeding the set with i makes the ContainsKey checks skip the vertex itself. It
                // is removed again before the keys are copied out.
                pointToPoints.Add(i, 0);
                for (int j = 0; j < pointToTris[i].Count; j++)
                {
                    if (!pointToPoints.ContainsKey(pointToTris[i][j].V1))
                    {
                        pointToPoints.Add(pointToTris[i][j].V1, 0);

                    }

                    if (!pointToPoints.ContainsKey(pointToTris[i][j].V2))
                    {
                        pointToPoints.Add(pointToTris[i][j].V2, 0);
                    }

                    if (!pointToPoints.ContainsKey(pointToTris[i][j].V3))
                    {
                        pointToPoints.Add(pointToTris[i][j].V3, 0);
                    }
                }

                //因为字典运作机制问题，所有appendkey先添加进去在删除
                pointToPoints.Remove(i);
                // Every key left is a vertex sharing at least one triangle with i.
                foreach (int tempPoint in pointToPoints.Keys)
                {
                    point2Points[i].Add(tempPoint);
                }
            }
            return point2Points;
        }

        /// <summary>
        /// 计算模型Mesh的每个顶点相邻的三角形索引
        /// </summary>
        /// <param name="mesh"></param>
        /// <returns></returns>
        private List<IndexTriangle>[] CalculateMeshPointToTriangleInfo(Mesh mesh)
        {
            // Each triangle is appended to the lists of all three of its corners, so a list's
            // length is the number of triangles around that vertex. A corner index outside the
            // vertex array throws.
            List<IndexTriangle>[] pointToTris = new List<IndexTriangle>[mesh.Vertices.Count()];
            for (int i = 0; i < mesh.Vertices.Count(); i++)
            {
                pointToTris[i] = new List<IndexTriangle>();
            }

            for (int i = 0; i < mesh.Triangles.Count(); i++)
            {

                pointToTris[mesh.Triangles[i].V1].Add(mesh.Triangles[i]);
                pointToTris[mesh.Triangles[i].V2].Add(mesh.Triangles[i]);
                pointToTris[mesh.Triangles[i].V3].Add(mesh.Triangles[i]);
            }

            return pointToTris;
        }

        /// <summary>
        /// 获取模型Mesh的边界点的索引
        /// </summary>
        /// <param name="mesh"></param>
        /// <returns></returns>
        private List<int> GetBoundryPointIndexs(Mesh mesh)
        {
            // A closed mesh has no vertex with an open ring of triangles, so it gives an empty
            // list and raises this exception.
            List<int> boundary = GetBoundary(mesh);
            if (boundary == null || boundary.Count == 0)
            {
                throw new Exception("Get boundary points information faild, please check model file first!");
            }

            return boundary;
        }

        /// <summary>
        /// 获取边界点的索引
        /// </summary>
        /// <returns></returns>
        private List<int> GetBoundary(Mesh mesh)
        {
            // A vertex counts as boundary when its ring of triangles is open. Every corner of
            // every incident triangle, other than the vertex itself, is toggled in appendants. In
            // a closed ring each neighbour appears in two triangles and cancels out; at an open
            // edge the two end neighbours appear once and stay. Reads p2Tris for this mesh.
            Dictionary<int, int> isVisited = new Dictionary<int, int>();
            Dictionary<int, int> appendants = new Dictionary<int, int>();
            List<int> tooth = new List<int>();

            for (int i = 0; i < mesh.Vertices.Length; i++)
            {
                isVisited.Add(i, 0);
            }

            // The indices come out in the order vertices are enumerated, not traced around the
            // hole. Consecutive entries need not be neighbours, so the split code finds runs by
            // distance jumps.
            foreach (int i in isVisited.Keys)
            {
                // Example: around vertex i with triangles (i,a,b) and (i,b,c), a is added, b is
                // added and then removed, and c is added. a and c remain, so i is a boundary
                // vertex.
                for (int j = 0; j < p2Tris[i].Count; j++)
                {
                    if (appendants.ContainsKey(p2Tris[i][j].V1))
                    {
                        appendants.Remove(p2Tris[i][j].V1);
                    }
                    else
                    {
                        if (p2Tris[i][j].V1 != i)
                        {
                            appendants.Add(p2Tris[i][j].V1, 0);
                        }
                    }

                    if (appendants.ContainsKey(p2Tris[i][j].V2))
                    {
                        appendants.Remove(p2Tris[i][j].V2);
                    }
                    else
                    {
                        if (p2Tris[i][j].V2 != i)
                        {
                            appendants.Add(p2Tris[i][j].V2, 0);
                        }
                    }

                    if (appendants.ContainsKey(p2Tris[i][j].V3))
                    {
                        appendants.Remove(p2Tris[i][j].V3);
                    }
                    else
                    {
                        if (p2Tris[i][j].V3 != i)
                        {
                            appendants.Add(p2Tris[i][j].V3, 0);
                        }
                    }
                }
                // appendants is only cleared when it is not empty; an interior vertex has already
                // left it empty.
                if (appendants.Count() > 0)
                {
                    tooth.Add(i);
                    appendants.Clear();
                }
            }

            return tooth;
        }


        private List<int> GetLoopedLine(List<int> boundary)
        {
            try
            {
                // Depth-first search for a closed cycle that visits every boundary index once,
                // using p2Points adjacency. Returns the cycle in order, or null if there are fewer
                // than three points or no cycle exists. Example: boundary 1, 2, 3, 4 with edges
                // 1–2, 2–3, 3–4 and 4–1 returns 1, 2, 3, 4.
                List<int> sortedList = new List<int>();
                if (boundary.Count <= 2)
                {
                    return null;
                }

                // dict is the membership set; only neighbours found in it become candidates.
                Dictionary<int, int> dict = new Dictionary<int, int>();
                for (int i = 0; i < boundary.Count; i++)
                {
                    dict.Add(boundary[i], 0);
                }

                // One Path frame per vertex on the current path, holding its candidate neighbours
                // and which one is being tried. record and sortedList always grow and shrink
                // together.
                Stack<Path> record = new Stack<Path>();

                while (true)
                {
                    Path st;
                    int cur;
                    // Start: the first boundary index is the root, and its boundary neighbours are
                    // its candidates.
                    if (record.Count == 0)
                    {
                        st = new Path();
                        st.path = new List<int>();
                        st.iterator = 0;
                        for (int i = 0; i < p2Points[boundary[0]].Count; i++)
                        {
                            if (dict.ContainsKey(p2Points[boundary[0]][i]))
                            {
                                st.path.Add(p2Points[boundary[0]][i]);
                            }
                        }
                        record.Push(st);
                        sortedList.Add(boundary[0]);
                    }
                    else
                    {
                        // Path is a struct, so Peek returns a copy. Each change to iterator is
                        // stored back by popping and then pushing st.
                        st = record.Peek();
                        cur = st.path[st.iterator];
                        // Skips candidates already on the path. When a frame runs out, its vertex
                        // is dropped and the parent moves on. The search returns null once the
                        // root itself runs out.
                        while (sortedList.Contains(cur))
                        {
                            st.iterator++;
                            while (st.iterator + 1 > st.path.Count)
                            {
                                if (sortedList.Count == 1)
                                {
                                    return null;
                                }
                                sortedList.RemoveAt(sortedList.Count - 1);
                                record.Pop();
                                st = record.Peek();
                                st.iterator += 1;
                            }
                            cur = st.path[st.iterator];
                            record.Pop();
                            record.Push(st);
                        }

                        // Extends the path with cur and pushes a new frame listing cur's boundary
                        // neighbours.
                        if (dict.ContainsKey(cur))
                        {
                            Path newSt = new Path();
                            newSt.path = new List<int>();
                            newSt.iterator = 0;
                            for (int i = 0; i < p2Points[cur].Count; i++)
                            {
                                if (dict.ContainsKey(p2Points[cur][i]))
                                {
                                    newSt.path.Add(p2Points[cur][i]);
                                }
                            }
                            record.Push(newSt);
                            sortedList.Add(cur);
                        }
                        else
                        {

                            st.iterator++;
                            while (st.iterator + 1 > st.path.Count)
                            {
                                if (sortedList.Count == 1)
                                {
                                    return null;
                                }
                                sortedList.RemoveAt(sortedList.Count - 1);
                                record.Pop();
                                st = record.Peek();
                                st.iterator += 1;
                            }
                            record.Pop();
                            record.Push(st);

                        }

                        // Every boundary index is on the path. It is accepted if the last vertex
                        // is adjacent to the first; otherwise the last vertex is backed off and
                        // the search continues.
                        if (dict.Count == record.Count)
                        {
                            if (p2Points[sortedList[0]].Contains(sortedList[sortedList.Count - 1]))
                            {
                                return sortedList;
                            }
                            sortedList.RemoveAt(sortedList.Count - 1);
                            record.Pop();
                            st = record.Peek();
                            st.iterator++;
                            while (st.iterator + 1 > st.path.Count)
                            {
                                if (sortedList.Count == 1)
                                {
                                    return null;
                                }
                                sortedList.RemoveAt(sortedList.Count - 1);
                                record.Pop();
                                st = record.Peek();
                                st.iterator++;
                            }
                            record.Pop();
                            record.Push(st);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// 将边界点的索引转换成为Mesh中的顶点，并求其法向量
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private List<NormalPoint> PointToNormalPoint(Mesh mesh, List<int> point)
        {
            // The position comes from the mesh and the normal from PointNormal, which reads
            // p2Tris. This must therefore follow CalculateMeshPointToTriangleInfo for the same
            // mesh.
            List<NormalPoint> normalPoints = new List<NormalPoint>();
            for (int i = 0; i < point.Count; i++)
            {
                NormalPoint temp = new NormalPoint();
                temp.Point = mesh.Vertices[point[i]];
                temp.Normal = PointNormal(point[i], mesh);
                normalPoints.Add(temp);
            }
            return normalPoints;
        }

        /// <summary>
        /// 计算顶点的法向量
        /// </summary>
        /// <param name="point"></param>
        /// <param name="mesh"></param>
        /// <returns></returns>
        private Vector3D PointNormal(int point, Mesh mesh)
        {
            // An area-weighted mean of the unit face normals, then normalised. Example: a face of
            // area 1 with normal (0,0,1) and a face of area 3 with normal (1,0,0) give
            // (0.75,0,0.25), about (0.949,0,0.316) after normalising.
            Vector3D normal = new Vector3D(0, 0, 0);
            double aera = 0;
            for (int i = 0; i < p2Tris[point].Count; i++)
            {
                // The area is computed twice, once as the weight and once for the total. Dividing
                // by the total does not change the direction, which Normalize then fixes to unit
                // length.
                double tempAera = 1 * TriangleAera(p2Tris[point][i], mesh);
                aera += TriangleAera(p2Tris[point][i], mesh);

                normal += tempAera * TriangleNormal(p2Tris[point][i], mesh);
            }
            normal = normal / aera;
            normal.Normalize();
            return normal;
        }

        /// <summary>
        /// 计算三角形的法向量
        /// </summary>
        /// <param name="tri"></param>
        /// <param name="mesh"></param>
        /// <returns></returns>
        private Vector3D TriangleNormal(IndexTriangle tri, Mesh mesh)
        {
            // Edges from V1 to V2 and from V1 to V3. Their cross product follows the right-hand
            // rule, so the normal's side depends on the triangle's winding.
            Point3D p1 = mesh.Vertices[tri.V2] - mesh.Vertices[tri.V1];

            Point3D p2 = mesh.Vertices[tri.V3] - mesh.Vertices[tri.V1];

            Vector3D normal = new Vector3D();
            normal = Vector3D.Cross(p1, p2);
            normal.Normalize();
            return normal;
        }

        /// <summary>
        /// 计算三角形的面积
        /// </summary>
        /// <param name="tri"></param>
        /// <param name="mesh"></param>
        /// <returns></returns>
        private double TriangleAera(IndexTriangle tri, Mesh mesh)
        {
            // Heron's formula from the three side lengths. Sides 3, 4 and 5 give p = 6 and area
            // √(6·3·2·1) = 6.
            double d1 = mesh.Vertices[tri.V1].DistanceTo(mesh.Vertices[tri.V2]);
            double d2 = mesh.Vertices[tri.V1].DistanceTo(mesh.Vertices[tri.V3]);
            double d3 = mesh.Vertices[tri.V2].DistanceTo(mesh.Vertices[tri.V3]);
            double p = (d1 + d2 + d3) / 2;
            return Math.Sqrt(p * (p - d1) * (p - d2) * (p - d3));
        }

        /// <summary>
        /// 根据计算得到的牙齿数据调整牙齿的位置使其位于牙床的上方
        /// </summary>
        private void TranslateTooth()
        {
            // Picks one extreme point per front chain: the highest Z when isZAxisPositive is true,
            // the lowest otherwise. It builds a Vector3D from the middle, first and last picks,
            // turns it toward +Z or −Z, and rotates every tooth mesh about the X axis by its angle
            // to that axis.
            List<NormalPoint> vector = new List<NormalPoint>();

            Vector3D tempVector = new Vector3D(0, 0, 0);

            double angle = 0;


            if (isZAxisPositive)
            {
                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    double max = double.MinValue;
                    int index = 0;
                    for (int j = 0; j < frontGingivalBound[i].Count; j++)
                    {
                        if (frontGingivalBound[i][j].Z > max)
                        {
                            max = frontGingivalBound[i][j].Z;
                            index = j;
                        }
                    }
                    vector.Add(frontGingivalBound[i][index]);
                }

                tempVector = new Vector3D(vector[vector.Count / 2].Point, vector[0].Point, vector[vector.Count - 1].Point);
                if (tempVector.Z < 0)
                {
                    tempVector = -1 * tempVector;
                }
                // Dividing the dot product by Length gives the cosine against the unit axis, and
                // Acos returns an angle from 0 to π.
                angle = Math.Acos(Vector3D.Dot(tempVector, Vector3D.AxisZ) / tempVector.Length);
            }
            else
            {
                for (int i = 0; i < frontGingivalBound.Count; i++)
                {
                    double max = double.MaxValue;
                    int index = 0;
                    for (int j = 0; j < frontGingivalBound[i].Count; j++)
                    {
                        if (frontGingivalBound[i][j].Z < max)
                        {
                            max = frontGingivalBound[i][j].Z;
                            index = j;
                        }
                    }
                    vector.Add(frontGingivalBound[i][index]);
                }

                tempVector = new Vector3D(vector[vector.Count / 2].Point, vector[0].Point, vector[vector.Count - 1].Point);
                if (tempVector.Z > 0)
                {
                    tempVector = -1 * tempVector;
                }
                angle = Math.Acos(Vector3D.Dot(tempVector, -1 * Vector3D.AxisZ) / tempVector.Length);
            }

            // An angle above π/2 is replaced by 2π minus itself. Example: 2.0 rad becomes about
            // 4.283 rad.
            if (angle > Math.PI / 2)
            {
                angle = 2 * Math.PI - angle;
            }
            for (int i = 0; i < this.Tooth.Count; i++)
            {
                // Rotate changes each mesh in place. The chain lists and EdgeNormalPointWhole are
                // not rotated with the meshes.
                this.Tooth[i].Rotate(angle, Vector3D.AxisX);
            }
        }

        /// <summary>
        /// 平滑网格的边界
        /// </summary>
        /// <param name="mesh"></param>
        private void SmoothBoundary(Mesh mesh, List<int> bound)
        {
            // Runs six passes, with count going from 0 to 5. Each pass moves every listed vertex
            // halfway toward the midpoint of its two list neighbours, treating the list as a
            // closed loop, so bound must be in loop order.
            int count = 0;

            if (bound == null)
            {
                return;
            }

            do
            {
                Dictionary<int, Point3D> pointDic = new Dictionary<int, Point3D>();
                Dictionary<int, Point3D> resultDic = new Dictionary<int, Point3D>();

                for (int i = 0; i < bound.Count; i++)
                {
                    // Add throws if bound repeats an index. The positions read here are the ones
                    // left by the previous pass.
                    pointDic.Add(bound[i], mesh.Vertices[bound[i]]);
                }

                //0.5为一个比例因子，用于判断移动的距离的大小
                double scale = 0.5;
                for (int i = 0; i < pointDic.Count; i++)
                {
                    int pFront = i + 1;
                    int pBack = i - 1;

                    // For the last entry pFront wraps to 0; for the first entry pBack wraps to the
                    // last one.
                    if (pFront == pointDic.Count)
                    {
                        pFront = pFront - pointDic.Count;
                    }

                    if (pBack < 0)
                    {
                        pBack = pBack + pointDic.Count;
                    }

                    // Example: neighbours at (0,0,0) and (2,0,0) with the point at (1,1,0) give
                    // midpoint (1,0,0) and result (1,0.5,0). Every result uses this pass's old
                    // positions, so the update order does not matter.
                    Point3D mid = (pointDic.Values.ElementAt(pFront) + pointDic.Values.ElementAt(pBack)) / 2;


                    Point3D result = pointDic.Values.ElementAt(i) + scale * (mid - pointDic.Values.ElementAt(i));
                    resultDic.Add(pointDic.Keys.ElementAt(i), result);
                }

                pointDic = resultDic;

                // Results are written back by scanning every vertex index, so the mesh's own
                // Vertices array is changed.
                for (int i = 0; i < mesh.Vertices.Length; i++)
                {
                    if (resultDic.ContainsKey(i))
                    {
                        mesh.Vertices[i] = resultDic[i];
                    }
                }
                count++;
            } while (count <= 5);
        }

        /// <summary>
        /// 分割网格
        /// </summary>
        /// <param name="originalMesh"></param>
        /// <param name="restMesh"></param>
        public cymeTo.Outsource.MeshAlgorithm.ComputableMesh SplitMesh(cymeTo.Outsource.MeshAlgorithm.ComputableMesh originalMesh, out cymeTo.Outsource.MeshAlgorithm.ComputableMesh restMesh)
        {

            // Cuts originalMesh in two. The returned mesh holds every triangle touching a vertex
            // in needChangePoints; restMesh holds every triangle touching any other vertex, so
            // triangles along the seam go into both. needChangePoints is then rewritten to indices
            // of the returned mesh.
            Dictionary<int, int> unNeedChanged = new Dictionary<int, int>();
            for (int i = 0; i < this.needChangePoints.Count; i++)
            {
                foreach (int c in this.needChangePoints[i].Keys)
                {
                    if (!unNeedChanged.ContainsKey(c))
                    {
                        // Stores c minus the count so far, so c minus the stored value gives the
                        // new index, which equals the insertion order. Example: 5, 9 and 12 store
                        // 5, 8 and 10 and map to 0, 1 and 2.
                        unNeedChanged.Add(c, c - unNeedChanged.Count);
                    }
                }
            }

            // Vertices outside the change set, keyed by position, so vertices at the same position
            // merge into one index in restMesh. This map is built before unNeedChanged grows, so
            // seam vertices join it only through the triangle pass below.
            Dictionary<Point3D, int> duplicatedPoints = new Dictionary<Point3D, int>();
            for (int i = 0; i < originalMesh.Vertices.Length; i++)
            {
                if (!unNeedChanged.ContainsKey(i))
                {
                    if (!duplicatedPoints.ContainsKey(originalMesh.Vertices[i]))
                    {
                        duplicatedPoints.Add(originalMesh.Vertices[i], duplicatedPoints.Count);
                    }
                }
            }

            // Every triangle with at least one corner in the change set; the dictionary drops
            // repeats.
            Dictionary<IndexTriangle, int> dictTris = new Dictionary<IndexTriangle, int>();

            foreach (IndexTriangle tri in originalMesh.Triangles)
            {
                if (unNeedChanged.ContainsKey(tri.V1) || unNeedChanged.ContainsKey(tri.V2) || unNeedChanged.ContainsKey(tri.V3))
                {
                    if (!dictTris.ContainsKey(tri))
                    {
                        dictTris.Add(tri, 0);
                    }
                }
            }

            //将三角形中其他点加入到unNeedChanged中
            foreach (IndexTriangle tri in dictTris.Keys)
            {
                // Corners outside the set get the next new indices, so the returned mesh keeps
                // whole triangles.
                if (!unNeedChanged.ContainsKey(tri.V1))
                {
                    unNeedChanged.Add(tri.V1, tri.V1 - unNeedChanged.Count);
                }
                if (!unNeedChanged.ContainsKey(tri.V2))
                {
                    unNeedChanged.Add(tri.V2, tri.V2 - unNeedChanged.Count);
                }
                if (!unNeedChanged.ContainsKey(tri.V3))
                {
                    unNeedChanged.Add(tri.V3, tri.V3 - unNeedChanged.Count);
                }
            }



            List<IndexTriangle> indexTris = new List<IndexTriangle>();

            foreach (IndexTriangle tri in dictTris.Keys)
            {
                IndexTriangle tempTri = new IndexTriangle();
                tempTri.V1 = tri.V1 - unNeedChanged[tri.V1];
                tempTri.V2 = tri.V2 - unNeedChanged[tri.V2];
                tempTri.V3 = tri.V3 - unNeedChanged[tri.V3];
                indexTris.Add(tempTri);
            }


            // vs has one slot per entry, and key minus value is that entry's insertion position,
            // so every slot is filled exactly once.
            Point3D[] vs = new Point3D[unNeedChanged.Count];
            foreach (int key in unNeedChanged.Keys)
            {
                vs[key - unNeedChanged[key]] = new Point3D(originalMesh.Vertices[key].X, originalMesh.Vertices[key].Y, originalMesh.Vertices[key].Z);
            }
            Mesh resultMesh = new Mesh(vs, indexTris.ToArray());

            Dictionary<IndexTriangle, int> dictTris2 = new Dictionary<IndexTriangle, int>();
            foreach (IndexTriangle tri in originalMesh.Triangles)
            {
                // Rest triangles are those with any corner whose position is in duplicatedPoints,
                // including positions shared with change-set vertices.
                if (duplicatedPoints.ContainsKey(originalMesh.Vertices[tri.V1]) || duplicatedPoints.ContainsKey(originalMesh.Vertices[tri.V2]) || duplicatedPoints.ContainsKey(originalMesh.Vertices[tri.V3]))
                {
                    if (!dictTris2.ContainsKey(tri))
                    {
                        dictTris2.Add(tri, 0);
                    }
                }
            }

            //将三角形中其他点加入到duplicatedPoints中
            foreach (IndexTriangle tri in dictTris2.Keys)
            {
                if (!duplicatedPoints.ContainsKey(originalMesh.Vertices[tri.V1]))
                {
                    duplicatedPoints.Add(originalMesh.Vertices[tri.V1], duplicatedPoints.Count);
                }
                if (!duplicatedPoints.ContainsKey(originalMesh.Vertices[tri.V2]))
                {
                    duplicatedPoints.Add(originalMesh.Vertices[tri.V2], duplicatedPoints.Count);
                }
                if (!duplicatedPoints.ContainsKey(originalMesh.Vertices[tri.V3]))
                {
                    duplicatedPoints.Add(originalMesh.Vertices[tri.V3], duplicatedPoints.Count);
                }
            }

            List<IndexTriangle> indexTris2 = new List<IndexTriangle>();
            foreach (IndexTriangle tri in dictTris2.Keys)
            {

                indexTris2.Add(new IndexTriangle(duplicatedPoints[originalMesh.Vertices[tri.V1]], duplicatedPoints[originalMesh.Vertices[tri.V2]], duplicatedPoints[originalMesh.Vertices[tri.V3]]));
            }
            // The vertex array comes from Keys while the triangles use the stored values. Entries
            // are only ever added, so the two line up as long as keys enumerate in insertion
            // order.
            Mesh resultMesh2 = new Mesh(duplicatedPoints.Keys.ToArray(), indexTris2.ToArray());

            restMesh = new cymeTo.Outsource.MeshAlgorithm.ComputableMesh(resultMesh2);


            // Each set is remapped through unNeedChanged. Every key is present there, because the
            // first loop added all of them.
            List<Dictionary<int, int>> result = new List<Dictionary<int, int>>();
            for (int i = 0; i < needChangePoints.Count; i++)
            {
                Dictionary<int, int> tempChange = new Dictionary<int, int>();
                foreach (int j in needChangePoints[i].Keys)
                {
                    int tempResult = j - unNeedChanged[j];
                    if (!tempChange.ContainsKey(tempResult))
                    {
                        tempChange.Add(tempResult, 0);
                    }
                }
                result.Add(tempChange);
            }
            needChangePoints = result;
            return new cymeTo.Outsource.MeshAlgorithm.ComputableMesh(resultMesh);
        }

        /// <summary>
        /// 将网格牙齿展开
        /// </summary>
        public void ExpandBoundary()
        {
            // Indexes frontGingivalBound and backGingivalBound by tooth index, so a split must
            // have run first. Results are appended to ExFrontGingivaBound, ExBackGingivaBound and
            // BridgeMesh without clearing them, so repeated calls add duplicate entries.
            List<NormalPoint> frontTempGingivalBound;
            List<NormalPoint> backTempGingivalBound;
            List<Mesh> tempMeshDataSet;
            for (int i = 0; i < tooth.Count; i++)
            {
                ExpandBoundary(tooth[i], frontGingivalBound[i], backGingivalBound[i], out frontTempGingivalBound, out backTempGingivalBound, out tempMeshDataSet);
                ExFrontGingivaBound.Add(frontTempGingivalBound);
                ExBackGingivaBound.Add(backTempGingivalBound);
                BridgeMesh.AddRange(tempMeshDataSet);
            }
        }

        /// <summary>
        /// 将网格牙齿展开
        /// </summary>
        /// <param name="mesh"></param>
        private void ExpandBoundary(Mesh mesh, List<NormalPoint> front, List<NormalPoint> back, out List<NormalPoint> exFront, out List<NormalPoint> exBack, out List<Mesh> meshSet)
        {
            //常量参数
            double tolenrance = 0.002;
            // Each chain point moves 0.002 along its normal and 0.02 along the normalised sum of
            // the normal and the reverse of the grow axis. Example: normal (1,0,0) with the +Z
            // axis gives (0.707,0,−0.707), so the point moves by about (0.0161,0,−0.0141).
            double extendDis = 0.02;
            meshSet = new List<Mesh>();
            exFront = new List<NormalPoint>();
            exBack = new List<NormalPoint>();

            List<Point3D> tempFront = new List<Point3D>();
            List<Point3D> tempExFront = new List<Point3D>();//展开的每个点加入给这个集合
            Vector3D ffGV = Vector3D.AxisZ;

            //为每个点生成一个中间点而已
            /// frontGingivalBound作为参数，包含该槽牙一连串点的边界集
            if (!isZAxisPositive)
            {
                ffGV = -1 * Vector3D.AxisZ;
            }

            for (int i = 0; i < front.Count; i++)
            {
                Vector3D v1 = front[i].Normal;//边界点的法向量暂时加上的，边界点生长的向量
                v1.Normalize();
                Vector3D v2 = -1 * ffGV + v1;
                v2.Normalize();
                Point3D tempP1 = front[i].Point + v1 * tolenrance + v2 * extendDis;//对该点的grow方向加上生长偏移量，向量之和被生长
                tempExFront.Add(tempP1);
                tempFront.Add(front[i].Point);
            }

            List<Point3D> tempBack = new List<Point3D>();
            List<Point3D> tempExBack = new List<Point3D>();

            for (int i = 0; i < back.Count; i++)
            {
                Vector3D v1 = back[i].Normal;
                v1.Normalize();
                Vector3D v2 = -1 * ffGV + v1;
                v2.Normalize();
                Point3D tempP1 = back[i].Point + v1 * tolenrance + v2 * extendDis;
                tempExBack.Add(tempP1);
                tempBack.Add(back[i].Point);
            }

            // Index map for the extended mesh: original vertices keep their indices, new front
            // points come next, then new back points. Add throws if two original vertices, or two
            // new front points, share a position. Back points already present reuse their index.
            Dictionary<Point3D, int> meshPointIndex = new Dictionary<Point3D, int>();
   
            foreach (Point3D m in mesh.Vertices)//当前牙齿Mesh的所有点加入到这个集合
            {
                meshPointIndex.Add(m, meshPointIndex.Count);
            }
            foreach (Point3D m in tempExFront)
            {
                meshPointIndex.Add(m, meshPointIndex.Count);
            }
            foreach (Point3D m in tempExBack)
            {
                if (!meshPointIndex.ContainsKey(m))
                {
                    meshPointIndex.Add(m, meshPointIndex.Count);
                }
            }
            List<IndexTriangle> tris = new List<IndexTriangle>();
            foreach (IndexTriangle ind in mesh.Triangles)
            {
                tris.Add(ind);//当前牙齿的所有三角形索引加入到List中
            }

            // A strip between each chain and its offset copy. For points i and i+1, the triangles
            // are (f_i, f_{i+1}, e_i) and (f_{i+1}, e_{i+1}, e_i). A chain of k points gives
            // 2(k−1) triangles.
            for (int i = 0; i < tempExFront.Count - 1; i++)
            {
                int m = i + 1;
                IndexTriangle tri1 = new IndexTriangle(meshPointIndex[tempFront[i]], meshPointIndex[tempFront[m]], meshPointIndex[tempExFront[i]]);
                IndexTriangle tri2 = new IndexTriangle(meshPointIndex[tempFront[m]], meshPointIndex[tempExFront[m]], meshPointIndex[tempExFront[i]]);
                tris.Add(tri1);
                tris.Add(tri2);
            }

            for (int i = 0; i < tempExBack.Count - 1; i++)
            {
                int m = i + 1;
                IndexTriangle tri1 = new IndexTriangle(meshPointIndex[tempBack[i]], meshPointIndex[tempBack[m]], meshPointIndex[tempExBack[i]]);
                IndexTriangle tri2 = new IndexTriangle(meshPointIndex[tempBack[m]], meshPointIndex[tempExBack[m]], meshPointIndex[tempExBack[i]]);
                tris.Add(tri1);
                tris.Add(tri2);
            }

            List<int> frontIndex = new List<int>();
            List<int> backIndex = new List<int>();

            for (int i = 0; i < tempExFront.Count; i++)
            {
                frontIndex.Add(meshPointIndex[tempExFront[i]]);
            }
            for (int i = 0; i < tempExBack.Count; i++)
            {
                backIndex.Add(meshPointIndex[tempExBack[i]]);
            }


            // The vertex array comes from Keys while the triangles use the stored indices, so both
            // depend on insertion order being kept.
            Mesh mesh2 = new Mesh(meshPointIndex.Keys.ToArray(), tris.ToArray());


            // The extended mesh's boundary indices, as CalculateMeshSortBound returns them, are
            // smoothed in six passes. SmoothBoundary treats them as one closed loop.
            ComputableMesh cm7 = new ComputableMesh(mesh2);

            List<int> points = new List<int>();
            for (int i = 0; i < cm7.CalculateMeshSortBound.Length; i++)
            {
                points.Add(cm7.CalculateMeshSortBound[i]);
            }
            SmoothBoundary(mesh2, points); //对加入边界进行平滑处理

            // A second ComputableMesh is made after smoothing, so the normals and positions read
            // below come from the smoothed vertices.
            ComputableMesh cm6 = new ComputableMesh(mesh2);
            for (int i = 0; i < frontIndex.Count; i++)
            {
                NormalPoint tempNP = new NormalPoint();
                tempNP.Normal = ComputableMesh.PointNormal(frontIndex[i], cm6);
                tempNP.Point = cm6.Vertices[frontIndex[i]];
                exFront.Add(tempNP);
            }
            for (int i = 0; i < backIndex.Count; i++)
            {
                NormalPoint tempNP = new NormalPoint();
                tempNP.Normal = ComputableMesh.PointNormal(backIndex[i], cm6);
                tempNP.Point = cm6.Vertices[backIndex[i]];
                exBack.Add(tempNP);
            }

            List<Point3D> tempFixedExFront = new List<Point3D>();
            for (int i = 0; i < frontIndex.Count; i++)
            {
                tempFixedExFront.Add(cm6.Vertices[frontIndex[i]]);
            }
            // The gap between each original chain and its smoothed offset is filled with three
            // layers, which gives four strip meshes per chain.
            meshSet.AddRange(FillGumHole(tempFront, tempFixedExFront, 3));

            List<Point3D> tempFixedExBack = new List<Point3D>();
            for (int i = 0; i < backIndex.Count; i++)
            {
                tempFixedExBack.Add(cm6.Vertices[backIndex[i]]);
            }
            meshSet.AddRange(FillGumHole(tempBack, tempFixedExBack, 3));
        }

        private List<Mesh> FillGumHole(List<Point3D> original, List<Point3D> expand, int n)
        {
            // Builds n rows between original and expand, point by point. Row i sits i/(n+1) of the
            // way along the straight segment. It is then pushed by p·sin(remaining·w/v) along the
            // unit vector from the segment midpoint toward op, which lies one segment length from
            // original against the grow axis. expand needs at least as many points as original.
            double p = 0.1;
            double w = (3 * Math.PI) / 4;
            Vector3D grow = Vector3D.AxisZ;
            if (!isZAxisPositive)
            {
                grow = -1 * Vector3D.AxisZ;
            }

            List<List<Point3D>> tempSet = new List<List<Point3D>>();
            tempSet.Add(original);

            for (int i = 1; i <= n; i++)
            {
                List<Point3D> temp = new List<Point3D>();
                for (int j = 0; j < original.Count; j++)
                {
                    Vector3D vector1 = new Vector3D(original[j], expand[j]);
                    Point3D op = original[j] + -1 * grow * vector1.Length;
                    double v = vector1.Length;
                    double d = vector1.Length / (n + 1);
                    vector1.Normalize();
                    Vector3D temp1 = new Vector3D((original[j] + expand[j]) / 2, op);

                    temp1.Normalize();
                    Vector3D vector2 = temp1;
                    vector2.Normalize();
                    // Example with n = 3 and a segment of length 4: d = 1, and rows 1, 2 and 3
                    // have 3, 2 and 1 left. sin(9π/16) ≈ 0.981, sin(3π/8) ≈ 0.924 and sin(3π/16) ≈
                    // 0.556, giving offsets of about 0.098, 0.092 and 0.056. The sine reads p1
                    // before it is reassigned.
                    Point3D p1 = original[j] + vector1 * d * i;
                    p1 = p1 + p * vector2 * Math.Sin(p1.DistanceTo(expand[j]) * w / v);
                    temp.Add(p1);
                }
                tempSet.Add(temp);
            }
            tempSet.Add(expand);

            // The rows are original, the n built rows, and expand, n+2 in all, so n+1 strips are
            // made between consecutive rows.
            List<Mesh> resultSet = new List<Mesh>();
            for (int i = 0; i < n + 1; i++)
            {
                resultSet.Add(GenMesh(tempSet[i], tempSet[i + 1]));
            }
            return resultSet;
        }

        private Mesh GenMesh(List<Point3D> points1, List<Point3D> points2)
        {

            // Vertices are deduplicated by position, so a point in both rows becomes one vertex.
            // Triangles join points1[i] and points1[i+1] with points2[i] and points2[i+1]. points2
            // needs at least as many points as points1, and any extra points2 points stay
            // unconnected.
            Dictionary<Point3D, int> points = new Dictionary<Point3D, int>();

            foreach (Point3D p in points1)
            {
                if (!points.ContainsKey(p))
                {
                    points.Add(p, points.Count);
                }
            }

            foreach (Point3D p in points2)
            {
                if (!points.ContainsKey(p))
                {
                    points.Add(p, points.Count);
                }
            }

            List<IndexTriangle> tris = new List<IndexTriangle>();
            for (int i = 0; i < points1.Count - 1; i++)
            {
                int j = i + 1;

                IndexTriangle indTri1 = new IndexTriangle(points[points1[i]], points[points1[j]], points[points2[i]]);
                IndexTriangle indTri2 = new IndexTriangle(points[points1[j]], points[points2[j]], points[points2[i]]);

                tris.Add(indTri1);
                tris.Add(indTri2);
            }

            // The vertex array is taken from Keys, in the same order the indices were handed out
            // above.
            Mesh bridge = new Mesh(points.Keys.ToArray(), tris.ToArray());

            return bridge;
        }

        public void FindNeedChange(ComputableMesh cmesh, int index)
        {
            // Collects the vertices near bound index that should move with its tooth, and appends
            // them as the next entry of needChangePoints.
            List<int> bound = bounds[index];
            List<Point3D> pointsCopy = new List<Point3D>();
            for (int i = 0; i < bound.Count; i++)
            {
                pointsCopy.Add(cmesh.Vertices[bound[i]]);
            }
            // Each vector runs from a vertex to an unmoved copy of itself, so subtracting it below
            // leaves positions unchanged. Follow uses the same expressions with the copy
            // transformed.
            Dictionary<int, Vector3D> pointPointFix = new Dictionary<int, Vector3D>();
            for (int i = 0; i < bound.Count; i++)
            {
                Point3D tempP = cmesh.Vertices[bound[i]];
                Point3D ap = new Point3D(tempP.X, tempP.Y, tempP.Z);
                pointPointFix.Add(bound[i], new Vector3D(pointsCopy[i], ap));
            }

            // The vertices of every other bound; the search below stops when it reaches one of
            // them.
            Dictionary<int, int> isVisited = new Dictionary<int, int>();

            for (int i = 0; i < bounds.Count; i++)
            {
                if (i == index)
                {
                    continue;
                }
                for (int j = 0; j < bounds[i].Count; j++)
                {
                    if (!isVisited.ContainsKey(bounds[i][j]))
                    {
                        isVisited.Add(bounds[i][j], 0);
                    }
                }
            }

            List<int> tempAppendants = new List<int>();
            for (int j = 0; j < bound.Count; j++)
            {
                tempAppendants.Add(bound[j]);
            }
            Dictionary<int, int> tempIsVisited = new Dictionary<int, int>();

            int pointRecord = -1;
            // Breadth-first rings over cmesh.point2Points, starting from this bound. On the first
            // ring that holds another bound's vertex, that vertex becomes pointRecord and the
            // search ends. If none is reachable, pointRecord stays −1.
            while (tempAppendants.Count > 0)
            {
                Dictionary<int, int> tempROADS = new Dictionary<int, int>();
                for (int j = 0; j < tempAppendants.Count; j++)
                {
                    if (isVisited.ContainsKey(tempAppendants[j]))
                    {
                        tempROADS.Clear();
                        pointRecord = tempAppendants[j];
                        break;
                    }
                    if (!tempIsVisited.ContainsKey(tempAppendants[j]))
                    {
                        tempIsVisited.Add(tempAppendants[j], 0);
                        for (int k = 0; k < cmesh.point2Points[tempAppendants[j]].Count; k++)
                        {
                            if (!tempIsVisited.ContainsKey(cmesh.point2Points[tempAppendants[j]][k]))
                            {
                                if (!tempROADS.ContainsKey(cmesh.point2Points[tempAppendants[j]][k]))
                                {
                                    tempROADS.Add(cmesh.point2Points[tempAppendants[j]][k], 0);
                                }
                            }
                        } 
                    }
                }

                tempAppendants = tempROADS.Keys.ToList<int>();
            }

            double minDis = double.MaxValue;
            for (int i = 0; i < bound.Count; i++)
            {
                if (cmesh.Vertices[pointRecord].DistanceTo(cmesh.Vertices[bound[i]] - pointPointFix[bound[i]]) < minDis)
                {
                    minDis = cmesh.Vertices[pointRecord].DistanceTo(cmesh.Vertices[bound[i]] - pointPointFix[bound[i]]);
                }
            }
            // The influence radius is twice the distance from pointRecord to its nearest vertex of
            // this bound. Example: a nearest distance of 1.5 gives 3.
            minDis *= 2;

            Dictionary<int, int> tempDicRecordMinIndex = new Dictionary<int, int>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (pointPointFix.ContainsKey(i))
                {
                    continue;
                }
                if (isVisited.ContainsKey(i))
                {
                    continue;
                }
                // A quick cut-off: vertices more than 20 from the bound's first vertex are skipped
                // before the test against each bound vertex.
                if (cmesh.Vertices[i].DistanceTo(cmesh.Vertices[bound[0]] - pointPointFix[bound[0]]) > 20)
                {
                    continue;
                }
                for (int j = 0; j < bound.Count; j++)
                {
                    if (cmesh.Vertices[i].DistanceTo(cmesh.Vertices[bound[j]] - pointPointFix[bound[j]]) < minDis)
                    {
                        if (!tempDicRecordMinIndex.ContainsKey(i))
                        {
                            tempDicRecordMinIndex.Add(i, 0);
                        }
                    }
                }
            }

            // The entry is appended rather than stored at index, so bound k's entry is the k-th
            // one added.
            needChangePoints.Add(tempDicRecordMinIndex);
        }

        public Mesh GenMidGum(List<Point3D> points1, List<Point3D> points2, Point3D center)
        {
            List<Point3D> resultPoints = new List<Point3D>();


            // Distances between chain ends: first–first, first–last, last–first and last–last.
            // When the nearest pair is first–first or last–last, points2 is reversed in the
            // caller's own list, so the loop runs points1 and then points2 in one direction.
            double[] ds = { points1[0].DistanceTo(points2[0]), points1[0].DistanceTo(points2[points2.Count - 1]), points1[points1.Count - 1].DistanceTo(points2[0]), points1[points1.Count - 1].DistanceTo(points2[points2.Count - 1]) };

            double dsMin = double.MaxValue;
            int mark = -1;
            for (int i = 0; i < 4; i++)
            {
                if (dsMin > ds[i])
                {
                    dsMin = ds[i];
                    mark = i;
                }
            }
            if (mark == 0 || mark == 3)
            {
                points2.Reverse();
            }
            double avgDis = 0;
            for (int i = 0; i < points1.Count - 1; i++)
            {
                avgDis += points1[i].DistanceTo(points1[i + 1]);
            }
            for (int i = 0; i < points2.Count - 1; i++)
            {
                avgDis += points2[i].DistanceTo(points2[i + 1]);
            }
            // Average edge spacing over both chains. Together they need more than two points, or
            // the divisor is zero.
            avgDis = avgDis / (points1.Count + points2.Count - 2);
            // Gap points are placed every avgDis along the straight line. Example: avgDis 0.5 and
            // a gap of 1.7 give floor(3.4) = 3 points, at 0.5, 1.0 and 1.5.
            int possibleCount = (int)Math.Floor(points1[points1.Count - 1].DistanceTo(points2[0]) / avgDis);
            Vector3D v1 = new Vector3D(points1[points1.Count - 1], points2[0]);
            v1.Normalize();
            resultPoints.AddRange(points1);
            for (int i = 1; i <= possibleCount; i++)
            {
                resultPoints.Add(points1[points1.Count - 1] + i * v1 * avgDis);
            }
            possibleCount = (int)Math.Floor(points2[points2.Count - 1].DistanceTo(points1[0]) / avgDis);
            v1 = new Vector3D(points2[points2.Count - 1], points1[0]);
            v1.Normalize();
            resultPoints.AddRange(points2);
            for (int i = 1; i <= possibleCount; i++)
            {
                resultPoints.Add(points2[points2.Count - 1] + i * v1 * avgDis);
            }



            // The closed ring, made of points1, its gap fill, points2 and the gap fill back to the
            // start, is passed with center to Triangulation.GetherRepair.
            return Triangulation.GetherRepair(resultPoints, center, 5);
        }

        public void ResetBoundaries_OLD(ComputableMesh cmesh, List<ComputableMesh> newTooth)
        {
            // Maps exact positions to cmesh indices, keeping the first index for a repeated
            // position. A new tooth's boundary points with no exact match are dropped, so a bound
            // may come out shorter or empty.
            Dictionary<Point3D, int> myPoint2Index = new Dictionary<Point3D, int>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (!myPoint2Index.ContainsKey(cmesh.Vertices[i]))
                {
                    myPoint2Index.Add(cmesh.Vertices[i], i);
                }
            }
            bounds.Clear();
            for (int k = 0; k < newTooth.Count; k++)
            {
                List<int> tempFirTeeth = new List<int>();
                List<Point3D> temp = newTooth[k].GetBoundaryPoints();
                for (int i = 0; i < temp.Count; i++)
                {
                    if (myPoint2Index.ContainsKey(temp[i]))
                    {
                        tempFirTeeth.Add(myPoint2Index[temp[i]]);
                    }
                }

                bounds.Add(tempFirTeeth);
            }

        }

        public void ResetBoundaries (ComputableMesh cmesh, List<ComputableMesh> newTooth, double tol = 0.00001)
        {
            try
            {
                // The same mapping, but positions on both sides pass through
                // GeometryAlgorithm.NormalizePointDouble with the same tol. Points match whenever
                // that call returns equal values for them.
                Dictionary<Point3D, int> myPoint2Index = new Dictionary<Point3D, int>();
                for (int i = 0; i < cmesh.Vertices.Length; i++)
                {
                    Point3D temp = GeometryAlgorithm.NormalizePointDouble(new Point3D(cmesh.Vertices[i].X, cmesh.Vertices[i].Y, cmesh.Vertices[i].Z), tol);
                    if (!myPoint2Index.ContainsKey(temp))
                    {
                        myPoint2Index.Add(temp, i);
                    }
                }

                // bounds is rebuilt in newTooth order, so bound k belongs to newTooth[k].
                bounds.Clear();

                for (int k = 0; k < newTooth.Count; k++)
                {
                    List<int> tempFirTeeth = new List<int>();
                    List<Point3D> temp = newTooth[k].GetBoundaryPoints();
                    for (int i = 0; i < temp.Count; i++)
                    {
                        Point3D p = GeometryAlgorithm.NormalizePointDouble(temp[i], tol);
                        if (myPoint2Index.ContainsKey(p))
                        {
                            tempFirTeeth.Add(myPoint2Index[p]);
                        }
                    }

                    bounds.Add(tempFirTeeth);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void CalcGingivalFixedPoints(ComputableMesh gingival, List<List<int>> bounds, bool isUpper)
        {
            try
            {
                // The fixed set is the vertices within 0.01 of the top Z (isUpper) or the bottom
                // Z, plus every boundary index. Example: maxZ 12.345 fixes the vertices with Z
                // above 12.335.
                HashSet<int> fixedPoint = new HashSet<int>();
                double maxZ = double.MinValue;
                double minZ = double.MaxValue;
                for (int i = 0; i < gingival.Vertices.Length; i++)
                {
                    if (gingival.Vertices[i].Z > maxZ)
                    {
                        maxZ = gingival.Vertices[i].Z;
                    }
                    if (gingival.Vertices[i].Z < minZ)
                    {
                        minZ = gingival.Vertices[i].Z;
                    }
                }

                if (isUpper)
                {
                    for (int i = 0; i < gingival.Vertices.Length; i++)
                    {
                        if ((maxZ - gingival.Vertices[i].Z) < 0.01)
                        {
                            fixedPoint.Add(i);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < gingival.Vertices.Length; i++)
                    {
                        if ((gingival.Vertices[i].Z - minZ) < 0.01)
                        {
                            fixedPoint.Add(i);
                        }
                    }
                }

                // Checks the bounds parameter, not the field. The Z scan has already run when this
                // throws.
                if (bounds == null || bounds.Count == 0)
                {
                    throw new Exception("please calculate gingival bounds");
                }
                for (int i = 0; i < bounds.Count; i++)
                {
                    for (int j = 0; j < bounds[i].Count; j++)
                    {
                        fixedPoint.Add(bounds[i][j]);
                    }
                }

                // Replaces, rather than merges with, any earlier set.
                gingivalFixedPoint = fixedPoint;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Follow(ComputableMesh cmesh, Transformation trans, int index)
        {
            // Moves bound index by trans and drags its needChangePoints entry after it with a
            // linear fall-off. All changes are written into cmesh.Vertices.
            List<int> bound = bounds[index];
            List<Point3D> pointsCopy = new List<Point3D>();
            for (int i = 0; i < bound.Count; i++)
            {
                pointsCopy.Add(cmesh.Vertices[bound[i]]);
            }
            Dictionary<int, Vector3D> pointPointFix = new Dictionary<int, Vector3D>();
            for (int i = 0; i < bound.Count; i++)
            {
                Point3D tempP = cmesh.Vertices[bound[i]];
                Point3D ap = new Point3D(tempP.X, tempP.Y, tempP.Z);
                // A copy is transformed and written back, and its displacement from the old
                // position is kept for each vertex.
                ap.TransformBy(trans);
                cmesh.Vertices[bound[i]] = ap;
                pointPointFix.Add(bound[i], new Vector3D(pointsCopy[i], ap));
            }

            Dictionary<int, int> isVisited = new Dictionary<int, int>();

            for (int i = 0; i < bounds.Count; i++)
            {
                if (i == index)
                {
                    continue;
                }
                for (int j = 0; j < bounds[i].Count; j++)
                {
                    if (!isVisited.ContainsKey(bounds[i][j]))
                    {
                        isVisited.Add(bounds[i][j], 0);
                    }
                }
            }

            // The same breadth-first search as in FindNeedChange. The bound vertices have already
            // moved, but the walk only follows connectivity.
            List<int> tempAppendants = new List<int>();
            for (int j = 0; j < bound.Count; j++)
            {
                tempAppendants.Add(bound[j]);
            }
            Dictionary<int, int> tempIsVisited = new Dictionary<int, int>();

            int pointRecord = -1;
            while (tempAppendants.Count > 0)
            {
                Dictionary<int, int> tempROADS = new Dictionary<int, int>();
                for (int j = 0; j < tempAppendants.Count; j++)
                {
                    if (isVisited.ContainsKey(tempAppendants[j]))
                    {
                        tempROADS.Clear();
                        pointRecord = tempAppendants[j];
                        break;
                    }
                    if (!tempIsVisited.ContainsKey(tempAppendants[j]))
                    {
                        tempIsVisited.Add(tempAppendants[j], 0);
                        for (int k = 0; k < cmesh.point2Points[tempAppendants[j]].Count; k++)
                        {
                            if (!tempIsVisited.ContainsKey(cmesh.point2Points[tempAppendants[j]][k]))
                            {
                                if (!tempROADS.ContainsKey(cmesh.point2Points[tempAppendants[j]][k]))
                                {
                                    tempROADS.Add(cmesh.point2Points[tempAppendants[j]][k], 0);
                                }
                            }
                        }
                    }
                }

                tempAppendants = tempROADS.Keys.ToList<int>();
            }

            double minDis = double.MaxValue;
            for (int i = 0; i < bound.Count; i++)
            {
                // Vertices[b] minus its displacement gives b's old position, so distances are
                // measured to where the boundary was before the move.
                if (cmesh.Vertices[pointRecord].DistanceTo(cmesh.Vertices[bound[i]] - pointPointFix[bound[i]]) < minDis)
                {
                    minDis = cmesh.Vertices[pointRecord].DistanceTo(cmesh.Vertices[bound[i]] - pointPointFix[bound[i]]);
                }
            }
            minDis *= 2;

            HashSet<int> follows = new HashSet<int>();
            // These indices must refer to cmesh. After SplitMesh they refer to the mesh it
            // returned.
            foreach (int t in needChangePoints[index].Keys)
            {
                follows.Add(t);

                int minIndex = -1;
                double startMinDis = double.MaxValue;
                for (int i = 0; i < bound.Count; i++)
                {
                    if (cmesh.Vertices[t].DistanceTo(cmesh.Vertices[bound[i]] - pointPointFix[bound[i]]) < startMinDis)
                    {
                        startMinDis = cmesh.Vertices[t].DistanceTo(cmesh.Vertices[bound[i]] - pointPointFix[bound[i]]);
                        minIndex = bound[i];
                    }

                }





                Point3D tp = cmesh.Vertices[t];
                Point3D ap = new Point3D(tp.X, tp.Y, tp.Z);
                if (startMinDis > minDis)
                {
                    continue;
                }
                // The weight falls linearly from 1 at the boundary to 0 at minDis. Example: minDis
                // 3, distance 1 and displacement (0,0,0.6) give weight 2/3 and a move of
                // (0,0,0.4). Vertices beyond minDis stay put.
                Vector3D vecFix = pointPointFix[minIndex] * (1 - startMinDis / minDis);

                cmesh.Vertices[t] = new Point3D(ap.X + vecFix.X, ap.Y + vecFix.Y, ap.Z + vecFix.Z);
            }
        }

        /// <summary>
        /// GetLoopedLine's search frame: the candidate list, which copies share by reference, and
        /// the index of the candidate being tried. As a value type, a changed copy must be pushed
        /// back onto the stack.
        /// </summary>
        private struct Path
        {
            public List<int> path;
            public int iterator;
        }
    }
}
