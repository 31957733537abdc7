/*
 * Switches the editor into and out of a doctor-step display, and saves the attachments shown on
 * screen into the plan's first step. Entering the mode shows the last step, subscribes each tooth
 * to position changes and marks the teeth listed in LockedToothList. Leaving it shows the first
 * step again, records which teeth were locked, and then calls Submited to store the attachments.
 * The file also applies the stored per-tooth transformations, recalculates tooth movement
 * difficulties and forces viewports to refresh. The arch width and overjet/overbite windows are
 * kept in fields, so a second call updates the open window instead of opening another.
 */
using devDept.Eyeshot;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Common.Extensions;
using cyleLio.Core.Model;
using cyleLio.Helpers;
using cyleLio.Manipulation;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using cyleLio.Model.Attachments.Traditional.Linear;
using cyleLio.View.DialogViews;
using cyleLio.Windows.Controls;
using cymeTo.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ToothManipulatorBase = cyleLio.Manipulation.ToothManipulatorBase;

namespace cyleLio.ViewModel
{
    public partial class DentureEditorViewModel : DentureViewerViewModel
    {
        /// <summary>
        /// 完成牙齿外形刷新，表面细化及（专业）牙齿位置刷新
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshDoctorFinalStepAllDenture(bool IsDoctorStep)
        {
            // Any exception is logged with its message and stack trace and then thrown again to
            // the caller.
            try
            {
                if (IsDoctorStep)
                {
                    // The gallery views and the attachments both move to the last step. On an
                    // empty step list LastOrDefault yields null, and that null is passed on.
                    this.RefreshSpecifiedStepAllGalleryViewMode(this.Plan.Steps.LastOrDefault());
                    this.WorkAreaVM.DentureViewerVM.RefreshAttachmentWithSpecifiedStep(ActiveViewportLayout, this.Plan.Steps.LastOrDefault());
                    // With IPR on, each tooth's entry in DesignDataBuffer is updated from its
                    // current block reference.
                    if (this.IsIPROn)
                    {
                        if (null != ActiveViewportLayout)
                        {
                            foreach (ToothBlockReference tooth in ActiveViewportLayout.ToothBlockReferenceList())
                            {
                                DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(tooth);
                            }
                        }

                    }
                    // The handler added here is removed in the else branch. Entering twice without
                    // leaving in between would subscribe a tooth twice, and it would then receive
                    // duplicate notifications.
                    foreach (var toothbr in ActiveViewportLayout.ToothBlockReferenceList())
                    {
                        toothbr.PositionChanged += this.ToothBlockReference_PositionChanged;
                        // A tooth is matched to a locked number by Num. The Bracket_Normal
                        // material goes on whichever surface is shown: SurTooth if it exists, else
                        // the beautify surfaces when the entity is not a new surface, else the
                        // referenced entity itself.
                        if (this.LockedToothList != null)
                        {
                            foreach (var lockedNum in this.LockedToothList)
                            {
                                if (toothbr.Num == lockedNum)
                                {
                                    if (null != toothbr.SurTooth)
                                    {
                                        toothbr.SurTooth.MaterialName = Helper.Bracket_Normal;
                                    }
                                    else if (!toothbr.EntityRefed.IsNewSurface && toothbr.BeautifySurfaceTooth.Count() > 0)
                                    {
                                        foreach (var booDefineBlockReference in toothbr.BeautifySurfaceTooth)
                                        {
                                            booDefineBlockReference.MaterialName = Helper.Bracket_Normal;
                                        }
                                        toothbr.BeautifySurfaceTooth[0].MaterialName = Helper.Bracket_Normal;
                                    }
                                    else
                                    {
                                        toothbr.EntityRefed.MaterialName = Helper.Bracket_Normal;
                                    }
                                    toothbr.IsLocked = true;
                                    // The break stops at the first match, so a number listed more
                                    // than once in LockedToothList marks its tooth only once.
                                    break;
                                }
                            }
                        }
                    }

                    // The gingiva is rebuilt after the teeth have changed step, so it follows
                    // their new positions. The layout is then invalidated to redraw.
                    this.RefreshGingivaWithTooth(ActiveViewportLayout);
                    ActiveViewportLayout.Invalidate();
                }
                else
                {
                    // Manipulation is ended before handlers are removed and selection is cleared.
                    this.EndManipulatingTooth();

                    foreach (var toothbr in ActiveViewportLayout.ToothBlockReferenceList())
                    {
                        toothbr.PositionChanged -= this.ToothBlockReference_PositionChanged;
                        toothbr.Selected = false;
                        // The lock flag is moved back into LockedToothList so the next doctor-step
                        // call can restore it. The list is not cleared first, so a number may be
                        // added again; the break above makes such repeats harmless.
                        if (toothbr.IsLocked)
                        {
                            toothbr.IsLocked = false;
                            this.LockedToothList.Add(toothbr.Num);
                        }
                    }

                    // The display returns to the first step and the gingiva is rebuilt before the
                    // attachments are saved into that step.
                    this.RefreshSpecifiedStepAllGalleryViewMode(this.Plan.Steps.First());
                    this.RefreshGingivaWithTooth(ActiveViewportLayout);
                    this.Submited();
                }
            }
            catch (Exception ex)
            {
                Helper.Log(ex.Message, ex.StackTrace);
                throw ex;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Submited()
        {
            // If the first step is not a DentalTreatmentStep, the as cast yields null and the
            // overload throws ArgumentNullException.
            Submited((this.Plan.Steps.First() as DentalTreatmentStep), this.ActiveViewportLayout);
        }

        /// <summary>
        /// 保存附件数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Submited(DentalTreatmentStep firstStep, ViewportLayout viewportLayout)
        {
            // Only the step is checked for null; viewportLayout is used directly.
            if (null == firstStep) throw new ArgumentNullException("方案或步骤为空");
            // Every attachment block reference among the viewport entities is converted, and
            // firstStep.Attachments is replaced with a new collection. Attachments removed from
            // the view therefore also disappear from the stored step.
            var attachment = viewportLayout.Entities.OfType<AttachmentBaseBlockRef>();

            List<Core.Model.Attachment> listAtt = new List<Core.Model.Attachment>();
            foreach (var singleAttachment in attachment)
            {
                Core.Model.Attachment attModel = SynchAttachmentBaseToAttachmentData(singleAttachment);

                listAtt.Add(attModel);
            }
            firstStep.Attachments = new ObservableCollection<Core.Model.Attachment>(listAtt);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static cyleLio.Core.Model.Attachment SynchAttachmentBaseToAttachmentData(AttachmentBaseBlockRef singleAttachment)
        {
            // Type and size enums are stored as ints. The origin and axes are deep clones, so the
            // model does not share point objects with the live entity.
            Core.Model.Attachment attModel = new Core.Model.Attachment();
            attModel.Id = singleAttachment.Id;
            attModel.TargetNum = singleAttachment.TargetNum;
            attModel.AttachmentType = (int)singleAttachment.Type;
            attModel.AttachmentSize = (int)singleAttachment.CurrentSizeType;
            attModel.Position = singleAttachment.LocalOriginal.DeepClone();
            attModel.LocalAxisX = singleAttachment.LocalAxisX.DeepClone();
            attModel.LocalAxisY = singleAttachment.LocalAxisY.DeepClone();
            attModel.LocalAxisZ = singleAttachment.LocalAxisZ.DeepClone();
            attModel.BlockName = singleAttachment.BlockName;
            // Only cutout attachments set CutoutCenter and IsLabial; for other types these keep
            // the values a new Attachment starts with.
            if (singleAttachment is CutoutBlockReference)
            {
                var attSingle = singleAttachment as CutoutBlockReference;
                attModel.CutoutCenter = attSingle.CenterPoint.DeepClone();
                attModel.IsLabial = singleAttachment.IsLabial;
            }
            attModel.Name = singleAttachment.Name;
            // A new Transformation is built from the entity's matrix, read row by row, instead of
            // keeping a reference to the entity's own.
            attModel.Transformation = new Transformation(singleAttachment.Transformation.MatrixAsVectorByRow, true);
            return attModel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshDoctorFinalStepSpecifiedDenture(DentureControl viewportLayout)
        {
            // With 3D controls on, the last step is shown and the stored transforms are applied
            // below. Otherwise the step at StepIndex is shown and the method returns at once.
            if (this.Is3DControlsOn)
            {
                RefreshSpecifiedStep(viewportLayout, this.Plan.Steps.LastOrDefault());
            }
            else
            {
                RefreshSpecifiedStep(viewportLayout, this.Plan.Steps[this.StepIndex]);
                return;
            }
            // ToothTransDic is keyed by block name. Its transforms are multiplied into
            // TransformationEnhance in list order: with entries A then B, T becomes T*A*B. Only
            // teeth whose EntityData is null are changed.
            if (this.ToothTransDic.Count == 0) return;
            foreach (ToothBlockReference tooth in viewportLayout.ToothBlockReferenceList())
            {
                if (this.ToothTransDic.Keys.Contains(tooth.BlockName) && tooth.EntityData == null)
                {
                    foreach (var tran in this.ToothTransDic[tooth.BlockName])
                    {
                        tooth.TransformationEnhance *= tran;
                    }
                }
            }

            viewportLayout.Invalidate();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalculatorFaceTooth(DentalTreatmentStep step)
        {
            // The method returns quietly on a null step, when difficulties are hidden, or when no
            // calculator exists. The step is not used further; the teeth come from Plan.Denture.
            if (null == step) return;
            if (HideToothMovementDifficulties) return;
            if (_toothMovementDifficultyCalculator == null) return;
            Core.Model.ToothBase[] teethData = Plan.Denture.Teeth.ToArray();
            // A new collection replaces the old one rather than the old one being edited.
            ToothMovementDifficulties = new ObservableCollection<ToothMovementDifficultyInfo>(_toothMovementDifficultyCalculator.Calculate(teethData));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshShow(DentalTreatmentStep step)
        {
            if (null == step) return;
            if (null == AllViewportLayouts)
                return;

            // Each viewport's own Context is set to null and then assigned back, which sends it
            // through the Context setter again.
            foreach (var d in AllViewportLayouts)
            {
                var context = d.Context;
                d.Context = null;
                d.Context = context;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndManipulationHandler(ToothManipulatorBase manipulator)
        {
        }

        /// <summary>
        /// 打开牙弓宽度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal void BeginEditArch()
        {
            if (null == ActiveViewportLayout) return;
            // Both jaws are shown from the front-bottom view, animated according to the layout's
            // AnimateCamera setting, before the arch width display is switched on.
            ActiveViewportLayout.ViewMode = ToothViewMode.Both;
            ActiveViewportLayout.SetView(viewType.vcFrontFaceBottom, true, ActiveViewportLayout.AnimateCamera, 100, false);
            this.ActiveViewportLayout.Invalidate();
            ToggleArchWidth(true);
        }
        /// <summary>
        /// 刷新牙弓宽度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshArchWidthView(bool on)
        {
            try
            {
                if (on)
                {
                    // The calculation data is refreshed before UpperArchData and LowerArchData are
                    // read. The overjet view passes false as the second argument here.
                    this.RefreshCalcData(2, true);
                    if (null != archWidthView)
                    {
                        // The lists are set to null before being reassigned, so the view sees a
                        // change even when the same collection instance is passed back.
                        archWidthView.UpperArchDataList = null;
                        archWidthView.LowerArchDataList = null;
                        archWidthView.UpperArchDataList = this.UpperArchData;
                        archWidthView.LowerArchDataList = this.LowerArchData;
                    }
                    else
                    {
                        // The window is created only when the field is null, and CloseArchWidth is
                        // attached to its OnClosed event.
                        archWidthView = new ArchWidthView();
                        archWidthView.UpperArchDataList = this.UpperArchData;
                        archWidthView.LowerArchDataList = this.LowerArchData;
                        archWidthView.OnClosed += CloseArchWidth;
                        archWidthView.Show();
                    }
                }
                else
                {
                    if (null != archWidthView)
                    {
                        // The window is closed, its handler detached and the field cleared, so the
                        // next call with on set creates a new window.
                        archWidthView.Close();
                        archWidthView.OnClosed -= CloseArchWidth;
                        archWidthView = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the doctor-step method, the exception is thrown again without being
                // logged.
                throw ex;
            }
        }
        /// <summary>
        /// 刷新牙齿覆合视图
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshOverjetAndOverbiteView(bool on)
        {
            try
            {
                if (on)
                {
                    // The calculation data is refreshed before OverjetData and OverbiteData are
                    // read.
                    this.RefreshCalcData(2, false);
                    if (null != overjetAndOverbiteView)
                    {
                        // As with the arch view, the lists are set to null and then reassigned so
                        // the window sees a change even for the same instances.
                        overjetAndOverbiteView.OverjetDataList = null;
                        overjetAndOverbiteView.OverbiteDataList = null;
                        overjetAndOverbiteView.OverjetDataList = this.OverjetData;
                        overjetAndOverbiteView.OverbiteDataList = this.OverbiteData;
                    }
                    else
                    {
                        // The window is created only when the field is null, and
                        // CloseOverjetAndOverbite is attached to its OnClosed event.
                        overjetAndOverbiteView = new OverjetAndOverbiteView();
                        overjetAndOverbiteView.OverjetDataList = this.OverjetData;
                        overjetAndOverbiteView.OverbiteDataList = this.OverbiteData;
                        overjetAndOverbiteView.OnClosed += new OverjetAndOverbiteView.onClosed(CloseOverjetAndOverbite);
                        overjetAndOverbiteView.Show();
                    }
                }
                else
                {
                    if (null != overjetAndOverbiteView)
                    {
                        // The window is closed, its handler detached and the field cleared, so the
                        // next call with on set opens a fresh window.
                        overjetAndOverbiteView.Close();
                        overjetAndOverbiteView.OnClosed -= CloseOverjetAndOverbite;
                        overjetAndOverbiteView = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is thrown again without being logged.
                throw ex;
            }

        }
    }
}
