/*
 * Keeps a tooth's overlays and treatment data in step when the tooth is shown, hidden or moved,
 * and passes a moved tooth's motion on to its neighbours in the same jaw. Visibility changes reach
 * the gingiva, IPR sites, attachments, superimposed view, collision faces and inserted models.
 * Position changes refresh collision detection, buffered design data, the data table and treatment
 * info. CopyValueFromIPR takes the snapshot that GetIPR reads as the old IPR values, so it has to
 * be taken before a move. ToothMove then works outward one neighbour at a time, recursing while
 * each step yields a non-identity transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyleLio.Model;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using System.Windows.Controls;
using cyleLio.View;
using cyleLio.Core.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using cyleLio.Common.Extensions;
using System.Windows;
using cyleLio.Core.Model;
using Newtonsoft.Json;
using cyleLio.Core;
using cymeTo.StaticGingiva;
using cyleLio.Windows.Controls;
using System.Windows.Input;
using cyleLio.Properties;
using cyleLio.Windows;
using System.Windows.Media.Media3D;
using cymeTo.DynamicGingival;
using cyleLio.Utilities;
using cymeTo.Algorithm3D;
using System.Windows.Interop;
using System.Drawing.Imaging;
using cymeTo.MethodAlgorithm;
using System.Windows.Media;
using Media3D = System.Windows.Media.Media3D;
using cymeTo.Core;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using cyleLio.Model.Attachments;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using Point3D = devDept.Geometry.Point3D;
using Curve = devDept.Eyeshot.Entities.Curve;
using Tooth = cymeTo.MethodAlgorithm.Tooth;
using ToothBlockReference = cyleLio.Model.ToothBlockReference;
using IPRSiteInfo = cyleLio.Core.Model.IPRSiteInfo;
using PositionChangedEventArgs = cyleLio.Core.Model.PositionChangedEventArgs;
using CollisionFace = cyleLio.Core.Model.CollisionFace;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void ToothBaseerence_VisibleChanged(object sender, cyleLio.Model.VisibleChangedEventArgs e)
        {
            ToothBlockReference tooth = sender as ToothBlockReference;

            // The gingiva is refreshed here only while tooth roots are hidden.
            if (!this.IsToothRootOn)
            {
                this.GingivaWorkerManager.RefreshGingivaWithVisibility(this.DentalShowingMode);
            }

            if (this.IsIPROn && this.IPRSpaceManager.IPRSiteInfos != null)
            {
                foreach (IPRSiteInfo ipr in this.IPRSpaceManager.IPRSiteInfos)
                {
                    // A site is updated when either of its two teeth is the changed one; continue
                    // skips the second test because the site is already done.
                    if (ipr.ToothOne == tooth)
                    {
                        // A site shows only when both of its teeth are visible and IPR display is
                        // on.
                        ipr.Visible = ipr.ToothOne.Visible && ipr.ToothTwo.Visible && this.IsIPROn;
                        continue;
                    }

                    if (ipr.ToothTwo == tooth)
                    {
                        ipr.Visible = ipr.ToothOne.Visible && ipr.ToothTwo.Visible && this.IsIPROn;
                    }
                }
            }

            if (this.IsAttachmentOn)
            {
                foreach (AttachmentBaseBlockRef item in this.ActiveViewportLayout.Entities.Where(w => w is AttachmentBaseBlockRef))
                {
                    // Attachments belong to a tooth when their TargetNum equals the tooth's Num.
                    if (item != null && item.TargetNum == tooth.Num)
                    {
                        item.Visible = tooth.Visible && IsAttachmentOn;
                    }
                }
            }

            if (this.IsSuperimposedOn)
            {
                // The superimposed view is rebuilt for the step at SuperStepIndex.
                this.RefreshSuperimposed(this.ActiveViewportLayout, Plan.Steps[SuperStepIndex],cyleLio.Common.ToothViewMode.Both);
            }

            // Redraws once, after the overlays above have been updated and before collision faces
            // and inserts are adjusted.
            this.RedrawAfterAttachmentRefresh();

            if (this.IsOcclusOn)
            {
                foreach (Entity a in this.ActiveViewportLayout.Entities.Where(w => w is CollisionFace))
                {
                    if((a as CollisionFace).ToothNum == tooth.Num)
                    {
                        a.Visible = tooth.Visible;
                    }                  
                }
            }

            if (this.IsInsertModelOn)
            {
                foreach (ToothInsertBlockReference a in this.ActiveViewportLayout.Entities.Where(w => w is ToothInsertBlockReference))
                {
                    // Inserted models are matched to the tooth by BlockName rather than by a
                    // tooth-number property.
                    if (a != null && a.BlockName == tooth.Num)
                    {
                        a.Visible = tooth.Visible;                       
                    }
                }
            }
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ToothBlockReference_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            if (IsOcclusOn)
            {
                // Collision detection is refreshed before the buffered data and treatment info
                // below are updated.
                this.RefreshCollisionDetection();
            }

            ToothBlockReference tooth = sender as ToothBlockReference;

            DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(tooth);

            if (this.toothDataTable != null)
            {
                this.toothDataTable.RefreshDoctorDataByTooth(tooth);
            }

            // Uses the event's last relative transformation, so only the latest change is applied
            // to the treatment info.
            this.WorkAreaVM.DentureEditorVM.UpdataTreatInfo(tooth, e.LastRelativeTransformation);
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CopyValueFromIPR()
        {
            // Cleared first so sites that no longer exist leave no stale values behind.
            trueIPRByToothNumber.Clear();
            foreach (IPRSiteInfo item in this.iprSpaceManager.IPRSiteInfos)
            {
                // Keyed by the site's Number. GetIPR with isNew false looks up the smaller tooth
                // number of a pair, so a site is only found when Number holds that value.
                trueIPRByToothNumber.Add(Convert.ToInt32(item.Number), item.TrueValue);
            }
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ToothMove(ToothBlockReference tbr,Boolean isLeft, Transformation trans)
        {        
            try
            {
                Int32 offsetToothIndex;
                // Unless a pair is locked, propagation never moves any tooth in this list, so
                // these teeth act as stop points.
                List<Int32> bigTooth = new List<Int32> { 3, 6, 8, 9, 11, 14,19,22,24,25,27,30 };
                Transformation newTrm = new Identity();

                Int32 toothIndex = Convert.ToInt32(tbr.EntityRefed.Num);
                // The jaw comes from the moved tooth, and teeth 17 and up are lower. A neighbour
                // across the midline, such as 17 for tooth 16, is not in this list, so ta is null
                // and the chain stops.
                DentalUpperLowerKind location = toothIndex >= 17 ? DentalUpperLowerKind.Lower : DentalUpperLowerKind.Upper;
                List<ToothBlockReference> allToothBlocks = this.ActiveViewportLayout.ToothBlockReferenceList().Where(p => p.ToothBlockLocationKind == location).ToList();

                // Example: moving tooth 4 with isLeft true targets tooth 5. From 5 the next target
                // is 6, which is in bigTooth, so an unlocked chain stops there.
                offsetToothIndex = isLeft ? toothIndex + 1 : toothIndex - 1;
                Boolean isLocked = GetToothLock(toothIndex, offsetToothIndex);

                // Old gaps on both sides of the neighbour come from the snapshot.
                Double rightIpr = GetIPR(offsetToothIndex, offsetToothIndex + 1, false);
                Double leftIpr = GetIPR(offsetToothIndex, offsetToothIndex - 1, false);

                // Live IPR sites around the moved tooth are updated here, before the new gaps are
                // read further down.
                this.IPRSpaceManager.UpdateAdjacentIPRSpaceWithTooth(toothIndex, this.IPRSpaceManager, null, null);

                ToothBlockReference ta = allToothBlocks.Where(w => Convert.ToInt32(w.EntityRefed.Num) == offsetToothIndex).SingleOrDefault();
                if (ta == null)
                    return;

                if (isLocked)
                {
                    // A locked neighbour takes the same transform and moves as a unit with the
                    // tooth. The bigTooth and range checks are skipped for it.
                    newTrm = trans;
                }
                else
                {
                    if (bigTooth.Contains(offsetToothIndex) || offsetToothIndex < 1 || offsetToothIndex > 32)
                        return;

                    // ToothList is zero-based, so tooth number n sits at index n - 1.
                    Tooth moveTooth = IODataBuffer.Instance.ToothList[toothIndex - 1];
                    Tooth offsetTooth = IODataBuffer.Instance.ToothList[offsetToothIndex - 1];

                    // The arch curve is cached per jaw and is built on first use.
                    Curve offsetToothZaxis = toothIndex <= 16 ? upperToothZAxisOffsetCurve : lowerToothZAxisOffsetCurve;
                    if (offsetToothZaxis == null)
                    {
                        List<ToothBlockReference> centralTeeth = allToothBlocks.Where(w => new List<Int32> { 8, 9, 24, 25 }.Contains(Convert.ToInt32(w.EntityRefed.Num))).ToList();
                        // The arch midpoint is the average of the two central incisors' facial
                        // axis points.
                        Point3D middle = (centralTeeth[0].FacialAxisPoint + centralTeeth[1].FacialAxisPoint) / 2;

                        List<ToothBlockReference> cuspidTeeth = allToothBlocks.Where(w => new List<Int32> { 6, 11, 22, 27 }.Contains(Convert.ToInt32(w.EntityRefed.Num))).ToList();
                        if (cuspidTeeth.Count != 2)
                        {
                            // When the first cuspid set does not give exactly two teeth, the
                            // adjacent numbers 5, 12, 21 and 28 are tried instead.
                            cuspidTeeth = allToothBlocks.Where(w => new List<Int32> { 5, 12, 21, 28 }.Contains(Convert.ToInt32(w.EntityRefed.Num))).ToList();
                        }

                        List<ToothBlockReference> molarTeeth = allToothBlocks.Where(w => new List<Int32> { 3, 14, 19, 30 }.Contains(Convert.ToInt32(w.EntityRefed.Num))).ToList();

                        // A degree-2 curve through five control points: molar, cuspid, incisor
                        // midpoint, cuspid, molar.
                        offsetToothZaxis = new Curve(2, new List<Point3D> { molarTeeth[0].FacialAxisPoint, cuspidTeeth[0].FacialAxisPoint, middle, cuspidTeeth[1].FacialAxisPoint, molarTeeth[1].FacialAxisPoint });

                        if (toothIndex > 16)
                            lowerToothZAxisOffsetCurve = offsetToothZaxis;
                        else
                            upperToothZAxisOffsetCurve = offsetToothZaxis;
                    }

                    Double newRightIpr = GetIPR(offsetToothIndex, offsetToothIndex + 1, true);
                    Double newLeftIpr = GetIPR(offsetToothIndex, offsetToothIndex - 1, true);

                    // All four IPR values are passed negated. The old and new gaps on each side of
                    // the neighbour decide how far it is shifted along the arch curve.
                    newTrm = cyleLio.Core.Utilities.ToothManager.Instance.NeighbourToothMove(moveTooth, offsetTooth, 0 - rightIpr, 0 - leftIpr, 0 - newRightIpr, 0 - newLeftIpr, offsetToothZaxis);
                }

                // Recursion continues from the neighbour with its own transform. It ends when a
                // neighbour is missing or excluded, or the computed transform is identity.
                if (!newTrm.IsIdentity())
                {
                    ta.TransformBy(newTrm);
                    ToothMove(ta, isLeft, newTrm);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Double GetIPR(Int32 t1, Int32 t2, Boolean isNew)
        {
            if (isNew)
            {
                // Matches a site for the pair in either order. It returns 0 when none exists, and
                // SingleOrDefault throws if more than one site matches.
                IPRSiteInfo ipr = this.IPRSpaceManager.IPRSiteInfos.Where(w => (Convert.ToInt32(w.ToothOne.Num) == t1 && Convert.ToInt32(w.ToothTwo.Num) == t2) || (Convert.ToInt32(w.ToothOne.Num) == t2 && Convert.ToInt32(w.ToothTwo.Num) == t1)).SingleOrDefault();
                if (ipr == null)
                    return 0;

                return ipr.TrueValue;
            }

            // When no key matches, SingleOrDefault yields a default pair, so the old gap reads as
            // 0.
            KeyValuePair<Int32, Double> physicalIpr = trueIPRByToothNumber.Where(w => w.Key == Math.Min(t1, t2)).SingleOrDefault();
            return physicalIpr.Value;
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Boolean GetToothLock(Int32 t1, Int32 t2)
        {
            // A pair with no IPR site counts as unlocked.
            IPRSiteInfo ipr = this.IPRSpaceManager.IPRSiteInfos.Where(w => (Convert.ToInt32(w.ToothOne.Num) == t1 && Convert.ToInt32(w.ToothTwo.Num) == t2) || (Convert.ToInt32(w.ToothOne.Num) == t2 && Convert.ToInt32(w.ToothTwo.Num) == t1)).SingleOrDefault();
            if (ipr == null)
                return false;

            return ipr.Locked;
        }
    }
}
