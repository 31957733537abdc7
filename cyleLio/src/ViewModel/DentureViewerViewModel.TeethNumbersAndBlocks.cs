/*
 * Part of the denture viewer's view model that sets what the viewport shows and builds its tooth
 * blocks. Attachments are shown or hidden from the tooth's visibility, the attachment toggle and
 * the per-step attachment tables, and tooth number labels follow IsNumberOn. IPR sites are rebuilt
 * from neighbouring teeth in ToothList and shared with the clinical diagnosis view model. Label
 * text is oriented by fitting a plane to the tooth mesh near a point. Entity lists are wrapped
 * into named blocks registered in a BlockDictionary, with the matching block reference returned.
 */
#pragma warning disable IDE1006

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Common.Extensions;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Dynamic;
using cymeTo.ClinicalDiagnosis;
using cymeTo.Core.Model;
using cymeTo.Core.Extensions;
using System.Windows.Media;
using cymeTo.MeshAlgorithm;
using cyleLio.Core;
using MessageBox = System.Windows.MessageBox;

namespace cyleLio.ViewModel {
    public partial class DentureViewerViewModel : ViewModelBase {
        /// <summary>
        /// 刷新附件显示
        /// </summary>
        /// <param name="viewportLayout">视口布局</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshAttachmentVisible(ViewportLayout viewportLayout) {
            //刷新牙齿显示
            List<ToothBlockReference> toothBlockRefList = viewportLayout.Entities.OfType<ToothBlockReference>().Where(p => p.EntityRefed is Tooth).ToList();

            //刷新所有附件显示
            List<AttachmentBaseBlockRef> allAttachmentList = viewportLayout.Entities.OfType<AttachmentBaseBlockRef>().ToList();
            // The loop runs only when attachments exist, but the viewport is invalidated either
            // way.
            if (allAttachmentList.Count > 0) {
                // Only tables marked IsConsider take part in the per-step visibility check.
                List<ToothAttachmentTable> consideredTable = AttachmentTables.Where(p => p.IsConsider).ToList();
                foreach (AttachmentBaseBlockRef item in allAttachmentList) {
                    // Pairs the attachment with its tooth by tooth number; SingleOrDefault throws
                    // if two tooth references share that number.
                    ToothBlockReference curToothBlockRef = toothBlockRefList.SingleOrDefault(x => x.EntityRefed.Num == item.IDToothNum);

                    // An attachment stays visible unless a step row for it exists and that row's
                    // StepIndex lacks the current step; with no considered tables the step check
                    // is skipped entirely.
                    bool isVisible = true;
                    if (consideredTable != null && consideredTable.Count > 0) {
                        // Takes the considered table for this tooth, then the single row whose
                        // Attachment Id equals this attachment's Id.
                        AttachmentStepTable attachmentStepTable = consideredTable.Where(x => x.ToothNum == curToothBlockRef.EntityRefed.Num).FirstOrDefault().AttachmentStepTable.Where(p => p.Attachment != null && p.Attachment.Id == item.Id).SingleOrDefault();

                        if (attachmentStepTable != null && !attachmentStepTable.StepIndex.Contains(StepIndex)) {
                            isVisible = false;
                        }
                    }

                    // Example: tooth visible, IsAttachmentOn true, current StepIndex 3 and the row
                    // lists steps 0, 1 and 2, so the attachment is hidden.
                    item.Visible = curToothBlockRef.Visible && IsAttachmentOn && isVisible;
                }
            }
            viewportLayout.Invalidate();
        }

        /// <summary>
        /// 设备牙块间距
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InstallIPRSpaceKey(int number) {
            try {
                // A new collection replaces the old one on each call, so earlier sites and their
                // Locked flags are dropped; the same instance is handed to ClinicalDiagnosisVM
                // below.
                IPRSpaceManager.IPRSiteInfos = new ObservableCollection<IPRSiteInfo>();
                //遍历牙列
                for (int i = 0; i < ToothList.Count - 1; i++) {
                    //判断牙列牙齿两两组合是否同一牙位
                    if (ToothList[i + 1].Location != ToothList[i].Location) {
                        // A site is made only for neighbours in ToothList order that share a
                        // Location, so a pair that crosses from one location to another is
                        // skipped.
                        continue;
                    }
                    ToothBlockReference toothOne;
                    toothOne = ToothList[i];
                    ToothBlockReference toothTwo;
                    toothTwo = ToothList[i + 1];
                    // Only when the second entry is null and i + 2 is below 17 is a fallback
                    // looked up, matching i + 2 against each reference's ISO-converted number.
                    if (toothTwo == null && i + 2 < 17) {
                        toothTwo = GetToothBlockWithNumber(i + 2, ActiveViewportLayout);
                    }
                    if (toothOne == null || toothTwo == null) {
                        continue;
                    }
                    // Both references must point at Tooth entities; pairs involving any other
                    // ToothBase are skipped.
                    if (toothOne.EntityRefed is Tooth == false || toothTwo.EntityRefed is Tooth == false) {
                        continue;
                    }
                    // A site shows only when both of its teeth are visible, and it always starts
                    // unlocked.
                    IPRSiteInfo item = new IPRSiteInfo() {
                        ToothOne = toothOne,
                        ToothTwo = toothTwo,
                        Visible = toothOne.Visible && toothTwo.Visible,
                        Locked = false,
                    };
                    // Position is the midpoint of the two facial axis points, e.g. (0,0,0) and
                    // (2,4,6) give (1,2,3); if either point is missing it falls back to the
                    // origin.
                    if (item.ToothOne.FacialAxisPoint == null || item.ToothTwo.FacialAxisPoint == null) {
                        item.Position = new Point3D(0, 0, 0);
                    } else {
                        item.Position = (item.ToothOne.FacialAxisPoint + item.ToothTwo.FacialAxisPoint) / 2;
                    }
                    IPRSpaceManager.IPRSiteInfos.Add(item);
                }
                //IPR求解前预先计算允许的IPR最大值(所有IPRSiteInfos定义完毕)
                SetIPRMaxValue();
                // SetIPRMaxValue has run over the full site list, and the solve that follows
                // happens only while the IPR view is on.
                if (IsIPROn) {
                    //如果开启IPR视图，则对IPR求解，否则不求解
                    RefreshIPRSpaceWithCurrentToothState();
                }
                ClinicalDiagnosisVM.IPRSiteInfos = this.IPRSpaceManager.IPRSiteInfos;
            } catch (Exception ex) { cyleLio.Common.Helper.Log(ex.Source, ex.StackTrace); throw ex; }
        }

        /// <summary>
        /// 刷新牙牌的编号显示
        /// </summary>
        /// <param name="viewportLayout">viewport布局</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshTeethNumber(Windows.Controls.DentureControl viewportLayout) {
            try {
                // References without a NumTooth label are skipped; each remaining label's
                // visibility is set to IsNumberOn.
                foreach (ToothBlockReference item in viewportLayout.ToothBlockReferenceList()) {
                    if (item.NumTooth == null) {
                        continue;
                    }
                    item.NumTooth.Visible = IsNumberOn;
                }
            } catch (Exception ex) { cyleLio.Common.Helper.Log(ex.Source, ex.StackTrace); throw ex; }
            // Invalidate sits outside the try, so it runs only when no exception was rethrown.
            viewportLayout.Invalidate();

        }

        /// <summary>
        /// 返回平面上经过A，B点平行于平面XY方向的单位矢量
        /// </summary>
        /// <param name="pointA"></param>
        /// <param name="pointB"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Vector3D GetParallelVector3DByPlane(Point3D pointA, Point3D pointB, Plane plane) {
            try {
                Point3D intersectionPointA;
                // Casts a line from pointA along the plane's AxisZ and intersects it with the
                // plane, so the result is pointA projected onto the plane.
                Utility.LinePlaneIntersection(pointA, pointA + plane.AxisZ, plane.Equation, out intersectionPointA);
                Point3D intersectionPointB;
                Utility.LinePlaneIntersection(pointB, pointB + plane.AxisZ, plane.Equation, out intersectionPointB);

                // The direction from projected A to projected B, normalised to unit length, so it
                // lies within the plane.
                var utParallelVector = new Vector3D(intersectionPointA, intersectionPointB);
                utParallelVector.Normalize();
                return utParallelVector;
            } catch (Exception ex) { cyleLio.Common.Helper.Log(ex.Source, ex.StackTrace); throw ex; }
        }

        /// <summary>
        /// 生成字符体
        /// </summary>
        /// <param name="label">字符</param>
        /// <param name="height">字符体的高度</param>
        /// <param name="ptCenter">字符体的中心点</param>
        /// <param name="oToothAxis">牙齿的局部坐标系</param>
        /// <param name="mesh">牙齿的mesh,用于计算字符体的方向</param>
        /// <param name="dLengthFactor">字符体沿法向的偏移距离</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Text GetLabelText(string label, double height, Point3D ptCenter, TeethAxis oToothAxis, Mesh mesh, double dLengthFactor = 0.2) {
            // Flips the tooth's Z axis if needed so that it points into the same half-space as
            // world Z.
            if (Vector3D.Dot(oToothAxis.AxisZ, Vector3D.AxisZ) < 0) {
                oToothAxis.AxisZ *= -1;
            }

            // Flips X so that it points from the tooth origin toward the label centre.
            if (Vector3D.Dot(oToothAxis.AxisX, new Vector3D(oToothAxis.OriginalPoint, ptCenter)) < 0) {
                oToothAxis.AxisX *= -1;
            }
            // Rebuilds Y from the adjusted Z and X so the three axes stay a consistent frame after
            // the flips.
            oToothAxis.AxisY = Vector3D.Cross(oToothAxis.AxisZ, oToothAxis.AxisX);

            // A linear scan finds the mesh vertex nearest ptCenter; dMaxDisance holds the smallest
            // distance found so far, and the index stays -1 if the mesh has no vertices.
            var iVertexIndex = -1;
            ComputableMesh oCytMesh = new ComputableMesh(mesh);
            double dMaxDisance = double.MaxValue;
            for (var i = 0; i < oCytMesh.Vertices.Length; i++) {
                if (ptCenter.DistanceTo(oCytMesh.Vertices[i]) < dMaxDisance) {
                    iVertexIndex = i;
                    dMaxDisance = ptCenter.DistanceTo(oCytMesh.Vertices[i]);
                }
            }

            // Collects the neighbourhood of the nearest vertex (parameter 10), fits a plane
            // through those points, and moves that plane's origin to ptCenter.
            var iIndices = ComputableMesh.NeighbourhoodPoints(iVertexIndex, 10, oCytMesh);
            var aPoints = new List<Point3D>();
            foreach (var iIndex in iIndices) {
                aPoints.Add(oCytMesh.Vertices[iIndex]);
            }
            var oContainPlane = Utility.FitPlane(aPoints);
            oContainPlane.Origin = ptCenter;

            // Points the fitted plane's normal the same way as the tooth's X axis, so the label
            // faces outward.
            if (Vector3D.Dot(oToothAxis.AxisX, oContainPlane.AxisZ) < 0) {
                oContainPlane = new Plane(oContainPlane.Origin, -1 * oContainPlane.AxisZ);
            }

            // Projects the fitted plane's Y direction onto the plane through the tooth origin with
            // normal X, giving a direction comparable with the tooth's Z axis.
            var plane = new Plane(oToothAxis.OriginalPoint, oToothAxis.AxisX);
            var oUtDirection = GetParallelVector3DByPlane(oContainPlane.Origin, oContainPlane.Origin + oContainPlane.AxisY, plane);
            // Both vectors are unit length, so Acos returns the angle between them, from 0 to π.
            var oRotationAngle = Math.Acos(Vector3D.Dot(oUtDirection, oToothAxis.AxisZ));
            // Acos gives no sign, so the Y component chooses the rotation direction about the
            // plane normal that brings the plane's Y toward the tooth's Z.
            if (Vector3D.Dot(oUtDirection, oToothAxis.AxisY) >= 0) {
                oContainPlane.Rotate(oRotationAngle, oContainPlane.AxisZ, oContainPlane.Origin);
            } else {
                oContainPlane.Rotate(oRotationAngle, -1 * oContainPlane.AxisZ, oContainPlane.Origin);
            }

            // The offset is applied to a clone, leaving oContainPlane where it was fitted.
            var oLabelPlane = (Plane)oContainPlane.Clone();
            //将标签向上平移
            oLabelPlane.Translate(oLabelPlane.AxisZ * dLengthFactor);

            // The text sits at the local origin with middle-centre alignment, so it is centred on
            // ptCenter lifted by dLengthFactor (0.2 by default) along the plane normal.
            var ret = new Text(new Point3D(0, 0, 0), label.ToString(), height, Text.alignmentType.MiddleCenter) {
                Plane = oLabelPlane
            };
            return ret;
        }
        #region 获取Block的方法

        /// <summary>
        /// 按照指定(num)查找牙齿块,
        /// </summary>
        /// <param name="number">牙位号</param>
        /// <param name="viewportLayout">视口布局</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ToothBlockReference GetToothBlockWithNumber(int number, Windows.Controls.DentureControl viewportLayout) {
            // Each non-null reference's Num is converted with TreatNumberToIsoNumber and compared
            // with number; the first match is returned, or null if none matches.
            List<ToothBlockReference> toothBlockList = viewportLayout.ToothBlockReferenceList();
            ToothBlockReference itemFirst = null;
            for (int i = 0; i < toothBlockList.Count; i++) {
                itemFirst = toothBlockList[i];
                if (itemFirst == null) {
                    continue;
                }
                if (itemFirst.EntityRefed.Num.TreatNumberToIsoNumber() == number) {
                    return itemFirst;
                }
            }
            return null;
        }
        #endregion

        #region 函数生成牙齿块，加入到block中
        /// <summary>
        /// 增加到Block
        /// </summary>
        /// <param name="viewportLayout">视口布局</param>
        /// <param name="Name">牙块其他组件名称</param>
        /// <param name="blocks">牙块集合</param>
        /// <param name="blockRefList">牙块引用集合</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ToothBlockReference AddToBlock(Windows.Controls.DentureControl viewportLayout, string Name, BlockDictionary blocks, IList<Entity> blockRefList) {
            // Uses DarkOrange and visible as defaults and forwards to the full overload.
            return AddToBlock(viewportLayout, Name, blocks, blockRefList, System.Drawing.Color.DarkOrange, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ToothBlockReference AddToBlock(Windows.Controls.DentureControl viewportLayout, string Name, BlockDictionary blocks, IList<Entity> blockRefList, System.Drawing.Color color) {
            // Keeps the given colour and makes the reference visible.
            return AddToBlock(viewportLayout, Name, blocks, blockRefList, color, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ToothBlockReference AddToBlock(Windows.Controls.DentureControl viewportLayout, string Name, BlockDictionary blocks, IList<Entity> blockRefList, System.Drawing.Color color, bool visible) {
            // The block takes every entity in the list and is registered under Name; the reference
            // created below uses the same Name, which is how it draws this block.
            Block block = new Block();
            block.Entities.AddRange(blockRefList);
            blocks.Add(Name, block);
            // EntityRefed is a copy of the block's tooth (the first entity) that moves with the
            // reference, so it holds the tooth where it is shown; the block keeps it as loaded.
            ToothBase entityRefed = (blockRefList[0] as ToothBase).Clone() as ToothBase;
            // The reference receives a new Identity transformation, takes its Location from the
            // cloned tooth, and keeps the viewport that is passed in.
            ToothBlockReference toothBlockRef = new ToothBlockReference(new Identity(), Name, viewportLayout) {
                ColorMethod = colorMethodType.byLayer,
                Color = color,
                Visible = visible,
                EntityRefed = entityRefed,
                // The tooth's axes as loaded; a step's transformation places them (AlignToToothAxis).
                ToothAxix = new TeethAxis((Point3D)entityRefed.Position.Clone(), (Vector3D)entityRefed.BuccalVector.Clone(), (Vector3D)entityRefed.DistalVector.Clone(), (Vector3D)entityRefed.ExtrusionVector.Clone()),
                Location = entityRefed.Location,
            };
            return toothBlockRef;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ToothSuperBlockReference AddToSuperBlock(string Name, BlockDictionary blocks, IList<Entity> blockRefList) {
            // Uses DarkOrange and visible as defaults.
            return AddToSuperBlock(Name, blocks, blockRefList, System.Drawing.Color.DarkOrange, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ToothSuperBlockReference AddToSuperBlock(string Name, BlockDictionary blocks, IList<Entity> blockRefList, System.Drawing.Color color, bool visible) {
            // Same block registration as AddToBlock, but the reference carries no tooth, axes or
            // location data and no viewport.
            Block block = new Block();
            block.Entities.AddRange(blockRefList);
            blocks.Add(Name, block);
            ToothSuperBlockReference toothBlockRef = new ToothSuperBlockReference(new Identity(), Name) {
                ColorMethod = colorMethodType.byLayer,
                Color = color,
                Visible = visible,
            };
            return toothBlockRef;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ToothInsertBlockReference AddToInsertBlock(string Name, BlockDictionary blocks, IList<Entity> blockRefList) {
            // Uses DarkOrange and visible as defaults.
            return AddToInsertBlock(Name, blocks, blockRefList, System.Drawing.Color.DarkOrange, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ToothInsertBlockReference AddToInsertBlock(string Name, BlockDictionary blocks, IList<Entity> blockRefList, System.Drawing.Color color, bool visible) {
            // Registers the entities under Name and returns an insert-block reference with an
            // Identity transformation.
            Block block = new Block();
            block.Entities.AddRange(blockRefList);
            blocks.Add(Name, block);
            ToothInsertBlockReference toothBlockRef = new ToothInsertBlockReference(new Identity(), Name) {
                ColorMethod = colorMethodType.byLayer,
                Color = color,
                Visible = visible,
            };
            return toothBlockRef;
        }

        /// <summary>
        /// 添加牙齿附属物
        /// </summary>
        /// <param name="entity">网格实体</param>
        /// <param name="toothBlockReference">牙块引用</param>
        /// <param name="type">附属物类型</param>
        /// <param name="blockName">Block的名称</param>
        /// <param name="blocks">Block实体集</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ToothAppendagesBlockReference AddToothAppendagesToBlock(Entity entity, ToothBlockReference toothBlockReference, ToothAppendagesType type, string blockName, BlockDictionary blocks) {
            // The appendage gets a block of its own that holds just this one entity.
            Block block = new Block();
            block.Entities.Add(entity);
            blocks.Add(blockName, block);
            // The reference takes the owning tooth's Num and its TransformationEnhance as they are
            // when this call runs.
            return new ToothAppendagesBlockReference(toothBlockReference.Num, toothBlockReference.TransformationEnhance, blockName);
        }
        #endregion

        /// <summary>
        /// Empty virtual hook for a step change; it does nothing here unless a derived class
        /// overrides it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnDoctorFinalStepChanged(DentalTreatmentStep step) {

        }


    }
}
