/*
 * Builds three triangle meshes from matched cross-section point lists and exposes them as Up_gum,
 * Down_gum and Cover, all set while the constructor runs. The constructor first appends, per
 * section, one matching point of the closed curve plist[0] (processCurve), then sets segmentCount,
 * which nFitting needs. Each section's four points are then fitted with an interpolating quadratic
 * B-spline (Bspline, calNip, Cu) and sampled into an upper and a lower row. triangulation stitches
 * the upper rows into a surface that wraps back to the first section, and joins each pair of lower
 * rows to a run of plist[0] through buildMesh and constructMesh, while CloseCap, Sorted, GenMesh
 * and GenTris cap the plist[3] loop. repair and close fill a boundary loop in a local plane by
 * angle-driven steps, using calAxis, check_n, get_angle and check_cross.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Outsource.MeshAlgorithm;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra.Factorization;
using MathNet.Numerics.LinearAlgebra.Solvers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cymeTo.StaticGingiva
{
    /// <summary>
    /// Holds the input lists by reference: the constructor appends to the caller's pl and vl, so pl
    /// must come in with exactly four lists for the appended list to be plist[4], which nFitting
    /// reads.
    /// </summary>
    class GumAboveTooth
    {
        /// <summary>
        /// Target spacing between mesh vertices along a section curve, in model units. It sets both
        /// segmentCount and the count of lower samples in nFitting, so a smaller value gives denser meshes.
        /// </summary>
        private const double MESH_VERTEX_INTERVAL = 0.18;
        /// <summary>
        /// Index roles as the code uses them: 0 is a closed curve searched by processCurve and cut
        /// into runs by buildMesh; 1, 2 and 3 hold one point per section in matching order; 4 is
        /// appended by the constructor. Lists 1 to 4 need plist[1].Count points each.
        /// </summary>
        List<List<Point3D>> plist;//cross section
        /// <summary>
        /// Parallel to plist: vlist[1][i] sets the local X axis in processCurve, and vlist[0]
        /// supplies the normals copied into the appended list.
        /// </summary>
        List<List<Vector3D>> vlist;//每个点的法线
        private ComputableMesh up_gum;
        private ComputableMesh down_gum;
        private  ComputableMesh cover;
        public PlanarSurface topSurface;
        public ComputableMesh Up_gum { get { return up_gum; } }
        public ComputableMesh Down_gum { get { return down_gum; } }
        public ComputableMesh Cover { get { return cover; } }
        /// <summary>
        /// Number of parameter steps in every upper row, taken from section 0 only, so all upper
        /// rows have segmentCount + 1 points, which the grid in triangulation needs. Example: a
        /// distance of 1.0 from plist[1][0] to plist[3][0] gives (int)(1.0 / 0.18) = 5.
        /// </summary>
        int segmentCount; // 将这个序列分成segmentCount份

        /// <summary>
        /// 生成压膜页上表面封盖，写的比较丑，请尽量不要看
        /// </summary>
        /// <param name="pts"></param>
        /// <returns></returns>
        private Mesh CloseCap(List<Point3D> pts)
        {
            // Any exception in the split, sort or stitch steps ends as null, which the constructor
            // takes as the cue to fall back to a planar surface.
            try //生成时有可能存在大量相近的点，导致平面拟合失败，then生成失败。碰到失败的情况应该首先对比相近点数量减少的方法
            {
                // The centroid is the plain average of the loop points, with each point weighted
                // equally.
                Point3D center = new Point3D(0, 0, 0);
                foreach (var pt in pts)
                {
                    center += pt;
                }
                center /= pts.Count;
                // The plane is x = center.X, with its normal along global X. A loop that crosses
                // it twice falls into two chains, one on each side.
                Plane plane = new Plane(center, Vector3D.AxisX);
                List<Point3D> negativePts = new List<Point3D>();//用中心点和x轴构造一个新平面，把平面两侧的点分离
                List<Point3D> positivePts = new List<Point3D>();
                for (int i = 0; i < pts.Count; i++)
                {
                    // Points lying on the plane count as positive. Each side keeps the loop's
                    // original order, so a side can come out as two runs when the loop's start
                    // lies on it.
                    if (pts[i].DistanceTo(plane) >= 0)
                    {
                        positivePts.Add(pts[i]);
                    }
                    else
                    {
                        negativePts.Add(pts[i]);
                    }
                }
                // Sorted turns each side into one contiguous run before the two are stitched.
                List<Point3D> sortedPositivePts = Sorted(positivePts);
                List<Point3D> sortedNegativePts = Sorted(negativePts);
                return GenMesh(sortedPositivePts, sortedNegativePts);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 给同一侧的点按顺序排好序
        /// </summary>
        /// <param name="origPts"></param>
        /// <returns></returns>
        private List<Point3D> Sorted(List<Point3D> origPts)
        {
            try
            {
                // A gap longer than interval marks where the other side was cut out of the loop.
                // Example: a 10-point loop whose positive side holds loop points 0, 1, 2, 8, 9 has
                // its big gap between 2 and 8, so begin is the position of 8 and the result is 8,
                // 9, 0, 1, 2.
                double interval = 1;
                int begin = -1;
                List<Point3D> result = new List<Point3D>();
                for (int i = 0; i < origPts.Count; i++)
                {
                    int next;
                    // The pair (last, first) is checked too. If that is the first gap found, begin
                    // is 0 and the order stays as it is.
                    if (i == origPts.Count - 1)
                        next = 0;
                    else
                        next = i + 1;
                    if (origPts[i].DistanceTo(origPts[next]) > interval)
                    {
                        begin = next;
                        break;
                    }
                }
                // If no gap exceeds interval, begin stays -1 and origPts[-1] throws, so the catch
                // returns null. An empty list instead gives an empty result.
                for (int i = begin; i < origPts.Count; i++)
                {
                    result.Add(origPts[i]);
                }
                for (int i = 0; i < begin; i++)
                {
                    result.Add(origPts[i]);
                }
                return result;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 给两列排好序的点，生成带盖
        /// </summary>
        /// <param name="positivePts"></param>
        /// <param name="negativePts"></param>
        /// <returns></returns>
        private Mesh GenMesh(List<Point3D> positivePts, List<Point3D> negativePts)
        {
            try
            {
                // Each distinct point gets the current count as its index, positive side first.
                // Repeated points are left out of pos and neg but still look up the first index.
                Dictionary<Point3D, int> vertices = new Dictionary<Point3D, int>();
                List<Point3D> pos = new List<Point3D>();
                List<Point3D> neg = new List<Point3D>();
                for (int i = 0; i < positivePts.Count; i++)
                {
                    if (!vertices.ContainsKey(positivePts[i]))
                    {
                        vertices.Add(positivePts[i], vertices.Count);
                        pos.Add(positivePts[i]);
                    }
                }
                for (int i = 0; i < negativePts.Count; i++)
                {
                    if (!vertices.ContainsKey(negativePts[i]))
                    {
                        vertices.Add(negativePts[i], vertices.Count);
                        neg.Add(negativePts[i]);
                    }
                }
                // The first call stitches the positive chain onto itself. The second call copies
                // those triangles and appends the negative chain's triangles.
                List<IndexTriangle> firstSkinTris = GenTris(vertices, pos);
                List<IndexTriangle> allTris = GenTris(vertices, neg, firstSkinTris);
                // These two triangles bridge the chains across their ends: positivePts[0], its
                // last point and negativePts[0], then positivePts[0], negativePts[0] and the last
                // negative point.
                allTris.Add(new IndexTriangle(vertices[positivePts[0]], vertices[positivePts[positivePts.Count - 1]], vertices[negativePts[0]]));
                allTris.Add(new IndexTriangle(vertices[positivePts[0]], vertices[negativePts[0]], vertices[negativePts[negativePts.Count - 1]]));
                // The vertex array is read from vertices.Keys, so its positions have to match the
                // indices assigned above.
                return new Mesh(vertices.Keys.ToArray(), allTris.ToArray());
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Folds a chain in half and zips the halves together. topLines is the first half in order
        /// and bottomLines is the rest in reverse, and step i joins topLines[i..i+1] with
        /// bottomLines[i..i+1] by two triangles. Example: 6 points pair as (0,5), (1,4), (2,3) and
        /// give 4 triangles; 7 points give top 0, 1, 2 and bottom 6, 5, 4, 3, plus the odd triangle
        /// (2, 3, 4). A one-point chain throws and yields null.
        /// </summary>
        private List<IndexTriangle> GenTris(Dictionary<Point3D, int> vertices, List<Point3D> pts, List<IndexTriangle> onesideTris = null)
        {
            try
            {
                List<IndexTriangle> triangles = new List<IndexTriangle>();
                if (onesideTris != null)
                    triangles.AddRange(onesideTris);
                List<Point3D> topLines = new List<Point3D>();
                List<Point3D> bottomLines = new List<Point3D>();
                for (int i = 0; i < pts.Count / 2; i++)
                {
                    topLines.Add(pts[i]);
                }
                for (int i = pts.Count - 1; i >= pts.Count / 2; i--)
                {
                    bottomLines.Add(pts[i]);
                }
                for (int i = 0; i < topLines.Count - 1; i++)
                {
                    IndexTriangle itri1 = new IndexTriangle(vertices[topLines[i]], vertices[topLines[i + 1]], vertices[bottomLines[i]]);
                    IndexTriangle itri2 = new IndexTriangle(vertices[topLines[i + 1]], vertices[bottomLines[i + 1]], vertices[bottomLines[i]]);
                    triangles.Add(itri1);
                    triangles.Add(itri2);
                }
                // With an odd count, bottomLines has one point more than topLines, and this
                // triangle covers it against the last top point.
                if (pts.Count % 2 != 0)
                {
                    triangles.Add(new IndexTriangle(vertices[topLines[topLines.Count - 1]], vertices[bottomLines[bottomLines.Count - 1]], vertices[bottomLines[bottomLines.Count - 2]]));
                }
                return triangles;
            }
            catch
            {
                return null;
            }
        }
        public List<Point3D> pSurface = new List<Point3D>();//内部用，画压膜页的表面铺面
        /// <summary>
        /// Steps run in a fixed order. processCurve needs plist[0], plist[1], vlist[0] and
        /// vlist[1]; segmentCount must be set before nFitting; and the lower triangulation reads
        /// plist[0]. Exceptions from fitting or triangulation leave the constructor; only the cap
        /// has a fallback.
        /// </summary>
        public GumAboveTooth(List<List<Point3D>> pl, List<List<Vector3D>> vl, Vector3D zNormal)
        {
            // pl and vl are kept by reference, so the appends below also grow the caller's lists.
            plist = pl;
            vlist = vl;
            List<Vector3D> newVlist;
            // pureGumLine holds one point of plist[0] per section, in plist[1]'s order. With four
            // input lists it becomes plist[4].
            List<Point3D> pureGumLine = processCurve(zNormal, out newVlist);//识别出pureGumLine，并将其加入到pl中
            plist.Add(pureGumLine);
            vlist.Add(newVlist);
            segmentCount = (int)((plist[1][0].DistanceTo(plist[3][0])) / MESH_VERTEX_INTERVAL);
            List<List<Point3D>> uPs = new List<List<Point3D>>(); // 需要多个归柜
            List<List<Point3D>> downPs = new List<List<Point3D>>();
            // Each iteration fits one cross-section. It yields an upper row of segmentCount + 1 points and
            // a lower row whose first point is the upper row's last point.
            for (int i = 0; i < plist[1].Count(); ++i)
            {
                List<Point3D> tmpP = new List<Point3D>();
                // Lower rows can differ in length between sections, since each depends on that
                // section's own distance to its plist[4] point.
                downPs.Add(nFitting(i, out tmpP));
                uPs.Add(tmpP);
            }

            // triangulation also stores this mesh in up_gum itself, so this assignment writes the
            // same object.
            up_gum = triangulation(uPs, 1);
            // The lower surface merges one patch per pair of neighbouring sections, with the last
            // pair wrapping to the first; patches that constructMesh rejects are left out.
            down_gum = triangulation(downPs, 2);
            
            //最上面的封边 12，2021，这个封边看着可能有点突兀，令人admit如下：为了表达清楚，不能把平面拟合后得到的封边先读取出来，再放到mesh上，需要是拟合完成的线段端点，在拟合平面上movebyDistance再通过结果读取平面开放曲面的边界得到
            Mesh upLine = CloseCap(plist[3]);
            if (upLine == null)
            {
                // Fallback when CloseCap returns null: a planar surface bounded by a curve fitted
                // through the plist[3] points with Curve.LeastSquares, then meshed by
                // ConvertToMesh.
                upLine = Surface.CreatePlanar(Curve.LeastSquares(plist[3], 3, plist[3].Count)).ConvertToMesh(0.1, Mesh.natureType.Smooth); //如果曲面拟合失败，会继续向下进行，但是画不出上表面
            }
            // cover is built from whichever cap was made, not from up_gum, so it does not depend
            // on the upper surface.
            cover = new ComputableMesh(upLine);//这里之前不能用upmesh,要能适应没有生成upmesh成功的格式
        }

        // con0_1,type = 1 上表面，type = 2 下表面
        private ComputableMesh triangulation(List<List<Point3D>> pp, int index)
        {
            // index 1: each row of pp holds one section's upper samples, all of the same length.
            // Points are numbered row by row, so point j of row i gets index i * rowLength + j.
            if (index == 1)
            {
                List<Point3D> pl1 = new List<Point3D>();
                Dictionary<Point3D, int> dic = new Dictionary<Point3D, int>();
                List<IndexTriangle> tris = new List<IndexTriangle>();

                for (int i = 0; i < pp.Count; ++i)
                    for (int j = 0; j < pp[i].Count; ++j)
                        pl1.Add(pp[i][j]);
                // dic.Add throws on a repeated point, so every upper sample must be distinct.
                for (int i = 0; i < pl1.Count; ++i)
                    dic.Add(pl1[i], i);

                // Each pair of neighbouring rows becomes a strip with two triangles per step, and
                // the last row pairs with row 0, closing the surface around the sections. Example:
                // 3 rows of 6 points give 3 strips × 5 steps × 2 = 30 triangles.
                for (int i = 0; i < pp.Count; ++i)
                {
                    if (i != pp.Count - 1)
                    {
                        for (int j = 0; j < pp[i].Count - 1; ++j)
                        {
                            IndexTriangle tri1 = new IndexTriangle();
                            IndexTriangle tri2 = new IndexTriangle();
                            tri1.V1 = dic[pp[i][j]];
                            tri1.V2 = dic[pp[i][j + 1]];
                            tri1.V3 = dic[pp[i + 1][j]];
                            tri2.V1 = dic[pp[i][j + 1]];
                            tri2.V2 = dic[pp[i + 1][j + 1]];
                            tri2.V3 = dic[pp[i + 1][j]];
                            tris.Add(tri1);
                            tris.Add(tri2);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < pp[i].Count - 1; ++j)
                        {
                            IndexTriangle tri1 = new IndexTriangle();
                            IndexTriangle tri2 = new IndexTriangle();
                            tri1.V1 = dic[pp[i][j]];
                            tri1.V2 = dic[pp[i][j + 1]];
                            tri1.V3 = dic[pp[0][j]];
                            tri2.V1 = dic[pp[i][j + 1]];
                            tri2.V2 = dic[pp[0][j + 1]];
                            tri2.V3 = dic[pp[0][j]];
                            tris.Add(tri1);
                            tris.Add(tri2);
                        }
                    }
                }

                Mesh m = new Mesh();
                m.Vertices = pl1.ToArray();
                m.Triangles = tris.ToArray();
                ComputableMesh cMesh = new ComputableMesh(m);

                up_gum = cMesh;
                return cMesh;
            }
            else if (index == 2)
            {
                // index 2: plist[0] is rotated so that gumLine starts at the point ending the
                // first lower row. If no point matches, index1 stays 0 and plist[0] keeps its
                // order.
                List<Mesh> downMesh = new List<Mesh>();
                List<Point3D> gumLine = new List<Point3D>();//reorder,start with the point start or end cross section
                int index1 = 0;
                for (int i = 0; i < plist[0].Count; ++i)
                {
                    if (plist[0][i] == pp[0][pp[0].Count - 1])
                    {
                        index1 = i;
                        break;
                    }
                }
                for (int i = index1; i < plist[0].Count; ++i)
                {
                    gumLine.Add(plist[0][i]);
                }
                for (int i = 0; i < index1; ++i)
                {
                    gumLine.Add(plist[0][i]);
                }

                // Row i pairs with row (i + 1) % pp.Count, so n sections give n candidate patches.
                // Null patches are dropped before MergeMesh.
                for (int i = 0; i < pp.Count; ++i)
                {
                    Mesh downm = buildMesh(pp[i], pp[(i + 1) % pp.Count], gumLine);
                    if (null != downm)
                    {
                        downMesh.Add(downm);
                    }
                }
                List<Mesh> ml = new List<Mesh>();
                for (int i = 0; i < downMesh.Count; ++i)
                {
                    ml.Add(downMesh[i]);
                }
                return ComputableMesh.MergeMesh(ml.ToArray());
            }
            // Any other index returns null.
            return null;
        }
        /// <summary>
        /// Returns the indices of vertices whose one-ring point count from NeighboorhoodPoints
        /// exceeds their one-ring triangle count from NeighboorhoodTriangles by exactly two.
        /// </summary>
        private List<int> calBound(ComputableMesh mesh)
        {
            List<int> boundPoint = new List<int>();
            for (int i = 0; i < mesh.Vertices.Length; ++i)
            {
                //确保确实在边缘
                if (mesh.NeighboorhoodPoints(i, 1).Count - mesh.NeighboorhoodTriangles(i, 1).Count == 2)
                {
                    boundPoint.Add(i);
                }
            }
            return boundPoint;
        }
        /// <summary>
        /// 除下表面靠外的连接形成的鼓起来的表面外所有表面的联合
        /// </summary>
        /// <param name="pl1"></param>
        /// <param name="pl2"></param>
        /// <param name="gumLine"></param>
        /// <returns></returns>
        private Mesh buildMesh(List<Point3D> pl1, List<Point3D> pl2, List<Point3D> gumLine)
        {
            List<Point3D> gum = new List<Point3D>();
            // Each lower row ends on its plist[4] point, which is also in gumLine, so both ends
            // are found by exact equality. The last match wins, and a miss leaves -1.
            Point3D startPoint = pl1[pl1.Count - 1];
            Point3D endPoint = pl2[pl2.Count - 1];
            int startIndex = -1;
            int endIndex = -1;
            for (int i = 0; i < gumLine.Count; ++i)
            {
                if (gumLine[i] == startPoint) startIndex = i; //as plist[3]
                if (gumLine[i] == endPoint) endIndex = i;     //as plist[3]
            }
            // Every branch hands constructMesh a run of gumLine that starts at the last point of
            // the first row argument and ends at the last point of the second. pl1 and pl2 are
            // swapped whenever the run is taken from endIndex.
            if (startIndex <= endIndex)
            {
                // A gap of more than 100 indices is taken around the end of gumLine instead:
                // endIndex to the end, then 0 to startIndex. Example: with 300 points, start 5 and
                // end 290 give 290..299 plus 0..5, which is 16 points.
                if (endIndex - startIndex > 100) //for inlegal data input
                {
                    //first from endIndex to gumLine.Count
                    for (int i = endIndex; i < gumLine.Count; ++i)
                    {
                        gum.Add(gumLine[i]);
                    }
                    //second from 0 to startIndex
                    for (int i = 0; i <= startIndex; ++i)
                    {
                        gum.Add(gumLine[i]);
                    }
                    return constructMesh(pl2, pl1, gum);
                }
                else
                {
                    //from startIndex to endIndex
                    for (int i = startIndex; i <= endIndex; ++i)
                    {
                        gum.Add(gumLine[i]);
                    }
                    return constructMesh(pl1, pl2, gum);
                }
            }
            else
            {
                // endIndex 0 coming after startIndex means the run crosses the seam, so it goes
                // from startIndex to the end and then adds gumLine[0].
                if (endIndex == 0)
                {
                    //from startIndex to end
                    for (int i = startIndex; i < gumLine.Count; ++i)
                    {
                        gum.Add(gumLine[i]);
                    }
                    gum.Add(gumLine[0]);
                    return constructMesh(pl1, pl2, gum);
                }
                else
                {
                    //from endIndex to startIndex
                    for (int i = endIndex; i <= startIndex; ++i)
                    {
                        gum.Add(gumLine[i]);
                    }
                    return constructMesh(pl2, pl1, gum);
                }
            }
        }
        /// <summary>
        /// Meshes the region bounded by row pl1, row pl2 and the gum run pl3, where pl3 starts at
        /// pl1's last point and ends at pl2's last point. The shared length of the rows becomes a
        /// quad strip, and the tail of the longer row plus pl3 is fanned around an added centroid.
        /// Returns null when pl3 has several points and some vertex ends up in no triangle.
        /// </summary>
        private Mesh constructMesh(List<Point3D> pl1, List<Point3D> pl2, List<Point3D> pl3) //1879,1877(start,sep),1878,1876
        {
            List<IndexTriangle> tris = new List<IndexTriangle>();
            List<Point3D> all_vertice = new List<Point3D>();
            // Points that appear in more than one list, such as each row's last point and the ends
            // of pl3, get a single index, which stitches the fan to the rows.
            Dictionary<Point3D, int> dic = new Dictionary<Point3D, int>();
            foreach (Point3D p1 in pl1)
            {
                if (!dic.ContainsKey(p1))
                {
                    dic.Add(p1, dic.Count);
                    all_vertice.Add(p1);
                }
            }
            foreach (Point3D p2 in pl2)
            {
                if (!dic.ContainsKey(p2))
                {
                    dic.Add(p2, dic.Count);
                    all_vertice.Add(p2);
                }
            }
            foreach (Point3D p3 in pl3)
            {
                if (!dic.ContainsKey(p3))
                {
                    dic.Add(p3, dic.Count);
                    all_vertice.Add(p3);
                }
            }
            int shorterRowCount = 0;
            // Swapping makes pl1 the shorter row, and reversing pl3 keeps it running from pl1's
            // last point to pl2's last. Reverse works in place on the list that buildMesh built.
            if (pl1.Count > pl2.Count)
            {
                List<Point3D> templ = new List<Point3D>();
                templ = pl2;
                pl2 = pl1;
                pl1 = templ;
                pl3.Reverse();
            }
            shorterRowCount = pl1.Count;//开放曲面的edgeline上的点的数量会比封闭区域的edgeline上多
            // A pl3 with one point means both rows end at the same gum point.
            if (pl3.Count != 1)
            {
                // This stops at shorterRowCount - 2, which leaves the last quad for the fan. Example: rows of
                // 5 and 8 points give 3 quads (i = 0..2), and the rest is fanned.
                for (int i = 0; i < shorterRowCount - 2; ++i)
                {
                    IndexTriangle tri1 = new IndexTriangle();
                    IndexTriangle tri2 = new IndexTriangle();
                    tri1.V1 = dic[pl1[i]];
                    tri1.V2 = dic[pl1[i + 1]];
                    tri1.V3 = dic[pl2[i]];
                    tri2.V1 = dic[pl1[i + 1]];
                    tri2.V2 = dic[pl2[i + 1]];
                    tri2.V3 = dic[pl2[i]];
                    tris.Add(tri1);
                    tris.Add(tri2);
                }
                // The centroid averages the longer row from shorterRowCount - 2 to its second-last point, all
                // gum points, and the last point of pl1. Example: with shorterRowCount = 5 and pl2.Count = 8,
                // that is 5 + pl3.Count + 1 points.
                Point3D midPoint = new Point3D();
                int ptnum = 0;
                for (int i = shorterRowCount - 2; i < pl2.Count - 1; ++i)
                {
                    ptnum++;
                    midPoint += pl2[i];
                }
                for (int i = 0; i < pl3.Count; ++i)
                {
                    ptnum++;
                    midPoint += pl3[i];
                }
                midPoint += pl1[pl1.Count - 1];
                ptnum++;
                midPoint /= ptnum;
                Point3D newVertice = midPoint;
                all_vertice.Add(newVertice);
                dic.Add(newVertice, dic.Count);
                // With s = shorterRowCount, these two triangles link pl1[s - 2], pl1[s - 1] and
                // pl2[s - 2] to the centroid. pl1[s - 1] is pl1's last point and therefore the
                // same vertex as pl3[0].
                tris.Add(new IndexTriangle(dic[pl1[shorterRowCount - 2]], dic[newVertice], dic[pl2[shorterRowCount - 2]]));
                tris.Add(new IndexTriangle(dic[pl1[shorterRowCount - 2]], dic[pl1[shorterRowCount - 1]], dic[newVertice]));
                // The fan over pl3 and the backward fan down pl2 close the ring around the
                // centroid: pl1's last point, along pl3 to pl2's last point, then back down pl2 to
                // pl2[s - 2].
                for (int i = 0; i < pl3.Count - 1; ++i)
                {
                    IndexTriangle tri1 = new IndexTriangle();
                    tri1.V1 = dic[pl3[i]];
                    tri1.V2 = dic[pl3[i + 1]];
                    tri1.V3 = dic[newVertice];
                    tris.Add(tri1);
                }
                for (int i = pl2.Count - 1; i > shorterRowCount - 2; --i)
                {
                    IndexTriangle tri1 = new IndexTriangle();
                    tri1.V1 = dic[pl2[i]];
                    tri1.V2 = dic[pl2[i - 1]];
                    tri1.V3 = dic[newVertice];
                    tris.Add(tri1);
                }
            }
            else
            {
                // With a single gum point, the rows meet at one point, so the tail of pl2 is
                // fanned to pl1[shorterRowCount - 2] with no extra vertex.
                for (int i = 0; i < shorterRowCount - 2; ++i)
                {
                    IndexTriangle tri1 = new IndexTriangle();
                    IndexTriangle tri2 = new IndexTriangle();
                    tri1.V1 = dic[pl1[i]];
                    tri1.V2 = dic[pl1[i + 1]];
                    tri1.V3 = dic[pl2[i]];
                    tri2.V1 = dic[pl1[i + 1]];
                    tri2.V2 = dic[pl2[i + 1]];
                    tri2.V3 = dic[pl2[i]];
                    tris.Add(tri1);
                    tris.Add(tri2);
                }
                // Each step adds (pl1[s - 2], pl2[i + 1], pl2[i]). The final step reaches pl2's
                // last point, which is the same vertex as pl1's last.
                for (int i = shorterRowCount - 2; i < pl2.Count - 1; ++i)
                {
                    IndexTriangle tri1 = new IndexTriangle();
                    tri1.V1 = dic[pl1[shorterRowCount - 2]];
                    tri1.V2 = dic[pl2[i + 1]];
                    tri1.V3 = dic[pl2[i]];
                    tris.Add(tri1);
                }
            }

            Mesh mesh = new Mesh();
            mesh.Vertices = all_vertice.ToArray();
            mesh.Triangles = tris.ToArray();
            ComputableMesh cm = new ComputableMesh(mesh);
            // A vertex with no entry in TrianglesOfPoint takes part in no triangle.
            List<Point3D> freeVertice = new List<Point3D>();
            for (int i = 0; i < cm.Vertices.Length; ++i)
            {
                if (!cm.TrianglesOfPoint.ContainsKey(i))
                {
                    //如果没有在内部生成三角形，说明存在孤点
                    freeVertice.Add(cm.Vertices[i]);
                }
            }
            // Such a patch is rejected only when pl3 has more than one point; with a single gum
            // point it is kept.
            if (freeVertice.Count != 0 && pl3.Count != 1)
            {
                return null;
            }
            return mesh;
            //这里不进行缝合，只保证下表面一定连
        }
        /// <summary>
        /// 创建下表面点，顺带返回压膜也的上表面点
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private List<Point3D> nFitting(int index, out List<Point3D> upP)
        {
            // p = 2 gives a quadratic B-spline. Four points at degree 2 make a knot vector of
            // seven values.
            int p = 2;
            List<Point3D> downP = new List<Point3D>();
            upP = new List<Point3D>();
            // Q runs from plist[3] through plist[2] and plist[1] to plist[4] for this section, so
            // the spline passes through all four points in that order.
            List<Point3D> Q = new List<Point3D>(); //取0，1，2，3四个点
            Q.Add(plist[3][index]);
            Q.Add(plist[2][index]);
            Q.Add(plist[1][index]);
            Q.Add(plist[4][index]);

            List<Point3D> P = new List<Point3D>();
            List<double> U = new List<double>();
            double divU;
            // divU comes back as the parameter of Q[2], the plist[1] point. It splits the curve
            // into the upper part [0, divU] and the lower part [divU, 1].
            Bspline(Q, p, out U, out P, out divU);//将Q，p代入后求解得U和P
            // Upper sampling is uniform in parameter, not in arc length, over [0, divU]. Point 0
            // lies at the plist[3] end, and point segmentCount lies at the plist[1] point.
            double u = divU / segmentCount;
            for (int i = 0; i <= segmentCount; ++i)
            {
                double uNum = i * u;
                //ui为横坐标
                Point3D upPt = Cu(uNum, U, P, p);
                upP.Add(upPt);
            }

            // The lower row's step count depends on the straight distance from the plist[1] point
            // to the plist[4] point. Example: a distance of 0.5 gives (int)(0.5 / 0.18) = 2 steps
            // and 3 points; any distance under 0.18 gives 0 steps.
            double distanceDown = plist[1][index].DistanceTo(plist[4][index]);
            double everyUDis = MESH_VERTEX_INTERVAL;
            int numDown = (int)(distanceDown / everyUDis);
            // With no step, the lower row is just the upper row's last point followed by the
            // plist[4] point.
            if (numDown == 0)
            {
                downP.Add(upP[upP.Count - 1]);
                downP.Add(plist[4][index]);
            }
            else
            {
                // Lower sampling is uniform in parameter over [divU, 1]. At u = 1, calNip's end
                // rule puts the curve on the last control point, which the fit makes equal to
                // Q[3].
                double nextU = (1 - divU) / numDown;
                for (int i = 0; i <= numDown; ++i)
                {
                    double uNum = divU + (double)i * nextU;
                    Point3D downPt = Cu(uNum, U, P, p);
                    downP.Add(downPt);
                }
                // The row ends on the gum line point itself, which buildMesh looks up by equality.
                downP[downP.Count - 1] = plist[4][index];
            }
            return downP;
        }
        /// <summary>
        /// For each plist[1] point, picks one point of plist[0]. Among the points inside a thin
        /// slab around that section's plane, it takes the one closest to the line through the
        /// plist[1] point along zNormal. If the slab is empty, it takes the point nearest in 3D. It
        /// also returns the picked point's normal from vlist[0].
        /// </summary>
        private List<Point3D> processCurve(Vector3D zNormal, out List<Vector3D> nvlist)
        {
            nvlist = new List<Vector3D>();
            List<Point3D> result = new List<Point3D>();
            for (int i = 0; i < plist[1].Count(); ++i)
            {
                // Local frame per section: origin at the plist[1] point, X along its normal
                // vlist[1][i], Y = zNormal × normal, and Z = zNormal.
                Vector3D newZ = zNormal;
                Vector3D newY = vlist[1][i];
                Vector3D newX = Vector3D.Cross(newZ, newY);
                newY.Normalize();
                newX.Normalize();
                newZ.Normalize();
                LocalAxis axis = new LocalAxis(plist[1][i], newY, newX, newZ);
                List<Point3D> localPpt = new List<Point3D>();
                for (int j = 0; j < plist[0].Count; ++j)
                {
                    localPpt.Add(axis.GlobalToLocal(plist[0][j]));
                }
                List<Point3D> localP = new List<Point3D>();
                List<Vector3D> localVList = new List<Vector3D>();
                for (int j = 0; j < localPpt.Count; ++j)
                {
                    // Keeps points within 0.2 of the section plane (local Y) and within 5 along
                    // the normal (local X).
                    if (Math.Abs(localPpt[j].Y) < 0.2 && Math.Abs(localPpt[j].X) < 5)
                    {
                        localP.Add(localPpt[j]);
                        localVList.Add(vlist[0][j]);
                    }
                }

                // With no point in the slab, the fallback takes the plist[0] point nearest in 3D;
                // ties keep the lowest index.
                if (localP.Count == 0)
                {
                    double minDistance = plist[1][i].DistanceTo(plist[0][0]);
                    int change = 0;
                    for (int j = 1; j < plist[0].Count; ++j)
                    {
                        if (minDistance > plist[0][j].DistanceTo(plist[1][i]))
                        {
                            minDistance = plist[0][j].DistanceTo(plist[1][i]);
                            change = j;
                        }
                    }
                    Point3D pk = plist[0][change];
                    result.Add(pk);
                    nvlist.Add(vlist[0][change]);
                }
                else
                {
                    //find the closest point to point on the cross section
                    double dis = Double.MaxValue;
                    int index = 0;
                    // Distance uses local X and Y only, so it measures distance from the line
                    // through the origin along zNormal; height along Z does not count.
                    for (int j = 0; j < localP.Count; ++j)
                    {
                        Vector2D dis1 = new Vector2D(localP[j].X, localP[j].Y);
                        if (dis1.Length < dis)
                        {
                            dis = dis1.Length;
                            index = j;
                        }
                    }
                    // The gum line point itself, not its copy through the local frame.
                    Point3D pk = plist[0][localPpt.IndexOf(localP[index])];
                    nvlist.Add(localVList[index]);
                    result.Add(pk);
                }
            }
            return result;
        }
        /// <summary>
        /// 获取曲线的参数
        /// </summary>
        /// <param name="Q"></param>
        /// <param name="p"></param> 阶数
        /// <param name="U"></param>
        /// <param name="P"></param>
        /// <returns></returns>
        private int Bspline(List<Point3D> Q, int p, out List<double> U, out List<Point3D> P, out double divU)
        {
            U = new List<double>();
            // dis is the total chord length of Q; four points give three segments.
            double dis = 0; // 求出三角形周长
            int n = Q.Count - 1; // 控制多边形顶点个数
            for (int i = 1; i <= n; ++i)
            {
                dis += Q[i - 1].DistanceTo(Q[i]);
            }
            // sigma holds chord-length parameters: sigma[k] is the share of total length up to
            // Q[k], with sigma[0] = 0 and sigma[n] = 1. Example: segment lengths 1, 2 and 1 give
            // dis = 4 and sigma = 0, 0.25, 0.75, 1.
            List<double> sigma = new List<double>();
            sigma.Add(0);
            for (int i = 1; i <= n - 1; ++i)
            {
                double tmpDis = sigma[i - 1] + Q[i - 1].DistanceTo(Q[i]) / dis;
                sigma.Add(tmpDis);
            }
            sigma.Add(1);

            //首尾节点赋值
            divU = sigma[2];
            // Knots are p + 1 zeros, then n - p averages of p consecutive sigma values, then p + 1
            // ones. In the example U = 0, 0, 0, 0.5, 1, 1, 1, where 0.5 is the average of 0.25 and
            // 0.75.
            for (int i = 0; i <= p; ++i)
            {
                U.Add(0);
            }
            for (int i = 1; i <= n - p; ++i)
            {
                double tmp = 0;
                for (int j = i; j <= i + p - 1; ++j)
                {
                    tmp += sigma[j];
                }
                tmp /= p;
                U.Add(tmp);
            }
            for (int i = 0; i <= p; ++i)
            {
                U.Add(1);
            }

            //获取N[i,p](sigma[k])
            double[,] N;
            // Row i of N holds every basis function evaluated at sigma[i]. Solving N · P = Q makes
            // the curve pass through Q[i] at sigma[i].
            N = new double[n + 1, n + 1];
            for (int i = 0; i <= n; ++i)
            {
                List<double> tmp = calNip(sigma[i], U, p);
                for (int j = 0; j <= n; ++j)
                {
                    N[i, j] = tmp[j];
                }
            }

            //计算控制点

            var matrix = DenseMatrix.OfArray(N);
            // The X, Y and Z columns of Q are solved together as three right-hand sides.
            var matrixQ = new DenseMatrix(n + 1, 3);
            for (int i = 0; i <= n; ++i)
            {
                for (int j = 0; j <= n; ++j)
                {
                    matrix.At(i, j, N[i, j]);
                }
                matrixQ.At(i, 0, Q[i].X);
                matrixQ.At(i, 1, Q[i].Y);
                matrixQ.At(i, 2, Q[i].Z);
            }
            // Thin QR solves the square system, and each row of the result is one control point.
            Matrix<double> outComing = matrix.QR(QRMethod.Thin).Solve(matrixQ);

            P = new List<Point3D>();
            for (int i = 0; i <= n; ++i)
            {
                Point3D newPoint = new Point3D();
                newPoint.X = outComing.At(i, 0);
                newPoint.Y = outComing.At(i, 1);
                newPoint.Z = outComing.At(i, 2);
                P.Add(newPoint);
            }
            return 1;
        }
        /// <summary>
        /// 对应B样条u对应的point
        /// </summary>
        /// <param name="u"></param>
        /// <param name="U"></param>
        /// <param name="P"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        private Point3D Cu(double u, List<double> U, List<Point3D> P, int p)
        {
            // The point is the sum of the control points, each weighted by its basis value at u.
            // calNip returns exactly P.Count values when U.Count = P.Count + p + 1, as Bspline
            // builds it.
            int n = P.Count;
            Point3D cu = new Point3D();
            List<double> N = calNip(u, U, p);
            for (int i = 0; i < n; ++i)
            {
                cu += N[i] * P[i];
            }
            return cu;
        }
        /// <summary>
        /// 计算B样条u对应的N[i,p](u)（以下Nip代替N[i,p]）
        /// </summary>
        /// <param name="u"></param>
        /// <param name="U"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        private List<double> calNip(double u, List<double> U, int p)
        {
            // Ni[d] holds the degree-d basis values. With m = U.Count - 1, degree 0 has m entries
            // and each higher degree has one fewer, so degree p has m - p.
            List<List<double>> Ni = new List<List<double>>();
            int m = U.Count - 1;
            for (int i = 0; i <= p; ++i)
            {
                List<double> tmp = new List<double>();
                Ni.Add(tmp);
            }

            for (int k = 0; k <= m - 1; ++k)
            {
                // Degree 0 is 1 on the half-open span that contains u. At u = 1 no half-open span
                // contains it, so the last non-empty span ending at 1 is set to 1, which makes the
                // curve end on the last control point.
                if (u >= U[k] && u < U[k + 1]) Ni[0].Add(1);
                else if (u == 1 && U[k + 1] == 1 && U[k] != 1) Ni[0].Add(1);
                else Ni[0].Add(0);
            }
            for (int degree = 1; degree <= p; ++degree)
            {
                for (int i = 0; i <= m - degree - 1; ++i)
                {
                    double tmp;
                    // Cox–de Boor recursion with 0/0 terms taken as 0: a term whose knot
                    // difference is zero is dropped. Example: for U = 0, 0, 0, 0.5, 1, 1, 1 and u
                    // = 0, only N[0,2] comes out as 1, so the curve starts on the first control
                    // point.
                    if (U[i + degree] - U[i] == 0 && U[i + degree + 1] - U[i + 1] != 0)
                    {
                        tmp = (U[i + degree + 1] - u) / (U[i + degree + 1] - U[i + 1]) * Ni[degree - 1][i + 1];
                    }
                    else if (U[i + degree] - U[i] != 0 && U[i + degree + 1] - U[i + 1] == 0)
                    {
                        tmp = (u - U[i]) / (U[i + degree] - U[i]) * Ni[degree - 1][i];
                    }
                    else if (U[i + degree] - U[i] == 0 && U[i + degree + 1] - U[i + 1] == 0)
                    {
                        tmp = 0;
                    }
                    else
                    {
                        tmp = (u - U[i]) / (U[i + degree] - U[i]) * Ni[degree - 1][i] + (U[i + degree + 1] - u) / (U[i + degree + 1] - U[i + 1]) * Ni[degree - 1][i + 1];
                    }
                    Ni[degree].Add(tmp);
                }
            }
            return Ni[p];
        }

        /// <summary>
        /// Fills a closed boundary loop with triangles in a plane through it. Points go into a
        /// local frame and are flattened to Z = 0. Each round then treats the smallest unblocked
        /// interior angle by one of four rules, adding points as needed, until at most two loop
        /// points remain or every candidate is blocked; leftover loop points go to close. All
        /// points are finally mapped back to global coordinates into bound, in mesh vertex order.
        /// </summary>
        private ComputableMesh repair(List<Point3D> bound)
        {
            //点归一化处理
            Point3D O = new Point3D();
            for (int i = 0; i < bound.Count; ++i)
            {
                O += (bound[i] - new Point3D(0, 0, 0));
            }
            O /= bound.Count;//2020.12.2 已检查

            // The frame's X axis points from O to bound[0], and its Z is normal to the plane
            // through O, bound[0] and bound[1].
            LocalAxis axis = calAxis(O, bound[0], bound[1]);
            List<Point3D> projection_plist = new List<Point3D>();
            for (int i = 0; i < bound.Count; ++i)
            {
                Point3D p = axis.GlobalToLocal(bound[i]);
                p.Z = 0;
                projection_plist.Add(p);
            }
            // check_n may return the same axis with Z negated, depending on the turn at the
            // leftmost projected point.
            axis = check_n(projection_plist, axis);
            // new_Bhole is the current loop as indices into projection_plist. It starts as
            // 0..Count-1 and shrinks or grows as triangles are cut off.
            List<int> new_Bhole = new List<int>();
            List<IndexTriangle> triangle = new List<IndexTriangle>();
            List<double> angle = new List<double>();
            // angle[k] is the interior angle, in degrees, at loop position k, measured from its
            // previous and next neighbours.
            for (int i = 0; i < projection_plist.Count; ++i)
            {
                new_Bhole.Add(i);
                int pre = i - 1;
                if (pre == -1)
                    pre = projection_plist.Count - 1;
                int next = i + 1;
                if (next == projection_plist.Count)
                    next = 0;
                angle.Add(get_angle(projection_plist[pre], projection_plist[i], projection_plist[next]));
            }
            // deleteNum counts consecutive rounds whose chosen move was blocked by a crossing, and
            // the next round skips that many of the smallest angles. Any successful move resets it
            // to 0.
            int deleteNum = 0;
            int few = 0;
            do
            {
                few++;
                // returnIndex stays aligned with angle, so removing blocked candidates from both
                // keeps each remaining angle tied to its loop vertex.
                List<int> returnIndex = new List<int>();
                foreach (var temp in new_Bhole)
                {
                    returnIndex.Add(temp);
                }
                double min_angle = angle[0];
                int mmm = 0;
                if (deleteNum != 0)
                {
                    // Removes the deleteNum smallest angles one at a time, each being the current
                    // minimum; ties remove the earliest position.
                    for (int m = 0; m < deleteNum; ++m)
                    {
                        min_angle = angle[0];
                        mmm = 0;
                        for (int j = 1; j < angle.Count; ++j)
                        {
                            if (min_angle > angle[j])
                            {
                                min_angle = angle[j];
                                mmm = j;
                            }
                        }
                        angle.RemoveAt(mmm);
                        returnIndex.RemoveAt(mmm);
                    }
                }
                // If every candidate is blocked, the loop stops and the remaining points go to
                // close.
                if (angle.Count == 0) break;
                min_angle = angle[0];
                mmm = 0;
                for (int i = 1; i < angle.Count; ++i)
                {
                    if (min_angle > angle[i])
                    {
                        min_angle = angle[i];
                        mmm = i;
                    }
                }
                // Maps the chosen vertex back to its position in new_Bhole, because positions in
                // angle shift after removals.
                for (int m = 0; m < new_Bhole.Count; ++m)
                {
                    if (returnIndex[mmm] == new_Bhole[m])
                    {
                        mmm = m;
                        break;
                    }
                }
                Point3D pre_point = new Point3D();
                Point3D cur_point = new Point3D();
                Point3D next_point = new Point3D();
                int pre_index = 0, cur_index = 0, next_index = 0;
                // Neighbours wrap around the loop: position 0's previous is the last position, and
                // the last position's next is 0.
                int pre_pos = mmm - 1;
                int next_pos = mmm + 1;
                if (pre_pos == -1)
                    pre_pos += new_Bhole.Count;
                if (next_pos == new_Bhole.Count)
                    next_pos -= new_Bhole.Count;
                pre_index = new_Bhole[pre_pos];
                cur_index = new_Bhole[mmm];
                next_index = new_Bhole[next_pos];

                pre_point = projection_plist[pre_index];
                cur_point = projection_plist[cur_index];
                next_point = projection_plist[next_index];

                // Angles up to 85 degrees cut an ear: triangle (pre, cur, next) is added and cur
                // leaves the loop, unless the new edge pre–next crosses a loop edge. Loop edges
                // that touch pre or next never count, since check_cross ignores shared endpoints.
                if (min_angle <= 85)
                {
                    //直接连接前后两点
                    bool tag_cross = false;
                    for (int i = 0; i < new_Bhole.Count; ++i)
                    {
                        int k = i + 1;
                        if (k == new_Bhole.Count)
                            k = 0;
                        if (check_cross(pre_point, next_point, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]]))
                        {
                            tag_cross = true;
                            break;
                        }
                    }
                    if (tag_cross == false)
                    {
                        triangle.Add(new IndexTriangle(pre_index, cur_index, next_index));
                        new_Bhole.RemoveAt(mmm);
                        deleteNum = 0;
                    }
                    else
                        deleteNum += 1;
                }
                else if (min_angle <= 150)
                {
                    //沿角平分线新增一个点
                    double len = (pre_point.DistanceTo(cur_point) + cur_point.DistanceTo(next_point)) / 2;
                    Vector3D toPre = new Vector3D(cur_point, pre_point);
                    Vector3D toNext = new Vector3D(cur_point, next_point);
                    toPre.Normalize();
                    toNext.Normalize();
                    // The sum of the two unit vectors lies within the measured angle, since that
                    // angle is below 180 degrees here.
                    Vector3D bisector = (toPre + toNext) / 2;
                    bisector.Normalize();
                    Point3D newPoint = cur_point + bisector * len;
                    bool tag_cross = false;
                    for (int i = 0; i < new_Bhole.Count; ++i)
                    {
                        int k = i + 1;
                        if (k == new_Bhole.Count)
                            k = 0;
                        // Each of the three new edges, from cur, next and pre to the new point, is
                        // tested against every loop edge.
                        if (check_cross(cur_point, newPoint, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]])
                            || check_cross(next_point, newPoint, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]])
                            || check_cross(pre_point, newPoint, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]]))
                        {
                            tag_cross = true;
                            break;
                        }
                    }
                    if (tag_cross == false)
                    {
                        projection_plist.Add(newPoint);
                        triangle.Add(new IndexTriangle(pre_index, cur_index, projection_plist.Count - 1));
                        triangle.Add(new IndexTriangle(projection_plist.Count - 1, cur_index, next_index));
                        // Insert followed by RemoveAt(mmm + 1) swaps cur for the new point at the
                        // same loop position.
                        new_Bhole.Insert(mmm, projection_plist.Count - 1);
                        new_Bhole.RemoveAt(mmm + 1);
                        deleteNum = 0;
                    }
                    else
                        deleteNum += 1;
                }
                else if (min_angle <= 200)
                {
                    //将角三等分，新增两个点
                    double len = (pre_point.DistanceTo(cur_point) + cur_point.DistanceTo(next_point)) / 2;
                    Vector3D toNext = new Vector3D(cur_point, next_point);
                    toNext.Normalize();
                    // baseAngle is the direction to next in [0, 2π), measured from local +X.
                    double baseAngle = Math.Acos(toNext.X);
                    if (toNext.Y < 0)
                        baseAngle = 2 * Math.PI - baseAngle;
                    double angle1 = Math.PI * min_angle / 540 + baseAngle;
                    double angle2 = 2 * Math.PI * min_angle / 540 + baseAngle;
                    Point3D newPoint1 = new Point3D(Math.Cos(angle1), Math.Sin(angle1), 0);
                    Point3D newPoint2 = new Point3D(Math.Cos(angle2), Math.Sin(angle2), 0);
                    newPoint1 = newPoint1 * len + cur_point;
                    newPoint2 = newPoint2 * len + cur_point;
                    bool tag_cross = false;
                    for (int i = 0; i < new_Bhole.Count; ++i)
                    {
                        int k = i + 1;
                        if (k == new_Bhole.Count)
                            k = 0;
                        if (check_cross(cur_point, newPoint1, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]])
                            || check_cross(cur_point, newPoint2, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]])
                            || check_cross(next_point, newPoint1, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]])
                            || check_cross(pre_point, newPoint2, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]])
                            || check_cross(newPoint1, newPoint2, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]]))
                        {
                            tag_cross = true;
                            break;
                        }
                    }
                    if (tag_cross == false)
                    {
                        projection_plist.Add(newPoint1);
                        projection_plist.Add(newPoint2);
                        triangle.Add(new IndexTriangle(pre_index, cur_index, projection_plist.Count - 1));
                        triangle.Add(new IndexTriangle(projection_plist.Count - 1, cur_index, projection_plist.Count - 2));
                        triangle.Add(new IndexTriangle(projection_plist.Count - 2, cur_index, next_index));
                        // After the two inserts and the removal of cur, the loop reads pre,
                        // newPoint2, newPoint1, next. This matches the fan (pre, cur, p2), (p2,
                        // cur, p1), (p1, cur, next).
                        new_Bhole.Insert(mmm, projection_plist.Count - 2);
                        new_Bhole.Insert(mmm, projection_plist.Count - 1);
                        new_Bhole.RemoveAt(mmm + 2);
                        deleteNum = 0;
                    }
                    else
                        deleteNum += 1;
                }
                else
                {
                    //在两条边外侧各新增一个点
                    Vector3D toPre = new Vector3D(cur_point, pre_point);
                    Vector3D fromNext = new Vector3D(next_point, cur_point);
                    double preLen = toPre.Length;
                    double nextLen = fromNext.Length;
                    toPre.Normalize();
                    fromNext.Normalize();
                    Point3D prePoint = (cur_point + pre_point) / 2 + Vector3D.Cross(toPre, new Vector3D(0, 0, 1)) * Math.Sqrt(3) * preLen / 2;
                    Point3D nextPoint = (cur_point + next_point) / 2 + Vector3D.Cross(fromNext, new Vector3D(0, 0, 1)) * Math.Sqrt(3) * nextLen / 2;
                    bool tag_cross = false;
                    for (int i = 0; i < new_Bhole.Count; ++i)
                    {
                        int k = i + 1;
                        if (k == new_Bhole.Count)
                            k = 0;
                        if (check_cross(cur_point, prePoint, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]])
                            || check_cross(cur_point, nextPoint, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]])
                            || check_cross(next_point, nextPoint, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]])
                            || check_cross(pre_point, prePoint, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[k]]))
                        {
                            tag_cross = true;
                            break;
                        }
                    }
                    if (tag_cross == false)
                    {
                        projection_plist.Add(prePoint);
                        projection_plist.Add(nextPoint);
                        triangle.Add(new IndexTriangle(pre_index, cur_index, projection_plist.Count - 2));
                        triangle.Add(new IndexTriangle(cur_index, next_index, projection_plist.Count - 1));
                        // The loop becomes pre, prePoint, cur, nextPoint, next, with the second
                        // insert going just after cur.
                        new_Bhole.Insert(mmm, projection_plist.Count - 2);
                        new_Bhole.Insert((mmm + 2) % (new_Bhole.Count + 1), projection_plist.Count - 1);
                        deleteNum = 0;
                    }
                    else
                        deleteNum += 1;
                }
                // Angles are rebuilt for the new loop so that angle, new_Bhole and the next
                // returnIndex line up again.
                angle.Clear();
                for (int i = 0; i < new_Bhole.Count; ++i)
                {
                    int pre = i - 1;
                    int next = i + 1;
                    if (pre == -1)
                        pre = new_Bhole.Count - 1;
                    if (next == new_Bhole.Count)
                        next = 0;
                    angle.Add(get_angle(projection_plist[new_Bhole[pre]], projection_plist[new_Bhole[i]], projection_plist[new_Bhole[next]]));
                }
            } while (new_Bhole.Count > 2);
            // Reached only when the loop broke early with more than two points left; close then
            // cuts ears without adding points.
            if (new_Bhole.Count > 2)
            {
                List<IndexTriangle> tris = close(new_Bhole, projection_plist);
                triangle.AddRange(tris);
            }
            // bound is cleared and refilled, so the caller's list ends up holding the flattened
            // loop points followed by every added point, mapped back to global coordinates.
            // Triangle indices refer to this same order.
            bound.Clear();
            for (int i = 0; i < projection_plist.Count; ++i)
            {
                Point3D tmp = axis.LocalToGlobal(projection_plist[i]);
                bound.Add(tmp);
            }
            Mesh mesh = new Mesh();
            mesh.Vertices = bound.ToArray();
            mesh.Triangles = triangle.ToArray();
            return new ComputableMesh(mesh);
        }

        /// <summary>
        /// Ear-cutting fill of a loop given as indices into projection_plist. Each round takes the
        /// smallest unblocked interior angle, whatever its size, and adds triangle (pre, cur,
        /// next), dropping cur unless edge pre–next crosses a loop edge. Blocked rounds grow
        /// deleteNum as in repair; when every candidate is blocked, the triangles made so far are
        /// returned. new_Bhole is changed in place.
        /// </summary>
        private List<IndexTriangle> close(List<int> new_Bhole, List<Point3D> projection_plist)
        {
            List<IndexTriangle> triangle = new List<IndexTriangle>();
            List<double> angle = new List<double>();
            for (int i = 0; i < new_Bhole.Count; ++i)
            {
                int pre = i - 1;
                if (pre == -1)
                    pre = new_Bhole.Count - 1;
                int next = i + 1;
                if (next == new_Bhole.Count)
                    next = 0;
                angle.Add(get_angle(projection_plist[new_Bhole[pre]], projection_plist[new_Bhole[i]], projection_plist[new_Bhole[next]]));
            }
            int deleteNum = 0;
            int few = 0;
            do
            {
                few++;
                List<int> returnIndex = new List<int>();
                foreach (var temp in new_Bhole)
                {
                    returnIndex.Add(temp);
                }
                double min_angle = angle[0];
                int mmm = 0;
                if (deleteNum != 0)
                {
                    for (int m = 0; m < deleteNum; ++m)
                    {
                        min_angle = angle[0];
                        mmm = 0;
                        for (int j = 1; j < angle.Count; ++j)
                        {
                            if (min_angle > angle[j])
                            {
                                min_angle = angle[j];
                                mmm = j;
                            }
                        }
                        angle.RemoveAt(mmm);
                        returnIndex.RemoveAt(mmm);
                    }
                }
                if (angle.Count == 0) break;
                min_angle = angle[0];
                mmm = 0;
                for (int i = 1; i < angle.Count; ++i)
                {
                    if (min_angle > angle[i])
                    {
                        min_angle = angle[i];
                        mmm = i;
                    }
                }
                for (int m = 0; m < new_Bhole.Count; ++m)
                {
                    if (returnIndex[mmm] == new_Bhole[m])
                    {
                        mmm = m;
                        break;
                    }
                }
                Point3D pre_point = new Point3D();
                Point3D cur_point = new Point3D();
                Point3D next_point = new Point3D();
                int pre_index = 0, cur_index = 0, next_index = 0;
                // Neighbour positions wrap with modulo. For example, with 5 loop points, position
                // 0 has previous 4 and position 4 has next 0.
                pre_index = new_Bhole[(mmm - 1 + new_Bhole.Count) % new_Bhole.Count];
                cur_index = new_Bhole[mmm];
                next_index = new_Bhole[(mmm + 1) % new_Bhole.Count];

                pre_point = projection_plist[pre_index];
                cur_point = projection_plist[cur_index];
                next_point = projection_plist[next_index];

                bool tag_cross = false;
                for (int i = 0; i < new_Bhole.Count; ++i)
                {
                    if (check_cross(pre_point, next_point, projection_plist[new_Bhole[i]], projection_plist[new_Bhole[(i + 1) % new_Bhole.Count]]))
                    {
                        tag_cross = true;
                        break;
                    }
                }
                if (tag_cross == false)
                {
                    triangle.Add(new IndexTriangle(pre_index, cur_index, next_index));
                    new_Bhole.RemoveAt(mmm);
                    deleteNum = 0;

                }
                else
                    deleteNum += 1;


                angle.Clear();
                for (int i = 0; i < new_Bhole.Count; ++i)
                {
                    int pre = i - 1;
                    if (pre == -1)
                        pre = new_Bhole.Count - 1;
                    int next = i + 1;
                    if (next == new_Bhole.Count)
                        next = 0;
                    angle.Add(get_angle(projection_plist[new_Bhole[pre]], projection_plist[new_Bhole[i]], projection_plist[new_Bhole[next]]));
                }


            } while (new_Bhole.Count > 2);

            return triangle;
        }

        /// <summary>
        /// Builds a right-handed frame at O: X along O→A, Z = OA × OB, and Y = Z × OA, each
        /// normalized. A and B must not be collinear with O, or Z has no direction.
        /// </summary>
        private LocalAxis calAxis(Point3D O, Point3D A, Point3D B)
        {
            Vector3D OA = new Vector3D(O, A);
            Vector3D OB = new Vector3D(O, B);
            Vector3D newZ = Vector3D.Cross(OA, OB); // 求出方向向量
            Vector3D newY = Vector3D.Cross(newZ, OA);
            OA.Normalize(); // 单位化
            newY.Normalize();
            newZ.Normalize();
            return new LocalAxis(O, OA, newY, newZ);
        }

        /// <summary>
        /// 判断AB与CD线段是否相交
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="C"></param>
        /// <param name="D"></param>
        /// <returns></returns>
        private bool check_cross(Point3D A, Point3D B, Point3D C, Point3D D)
        {
            // Works on X and Y only. Segments that share an endpoint never count as crossing,
            // which lets the loop edges next to the tested vertex pass.
            if (A == C || A == D || B == C || B == D)
                return false;
            double maxx1 = 0.0, minx1 = 0.0, maxx2 = 0.0, minx2 = 0.0;
            // If AB is vertical and CD is vertical too, they cross only on the same x with
            // overlapping Y ranges. Otherwise the line through CD is evaluated at x = B.X and must
            // fall strictly between A.Y and B.Y.
            if (B.X == A.X)
            {
                if (D.X == C.X)
                {
                    if (D.X != B.X)
                        return false;

                    maxx1 = 0.0; minx1 = 0.0; maxx2 = 0.0; minx2 = 0.0;
                    if (A.Y > B.Y)
                    {
                        maxx1 = A.Y;
                        minx1 = B.Y;
                    }
                    else
                    {
                        maxx1 = B.Y;
                        minx1 = A.Y;
                    }
                    //(x3,y3)和(x4,y4)的y坐标最大最小值
                    if (C.Y > D.Y)
                    {
                        maxx2 = C.Y;
                        minx2 = D.Y;
                    }
                    else
                    {
                        maxx2 = D.Y;
                        minx2 = C.Y;
                    }
                    if ((maxx2 < maxx1 && maxx2 > minx1) || (minx2 < maxx1 && minx2 > minx1) || (maxx2 > maxx1 && minx2 < minx1))
                        return true;
                    return false;
                }
                // Slope and intercept of the line y = kx + b through C and D; at x = C.X the
                // intercept formula gives back C.Y.
                double xielvCD = (D.Y - C.Y) / (D.X - C.X);
                double bCD = (D.X * C.Y - D.Y * C.X) / (D.X - C.X);

                double test1 = B.X;

                double test2 = xielvCD * test1 + bCD;

                if ((test2 > A.Y && test2 < B.Y) || (test2 > B.Y && test2 < A.Y))
                    return true;
                return false;
            }
            // If only CD is vertical, the line through AB is evaluated at x = D.X and must fall
            // strictly between C.Y and D.Y.
            if(D.X == C.X)
            {
                double xielvAB = (B.Y - A.Y) / (B.X - A.X);
                double bAB = (B.X * A.Y - B.Y * A.X) / (B.X - A.X);

                double test1 = D.X;

                double test2 = xielvAB * test1 + bAB;

                if ((test2 > D.Y && test2 < C.Y) || (test2 > C.Y && test2 < D.Y))
                    return true;
                return false;
            }
            //斜率
            double xielv1 = (B.Y - A.Y) / (B.X - A.X);
            double xielv2 = (D.Y - C.Y) / (D.X - C.X);
            //常数项y2=k*x+b
            double b1 = (B.X * A.Y - B.Y * A.X) / (B.X - A.X);
            double b2 = (D.X * C.Y - D.Y * C.X) / (D.X - C.X);

            // Slopes within 1e-6 of each other are treated as parallel, which counts as no
            // crossing even for overlapping collinear segments.
            if (Math.Abs(xielv1 - xielv2) < Math.Pow(10, -6))
                return false;
            // x is where the two lines meet, and the segments cross when x lies strictly inside
            // both X ranges. Example: A(0,0), B(2,2), C(0,2), D(2,0) give slopes 1 and -1 and
            // intercepts 0 and 2, so x = 1, which is inside both ranges and returns true.
            double x = (b2 - b1) / (xielv1 - xielv2);

            if (A.X > B.X)
            {
                maxx1 = A.X;
                minx1 = B.X;
            }
            else
            {
                maxx1 = B.X;
                minx1 = A.X;
            }
            //(x3,y3)和(x4,y4)的x坐标最大最小值
            if (C.X > D.X)
            {
                maxx2 = C.X;
                minx2 = D.X;
            }
            else
            {
                maxx2 = D.X;
                minx2 = C.X;
            }
            if (x < maxx1 && x > minx1 && x < maxx2 && x > minx2)
                return true;
            return false;
        }

        /// <summary>
        /// 确保新建坐标系满足右手定则
        /// </summary>
        /// <param name="pl"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        private LocalAxis check_n(List<Point3D> pl, LocalAxis axis)
        {
            List<Point3D> a = pl;
            int index = 0;
            double minx = Double.MaxValue;
            for (int i = 0; i < a.Count; ++i)
            {
                if (a[i].X < minx)
                {
                    minx = a[i].X;
                    index = i;
                }
            }
            // The turn at the leftmost point (lowest X, first on ties) decides the result: the
            // cross product of the vectors to the next and previous points, dotted with
            // axis.zAxis. index - 1 and index + 1 are read without wrapping, so the leftmost point
            // must be neither the first nor the last of pl.
            Vector3D first = new Vector3D(a[index], a[index + 1]);
            Vector3D second = new Vector3D(a[index], a[index - 1]);
            // A positive dot keeps the axis. Zero or negative returns a new axis with the same
            // origin, X and Y, and Z negated.
            if (Vector3D.Dot(Vector3D.Cross(first, second), axis.zAxis) > 0)
                return axis;
            else
                return new LocalAxis(axis.Origin, axis.xAxis, axis.yAxis, -1.0 * axis.zAxis);
        }
        /// <summary>
        /// 计算2个向量的夹角
        /// </summary>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <param name="C"></param>
        /// <returns></returns>
        private double get_angle(Point3D A, Point3D B, Point3D C)
        {
            // Measures the counterclockwise turn about +Z from B→C to B→A, in degrees from 0 up to
            // 360. Example: A(0,1), B(0,0), C(1,0) gives 90, and swapping A and C gives 270.
            Vector3D pre1 = new Vector3D(B, C);
            Vector3D pre2 = new Vector3D(B, A);
            pre1.Normalize();
            pre2.Normalize();
            double a;
            // Rounding can push the dot product of unit vectors just outside [-1, 1], where
            // Math.Acos returns NaN; these branches clamp it.
            if (Vector3D.Dot(pre1, pre2) >= 1)
            {
                a = Math.Acos(1.0);
            }
            else if (Vector3D.Dot(pre1, pre2) <= -1)
            {
                a = Math.Acos(-1.0);
            }
            else
            {
                a = Math.Acos(Vector3D.Dot(pre1, pre2));
            }
            // For a counterclockwise loop this gives the interior angle at B. For example, in the
            // square (0,0), (1,0), (1,1), (0,1), every corner gives 90.
            if (Vector3D.Dot(Vector3D.Cross(pre1, pre2), new Vector3D(0, 0, 1)) < 0)
            {
                a = 2 * Math.PI - a;
            }
            a = 180 * a / Math.PI;
            return a;
        }
    }
}
