/*
 * Holds a dental scan as a pink-coloured ComputableMesh and lets the caller cut it tooth by tooth.
 * A closed vertex loop in curBoundary, refined by StartBoundaryAdjust and EndBoundaryAdjust,
 * selects the triangles in dealingToothTriangle; DivideOneTooth turns them into a ToothModel, and
 * TeethUpdate rebuilds the remaining gum with compacted vertex numbers. The loops in boundaries,
 * the set boundarySet and the keys of featuresIndex use the gum mesh's current numbering, so each
 * step that replaces cmesh renumbers them. GenerateGingiva later cuts out the gum between
 * neighbouring teeth and refills each gap with a triangulated patch, while Follow drags gum
 * vertices along when one tooth's loop moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace cymeTo.DynamicGingiva
{
    /// <summary>
    /// 3D模型相关数据
    /// </summary>
    public class TeethModel
    {
        /// <summary>
        /// 计算模型
        /// </summary>
        ComputableMesh cmesh;

        /// <summary>
        /// 牙齿列表
        /// </summary>
        List<ToothModel> teeth = new List<ToothModel>();

        /// <summary>
        /// 当前三角形规划区域
        /// </summary>
        List<IndexTriangle> dealingToothTriangle = new List<IndexTriangle>();

        /// <summary>
        /// 当前绘制的轮廓线
        /// </summary>
        public List<int> curBoundary = new List<int>();

        /// <summary>
        /// 防止重复选择
        /// </summary>
        Dictionary<int, int> boundarySet = new Dictionary<int, int>();

        /// <summary>
        /// 是否被识别
        /// </summary>
        bool isRecognized = false;

        /// <summary>
        /// 调整边界
        /// </summary>
        List<int> adjustBoundary = new List<int>();
        /// <summary>
        /// 调整边界的点的起始位置
        /// </summary>
        int adjustStart = -1;
        /// <summary>
        /// 调整边界的点的结束位置
        /// </summary>
        int adjustEnd = -1;

        /// <summary>
        /// 切牙时处理的点，认为是冠线下方的点
        /// </summary>
        int identifyPoint;

        /// <summary>
        /// 边界列表
        /// </summary>
        public List<List<int>> boundaries = new List<List<int>>();

        /// <summary>
        /// 标识点
        /// </summary>
        Dictionary<int, int> featuresIndex = new Dictionary<int, int>();

        /// <summary>
        /// 视口
        /// </summary>
        ViewportLayout eyeshot;

        /// <summary>
        /// 记录已经优化过的点
        /// </summary>
        Dictionary<Point3D, int> hasRevised = new Dictionary<Point3D, int>();

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="eyeshot">视口</param>
        /// <param name="mesh">网格</param>
        public TeethModel(ViewportLayout eyeshot, Mesh mesh)
        {
            // The viewport is kept so later steps can redraw it; every display method here clears
            // all its entities before adding its own.
            this.eyeshot = eyeshot;
            // Each vertex is rebuilt as a new pink PointRGB with the same coordinates, so the
            // vertices of cmesh are objects separate from the caller's mesh. Follow and
            // Follow_backup later cast gum vertices to PointRGB, and this copy, like the rebuilds
            // in TeethUpdate and GetGingiva, is what gives them that type.
            PointRGB[] originMeshVertices = new PointRGB[mesh.Vertices.Length];
            for (int i = 0; i < originMeshVertices.Length; i++)
            {
                originMeshVertices[i] = new PointRGB(mesh.Vertices[i].X, mesh.Vertices[i].Y, mesh.Vertices[i].Z, System.Drawing.Color.Pink);
            }

            // Triangles are copied index for index, so vertex i of the caller's mesh stays vertex
            // i here and indices the caller holds still name the same points until the first cut
            // renumbers the gum.
            IndexTriangle[] tri = new IndexTriangle[mesh.Triangles.Length];
            for (int i = 0; i < tri.Length; i++)
            {
                tri[i] = new IndexTriangle(mesh.Triangles[i].V1, mesh.Triangles[i].V2, mesh.Triangles[i].V3);
            }

            Mesh originMesh = new Mesh(originMeshVertices, tri);

            // Every later method reads vertices, triangles and the p2Points lists through cmesh,
            // and each cut replaces this object with a newly built one.
            cmesh = new ComputableMesh(originMesh);
        }

        /// <summary>
        /// 获取3D牙模列表
        /// </summary>
        /// <returns>获取牙列表</returns>
        public List<ToothModel> GetTeethList()
        {
            // Returns the live list itself, so teeth added by DivideOneTooth or removed by ReCut
            // also show up in a list obtained earlier.
            return this.teeth;
        }

        /// <summary>
        /// 获取当前模型数据
        /// </summary>
        /// <returns>返回当前模型数据</returns>
        public Mesh GetMesh()
        {
            // The Mesh belongs to the current cmesh; once DivideOneTooth has run, its TeethUpdate
            // step builds a new ComputableMesh, so a Mesh fetched before that no longer reflects
            // the gum model.
            return cmesh.Mesh;
        }

        /// <summary>
        /// 开始某个牙齿的分割，清空已经切割的部分
        /// </summary>
        public void GetReadyForDrawLine()
        {
            // Only the loop and the flag are reset here; dealingToothTriangle and adjustBoundary
            // keep their contents, and EndBoundaryAdjust is the step that refills
            // dealingToothTriangle.
            curBoundary.Clear();
            isRecognized = false;
        }

        /// <summary>
        /// 标注边界调整的起始位置
        /// </summary>
        /// <param name="start">起始位置的点</param>
        public void StartBoundaryAdjust(int start)
        {
            // Storing the start arms EndBoundaryAdjust, which returns at once while adjustStart is
            // -1. The start has to be a vertex of curBoundary, because EndBoundaryAdjust looks up
            // its position in that loop and a missing key throws.
            adjustStart = start;
            // The stretch for this adjustment begins empty: an existing list is cleared, and a
            // null one is replaced with a new list.
            if (adjustBoundary == null)
            {
                adjustBoundary = new List<int>();
            }
            else
            {
                adjustBoundary.Clear();
            }
            return;
        }

        /// <summary>
        /// 标注边界调整的结束位置
        /// </summary>
        /// <param name="end">结束位置的点</param>
        /// <returns>如果调整成功，不怎么两处理，调用方按照最新的curBoundary进行处理，若调整失败，则用之前的点</returns>
        public void EndBoundaryAdjust(int end)
        {
            // The start is read and adjustStart set back to -1 before any check, so every return
            // path leaves no pending adjustment and a second call without a new
            // StartBoundaryAdjust returns immediately.
            int realStart = adjustStart;
            this.adjustStart = -1;
            if (realStart == -1)
            {
                return;
            }
            // Like the start, adjustEnd must be a vertex of curBoundary: both are looked up in
            // indexPre below, and a vertex missing from the loop raises KeyNotFoundException.
            this.adjustEnd = end;
            if (curBoundary == null)
            {
                return;
            }

            #region 1. 边界线调整前准备工作
            // The stretch gathered since StartBoundaryAdjust is taken over and adjustBoundary gets
            // a fresh list, so one stretch is used at most once; a null or empty stretch ends the
            // call with curBoundary unchanged.
            List<int> originBoundary = adjustBoundary;
            this.adjustBoundary = new List<int>();
            if (originBoundary == null)
            {
                return;
            }
            if (originBoundary.Count == 0)
            {
                return;
            }

            // adjustRangeBoundary is a separate copy of the loop, so the positions read by the
            // walks below stay fixed even though curBoundary is reassigned later in this method.
            List<int> adjustRangeBoundary = new List<int>();
            for (int i = 0; i < this.curBoundary.Count; i++)
            {
                adjustRangeBoundary.Add(this.curBoundary[i]);
            }

            // 前一段轮廓线中点的索引值
            Dictionary<int, int> indexPre = new Dictionary<int, int>();
            // Maps each loop vertex to its position. Dictionary.Add throws on a repeated key, so
            // curBoundary must list each vertex once, and building indexPost puts the same rule on
            // the new stretch.
            for (int i = 0; i < adjustRangeBoundary.Count; i++)
            {
                indexPre.Add(adjustRangeBoundary[i], i);
            }

            // 后一段轮廓线中点的索引值
            Dictionary<int, int> indexPost = new Dictionary<int, int>();
            for (int i = 0; i < originBoundary.Count; i++)
            {
                indexPost.Add(originBoundary[i], i);
            }


            // direction is the step, +1 or -1 in loop position, that reaches the end from the
            // start the short way round. In a loop of 10 with the start at 2 and the end at 5 the
            // gap 3 is under 10/2, giving +1; start 2 and end 9 give a gap of 7, so -1, stepping
            // 2,1,0,9.
            int direction = 0;
            if (indexPre[realStart] < indexPre[adjustEnd])
            {
                if (indexPre[adjustEnd] - indexPre[realStart] < adjustRangeBoundary.Count / 2)
                {
                    direction = 1;
                }
                else
                {
                    direction = -1;
                }
            }
            else
            {
                if (indexPre[realStart] - indexPre[adjustEnd] < adjustRangeBoundary.Count / 2)
                {
                    direction = -1;
                }
                else
                {
                    direction = 1;
                }
            }
            #endregion

            #region 2. 两条轮廓线修剪的方法 -- 1. 采用下对边界线的修剪方法进行修剪

            // 根据实际情况选择较小的一端作为需要修剪的一段做修剪
            List<int> pr1 = new List<int>();
            // pr1 steps against direction, the long way from start to end, and pr2 steps with it,
            // the short way; both begin at the start vertex and end at the end vertex, and the
            // index wraps at both ends of the list. For the loop of 10 with start 2, end 5 and +1,
            // pr2 is v2,v3,v4,v5 and pr1 is v2,v1,v0,v9,v8,v7,v6,v5. If start and end coincide,
            // both are just the end vertex.
            for (int i = indexPre[realStart]; i != indexPre[adjustEnd]; )
            {
                pr1.Add(adjustRangeBoundary[i]);
                i -= direction;
                if (i < 0)
                {
                    i += adjustRangeBoundary.Count;
                }
                if (i >= adjustRangeBoundary.Count)
                {
                    i -= adjustRangeBoundary.Count;
                }
            }
            pr1.Add(adjustEnd);
            List<int> pr2 = new List<int>();
            for (int i = indexPre[realStart]; i != indexPre[adjustEnd]; )
            {
                pr2.Add(adjustRangeBoundary[i]);
                i += direction;
                if (i < 0)
                {
                    i += adjustRangeBoundary.Count;
                }
                if (i >= adjustRangeBoundary.Count)
                {
                    i -= adjustRangeBoundary.Count;
                }
            }
            pr2.Add(adjustEnd);

            // Forces the new stretch to begin exactly at the start vertex. If the start is in the
            // stretch, the entries before it are dropped; otherwise rings are grown outward from
            // the start through p2Points until they reach the stretch's first vertex, and one
            // vertex per ring is prepended back to the start.
            while (originBoundary[0] != realStart)
            {
                if (originBoundary.Contains(realStart))
                {
                    originBoundary.RemoveAt(0);
                }
                else
                {
                    // shortestRoad labels each reached vertex with its ring number, the start
                    // being ring 0; the search stops after the ring that contains the stretch's
                    // first vertex, so that vertex has to be reachable from the start.
                    Dictionary<int, int> shortestRoad = new Dictionary<int, int>();
                    List<int> curPoint = new List<int>();
                    curPoint.Add(realStart);
                    int labels = 0;
                    while (!shortestRoad.ContainsKey(originBoundary[0]))
                    {
                        List<int> nextPoint = new List<int>();
                        for (int i = 0; i < curPoint.Count; i++)
                        {
                            if (!shortestRoad.ContainsKey(curPoint[i]))
                            {
                                shortestRoad.Add(curPoint[i], labels);
                                for (int j = 0; j < cmesh.p2Points[curPoint[i]].Count; j++)
                                {
                                    if (!shortestRoad.ContainsKey((cmesh.p2Points[curPoint[i]][j])))
                                    {
                                        nextPoint.Add(cmesh.p2Points[curPoint[i]][j]);
                                    }
                                }
                            }
                        }
                        labels++;
                        curPoint = nextPoint;
                    }
                    
                    // Walking back down the rings: if the head lies in ring 3, labels ends at 4,
                    // so i runs 2, 1, 0 and each pass prepends the first vertex of that ring, in
                    // dictionary order, that appears in the current head's p2Points list. The last
                    // one prepended is the start, which ends the outer while.
                    for (int i = labels - 2; i >= 0; i--)
                    {
                        foreach (int item in shortestRoad.Keys)
                        {
                            if (shortestRoad[item] == i)
                            {
                                if (cmesh.p2Points[originBoundary[0]].Contains(item))
                                {
                                    originBoundary.Insert(0, item);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // The tail gets the same trimming or path growing so the stretch ends exactly at
            // adjustEnd; here the ring search starts from the end vertex and path vertices are
            // appended instead of prepended.
            while (originBoundary[originBoundary.Count - 1] != adjustEnd)
            {
                if (originBoundary.Contains(adjustEnd))
                {
                    originBoundary.RemoveAt(originBoundary.Count - 1);
                }
                else
                {
                    Dictionary<int, int> shortestRoad = new Dictionary<int, int>();
                    List<int> curPoint = new List<int>();
                    curPoint.Add(adjustEnd);
                    int labels = 0;
                    while (!shortestRoad.ContainsKey(originBoundary[originBoundary.Count - 1]))
                    {
                        List<int> nextPoint = new List<int>();
                        for (int i = 0; i < curPoint.Count; i++)
                        {
                            if (!shortestRoad.ContainsKey(curPoint[i]))
                            {
                                shortestRoad.Add(curPoint[i], labels);
                                for (int j = 0; j < cmesh.p2Points[curPoint[i]].Count; j++)
                                {
                                    if (!shortestRoad.ContainsKey((cmesh.p2Points[curPoint[i]][j])))
                                    {
                                        nextPoint.Add(cmesh.p2Points[curPoint[i]][j]);
                                    }
                                }
                            }
                        }
                        labels++;
                        curPoint = nextPoint;
                    }
                    
                    for (int i = labels - 2; i >= 0; i--)
                    {
                        foreach (int item in shortestRoad.Keys)
                        {
                            if (shortestRoad[item] == i)
                            {
                                if (cmesh.p2Points[originBoundary[originBoundary.Count - 1]].Contains(item))
                                {
                                    originBoundary.Add(item);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // revisedAdjustBoundary copies the trimmed stretch before any arc is added, because
            // originBoundary itself is about to be closed with the other arc.
            List<int> revisedAdjustBoundary = new List<int>();

            for (int i = 0; i < originBoundary.Count; i++)
            {
                revisedAdjustBoundary.Add(originBoundary[i]);
            }

            // Inserting each inner vertex of pr2 at index 0 reverses it: with pr2 = v2,v3,v4,v5
            // the list becomes v4,v3,v2,…stretch…,v5, a closed loop of the new stretch plus the
            // short arc. The pr1 step below closes originBoundary with the long arc instead,
            // v6,v7,v8,v9,v0,v1,v2,…,v5 in the example, so that candidate replaces the short arc.
            for (int i = 1; i < pr2.Count - 1; i++)
            {
                revisedAdjustBoundary.Insert(0, pr2[i]);
            }

            for (int i = 1; i < pr1.Count - 1; i++)
            {
                originBoundary.Insert(0, pr1[i]);
            }
            #endregion

            // Removes self-crossings one at a time. For the first pair of equal vertices at i < j,
            // a gap under half the list removes entries i to j-1, the small detour; otherwise only
            // entries i to j-1 are kept. With 10 entries and a repeat at 2 and 4, entries 2 and 3
            // go; with a repeat at 1 and 8, entries 1 to 7 remain. The sweep repeats until no
            // vertex appears twice.
            bool isExitLoop;
            do
            {
                isExitLoop = false;
                for (int i = 0; i < originBoundary.Count - 1; i++)
                {
                    for (int j = i + 1; j < originBoundary.Count; j++)
                    {
                        if (originBoundary[i] == originBoundary[j])
                        {
                            isExitLoop = true;
                            if (j - i < originBoundary.Count / 2)
                            {
                                originBoundary.RemoveRange(i, j - i);
                                break;
                            }
                            else
                            {
                                originBoundary.RemoveRange(j, originBoundary.Count - j);
                                originBoundary.RemoveRange(0, i);
                                break;
                            }
                        }
                    }

                    if (isExitLoop)
                    {
                        break;
                    }
                }
            } while (isExitLoop);

            // GetLoopedLine turns the vertex list into the loop that becomes curBoundary; a null
            // result ends the adjustment with curBoundary and dealingToothTriangle as they were.
            List<int> tempBoundary = ComputableMesh.GetLoopedLine(cmesh, originBoundary);
            if (tempBoundary == null)
            {
                this.adjustStart = -1;
                this.adjustEnd = -1;
                return;
            }
            this.curBoundary = tempBoundary;
            this.adjustStart = -1;
            this.adjustEnd = -1;

            tempBoundary = new List<int>();
            // Every loop vertex gets status 0 for GetContentTriangles, which is seeded with
            // identifyPoint; Add throws if the returned loop lists a vertex twice.
            Dictionary<int, int> mapStatus = new Dictionary<int, int>();
            for (int i = 0; i < curBoundary.Count; i++)
            {
                mapStatus.Add(curBoundary[i], 0);
            }
            IndexTriangle[] content = ComputableMesh.GetContentTriangles(cmesh, mapStatus, identifyPoint);
            // When the enclosed region holds more than half of all triangles, the candidate closed
            // by the short arc is used instead, passing through the same self-crossing removal,
            // GetLoopedLine and content query. Only this one retry is made, and its region is kept
            // whatever its size.
            if (content.Length > cmesh.Triangles.Length / 2)
            {
                originBoundary = revisedAdjustBoundary;
                do
                {
                    isExitLoop = false;
                    for (int i = 0; i < originBoundary.Count - 1; i++)
                    {
                        for (int j = i + 1; j < originBoundary.Count; j++)
                        {
                            if (originBoundary[i] == originBoundary[j])
                            {
                                isExitLoop = true;
                                if (j - i < originBoundary.Count / 2)
                                {
                                    originBoundary.RemoveRange(i, j - i);
                                    break;
                                }
                                else
                                {
                                    originBoundary.RemoveRange(j, originBoundary.Count - j);
                                    originBoundary.RemoveRange(0, i);
                                    break;
                                }
                            }
                        }

                        if (isExitLoop)
                        {
                            break;
                        }
                    }
                } while (isExitLoop);

                tempBoundary = ComputableMesh.GetLoopedLine(cmesh, originBoundary);
                if (tempBoundary == null)
                {
                    this.adjustStart = -1;
                    this.adjustEnd = -1;
                    return;
                }
                this.curBoundary = tempBoundary;
                this.adjustStart = -1;
                this.adjustEnd = -1;

                tempBoundary = new List<int>();
                mapStatus = new Dictionary<int, int>();
                for (int i = 0; i < curBoundary.Count; i++)
                {
                    mapStatus.Add(curBoundary[i], 0);
                }
                content = ComputableMesh.GetContentTriangles(cmesh, mapStatus, identifyPoint);
            }
            // dealingToothTriangle is replaced only after a loop has been accepted, so from here
            // on it and curBoundary come from the same adjustment, which is what DivideOneTooth
            // reads.
            this.dealingToothTriangle.Clear();
            for (int i = 0; i < content.Length; i++)
            {
                this.dealingToothTriangle.Add(content[i]);
            }

            // 着色
            for (int i = 0; i < this.cmesh.Vertices.Length; i++)
            {
                // All vertices are first reset to pink, so colouring left from an earlier
                // selection disappears before the vertices of the selected triangles are marked
                // AliceBlue.
                ComputableMesh.ColorNode(cmesh.Vertices[i], System.Drawing.Color.Pink);
            }

            for (int i = 0; i < this.dealingToothTriangle.Count; i++)
            {
                ComputableMesh.ColorNode(cmesh.Vertices[this.dealingToothTriangle[i].V1], System.Drawing.Color.AliceBlue);
                ComputableMesh.ColorNode(cmesh.Vertices[this.dealingToothTriangle[i].V2], System.Drawing.Color.AliceBlue);
                ComputableMesh.ColorNode(cmesh.Vertices[this.dealingToothTriangle[i].V3], System.Drawing.Color.AliceBlue);
            }

            // The viewport then shows only the gum mesh and the loop markers.
            this.eyeshot.Entities.Clear();
            this.eyeshot.Entities.Add(cmesh.Mesh);
            for (int i = 0; i < curBoundary.Count; i++)
            {
                // One green sphere of radius 0.05 is made per loop vertex and translated from the
                // origin to that vertex, so the number of markers equals curBoundary.Count.
                Mesh sphere = Mesh.CreateSphere(0.05, 16, 8);
                sphere.Translate(new Vector3D(new Point3D(), cmesh.Vertices[curBoundary[i]]));
                this.eyeshot.Entities.Add(sphere, 0, System.Drawing.Color.Green);
            }
            this.eyeshot.Focus();
            this.eyeshot.Refresh();
        }

        /// <summary>
        /// 判断是否已经进行过切割
        /// </summary>
        /// <returns>识别返回TRUE，否则返回FALSE</returns>
        public bool IsRecognized()
        {
            // Only reads the flag; GetReadyForDrawLine sets it to false.
            return isRecognized;
        }

        /// <summary>
        /// 切割单个牙齿
        /// </summary>
        public void DivideOneTooth()
        {
            // Splits the mesh along curBoundary: the vertices of dealingToothTriangle and of the
            // loop form the cut-out mesh, and every other vertex plus the loop stays with the gum.
            // Loop vertices are copied into both, so the seam exists on each side with the same
            // positions. dealingToothTriangle and curBoundary must come from the same
            // EndBoundaryAdjust.
            Mesh toothModel = new Mesh();
            Dictionary<int, int> oldToNewIndex = new Dictionary<int, int>();
            List<int> otherIndex = new List<int>();
            List<int> toothIndex = new List<int>();
            List<PointRGB> otherPoints = new List<PointRGB>();
            List<PointRGB> toothPoints = new List<PointRGB>();
            List<IndexTriangle> afterOutIndexTri = new List<IndexTriangle>();
            Dictionary<int, int> nearEndPoint = new Dictionary<int, int>();
            Dictionary<int, int> delPoints = new Dictionary<int, int>();
            for (int i = 0; i < dealingToothTriangle.Count; i++)
            {
                if (nearEndPoint.ContainsKey(dealingToothTriangle[i].V1))
                {
                    nearEndPoint[dealingToothTriangle[i].V1]++;
                }
                else
                {
                    nearEndPoint.Add(dealingToothTriangle[i].V1, 1);
                }
                if (nearEndPoint.ContainsKey(dealingToothTriangle[i].V2))
                {
                    nearEndPoint[dealingToothTriangle[i].V2]++;
                }
                else
                {
                    nearEndPoint.Add(dealingToothTriangle[i].V2, 1);
                }
                if (nearEndPoint.ContainsKey(dealingToothTriangle[i].V3))
                {
                    nearEndPoint[dealingToothTriangle[i].V3]++;
                }
                else
                {
                    nearEndPoint.Add(dealingToothTriangle[i].V3, 1);
                }
            }

            // 多余的点
            Dictionary<int, int> boundaryStatus = new Dictionary<int, int>();
            // boundaryStatus is the set of loop vertices; a vertex listed twice in curBoundary
            // makes this Add throw.
            for (int i = 0; i < curBoundary.Count; i++)
            {
                boundaryStatus.Add(curBoundary[i], 0);
            }
            // 识别的牙齿的点个数
            int count = 0;
            // oldToNewIndex is used below only as a membership test: a vertex is in it when any
            // selected triangle uses it.
            for (int i = 0; i < dealingToothTriangle.Count; i++)
            {
                if (!oldToNewIndex.ContainsKey(dealingToothTriangle[i].V1))
                {
                    oldToNewIndex.Add(dealingToothTriangle[i].V1, count);
                    count++;
                }
                if (!oldToNewIndex.ContainsKey(dealingToothTriangle[i].V2))
                {
                    oldToNewIndex.Add(dealingToothTriangle[i].V2, count);
                    count++;
                }
                if (!oldToNewIndex.ContainsKey(dealingToothTriangle[i].V3))
                {
                    oldToNewIndex.Add(dealingToothTriangle[i].V3, count);
                    count++;
                }
            }
            // Vertices are sorted in ascending index order into two groups. A loop vertex goes
            // into both, a vertex used only by selected triangles goes into otherIndex and
            // otherPoints, and every other vertex into toothIndex and toothPoints. otherPoints
            // becomes the cut-out mesh and toothIndex the vertices kept for the gum; the ascending
            // order is what makes the offset renumbering valid.
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (boundaryStatus.ContainsKey(i))
                {
                    toothIndex.Add(i);
                    toothPoints.Add(new PointRGB(cmesh.Vertices[i].X, cmesh.Vertices[i].Y, cmesh.Vertices[i].Z, System.Drawing.Color.Pink));
                    otherIndex.Add(i);
                    otherPoints.Add(new PointRGB(cmesh.Vertices[i].X, cmesh.Vertices[i].Y, cmesh.Vertices[i].Z, System.Drawing.Color.Pink));
                }
                else if (oldToNewIndex.ContainsKey(i))
                {
                    otherIndex.Add(i);
                    otherPoints.Add(new PointRGB(cmesh.Vertices[i].X, cmesh.Vertices[i].Y, cmesh.Vertices[i].Z, System.Drawing.Color.Pink));
                }
                else 
                {
                    toothIndex.Add(i);
                    toothPoints.Add(new PointRGB(cmesh.Vertices[i].X, cmesh.Vertices[i].Y, cmesh.Vertices[i].Z, System.Drawing.Color.Pink));
                }
            }

            // delPoints stores old index minus new index, the new index being the vertex's rank in
            // otherIndex. With otherIndex = 3,7,8 the offsets are 3,6,6, so 7 becomes 1 and 8
            // becomes 2. Every vertex of a selected triangle is in otherIndex, so the lookups
            // below always find a key.
            for (int i = 0; i < otherIndex.Count; i++)
            {
                delPoints.Add(otherIndex[i], otherIndex[i] - i);
            }

            for (int i = 0; i < dealingToothTriangle.Count; i++)
            {
                IndexTriangle temp = new IndexTriangle
                {
                    V1 = dealingToothTriangle[i].V1 - delPoints[dealingToothTriangle[i].V1],
                    V2 = dealingToothTriangle[i].V2 - delPoints[dealingToothTriangle[i].V2],
                    V3 = dealingToothTriangle[i].V3 - delPoints[dealingToothTriangle[i].V3]
                };
                afterOutIndexTri.Add(temp);
            }

            // The cut-out mesh takes the new pink vertices and the renumbered triangles; normals
            // are recomputed for the new triangle set.
            toothModel.Vertices = otherPoints.ToArray();
            toothModel.Triangles = afterOutIndexTri.ToArray();
            toothModel.UpdateNormals();

            Dictionary<Point3D, Point3D> changedPoint = new Dictionary<Point3D, Point3D>();
            // SmoothBoundary receives the positions stored in hasRevised. In the code below, each
            // key of changedPoint is matched against gum vertex values and replaced by its value,
            // so the gum's copies of moved seam points follow the smoothed tooth.
            toothModel = ComputableMesh.SmoothBoundary(new ComputableMesh(toothModel), hasRevised, out changedPoint).Mesh;

            // The new positions go into hasRevised, which lives as long as this object and is
            // passed to every later SmoothBoundary call, so points moved for one tooth are known
            // when the next tooth is cut.
            foreach (Point3D item in changedPoint.Values)
            {
                if (!hasRevised.ContainsKey(item))
                {
                    hasRevised.Add(item, 0);
                }
            }

            // Only vertices that stay with the gum are updated, by matching positions; this has to
            // happen before TeethUpdate, which copies cmesh.Vertices into the new gum mesh.
            foreach (int item in toothIndex)
            {
                if (changedPoint.ContainsKey(cmesh.Vertices[item]))
                {
                    cmesh.Vertices[item] = changedPoint[cmesh.Vertices[item]];
                }
            }

            // 分割所得的牙齿
            ToothModel tooth = new ToothModel(this.eyeshot, toothModel);
            tooth.SetToothColor(System.Drawing.Color.Pink);
            teeth.Add(tooth);
            // boundaries gets a copy, so clearing curBoundary for the next tooth leaves it intact.
            // It is still in the old numbering here, and TeethUpdate converts it along with the
            // earlier loops. boundarySet collects every loop vertex of every cut, each once.
            boundaries.Add(new List<int>(curBoundary));
            for (int i = 0; i < curBoundary.Count; i++)
            {
                if (!boundarySet.ContainsKey(curBoundary[i]))
                {
                    boundarySet.Add(curBoundary[i], 0);
                }
            }
            // 显示分割后的牙齿
            this.eyeshot.Entities.Clear();
            // Only the new tooth is shown; the gum mesh is not added back until another display
            // method runs.
            this.eyeshot.Entities.Add(tooth.GetMesh());
            this.eyeshot.Focus();
            this.eyeshot.Refresh();

            // The remaining gum mesh is rebuilt with the gum-side vertex list before this method
            // returns, so cmesh, boundaries and boundarySet use the new numbering afterwards.
            TeethUpdate(toothIndex, toothPoints);
        }

        /// <summary>
        /// Rebuilds the gum from the kept vertices, passed as otherIndex in ascending order, and
        /// converts every index-based structure by subtracting the offset in removedIndex, old
        /// index minus rank. A stored vertex that was not kept has no entry there, and its lookup
        /// throws; only featuresIndex tolerates that.
        /// </summary>
        private void TeethUpdate(List<int> otherIndex, List<PointRGB> otherPoints)
        {
            for (int i = 0; i < boundaries.Count; i++)
            {
                for (int j = 0; j < boundaries[i].Count; j++)
                {
                    if (!otherIndex.Contains(boundaries[i][j]))
                    {
                        break;
                    }
                }
            }

            // Each vertex of the loop just cut becomes a key of featuresIndex with value -1, still
            // in the old numbering; it is renumbered with the rest below.
            foreach (int item in curBoundary)
            {
                if (!featuresIndex.ContainsKey(item))
                {
                    featuresIndex.Add(item, -1);
                }
            }
            // 更新剩余模型
            Dictionary<IndexTriangle, int> mapRemainTri = new Dictionary<IndexTriangle, int>();
            Dictionary<IndexTriangle, int> mapTri = new Dictionary<IndexTriangle, int>();
            Dictionary<int, int> removedIndex = new Dictionary<int, int>();
            // removedIndex maps each kept vertex to old index minus rank: kept vertices 0,1,4,5
            // give offsets 0,0,2,2, so 4 becomes 2 and 5 becomes 3.
            for (int i = 0; i < otherIndex.Count; i++)
            {
                removedIndex.Add(otherIndex[i], otherIndex[i] - i);
            }

            for (int i = 0; i < dealingToothTriangle.Count; i++)
            {
                mapTri.Add(dealingToothTriangle[i], 0);
            }

            // Triangles of the cut region are skipped and every other triangle is renumbered, so
            // none of them may use a vertex that belongs only to the cut region, since such a
            // vertex has no entry in removedIndex.
            for (int i = 0; i < cmesh.Triangles.Count(); i++)
            {
                if (!mapTri.ContainsKey(cmesh.Triangles[i]))
                {
                    IndexTriangle temp = cmesh.Triangles[i];
                    temp.V1 -= removedIndex[temp.V1];
                    temp.V2 -= removedIndex[temp.V2];
                    temp.V3 -= removedIndex[temp.V3];
                    mapRemainTri.Add(temp, 0);
                }
            }

            // 在牙齿分割的过程中，需要对边界点进行更新
            for (int i = 0; i < boundaries.Count; i++)
            {
                // Every stored loop is renumbered, the new one included; each vertex of each loop
                // must be among the kept vertices, or the lookup throws.
                for (int j = 0; j < boundaries[i].Count; j++)
                {
                    boundaries[i][j] = boundaries[i][j] - removedIndex[boundaries[i][j]];
                }
            }

            // boundarySet is rebuilt under the new numbers; like the loops, every vertex in it has
            // to be kept.
            Dictionary<int, int> t = new Dictionary<int, int>();
            foreach (int item in boundarySet.Keys)
            {
                t.Add(item - removedIndex[item], 0);
            }
            boundarySet = t;

            // Kept vertices are placed at their new indices as fresh pink PointRGB values, so
            // colouring on the gum is reset; the ranks run from 0 to Count-1, leaving no gaps in
            // the array.
            PointRGB[] points = new PointRGB[removedIndex.Count];
            foreach (int item in removedIndex.Keys)
            {
                points[item - removedIndex[item]] = new PointRGB(cmesh.Vertices[item].X, cmesh.Vertices[item].Y, cmesh.Vertices[item].Z, System.Drawing.Color.Pink);
            }

            Dictionary<int, int> newFeatures = new Dictionary<int, int>();
            // featuresIndex entries are carried over only when their vertex was kept; entries for
            // removed vertices are dropped instead of throwing.
            foreach (int item in featuresIndex.Keys)
            {
                if (removedIndex.ContainsKey(item))
                {
                    newFeatures.Add(item - removedIndex[item], featuresIndex[item]);
                }
            }
            featuresIndex = newFeatures;

            // cmesh is assigned last because every lookup above reads the old mesh and its
            // numbering.
            Mesh temp2 = new Mesh(points, mapRemainTri.Keys.ToArray());
            cmesh = new ComputableMesh(temp2);
        }

        /// <summary>
        /// 展示所有牙齿模型
        /// </summary>
        public void ShowAllModels()
        {
            // Random.Next(0, 255) excludes its upper bound, so each colour channel lies between 0
            // and 254.
            List<System.Windows.Media.Color> colors = new List<System.Windows.Media.Color>();
            Random random = new Random();
            for (int i = 0; i < teeth.Count; i++)
            {
                System.Windows.Media.Color temp = new System.Windows.Media.Color();
                temp.R = (byte)random.Next(0, 255);
                temp.G = (byte)random.Next(0, 255);
                temp.B = (byte)random.Next(0, 255);
                colors.Add(temp);
            }
            this.eyeshot.Entities.Clear();
            // The gum mesh is added first when present, then each tooth after its random colour
            // has been applied.
            if (cmesh != null)
            {
                this.eyeshot.Entities.Add(cmesh.Mesh);
            }
            for (int i = 0; i < teeth.Count; i++)
            {
                teeth[i].SetToothColor(colors[i].R, colors[i].G, colors[i].B);
                this.eyeshot.Entities.Add(teeth[i].GetMesh());
            }
            this.eyeshot.Focus();
            this.eyeshot.Refresh();
        }

        /// <summary>
        /// 只显示当前牙龈模型，重新分割牙齿的过程中调用
        /// </summary>
        public void ShowGingiva()
        {
            // Shows the gum mesh alone, replacing whatever the viewport held.
            this.eyeshot.Entities.Clear();
            this.eyeshot.Entities.Add(cmesh.Mesh);
            this.eyeshot.Focus();
            this.eyeshot.Refresh();
        }

        /// <summary>
        /// 一个牙齿切割有误，需要重新进行切割
        /// </summary>
        public void ReCut()
        {
            // Merges the current gum with the most recently cut tooth, then drops that tooth and
            // its loop. At least one tooth is needed, since teeth[teeth.Count - 1] throws on an
            // empty list. Only teeth and boundaries are rolled back; boundarySet, featuresIndex
            // and hasRevised keep what the cut added.
            List<ComputableMesh> teethBiMeshes = new List<ComputableMesh>();
            teethBiMeshes.Add(this.cmesh);
            teethBiMeshes.Add(new ComputableMesh(teeth[teeth.Count - 1].GetMesh()));
            cmesh = ComputableMesh.MergeMesh(teethBiMeshes.ToArray(), false);
            teeth.RemoveAt(teeth.Count - 1);
            boundaries.RemoveAt(boundaries.Count - 1);
        }

        /// <summary>
        /// 去除牙龈后生成，对模型掏空取霜
        /// </summary>
        /// <returns></returns>
        public Mesh GenerateGingiva()
        {
            // With no teeth, null is returned and cmesh is left untouched.
            if (teeth.Count == 0)
            {
                return null;
            }
            Mesh[] teethTmp = new Mesh[teeth.Count];
            for (int i = 0; i < teeth.Count; i++)
            {
                teethTmp[i] = teeth[i].GetMesh();
            }
            // When GetGingiva returns null the current mesh is kept, but it is still tagged and
            // returned.
            ComputableMesh gingiva = GetGingiva(this.cmesh.Mesh, teethTmp);
            if (gingiva != null)
            {
                this.cmesh = gingiva;
            }
            this.cmesh.Mesh.EntityData = "Gingiva";
            return this.cmesh.Mesh;
        }

        /// <summary>
        /// teeth must line up with boundaries index by index, and consecutive entries are treated
        /// as neighbours: one gum area is removed and refilled between each pair, so n teeth give n
        /// - 1 patches.
        /// </summary>
        ComputableMesh GetGingiva(Mesh originGingiva, Mesh[] teeth)
        {
            // 1. 计算每颗牙齿的边界区域
            GingivaBound[] teethGingivaBoundary = new GingivaBound[teeth.Length];
            // 首先牙龈的顶点集合
            Dictionary<Point3D, int> mapVertices = new Dictionary<Point3D, int>();
            // mapVertices keeps, for each position, the first vertex index holding it.
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (!mapVertices.ContainsKey(cmesh.Vertices[i]))
                {
                    mapVertices.Add(cmesh.Vertices[i], i);
                }
            }

            // 应该进行一次重新整理，每次quad之后都会对模型的点进行更新
            if (mapVertices.Count != cmesh.Vertices.Length)
            {
                // 需要重新映射
                for (int i = 0; i < cmesh.Triangles.Length; i++)
                {
                    // When several vertices share a position, every triangle is rewritten to use
                    // the first of them, joining the copies; the extra vertices stay in the array
                    // but no triangle refers to them.
                    cmesh.Triangles[i] = new IndexTriangle(
                        mapVertices[cmesh.Vertices[cmesh.Triangles[i].V1]], mapVertices[cmesh.Vertices[cmesh.Triangles[i].V2]], mapVertices[cmesh.Vertices[cmesh.Triangles[i].V3]]
                        );
                }
            }

            // 每个牙齿的边界集合
            List<List<Point3D>> teethBoundary = new List<List<Point3D>>();
            for (int i = 0; i < teeth.Length; i++)
            {
                // Each tooth's boundary points come from a fresh ComputableMesh of its mesh and
                // are treated below as one ordered closed loop.
                ComputableMesh teeth2 = new ComputableMesh(teeth[i]);
                List<Point3D> temp = teeth2.GetBoundaryPoints();
                // 根据牙龈修改模型生成边界线
                teethBoundary.Add(temp);
            }

            // 边界平滑、出重叠区域
            for (int i = 0; i < teethBoundary.Count; i++)
            {
                // Each tooth loop is rotated to begin at the start of a run whose positions are
                // gum vertices. With flags P P A A P P A, the first scan stops at index 2, the
                // second at 4, and the rotated loop, from indices 4,5,6,0,1,2,3, reads P P A P P A
                // A.
                List<Point3D> TmpTeethBoundary = new List<Point3D>();
                int begin = 0;
                // The first scan does not wrap, so the loop must contain at least one point
                // missing from the gum; the second scan needs at least one present point to stop.
                while (mapVertices.ContainsKey(teethBoundary[i][begin])) { begin++; }

                while (!mapVertices.ContainsKey(teethBoundary[i][begin]))
                {
                    begin++;
                    if (begin == teethBoundary[i].Count)
                    {
                        begin -= teethBoundary[i].Count;
                    }
                }
                // The copy runs from begin round to begin; when begin is 0 it stops at the end of
                // the list instead of wrapping.
                int lin = begin;
                do
                {
                    if (lin == teethBoundary[i].Count)
                    {
                        if (begin == 0)
                        {
                            break;
                        }
                        else
                        {
                            lin -= teethBoundary[i].Count;
                        }
                    }
                    TmpTeethBoundary.Add(teethBoundary[i][lin]);
                    lin++;
                } while (lin != begin);

                teethBoundary.RemoveAt(i);
                teethBoundary.Insert(i, TmpTeethBoundary);
                // 去除超出牙龈的区域，根据不同情况进行相应的调整
                List<Point3D>[] finalBoundaryPoint;
                // The first and last tooth get two runs, present then missing; every tooth in
                // between gets four, alternating present, missing, present, missing. A loop with
                // more runs than that indexes past the array.
                if (i == 0 || (i == teethBoundary.Count - 1))
                {
                    finalBoundaryPoint = new List<Point3D>[2];
                }
                else
                {
                    finalBoundaryPoint = new List<Point3D>[4];
                }
                for (int j = 0; j < finalBoundaryPoint.Length; j++)
                {
                    finalBoundaryPoint[j] = new List<Point3D>();
                }
                // k counts runs: even k collects points present in the gum, odd k missing ones;
                // when a point does not fit the current run, k advances and j-- re-examines that
                // point for the next run.
                int k = 0;
                for (int j = 0; j < TmpTeethBoundary.Count; j++)
                {
                    if (k % 2 == 0)
                    {
                        if (mapVertices.ContainsKey(TmpTeethBoundary[j]))
                        {
                            finalBoundaryPoint[k].Add(TmpTeethBoundary[j]);
                        }
                        else
                        {
                            k = k + 1;
                            j--;
                        }
                    }
                    else
                    {
                        if (!mapVertices.ContainsKey(TmpTeethBoundary[j]))
                        {
                            finalBoundaryPoint[k].Add(TmpTeethBoundary[j]);
                        }
                        else
                        {
                            k = k + 1;
                            j--;
                        }
                    }
                }
                // For an end tooth the shared run is repeatBound1 and the tooth-only run is
                // bound1; otherwise runs 0 and 2 become repeatBound1 and repeatBound2, and runs 1
                // and 3 become bound1 and bound2.
                if (finalBoundaryPoint.Length == 2)
                {
                    teethGingivaBoundary[i] = new GingivaBound(finalBoundaryPoint[0], null, finalBoundaryPoint[1], null);
                }
                else
                {
                    teethGingivaBoundary[i] = new GingivaBound(finalBoundaryPoint[0], finalBoundaryPoint[2], finalBoundaryPoint[1], finalBoundaryPoint[3]);
                }
            }

            // 2. 找出替换区域的边界
            for (int i = 0; i < teethGingivaBoundary.Length; i++)
            {
                // specifyPoints maps the positions of the tooth's shared runs to gum vertices; a
                // position that appears twice makes Add throw.
                List<int> formerBound = new List<int>();
                Dictionary<Point3D, int> specifyPoints = new Dictionary<Point3D, int>();
                for (int j = 0; j < teethGingivaBoundary[i].repeatBound1.Count; j++)
                {
                    specifyPoints.Add(teethGingivaBoundary[i].repeatBound1[j], mapVertices[teethGingivaBoundary[i].repeatBound1[j]]);
                }
                if (teethGingivaBoundary[i].repeatBound2 != null)
                {
                    for (int j = 0; j < teethGingivaBoundary[i].repeatBound2.Count; j++)
                    {
                        specifyPoints.Add(teethGingivaBoundary[i].repeatBound2[j], mapVertices[teethGingivaBoundary[i].repeatBound2[j]]);
                    }
                }

                // The positions of the first and last repeatBound1 points are found in the stored
                // loop. For an end tooth, direction is +1 when the loop element after the first
                // equals repeatBound1[1], which needs at least two points in that run.
                List<int> boundary = boundaries[i];
                int resultBegin = -1, resultEnd = -1;
                int direction = 0;
                for (int j = 0; j < boundary.Count; j++)
                {
                    int begin = mapVertices[teethGingivaBoundary[i].repeatBound1[0]];
                    int end = mapVertices[teethGingivaBoundary[i].repeatBound1[teethGingivaBoundary[i].repeatBound1.Count - 1]];
                    if (boundary[j] == begin)
                    {
                        resultBegin = j;
                        int next = j + 1;
                        if (next >= boundary.Count)
                        {
                            next -= boundary.Count;
                        }
                        if (boundary[next] == mapVertices[teethGingivaBoundary[i].repeatBound1[1]])
                        {
                            direction = 1;
                        }
                        else
                        {
                            direction = -1;
                        }
                    }
                    if (boundary[j] == end)
                    {
                        resultEnd = j;
                    }
                }
                int K = resultEnd;
                // A middle tooth takes direction from begin towards end the short way instead. In
                // a loop of 100, begin 10 and end 30 give +1; begin 90 and end 5 differ by 85, so
                // the long-way branch also gives +1, matching 90…99,0…5.
                if (i > 0 && (i < teethGingivaBoundary.Length - 1))
                {
                    if (Math.Abs(resultBegin - resultEnd) < (boundary.Count / 2))
                    {
                        if (resultBegin < resultEnd)
                        {
                            direction = 1;
                        }
                        else
                        {
                            direction = -1;
                        }
                    }
                    else
                    {
                        if (resultBegin < resultEnd)
                        {
                            direction = -1;
                        }
                        else
                        {
                            direction = 1;
                        }
                    }
                }
                // From the end of the shared run the walk continues along the stored loop,
                // collecting gum vertices, until it meets one whose position lies in either shared
                // run; that stretch becomes formerBound1. The walk stops once more than 10000
                // vertices have been gathered.
                do
                {
                    K = K + direction;
                    if (K < 0)
                    {
                        K += boundary.Count;
                    }
                    if (K >= boundary.Count)
                    {
                        K -= boundary.Count;
                    }
                    if (specifyPoints.ContainsKey(cmesh.Vertices[boundary[K]]))
                    {
                        break;
                    }

                    formerBound.Add(boundary[K]);
                } while (formerBound.Count <= 10000);
                // Assigning through the array index writes into the stored struct; a GingivaBound
                // copied into a local first would not keep this change.
                teethGingivaBoundary[i].formerBound1 = formerBound;
                // The second shared run is handled the same way to give formerBound2; this walk
                // has no count limit and ends only at a shared point.
                if (teethGingivaBoundary[i].repeatBound2 != null)
                {
                    formerBound = new List<int>();
                    resultBegin = resultEnd = -1;
                    direction = 0;
                    for (int j = 0; j < boundary.Count; j++)
                    {
                        if (boundary[j] == mapVertices[teethGingivaBoundary[i].repeatBound2[0]])
                        {
                            resultBegin = j;
                            int next = j + 1;
                            if (next >= boundary.Count)
                            {
                                next -= boundary.Count;
                            }
                            if (boundary[next] == mapVertices[teethGingivaBoundary[i].repeatBound2[1]])
                            {
                                direction = 1;
                            }
                            else
                            {
                                direction = -1;
                            }
                        }
                        if (boundary[j] == mapVertices[teethGingivaBoundary[i].repeatBound2[teethGingivaBoundary[i].repeatBound2.Count - 1]])
                        {
                            resultEnd = j;
                        }
                    }
                    K = resultEnd;
                    // 单侧靠近门牙
                    if (i > 0 && (i < teethGingivaBoundary.Length - 1))
                    {
                        if (Math.Abs(resultBegin - resultEnd) < (boundary.Count / 2))
                        {
                            if (resultBegin < resultEnd)
                            {
                                direction = 1;
                            }
                            else
                            {
                                direction = -1;
                            }
                        }
                        else
                        {
                            if (resultBegin < resultEnd)
                            {
                                direction = -1;
                            }
                            else
                            {
                                direction = 1;
                            }
                        }
                    }
                    do
                    {
                        K = K + direction;
                        if (K < 0)
                        {
                            K += boundary.Count;
                        }
                        if (K >= boundary.Count)
                        {
                            K -= boundary.Count;
                        }
                        if (specifyPoints.ContainsKey(cmesh.Vertices[boundary[K]]))
                        {
                            break;
                        }
                        formerBound.Add(boundary[K]);
                    }
                    while (true);
                    teethGingivaBoundary[i].formerBound2 = formerBound;
                }
            }

            // 3. 对应边界的比较
            AdjustArea[] gingivaAdjustArea = new AdjustArea[teethGingivaBoundary.Length - 1];
            // One AdjustArea is built for each pair of neighbours f and f+1. center1 to center4
            // are the mean positions of each tooth's formerBound1 and formerBound2, left at the
            // origin when formerBound2 is empty, as it is for an end tooth.
            for (int f = 0; f < teethGingivaBoundary.Length - 1; f++)
            {
                Point3D center1, center2, center3, center4;
                center1 = center2 = center3 = center4 = new Point3D();

                for (int count = 0; count < teethGingivaBoundary[f].formerBound1.Count; count++)
                {
                    center1 += cmesh.Vertices[teethGingivaBoundary[f].formerBound1[count]];
                }
                center1 /= teethGingivaBoundary[f].formerBound1.Count;
                if (teethGingivaBoundary[f].formerBound2.Count != 0)
                {
                    for (int count = 0; count < teethGingivaBoundary[f].formerBound2.Count; count++)
                    {
                        center2 += cmesh.Vertices[teethGingivaBoundary[f].formerBound2[count]];
                    }
                    center2 /= teethGingivaBoundary[f].formerBound2.Count;
                }

                for (int count = 0; count < teethGingivaBoundary[f + 1].formerBound1.Count; count++)
                {
                    center3 += cmesh.Vertices[teethGingivaBoundary[f + 1].formerBound1[count]];
                }
                center3 /= teethGingivaBoundary[f + 1].formerBound1.Count;
                if (teethGingivaBoundary[f + 1].formerBound2.Count != 0)
                {
                    for (int count = 0; count < teethGingivaBoundary[f + 1].formerBound2.Count; count++)
                    {
                        center4 += cmesh.Vertices[teethGingivaBoundary[f + 1].formerBound2[count]];
                    }
                    center4 /= teethGingivaBoundary[f + 1].formerBound2.Count;
                }
                List<int> bound1 = new List<int>();
                List<int> bound2 = new List<int>();
                // A tooth with a single former stretch has to use it, and the other tooth picks
                // whichever stretch has its centre nearer to that one; when both have two, each
                // picks the stretch nearer to the other's first centre. For example, center1 lying
                // 3 from center3 and 8 from center4 selects formerBound1 of tooth f+1.
                if (teethGingivaBoundary[f].formerBound2.Count == 0)
                {
                    bound1 = teethGingivaBoundary[f].formerBound1;
                }
                if (teethGingivaBoundary[f + 1].formerBound2.Count == 0)
                {
                    bound2 = teethGingivaBoundary[f + 1].formerBound1;
                }
                if (bound1.Count != 0)
                {
                    if (center1.DistanceTo(center3) < (center1.DistanceTo(center4)))
                    {
                        bound2 = teethGingivaBoundary[f + 1].formerBound1;
                    }
                    else
                    {
                        bound2 = teethGingivaBoundary[f + 1].formerBound2;
                    }
                }
                else if (bound2.Count != 0)
                {
                    if (center3.DistanceTo(center1) < (center3.DistanceTo(center2)))
                    {
                        bound1 = teethGingivaBoundary[f].formerBound1;
                    }
                    else
                    {
                        bound1 = teethGingivaBoundary[f].formerBound2;
                    }
                }
                else
                {
                    if (center1.DistanceTo(center3) < (center1.DistanceTo(center4)))
                    {
                        bound2 = teethGingivaBoundary[f + 1].formerBound1;
                    }
                    else
                    {
                        bound2 = teethGingivaBoundary[f + 1].formerBound2;
                    }
                    if (center3.DistanceTo(center1) < (center3.DistanceTo(center2)))
                    {
                        bound1 = teethGingivaBoundary[f].formerBound1;
                    }
                    else
                    {
                        bound1 = teethGingivaBoundary[f].formerBound2;
                    }
                }
                List<Point3D> boundPoint1, boundPoint2;
                // The tooth-side point runs that match the chosen stretches are found by reference
                // comparison of the lists, so bound1 and bound2 must be the very list objects held
                // in the GingivaBound entries.
                if (bound1 == teethGingivaBoundary[f].formerBound1)
                {
                    boundPoint1 = teethGingivaBoundary[f].bound1;
                }
                else
                {
                    boundPoint1 = teethGingivaBoundary[f].bound2;
                }
                if (bound2 == teethGingivaBoundary[f + 1].formerBound1)
                {
                    boundPoint2 = teethGingivaBoundary[f + 1].bound1;
                }
                else
                {
                    boundPoint2 = teethGingivaBoundary[f + 1].bound2;
                }
                // AdjustArea pairs the two stretches, aligns their ends and finds the gum paths
                // joining them.
                gingivaAdjustArea[f] = new AdjustArea(bound1, bound2, boundPoint1, boundPoint2, cmesh.p2Points);
            }

            // 4. 修剪
            // 去除外环的方式
            Point3D modelCenter = new Point3D(0, 0, 0);
            // minIndex is the vertex nearest the mean of all gum vertices, the first one on ties;
            // it seeds GetContentTriangles for every area.
            foreach (Point3D item in cmesh.Vertices)
            {
                modelCenter += item;
            }
            modelCenter /= cmesh.Vertices.Length;
            int minIndex = -1;
            double minDistance = double.MaxValue;
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (minDistance > cmesh.Vertices[i].DistanceTo(modelCenter))
                {
                    minDistance = cmesh.Vertices[i].DistanceTo(modelCenter);
                    minIndex = i;
                }
            }
            List<Point3D> center = new List<Point3D>();
            List<IndexTriangle> delTriangles = new List<IndexTriangle>();
            Dictionary<int, int> uselessPoints = new Dictionary<int, int>();
            // For each area all four bounding paths are marked. uselessPoints gathers them across
            // areas with a plain Add, so two areas sharing a vertex make it throw;
            // uselessGingivaBound holds only the two former stretches.
            for (int i = 0; i < gingivaAdjustArea.Length; i++)
            {
                Dictionary<int, int> tmpRemovedPoints = new Dictionary<int, int>();
                Dictionary<int, int> uselessGingivaBound = new Dictionary<int, int>();
                List<IndexTriangle> uselessGingivaInnerTriangle = new List<IndexTriangle>();
                foreach (int item in gingivaAdjustArea[i].bound1)
                {
                    if (!tmpRemovedPoints.ContainsKey(item))
                    {
                        tmpRemovedPoints.Add(item, 0);
                        uselessPoints.Add(item, 0);
                        uselessGingivaBound.Add(item, 0);
                    }
                }
                foreach (int item in gingivaAdjustArea[i].bound2)
                {
                    if (!tmpRemovedPoints.ContainsKey(item))
                    {
                        tmpRemovedPoints.Add(item, 0);
                        uselessPoints.Add(item, 0);
                        uselessGingivaBound.Add(item, 0);
                    }
                }
                foreach (int item in gingivaAdjustArea[i].bound3)
                {
                    if (!tmpRemovedPoints.ContainsKey(item))
                    {
                        tmpRemovedPoints.Add(item, 0);
                        uselessPoints.Add(item, 0);
                    }
                }
                foreach (int item in gingivaAdjustArea[i].bound4)
                {
                    if (!tmpRemovedPoints.ContainsKey(item))
                    {
                        tmpRemovedPoints.Add(item, 0);
                        uselessPoints.Add(item, 0);
                    }
                }
                
                // 根据外围所有bound得到标识点
                IndexTriangle[] triangles = ComputableMesh.GetContentTriangles(cmesh, tmpRemovedPoints, minIndex);
                // Triangles outside the region returned for the seed are deleted, as are triangles
                // inside it whose three vertices all lie on the two former stretches. delTriangles
                // collects these from every area, so a triangle may be listed more than once.
                Dictionary<IndexTriangle, int> mapTriangles = new Dictionary<IndexTriangle, int>();
                for (int j = 0; j < triangles.Length; j++)
                {
                    mapTriangles.Add(triangles[j], 0);
                }

                // 与四条线直接相连属于冗余的三角形
                // uselessBound中里面的偶数个点里面包含一个三角形即可
                foreach (IndexTriangle item in cmesh.Triangles)
                {
                    if (!mapTriangles.ContainsKey(item))
                    {
                        uselessGingivaInnerTriangle.Add(item);
                        delTriangles.Add(item);
                    }
                    else if (uselessGingivaBound.ContainsKey(item.V1) &&
                        uselessGingivaBound.ContainsKey(item.V2) &&
                        uselessGingivaBound.ContainsKey(item.V3))
                    {
                        uselessGingivaInnerTriangle.Add(item);
                        delTriangles.Add(item);
                    }
                }

                // 四条边界存在某个交叉点，多次迭代后会出现死点，而实际不在去除范围内
                Dictionary<Point3D, int> uselessVertices = new Dictionary<Point3D, int>();

                foreach (IndexTriangle item in uselessGingivaInnerTriangle)
                {
                    if (!uselessVertices.ContainsKey(cmesh.Vertices[item.V1]))
                    {
                        uselessVertices.Add(cmesh.Vertices[item.V1], 0);
                    }
                    if (!uselessVertices.ContainsKey(cmesh.Vertices[item.V2]))
                    {
                        uselessVertices.Add(cmesh.Vertices[item.V2], 0);
                    }
                    if (!uselessVertices.ContainsKey(cmesh.Vertices[item.V3]))
                    {
                        uselessVertices.Add(cmesh.Vertices[item.V3], 0);
                    }
                }
                // The mean of the distinct positions of this area's deleted triangles goes into
                // center and is later passed to the triangulation of the same area.
                Point3D v = new Point3D(0, 0, 0);
                foreach (Point3D item in uselessVertices.Keys)
                {
                    v += item;
                }
                v /= uselessVertices.Count;
                center.Add(v);
            }

            // 构造去除点的Mesh
            Dictionary<int, int> needed = new Dictionary<int, int>();
            List<int> needDelPoints = new List<int>();
            // needed counts how many deleted triangles use each vertex.
            foreach (IndexTriangle item in delTriangles)
            {
                if (needed.ContainsKey(item.V1))
                {
                    needed[item.V1]++;
                }
                else
                {
                    needed.Add(item.V1, 1);
                }
                if (needed.ContainsKey(item.V2))
                {
                    needed[item.V2]++;
                }
                else
                {
                    needed.Add(item.V2, 1);
                }
                if (needed.ContainsKey(item.V3))
                {
                    needed[item.V3]++;
                }
                else
                {
                    needed.Add(item.V3, 1);
                }
            }
            // needDelPoints ends up holding the vertices the reduced mesh keeps: every vertex on
            // an area's paths, plus every vertex that no deleted triangle uses. Vertices used only
            // by deleted triangles are left out. It is built in ascending order for the offset
            // renumbering.
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (uselessPoints.ContainsKey(i))
                {
                    needDelPoints.Add(i);
                }
                else
                {
                    if (!needed.ContainsKey(i))
                    {
                        needDelPoints.Add(i);
                    }
                }
            }
            Dictionary<IndexTriangle, int> delIndexTri = new Dictionary<IndexTriangle, int>();
            Dictionary<IndexTriangle, int> saveIndexTri = new Dictionary<IndexTriangle, int>();
            Dictionary<int, int> delPoints = new Dictionary<int, int>();
            // Offsets work as in TeethUpdate, so each triangle that is not deleted must use only
            // kept vertices, or the lookup throws.
            for (int i = 0; i < needDelPoints.Count; i++)
            {
                delPoints.Add(needDelPoints[i], needDelPoints[i] - i);
            }
            // saveIndexTri is the set of deleted triangles with repeats ignored; every triangle
            // not in it is renumbered into delIndexTri.
            for (int i = 0; i < delTriangles.Count; i++)
            {
                if (!saveIndexTri.ContainsKey(delTriangles[i]))
                {
                    saveIndexTri.Add(delTriangles[i], 0);
                }
            }
            for (int i = 0; i < cmesh.Triangles.Count(); i++)
            {
                if (!saveIndexTri.ContainsKey(cmesh.Triangles[i]))
                {
                    IndexTriangle temp = cmesh.Triangles[i];
                    temp.V1 -= delPoints[temp.V1];
                    temp.V2 -= delPoints[temp.V2];
                    temp.V3 -= delPoints[temp.V3];
                    delIndexTri.Add(temp, 0);
                }
            }
            // Kept vertices are copied as new pink PointRGB values into their compacted slots.
            PointRGB[] points = new PointRGB[delPoints.Count];
            foreach (int item in delPoints.Keys)
            {
                points[item - delPoints[item]] = new PointRGB(cmesh.Vertices[item].X, cmesh.Vertices[item].Y, cmesh.Vertices[item].Z, System.Drawing.Color.Pink);
            }
            ComputableMesh tmp = new ComputableMesh(new Mesh(points, delIndexTri.Keys.ToArray()));
            // Slot 0 holds the reduced gum and slot d+1 the patch for area d.
            ComputableMesh[] tmpMeshes = new ComputableMesh[gingivaAdjustArea.Length + 1];
            tmpMeshes[0] = tmp;
            // 5. 替换区域返回
            for (int d = 0; d < gingivaAdjustArea.Length; d++)
            {
                // 新区域未连接的部分，分4块进行连接
                List<Point3D> totalBoundary = new List<Point3D>();
                // The patch outline is closed in this order: the first tooth-side run forward, the
                // inner vertices of bound4, the second tooth-side run backward, then the inner
                // vertices of bound3 backward. The first and last entries of bound3 and bound4,
                // which are vertices of bound1 and bound2, are left out.
                for (int i = 0; i < gingivaAdjustArea[d].mapBoundPoint1.Count; i++)
                {
                    totalBoundary.Add(gingivaAdjustArea[d].mapBoundPoint1[i]);
                }
                for (int i = 1; i < gingivaAdjustArea[d].bound4.Count - 1; i++)
                {
                    totalBoundary.Add(cmesh.Vertices[gingivaAdjustArea[d].bound4[i]]);
                }
                for (int i = gingivaAdjustArea[d].mapBoundPoint2.Count - 1; i >= 0; i--)
                {
                    totalBoundary.Add(gingivaAdjustArea[d].mapBoundPoint2[i]);
                }
                for (int i = gingivaAdjustArea[d].bound3.Count - 2; i >= 1; i--)
                {
                    totalBoundary.Add(cmesh.Vertices[gingivaAdjustArea[d].bound3[i]]);
                }
                // 计算过程太慢
                ComputableMesh m = Triangulation.GetherRepair(totalBoundary, center[d]);
                // 合并替换区域
                tmpMeshes[d + 1] = m;
            }

            // The reduced gum and all patches are merged into one mesh, with the same false
            // argument that ReCut passes.
            return ComputableMesh.MergeMesh(tmpMeshes, false);
        }

        /// <summary>
        /// 为选中的拉伸的牙齿添加边界
        /// </summary>
        /// <param name="points">拉伸边界上的点</param>
        public void AddBoundary(List<Point3D> points)
        {
            // Appends one loop built from the given points: each point found among the gum
            // vertices contributes the first index with that position, other points are skipped,
            // and the loop is added even when empty, so each call adds exactly one entry.
            if (this.boundaries == null)
            {
                this.boundaries = new List<List<int>>();
            }
            List<int> empty = new List<int>();
            // 模型的点
            Dictionary<Point3D, int> mapVertices = new Dictionary<Point3D, int>();
            for (int i = 0; i < this.cmesh.Vertices.Length; i++)
            {
                if (!mapVertices.ContainsKey(this.cmesh.Vertices[i]))
                {
                    mapVertices.Add(this.cmesh.Vertices[i], i);
                }
            }
            for (int i = 0; i < points.Count; i++)
            {
                if (this.cmesh.Vertices.Contains(points[i]))
                {
                    empty.Add(mapVertices[points[i]]);
                }
            }

            this.boundaries.Add(empty);
        }

        /// <summary>
        /// 调整单个牙齿的位置
        /// </summary>
        /// <param name="toothIndex">牙齿索引值</param>
        /// <param name="trans">点的偏移量</param>
        public void UpdateTooth(int toothIndex, Transformation trans)
        {
            // Each loop vertex of the tooth is moved in place by the same transformation as the
            // tooth mesh, so boundaries[toothIndex] and teeth[toothIndex] must refer to the same
            // tooth. Gum vertices off the loop are not moved here, unlike in Follow.
            for (int i = 0; i < this.boundaries[toothIndex].Count; i++)
            {
                cmesh.Vertices[this.boundaries[toothIndex][i]].TransformBy(trans);
            }
            // 模型需要更新
            this.teeth[toothIndex].GetMesh().TransformBy(trans);
        }

        /// <summary>
        /// 上色
        /// </summary>
        /// <param name="color">颜色</param>
        public void ColorTooth(System.Drawing.Color color)
        {
            // Every tooth gets the same colour, replacing any random colours set by ShowAllModels.
            for (int i = 0; i < this.teeth.Count; i++)
            {
                this.teeth[i].SetToothColor(color.R, color.G, color.B);
            }
        }

        /// <summary>
        /// 贴图
        /// </summary>
        /// <param name="bitmap">二维图</param>
        public void MapTexture(System.Drawing.Bitmap bitmap)
        {
            ComputableMesh.MapTexture(cmesh, bitmap);
        }

        /// <summary>
        /// 修剪
        /// </summary>
        /// <param name="vector">投影方</param>
        /// <param name="p">坐标点</param>
        public void Trim(Vector3D vector, Point3D p)
        {
            ComputableMesh.Trim(this.cmesh, vector, p);
        }

        /// <summary>
        /// 精简牙龈模型数据
        /// </summary>
        public void DecimateGumData()
        {
            // The target is fixed once at 30% of the starting count, rounded down; each pass asks
            // DecimateModelData for the remaining difference and re-reads the count. With 10000
            // vertices the target is 3000: the first pass asks for 7000, and if 3500 remain the
            // next asks for 500. The loop ends only when the count is at or below the target.
            double ratio = 0.3;
            int originCount = this.cmesh.Vertices.Length;
            int decimateCount = (int)(Math.Floor(originCount * ratio));
            while (originCount > decimateCount)
            {
                int delta = originCount - decimateCount;
                this.cmesh = ComputableMesh.DecimateModelData(this.cmesh, delta);
                originCount = this.cmesh.Vertices.Length;
            }

            return;
        }

        /// <summary>
        /// 提取模型的特征值
        /// </summary>
        public void AbstractFeatures()
        {
            #region 保存所有凹点处于整个区域的中间的点
            // Returns without changing featuresIndex when there is no mesh.
            if (this.cmesh == null)
            {
                return;
            }
            // 找出所有的凹点
            Dictionary<Point3D, int> concavePoints = new Dictionary<Point3D, int>();
            // concavePoints maps the positions of vertices for which IsConcavePoints holds to
            // their indices; a position shared by two such vertices makes Add throw.
            for (int i = 0; i < this.cmesh.Vertices.Length; i++)
            {
                if (ComputableMesh.IsConcavePoints(i, this.cmesh))
                {
                    concavePoints.Add(this.cmesh.Vertices[i], i);
                }
            }


            Dictionary<Point3D, int> savedConcavePoints = new Dictionary<Point3D, int>();
            List<int> allNeighbourhoodPoints = new List<int>();
            // The points that NeighbourhoodPoints returns with depth argument 2 around concave
            // vertices, minus the concave vertices themselves, form savedConcavePoints, each
            // position once.
            foreach (int item in concavePoints.Values)
            {
                allNeighbourhoodPoints.AddRange(ComputableMesh.NeighbourhoodPoints(item, 2, cmesh));
            }
            foreach (int item in allNeighbourhoodPoints)
            {
                if (!savedConcavePoints.ContainsKey(cmesh.Vertices[item]))
                {
                    if (!concavePoints.ContainsKey(cmesh.Vertices[item]))
                    {
                        savedConcavePoints.Add(cmesh.Vertices[item], item);
                    }
                }
            }

            // 查找每个点的邻域点集合是否还有不在集合中的点，若有，继续找下去

            Dictionary<int, Point3D> visitedVertices = new Dictionary<int, Point3D>();
            Dictionary<int, Point3D> curVisitedVertices = new Dictionary<int, Point3D>();
            int vis = 0;
            // From each concave vertex a flood grows through p2Points but only into
            // savedConcavePoints, so the concave start is not itself part of it.
            // curVisitedVertices holds the current flood, and the loop breaks once a flood passes
            // 5000 vertices; afterwards it holds that flood, or the last one when none was that
            // large.
            foreach (int temp in concavePoints.Values)
            {
                if (!visitedVertices.ContainsKey(temp))
                {
                    List<int> curIndex = new List<int>();
                    List<int> newIndex = new List<int>();
                    curVisitedVertices = new Dictionary<int, Point3D>();
                    curIndex.Add(temp);
                    do
                    {
                        newIndex = new List<int>();
                        for (int j = 0; j < curIndex.Count; j++)
                        {
                            for (int i = 0; i < cmesh.p2Points[curIndex[j]].Count; i++)
                            {
                                if (!curVisitedVertices.ContainsKey(cmesh.p2Points[curIndex[j]][i]) && savedConcavePoints.ContainsKey(cmesh.Vertices[cmesh.p2Points[curIndex[j]][i]]))
                                {
                                    curVisitedVertices.Add(cmesh.p2Points[curIndex[j]][i], cmesh.Vertices[cmesh.p2Points[curIndex[j]][i]]);
                                    newIndex.Add(cmesh.p2Points[curIndex[j]][i]);
                                    if (!visitedVertices.ContainsKey(cmesh.p2Points[curIndex[j]][i]))
                                    {
                                        visitedVertices.Add(cmesh.p2Points[curIndex[j]][i], cmesh.Vertices[cmesh.p2Points[curIndex[j]][i]]);
                                    }
                                }
                            }
                        }
                        curIndex = newIndex;
                    } while (newIndex.Count != 0);
                    vis++;
                    if (curVisitedVertices.Count > 5000)
                    {
                        break;
                    }
                }
            }

            // Only that single flood carries on, as savedDevelopment.
            Dictionary<Point3D, int> savedDevelopment = new Dictionary<Point3D, int>();
            foreach (int item in curVisitedVertices.Keys)
            {
                savedDevelopment.Add(cmesh.Vertices[item], item);
            }

            // 凹陷区域并未包含完全的轮廓点，将相应的点进行修改
            Dictionary<Point3D, int> finalResult = new Dictionary<Point3D, int>();
            // A concave vertex joins finalResult when at least one of its p2Points entries lies in
            // savedDevelopment.
            foreach (int item in concavePoints.Values)
            {
                for (int j = 0; j < cmesh.p2Points[item].Count; j++)
                {
                    if (savedDevelopment.ContainsKey(cmesh.Vertices[cmesh.p2Points[item][j]]))
                    {
                        finalResult.Add(cmesh.Vertices[item], item);
                        break;
                    }
                }
            }

            // 经过处理后，依然有可能存在一部分点于凹陷区之中，需要将该类点进行剔除
            // 首先剔除构成柱形的点
            for (int i = 0; i < 2; i++)
            {
                // Each pass keeps only the savedDevelopment vertices with no p2Points entry
                // outside the concave set and savedDevelopment, peeling one layer off the edge;
                // two passes peel two. f is the inside index set and o the rest; savedDevelopment
                // holds no concave vertex, so f.Add meets no duplicates.
                Dictionary<int, Point3D> f = new Dictionary<int, Point3D>();
                Dictionary<int, Point3D> o = new Dictionary<int, Point3D>();
                Dictionary<Point3D, int> r = new Dictionary<Point3D, int>();
                foreach (Point3D item in concavePoints.Keys)
                {
                    f.Add(concavePoints[item], item);
                }

                foreach (int item in savedDevelopment.Values)
                {
                    f.Add(item, cmesh.Vertices[item]);
                }

                for (int k = 0; k < cmesh.Vertices.Length; k++)
                {
                    if (!f.ContainsKey(k))
                    {
                        o.Add(k, cmesh.Vertices[k]);
                    }
                }

                foreach (int item in savedDevelopment.Values)
                {
                    int exist = 0;
                    for (int k = 0; k < cmesh.p2Points[item].Count; k++)
                    {
                        if (o.ContainsKey(cmesh.p2Points[item][k]))
                        {
                            exist++;
                        }
                    }
                    if (exist == 0)
                    {
                        r.Add(cmesh.Vertices[item], item);
                    }
                }
                savedDevelopment = r;
            }
            // savedDevelopment求合
            foreach (Point3D item in savedDevelopment.Keys)
            {
                // Surviving savedDevelopment vertices are merged into finalResult, each position
                // once.
                if (!finalResult.ContainsKey(item))
                {
                    finalResult.Add(item, savedDevelopment[item]);
                }
            }
            // finalResult为最终结果，计算所有邻域集合
            Dictionary<Point3D, int> expandedConcave = new Dictionary<Point3D, int>();
            List<int> baseExpandedPoints = new List<int>();
            foreach (int item in finalResult.Values)
            {
                baseExpandedPoints.AddRange(ComputableMesh.NeighbourhoodPoints(item, 2, cmesh));
            }
            foreach (int item in baseExpandedPoints)
            {
                if (!expandedConcave.ContainsKey(cmesh.Vertices[item]))
                {
                    expandedConcave.Add(cmesh.Vertices[item], item);
                }
            }
            Dictionary<int, Point3D> expandedPoints = new Dictionary<int, Point3D>();
            foreach (int item in expandedConcave.Values)
            {
                if (!expandedPoints.ContainsKey(item))
                {
                    expandedPoints.Add(item, cmesh.Vertices[item]);
                }
            }

            Dictionary<Point3D, int> savedDevelopmentExpand = new Dictionary<Point3D, int>();
            List<int> getExpandedKeyPoints = new List<int>();
            // savedDevelopmentExpand starts as the depth-2 neighbourhood of finalResult minus
            // finalResult itself.
            foreach (int item in finalResult.Values)
            {
                getExpandedKeyPoints.AddRange(ComputableMesh.NeighbourhoodPoints(item, 2, cmesh));
            }
            foreach (int item in getExpandedKeyPoints)
            {
                if (!savedDevelopmentExpand.ContainsKey(cmesh.Vertices[item]))
                {
                    if (!finalResult.ContainsKey(cmesh.Vertices[item]))
                    {
                        savedDevelopmentExpand.Add(cmesh.Vertices[item], item);
                    }
                }
            }

            // The expansion is peeled twice in the same way, with finalResult now as the inner
            // set.
            for (int i = 0; i < 2; i++)
            {
                Dictionary<int, Point3D> f = new Dictionary<int, Point3D>();
                Dictionary<int, Point3D> o = new Dictionary<int, Point3D>();
                Dictionary<Point3D, int> r = new Dictionary<Point3D, int>();
                foreach (Point3D item in finalResult.Keys)
                {
                    f.Add(finalResult[item], item);
                }

                foreach (int item in savedDevelopmentExpand.Values)
                {
                    f.Add(item, cmesh.Vertices[item]);
                }

                for (int k = 0; k < cmesh.Vertices.Length; k++)
                {
                    if (!f.ContainsKey(k))
                    {
                        o.Add(k, cmesh.Vertices[k]);
                    }
                }

                foreach (int item in savedDevelopmentExpand.Values)
                {
                    int exist = 0;
                    for (int k = 0; k < cmesh.p2Points[item].Count; k++)
                    {
                        if (o.ContainsKey(cmesh.p2Points[item][k]))
                        {
                            exist++;
                        }
                    }
                    if (exist == 0)
                    {
                        r.Add(cmesh.Vertices[item], item);
                    }
                }
                savedDevelopmentExpand = r;
            }
            #endregion
            // savedDevelopment求合
            Dictionary<Point3D, int> savedDevelopmentFinal = new Dictionary<Point3D, int>();
            Dictionary<Point3D, int> tmp = new Dictionary<Point3D, int>();
            // The region is finalResult plus the surviving expansion; the two are disjoint by
            // construction, which these Add calls rely on.
            foreach (int item in finalResult.Values)
            {
                savedDevelopmentFinal.Add(cmesh.Vertices[item], item);
                tmp.Add(cmesh.Vertices[item], item);
            }
            foreach (int item in savedDevelopmentExpand.Values)
            {
                savedDevelopmentFinal.Add(cmesh.Vertices[item], item);
                tmp.Add(cmesh.Vertices[item], item);
            }

            #region 判定每个点的阶域集合
            Dictionary<int, int> status = new Dictionary<int, int>();
            Dictionary<int, int> mask = new Dictionary<int, int>();
            // status is 1 for region vertices and 0 for every other vertex, so every index has an
            // entry for the lookups below.
            foreach (int item in savedDevelopmentFinal.Values)
            {
                status.Add(item, 1);
            }
            for (int i = 0; i < this.cmesh.Vertices.Length; i++)
            {
                if (!status.ContainsKey(i))
                {
                    status.Add(i, 0);
                }
            }
            // 遍历所有点，求出阶域
            foreach (int item in savedDevelopmentFinal.Values)
            {
                // mask counts, for a region vertex, pairs of its p2Points entries where one
                // appears in the depth-1 NeighbourhoodPoints of the other and their status
                // differs. The sum over ordered pairs is halved, so a pair met in both orders
                // counts once: two differing pairs each met twice give 4, halved to 2.
                int numbers = 0;
                for (int i = 0; i < cmesh.p2Points[item].Count; i++)
                {
                    List<int> saved = ComputableMesh.NeighbourhoodPoints(cmesh.p2Points[item][i], 1, this.cmesh);
                    for (int j = 0; j < cmesh.p2Points[item].Count; j++)
                    {
                        if (saved.Contains(cmesh.p2Points[item][j]))
                        {
                            numbers += Math.Abs(status[cmesh.p2Points[item][i]] - status[cmesh.p2Points[item][j]]);
                        }
                    }
                }
                numbers /= 2;
                mask.Add(item, numbers);
            }

            int ssss = 0;
            // Two sweeps: each region vertex with mask 2 is taken out of the region, and the masks
            // of its neighbours still listed in savedDevelopmentFinal are recomputed from the
            // updated status. The vertex's own mask is not changed, so the second sweep takes it
            // out again.
            do
            {
                // 阶域为1和2的点，将邻域集合点的值置为0
                foreach (int item in savedDevelopmentFinal.Values)
                {
                    if (mask[item] == 2)
                    {
                        List<int> saved = ComputableMesh.NeighbourhoodPoints(item, 1, cmesh);
                        status[item] = 0;
                        foreach (int s in saved)
                        {
                            if (savedDevelopmentFinal.ContainsKey(cmesh.Vertices[s]))
                            {
                                int numbers = 0;
                                for (int i = 0; i < cmesh.p2Points[s].Count; i++)
                                {
                                    List<int> sav = ComputableMesh.NeighbourhoodPoints(cmesh.p2Points[s][i], 1, cmesh);
                                    for (int j = 0; j < cmesh.p2Points[s].Count; j++)
                                    {
                                        if (sav.Contains(cmesh.p2Points[s][j]))
                                        {
                                            numbers += Math.Abs(status[cmesh.p2Points[s][i]] - status[cmesh.p2Points[s][j]]);
                                        }
                                    }
                                }
                                numbers /= 2;
                                mask[s] = numbers;
                            }
                        }
                    }
                }
                ssss++;
            } while (ssss <= 1);
            // The region is rebuilt from status and its masks recomputed.
            savedDevelopmentFinal = new Dictionary<Point3D, int>();
            foreach (int item in status.Keys)
            {
                if (status[item] == 1)
                {
                    savedDevelopmentFinal.Add(cmesh.Vertices[item], item);
                }
            }
            mask = new Dictionary<int, int>();
            foreach (int item in savedDevelopmentFinal.Values)
            {
                int numbers = 0;
                for (int i = 0; i < cmesh.p2Points[item].Count; i++)
                {
                    List<int> saved = ComputableMesh.NeighbourhoodPoints(cmesh.p2Points[item][i], 1, cmesh);
                    for (int j = 0; j < cmesh.p2Points[item].Count; j++)
                    {
                        if (saved.Contains(cmesh.p2Points[item][j]))
                        {
                            numbers += Math.Abs(status[cmesh.p2Points[item][i]] - status[cmesh.p2Points[item][j]]);
                        }
                    }
                }
                numbers /= 2;
                mask.Add(item, numbers);
            }
            Dictionary<Point3D, int> goodPoints = new Dictionary<Point3D, int>();
            Dictionary<int, int> searchRecord = new Dictionary<int, int>();
            // Mask 0 vertices are dropped. A mask 2 vertex with exactly one mask 4 neighbour
            // starts a walk that drops it and then follows the single unvisited mask 4 neighbour,
            // dropping each one reached. The walk stops when there is not exactly one such
            // neighbour, when an unvisited mask 6 neighbour comes first in the list, or after 11
            // steps.
            foreach (int item in savedDevelopmentFinal.Values)
            {
                if (mask[item] == 0)
                {
                    status[item] = 0;
                    continue;
                }
                if (mask[item] == 2)
                {
                    int numbers = 0;
                    foreach (int s in ComputableMesh.NeighbourhoodPoints(item, 1, cmesh))
                    {
                        if (mask.ContainsKey(s) && mask[s] == 4)
                        {
                            numbers++;
                        }
                    }
                    if (numbers == 1)
                    {
                        Dictionary<int, int> visitedPoint = new Dictionary<int, int>();
                        int p = item;
                        bool isEnd = false;
                        status[p] = 0;
                        if (!goodPoints.ContainsKey(cmesh.Vertices[item]))
                        {
                            goodPoints.Add(cmesh.Vertices[item], item);
                        }
                        visitedPoint.Add(item, 0);
                        int loop = 0;

                        do
                        {
                            numbers = 0;
                            List<int> saved = ComputableMesh.NeighbourhoodPoints(p, 1, cmesh);
                            foreach (int s in saved)
                            {
                                if (mask.ContainsKey(s) && !visitedPoint.ContainsKey(s) && mask[s] == 4)
                                {
                                    numbers++;
                                }
                            }
                            if (numbers != 1)
                            {
                                break;
                            }
                            foreach (int s in saved)
                            {
                                if (mask.ContainsKey(s) && !visitedPoint.ContainsKey(s))
                                {
                                    if (mask[s] == 6)
                                    {
                                        isEnd = true;
                                        break;
                                    }
                                    if (mask[s] == 4)
                                    {
                                        status[s] = 0;
                                        p = s;
                                        if (!goodPoints.ContainsKey(cmesh.Vertices[s]))
                                        {
                                            goodPoints.Add(cmesh.Vertices[s], s);
                                        }
                                        visitedPoint.Add(s, 0);
                                        loop++;
                                        break;
                                    }
                                }
                            }
                        } while (!isEnd && loop <= 10);
                    }
                }
            }
            searchRecord.Clear();
            savedDevelopmentFinal.Clear();

            // The region is rebuilt once more from status and its masks recomputed.
            foreach (int item in status.Keys)
            {
                if (status[item] == 1)
                {
                    savedDevelopmentFinal.Add(cmesh.Vertices[item], item);
                    searchRecord.Add(item, 0);
                }
            }
            mask.Clear();
            foreach (int item in savedDevelopmentFinal.Values)
            {
                int numbers = 0;
                for (int i = 0; i < cmesh.p2Points[item].Count; i++)
                {
                    List<int> saved = ComputableMesh.NeighbourhoodPoints(cmesh.p2Points[item][i], 1, cmesh);
                    for (int j = 0; j < cmesh.p2Points[item].Count; j++)
                    {
                        if (saved.Contains(cmesh.p2Points[item][j]))
                        {
                            numbers += Math.Abs(status[cmesh.p2Points[item][i]] - status[cmesh.p2Points[item][j]]);
                        }
                    }
                }
                numbers /= 2;
                mask.Add(item, numbers);
            }
            Dictionary<Point3D, int> cmc = new Dictionary<Point3D, int>();
            Dictionary<Point3D, int> cmc2 = new Dictionary<Point3D, int>();
            // Vertices with mask 2 are taken out with status 0; the rest form cmc, whose masks are
            // recomputed against the new status.
            foreach (int item in savedDevelopmentFinal.Values)
            {
                if (mask[item] == 2)
                {
                    cmc2.Add(cmesh.Vertices[item], item);
                    status[item] = 0;
                    continue;
                }
                cmc.Add(cmesh.Vertices[item], item);
            }
            mask.Clear();
            foreach (int item in cmc.Values)
            {
                int numbers = 0;
                for (int i = 0; i < cmesh.p2Points[item].Count; i++)
                {
                    List<int> saved = ComputableMesh.NeighbourhoodPoints(cmesh.p2Points[item][i], 1, cmesh);
                    for (int j = 0; j < cmesh.p2Points[item].Count; j++)
                    {
                        if (saved.Contains(cmesh.p2Points[item][j]))
                        {
                            numbers += Math.Abs(status[cmesh.p2Points[item][i]] - status[cmesh.p2Points[item][j]]);
                        }
                    }
                }
                numbers /= 2;
                mask.Add(item, numbers);
            }
            // featuresIndex is replaced outright by vertex index to final count, dropping the -1
            // entries that TeethUpdate added.
            this.featuresIndex = mask;
            #endregion
        }

        /// <summary>
        /// 边界线重设
        /// </summary>
        public void ResetBoundaries()
        {
            // vert maps each gum position to the first index holding it.
            Dictionary<Point3D, int> vert = new Dictionary<Point3D, int>();
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (!vert.ContainsKey(cmesh.Vertices[i]))
                {
                    vert.Add(cmesh.Vertices[i], i);
                }
            }

            // Rebuilds boundaries from the teeth themselves: for each tooth in order, its boundary
            // points that match a gum position give that position's first index, and unmatched
            // points are skipped, so boundaries ends with one entry per tooth, in the order of
            // teeth.
            this.boundaries.Clear();
            for (int i = 0; i < teeth.Count; i++)
            {
                List<int> empty = new List<int>();
                List<Point3D> ps = teeth[i].GetBoundaryPoints();
                for (int j = 0; j < ps.Count; j++)
                {
                    if (vert.Keys.Contains(ps[j]))
                    {
                        empty.Add(vert[ps[j]]);
                    }
                }
                this.boundaries.Add(empty);
            }
            Console.WriteLine("");
        }

        /// <summary>
        /// 缓冲区模型变换
        /// </summary>
        /// <param name="trans">变换矩阵</param>
        /// <param name="index">所处理的牙齿位置</param>
        public void Follow_backup(Transformation trans, int index)
        {
            // Same scheme as Follow with two differences: the falloff radius is doubled, and a
            // vertex inside it takes the displacement of the nearest loop vertex over the whole
            // loop. With a base distance of 4 the radius becomes 8, and a vertex 2 from its
            // nearest old loop point moves by 0.75 of that point's displacement.
            List<int> curTeethBoundary = boundaries[index];
            List<Point3D> curTeethPoints = new List<Point3D>();
            for (int i = 0; i < curTeethBoundary.Count; i++)
            {
                curTeethPoints.Add(cmesh.Vertices[curTeethBoundary[i]]);
            }
            Dictionary<int, Vector3D> mapBoundaryMove = new Dictionary<int, Vector3D>();
            // 构造当前移动边界
            for (int i = 0; i < curTeethBoundary.Count; i++)
            {
                // Each loop vertex is replaced by a transformed copy that keeps its colour, and
                // mapBoundaryMove records its displacement from old to new position.
                PointRGB t = (PointRGB)cmesh.Vertices[curTeethBoundary[i]];
                PointRGB temp = new PointRGB(t.X, t.Y, t.Z, System.Drawing.Color.FromArgb(t.R, t.G, t.B));
                temp.TransformBy(trans);
                // 模型需要更新
                cmesh.Vertices[curTeethBoundary[i]] = temp;
                mapBoundaryMove.Add(curTeethBoundary[i], new Vector3D(curTeethPoints[i], temp));
            }

            // 构造节点集合，如果有在旋转区域
            Dictionary<int, int> beCareful = new Dictionary<int, int>();
            // Loop vertices of all other teeth are collected so they stay fixed.
            for (int i = 0; i < boundaries.Count; i++)
            {
                if (i != index)
                {
                    for (int j = 0; j < boundaries[i].Count; j++)
                    {
                        if (!beCareful.ContainsKey(boundaries[i][j]))
                        {
                            beCareful.Add(boundaries[i][j], 0);
                        }
                    }
                }
            }

            // 找出周围含有旋转量的点
            // 找出最近的点，认为其是旋转中心点
            List<int> temp2 = new List<int>();
            // 初始化
            for (int i = 0; i < curTeethBoundary.Count; i++)
            {
                temp2.Add(curTeethBoundary[i]);
            }
            Dictionary<int, int> v = new Dictionary<int, int>();
            int base_index = -1;
            // The ring search from the moving loop stops at the first ring holding another tooth's
            // loop vertex, which becomes base_index.
            while (temp2.Count > 0)
            {
                Dictionary<int, int> temp3 = new Dictionary<int, int>();
                for (int i = 0; i < temp2.Count; i++)
                {
                    if (beCareful.ContainsKey(temp2[i]))
                    {
                        temp3.Clear();
                        base_index = temp2[i];
                        break;
                    }
                    else
                    {
                        if (!v.ContainsKey(temp2[i]))
                        {
                            v.Add(temp2[i], 0);
                            for (int j = 0; j < cmesh.p2Points[temp2[i]].Count; j++)
                            {
                                if (!v.ContainsKey(cmesh.p2Points[temp2[i]][j]))
                                {
                                    if (!temp3.ContainsKey(cmesh.p2Points[temp2[i]][j]))
                                    {
                                        temp3.Add(cmesh.p2Points[temp2[i]][j], 0);
                                    }
                                }
                            }
                        }
                    }
                }
                temp2 = temp3.Keys.ToList();
            }
            double big = double.MaxValue;
            for (int i = 0; i < curTeethBoundary.Count; i++)
            {
                if (cmesh.Vertices[base_index].DistanceTo(cmesh.Vertices[curTeethBoundary[i]] - mapBoundaryMove[curTeethBoundary[i]]) < big)
                {
                    big = cmesh.Vertices[base_index].DistanceTo(cmesh.Vertices[curTeethBoundary[i]] - mapBoundaryMove[curTeethBoundary[i]]);
                }
            }
            // Doubling widens the band of gum vertices that follow the tooth.
            big *= 2;
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                // A vertex is considered only when it is off every loop and within 20 of the first
                // loop vertex's old position.
                if (!mapBoundaryMove.ContainsKey(i) && !beCareful.ContainsKey(i) && (cmesh.Vertices[i].DistanceTo(cmesh.Vertices[curTeethBoundary[0]] - mapBoundaryMove[curTeethBoundary[0]]) <= 20))
                {
                    bool ife = false;
                    for (int j = 0; j < curTeethBoundary.Count; j++)
                    {
                        if (cmesh.Vertices[i].DistanceTo(cmesh.Vertices[curTeethBoundary[j]] - mapBoundaryMove[curTeethBoundary[j]]) < big)
                        {
                            ife = true;
                        }
                    }
                    if (ife)
                    {
                        int saved = -1;
                        double small = double.MaxValue;
                        for (int j = 0; j < curTeethBoundary.Count; j++)
                        {
                            if (cmesh.Vertices[i].DistanceTo(cmesh.Vertices[curTeethBoundary[j]] - mapBoundaryMove[curTeethBoundary[j]]) < small)
                            {
                                small = cmesh.Vertices[i].DistanceTo(cmesh.Vertices[curTeethBoundary[j]] - mapBoundaryMove[curTeethBoundary[j]]);
                                saved = curTeethBoundary[j];
                            }
                        }
                        PointRGB re = (PointRGB)cmesh.Vertices[i];
                        PointRGB pre = new PointRGB(re.X, re.Y, re.Z, System.Drawing.Color.FromArgb(re.R, re.G, re.B));
                        // The scale 1 - small / big is 1 at an old loop position and falls to 0 at
                        // the doubled radius.
                        Vector3D vec = mapBoundaryMove[saved] * (1 - small / big);
                        cmesh.Vertices[i] = new PointRGB(pre.X + vec.X, pre.Y + vec.Y, pre.Z + vec.Z, System.Drawing.Color.FromArgb(pre.R, pre.G, pre.B));
                    }
                }
            }
        }

        /// <summary>
        /// 缓冲区模型变换
        /// </summary>
        /// <param name="trans">变换矩阵</param>
        /// <param name="index">所处理的牙齿位置</param>
        public void Follow(Transformation trans, int index)
        {
            // curTeethPoints keeps the loop positions before the move; boundaries[index] has to
            // exist and hold gum vertex indices.
            List<int> curTeethBoundary = boundaries[index];
            List<Point3D> curTeethPoints = new List<Point3D>();
            for (int i = 0; i < curTeethBoundary.Count; i++)
            {
                curTeethPoints.Add(cmesh.Vertices[curTeethBoundary[i]]);
            }
            Dictionary<int, Vector3D> mapBoundaryMove = new Dictionary<int, Vector3D>();
            // 构造当前移动边界
            for (int i = 0; i < curTeethBoundary.Count; i++)
            {
                // Each loop vertex is replaced by a transformed copy that keeps its colour; the
                // cast requires a PointRGB, which the constructor and rebuild steps provide.
                // mapBoundaryMove records each vertex's displacement from old to new position.
                PointRGB t = (PointRGB)cmesh.Vertices[curTeethBoundary[i]];
                PointRGB temp = new PointRGB(t.X, t.Y, t.Z, System.Drawing.Color.FromArgb(t.R, t.G, t.B));
                temp.TransformBy(trans);
                // 模型需要更新
                cmesh.Vertices[curTeethBoundary[i]] = temp;
                mapBoundaryMove.Add(curTeethBoundary[i], new Vector3D(curTeethPoints[i], temp));
            }

            // 构造节点集合，如果有在旋转区域
            Dictionary<int, int> beCareful = new Dictionary<int, int>();
            // beCareful gathers the loop vertices of every other tooth; they are never moved here.
            for (int i = 0; i < boundaries.Count; i++)
            {
                if (i != index)
                {
                    for (int j = 0; j < boundaries[i].Count; j++)
                    {
                        if (!beCareful.ContainsKey(boundaries[i][j]))
                        {
                            beCareful.Add(boundaries[i][j], 0);
                        }
                    }
                }
            }

            // 找出周围含有旋转量的点
            // 找出最近的点，认为其是旋转中心点
            List<int> temp2 = new List<int>();
            // 初始化
            for (int i = 0; i < curTeethBoundary.Count; i++)
            {
                // A ring-by-ring search from the moving loop through p2Points stops at the first
                // ring containing another tooth's loop vertex, which becomes base_index; clearing
                // temp3 before the break empties the next ring and ends the while. If no other
                // loop is reached, base_index stays -1 and the indexing below throws, so another
                // tooth's loop must be connected to this one.
                temp2.Add(curTeethBoundary[i]);
            }
            Dictionary<int, int> v = new Dictionary<int, int>();
            int base_index = -1;
            while (temp2.Count > 0)
            {
                Dictionary<int, int> temp3 = new Dictionary<int, int>();
                for (int i = 0; i < temp2.Count; i++)
                {
                    if (beCareful.ContainsKey(temp2[i]))
                    {
                        temp3.Clear();
                        base_index = temp2[i];
                        break;
                    }
                    else
                    {
                        if (!v.ContainsKey(temp2[i]))
                        {
                            v.Add(temp2[i], 0);
                            for (int j = 0; j < cmesh.p2Points[temp2[i]].Count; j++)
                            {
                                if (!v.ContainsKey(cmesh.p2Points[temp2[i]][j]))
                                {
                                    if (!temp3.ContainsKey(cmesh.p2Points[temp2[i]][j]))
                                    {
                                        temp3.Add(cmesh.p2Points[temp2[i]][j], 0);
                                    }
                                }
                            }
                        }
                    }
                }
                temp2 = temp3.Keys.ToList();
            }
            // Subtracting the displacement gives each loop vertex's position before the move; big
            // is the distance from base_index to the nearest of those and serves as the falloff
            // radius.
            double big = double.MaxValue;
            for (int i = 0; i < curTeethBoundary.Count; i++)
            {
                if (cmesh.Vertices[base_index].DistanceTo(cmesh.Vertices[curTeethBoundary[i]] - mapBoundaryMove[curTeethBoundary[i]]) < big)
                {
                    big = cmesh.Vertices[base_index].DistanceTo(cmesh.Vertices[curTeethBoundary[i]] - mapBoundaryMove[curTeethBoundary[i]]);
                }
            }
            // Only vertices off every loop and within 20 of the first loop vertex's old position
            // are considered; one of them moves when some old loop position lies closer than big.
            for (int i = 0; i < cmesh.Vertices.Length; i++)
            {
                if (!mapBoundaryMove.ContainsKey(i) && !beCareful.ContainsKey(i) && (cmesh.Vertices[i].DistanceTo(cmesh.Vertices[curTeethBoundary[0]] - mapBoundaryMove[curTeethBoundary[0]]) <= 20))
                {
                    bool ife = false;
                    int selectedBound = -1;
                    for (int j = 0; j < curTeethBoundary.Count; j++)
                    {

                        if (cmesh.Vertices[i].DistanceTo(cmesh.Vertices[curTeethBoundary[j]] - mapBoundaryMove[curTeethBoundary[j]]) < big)
                        {
                            selectedBound = j;
                            ife = true;
                            break;
                        }
                    }
                    if (ife)
                    {
                        int saved = -1;
                        double small = double.MaxValue;
                        // The nearest search can start at selectedBound: every earlier loop point
                        // is at least big away while point selectedBound is closer, so the minimum
                        // lies at or after it.
                        for (int j = selectedBound; j < curTeethBoundary.Count; j++)
                        {
                            if (cmesh.Vertices[i].DistanceTo(cmesh.Vertices[curTeethBoundary[j]] - mapBoundaryMove[curTeethBoundary[j]]) < small)
                            {
                                small = cmesh.Vertices[i].DistanceTo(cmesh.Vertices[curTeethBoundary[j]] - mapBoundaryMove[curTeethBoundary[j]]);
                                saved = j;
                            }
                        }
                        PointRGB re = (PointRGB)cmesh.Vertices[i];
                        PointRGB pre = new PointRGB(re.X, re.Y, re.Z, System.Drawing.Color.FromArgb(re.R, re.G, re.B));
                        // The vertex moves by its nearest loop vertex's displacement scaled by 1 -
                        // small / big, in full at distance 0 and not at all at big; with big 4 and
                        // small 1 it moves 0.75 of it. Distances use each vertex's own unmoved
                        // position, so the order of updates does not change the result.
                        Vector3D vec = mapBoundaryMove[curTeethBoundary[saved]] * (1 - small / big);
                        cmesh.Vertices[i] = new PointRGB(pre.X + vec.X, pre.Y + vec.Y, pre.Z + vec.Z, System.Drawing.Color.FromArgb(pre.R, pre.G, pre.B));
                    }
                }
            }
        }

        /// <summary>
        /// Joins two stretches of gum vertices, bound1 and bound2, facing each other between two
        /// teeth: each stretch is mapped onto its tooth-side point run, bound2 and boundPoint2 are
        /// turned to run the same way as bound1, and bound3 and bound4 are found as shortest ring
        /// paths through p2Points between the heads and between the tails.
        /// </summary>
        public struct AdjustArea
        {
            public List<int> bound1;
            public List<int> bound2;
            public Dictionary<int, Point3D> mapBound1;
            public Dictionary<int, Point3D> mapBound2;
            public List<Point3D> mapBoundPoint1;
            public List<Point3D> mapBoundPoint2;
            public List<int> bound3;
            public List<int> bound4;
            /// <summary>
            /// The lists are stored by reference, so the in-place reversals below also change the
            /// lists held by the GingivaBound entries.
            /// </summary>
            public AdjustArea(List<int> Bound1, List<int> Bound2, List<Point3D> boundPoint1, List<Point3D> boundPoint2, List<int>[] p2Points)
            {
                this.bound1 = Bound1;
                this.bound2 = Bound2;
                this.mapBoundPoint1 = boundPoint1;
                this.mapBoundPoint2 = boundPoint2;
                this.mapBound1 = new Dictionary<int, Point3D>();
                this.mapBound2 = new Dictionary<int, Point3D>();
                this.bound3 = new List<int>();
                this.bound4 = new List<int>();

                // interval is bound1.Count / boundPoint1.Count rounded up, and vertex i maps to
                // point i / interval. With 10 vertices and 4 points, interval is 3: vertices 0-2
                // map to point 0, 3-5 to 1, 6-8 to 2 and 9 to 3. An empty boundPoint1 makes the
                // division throw.
                int interval = 0;
                if (bound1.Count % boundPoint1.Count == 0)
                {
                    interval = bound1.Count / boundPoint1.Count;
                }
                else
                {
                    interval = bound1.Count / boundPoint1.Count + 1;
                }
                for (int i = 0; i < bound1.Count; i++)
                {
                    mapBound1.Add(bound1[i], boundPoint1[i / interval]);
                }
                interval = 0;
                if (bound2.Count % boundPoint2.Count == 0)
                {
                    interval = bound2.Count / boundPoint2.Count;
                }
                else
                {
                    interval = bound2.Count / boundPoint2.Count + 1;
                }
                for (int i = 0; i < bound2.Count; i++)
                {
                    mapBound2.Add(bound2[i], boundPoint2[i / interval]);
                }

                // The four endpoint distances pick the closest pairing; head to tail or tail to
                // head reverses bound2 and boundPoint2 so that heads face heads. Distances 5, 2,
                // 7, 9 pick head to tail and reverse. mapBound2 was already built and is keyed by
                // vertex, so the reversal leaves it valid.
                double[] distance = new double[4]
                    {
                        boundPoint1[0].DistanceTo(boundPoint2[0]), // 1头1头
                        boundPoint1[0].DistanceTo(boundPoint2[boundPoint2.Count - 1]), // 1头2尾
                        boundPoint1[boundPoint1.Count - 1].DistanceTo(boundPoint2[0]), // 1尾2头
                        boundPoint1[boundPoint1.Count - 1].DistanceTo(boundPoint2[boundPoint2.Count - 1]), // 1尾2尾
                    };
                double min = double.MaxValue;
                int r = -1;
                for (int i = 0; i < 4; i++)
                {
                    if (min > distance[i])
                    {
                        min = distance[i];
                        r = i;
                    }
                }
                if (r == 1 || r == 2)
                {
                    bound2.Reverse();
                    boundPoint2.Reverse();
                }

                // 标记
                Dictionary<int, int> labels = new Dictionary<int, int>();
                // Rings are labelled outward from the head of bound1 until the head of bound2 is
                // reached, which must be reachable; tracing back, each step appends a neighbour
                // from the next lower ring, and the final reversal makes bound3 run from bound1[0]
                // to bound2[0].
                List<int> curPoint = new List<int>();
                curPoint.Add(bound1[0]);
                int l = 0;
                while (!labels.ContainsKey(bound2[0]))
                {
                    List<int> nextPoints = new List<int>();
                    for (int i = 0; i < curPoint.Count; i++)
                    {
                        if (!labels.ContainsKey(curPoint[i]))
                        {
                            labels.Add(curPoint[i], l);
                            {
                                for (int j = 0; j < p2Points[curPoint[i]].Count; j++)
                                {
                                    nextPoints.Add(p2Points[curPoint[i]][j]);
                                }
                            }
                        }
                    }
                    l++;
                    curPoint = nextPoints;
                }

                // 找出边界
                bound3.Add(bound2[0]);
                for (int i = l - 2; i >= 0; i--)
                {
                    for (int j = 0; j < p2Points[bound3[bound3.Count - 1]].Count; j++)
                    {
                        if (labels.ContainsKey(p2Points[bound3[bound3.Count - 1]][j]))
                        {
                            if (labels[p2Points[bound3[bound3.Count - 1]][j]] == i)
                            {
                                bound3.Add(p2Points[bound3[bound3.Count - 1]][j]);
                                break;
                            }
                        }
                    }
                }
                bound3.Reverse();

                // 标识
                labels = new Dictionary<int, int>();
                // bound4 is found the same way between the tails, running from the last vertex of
                // bound1 to the last vertex of bound2.
                curPoint = new List<int>();
                curPoint.Add(bound1[bound1.Count - 1]);
                l = 0;
                while (!labels.ContainsKey(bound2[bound2.Count - 1]))
                {
                    List<int> nextPoints = new List<int>();
                    for (int i = 0; i < curPoint.Count; i++)
                    {
                        if (!labels.ContainsKey(curPoint[i]))
                        {
                            labels.Add(curPoint[i], l);
                            {
                                for (int j = 0; j < p2Points[curPoint[i]].Count; j++)
                                {
                                    nextPoints.Add(p2Points[curPoint[i]][j]);
                                }
                            }
                        }
                    }
                    l++;
                    curPoint = nextPoints;
                }

                // 找出边界
                bound4.Add(bound2[bound2.Count - 1]);
                for (int i = l - 2; i >= 0; i--)
                {
                    for (int j = 0; j < p2Points[bound4[bound4.Count - 1]].Count; j++)
                    {
                        if (labels.ContainsKey(p2Points[bound4[bound4.Count - 1]][j]))
                        {
                            if (labels[p2Points[bound4[bound4.Count - 1]][j]] == i)
                            {
                                bound4.Add(p2Points[bound4[bound4.Count - 1]][j]);
                                break;
                            }
                        }
                    }
                }
                bound4.Reverse();
            }
        }

        /// <summary>
        /// Splits one tooth loop into runs: repeatBound runs have positions that are also gum
        /// vertices, bound runs do not, and formerBound holds the gum loop stretches found between
        /// shared runs. repeatBound2 and bound2 are null for the first and last tooth, while both
        /// formerBound lists start empty, which GetGingiva relies on when it tests
        /// formerBound2.Count.
        /// </summary>
        public struct GingivaBound
        {
            public List<Point3D> repeatBound1;
            public List<Point3D> repeatBound2;
            public List<Point3D> bound1;
            public List<Point3D> bound2;
            public List<int> formerBound1;
            public List<int> formerBound2;
            public GingivaBound(List<Point3D> rb1, List<Point3D> rb2, List<Point3D> b1, List<Point3D> b2)
            {
                this.repeatBound1 = rb1;
                this.repeatBound2 = rb2;
                this.bound1 = b1;
                this.bound2 = b2;
                this.formerBound1 = new List<int>();
                this.formerBound2 = new List<int>();
            }
        }

        private delegate void ModelExportDelegate(string path);

        private delegate void ModelImportDelegate(string[] path);

        /// <summary>
        /// Takes the same parameters as TeethUpdate.
        /// </summary>
        private delegate void TeethDivideDelegate(List<int> otherIndex, List<PointRGB> otherPoints);
    }
}
