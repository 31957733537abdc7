/*
 * Keeps interproximal reduction (IPR) undo and redo, switches between edit modes, copies treatment
 * info into a plan step, counts a tooth's attachments, and builds and places attachments dropped
 * onto teeth. For IPR, do_r records every tooth's current axes and moves each tooth back to the
 * pose stored in the given IPRObj. ToothIPRApplyOperation and ToothIPRCancelOperation both call
 * do_r, write a record comment, then push each other onto the undo stack with the new snapshot, so
 * every undo can be redone. The drop methods return a new block reference through an out
 * parameter. AddAttachment then links it to a tooth, the viewport and the first plan step, and
 * subscribes to its moves so the manipulators follow.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Manipulation;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using cyleLio.Model.Attachments.Traditional.Linear;
using cyleLio.Model.Attachments.Traditional.Standard;
using cyleLio.Properties;
using cyleLio.Utilities;
using cyleLio.Windows.Controls;

using cymeTo.ClinicalDiagnosis;
using cymeTo.Core.Model;
using cymeTo.MethodAlgorithm;
using cymeTo.UndoRedoManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using cymeTo.Core.Extensions;
using cymeTo.StaticGingiva;
using cymeTo.Core;
using Point = System.Drawing.Point;
using System.Collections.ObjectModel;
using Orientation = System.Windows.Controls.Orientation;
using MessageBoxButton = cyleLio.Common.MessageBoxButton;
using PositionChangedEventArgs = cyleLio.Model.PositionChangedEventArgs;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// Handles attachment and teeth editing logic.
    /// </summary>
    public partial class DentureEditorViewModel : DentureViewerViewModel
    {
        #region mothods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IPRObj do_r(IPRObj iprObj1)
        {
            var iprObj2 = new IPRObj();
            // ToList takes a copy first, so the loop does not read the entity collection directly
            // while teeth are transformed.
            foreach (var tbr in ActiveViewportLayout.Entities.OfType<ToothBlockReference>().Where(a => a.LayerName == toothLayerName).ToList())
            {
                // The dictionary is created only once a tooth is found, so with no teeth on the
                // layer the returned Axis stays null.
                if (iprObj2.Axis is null)
                    iprObj2.Axis = new Dictionary<string, LocalAxis>();
                // The current frame is built from cloned values, so the stored snapshot is a
                // separate object from the vectors on the tooth that TransformBy then changes.
                var calculateAxis = new LocalAxis(tbr.EntityRefed.Position.DeepClone(), tbr.EntityRefed.BuccalVector.DeepClone(), tbr.EntityRefed.DistalVector.DeepClone(), tbr.EntityRefed.ExtrusionVector.DeepClone());
                // Keyed by tooth Id, so two teeth with the same Id make Add throw.
                iprObj2.Axis.Add(tbr.EntityRefed.Id, calculateAxis);
                // Teeth missing from iprObj1 are only recorded and stay where they are.
                if (!iprObj1.Axis.Keys.Contains(tbr.EntityRefed.Id))
                    continue;
                var localAxis = iprObj1.Axis[tbr.EntityRefed.Id];
                // Exact equality of origin and all three axes, so a tooth whose pose is unchanged
                // is neither transformed nor pushed to the buffer.
                if (calculateAxis.O == localAxis.O && (Point3D)calculateAxis.xAxis == (Point3D)localAxis.xAxis && (Point3D)calculateAxis.yAxis == (Point3D)localAxis.yAxis && (Point3D)calculateAxis.zAxis == (Point3D)localAxis.zAxis)
                    continue;
                // The transformation maps the current frame onto the stored one, which moves the
                // tooth back to its recorded pose.
                var transformation = LocalAxis.AxisTransformation(calculateAxis, localAxis);
                tbr.TransformBy(transformation);
                if (IsIPROn)
                    DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(tbr);
            }
            // Spaces are refreshed once, after every tooth has moved, so they reflect the final
            // state of all teeth together.
            if (IsIPROn)
                RefreshIPRSpaceWithCurrentToothState();
            //根据修改后的状态刷新IPR阈值
            ActiveViewportLayout.Invalidate();

            // The tooth pair, type and status are copied so the reverse operation logs the same
            // IPR entry.
            iprObj2.ToothNumLeft = iprObj1.ToothNumLeft;
            iprObj2.ToothNumRight = iprObj1.ToothNumRight;
            iprObj2.Type = iprObj1.Type;
            iprObj2.Status = iprObj1.Status;

            return iprObj2;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ToothIPRApplyOperation(IPRObj iprObj)
        {
            // The snapshot from do_r becomes the state that the pushed cancel operation will
            // restore.
            var revocationObj = do_r(iprObj);
            #region 执行Record中IPR操作和回退的操作

            // Status 0 logs with flag 0 and status 1 with flag 1; any other status logs nothing
            // but is still pushed for undo.
            if (revocationObj.Status == 0)
            {
                Plan.Record.GenerateIPRComments(Helper.ConvertToothNum(revocationObj.ToothNumLeft),
                    Helper.ConvertToothNum(revocationObj.ToothNumRight), revocationObj.Type, 0);
            }
            else if (revocationObj.Status == 1)
            {
                Plan.Record.GenerateIPRComments(Helper.ConvertToothNum(revocationObj.ToothNumLeft),
                    Helper.ConvertToothNum(revocationObj.ToothNumRight), revocationObj.Type, 1);
            }

            #endregion 执行Record中IPR操作和回退的操作
            // Pushing the cancel operation with this snapshot lets undo call
            // ToothIPRCancelOperation, which restores the poses held before this apply.
            UndoRedoManager.Instance().Push(ToothIPRCancelOperation, revocationObj, "");
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ToothIPRCancelOperation(IPRObj iprObj)
        {
            // The same restore as apply, but the flags below are reversed: status 0 logs 1 and
            // status 1 logs 0.
            var revocationObj = do_r(iprObj);
            #region 执行Record中IPR操作和回退的操作

            if (revocationObj.Status == 0)
            {
                Plan.Record.GenerateIPRComments(Helper.ConvertToothNum(revocationObj.ToothNumLeft),
                    Helper.ConvertToothNum(revocationObj.ToothNumRight), revocationObj.Type, 1);
            }
            else if (revocationObj.Status == 1)
            {
                Plan.Record.GenerateIPRComments(Helper.ConvertToothNum(revocationObj.ToothNumLeft),
                    Helper.ConvertToothNum(revocationObj.ToothNumRight), revocationObj.Type, 0);
            }
            #endregion
            // Pushing apply with the new snapshot lets redo restore the poses this cancel
            // replaced.
            UndoRedoManager.Instance().Push(ToothIPRApplyOperation, revocationObj, "");
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected internal void OnEditingCategoryChanged(EditingCategory category)
        {
            // When the editor is not editable, every category change is ignored.
            if (IsEditable)
            {
                switch (category)
                {
                    case EditingCategory.Arch:
                        // Tooth editing is ended before arch editing begins; the Tooth case below
                        // does not end arch editing first.
                        EndEditTooth();
                        BeginEditArch();
                        break;
                    case EditingCategory.ArchStop:
                        EndEditArch();
                        break;
                    case EditingCategory.IPR:
                        BeginEditIPR();
                        break;
                    case EditingCategory.IPRStop:
                        EndEditIPR();
                        break;
                    case EditingCategory.Tooth:
                        BeginEditTooth();
                        break;
                    case EditingCategory.ToothStop:
                        EndEditTooth();
                        break;
                    // Attachment and cut categories are accepted here but change nothing.
                    case EditingCategory.AttachAndCuts:
                        break;
                    case EditingCategory.AttachAndCutsStop:
                        break;
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected internal void ToggleToothMovementDifficulty()
        {
            HideToothMovementDifficulties = !HideToothMovementDifficulties;
        }
        /// <summary>
        /// 生成当前编辑步骤临床VM的治疗数据
        /// </summary>
        /// <param name="index"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateEditStep(int index, bool saveGingiva = true)
        {
            // The step gets a new collection of Clone() results, not the editor's own TreatInfos
            // objects.
            Plan.Steps[index].TreatInfos =
                new ObservableCollection<ToothTreatInfo>(TreatInfos.Select(x => (ToothTreatInfo)x.Clone()).ToList());
            // When saveGingiva is false, only treatment info is written to the step.
            if (saveGingiva)
            {
                SaveEditGingival(index);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetManipulatorCountByType(ToothBlockReference tbr)
        {
            int count = 0;
            foreach (var att in tbr.AttachmentSet)
            {
                if (att.Type == AttachmentType.OptimizationBulge || att.Type == AttachmentType.StandardBulge)
                {
                    count++;
                }
                else if (att.Type == AttachmentType.LinearCutout)
                {
                    if (att.Name != AttachmentNames.Increase1ooFlatSurAttName)
                    {
                        count++;
                    }
                }
            }

            return count;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetLinearCutoutManipulatorCountByType(ToothBlockReference tbr)
        {
            int count = 0;
            foreach (var att in tbr.AttachmentSet)
            {
                if (att.Type == AttachmentType.LinearCutout)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// 小兵片拖拽
        /// </summary>
        /// <param name="tbr"></param>
        /// <param name="attBaseName"></param>
        /// <param name="standardAttachment"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool StandardAttachmentDropped(ToothBlockReference tbr, string attBaseName, out StandardAttachmentBlockRef standardAttachment)
        {
            // A null name throws before anything is built.
            if (attBaseName == null)
            {
                throw new ArgumentNullException("attBaseName");
            }

            // Only these six names build an attachment. It is a three-millimetre size with an
            // identity transform, then fitted to the tooth.
            if (attBaseName is AttachmentNames.M3Attachment or AttachmentNames.F1Attachment
                or AttachmentNames.J1Attachment or AttachmentNames.R1Attachment or AttachmentNames.Plus1Attachment or AttachmentNames.Increase1ooFlatSurAttName)
            {
                standardAttachment = BuildStandardAttachment(attBaseName, string.Empty, tbr, AttachmentSizeType.ThreeMillimeter, new Identity());
                standardAttachment.AutoFittingAttachment(tbr);
            }
            else
            {
                // Other names give a null attachment but still return true, so callers must check
                // the out value for null.
                standardAttachment = null;
            }
            return true;
        }

        /// <summary>
        /// 切割槽拖拽
        /// </summary>
        /// <param name="tbr"></param>
        /// <param name="attachName"></param>
        /// <param name="linearAttachment"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LinearAttachmentDropped(ToothBlockReference tbr, string attachName, out LinearAttachmentBlockRef linearAttachment, Point3D cutoutCenterPoint = null, double offet = 0, double width = 0d, double height = 0d, bool? isLabial = null, Point3D start = null, Point3D end = null)
        {
            if (attachName == null)
            {
                throw new ArgumentNullException("attachName");
            }
            // Adding a Guid makes the block name unique even for the same attachment name on the
            // same tooth.
            var dynamicName = BlockNameManager.AttachBlockPreName + attachName + tbr.Num +
                              Guid.NewGuid().ToString();
            linearAttachment = null;

            //添加拉拔切割槽
            if (attachName.Contains(AttachmentNames.Cutout))
            {
                bool isLabialTmp = true;
                CutoutBlockReference cutoutBlockRef =null;
                // With a positive width and height and a known side, the cutout is built with its
                // manipulator and the given offset.
                if (width > 0 && height > 0 && isLabial != null)
                {
                    isLabialTmp = isLabial.Value;
                    cutoutBlockRef = CutoutBlockReference.GenerationCutoutBlockReferenceWithManipulator(tbr, null, dynamicName, System.Drawing.Color.LightSteelBlue, new Identity(), ActiveViewportLayout, offet, width, height, isLabial == true);
                }
                else if (isLabial == null)
                {
                    if (Helper.MessageBox(Rs.GetStringValue("Question_AddCutoutIsLabial"),
                            MessageBoxButton.YesNo))
                    {
                       
                        isLabialTmp = true;
                        cutoutBlockRef =
                            CutoutBlockReference.GenerationCutoutBlockReference(tbr, dynamicName, System.Drawing.Color.LightSteelBlue,
                                new Identity(), ActiveViewportLayout, centerPoint: cutoutCenterPoint);
                    }
                    else
                    {
                        isLabialTmp = false;
                        cutoutBlockRef =
                            CutoutBlockReference.GenerationCutoutBlockReference(tbr, dynamicName, System.Drawing.Color.LightSteelBlue,
                                new Identity(), ActiveViewportLayout, false,  centerPoint: cutoutCenterPoint);
                    }
                }
                else
                {
                    isLabialTmp = isLabial.Value;
                    cutoutBlockRef =
                        CutoutBlockReference.GenerationCutoutBlockReference(tbr, dynamicName, System.Drawing.Color.LightSteelBlue,
                            new Identity(), ActiveViewportLayout, isLabial.Value, centerPoint: cutoutCenterPoint);
                }

                if (cutoutBlockRef != null)
                {
                    cutoutBlockRef.IsLabial = isLabialTmp;
                    // 切割槽长度编辑器
                    cutoutBlockRef.CenterPointChanged += cutoutBlockRef_CenterPointChanged;
                    linearAttachment = cutoutBlockRef;
                }
            }
            //添加拉突
            if (attachName.Contains(AttachmentNames.XA_Curve_152) )
            {
                // The boolean passed here is false, while the limit-stop branch below passes true.
                linearAttachment = TowingHookBlockReference.GenerationTowingHookBlockReference(tbr, false, dynamicName, new Identity(), ActiveViewportLayout, start, end);
            }
            if (attachName.Contains(AttachmentNames.XBLimitStop_150))
            {
                linearAttachment = TowingHookBlockReference.GenerationTowingHookBlockReference(tbr, true, dynamicName, new Identity(), ActiveViewportLayout, start, end);
            }
            // An unrecognised name leaves the attachment null, so the method throws instead of
            // returning false.
            if (linearAttachment == null)
            {
                throw new Exception("linearAttachment can not be null!");
            }
            linearAttachment.TargetNum = tbr.Num;
            // Name is the plain attachName, not the unique dynamicName used for the block.
            linearAttachment.Name = attachName;
            linearAttachment.MaterialName = Helper.LinearAttachment_Normal;
            return true;
        }
        /// <summary>
        /// 添加牙科器材
        /// </summary>
        /// <param name="attachmentBase"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddAttachment(AttachmentBaseBlockRef attachmentBase, ToothBlockReference tbr = null)
        {
            // When no tooth is given, the tooth-layer tooth whose Pos equals the attachment's
            // TargetPos is used. SingleOrDefault throws if more than one tooth matches.
            if (tbr == null)
            {
                tbr = ActiveViewportLayout.Entities.SingleOrDefault(a =>
                    a is ToothBlockReference && a.LayerName == toothLayerName &&
                    (a as ToothBlockReference).Pos == attachmentBase.TargetPos) as ToothBlockReference;
            }
            if (tbr == null)
            {
                throw new Exception("Target can not be empty");
            }
            // The attachment is added both to the tooth's set and to the viewport entities, so it
            // is counted per tooth and drawn.
            tbr.AttachmentSet.Add(attachmentBase);
            ActiveViewportLayout.Entities.Add(attachmentBase);
            // Only new attachments are listed by Id and added to the first step.
            if (attachmentBase.NewAttachment)
            {
                AddAttachmentList.Add(attachmentBase.Id);
                // The first step keeps the plan's attachments until they are submitted (ClearAttachment
                // takes them out there); the attachment refresh keeps on screen only those listed there.
                var firstStep = Plan.Steps.First() as DentalTreatmentStep;
                if (firstStep.Attachments == null)
                    firstStep.Attachments = new System.Collections.ObjectModel.ObservableCollection<Core.Model.Attachment>();
                firstStep.Attachments.Add(attachmentBase.Attachment);
            }
            // Removing the handler before adding it means that adding the same attachment twice
            // still leaves only one subscription.
            attachmentBase.PositionChanged -= AttachmentBase_PositionChanged;
            attachmentBase.PositionChanged += AttachmentBase_PositionChanged;
            // 实体修改重绘
            ActiveViewportLayout.Invalidate();
            // This runs after every add, whether the attachment is new or not.
            WashExterneArch();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AttachmentBase_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            try
            {
                (this).AttachmentManipulators.ForEach(a => a.Synchronize(e));
            } catch(Exception ex)
            {
                // Errors are logged rather than rethrown, so a failing manipulator does not reach
                // the code that raised the event; manipulators after it in the list are not
                // synchronised.
                GlobalManager.MM.OutputError(ex.Source, ex.StackTrace, ex.Message);
            }
        }



        #endregion mothods
    }
}
