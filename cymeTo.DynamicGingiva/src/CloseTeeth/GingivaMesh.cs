/*
 * Builds a gum surface mesh around a row of tooth meshes, together with a base plane and index
 * lists for the mesh's top edge and bottom rim. The constructor drives every step: GingivaInfor
 * turns the teeth into per-tooth boundary data, CreateUpGingivaVertices lays out one column of
 * points from each top boundary point down to an outline on the base plane, and the wall built
 * from those columns is merged with filled patches between and over the teeth. The merged mesh is
 * then smoothed, optionally capped, optionally joined with the teeth, flattened at both ends,
 * re-centred on its base, and optionally given a thickened top band or hollowed out. Many steps
 * find vertices by using points as dictionary keys, so after any step that moves or re-indexes
 * vertices ChangePoints has to run again to keep the column lists and the tooth mid points in step
 * with the mesh. The punch option builds a second, shrunken gingiva through a nested constructor
 * call and bridges the two bottom rims.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cymeTo.Algorithm3D.Model;
using cyleLio.Core;
using cyleLio.Core.Extensions;
using cyleLio.Core.Model;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;
using System.Windows;

namespace cymeTo.DynamicGingiva.CloseTeeth
{
    using ComputableMesh = cymeTo.MethodAlgorithm.ComputableMesh;

    /// <summary>
    /// Holds the finished mesh, its base plane and three lists of vertex indices into that mesh;
    /// the index lists are only meaningful for the vertex order the constructor left behind, and
    /// the private helpers below all read or write the shared gingivaInfor, bottomPlane and
    /// gingivaMesh fields.
    /// </summary>
    public class GingivaMesh
    {
        #region 牙龈重构
        // 牙龈Mesh
        private ComputableMesh gingivaMesh;
        // 牙龈Mesh信息
        private GingivaInfor gingivaInfor;
        // 牙龈底面
        private Plane bottomPlane;
        #endregion
        #region 牙龈局部点集
        /// <summary>
        /// 牙龈底部内侧特征点组
        /// </summary>
        public List<int> bottomInnerPts;
        /// <summary>
        /// 牙龈底部外侧特征点组
        /// </summary>
        public List<int> bottomOuterPts;
        /// <summary>
        /// 牙龈上部特征点组
        /// </summary>
        public List<int> gingivaLinePts;
        #endregion
        /// <summary>
        /// 牙龈Mesh
        /// </summary>
        public ComputableMesh Mesh
        {
            get
            {
                // Stays null when the constructor stops early because no tooth boundaries or no
                // bottom outline could be built.
                return gingivaMesh;
            }
        }
        /// <summary>
        /// 牙龈底面
        /// </summary>
        public Plane BottomPlane
        {
            get
            {
                // Null only after the early stop on missing tooth boundaries; after a full build
                // RefreshBottom has replaced it with a plane centred under the mesh.
                return bottomPlane;
            }
        }
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="teeth">牙齿集合</param>
        /// <param name="bottom">牙龈底面</param>
        /// <param name="createGingivaParam">创建参数</param>
        /// <param name="SpecialTeeth">特殊牙齿组</param>
        /// <param name="SpecialHeight">特殊牙齿值</param>
        public GingivaMesh(IList<ToothBase> teeth, Plane bottom = null, CreateGingivaParam createGingivaParam = null,
            List<int> SpecialTeeth = null, double SpecialHeight = 0)
        {
            // Any exception from a build step reaches the caller as thrown, so no half-built
            // object is handed back.
            try
            {
                // 创建牙龈参数
                if (createGingivaParam == null)
                {
                    // A default parameter set is used when none is passed; the nested punch build
                    // below always passes its own modified copy.
                    createGingivaParam = new CreateGingivaParam();
                }

                // 计算牙齿信息集
                gingivaInfor = new GingivaInfor(teeth, createGingivaParam.GingivaDepth, createGingivaParam.MidGingivaAddPtStep,
                    createGingivaParam.ExtendWeight, createGingivaParam.IncisorDis, createGingivaParam.OdontoprisisDis,
                    createGingivaParam.IsUpdataB, createGingivaParam.HeightRatio, SpecialTeeth, SpecialHeight);
                // With no tooth boundaries nothing can be built, so the object is left with a null
                // mesh, null plane and null feature lists, and the three point getters return
                // null.
                if (gingivaInfor.BoundInfors == null || gingivaInfor.BoundInfors.Count == 0)
                {
                    return;
                }
                // An explicit plane wins over the one GingivaInfor derives; the nested punch build
                // passes the outer object's refreshed plane here so that the inner shell stands on
                // the same base.
                bottomPlane = bottom != null ? bottom : gingivaInfor.BottomPlane;

                // 创建牙龈轮廓点
                List<Curve> bottomCurves;
                // Each inner list is one column of the wall, ordered from a top boundary point
                // (index 0) down to its point on the base plane (last index), and the columns run
                // in the order of the top boundary loop.
                List<List<Point3D>> upGingivaPoints = CreateUpGingivaVertices(createGingivaParam.UpGingivaFrontAndBackPtProjWeight,
                    createGingivaParam.UpGingivaFrontAndBackPtExtendDis, createGingivaParam.UpGingivaLeftAndRightPtExtendDis,
                    createGingivaParam.UpGingivaMidPtExtendDis, createGingivaParam.UpGingivaMidPtExendWeight,
                    createGingivaParam.UpGingivaPtCol, out bottomCurves);
                // Null means one of the two bottom outlines had too few tooth parameters to be
                // sampled, so the build stops with no mesh.
                if (upGingivaPoints == null)
                {
                    return;
                }
                // The side wall is a ring-shaped grid over the columns; its shared points are
                // welded by CreateUpGingivaMesh.
                ComputableMesh upGingiva = CreateUpGingivaMesh(upGingivaPoints);
                List<ComputableMesh> meshes = new List<ComputableMesh>();

                // 将牙齿处的间隙加入
                ComputableMesh midGingiva = CreateMidGingivaMesh(createGingivaParam.MidGingivaAddPtStep);
                // Wall and gap patches are merged in one call below, so both must come from the
                // same point values for their shared boundary points to coincide.
                meshes.Add(upGingiva);
                meshes.Add(midGingiva);

                // 牙齿闭合
                if (createGingivaParam.IsCloseTooth)
                {
                    // Each tooth's own boundary loop is filled as well, closing the openings the
                    // teeth leave in the surface; the local variable is reused only to carry that
                    // mesh into the list.
                    midGingiva = CreateMidGingivaMesh();
                    meshes.Add(midGingiva);
                }

                // 连接牙龈Mesh
                gingivaMesh = ComputableMesh.MergeMesh(meshes);

                // 建立Mesh上（中间+上部）点集到转变后点集的索引映射
                Dictionary<Point3D, int> mapChangePoints = new Dictionary<Point3D, int>();

                // 建立牙齿闭合处点和序号的索引映射
                Dictionary<Point3D, int> mapBound = new Dictionary<Point3D, int>();
                // mapBound gathers every tooth boundary point and, below, every column's bottom
                // point; SmoothMesh leaves these vertices where they are and ChangePoints never
                // overwrites them, so the rims against the teeth and the base stay exact.
                foreach (BoundInfor boundInfor in gingivaInfor.BoundInfors)
                {
                    List<Point3D> ptss = new List<Point3D>();
                    if (boundInfor.FrontBounds != null)
                    {
                        ptss.AddRange(boundInfor.FrontBounds);
                    }
                    if (boundInfor.RightBounds != null)
                    {
                        ptss.AddRange(boundInfor.RightBounds);
                    }
                    if (boundInfor.BackBounds != null)
                    {
                        ptss.AddRange(boundInfor.BackBounds);
                    }
                    if (boundInfor.LeftBounds != null)
                    {
                        ptss.AddRange(boundInfor.LeftBounds);
                    }
                    foreach (Point3D item in ptss)
                    {
                        if (!mapBound.ContainsKey(item))
                        {
                            mapBound.Add(item, 0);
                        }
                    }
                }
                // The last point of each column is its base point, which must stay on the base
                // plane through smoothing.
                for (int i = 0; i < upGingivaPoints.Count; i++)
                {
                    if (!mapBound.ContainsKey(upGingivaPoints[i][upGingivaPoints[i].Count - 1]))
                    {
                        mapBound.Add(upGingivaPoints[i][upGingivaPoints[i].Count - 1], 0);
                    }
                }
                // The first call, with an empty map, records for each column point and tooth mid
                // point the index of the matching mesh vertex; it has to run before SmoothMesh,
                // because smoothing replaces the vertices and the old points would no longer be
                // found in the mesh.
                ChangePoints(upGingivaPoints, mapBound, ref mapChangePoints);
                // Mesh光滑化，前提是已建立了索引映射
                SmoothMesh(ref gingivaMesh, mapBound, createGingivaParam.SmoothTime, createGingivaParam.SmoothWeight, createGingivaParam.SmoothCircleNum);
                // The second call, now with a filled map, copies the smoothed positions back into
                // the columns and into the BoundInfor mid point lists, which the cap and the
                // feature lookup below read.
                ChangePoints(upGingivaPoints, mapBound, ref mapChangePoints);

                // 牙龈封底
                if (createGingivaParam.IsCloseCap && !createGingivaParam.IsPunch)
                {
                    // The cap is built from the already smoothed columns so its rim matches the
                    // wall's base; it is skipped under punching because the punch step adds its
                    // own bottom between the outer and inner shells.
                    ComputableMesh capMesh = CreateCapGingivaMesh(upGingivaPoints);
                    meshes = new List<ComputableMesh>() { gingivaMesh, capMesh };
                    gingivaMesh = ComputableMesh.MergeMesh(meshes);
                }

                // 牙齿连接
                if (createGingivaParam.IsMergerTeeth)
                {
                    // Merging the tooth meshes changes the vertex numbering, which is why the
                    // index map is rebuilt from scratch further down.
                    meshes = new List<ComputableMesh>();
                    for (int i = 0; i < gingivaInfor.BoundInfors.Count; i++)
                    {
                        meshes.Add(gingivaInfor.BoundInfors[i].Mesh);
                    }
                    meshes.Add(gingivaMesh);
                    gingivaMesh = ComputableMesh.MergeMesh(meshes);
                }
                
                // 获取Mesh上特征点
                GetGingivaFeaturePts(upGingivaPoints);
                // 刷新索引映射
                mapChangePoints = new Dictionary<Point3D, int>();
                // A fresh, empty map makes ChangePoints re-index every tracked point against the
                // merged mesh; the next call after CutBothGingivaEnd then uses that index map to
                // pull the flattened end positions back into the columns.
                ChangePoints(upGingivaPoints, mapBound, ref mapChangePoints);

                // 切去Mesh两端凸起的部分
                CutBothGingivaEnd();
                // 刷新索引映射
                ChangePoints(upGingivaPoints, mapBound, ref mapChangePoints);

                // 刷新底面位置
                RefreshBottom();

                // 牙龈Mesh的上边缘连接
                if (createGingivaParam.IsMergerLine && createGingivaParam.GingivaLineMeshThickness > 0)
                {
                    // Receives the wall triangles that span the two chosen column rows; they are
                    // left out below and replaced by the raised band from gingivaLineMesh.
                    Dictionary<IndexTriangle, int> mapDeleTris = new Dictionary<IndexTriangle, int>();
                    ComputableMesh gingivaLineMesh = CreateGingivaLineMesh(upGingivaPoints, createGingivaParam.GingivaLineMeshThickness, createGingivaParam.GingiveLineNeighborNum, out mapDeleTris);

                    // Both meshes are rebuilt on one vertex list in which each distinct point gets
                    // one index, gingiva vertices first, so line-mesh points that coincide with
                    // gingiva vertices are welded; when the gingiva vertices are all distinct they
                    // keep their old indices, which the feature lists computed earlier depend on.
                    Dictionary<Point3D, int> mapPoints = new Dictionary<Point3D, int>();
                    foreach (Point3D pp1 in gingivaMesh.Vertices)
                    {
                        if (!mapPoints.ContainsKey(pp1))
                        {
                            mapPoints.Add(pp1, mapPoints.Count);
                        }
                    }
                    foreach (Point3D pp2 in gingivaLineMesh.Vertices)
                    {
                        if (!mapPoints.ContainsKey(pp2))
                        {
                            mapPoints.Add(pp2, mapPoints.Count);
                        }
                    }

                    // Triangles are renumbered onto the welded list; repeats and any triangle
                    // whose corners were welded onto the same index are dropped.
                    Dictionary<IndexTriangle, int> mapTris = new Dictionary<IndexTriangle, int>();
                    foreach (IndexTriangle tt1 in gingivaMesh.Triangles)
                    {
                        if (!mapDeleTris.ContainsKey(tt1))
                        {
                            IndexTriangle gingivaTri = new IndexTriangle(
                                mapPoints[gingivaMesh.Vertices[tt1.V1]],
                                mapPoints[gingivaMesh.Vertices[tt1.V2]],
                                mapPoints[gingivaMesh.Vertices[tt1.V3]]);
                            if (!mapTris.ContainsKey(gingivaTri) && gingivaTri.V1 != gingivaTri.V2 && gingivaTri.V2 != gingivaTri.V3 && gingivaTri.V1 != gingivaTri.V3)
                            {
                                mapTris.Add(gingivaTri, mapTris.Count);
                            }
                        }
                    }
                    foreach (IndexTriangle tt2 in gingivaLineMesh.Triangles)
                    {
                        IndexTriangle gingivaTri = new IndexTriangle(
                            mapPoints[gingivaLineMesh.Vertices[tt2.V1]],
                            mapPoints[gingivaLineMesh.Vertices[tt2.V2]],
                            mapPoints[gingivaLineMesh.Vertices[tt2.V3]]);
                        if (!mapTris.ContainsKey(gingivaTri) && gingivaTri.V1 != gingivaTri.V2 && gingivaTri.V2 != gingivaTri.V3 && gingivaTri.V1 != gingivaTri.V3)
                        {
                            mapTris.Add(gingivaTri, mapTris.Count);
                        }
                    }

                    // The new mesh takes its vertices in the order the keys were added, which is
                    // the order of the indices handed out above, as no key is ever removed.
                    gingivaMesh = new ComputableMesh(mapPoints.Keys.ToList(), mapTris.Keys.ToList());
                }

                // 牙龈打孔处理
                if (createGingivaParam.IsPunch && createGingivaParam.PunchThickness > 0)
                {
                    // Hollowing works by shrinking every tooth by PunchThickness, building a
                    // second gingiva on the shrunken teeth over the same base plane, turning that
                    // inner surface inside out and joining the outer and inner bottom rims with a
                    // strip.
                    List<ToothBase> loftTeeth = new List<ToothBase>();
                    List<List<Point3D>> scaleBounds = new List<List<Point3D>>();
                    // The negated thickness makes ScaleMeshes shrink rather than grow; it returns
                    // one mesh and one boundary list per BoundInfor, in BoundInfors order.
                    List<ComputableMesh> scaleMeshes = ScaleMeshes(createGingivaParam.PunchThickness * (-1.0), out scaleBounds);
                    // Null teeth are gaps that GingivaInfor skipped, so scaleMeshes lines up with
                    // the teeth left.
                    teeth = teeth.Where(item => item != null).ToList();
                    for (int i = 0; i < teeth.Count; i++)
                    {
                        // The shrunken geometry is written onto copies of the teeth, so the
                        // caller's teeth keep their own, and the copies go to the inner build.
                        ToothBase toothTemp = (ToothBase)teeth[i].Clone();
                        toothTemp.Vertices = scaleMeshes[i].Vertices;
                        toothTemp.Triangles = scaleMeshes[i].Triangles;
                        toothTemp.BoundPoints = scaleBounds[i];
                        loftTeeth.Add(toothTemp);
                    }

                    // The nested build must not cap, punch again, thicken its edge or join teeth;
                    // turning IsPunch off is what keeps the recursion to a single level, and
                    // IsCloseTooth is forced on so the shrunken tooth openings are filled.
                    CreateGingivaParam createGingiva = new CreateGingivaParam(createGingivaParam);
                    createGingiva.IsCloseCap = false;
                    createGingiva.IsPunch = false;
                    createGingiva.IsMergerLine = false;
                    createGingiva.IsCloseTooth = true;
                    createGingiva.IsMergerTeeth = false;
                    createGingiva.IsUpdataB = false;

                    // The nested object runs the whole constructor pipeline, including its own
                    // smoothing, end cut and feature lookup, on the shrunken teeth.
                    GingivaMesh g = new GingivaMesh(loftTeeth, bottomPlane, createGingiva, null);
                    // Read directly from the nested object, so the winding swap below edits that
                    // object's triangles in place.
                    ComputableMesh innerMesh = g.Mesh;

                    // 翻转法向量
                    foreach (IndexTriangle tri in innerMesh.Triangles)
                    {
                        // Swapping two corners reverses each triangle's winding, turning the inner
                        // shell's facing around so it faces the opposite way from the outer wall
                        // it lines.
                        int tempp = tri.V1;
                        tri.V1 = tri.V2;
                        tri.V2 = tempp;
                    }

                    // Each ring lists the bottom points from the inner index list and then the
                    // outer one, so both rings run in the same order and CreateCapGingivaMesh can
                    // walk them in step from index 0.
                    List<Point3D> bottomPts1 = new List<Point3D>();
                    bottomPts1.AddRange(GetBottomInnerPoints());
                    bottomPts1.AddRange(GetBottomOuterPoints());
                    List<Point3D> bottomPts2 = new List<Point3D>();
                    bottomPts2.AddRange(g.GetBottomInnerPoints());
                    bottomPts2.AddRange(g.GetBottomOuterPoints());
                    // Joins the outer and inner base rims with a triangle strip, closing the
                    // hollow shell along the bottom.
                    ComputableMesh bottomMesh = CreateCapGingivaMesh(bottomPts1, bottomPts2);

                    meshes = new List<ComputableMesh>() { gingivaMesh, innerMesh, bottomMesh };
                    // The final mesh holds the outer surface, the reversed inner surface and the
                    // bottom strip; the feature index lists still refer to the outer vertices,
                    // which come first in the merge list.
                    gingivaMesh = ComputableMesh.MergeMesh(meshes);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }
        /// <summary>
        /// 拷贝构造函数
        /// </summary>
        /// <param name="gingiva"></param>
        public GingivaMesh(GingivaMesh gingiva)
        {
            // Builds an independent copy: the mesh is cloned, the plane is rebuilt from its origin
            // and axes, and each index list is copied element by element; gingivaInfor is not
            // carried over, and none of the public members shown read it.
            if (gingiva.Mesh != null)
            {
                gingivaMesh = gingiva.Mesh.Clone();
            }
            if (gingiva.BottomPlane != null)
            {
                // A new plane from the same origin and axes, so transforming the copy leaves the
                // source's plane untouched.
                bottomPlane = new Plane(gingiva.BottomPlane.Origin, gingiva.BottomPlane.AxisX, gingiva.BottomPlane.AxisY);
            }
            if (gingiva.bottomInnerPts != null)
            {
                bottomInnerPts = new List<int>();
                foreach (int item in gingiva.bottomInnerPts)
                {
                    bottomInnerPts.Add(item);
                }
            }
            if (gingiva.bottomOuterPts != null)
            {
                bottomOuterPts = new List<int>();
                foreach (int item in gingiva.bottomOuterPts)
                {
                    bottomOuterPts.Add(item);
                }
            }
            if (gingiva.gingivaLinePts != null)
            {
                gingivaLinePts = new List<int>();
                foreach (int item in gingiva.gingivaLinePts)
                {
                    gingivaLinePts.Add(item);
                }
            }
        }
        /// <summary>
        /// 获得牙龈底部靠内侧的特征点
        /// </summary>
        /// <returns></returns>
        public List<Point3D> GetBottomInnerPoints()
        {
            // Null when no bottom lists were built; otherwise the points are read from the current
            // mesh, so after TransformBy they come back transformed.
            if (bottomInnerPts == null)
            {
                return null;
            }
            List<Point3D> bottomPts = new List<Point3D>();
            foreach (int index in bottomInnerPts)
            {
                // An index of -1 left by GetGingivaFeaturePts for an unmatched point would fail
                // here, so the lists are expected to hold matched vertices only.
                bottomPts.Add(gingivaMesh.Vertices[index]);
            }
            return bottomPts;
        }
        /// <summary>
        /// 获得牙龈底部靠外侧的特征点
        /// </summary>
        /// <returns></returns>
        public List<Point3D> GetBottomOuterPoints()
        {
            // Same lookup as the inner list, over the bottom indices after the first countLow.
            if (bottomOuterPts == null)
            {
                return null;
            }
            List<Point3D> bottomPts = new List<Point3D>();
            foreach (int index in bottomOuterPts)
            {
                bottomPts.Add(gingivaMesh.Vertices[index]);
            }
            return bottomPts;
        }
        /// <summary>
        /// 获得牙龈Mesh的上部特征点
        /// </summary>
        /// <returns></returns>
        public List<Point3D> GetGingivaLinePoints()
        {
            // Null until the feature points have been computed; otherwise the top-edge vertices
            // are returned in column order.
            if (gingivaLinePts == null)
            {
                return null;
            }
            List<Point3D> gingivaLinePointss = new List<Point3D>();
            foreach (int index in gingivaLinePts)
            {
                gingivaLinePointss.Add(gingivaMesh.Vertices[index]);
            }
            return gingivaLinePointss;
        }
        #region 方法函数
        /// <summary>
        /// 相似变换
        /// </summary>
        /// <param name="tran"></param>
        public void TransformBy(Transformation tran)
        {
            // Both fields are checked because a constructor that stopped early leaves them null.
            if (gingivaMesh != null)
            {
                gingivaMesh.TransformBy(tran);
            }
            if (bottomPlane != null)
            {
                bottomPlane.TransformBy(tran);
            }
        }
        /// <summary>
        /// 拷贝
        /// </summary>
        /// <returns></returns>
        public GingivaMesh Clone()
        {
            // Goes through the copy constructor, so the clone has no gingivaInfor of its own.
            return new GingivaMesh(this);
        }
        #endregion
        #endregion

        #region 牙龈重构具体实现细节
        /// <summary>
        /// 创建牙龈上部
        /// </summary>
        /// <param name="frontAndBackPtProjWeight">牙龈上部坐标系z轴和牙龈底部投影方向权重</param>
        /// <param name="frontAndBackPtExtendDis">牙龈上部前后点偏移量</param>
        /// <param name="leftAndRightPtExtendDis">牙龈上部左右点偏移量</param>
        /// <param name="midPtExtendDis">中间点偏移系数</param>
        /// <param name="midPtExendWeight">中间点伸展权重</param>
        /// <param name="ptCount">牙龈点个数</param>
        /// <param name="bottomCurves">返回牙龈底部点</param>
        /// <returns></returns>
        private List<List<Point3D>> CreateUpGingivaVertices(double frontAndBackPtProjWeight,
            double frontAndBackPtExtendDis, double leftAndRightPtExtendDis, double midPtExtendDis,
            double midPtExendWeight, int ptCount, out List<Curve> bottomCurves)
        {
            // 获得底部曲线隔片的牙齿的区域组
            List<Curve> tempCurves = CreateGingivaBottomCurve(frontAndBackPtProjWeight, frontAndBackPtExtendDis,
                leftAndRightPtExtendDis, out List<Point3D> frontExtendPoints, out List<Point3D> backExtendPoints);
            // Forms the wall columns in three stages: two bottom outlines on the base plane (index
            // 0 front, 1 back), sampled so their points line up with the top boundary loop, then
            // one middle control point per column, and finally each column sampled through top,
            // middle and bottom.
            bottomCurves = tempCurves;
            // 曲面边界点的集合
            List<Point3D> lastFrontPoints = new List<Point3D>();
            List<Point3D> lastBackPoints = new List<Point3D>();

            // Front and back outlines are sampled at parameters taken from the tooth boundary
            // ends, so that each gets as many points as the matching part of the top boundary.
            lastFrontPoints = CreateGingivaBottomFrontPoints(bottomCurves[0], frontExtendPoints, true);
            lastBackPoints = CreateGingivaBottomFrontPoints(bottomCurves[1], backExtendPoints, false);
            if (lastFrontPoints == null || lastBackPoints == null)
            {
                return null;
            }

            // The two outlines meet at both arch ends; the first and last back points are replaced
            // by the midpoint between the neighbouring back point and the front end point. For
            // example, with the second back point at (0,2,0) and the first front point at (0,0,0),
            // the first back point becomes (0,1,0).
            lastBackPoints[0] = (lastBackPoints[1] + lastFrontPoints[0]) / 2.0;
            lastBackPoints[lastBackPoints.Count - 1] = (lastBackPoints[lastBackPoints.Count - 2] + lastFrontPoints[lastFrontPoints.Count - 1]) / 2.0;
            // Reversing the back half lets front plus back run as one continuous loop, so that
            // bottomPoints[i] can be paired with topBounds[i] below.
            lastBackPoints.Reverse();

            List<Point3D> bottomPoints = new List<Point3D>();
            bottomPoints.AddRange(lastFrontPoints);
            bottomPoints.AddRange(lastBackPoints);

            if (bottomPoints == null)
            {
                return null;
            }

            // Snaps every outline point exactly onto the base plane so the column bases are flat.
            for (int i = 0; i < bottomPoints.Count; i++)
            {
                bottomPoints[i] = bottomPlane.PointAt(bottomPlane.Project(bottomPoints[i]));
            }
            List<Point3D> midPoints = new List<Point3D>();
            List<Point3D> topBounds = gingivaInfor.GetGingivaBounds(true);
            // With no middle offset the middle point is a plain average of top and bottom, and the
            // columns below are straight lines.
            if (midPtExtendDis == 0)
            {
                for (int i = 0; i < topBounds.Count; i++)
                {
                    midPoints.Add((topBounds[i] + bottomPoints[i]) / 2.0);
                }
            }
            else
            {
                #region 中间点
                // The first back boundary point of the last tooth marks where the back half of the
                // top loop begins; tempIn is its index, so indices 0 to tempIn-1 form the front
                // half and tempIn onward the back half.
                Point3D backStartPoint = gingivaInfor.BoundInfors[gingivaInfor.BoundInfors.Count - 1].BackBounds[0];
                int tempIn = -1;
                for (int i = 0; i < topBounds.Count; i++)
                {
                    if (topBounds[i] == backStartPoint)
                    {
                        tempIn = i;
                        break;
                    }
                }
                // Outward directions are seeded at the middle of the front half and then carried
                // outward in both directions; for example tempIn = 20 gives index 10.
                int index = tempIn / 2;
                double para;
                // A degree-2 curve through the front outline points supplies the normals used as
                // outward directions.
                Curve curve = new Curve(2, lastFrontPoints);
                curve.ClosestPointTo(bottomPoints[index], out para);
                // A direction is flattened into the base plane by projecting origin plus vector
                // onto it and measuring from the origin; the seed is then turned so it points
                // against the plane's AxisY.
                Vector3D vecAccumulation = curve.NormalAt(para);
                vecAccumulation = new Vector3D(bottomPlane.Origin, bottomPlane.PointAt(bottomPlane.Project(bottomPlane.Origin + vecAccumulation)));
                vecAccumulation.Normalize();
                vecAccumulation = (Vector3D.Dot(vecAccumulation, bottomPlane.AxisY) > 0) ? -1.0 * vecAccumulation : vecAccumulation;
                List<Vector3D> vecDires = new List<Vector3D>() { vecAccumulation };
                // Walks from index-1 down to 0, each new direction turned to agree with the one
                // before it, so directions cannot flip between neighbours.
                for (int i = index - 1; i >= 0; i--)
                {
                    curve.ClosestPointTo(bottomPoints[i], out para);
                    Vector3D vec = curve.NormalAt(para);

                    // When the curve normal comes back NaN, a direction perpendicular to the local
                    // chord, taken 0.01 on either side of the parameter, is built in the base
                    // plane instead.
                    if ((vec.X).ToString().Equals("NaN"))
                    {
                        Point3D point1 = curve.PointAt(para - 0.01);
                        Point3D point2 = curve.PointAt(para + 0.01);
                        Vector3D tempVec = new Vector3D(point1, point2);
                        tempVec.Normalize();
                        vec = Vector3D.Cross(bottomPlane.AxisZ, tempVec);
                    }

                    vec = new Vector3D(bottomPlane.Origin, bottomPlane.PointAt(bottomPlane.Project(bottomPlane.Origin + vec)));
                    vec.Normalize();

                    // If projecting into the plane still gives NaN, the previous direction is
                    // reused.
                    if ((vec.X).ToString().Equals("NaN"))
                    {
                        vec = vecDires[vecDires.Count - 1];
                    }
                    else
                    {
                        vec = (Vector3D.Dot(vecDires[vecDires.Count - 1], vec) < 0) ? -1.0 * vec : vec;
                    }

                    vecDires.Add(vec);
                }
                // After reversing, vecDires[k] belongs to bottomPoints[k] for k from 0 to index;
                // the next loop appends entries for index+1 up to tempIn-1.
                vecDires.Reverse();
                for (int i = index + 1; i < tempIn; i++)
                {
                    curve.ClosestPointTo(bottomPoints[i], out para);
                    Vector3D vec = curve.NormalAt(para);
                    if ((vec.X).ToString().Equals("NaN"))
                    {
                        Point3D point1 = curve.PointAt(para - 0.01);
                        Point3D point2 = curve.PointAt(para + 0.01);
                        Vector3D tempVec = new Vector3D(point1, point2);
                        tempVec.Normalize();
                        vec = Vector3D.Cross(bottomPlane.AxisZ, tempVec);
                    }

                    vec = new Vector3D(bottomPlane.Origin, bottomPlane.PointAt(bottomPlane.Project(bottomPlane.Origin + vec)));
                    vec.Normalize();
                    if ((vec.X).ToString().Equals("NaN"))
                    {
                        vec = vecDires[vecDires.Count - 1];
                    }
                    else
                    {
                        vec = (Vector3D.Dot(vecDires[vecDires.Count - 1], vec) < 0) ? -1.0 * vec : vec;
                    }

                    vecDires.Add(vec);
                }
                for (int i = 0; i < vecDires.Count; i++)
                {
                    // Middle point = top point + outward direction × midPtExtendDis + AxisZ ×
                    // signed height above the base × midPtExendWeight; for example a top point 8
                    // above the base with weight 0.25 is lifted by 2.
                    Point3D point = topBounds[i] + vecDires[i] * midPtExtendDis + bottomPlane.AxisZ * topBounds[i].DistanceTo(bottomPlane) * midPtExendWeight;
                    midPoints.Add(point);
                }


                // The back half is seeded at its own middle, for example (20 + 40) / 2 = 30, with
                // the seed turned along AxisY, the opposite way from the front half.
                index = (tempIn + topBounds.Count) / 2;
                curve = new Curve(2, lastBackPoints);
                curve.ClosestPointTo(bottomPoints[index], out para);
                vecAccumulation = curve.NormalAt(para);
                vecAccumulation = new Vector3D(bottomPlane.Origin, bottomPlane.PointAt(bottomPlane.Project(bottomPlane.Origin + vecAccumulation)));
                vecAccumulation.Normalize();
                vecAccumulation = (Vector3D.Dot(vecAccumulation, bottomPlane.AxisY) < 0) ? -1.0 * vecAccumulation : vecAccumulation;
                vecDires = new List<Vector3D>() { vecAccumulation };
                // Walks down to tempIn, so after the reverse the list covers tempIn through index
                // and the next loop appends the rest of the back half.
                for (int i = index - 1; i >= tempIn; i--)
                {
                    curve.ClosestPointTo(bottomPoints[i], out para);
                    Vector3D vec = curve.NormalAt(para);
                    // Here the direction is flattened and normalised before the NaN test, so the
                    // chord fallback below is used as built.
                    vec = new Vector3D(bottomPlane.Origin, bottomPlane.PointAt(bottomPlane.Project(bottomPlane.Origin + vec)));
                    vec.Normalize();
                    if ((vec.X).ToString().Equals("NaN"))
                    {
                        Point3D point1 = curve.PointAt(para - 0.01);
                        Point3D point2 = curve.PointAt(para + 0.01);
                        Vector3D tempVec = new Vector3D(point1, point2);
                        tempVec.Normalize();
                        vec = Vector3D.Cross(bottomPlane.AxisZ, tempVec);
                    }
                    if ((vec.X).ToString().Equals("NaN"))
                    {
                        vec = vecDires[vecDires.Count - 1];
                    }
                    else
                    {
                        vec = (Vector3D.Dot(vecDires[vecDires.Count - 1], vec) < 0) ? -1.0 * vec : vec;
                    }
                    vecDires.Add(vec);
                }
                vecDires.Reverse();
                // This last stretch has no chord fallback; a NaN direction takes the previous one.
                for (int i = index + 1; i < topBounds.Count; i++)
                {
                    try
                    {
                        curve.ClosestPointTo(bottomPoints[i], out para);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    Vector3D vec = curve.NormalAt(para);
                    vec = new Vector3D(bottomPlane.Origin, bottomPlane.PointAt(bottomPlane.Project(bottomPlane.Origin + vec)));
                    vec.Normalize();
                    if ((vec.X).ToString().Equals("NaN"))
                    {
                        vec = vecDires[vecDires.Count - 1];
                    }
                    else
                    {
                        vec = (Vector3D.Dot(vecDires[vecDires.Count - 1], vec) < 0) ? -1.0 * vec : vec;
                    }
                    vecDires.Add(vec);
                }

                for (int i = 0; i < vecDires.Count; i++)
                {
                    // vecDires here starts at tempIn, hence the offset; the height term is negated
                    // on the back half.
                    Point3D point = topBounds[i + tempIn] + vecDires[i] * midPtExtendDis + bottomPlane.AxisZ * topBounds[i + tempIn].DistanceTo(bottomPlane) * (midPtExendWeight * (-1.0));
                    midPoints.Add(point);
                }
                #endregion
            }
            // 合并
            List<List<Point3D>> gingivaPointss = new List<List<Point3D>>();

            // 采集点
            for (int i = 0; i < topBounds.Count; i++)
            {
                // Each column starts as its top, middle and bottom points.
                List<Point3D> pointss_Temp = new List<Point3D>() { topBounds[i], midPoints[i], bottomPoints[i] };
                if (midPtExtendDis != 0)
                {
                    try
                    {
                        // The helper spreads points over the three control points and snaps each
                        // onto a degree-2 curve through them, giving a bowed column.
                        pointss_Temp = CreateCurvePoints(new Curve(2, pointss_Temp), pointss_Temp, ptCount);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    // With no middle offset the column is produced by the shared helper directly
                    // between top and bottom.
                    pointss_Temp = GingivaInfor.CreateCurvePoints(topBounds[i], bottomPoints[i], ptCount, null, 0);
                }
                gingivaPointss.Add(pointss_Temp);
            }

            // One column per top boundary point, the list CreateUpGingivaMesh and every later step
            // rely on.
            return gingivaPointss;
        }
        /// <summary>
        /// 创建牙龈底部曲面
        /// </summary>
        /// <param name="frontAndBackPtProjWeight"></param>
        /// <param name="frontAndBackPtExtendDis"></param>
        /// <param name="leftAndRightPtExtendDis"></param>
        /// <param name="frontExtendPoints"></param>
        /// <param name="backExtendPoints"></param>
        /// <returns></returns>
        private List<Curve> CreateGingivaBottomCurve(double frontAndBackPtProjWeight, double frontAndBackPtExtendDis,
            double leftAndRightPtExtendDis, out List<Point3D> frontExtendPoints, out List<Point3D> backExtendPoints)
        {
            #region 获得牙齿点集
            // Builds the two bottom outlines: it finds each tooth's front and back extreme points,
            // casts them onto the base plane, widens the arch from the middle outward, offsets the
            // front and back rows along each tooth's x axis, adds one extra point past each end
            // tooth, and lets the other overload round off the two ends.
            List<Point3D> frontPoints;
            List<Point3D> backPoints;
            // mapIndex maps a position in frontPoints and backPoints to its BoundInfor index,
            // since teeth without front and back boundaries add no points.
            Dictionary<int, int> mapIndex = CreateGingivaBottomShapePoints(out frontPoints, out backPoints);

            // 获得前后端点，为了加一扩展点
            Point3D frontPt = gingivaInfor.BoundInfors[0].FrontBounds[0];
            // Anchors for the two arch ends: the first front boundary point of the first tooth and
            // the first back boundary point of the last tooth, flattened onto the base plane.
            Point3D backPt = gingivaInfor.BoundInfors[gingivaInfor.BoundInfors.Count - 1].BackBounds[0];
            Point3D pp1 = bottomPlane.PointAt(bottomPlane.Project(frontPt));
            Point3D pp2 = bottomPlane.PointAt(bottomPlane.Project(backPt));

            // 投影到切面上的点
            List<Point3D> frontProjPoints = new List<Point3D>();
            List<Point3D> backProjPoints = new List<Point3D>();

            // 预计算牙齿投影方向集
            List<Vector3D> projDires = new List<Vector3D>();
            for (int i = 0; i < frontPoints.Count; i++)
            {
                // Blends the tooth's z axis with the base normal; weight 1 uses the tooth axis
                // only, 0 the base normal only, and for example 0.3 gives 0.3 × tooth z + 0.7 ×
                // base z before normalising.
                Vector3D dire = gingivaInfor.BoundInfors[mapIndex[i]].Axis.zAxis * frontAndBackPtProjWeight + bottomPlane.AxisZ * (1.0 - frontAndBackPtProjWeight);
                dire.Normalize();
                projDires.Add(dire);
            }
            for (int i = 0; i < frontPoints.Count; i++)
            {
                // The point is cast onto the base plane along its blended direction by
                // intersecting a segment reaching 30 units either side of it.
                Point3D pt1 = UtilPlane.Intersection(bottomPlane, frontPoints[i] - projDires[i] * 30, frontPoints[i] + projDires[i] * 30, 0.0000000001);
                frontProjPoints.Add(pt1);
            }
            for (int i = 0; i < backPoints.Count; i++)
            {
                // projDires[i] serves the back point of the same tooth, as front and back lists
                // were filled in step.
                Point3D pt1 = UtilPlane.Intersection(bottomPlane, backPoints[i] - projDires[i] * 30, backPoints[i] + projDires[i] * 30, 0.0000000001);
                backProjPoints.Add(pt1);
            }
            #endregion
            #region 获得偏移点
            List<Point3D> cheatPoints = new List<Point3D>();
            List<double> morLength = new List<double>();
            for (int i = 0; i < frontProjPoints.Count; i++)
            {
                // Per tooth: the midpoint between its front and back cast points and the distance
                // between them.
                cheatPoints.Add((frontProjPoints[i] + backProjPoints[i]) / 2.0);
                morLength.Add(frontProjPoints[i].DistanceTo(backProjPoints[i]));
            }
            // The measured widths are replaced by a linear profile, narrowest at the middle tooth
            // and widest at both ends, each increased by frontAndBackPtExtendDis.
            double minLength = morLength.Min() + frontAndBackPtExtendDis;
            double maxLength = morLength.Max() + frontAndBackPtExtendDis;
            morLength = new List<double>();
            for (int i = 0; i < frontProjPoints.Count; i++)
            {
                // For example with 5 teeth, minimum 10 and maximum 14, the factors |i − 2| / 2
                // give widths 14, 12, 10, 12, 14.
                morLength.Add(minLength + ((maxLength - minLength) * (Math.Abs(i - (frontProjPoints.Count - 1.0) / 2.0) / ((frontProjPoints.Count - 1.0) / 2.0))));
            }
            frontExtendPoints = new List<Point3D>();
            backExtendPoints = new List<Point3D>();
            // Pass 0 builds the front row, pass 1 the back row, which is offset the opposite way
            // along each tooth's x axis.
            for (int t = 0; t < 2; t++)
            {
                bool isMoveFront = (t == 0 ? true : false);
                List<Point3D> cheatTempPts = (t == 0 ? frontProjPoints : backProjPoints);
                List<Point3D> pointsTemp = new List<Point3D>();
                #region 批量偏移点
                List<Vector3D> vecDires = new List<Vector3D>();
                for (int i = 0; i < gingivaInfor.BoundInfors.Count; i++)
                {
                    Vector3D vecTemp = new Vector3D(bottomPlane.Origin, bottomPlane.PointAt(bottomPlane.Project(bottomPlane.Origin + gingivaInfor.BoundInfors[i].Axis.xAxis)));
                    vecTemp.Normalize();
                    if (isMoveFront)
                    {
                        vecDires.Add(vecTemp);
                    }
                    else
                    {
                        vecDires.Add(-1.0 * vecTemp);
                    }
                }
                Vector3D vecP = new Vector3D(bottomPlane.Origin, bottomPlane.PointAt(bottomPlane.Project(bottomPlane.Origin + gingivaInfor.BoundInfors[0].Axis.yAxis)));
                vecP.Normalize();
                // An extra point beyond the first tooth is placed leftAndRightPtExtendDis away
                // from the first anchor, against that tooth's flattened y axis; each row therefore
                // ends up with one more point at each end than there are teeth.
                Point3D p = pp1 - leftAndRightPtExtendDis * vecP;
                pointsTemp.Add(new Point3D(p.X, p.Y, p.Z));
                for (int i = 0; i < cheatTempPts.Count; i++)
                {
                    // Each tooth point sits half the profiled width from the tooth's midpoint
                    // along its x direction; cheatTempPts only supplies the count.
                    p = cheatPoints[i] + morLength[i] / 2.0 * vecDires[mapIndex[i]];
                    pointsTemp.Add(new Point3D(p.X, p.Y, p.Z));
                }
                vecP = new Vector3D(bottomPlane.Origin, bottomPlane.PointAt(bottomPlane.Project(bottomPlane.Origin + gingivaInfor.BoundInfors[gingivaInfor.BoundInfors.Count - 1].Axis.yAxis)));
                vecP.Normalize();
                // The matching extra point past the last tooth, along that tooth's y axis.
                p = pp2 + leftAndRightPtExtendDis * vecP;
                pointsTemp.Add(new Point3D(p.X, p.Y, p.Z));
                #endregion
                #region 投影到切面上
                // Puts every row point exactly on the base plane.
                for (int i = 0; i < pointsTemp.Count; i++)
                {
                    pointsTemp[i] = bottomPlane.PointAt(bottomPlane.Project(pointsTemp[i]));
                }
                if (isMoveFront)
                {
                    frontExtendPoints = pointsTemp;
                }
                else
                {
                    backExtendPoints = pointsTemp;
                }
                #endregion
            }
            #endregion
            #region 返回底部牙龈曲线组
            // The other overload replaces both end points with points on elliptical arcs and
            // returns the front and back curves.
            return CreateGingivaBottomCurve(ref frontExtendPoints, ref backExtendPoints);
            #endregion
        }
        /// <summary>
        /// 获得牙龈底部牙齿点
        /// </summary>
        /// <param name="frontCurvePoints">返回前端点</param>
        /// <param name="backCurvePoints">返回后端点</param>
        /// <returns></returns>
        private Dictionary<int, int> CreateGingivaBottomShapePoints(out List<Point3D> frontCurvePoints, out List<Point3D> backCurvePoints)
        {
            // For each tooth with front or back boundary points, it picks the points lying
            // furthest forward and furthest back along a direction across the arch, and returns
            // them as a front and a back list plus the map from list position to tooth index.
            frontCurvePoints = new List<Point3D>();
            backCurvePoints = new List<Point3D>();
            Dictionary<int, int> mapIndex = new Dictionary<int, int>();
            #region 循环计算单个牙齿区域的前后曲线点
            for (int i = 0; i < gingivaInfor.BoundInfors.Count; i++)
            {
                BoundInfor boundInfor = gingivaInfor.BoundInfors[i];
                List<Point3D> pointsTemp = new List<Point3D>();
                if (boundInfor.FrontBounds != null)
                {
                    pointsTemp.AddRange(boundInfor.FrontBounds);
                }
                if (boundInfor.BackBounds != null)
                {
                    pointsTemp.AddRange(boundInfor.BackBounds);
                }
                if (pointsTemp.Count != 0)
                {
                    // The across-arch direction is the cross product of the tooth's y axis with
                    // the base normal, so it lies in the base plane; the local frame is centred
                    // under the tooth's boundary centre.
                    Vector3D accumulation = Vector3D.Cross(boundInfor.Axis.yAxis, bottomPlane.AxisZ);
                    accumulation.Normalize();
                    Plane plane = new Plane(bottomPlane.PointAt(bottomPlane.Project(boundInfor.BoundCenter)), accumulation, Vector3D.Cross(bottomPlane.AxisZ, accumulation));
                    // 记录最值
                    double maxX = double.MinValue;
                    double minX = double.MaxValue;
                    int iOfMaxX = 0;
                    int iOfMinX = 0;
                    for (int j = 0; j < pointsTemp.Count; j++)
                    {
                        // Max X in the local frame is taken as the front extreme and min X as the
                        // back extreme.
                        Point2D pp = plane.Project(pointsTemp[j]);
                        if (maxX < pp.X)
                        {
                            maxX = pp.X;
                            iOfMaxX = j;
                        }
                        if (minX > pp.X)
                        {
                            minX = pp.X;
                            iOfMinX = j;
                        }
                    }
                    // Only the X coordinate is kept, which moves the extreme onto the line through
                    // the tooth centre across the arch.
                    Point3D ptF = plane.PointAt(new Point2D(plane.Project(pointsTemp[iOfMaxX]).X, 0));
                    Point3D ptB = plane.PointAt(new Point2D(plane.Project(pointsTemp[iOfMinX]).X, 0));
                    // 函数返回 : 牙齿最外面靠上的两个点
                    frontCurvePoints.Add(ptF + bottomPlane.AxisZ * pointsTemp[iOfMaxX].DistanceTo(bottomPlane));
                    backCurvePoints.Add(ptB + bottomPlane.AxisZ * pointsTemp[iOfMinX].DistanceTo(bottomPlane));
                    // Position in the lists maps to tooth index; skipped teeth leave gaps in the
                    // tooth numbering, not in the lists.
                    mapIndex.Add(frontCurvePoints.Count - 1, i);
                }
            }
            #endregion
            return mapIndex;
        }

        /// <summary>
        /// 创建牙龈底部曲线
        /// </summary>
        /// <param name="frontPoints">牙齿描述点集</param>
        /// <param name="backPoints"></param>
        /// <returns></returns>
        private List<Curve> CreateGingivaBottomCurve(ref List<Point3D> frontPoints, ref List<Point3D> backPoints)
        {
            #region 两侧特征点及附近点集的坐标平面
            // For each arch end, a local frame is set up between the second front point and the
            // second back point: X runs from the back point to the front point, Y points outward
            // past the end, XDistance stores half the front-to-back gap and YDistance how far the
            // end point lies outward.
            List<Plane> frontPlanes = new List<Plane>();
            List<double> XDistance = new List<double>();
            List<double> YDistance = new List<double>();
            for (int t = 0; t < 2; t++)
            {
                Point3D basePt = (t == 0 ? frontPoints[0] : frontPoints[frontPoints.Count - 1]);
                Point3D nextPt = (t == 0 ? frontPoints[1] : frontPoints[frontPoints.Count - 2]);
                Point3D lastPt = (t == 0 ? backPoints[1] : backPoints[backPoints.Count - 2]);
                Plane plane = new Plane(basePt, nextPt, lastPt);
                // The helper plane is turned to face the same side as the base plane so that the
                // cross product below gives a consistent outward Y.
                if (Vector3D.Dot(plane.AxisZ, bottomPlane.AxisZ) < 0)
                {
                    plane.Flip();
                }
                Vector3D vec1 = new Vector3D(lastPt, nextPt);
                XDistance.Add(vec1.Length / 2.0);
                vec1.Normalize();
                Point3D point = (nextPt + lastPt) / 2.0;

                Vector3D vec2 = Vector3D.Cross(plane.AxisZ, vec1);
                // The first end takes the negated cross product, so Y points outward at both ends
                // of the arch.
                vec2 = (t == 0 ? -1.0 * vec2 : vec2);
                plane = new Plane(point, vec1, vec2);
                YDistance.Add(plane.Project(basePt).Y);
                frontPlanes.Add(plane);
            }
            #endregion
            #region 获得外扩三角片区域轮廓线
            // Both ends use the larger half-gap and reach, so the two end arcs share one
            // elliptical shape.
            double dx = XDistance.Max(), dy = YDistance.Max();
            int number = 30;
            List<List<Point3D>> outExtendPoints = new List<List<Point3D>>();
            List<int> outExtendrecordPoints = new List<int>();
            for (int t = 0; t < 2; t++)
            {
                List<Point3D> pointss = new List<Point3D>();
                // 以下曲线点区域范围  组成轮廓线 将特征点和内部点链接
                for (int j = 0; j < number; j++)
                {
                    // Half an ellipse in 30 samples: angle runs from π to 0 in steps of π/29, so
                    // sample 0 lies at −dx (toward the back point), sample 29 at +dx (toward the
                    // front point), and the apex (0, dy) falls between samples 14 and 15.
                    double cX = Math.Cos(Math.PI - Math.PI / (number - 1) * j) * dx;
                    double cY = Math.Sin(Math.PI - Math.PI / (number - 1) * j) * dy;
                    pointss.Add(frontPlanes[t].Origin + cX * frontPlanes[t].AxisX + cY * frontPlanes[t].AxisY);
                }
                Point3D basePoint = (t == 0 ? frontPoints[0] : frontPoints[frontPoints.Count - 1]);
                double minLength = double.MaxValue;
                int index = -1;
                // The arc sample nearest the old end point becomes the junction between the front
                // and back outline at that end.
                for (int i = 0; i < pointss.Count; i++)
                {
                    double dis = pointss[i].DistanceTo(basePoint);
                    if (dis < minLength)
                    {
                        minLength = dis;
                        index = i;
                    }
                }
                outExtendrecordPoints.Add(index);
                outExtendPoints.Add(pointss);
            }
            // Front and back rows now share the same end points, so the two outlines meet.
            frontPoints[0] = backPoints[0] = outExtendPoints[0][outExtendrecordPoints[0]];
            frontPoints[frontPoints.Count - 1] = backPoints[backPoints.Count - 1] = outExtendPoints[1][outExtendrecordPoints[1]];

            // The front curve runs along the first arc from the junction toward its front side,
            // through the inner front points, and back along the second arc from its front side to
            // its junction.
            List<Point3D> tmepFront = new List<Point3D>();
            for (int i = outExtendrecordPoints[0]; i < outExtendPoints[0].Count; i++)
            {
                tmepFront.Add(outExtendPoints[0][i]);
            }
            for (int i = 1; i < frontPoints.Count - 1; i++)
            {
                tmepFront.Add(frontPoints[i]);
            }
            for (int i = outExtendPoints[1].Count - 1; i >= outExtendrecordPoints[1]; i--)
            {
                tmepFront.Add(outExtendPoints[1][i]);
            }
            Curve curveFront = new Curve(2, tmepFront);
            // The back curve takes the other halves of the arcs: from the first junction toward
            // the back side, the inner back points, then from the back side of the second arc up
            // to its junction.
            List<Point3D> tempBack = new List<Point3D>();
            for (int i = outExtendrecordPoints[0]; i >= 0; i--)
            {
                tempBack.Add(outExtendPoints[0][i]);
            }
            for (int i = 1; i < backPoints.Count - 1; i++)
            {
                tempBack.Add(backPoints[i]);
            }
            for (int i = 0; i <= outExtendrecordPoints[1]; i++)
            {
                tempBack.Add(outExtendPoints[1][i]);
            }
            Curve curveBack = new Curve(2, tempBack);
            #endregion
            #region 返回最终线
            return new List<Curve>() { curveFront, curveBack };
            #endregion
        }

        /// <summary>
        /// 创建牙龈底部前面点，记录和后面的过渡的首尾点
        /// </summary>
        /// <param name="curve">中间过渡插值曲线</param>
        /// <param name="curvePoints">过渡插值曲线的边界点</param>
        /// <param name="bFront">前面后面</param>
        /// <returns></returns>
        private List<Point3D> CreateGingivaBottomFrontPoints(Curve curve, List<Point3D> curvePoints, bool bFront)
        {
            #region 求得边界点
            // Each tooth contributes its two boundary ends on this side; their parameters on the
            // curve decide where tooth and gap stretches begin and end, and the curve is then
            // sampled stretch by stretch so the result lines up with the top boundary loop.
            Dictionary<Point3D, double> paras = new Dictionary<Point3D, double>();
            Dictionary<Point3D, int> map = new Dictionary<Point3D, int>();
            for (int i = 0; i < gingivaInfor.BoundInfors.Count; i++)
            {
                BoundInfor boundInfor = gingivaInfor.BoundInfors[i];
                // The front side starts from a tooth's first front point; the back side starts
                // from its last back point and ends at its first.
                Point3D point = bFront ? boundInfor.FrontBounds[0] : boundInfor.BackBounds[boundInfor.BackBounds.Count - 1];
                if (i == 0)
                {
                    // The very first end is pinned to the curve's start parameter 0; the very
                    // last, below, to 1.
                    paras.Add(point, 0);
                }
                else
                {
                    // The plane through the point spanned by the tooth's z and x axes is
                    // intersected with the row segment from entry i to entry i+2, which brackets
                    // tooth i because the row has an extra point at the front.
                    Point3D point1 = UtilPlane.Intersection(new Plane(point, boundInfor.Axis.zAxis, boundInfor.Axis.xAxis),
                        curvePoints[i], curvePoints[i + 2], 0.0000000001);
                    if (point1 == null)
                    {
                        // With no intersection the point's own projection onto the base plane is
                        // used to find the parameter.
                        point1 = bottomPlane.PointAt(bottomPlane.Project(point));
                    }
                    curve.ClosestPointTo(point1, out double para);
                    paras.Add(point, para);
                }
                map.Add(point, i);
                // A tooth with a single boundary point on this side contributes one end only.
                if (bFront ? boundInfor.FrontBounds.Count > 1 : boundInfor.BackBounds.Count > 1)
                {
                    point = bFront ? boundInfor.FrontBounds[boundInfor.FrontBounds.Count - 1] : boundInfor.BackBounds[0];
                    if (i != gingivaInfor.BoundInfors.Count - 1)
                    {
                        Point3D point1 = UtilPlane.Intersection(new Plane(point, boundInfor.Axis.zAxis, boundInfor.Axis.xAxis),
                            curvePoints[i], curvePoints[i + 2], 0.0000000001);
                        if (point1 == null)
                        {
                            point1 = bottomPlane.PointAt(bottomPlane.Project(point));
                        }
                        curve.ClosestPointTo(point1, out double para);
                        paras.Add(point, para);
                    }
                    else
                    {
                        paras.Add(point, 1.0);
                    }
                    map.Add(point, i);
                }
            }
            // The parameters follow the order the ends were added; with four or fewer there is too
            // little to sample and null makes the constructor stop.
            List<double> parasTemp = paras.Values.ToList();
            if (parasTemp.Count <= 4)
            {
                return null;
            }
            // One pass that untangles out-of-order neighbours: both are pulled toward their mean
            // and swapped. For example 0.40 followed by 0.36 has mean 0.38 and becomes 0.37, 0.39.
            for (int i = 0; i < parasTemp.Count - 1; i++)
            {
                if (parasTemp[i] > parasTemp[i + 1])
                {
                    double mean = (parasTemp[i] + parasTemp[i + 1]) / 2.0;

                    double paraB = (parasTemp[i + 1] + mean) / 2.0;
                    double paraF = (parasTemp[i] + mean) / 2.0;

                    parasTemp[i] = paraB;
                    parasTemp[i + 1] = paraF;
                }
            }

            // Neighbours closer than 1e-8 are separated by moving one of them to the middle of its
            // other gap; for example 0.2, 0.5, 0.5, 0.6 at i = 1 has left gap 0.3 greater than
            // right gap 0.1, so the first 0.5 moves to 0.35.
            for (int i = 0; i < parasTemp.Count - 1; i++)
            {
                if (Math.Abs(parasTemp[i] - parasTemp[i + 1]) < 0.00000001)
                {
                    if (i == 0)
                    {
                        parasTemp[i + 1] = (parasTemp[i] + parasTemp[i + 2]) / 2.0;
                    }
                    else if (i == parasTemp.Count - 2)
                    {
                        parasTemp[i] = (parasTemp[i - 1] + parasTemp[i + 1]) / 2.0;
                    }
                    else
                    {
                        if (parasTemp[i] - parasTemp[i - 1] > parasTemp[i + 2] - parasTemp[i + 1])
                        {
                            parasTemp[i] = (parasTemp[i - 1] + parasTemp[i + 1]) / 2.0;
                        }
                        else
                        {
                            parasTemp[i + 1] = (parasTemp[i] + parasTemp[i + 2]) / 2.0;
                        }
                    }
                }
            }
            // The dictionary is rebuilt with the adjusted parameters in the same key order.
            List<Point3D> pointsTemp = paras.Keys.ToList();
            paras = new Dictionary<Point3D, double>();
            for (int i = 0; i < pointsTemp.Count; i++)
            {
                paras.Add(pointsTemp[i], parasTemp[i]);
            }
            #endregion
            #region 差值点生成
            List<Point3D> gingivaBottomPoints = new List<Point3D>();
            // Each neighbouring pair of ends marks one stretch: both on one tooth means a tooth
            // stretch sampled with that tooth's boundary count on this side, different teeth means
            // a gap sampled with the earlier tooth's mid point count.
            for (int i = 0; i < pointsTemp.Count - 1; i++)
            {
                int indexF = map[pointsTemp[i]];
                int indexB = map[pointsTemp[i + 1]];
                Point3D pointF = curve.PointAt(paras[pointsTemp[i]]);
                Point3D pointB = curve.PointAt(paras[pointsTemp[i + 1]]);
                List<Point3D> tempt = new List<Point3D>() { pointF, pointB };
                int iCount;
                if (indexF == indexB)
                {
                    iCount = bFront ? gingivaInfor.BoundInfors[indexF].FrontBounds.Count : gingivaInfor.BoundInfors[indexF].BackBounds.Count;
                }
                else
                {
                    iCount = bFront ? gingivaInfor.BoundInfors[indexF].FrontMidPoints.Count : gingivaInfor.BoundInfors[indexF].BackMidPoints.Count;
                }
                tempt = CreateCurvePoints(curve, tempt, iCount);
                // The shared end of two stretches would otherwise appear twice in a row, so it is
                // dropped from the later stretch.
                if (gingivaBottomPoints.Count > 0 && gingivaBottomPoints[gingivaBottomPoints.Count - 1] == tempt[0])
                {
                    tempt.RemoveAt(0);
                }
                gingivaBottomPoints.AddRange(tempt);
            }
            return gingivaBottomPoints;
            #endregion
        }
        /// <summary>
        /// 采集曲线上的点
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="points"></param>
        /// <param name="pointCount"></param>
        /// <returns></returns>
        private static List<Point3D> CreateCurvePoints(Curve curve, IList<Point3D> points, int pointCount)
        {
            // Points are first spread over the given control points by the shared helper and then
            // each is moved to its closest point on the curve; sampling stops at the first null
            // entry.
            List<Point3D> tempPoints = CommonMethod.CreatePointsByLength(points, pointCount).Keys.ToList();
            for (int i = 0; i < tempPoints.Count; i++)
            {
                if (tempPoints[i] == null)
                {
                    break;
                }
                double para;
                curve.ClosestPointTo(tempPoints[i], out para);
                tempPoints[i] = curve.PointAt(para);
            }
            return tempPoints;
        }
        /// <summary>
        /// 创建牙龈上部网格
        /// </summary>
        /// <param name="upGingivaPoints"></param>
        /// <returns></returns>
        private ComputableMesh CreateUpGingivaMesh(List<List<Point3D>> upGingivaPoints)
        {
            // Each distinct point gets one index, so a point repeated between columns becomes a
            // single welded vertex.
            Dictionary<Point3D, int> points = new Dictionary<Point3D, int>();
            for (int i = 0; i < upGingivaPoints.Count; i++)
            {
                for (int j = 0; j < upGingivaPoints[i].Count; j++)
                {
                    if (!points.ContainsKey(upGingivaPoints[i][j]))
                    {
                        points.Add(upGingivaPoints[i][j], points.Count);
                    }
                }
            }
            Dictionary<IndexTriangle, int> tris = new Dictionary<IndexTriangle, int>();
            for (int i = 0; i < upGingivaPoints.Count; i++)
            {
                // Column x is the next column, wrapping the last back to the first so the wall
                // closes into a ring.
                int x = (i == upGingivaPoints.Count - 1 ? 0 : i + 1);
                // Each pair of consecutive points in two neighbouring columns forms a quad split
                // into two triangles; for example columns of 5 points give 4 quads and 8 triangles
                // per column pair.
                for (int j = 0; j < upGingivaPoints[i].Count - 1; j++)
                {
                    IndexTriangle index1 = new IndexTriangle(points[upGingivaPoints[i][j]],
                        points[upGingivaPoints[i][j + 1]], points[upGingivaPoints[x][j]]);
                    IndexTriangle index2 = new IndexTriangle(points[upGingivaPoints[i][j + 1]],
                        points[upGingivaPoints[x][j + 1]], points[upGingivaPoints[x][j]]);
                    // Repeats and triangles collapsed by welded points are skipped.
                    if ((!tris.ContainsKey(index1)) && (index1.V1 != index1.V2 && index1.V1 != index1.V3 && index1.V2 != index1.V3))
                    {
                        tris.Add(index1, 0);
                    }
                    if ((!tris.ContainsKey(index2)) && (index2.V1 != index2.V2 && index2.V1 != index2.V3 && index2.V2 != index2.V3))
                    {
                        tris.Add(index2, 0);
                    }
                }
            }
            /*                                                 
             *     this index: 1   2  3  4  5                       1   2  3  4  5
             *                 6   7  8  9 10        next index:    6   7  8  9 10 
             * 
             */
            return new ComputableMesh(points.Keys.ToArray(), tris.Keys.ToArray());
        }
        /// <summary>
        /// 创建牙龈上部的中间部分
        /// </summary>
        /// <param name="addPtStep"></param>
        /// <returns></returns>
        private ComputableMesh CreateMidGingivaMesh(double addPtStep)
        {
            // 依序遍历每个牙齿的曲面边界对
            List<ComputableMesh> meshs = new List<ComputableMesh>();
            // One patch for each pair of neighbouring teeth, so n teeth give up to n − 1 patches;
            // pairs that produce nothing are skipped.
            for (int i = 0; i < gingivaInfor.BoundInfors.Count - 1; i++)
            {
                BoundInfor gf1 = gingivaInfor.BoundInfors[i];
                BoundInfor gf2 = gingivaInfor.BoundInfors[i + 1];
                // 创建两颗牙齿之间的中间曲面
                ComputableMesh meshTemp = CreateMidGingivaMesh(gf1, gf2, addPtStep);
                if (meshTemp != null)
                {
                    meshs.Add(meshTemp);
                }
            }
            return ComputableMesh.MergeMesh(meshs);
        }
        /// <summary>
        /// 牙齿闭合
        /// </summary>
        /// <returns></returns>
        private ComputableMesh CreateMidGingivaMesh()
        {
            // For each tooth, the loop of front, right, back and left boundary points, in that
            // order, is filled by GetherRepair; teeth giving too few points are skipped.
            List<ComputableMesh> meshs = new List<ComputableMesh>();
            for (int k = 0; k < gingivaInfor.BoundInfors.Count; k++)
            {
                BoundInfor gf = gingivaInfor.BoundInfors[k];
                List<Point3D> points = new List<Point3D>();
                // 添加该牙齿的所有边界点
                if (gf.FrontBounds != null)
                {
                    points.AddRange(gf.FrontBounds);
                }
                if (gf.RightBounds != null)
                {
                    points.AddRange(gf.RightBounds);
                }
                if (gf.BackBounds != null)
                {
                    points.AddRange(gf.BackBounds);
                }
                if (gf.LeftBounds != null)
                {
                    points.AddRange(gf.LeftBounds);
                }
                ComputableMesh meshTemp = GetherRepair(points);
                if (meshTemp != null)
                {
                    meshs.Add(meshTemp);
                }
            }
            return ComputableMesh.MergeMesh(meshs);
        }
        /// <summary>
        /// 牙齿内部自我修复
        /// </summary>
        /// <param name="bound"></param>
        /// <param name="addPtStep"></param>
        /// <returns></returns>
        public ComputableMesh GetherRepair(List<Point3D> bound, double addPtStep = 0.5, Point3D twistCenter = null)
        {
            #region 初始化

            #region 去除重复点
            // Fills a boundary loop: repeated points are removed, one inset ring is stepped toward
            // the centroid (or a fan is made when the loop is small), the inner vertices are
            // pulled halfway toward a weighted local radius with a small random jitter, and the
            // hole left by the inset ring is closed by CloseArea.
            Dictionary<Point3D, int> mapPts = new Dictionary<Point3D, int>();
            foreach (Point3D pt in bound)
            {
                if (!mapPts.ContainsKey(pt))
                {
                    mapPts.Add(pt, mapPts.Count);
                }
            }
            bound = mapPts.Keys.ToList();
            #endregion

            #region 中点
            // Fewer than three distinct points cannot bound an area, so null is returned and
            // callers skip the tooth.
            if (bound.Count <= 2)
            {
                return null;
            }
            // mDis is the mean edge length along the loop, not counting the closing edge.
            double mDis = 0;
            for (int i = 0; i < bound.Count - 1; i++)
            {
                mDis += bound[i].DistanceTo(bound[i + 1]);
            }
            mDis /= (bound.Count - 1);
            // mapMiddle assigns vertex indices: boundary points get their loop position, and
            // points added later take the next free index.
            Dictionary<Point3D, int> mapMiddle = new Dictionary<Point3D, int>();
            for (int i = 0; i < bound.Count; i++)
            {
                if (!mapMiddle.ContainsKey(bound[i]))
                {
                    mapMiddle.Add(bound[i], i);
                }
            }
            Point3D center = new Point3D();
            for (int i = 0; i < bound.Count; i++)
            {
                center += bound[i];
            }
            center /= bound.Count;
            // With no twist centre given the centroid is used as the centre for the radius blend
            // below.
            if (twistCenter == null)
            {
                twistCenter = center;
            }
            double maxL = bound[0].DistanceTo(center);
            for (int i = 0; i < bound.Count; i++)
            {
                if (maxL < bound[i].DistanceTo(center))
                {
                    maxL = bound[i].DistanceTo(center);
                }
            }
            #endregion

            #region 区间内的迭代参数择初
            // count estimates how many insets would reach the centre; for example a furthest
            // distance of 4.2 with mean edge 1.0 gives floor(4.2) + 1 = 5.
            int count = (int)Math.Floor(maxL / mDis) + 1;
            List<Point3D> pts = new List<Point3D>();
            List<Vector3D> vecDires = new List<Vector3D>();
            List<IndexTriangle> tris = new List<IndexTriangle>();
            for (int i = 0; i < bound.Count; i++)
            {
                // Each boundary point's full vector to the centroid; one inset moves it 1/count of
                // that vector.
                vecDires.Add(new Vector3D(bound[i], center));
            }
            for (int i = 0; i < bound.Count; i++)
            {
                pts.Add(bound[i]);
            }
            // mapTris collects the inset ring points, which later become the loop handed to
            // CloseArea.
            Dictionary<Point3D, int> mapTris = new Dictionary<Point3D, int>();

            int add = 1;
            // add is capped at 1, so exactly one pass is made.
            add = (add < count ? add : count);
            #endregion

            #endregion
            for (int i = 0; i < add; i++)
            {
                // When count is 1 (furthest distance below the mean edge) the loop is fanned to
                // the centroid instead of inset.
                if (i == count - 1)
                {
                    if (!mapMiddle.ContainsKey(center))
                    {
                        mapMiddle.Add(center, mapMiddle.Count);
                    }
                    for (int j = 0; j < pts.Count; j++)
                    {
                        int t = j + 1;
                        if (t == pts.Count)
                        {
                            t -= pts.Count;
                        }
                        // Fan triangles run around the loop and close from the last point back to
                        // the first.
                        tris.Add(new IndexTriangle(mapMiddle[pts[j]], mapMiddle[pts[t]], mapMiddle[center]));
                    }
                }
                else
                {
                    // The inset points are also recorded in mapTris so they can be picked out
                    // later as the inner ring.
                    if (i == add - 1)
                    {
                        List<Point3D> tempMoreFinal = new List<Point3D>();
                        for (int j = 0; j < pts.Count; j++)
                        {
                            tempMoreFinal.Add(new Point3D(pts[j].X, pts[j].Y, pts[j].Z) + (vecDires[j] * (1.0 / (double)count)));
                            if (!mapTris.ContainsKey(tempMoreFinal[j]))
                            {
                                mapTris.Add(tempMoreFinal[j], 0);
                            }
                        }
                    }
                    List<Point3D> tempMore = new List<Point3D>();

                    #region 原生Mesh的点逐一加厚
                    // Each point is moved 1/count of the way toward the centroid; for example with
                    // count 5 a point 4 away moves 0.8 inward.
                    for (int j = 0; j < pts.Count; j++)
                    {
                        tempMore.Add(new Point3D(pts[j].X, pts[j].Y, pts[j].Z) + (vecDires[j] * (1.0 / (double)count)));
                        if (!mapMiddle.ContainsKey(tempMore[j]))
                        {
                            mapMiddle.Add(tempMore[j], mapMiddle.Count);
                        }
                    }
                    for (int j = 0; j < pts.Count; j++)
                    {
                        int t = j + 1;
                        if (t == pts.Count)
                        {
                            t -= pts.Count;
                        }
                        // Two triangles per loop edge join the old ring to the inset ring,
                        // wrapping from the last point to the first.
                        tris.Add(new IndexTriangle(mapMiddle[pts[j]], mapMiddle[pts[t]], mapMiddle[tempMore[t]]));
                        tris.Add(new IndexTriangle(mapMiddle[pts[j]], mapMiddle[tempMore[t]], mapMiddle[tempMore[j]]));
                    }
                    pts = tempMore;
                    #endregion
                }
            }
            List<Point3D> twistBoundPoints = new List<Point3D>();
            // Vertices are laid out by the indices stored in mapMiddle, so the triangle indices
            // above address them directly.
            Point3D[] points = new Point3D[mapMiddle.Count];
            foreach (Point3D point in mapMiddle.Keys)
            {
                points[mapMiddle[point]] = point;
            }
            // Radius of each boundary point from the twist centre, blended below for each inner
            // vertex.
            Dictionary<Point3D, double> boundRelationship = new Dictionary<Point3D, double>();
            for (int i = 0; i < bound.Count; i++)
            {
                boundRelationship.Add(bound[i], (bound[i].DistanceTo(twistCenter)));
            }
            // The generator is not seeded here, so the jitter and thus the mesh can differ between
            // runs.
            Random random = new Random();
            for (int i = 0; i < points.Length; i++)
            {
                // Boundary points stay where they are; only inset points or the fan centre are
                // moved.
                if (!boundRelationship.ContainsKey(points[i]))
                {
                    Dictionary<Point3D, double> tempRelationship = new Dictionary<Point3D, double>();
                    foreach (Point3D p in boundRelationship.Keys)
                    {
                        // Inverse-cube weights make the nearest boundary points dominate; for
                        // example distances 1 and 2 give weights 1 and 0.125, so radii 3 and 5
                        // blend to (3 + 0.625) / 1.125 ≈ 3.22.
                        tempRelationship.Add(p, (1 / Math.Pow(p.DistanceTo(points[i]), 3)));
                    }
                    double weightSum = 0;
                    foreach (double weight in tempRelationship.Values)
                    {
                        weightSum += weight;
                    }
                    double weightedRadius = 0.0;
                    foreach (Point3D p in boundRelationship.Keys)
                    {
                        weightedRadius += boundRelationship[p] * (tempRelationship[p]) / weightSum;
                    }
                    // Direction and distance from the twist centre to the inner vertex.
                    Vector3D tmepVec = new Vector3D(twistCenter, points[i]);
                    double toLength = tmepVec.Length;
                    tmepVec.Normalize();

                    // Each component lies in [0, 1), so the jitter direction always falls in the
                    // positive octant before normalising.
                    Vector3D randV = new Vector3D(random.NextDouble(),
                        random.NextDouble(), random.NextDouble());
                    randV.Normalize();

                    // Inset ring points are copied into twistBoundPoints with the same new
                    // position, so the loop handed to CloseArea matches the mesh vertices.
                    if (mapTris.ContainsKey(points[i]))
                    {
                        twistBoundPoints.Add(new Point3D(twistCenter.X, twistCenter.Y, twistCenter.Z)
                        + tmepVec * (toLength + (weightedRadius - toLength) * (0.5))
                        + randV * mDis * 0.05);
                    }

                    // The distance is moved halfway toward the weighted radius, for example from
                    // 2.5 toward 3.22 gives 2.86, plus a jitter of 5% of the mean edge length.
                    points[i] = new Point3D(twistCenter.X, twistCenter.Y, twistCenter.Z) + tmepVec * (toLength + (weightedRadius - toLength) * (0.5))
                        + randV * mDis * 0.05;
                }
            }
            List<ComputableMesh> meshes = new List<ComputableMesh>();
            ComputableMesh finalMesh = new ComputableMesh(new Mesh(points, tris.ToArray()));
            meshes.Add(finalMesh);
            // More than three inset points leave an inner hole, which CloseArea fills with spacing
            // addPtStep.
            if (twistBoundPoints.Count > 3)
            {
                ComputableMesh extendBoundMesh = CloseArea(twistBoundPoints, addPtStep);
                meshes.Add(extendBoundMesh);
            }
            return ComputableMesh.MergeMesh(meshes);
        }
        /// <summary>
        /// 两个牙齿的内部修复 method 1
        /// </summary>
        /// <param name="bf1"></param>
        /// <param name="bf2"></param>
        /// <param name="addPtStep"></param>
        /// <returns></returns>
        private ComputableMesh CreateMidGingivaMesh(BoundInfor bf1, BoundInfor bf2, double addPtStep)
        {
            #region 预处理
            // map1 holds the first tooth's right boundary points with their positions; points the
            // second tooth's left boundary shares with it mark where the two teeth touch.
            Dictionary<Point3D, int> map1 = new Dictionary<Point3D, int>();
            for (int i = 0; i < bf1.RightBounds.Count; i++)
            {
                Point3D pt = bf1.RightBounds[i];
                if (!map1.ContainsKey(pt))
                {
                    map1.Add(pt, i);
                }
            }
            List<int> repeatIdx = new List<int>();
            for (int i = 0; i < bf2.LeftBounds.Count; i++)
            {
                if (map1.ContainsKey(bf2.LeftBounds[i]))
                {
                    repeatIdx.Add(i);
                }
            }
            #endregion
            List<ComputableMesh> meshes = new List<ComputableMesh>();
            ComputableMesh meshTemp = null;
            int rightStartId, rightEndId, leftStartId, leftEndId;
            rightStartId = leftStartId = rightEndId = leftEndId = -1;
            // With no contact the gap is one loop: the whole right boundary, the front mid points,
            // the whole left boundary and the back mid points.
            if (repeatIdx.Count == 0)
            {
                meshTemp = CreateAreaMesh(bf1.RightBounds, bf2.LeftBounds, bf1.RightBounds.Count - 1, 0, 0,
                    bf2.LeftBounds.Count - 1, bf1.FrontMidPoints, bf1.BackMidPoints, addPtStep);
                if (meshTemp != null)
                {
                    meshes.Add(meshTemp);
                }
            }
            else
            {
                // Contacts are handled in left-boundary order; a single contact is both first and
                // last, so both branches below run for it.
                repeatIdx.Sort();
                for (int i = 0; i < repeatIdx.Count; i++)
                {
                    if (i == 0)
                    {
                        rightStartId = bf1.RightBounds.Count - 1;
                        rightEndId = 0;
                        leftStartId = map1[bf2.LeftBounds[repeatIdx[i]]];
                        leftEndId = repeatIdx[i];
                        // Before the first contact: the right boundary from its end down to the
                        // contact, the left boundary from the contact down to its start, and the
                        // back mid points close the loop.
                        meshTemp = CreateAreaMesh(bf1.RightBounds, bf2.LeftBounds,
                            rightStartId, rightEndId, leftStartId, leftEndId, null, bf1.BackMidPoints, addPtStep);
                        if (meshTemp != null)
                        {
                            meshes.Add(meshTemp);
                        }
                    }

                    if (i == repeatIdx.Count - 1)
                    {
                        rightStartId = map1[bf2.LeftBounds[repeatIdx[i]]];
                        rightEndId = repeatIdx[i];
                        // Compares the spans the contacts cover on the right and on the left
                        // boundary; equal spans mean the boundaries run together between the first
                        // and last contact. For example right indices 10 to 7 and left 2 to 5 both
                        // span 3, so nothing is filled.
                        if (leftStartId - rightStartId != rightEndId - leftEndId)
                        {
                            // Unequal spans mean there are open pockets between contacts; the
                            // other overload fills each one.
                            meshes.AddRange(CreateAreaMesh(bf1.RightBounds, bf2.LeftBounds,
                            rightStartId, rightEndId, leftStartId, leftEndId, addPtStep));
                        }

                        leftStartId = 0;
                        leftEndId = bf2.LeftBounds.Count - 1;
                        // After the last contact: the right boundary from the contact down to its
                        // start, the front mid points and the left boundary from its end down to
                        // the contact.
                        meshTemp = CreateAreaMesh(bf1.RightBounds, bf2.LeftBounds, rightStartId, rightEndId, leftStartId,
                            leftEndId, bf1.FrontMidPoints, null, addPtStep);
                        if (meshTemp != null)
                        {
                            meshes.Add(meshTemp);
                        }
                    }

                    // A jump of more than one left index between inner contacts leaves a pocket,
                    // which is filled between the previous and the current contact.
                    if (i != 0 && i != repeatIdx.Count - 1)
                    {
                        if (repeatIdx[i] - repeatIdx[i - 1] > 1)
                        {
                            rightStartId = map1[bf2.LeftBounds[repeatIdx[i - 1]]];
                            rightEndId = repeatIdx[i - 1];
                            if (leftStartId - rightStartId != rightEndId - leftEndId)
                            {
                                meshes.AddRange(CreateAreaMesh(bf1.RightBounds, bf2.LeftBounds,
                                rightStartId, rightEndId, leftStartId, leftEndId, addPtStep));
                            }

                            leftStartId = map1[bf2.LeftBounds[repeatIdx[i]]];
                            leftEndId = repeatIdx[i];
                            meshTemp = CreateAreaMesh(bf1.RightBounds, bf2.LeftBounds,
                                rightStartId, rightEndId, leftStartId, leftEndId, null, null, addPtStep);
                            if (meshTemp != null)
                            {
                                meshes.Add(meshTemp);
                            }
                        }
                    }
                }
            }
            // Null when no loop gave a mesh; the caller skips it.
            if (meshes.Count > 0)
            {
                return ComputableMesh.MergeMesh(meshes);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 牙齿内部自我修复的一个前续步骤，也就是确定点
        /// </summary>
        /// <param name="rightBounds"></param>
        /// <param name="leftBounds"></param>
        /// <param name="lastId1"></param>
        /// <param name="lastId2"></param>
        /// <param name="currId1"></param>
        /// <param name="currId2"></param>
        /// <param name="frontPoints"></param>
        /// <param name="backPoints"></param>
        /// <param name="addPtStep"></param>
        /// <returns></returns>
        private ComputableMesh CreateAreaMesh(List<Point3D> rightBounds,
            List<Point3D> leftBounds, int lastId1, int lastId2, int currId1, int currId2,
            List<Point3D> frontPoints, List<Point3D> backPoints, double addPtStep)
        {
            // Builds one loop from a run of the right boundary walked downward, optional front
            // points, a run of the left boundary walked downward and optional back points, then
            // fills it with CloseArea.
            List<Point3D> pts = new List<Point3D>();
            // An empty run on either boundary gives no loop, and null is returned.
            if (lastId1 < currId1 || lastId2 > currId2)
            {
                return null;
            }
            for (int i = lastId1; i >= currId1; i--)
            {
                pts.Add(rightBounds[i]);
            }
            if (frontPoints != null && frontPoints.Count > 0)
            {
                for (int i = 0; i < frontPoints.Count; i++)
                {
                    pts.Add(frontPoints[i]);
                }
            }
            for (int i = currId2; i >= lastId2; i--)
            {
                pts.Add(leftBounds[i]);
            }
            if (backPoints != null && backPoints.Count > 0)
            {
                for (int i = 0; i < backPoints.Count; i++)
                {
                    pts.Add(backPoints[i]);
                }
            }
            Dictionary<Point3D, int> mapBound = new Dictionary<Point3D, int>();
            foreach (Point3D pt in pts)
            {
                if (!mapBound.ContainsKey(pt))
                {
                    mapBound.Add(pt, mapBound.Count);
                }
            }
            return CloseArea(pts, addPtStep);
        }
        /// <summary>
        /// 牙齿内部自我修复的一个前续步骤，也就是确定点
        /// </summary>
        /// <param name="rightBounds"></param>
        /// <param name="leftBounds"></param>
        /// <param name="lastId1"></param>
        /// <param name="lastId2"></param>
        /// <param name="currId1"></param>
        /// <param name="currId2"></param>
        /// <param name="addPtStep"></param>
        private List<ComputableMesh> CreateAreaMesh(List<Point3D> rightBounds,
            List<Point3D> leftBounds, int lastId1, int lastId2, int currId1, int currId2, double addPtStep)
        {
            #region 确定中间点
            // Between two contacts, the points both boundaries share within the given ranges are
            // found, and every stretch between consecutive shared points that skips right indices
            // becomes its own loop with no mid points.
            Dictionary<Point3D, int> mapPoints1 = new Dictionary<Point3D, int>();
            for (int i = currId2; i <= lastId2; i++)
            {
                Point3D point1 = leftBounds[i];
                if (!mapPoints1.ContainsKey(point1))
                {
                    mapPoints1.Add(point1, i);
                }
            }
            List<int> repeatPts = new List<int>();
            for (int i = lastId1; i <= currId1; i++)
            {
                if (mapPoints1.ContainsKey(rightBounds[i]))
                {
                    repeatPts.Add(i);
                }
            }
            #endregion
            repeatPts.Sort();
            List<ComputableMesh> meshes = new List<ComputableMesh>();
            for (int i = 1; i < repeatPts.Count; i++)
            {
                // Right indices more than one apart leave an opening between the two shared
                // points.
                if (repeatPts[i] - repeatPts[i - 1] > 1)
                {
                    int lastId11 = repeatPts[i];
                    int lastId22 = mapPoints1[rightBounds[repeatPts[i]]];
                    int currId11 = repeatPts[i - 1];
                    int currId22 = mapPoints1[rightBounds[repeatPts[i - 1]]];

                    ComputableMesh meshTemp = CreateAreaMesh(rightBounds, leftBounds, lastId11,
                        lastId22, currId11, currId22, null, null, addPtStep);
                    if (meshTemp != null)
                    {
                        meshes.Add(meshTemp);
                    }
                }
            }
            return meshes;
        }
        /// <summary>
        /// 封闭边界点围成的区域
        /// </summary>
        /// <param name="points"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        private ComputableMesh CloseArea(List<Point3D> points, double step = 0.5)  
        {
            // Fills a closed loop by ear clipping with refinement: at each step the loop vertex
            // with the smallest angle between its neighbours is chosen, a row of points is laid
            // between those neighbours, the vertex is fanned to that row, and the row replaces the
            // vertex and its neighbours in the loop.
            Dictionary<Point3D, int> mapPoints = new Dictionary<Point3D, int>();
            foreach (Point3D pt in points)
            {
                if (!mapPoints.ContainsKey(pt))
                {
                    mapPoints.Add(pt, mapPoints.Count);
                }
            }
            List<Point3D> tempPts = mapPoints.Keys.ToList();
            Dictionary<IndexTriangle, int> tris = new Dictionary<IndexTriangle, int>();
            // Iteration counter; the loop ends after 10001 steps even if the area is not closed.
            int inIndex = 0;
            do
            {
                // Three points left form the last triangle; a repeat or collapsed triangle ends
                // the fill without adding it.
                if (tempPts.Count == 3)
                {
                    IndexTriangle tri = new IndexTriangle(mapPoints[tempPts[0]], mapPoints[tempPts[1]], mapPoints[tempPts[2]]);
                    if (tris.ContainsKey(tri) || tri.V1 == tri.V2 || tri.V1 == tri.V3 || tri.V2 == tri.V3)
                    {
                        break;
                    }
                    tris.Add(tri, 0);
                    break;
                }

                #region 确定当前角度最小的顶点
                // The sharpest corner is filled first, where one triangle fan covers the least
                // area.
                double minAngle = double.MaxValue;
                int findIndex = 0;
                for (int i = 0; i < tempPts.Count; i++)
                {
                    int front = (i == 0 ? tempPts.Count - 1 : i - 1);
                    int back = (i == tempPts.Count - 1 ? 0 : i + 1);
                    Vector3D v1 = new Vector3D(tempPts[i], tempPts[front]);
                    Vector3D v2 = new Vector3D(tempPts[i], tempPts[back]);
                    v1.Normalize();
                    v2.Normalize();
                    double angle = Vector3D.AngleBetween(v1, v2);
                    if (minAngle > angle)
                    {
                        minAngle = angle;
                        findIndex = i;
                    }
                }
                #endregion

                #region 找到角度最小的点对应的迭代点集
                int higherPoint = (findIndex == 0 ? tempPts.Count - 1 : findIndex - 1);
                int lastPoint = (findIndex == tempPts.Count - 1 ? 0 : findIndex + 1);

                // Points from the previous neighbour to the next at roughly step spacing; for
                // example a distance of 1.3 with step 0.5 asks for floor(2.6) + 1 = 3 points.
                List<Point3D> newPoints = GingivaInfor.CreateCurvePoints(tempPts[higherPoint], tempPts[lastPoint],
                    (int)(tempPts[higherPoint].DistanceTo(tempPts[lastPoint]) / step) + 1, null, 0);
                foreach (Point3D ptt in newPoints)
                {
                    if (!mapPoints.ContainsKey(ptt))
                    {
                        mapPoints.Add(ptt, mapPoints.Count);
                    }
                }
                // Fan triangles from the chosen vertex to consecutive row points.
                for (int i = 0; i < newPoints.Count - 1; i++)
                {
                    IndexTriangle tri = new IndexTriangle(mapPoints[tempPts[findIndex]],
                        mapPoints[newPoints[i + 1]], mapPoints[newPoints[i]]);
                    if (!tris.ContainsKey(tri) && tri.V1 != tri.V2 && tri.V1 != tri.V3 && tri.V2 != tri.V3)
                    {
                        tris.Add(tri, 0);
                    }
                }
                // The chosen vertex and both neighbours leave the loop and the new row takes their
                // place, keeping the loop's order.
                List<Point3D> curPoints = new List<Point3D>();
                if (findIndex != 0 && findIndex != tempPts.Count - 1)
                {
                    for (int i = 0; i < findIndex - 1; i++)
                    {
                        curPoints.Add(tempPts[i]);
                    }
                    curPoints.AddRange(newPoints);
                    for (int i = findIndex + 2; i < tempPts.Count; i++)
                    {
                        curPoints.Add(tempPts[i]);
                    }
                }
                else
                {
                    // At index 0 the previous neighbour is the last point, so the kept part runs
                    // from 2 to Count − 2 and the row is appended, running from the old last point
                    // to old index 1.
                    if (findIndex == 0)
                    {
                        for (int i = 2; i < tempPts.Count - 1; i++)
                        {
                            curPoints.Add(tempPts[i]);
                        }
                        curPoints.AddRange(newPoints);
                    }
                    else
                    {
                        // At the last index the next neighbour is point 0, so the kept part runs
                        // from 1 to Count − 3 before the row.
                        for (int i = 1; i < tempPts.Count - 2; i++)
                        {
                            curPoints.Add(tempPts[i]);
                        }
                        curPoints.AddRange(newPoints);
                    }
                }
                tempPts = curPoints;
                inIndex++;
                #endregion
            }
            while (inIndex <= 10000);
            // Vertices in index order, as added to mapPoints.
            return new ComputableMesh(mapPoints.Keys.ToList(), tris.Keys.ToList());
        }
        /// <summary>
        /// 创建牙龈封底
        /// </summary>
        /// <param name="upGingivaPoints"></param>
        /// <returns></returns>
        private ComputableMesh CreateCapGingivaMesh(List<List<Point3D>> upGingivaPoints)
        {
            // 记录和获得同一个前/后端
            Dictionary<Point3D, Point3D> sameFrontOrBack = new Dictionary<Point3D, Point3D>();
            // Maps each column's top point to its base point, so a tooth loop on the top edge can
            // be carried straight down to the base.
            for (int i = 0; i < upGingivaPoints.Count; i++)
            {
                for (int j = 0; j < upGingivaPoints[i].Count; j++)
                {
                    if (!sameFrontOrBack.ContainsKey(upGingivaPoints[i][0]))
                    {
                        sameFrontOrBack.Add(upGingivaPoints[i][0], upGingivaPoints[i][upGingivaPoints[i].Count - 1]);
                    }
                }
            }
            List<ComputableMesh> meshes = new List<ComputableMesh>();
            // 通过牙齿自己的点
            for (int i = 0; i < gingivaInfor.BoundInfors.Count; i++)
            {
                // The shared helper returns the tooth's boundary loop; loops of two points or
                // fewer are skipped.
                List<Point3D> pointsCount = gingivaInfor.GetToothBounds(gingivaInfor.BoundInfors[i], false);    // 获得数量
                if (pointsCount.Count > 2)
                {
                    for (int j = 0; j < pointsCount.Count; j++)
                    {
                        if (sameFrontOrBack.ContainsKey(pointsCount[j]))
                        {
                            // Points on the top edge move to their column's base point; any other
                            // point is dropped straight onto the base plane.
                            pointsCount[j] = sameFrontOrBack[pointsCount[j]];
                        }
                        else
                        {
                            pointsCount[j] = bottomPlane.PointAt(bottomPlane.Project(pointsCount[j]));
                        }
                    }

                    meshes.Add(CloseBoundByCenter(pointsCount));
                }
            }
            // 通过牙齿相互链接的点
            for (int i = 0; i < gingivaInfor.BoundInfors.Count - 1; i++)
            {
                // The same for each gap between neighbouring teeth, so the cap covers teeth and
                // gaps alike.
                List<Point3D> pointsCount = gingivaInfor.GetMidBounds(gingivaInfor.BoundInfors[i], gingivaInfor.BoundInfors[i + 1], false);
                if (pointsCount.Count > 2)
                {
                    for (int j = 0; j < pointsCount.Count; j++)
                    {
                        if (sameFrontOrBack.ContainsKey(pointsCount[j]))
                        {
                            pointsCount[j] = sameFrontOrBack[pointsCount[j]];
                        }
                        else
                        {
                            pointsCount[j] = bottomPlane.PointAt(bottomPlane.Project(pointsCount[j]));
                        }
                    }

                    meshes.Add(CloseBoundByCenter(pointsCount));
                }
            }
            return ComputableMesh.MergeMesh(meshes);
        }
        /// <summary>
        /// 中心封闭
        /// </summary>
        /// <param name="bounds"></param>
        /// <returns></returns>
        private ComputableMesh CloseBoundByCenter(List<Point3D> bounds)
        {
            // Fans a loop to its centroid: the centroid is appended as the last vertex and each
            // loop edge becomes one triangle, the last wrapping to the first; for example 4 loop
            // points give 4 triangles around vertex 4.
            Point3D center = new Point3D();
            for (int i = 0; i < bounds.Count; i++)
            {
                center += bounds[i];
            }
            center /= bounds.Count;
            List<Point3D> points = new List<Point3D>();
            points.AddRange(bounds);
            points.Add(center);
            List<IndexTriangle> tris = new List<IndexTriangle>();
            for (int i = 0; i < bounds.Count; i++)
            {
                if (i == bounds.Count - 1)
                {
                    tris.Add(new IndexTriangle(points.Count - 1, 0, i));
                }
                else
                {
                    tris.Add(new IndexTriangle(points.Count - 1, i + 1, i));
                }
            }
            return new ComputableMesh(points, tris);
        }
        /// <summary>
        /// 光滑化Mesh
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="mapBound"></param>
        /// <param name="time"></param>
        /// <param name="alpha"></param>
        /// <param name="n"></param>
        private void SmoothMesh(ref ComputableMesh mesh, Dictionary<Point3D, int> mapBound, int time, double alpha, int n)
        {
            // Laplacian smoothing: each pass replaces every free vertex by a blend of itself and
            // the average of its n-ring neighbours. Vertices are updated in place, so later
            // vertices in the same pass already see moved neighbours.
            for (int t = 0; t < time; t++)
            {
                for (int i = 0; i < mesh.Vertices.Length; i++)
                {
                    // Rim vertices listed in mapBound are replaced by a copy at the same position
                    // and colour, so they do not move.
                    if (mapBound != null && mapBound.ContainsKey(mesh.Vertices[i]))
                    {
                        mesh.Vertices[i] = (mesh.Vertices[i] as PointRGB).Clone() as PointRGB;
                    }
                    else
                    {
                        List<int> indexs = ComputableMesh.NeighbourhoodPoints(i, n, mesh);
                        Point3D neibouPt = new Point3D();
                        foreach (int index in indexs)
                        {
                            neibouPt += mesh.Vertices[index];
                        }
                        // The neighbour sum is normalised by the number of neighbours summed.
                        // alpha then blends it with the old position: alpha = 1 keeps the
                        // vertex, alpha = 0 moves it fully to the neighbour average.
                        neibouPt /= indexs.Count;
                        // For example with alpha 0.3, a vertex at (0,0,0) whose neighbour average
                        // is (1,0,0) moves to (0.7,0,0).
                        neibouPt = neibouPt * (1 - alpha) + mesh.Vertices[i] * alpha;
                        // Vertices are expected to be coloured points; the colour of each moved
                        // vertex is carried over.
                        mesh.Vertices[i] = new PointRGB(neibouPt.X, neibouPt.Y, neibouPt.Z,
                            (mesh.Vertices[i] as PointRGB).R, (mesh.Vertices[i] as PointRGB).G, (mesh.Vertices[i] as PointRGB).B);
                    }
                }
            }
        }
        /// <summary>
        /// 刷新Mesh上边界组的索引映射
        /// </summary>
        /// <param name="upGingivaPoints"></param>
        /// <param name="mapBound"></param>
        /// <param name="mapChangePoints"></param>
        private void ChangePoints(List<List<Point3D>> upGingivaPoints, Dictionary<Point3D, int> mapBound,
            ref Dictionary<Point3D, int> mapChangePoints)
        {
            // With no map yet, the tooth mid points and every column point become keys, each set
            // to the index of the mesh vertex equal to it; keys with no match keep 0.
            if (mapChangePoints == null || mapChangePoints.Count == 0)
            {
                mapChangePoints = new Dictionary<Point3D, int>();
                foreach (BoundInfor item in gingivaInfor.BoundInfors)
                {
                    if (item.FrontMidPoints != null)
                    {
                        foreach (Point3D point in item.FrontMidPoints)
                        {
                            if (!mapChangePoints.ContainsKey(point))
                            {
                                mapChangePoints.Add(point, 0);
                            }
                        }
                    }
                    if (item.BackMidPoints != null)
                    {
                        foreach (Point3D point in item.BackMidPoints)
                        {
                            if (!mapChangePoints.ContainsKey(point))
                            {
                                mapChangePoints.Add(point, 0);
                            }
                        }
                    }
                }
                for (int i = 0; i < upGingivaPoints.Count; i++)
                {
                    foreach (Point3D point in upGingivaPoints[i])
                    {
                        if (!mapChangePoints.ContainsKey(point))
                        {
                            mapChangePoints.Add(point, 0);
                        }
                    }
                }
                // A point that occurs more than once in the mesh keeps the index of its last
                // occurrence.
                for (int i = 0; i < gingivaMesh.Vertices.Length; i++)
                {
                    if (mapChangePoints.ContainsKey(gingivaMesh.Vertices[i]))
                    {
                        mapChangePoints[gingivaMesh.Vertices[i]] = i;
                    }
                }
            }
            else
            {
                // With a map, each column point not in mapBound is replaced by the mesh vertex at
                // its stored index; keys stay the old points, so the map must be rebuilt from
                // empty before it can follow points through a second move.
                for (int i = 0; i < upGingivaPoints.Count; i++)
                {
                    for (int j = 0; j < upGingivaPoints[i].Count; j++)
                    {
                        if ((mapBound == null) || (!mapBound.ContainsKey(upGingivaPoints[i][j])))
                        {
                            if (mapChangePoints.ContainsKey(upGingivaPoints[i][j]))
                            {
                                upGingivaPoints[i][j] = gingivaMesh.Vertices[mapChangePoints[upGingivaPoints[i][j]]];
                            }
                        }
                    }
                }
                foreach (BoundInfor item in gingivaInfor.BoundInfors)
                {
                    if (item.FrontMidPoints != null)
                    {
                        // The first and last mid points of each gap are left alone; only the inner
                        // ones take the moved positions, and the BoundInfor lists in gingivaInfor
                        // are changed in place.
                        for (int i = 1; i < item.FrontMidPoints.Count - 1; i++)
                        {
                            if (mapChangePoints.ContainsKey(item.FrontMidPoints[i]))
                            {
                                item.FrontMidPoints[i] = gingivaMesh.Vertices[mapChangePoints[item.FrontMidPoints[i]]];
                            }
                        }
                    }
                    if (item.BackMidPoints != null)
                    {
                        for (int i = 1; i < item.BackMidPoints.Count - 1; i++)
                        {
                            if (mapChangePoints.ContainsKey(item.BackMidPoints[i]))
                            {
                                item.BackMidPoints[i] = gingivaMesh.Vertices[mapChangePoints[item.BackMidPoints[i]]];
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        ///  获得牙龈Mesh的上/下边界点集
        /// </summary>
        /// <param name="upGingivaPoints"></param>
        private void GetGingivaFeaturePts(List<List<Point3D>> upGingivaPoints)
        {
            #region 上部的特征点
            // Top edge: the first point of each column, each kept once, mapped to its vertex index
            // in the current mesh; a point not found stays -1.
            Dictionary<Point3D, int> mapUp = new Dictionary<Point3D, int>();
            for (int i = 0; i < upGingivaPoints.Count; i++)
            {
                if (!mapUp.ContainsKey(upGingivaPoints[i][0]))
                {
                    mapUp.Add(upGingivaPoints[i][0], -1);
                }
            }
            for (int i = 0; i < gingivaMesh.Vertices.Length; i++)
            {
                if (mapUp.ContainsKey(gingivaMesh.Vertices[i]))
                {
                    mapUp[gingivaMesh.Vertices[i]] = i;
                }
            }
            gingivaLinePts = mapUp.Values.ToList();
            #endregion
            #region 下部的特征点
            // countLow counts the front side of the base rim: each tooth's front boundary points
            // plus the inner points of each front gap (mid points minus their two ends). For
            // example three teeth with 6 front points each and two gaps with 4 mid points give 18
            // + 2 + 2 = 22.
            int countLow = 0;
            for (int i = 0; i < gingivaInfor.BoundInfors.Count; i++)
            {
                BoundInfor info = gingivaInfor.BoundInfors[i];
                if (info.FrontBounds != null)
                {
                    countLow += info.FrontBounds.Count;
                }
                if (info.FrontMidPoints != null)
                {
                    countLow += info.FrontMidPoints.Count - 2;
                }
            }
            Dictionary<Point3D, int> mapDown = new Dictionary<Point3D, int>();
            // Base rim: the last point of each column, in column order, so the front outline comes
            // first and the reversed back outline after it.
            for (int i = 0; i < upGingivaPoints.Count; i++)
            {
                if (!mapDown.ContainsKey(upGingivaPoints[i][upGingivaPoints[i].Count - 1]))
                {
                    mapDown.Add(upGingivaPoints[i][upGingivaPoints[i].Count - 1], -1);
                }
            }
            for (int i = 0; i < gingivaMesh.Vertices.Length; i++)
            {
                if (mapDown.ContainsKey(gingivaMesh.Vertices[i]))
                {
                    mapDown[gingivaMesh.Vertices[i]] = i;
                }
            }

            List<int> valuesDown = mapDown.Values.ToList();
            bottomInnerPts = new List<int>();
            // The first countLow base vertices form the inner list and the rest the outer list.
            for (int i = 0; i < countLow; i++)
            {
                bottomInnerPts.Add(valuesDown[i]);
            }
            bottomOuterPts = new List<int>();
            for (int i = countLow; i < valuesDown.Count; i++)
            {
                bottomOuterPts.Add(valuesDown[i]);
            }
            #endregion
        }
        /// <summary>
        /// 切去Mesh两端凸起的部分
        /// </summary>
        private void CutBothGingivaEnd()
        {
            // Flattens the arch's two ends: a cutting plane is placed just behind the two end
            // teeth, and every wall vertex behind it is projected onto it, keeping its colour.
            Point3D tooth1Origin = gingivaInfor.BoundInfors[0].Axis.O;
            Point3D toothNOrigin = gingivaInfor.BoundInfors[gingivaInfor.BoundInfors.Count - 1].Axis.O;
            Point3D toothMidOrigin = gingivaInfor.BoundInfors[gingivaInfor.BoundInfors.Count / 2].Axis.O;
            Vector3D oneNVec = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(tooth1Origin)),
                bottomPlane.PointAt(bottomPlane.Project(toothNOrigin)));
            Vector3D noCenterVec = new Vector3D(bottomPlane.PointAt(bottomPlane.Project((tooth1Origin + toothNOrigin) / 2.0)),
                bottomPlane.PointAt(bottomPlane.Project(toothMidOrigin)));
            oneNVec.Normalize();
            noCenterVec.Normalize();
            // The cut normal is built from the base plane's x axis and normal, then turned toward
            // the middle tooth as seen from the midpoint between the two end teeth.
            Vector3D posYDir = bottomPlane.AxisX;
            posYDir = (Vector3D.Dot(posYDir, bottomPlane.AxisX) < 0) ? -1.0 * posYDir : posYDir;
            Vector3D cutVec = Vector3D.Cross(posYDir, bottomPlane.AxisZ);
            cutVec.Normalize();
            cutVec = (Vector3D.Dot(cutVec, noCenterVec) < 0) ? -1.0 * cutVec : cutVec;
            // The plane passes under the midpoint between the first and last tooth origins.
            Plane cutPlane = new Plane(bottomPlane.PointAt(bottomPlane.Project((tooth1Origin + toothNOrigin) / 2.0)), cutVec);
            double minDis = double.MaxValue;
            // minDis is the smallest signed distance of any vertex of the first or last tooth mesh
            // to the plane, that is the point of those teeth furthest behind it.
            for (int i = 0; i < gingivaInfor.BoundInfors[0].Mesh.Vertices.Length; i++)
            {
                double tmep = gingivaInfor.BoundInfors[0].Mesh.Vertices[i].DistanceTo(cutPlane);
                if (tmep < minDis)
                {
                    minDis = tmep;
                }
            }
            for (int i = 0; i < gingivaInfor.BoundInfors[gingivaInfor.BoundInfors.Count - 1].Mesh.Vertices.Length; i++)
            {
                double tmep = gingivaInfor.BoundInfors[gingivaInfor.BoundInfors.Count - 1].Mesh.Vertices[i].DistanceTo(cutPlane);
                if (tmep < minDis)
                {
                    minDis = tmep;
                }
            }
            Transformation translation = new Transformation();
            // The plane is moved to one unit behind that point; for example if the rearmost
            // end-tooth vertex lies at −2.5, the plane moves by −3.5.
            translation.Translation(cutPlane.AxisZ * (minDis - 1.0));
            cutPlane.TransformBy(translation);
            // 两个端点
            Plane endTime = new Plane(bottomPlane.PointAt(bottomPlane.Project((tooth1Origin + toothNOrigin) / 2.0)), posYDir);
            Point3D hiddenPoints = new Point3D();
            Point3D renderedPoin = new Point3D();
            int countS = 0;
            int countR = 0;
            for (int i = 0; i < gingivaMesh.Vertices.Length; i++)
            {
                // Only vertices behind the moved plane are changed; everything in front of it
                // keeps its position.
                if (gingivaMesh.Vertices[i].DistanceTo(cutPlane) < 0)
                {
                    if (gingivaMesh.Vertices[i].DistanceTo(endTime) < 0)
                    {
                        countS++;
                        hiddenPoints += gingivaMesh.Vertices[i];
                    }
                    else
                    {
                        countR++;
                        renderedPoin += gingivaMesh.Vertices[i];
                    }
                    // 投影到切面上并保留颜色
                    Point3D projPoint = cutPlane.PointAt(cutPlane.Project(gingivaMesh.Vertices[i]));
                    // The projected vertex replaces the old one with the same colour, so the ends
                    // become flat faces.
                    gingivaMesh.Vertices[i] = new PointRGB(projPoint.X, projPoint.Y, projPoint.Z,
                        (gingivaMesh.Vertices[i] as PointRGB).R, (gingivaMesh.Vertices[i] as PointRGB).G, (gingivaMesh.Vertices[i] as PointRGB).B); 
                }
            }
            hiddenPoints = cutPlane.PointAt(cutPlane.Project(hiddenPoints / (double)countS));
            renderedPoin = cutPlane.PointAt(cutPlane.Project(renderedPoin / (double)countR));
        }
        /// <summary>
        /// 刷新底面
        /// </summary>
        private void RefreshBottom()
        {
            // Starts again from the plane GingivaInfor derived, then keeps its axes but moves its
            // origin to the centre of the mesh's footprint on it.
            bottomPlane = (Plane)gingivaInfor.BottomPlane.Clone();
            List<double> xDires = new List<double>();
            List<double> yDires = new List<double>();
            for (int i = 0; i < gingivaMesh.Vertices.Length; i++)
            {
                Point2D p2 = bottomPlane.Project(gingivaMesh.Vertices[i]);
                // Coordinates that project to NaN are left out of the extent.
                if (!double.IsNaN(p2.X))
                {
                    xDires.Add(p2.X);
                }
                if (!double.IsNaN(p2.Y))
                {
                    yDires.Add(p2.Y);
                }
            }
            // Centre of the bounding box in plane coordinates; for example x from −30 to 34 and y
            // from −5 to 45 gives (2, 20).
            Point2D shiftPt = new Point2D((xDires.Max() + xDires.Min()) / 2.0, (yDires.Max() + yDires.Min()) / 2.0);
            bottomPlane = new Plane(bottomPlane.PointAt(shiftPt), bottomPlane.AxisX, bottomPlane.AxisY); 
        }
        /// <summary>
        /// 统一牙龈两侧的长度
        /// </summary>
        /// <param name="points"></param>
        /// <param name="extend"></param>
        /// <returns></returns>
        private List<Point3D> ScalePoints(List<Point3D> points, double extend)
        {
            // Offsets each point by extend along the in-plane normal of a curve through the
            // flattened points; the first direction is compared with the first tooth's negated y
            // axis and each later one with the direction before it, so all offsets fall on one
            // side.
            Vector3D prevDir = new Vector3D(bottomPlane.Origin, bottomPlane.PointAt(bottomPlane.Project(bottomPlane.Origin - gingivaInfor.BoundInfors[0].Axis.yAxis)));
            prevDir.Normalize();
            List<Point3D> tempProjBounds = new List<Point3D>();
            for (int i = 0; i < points.Count; i++)
            {
                tempProjBounds.Add(bottomPlane.PointAt(bottomPlane.Project(points[i])));
            }
            List<Point3D> transBounds = new List<Point3D>();
            Curve curve = new Curve(2, tempProjBounds);
            for (int i = 0; i < tempProjBounds.Count; i++)
            {
                double para;
                // The normal at each point is flattened into the base plane; only the points used
                // to build the curve are flattened, while the offset is applied to the original
                // point.
                curve.ClosestPointTo(tempProjBounds[i], out para);
                Vector3D nextDire = curve.NormalAt(para);
                nextDire = new Vector3D(bottomPlane.Origin, bottomPlane.PointAt(bottomPlane.Project(bottomPlane.Origin + nextDire)));
                // 向前
                nextDire = (Vector3D.Dot(nextDire, prevDir) < 0) ? -1.0 * nextDire : nextDire;
                // 长度归一化
                nextDire.Normalize();
                // 返回  排序点列表
                transBounds.Add(points[i] + nextDire * extend);
                // Carrying the last direction forward keeps neighbouring offsets from flipping
                // sides.
                prevDir = nextDire;
            }
            return transBounds;
        }
       
        #region 多出的三角片边缘链接
        /// <summary>
        /// 创建牙龈Mesh的上边缘链接
        /// </summary>
        /// <param name="upGingivaPoints"></param>
        /// <param name="thickness"></param>
        /// <param name="gingiveLineNeighborNum"></param>
        /// <param name="mapDeleTris"></param>
        /// <returns></returns>
        private ComputableMesh CreateGingivaLineMesh(List<List<Point3D>> upGingivaPoints, double thickness,
            int gingiveLineNeighborNum, out Dictionary<IndexTriangle, int> mapDeleTris)
        {
            // Rows gingiveLineNeighborNum and gingiveLineNeighborNum + 1 of the columns are the
            // two edges of the band to be thickened; each dictionary maps a row point to its
            // column index, which is used below as its position in the offset list.
            Dictionary<Point3D, int> left = new Dictionary<Point3D, int>();
            Dictionary<Point3D, int> right = new Dictionary<Point3D, int>();
            for (int i = 0; i < upGingivaPoints.Count; i++)
            {
                if (!left.ContainsKey(upGingivaPoints[i][gingiveLineNeighborNum]))
                {
                    left.Add(upGingivaPoints[i][gingiveLineNeighborNum], i);
                }
                if (!right.ContainsKey(upGingivaPoints[i][gingiveLineNeighborNum + 1]))
                {
                    right.Add(upGingivaPoints[i][gingiveLineNeighborNum + 1], i);
                }
            }
            Dictionary<int, int> mapLeft = new Dictionary<int, int>();
            Dictionary<int, int> mapRight = new Dictionary<int, int>();
            // mapLeft and mapRight collect the mesh vertices lying on the two rows.
            for (int i = 0; i < gingivaMesh.Vertices.Length; i++)
            {
                if (left.ContainsKey(gingivaMesh.Vertices[i]))
                {
                    mapLeft.Add(i, 0);
                }
                if (right.ContainsKey(gingivaMesh.Vertices[i]))
                {
                    mapRight.Add(i, 0);
                }
            }
            // Both rows are offset by thickness along their in-plane curve normals, in the same
            // key order, so entry k of each offset list belongs to column k as long as each column
            // gives a distinct point.
            List<Point3D> leftPts = ScalePoints(left.Keys.ToList(), thickness);
            List<Point3D> rightPts = ScalePoints(right.Keys.ToList(), thickness);
            Dictionary<Point3D, int> mapPoints = new Dictionary<Point3D, int>();
            foreach (Point3D pp1 in left.Keys)
            {
                if (!mapPoints.ContainsKey(pp1))
                {
                    mapPoints.Add(pp1, mapPoints.Count);
                }
            }
            foreach (Point3D pp2 in right.Keys)
            {
                if (!mapPoints.ContainsKey(pp2))
                {
                    mapPoints.Add(pp2, mapPoints.Count);
                }
            }
            foreach (Point3D pp3 in leftPts)
            {
                if (!mapPoints.ContainsKey(pp3))
                {
                    mapPoints.Add(pp3, mapPoints.Count);
                }
            }
            foreach (Point3D pp4 in rightPts)
            {
                if (!mapPoints.ContainsKey(pp4))
                {
                    mapPoints.Add(pp4, mapPoints.Count);
                }
            }
            mapDeleTris = new Dictionary<IndexTriangle, int>();
            Dictionary<IndexTriangle, int> mapTris = new Dictionary<IndexTriangle, int>();
            // A wall triangle touching both rows lies in the band; it is marked for removal and
            // copied with each corner moved to its offset point, which needs every corner to lie
            // on one of the two rows.
            foreach (IndexTriangle tri in gingivaMesh.Triangles)
            {
                if (mapLeft.ContainsKey(tri.V1) || mapLeft.ContainsKey(tri.V2) || mapLeft.ContainsKey(tri.V3))
                {
                    if (mapRight.ContainsKey(tri.V1) || mapRight.ContainsKey(tri.V2) || mapRight.ContainsKey(tri.V3))
                    {
                        mapDeleTris.Add(tri, 0);
                        int p1 = (left.ContainsKey(gingivaMesh.Vertices[tri.V1]) ?
                            mapPoints[leftPts[left[gingivaMesh.Vertices[tri.V1]]]] : mapPoints[rightPts[right[gingivaMesh.Vertices[tri.V1]]]]);
                        int p2 = (left.ContainsKey(gingivaMesh.Vertices[tri.V2]) ?
                            mapPoints[leftPts[left[gingivaMesh.Vertices[tri.V2]]]] : mapPoints[rightPts[right[gingivaMesh.Vertices[tri.V2]]]]);
                        int p3 = (left.ContainsKey(gingivaMesh.Vertices[tri.V3]) ?
                            mapPoints[leftPts[left[gingivaMesh.Vertices[tri.V3]]]] : mapPoints[rightPts[right[gingivaMesh.Vertices[tri.V3]]]]);
                        IndexTriangle tri1 = new IndexTriangle(p1, p2, p3);
                        if (tri1.V1 != tri1.V2 && tri1.V1 != tri1.V3 && tri1.V2 != tri1.V3 && (!mapTris.ContainsKey(tri1)))
                        {
                            mapTris.Add(tri1, 0);
                        }
                    }
                }
            }

            // Side walls: for each row, every mesh edge joining two row vertices gets two
            // triangles linking it to its offset copy, so the raised band is closed on both sides.
            for (int i = 0; i < 2; i++)
            {
                Dictionary<int, int> mapValue = (i == 0 ? mapLeft : mapRight);
                Dictionary<Point3D, int> mapPnt = (i == 0 ? left : right);
                List<Point3D> newPts = (i == 0 ? leftPts : rightPts);
                int sideSign = (i == 0 ? 1 : -1);

                Dictionary<int, int> tempmap = new Dictionary<int, int>();
                foreach (int nowIndex in mapValue.Keys)
                {
                    // Marking the current vertex before its neighbours stops the same edge being
                    // walled twice from its other end.
                    tempmap.Add(nowIndex, 0);
                    int indexNewPts = mapPnt[gingivaMesh.Vertices[nowIndex]];
                    foreach (int neiId in gingivaMesh.p2Points[nowIndex])
                    {
                        if (mapValue.ContainsKey(neiId) && !tempmap.ContainsKey(neiId))
                        {
                            int indexNewPts2 = mapPnt[gingivaMesh.Vertices[neiId]];
                            Vector3D accumulation = Vector3D.Cross(new Vector3D(gingivaMesh.Vertices[nowIndex],
                                gingivaMesh.Vertices[neiId]), new Vector3D(gingivaMesh.Vertices[nowIndex], newPts[indexNewPts]));
                            IndexTriangle tri1 = null;
                            IndexTriangle tri2 = null;
                            // The winding depends on which side of the edge the offset point lies,
                            // measured against the base normal. sideSign reverses the test for the
                            // second row so both side walls face outward.
                            if (Vector3D.Dot(accumulation, bottomPlane.AxisZ) * sideSign > 0)
                            {
                                tri1 = new IndexTriangle(mapPoints[gingivaMesh.Vertices[neiId]], mapPoints[newPts[indexNewPts]], mapPoints[gingivaMesh.Vertices[nowIndex]]);
                                tri2 = new IndexTriangle(mapPoints[newPts[indexNewPts]], mapPoints[gingivaMesh.Vertices[neiId]], mapPoints[newPts[indexNewPts2]]);
                            }
                            else
                            {
                                tri1 = new IndexTriangle(mapPoints[newPts[indexNewPts]], mapPoints[gingivaMesh.Vertices[neiId]], mapPoints[gingivaMesh.Vertices[nowIndex]]);
                                tri2 = new IndexTriangle(mapPoints[gingivaMesh.Vertices[neiId]], mapPoints[newPts[indexNewPts]], mapPoints[newPts[indexNewPts2]]);
                            }
                            if (tri1 != null && (!mapTris.ContainsKey(tri1)))
                            {
                                mapTris.Add(tri1, 0);
                            }
                            if (tri2 != null && (!mapTris.ContainsKey(tri2)))
                            {
                                mapTris.Add(tri2, 0);
                            }
                        }
                    }
                }
            }
            return new ComputableMesh(mapPoints.Keys.ToList(), mapTris.Keys.ToList());
        }
        #endregion
        /// <summary>
        /// 缩放牙齿网格
        /// </summary>
        /// <param name="extend"></param>
        /// <param name="bound"></param>
        /// <returns></returns>
        private List<ComputableMesh> ScaleMeshes(double extend, out List<List<Point3D>> bound)
        {
            // Makes a resized copy of each tooth mesh: its height is halved about its lowest
            // level, and then every vertex reachable from the boundary is scaled about a centre
            // point between the tooth's front and back points.
            bound = new List<List<Point3D>>();
            List<ComputableMesh> meshes = new List<ComputableMesh>();
            for (int i = 0; i < gingivaInfor.BoundInfors.Count; i++)
            {
                BoundInfor bd = gingivaInfor.BoundInfors[i];
                List<int> boundIndexs = bd.BoundIdex;
                Point3D front = bd.FrontPt;
                Point3D back = bd.BackPt;
                Point3D frontRightMid = (front + back) / 2.0;
                double distance = double.MaxValue;
                // distance is the lowest height of any boundary point above the base plane; the
                // centre point is set to that height above its own projection.
                for (int j = 0; j < bd.Bounds.Count; j++)
                {
                    double tempDis = bottomPlane.DistanceTo(bd.Bounds[j]);
                    if (tempDis < distance)
                    {
                        distance = tempDis;
                    }
                }
                Vector3D v1 = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(frontRightMid)), frontRightMid);
                v1.Normalize();
                frontRightMid = bottomPlane.PointAt(bottomPlane.Project(frontRightMid)) + distance * v1;

                Vector3D v2 = new Vector3D(bottomPlane.PointAt(bottomPlane.Project(front)), bottomPlane.PointAt(bottomPlane.Project(frontRightMid)));
                Vector3D v3 = new Vector3D(front, frontRightMid);
                v2.Normalize();
                v3.Normalize();

                double angle = Vector3D.AngleBetween(v2, v3);
                // The requested offset is lengthened by the slant between the horizontal and the
                // line from the front point to the centre, so that it acts along the horizontal;
                // for example extend −0.5 at a slant of 0 stays −0.5.
                double dd = extend / Math.Cos(angle);
                ComputableMesh tempMesh = bd.Mesh.Clone();
                // Heights over the tooth's lowest level along its z axis are halved before
                // scaling.
                ExtendTooth(ref tempMesh, bd.Axis.O, bd.Axis.zAxis, 0.5);

                Dictionary<int, int> mapIndex = new Dictionary<int, int>();
                List<int> indexes = bd.BoundIdex;
                foreach (int index in indexes)
                {
                    if (!mapIndex.ContainsKey(index))
                    {
                        mapIndex.Add(index, 0);
                    }
                }
                double leftDis = frontRightMid.DistanceTo(front);
                double allDis = leftDis + dd;
                // A non-positive target length becomes 0.01, which nearly collapses the tooth onto
                // its centre.
                allDis = (allDis <= 0 ? 0.01 : allDis);

                // Breadth-first over neighbour vertices starting from the boundary; each vertex is
                // visited once.
                while (indexes.Count > 0)
                {
                    List<int> tempChange = new List<int>();
                    foreach (int index in indexes)
                    {
                        Vector3D vec1 = new Vector3D(frontRightMid, tempMesh.Vertices[index]);
                        vec1.Normalize();
                        double tDis = frontRightMid.DistanceTo(tempMesh.Vertices[index]);
                        // The ratio allDis/leftDis stays the same after each update, so every
                        // vertex is scaled by one factor about the centre; for example leftDis 5
                        // and dd −0.5 give 0.9, moving a vertex 6 away to 5.4.
                        tempMesh.Vertices[index] = frontRightMid + vec1 * tDis * allDis / leftDis;
                        allDis = tDis * allDis / leftDis;
                        leftDis = tDis;
                        // 获得下一个顶点组
                        foreach (int nextindex in tempMesh.p2Points[index])
                        {
                            if (!mapIndex.ContainsKey(nextindex))
                            {
                                mapIndex.Add(nextindex, 0);
                                tempChange.Add(nextindex);
                            }
                        }
                    }
                    indexes = tempChange;
                }

                // Boundary points are read after scaling, at the tooth's boundary indices, so they
                // match the new mesh.
                List<Point3D> bd1 = new List<Point3D>();
                for (int j = 0; j < boundIndexs.Count; j++)
                {
                    bd1.Add(tempMesh.Vertices[boundIndexs[j]]);
                }
                meshes.Add(tempMesh);
                bound.Add(bd1);
            }
            return meshes;
        }
        /// <summary>
        /// 缩放牙齿网格  method 1
        /// </summary>
        /// <param name="extend"></param>
        /// <param name="bound"></param>
        /// <returns></returns>
        private List<ComputableMesh> ScaleMeshes1(double extend, out List<List<Point3D>> bound)
        {
            // Each tooth copy is stretched about its own axis origin along z, y and x in turn, the
            // last two about planes through the origin itself; boundary points are read
            // afterwards.
            bound = new List<List<Point3D>>();
            List<ComputableMesh> meshes = new List<ComputableMesh>();
            for (int i = 0; i < gingivaInfor.BoundInfors.Count; i++)
            {
                BoundInfor bd = gingivaInfor.BoundInfors[i];
                List<int> boundIndexs = bd.BoundIdex;
                ComputableMesh tempMesh = bd.Mesh.Clone();
                ExtendTooth(ref tempMesh, bd.Axis.O, bd.Axis.zAxis, 0.5);
                ExtendTooth(ref tempMesh, bd.Axis.O, bd.Axis.yAxis, extend, 0);
                ExtendTooth(ref tempMesh, bd.Axis.O, bd.Axis.xAxis, extend, 0);

                List<Point3D> bd1 = new List<Point3D>();
                for (int j = 0; j < boundIndexs.Count; j++)
                {
                    bd1.Add(tempMesh.Vertices[boundIndexs[j]]);
                }
                meshes.Add(tempMesh);
                bound.Add(bd1);
            }
            return meshes;
        }
        /// <summary>
        /// 加厚牙齿Mesh一定值
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="point"></param>
        /// <param name="vec"></param>
        /// <param name="value"></param>
        /// <param name="mode"></param>
        private void ExtendTooth(ref ComputableMesh mesh, Point3D point, Vector3D vec, double value, int mode = 1)
        {
            // A value of zero or less leaves the mesh unchanged.
            if (value <= 0)
            {
                return;
            }
            Plane projPlane = new Plane(point, vec);
            // Mode 1 moves the plane along its normal to the vertex with the smallest signed
            // distance, so scaling is measured from the mesh's lowest level; mode 0 keeps the
            // plane through the given point.
            if (mode == 1)
            {
                double minDis = double.MaxValue;
                for (int i = 0; i < mesh.Vertices.Length; i++)
                {
                    if (mesh.Vertices[i].DistanceTo(projPlane) < minDis)
                    {
                        minDis = mesh.Vertices[i].DistanceTo(projPlane);
                    }
                }
                projPlane.Translate(projPlane.AxisZ * minDis);
            }
            for (int i = 0; i < mesh.Vertices.Length; i++)
            {
                Vector3D vecTemp = new Vector3D(projPlane.PointAt(projPlane.Project(mesh.Vertices[i])), mesh.Vertices[i]);
                double lengt = vecTemp.Length;
                vecTemp.Normalize();
                // Each vertex's offset from the plane is scaled by value; for example with 0.5 a
                // vertex 4 above the plane ends 2 above.
                mesh.Vertices[i] = projPlane.PointAt(projPlane.Project(mesh.Vertices[i])) + vecTemp * value * lengt;
            }
        }
        /// <summary>
        /// 创建牙龈的封底网格
        /// </summary>
        /// <param name="pts1"></param>
        /// <param name="pts2"></param>
        /// <returns></returns>
        private ComputableMesh CreateCapGingivaMesh(List<Point3D> pts1, List<Point3D> pts2)
        {
            // Joins two point rings with a triangle strip; both are walked from index 0, so the
            // rings should run the same way and start near each other.
            Dictionary<Point3D, int> mapPtsToTmp = new Dictionary<Point3D, int>();
            foreach (Point3D pt in pts1)
            {
                if (!mapPtsToTmp.ContainsKey(pt))
                {
                    mapPtsToTmp.Add(pt, mapPtsToTmp.Count);
                }
            }
            foreach (Point3D pt in pts2)
            {
                if (!mapPtsToTmp.ContainsKey(pt))
                {
                    mapPtsToTmp.Add(pt, mapPtsToTmp.Count);
                }
            }
            Dictionary<IndexTriangle, int> mapTemp = new Dictionary<IndexTriangle, int>();
            int xIndex = 0, yIndex = 0;
            bool isOver1 = false;
            bool isOver2 = false;
            int add = 0;
            while (!(isOver1 && isOver2))
            {
                // When a ring has wrapped, its index stops moving, so only the other ring can
                // advance.
                int iIndex = (isOver1 ? xIndex : xIndex + 1);
                int jIndex = (isOver2 ? yIndex : yIndex + 1);
                int tempIndex1 = (iIndex >= pts1.Count ? 0 : iIndex);
                int tempIndex2 = (jIndex >= pts2.Count ? 0 : jIndex);

                double distance1 = pts1[xIndex].DistanceTo(pts2[tempIndex2]);
                double distance2 = pts1[tempIndex1].DistanceTo(pts2[yIndex]);
                IndexTriangle tri = null;
                // Advances on the ring whose step gives the shorter new diagonal; for example if
                // pts1[x] to the next pts2 point is 3.0 and the next pts1 point to pts2[y] is 2.5,
                // triangle (pts1[x], pts2[y], next pts1) is made.
                if (iIndex > xIndex && ((jIndex > yIndex && distance1 >= distance2) || jIndex == yIndex))
                {
                    tri = new IndexTriangle(mapPtsToTmp[pts1[xIndex]], mapPtsToTmp[pts2[yIndex]], mapPtsToTmp[pts1[tempIndex1]]);
                    // Wrapping past the end uses index 0, which closes the strip and marks this
                    // ring as finished.
                    if (xIndex + 1 >= pts1.Count)
                    {
                        isOver1 = true;
                    }
                    xIndex = tempIndex1;
                }
                else if (jIndex > yIndex && ((iIndex > xIndex && distance1 < distance2) || iIndex == xIndex))
                {
                    tri = new IndexTriangle(mapPtsToTmp[pts1[xIndex]], mapPtsToTmp[pts2[yIndex]], mapPtsToTmp[pts2[tempIndex2]]);
                    if (yIndex + 1 >= pts2.Count)
                    {
                        isOver2 = true;
                    }
                    yIndex = tempIndex2;
                }
                if (tri != null && (!mapTemp.ContainsKey(tri)) && tri.V1 != tri.V2 && tri.V1 != tri.V3 && tri.V2 != tri.V3)
                {
                    mapTemp.Add(tri, 0);
                }
                add++;
                // A step limit of both counts plus 10 ends the walk even if one ring never wraps.
                if (add >= pts1.Count + pts2.Count + 10)
                {
                    break;
                }
            }

            return new ComputableMesh(mapPtsToTmp.Keys.ToList(), mapTemp.Keys.ToList());
        }
        /// <summary>
        /// 计算出点
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        private static Point3D CalcPoint(ComputableMesh mesh, Plane plane)
        {
            // Slices the mesh with the plane and looks for a point on the section: too few section
            // points gives null.
            List<Point3D> points = ComputableMesh.CalcSlicePoints(mesh, plane, 0.0000000001);
            if (points.Count <= 3)
            {
                return null;
            }
            List<Point2D> proPts = new List<Point2D>();
            for (int i = 0; i < points.Count; i++)
            {
                proPts.Add(plane.Project(points[i]));
            }
            double step = 0.001;
            List<Point2D> divPts = new List<Point2D>();
            // First derivatives are estimated numerically: for each inner point, two points 0.001
            // toward its previous and next neighbour give a slope, stored with the point's x.
            for (int i = 1; i < proPts.Count - 1; i++)
            {
                Vector2D v1 = new Vector2D(proPts[i], proPts[i - 1]);
                Vector2D v2 = new Vector2D(proPts[i], proPts[i + 1]);
                v1.Normalize();
                v2.Normalize();
                Point2D p1F = proPts[i] + (Point2D)(v1 * step);
                Point2D p1B = proPts[i] + (Point2D)(v2 * step);
                divPts.Add(new Point2D(proPts[i].X, (p1F.Y - p1B.Y) / (p1F.X - p1B.X)));
            }
            List<Point2D> divPts2 = new List<Point2D>();
            // The same step on the slope list gives second derivatives, so divPts2[i] belongs to
            // divPts[i + 1] and proPts[i + 2].
            for (int i = 1; i < divPts.Count - 1; i++)
            {
                Vector2D v1 = new Vector2D(divPts[i], divPts[i - 1]);
                Vector2D v2 = new Vector2D(divPts[i], divPts[i + 1]);
                v1.Normalize();
                v2.Normalize();
                Point2D p1F = divPts[i] + (Point2D)(v1 * step);
                Point2D p1B = divPts[i] + (Point2D)(v2 * step);
                divPts2.Add(new Point2D(divPts[i].X, (p1F.Y - p1B.Y) / (p1F.X - p1B.X)));
            }
            double depth = 0.5;
            Dictionary<double, List<int>> mapIndex = new Dictionary<double, List<int>>();
            for (int i = 0; i < divPts2.Count; i++)
            {
                if (!(proPts[i + 2].Y < 0))
                {
                    // Curvature |y''| / (1 + y'^2)^1.5 is blended half and half with the point's
                    // height; for example y' = 1, y'' = 2 and y = 3 give 0.5 × 0.707 + 0.5 × 3 ≈
                    // 1.85. Points below y = 0 are skipped.
                    double accTemp = Math.Abs(divPts2[i].Y) / (Math.Pow(1 + divPts[i + 1].Y * divPts[i + 1].Y, 3 / 2.0));
                    accTemp = (1 - depth) * accTemp + depth * proPts[i + 2].Y;
                    if (mapIndex.ContainsKey(accTemp))
                    {
                        mapIndex[accTemp].Add(i + 2);
                    }
                    else
                    {
                        mapIndex.Add(accTemp, new List<int>() { i + 2 });
                    }
                }
            }
            if (mapIndex.Count == 0)
            {
                return null;
            }
            Point2D find = null;
            List<double> accs = mapIndex.Keys.ToList();
            accs.Sort();
            // The highest score wins, and among points sharing it the one with the largest y.
            List<int> findIndex = mapIndex[accs[accs.Count - 1]];
            double yDisMax = double.MinValue;
            for (int i = 0; i < findIndex.Count; i++)
            {
                if (yDisMax < proPts[findIndex[i]].Y)
                {
                    yDisMax = proPts[findIndex[i]].Y;
                    find = proPts[findIndex[i]];
                }
            }
            if (find == null)
            {
                return null;
            }
            double minValue = double.MaxValue;
            int belongIndex = -1;
            // The section point with the smallest y is paired with the chosen one.
            for (int i = 0; i < proPts.Count; i++)
            {
                if (proPts[i].Y < minValue)
                {
                    minValue = proPts[i].Y;
                    belongIndex = i;
                }
            }
            // The midpoint of the two is sent along the plane's x axis to find where that line
            // meets the mesh, which is the returned point.
            Point3D ptFind = (plane.PointAt(find) + points[belongIndex]) / 2.0;
            ptFind = ComputableMesh.CalcVectorInterPoint(mesh, ptFind, plane.AxisX, out int index, out IndexTriangle tri, true, 0.5);   // 穿过牙齿内部弯曲点
            return ptFind;
        }
        #endregion
    }
}
