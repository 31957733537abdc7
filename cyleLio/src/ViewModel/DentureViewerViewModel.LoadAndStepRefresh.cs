/*
 * Resets every viewport for a new treatment step, moves each tooth block to the step's transform,
 * shows or hides extracted teeth, and builds a synthetic root mesh below an open crown mesh.
 * LoadAllDenture clears the active and other viewports, gives each the plan's denture and the
 * step, then refreshes the child windows. RefreshSpecifiedStep updates one viewport's tooth blocks
 * from the step; RefreshSpecifiedStepAllGalleryViewMode runs it on the active viewport first, then
 * on the visible gallery viewports. VirtualRoot works only on the mesh it is given: it projects
 * the crown's boundary loop onto a plane past the rim, joins loop and plane with a side wall, and
 * closes the wall with a fan cap.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Common.Extensions;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Windows.Controls;
using cymeTo.MeshAlgorithm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using cymeTo.Core.Extensions;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        #region 加载加磁化拆分使用到的方法

        /// <summary>
        /// 加载牙齿数据
        /// </summary>
        /// <param name="step"></param>
        /// <param name="bgw"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadAllDenture(StepBase step, int bgw)
        {
            // 初始化
            ActiveViewportLayout.ClearBox();
            //清空牙齿
            ActiveViewportLayout.Blocks.Clear();
            //为视口插入牙
            ActiveViewportLayout.Denture = Plan.Denture;
            ActiveViewportLayout.Context = step;
            // The gallery view modes' other viewports are emptied and handed the same plan and
            // step; ReadPatientStructure_DoWork builds their teeth along with the active one's.
            foreach (var viewportLayout in AllViewportLayouts.Where(v => v != ActiveViewportLayout))
            {
                viewportLayout.ClearBox();
                viewportLayout.Blocks.Clear();
                viewportLayout.Denture = Plan.Denture;
                viewportLayout.Context = step;
            }

            //加载各子窗体
            RefreshRelatedChildWindows(ActiveViewportLayout);
        }

        /// <summary>
        /// 显示默认视图
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void ViewDefaultView() { }

        #region 是否模型已加载过
        /// <summary>
        /// Applies the default view once: applyDefaultView is cleared whether or not it was set, so
        /// later calls do nothing until something sets the flag again. ViewDefaultView is empty
        /// here, so the visible effect comes from an override.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshViewIfInitialLoad()
        {
            if (applyDefaultView)
            {
                ViewDefaultView();
            }
            applyDefaultView = false;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshPlayOrPause()
        {
            //播放暂停按钮自动刷新
            if (WorkAreaVM.MainWindowVM.PlayBarVM.IsPlaying)
            {
                // Passes false to the play bar's refresh only while it is playing; when it is
                // paused, nothing is touched.
                WorkAreaVM.MainWindowVM.PlayBarVM.RefreshPlayOrPause(false);
            }
        }

        /// <summary>
        /// 虚拟牙根
        /// </summary>
        /// <param name="mesh"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Mesh VirtualRoot(Mesh mesh)
        {
            try
            {
                var computableMesh = new ComputableMesh(mesh);

                //求三角面的中心点
                var origin = new Point3D();
                // The centre used here is the average of all vertex positions, not of triangle
                // centres, so dense regions pull it toward them.
                for (int i = 0; i < computableMesh.Vertices.Length; i++)
                {
                    origin += computableMesh.Vertices[i];
                }

                origin /= computableMesh.Vertices.Length;

                //求边界点。这已经有顺序的了。轮廓线
                var boundaryPoints = computableMesh.GetSortBoundaryPoints();
                // When no ordered boundary loop is found, no root is built: the method returns
                // whatever UtilityEx.ConvexHull gives for the unordered boundary points, or null
                // when there are none.
                if (boundaryPoints == null || boundaryPoints.Count == 0)
                {
                    boundaryPoints = computableMesh.GetBoundaryPoints();
                    var convexHull = UtilityEx.ConvexHull(boundaryPoints, 1);

                    if (boundaryPoints == null || boundaryPoints.Count == 0)
                    {
                        return null;
                    }
                    return convexHull;
                }

                //求边界点的中心点
                var centerPoint1 = new Point3D();
                for (int i = 0; i < boundaryPoints.Count; i++)
                {
                    centerPoint1 += boundaryPoints[i];
                }

                centerPoint1 /= boundaryPoints.Count;

                //求主轴向量
                var axis = new Vector3D(origin, centerPoint1);
                axis.Normalize();

                //求距离中心点最远的一个点D 
                double maxmaxdistance = double.MinValue;
                var farthestPointD = new Point3D();
                axis.Normalize();
                for (int i = 0; i < boundaryPoints.Count; i++)
                {
                    var v = new Vector3D(origin, boundaryPoints[i]);
                    v.Normalize();

                    //计算夹角与距离的乘积
                    var distanceOfVectors = Math.Abs(Vector3D.AngleBetween(axis, v)) * origin.DistanceTo(boundaryPoints[i]);
                    if (distanceOfVectors > maxmaxdistance)
                    {
                        maxmaxdistance = Math.Abs(Vector3D.AngleBetween(axis, v)) * origin.DistanceTo(boundaryPoints[i]);
                        farthestPointD = boundaryPoints[i];
                    }
                }

                //投影面
                var projectedPlane = new Plane(farthestPointD + axis * maxmaxdistance * 0.05, axis * -1);

                //投影
                var projectedPoints = new List<Point2D>();
                for (int i = 0; i < boundaryPoints.Count; i++)
                {
                    // Project gives each rim point in the plane's 2D coordinates; PointAt below
                    // turns them back into 3D on the plane, which flattens the rim onto it.
                    projectedPoints.Add(projectedPlane.Project(boundaryPoints[i]));
                }

                //平面上的面片几何中心点
                var centerOfProjectedPoints = new Point2D();
                for (int i = 0; i < projectedPoints.Count; i++)
                {
                    centerOfProjectedPoints += projectedPoints[i];
                }
                centerOfProjectedPoints /= projectedPoints.Count;

                //计算出与边界最近的点的距离。——>最小距离 minDistance
                var minDistance = double.MaxValue;
                for (int i = 0; i < projectedPoints.Count; i++)
                {
                    if (centerOfProjectedPoints.DistanceTo(projectedPoints[i]) < minDistance)
                    {
                        minDistance = centerOfProjectedPoints.DistanceTo(projectedPoints[i]);
                    }
                }

                //向中心点回缩，使所有投影点到中心点的距离都等于最小距离
                for (int i = 0; i < projectedPoints.Count; i++)
                {
                    var vector = new Vector2D(centerOfProjectedPoints, projectedPoints[i]);
                    vector.Normalize();
                    projectedPoints[i] = centerOfProjectedPoints + (Point2D)(vector * minDistance);
                }

                //反投影
                var reverseProjectedPoints = new List<Point3D>();
                for (int i = 0; i < projectedPoints.Count; i++)
                {
                    // The base ring keeps the order and count of boundaryPoints, so index i in
                    // both lists names the same wall edge.
                    reverseProjectedPoints.Add(projectedPlane.PointAt(projectedPoints[i]));
                }

                //用字典存储 {点：序号}
                var pointIndex = new Dictionary<Point3D, int>();
                for (int i = 0; i < boundaryPoints.Count; i++)
                {
                    if (!pointIndex.ContainsKey(boundaryPoints[i]))
                    {
                        pointIndex.Add(boundaryPoints[i], pointIndex.Count);
                    }
                }

                for (int i = 0; i < reverseProjectedPoints.Count; i++)
                {
                    if (!pointIndex.ContainsKey(reverseProjectedPoints[i]))
                    {
                        pointIndex.Add(reverseProjectedPoints[i], pointIndex.Count);
                    }
                }

                //生成三角面索引，两个三角面一个矩形框
                var mIndexTriangles = new List<IndexTriangle>();
                // Each rim point and the next one, with the last wrapping to 0, form a quad with
                // their ring points. The quad is split into the triangles (rim i, ring i, ring
                // i+1) and (rim i, ring i+1, rim i+1).
                for (int i = 0; i < boundaryPoints.Count; i++)
                {
                    var i_plus_one = i + 1;
                    if (i_plus_one == boundaryPoints.Count)
                    {
                        i_plus_one -= boundaryPoints.Count;
                    }

                    var pointIndex1 = pointIndex[boundaryPoints[i]];
                    var pointIndex2 = pointIndex[reverseProjectedPoints[i]];
                    var pointIndex3 = pointIndex[boundaryPoints[i_plus_one]];
                    var pointIndex4 = pointIndex[reverseProjectedPoints[i_plus_one]];
                    // A quad is skipped when a rim point has the same index as its ring point,
                    // because splitting it would give zero-area triangles.
                    if (pointIndex1 != pointIndex2 && pointIndex3 != pointIndex4)
                    {
                        mIndexTriangles.Add(new IndexTriangle(pointIndex1, pointIndex2, pointIndex4));
                        mIndexTriangles.Add(new IndexTriangle(pointIndex1, pointIndex4, pointIndex3));
                    }
                }

                //生成点的数组
                var mPoints = new Point3D[pointIndex.Count];
                foreach (var item in pointIndex.Keys)
                {
                    mPoints[pointIndex[item]] = item;
                }

                var computableMeshEx = new ComputableMesh(new Mesh(mPoints, mIndexTriangles.ToArray()));

                //添加根部底面
                //计算出根部中心点
                var rootBottom = new Dictionary<Point3D, int>();
                foreach (var item in reverseProjectedPoints)
                {
                    if (!rootBottom.ContainsKey(item))
                    {
                        rootBottom.Add(item, rootBottom.Count);
                    }
                }

                var center = new Point3D(0, 0, 0);
                foreach (var item in rootBottom.Keys)
                {
                    center += item;
                }

                center /= rootBottom.Count;
                rootBottom.Add(center, rootBottom.Count);
                var mpoints2 = rootBottom.Keys.ToArray();

                var mIndexTriangles2 = new List<SmoothTriangle>();
                // The loop stops before the hub, and the neighbour wraps to 0 when it would reach
                // the hub. Example: 4 ring points plus the hub gives the triangles (0,1,4),
                // (1,2,4), (2,3,4) and (3,0,4).
                for (int i = 0; i < mpoints2.Length - 1; i++)
                {
                    var i1 = i + 1;
                    if (i1 == mpoints2.Length - 1)
                    {
                        i1 = 0;
                    }

                    mIndexTriangles2.Add(new SmoothTriangle(rootBottom[mpoints2[i]], rootBottom[mpoints2[i1]], rootBottom[center]));
                }

                var computableMeshEx2 = new ComputableMesh(new Mesh(mpoints2, mIndexTriangles2.ToArray()));
                var computableMeshEx3 = ComputableMesh.MergeMesh(new List<ComputableMesh>() { computableMeshEx, computableMeshEx2 }.ToArray(), false);

                return computableMeshEx3.Mesh;
            }
            catch (Exception ex)
            {
                // Writes the message and stack trace to the log, then hands the exception back to
                // the caller.
                LogHeplper.WriteCritical();
                Helper.Log(ex.Message, ex.StackTrace);
                throw ex;
            }
        }
        #endregion
        #region 加载牙齿、牙龈与步骤
        /// <summary>
        /// 刷新牙龈
        /// </summary>
        /// <param name="viewportLayout"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void RefreshGingivaWithTooth(DentureControl viewportLayout)
        {
            // Refreshes the gingiva for every tooth in the current mode and step. When roots are
            // shown, visibility is set to !IsToothRootOn (false), which hides the gingiva, and the
            // per-step refresh below is skipped.
            this.GingivaWorkerManager.RefreshAllGingivaWithTooth(viewportLayout, DentalShowingMode, StepIndex);
            //根据牙齿显示状态决定牙龈是否可见
            if (IsToothRootOn)
            {
                this.GingivaWorkerManager.RefreshGingivaWithVisibility(!IsToothRootOn, DentalShowingMode);
                return;
            }

            /* 刷新当前步骤的牙龈 */
            RefreshGingivalByIndex(viewportLayout, StepIndex + Helper.BaseId);
        }

        #region 刷新指定的步骤数
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshSpecifiedStep(DentureControl viewportLayout, StepBase step)
        {
            try
            {
                // A null viewport or a null step makes the method return without doing anything.
                if (viewportLayout == null)
                    return;
                if (step == null)
                    return;
                var dic = step.GetTransInfoDictionaryWithDent(Plan.Denture);
                foreach (var blok in viewportLayout.ToothBlockReferenceList())
                {
                    // The block's number is used as a 1-based index into TreatInfos, so a block
                    // numbered 5 reads TreatInfos[4].
                    var index = blok.Num.ToInt32() - 1;
                    var treatInfo = step.TreatInfos[index];
                    // A tooth extracted in this step is hidden. A block flagged as extracted
                    // earlier but not in this step is shown again. Other blocks keep their
                    // visibility. The flag set below records the current state, so that the next
                    // step can restore the tooth.
                    if (treatInfo != null && treatInfo.IsExelcymosis)
                    {
                        // Extracted teeth are hidden here.
                        blok.Visible = false;
                    }
                    else if (blok.IsExelcymosis)
                    {
                        blok.Visible = true;
                    }
                    blok.IsExelcymosis = treatInfo != null && treatInfo.IsExelcymosis;
                    // Blocks with no entry in the step's dictionary keep their current transform.
                    if (!dic.Keys.Contains<string>(blok.BlockName))
                    {
                        continue;
                    }

                    //修改过变换矩阵增量
                    if (IsTransformationEqual(blok.TransformationEnhance, dic[blok.BlockName]))
                    {
                        continue;
                    }
                    blok.TransformationEnhance = dic[blok.BlockName].Clone() as Transformation;

                    DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(blok);
                }

                // The Bolton refresh and the redraw run once, after every block has been updated.
                RefreshBoltonTx(gingivaBaseTeeth);
                viewportLayout.Invalidate();
            }
            catch (Exception ex)
            {
                LogHeplper.WriteCritical();
                Helper.Log(ex.Message, ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// 比较两个变换矩阵的各元素是否相同
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsTransformationEqual(Transformation a, Transformation b)
        {
            // Returns true only when the sizes match and every element is exactly equal, with no
            // tolerance, so even a tiny floating-point difference counts as a change. The break
            // leaves only the inner loop, which is harmless because the flag stays false.
            bool isEqual = true;
            var rowCount = a.Matrix.GetLength(0);
            var columnCount = a.Matrix.GetLength(1);
            if (rowCount != b.Matrix.GetLength(0) || columnCount != b.Matrix.GetLength(1))
            {
                isEqual = false;
            }
            for (int o = 0; o < rowCount; o++)
            {
                for (int p = 0; p < columnCount; p++)
                {
                    if (a.Matrix[o, p] != b[o, p])
                    {
                        isEqual = false;
                        break;
                    }
                }
            }
            return isEqual;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshSpecifiedStepAllGalleryViewMode(StepBase step)
        {
            RefreshSpecifiedStep(this.ActiveViewportLayout, step);
            RefreshSpecifiedStepOtherGalleryViews(step);
        }

        /// <summary>
        /// The other viewports the gallery view mode shows (Occlusal 3 and 4, Composite 1 to 4)
        /// show the active viewport's (0) denture from other sides and take its step; Dual's left
        /// viewport (1) keeps the step its Left* flags give, and hidden viewports wait for their
        /// mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshSpecifiedStepOtherGalleryViews(StepBase step)
        {
            // In Dual mode the first two layouts are skipped, the active one and the left one,
            // which keeps its own step. In other modes only the active layout is skipped. Hidden
            // layouts are left alone.
            foreach (var viewportLayout in AllViewportLayouts.Skip(WorkAreaVM.GalleryViewMode == GalleryViewMode.Dual ? 2 : 1)
                .Where(v => v.Visibility == System.Windows.Visibility.Visible))
                RefreshSpecifiedStep(viewportLayout, step);
        }
        #endregion
        #endregion
    }
}
