/*
 * Holds editor view-model helpers for tooth selection, tooth colouring, step write-back, undo and
 * attachment edits. A selection change either ends the manipulation and redraws or rebuilds the
 * manipulator for the selected tooth. Highlighting walks a cached list of tooth block references,
 * filling the cache from the active layout on first use. Attachment edits take two routes: a
 * cutout centre move is copied into the first plan step's attachment record and marks the plan
 * modified. An attachment move is undone by translating the block back and then pushing a new
 * entry onto the undo/redo manager.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using cyleLio.Common;
using cyleLio.Common.Extensions;
using cyleLio.Core;
using cymeTo.Core.Extensions;
using cyleLio.Core.Model;
using cyleLio.Helpers;
using cyleLio.Model;
using cyleLio.Model.Attachments.Traditional.Linear;
using cymeTo.UndoRedoManager;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 编辑视图模型里各部分调用、却没有写出的方法与字段
    /// </summary>
    public partial class DentureEditorViewModel
    {
        private ObservableCollection<ToothMovementDifficultyInfo> toothMovementDifficulties;   // ToothMovementDifficulties
        private bool autoAdjust;                 // AutoAdjust
        private bool keepCurrent;                 // KeepCurrent
        private bool noIPR;                 // NoIPR
        private DateTime leftButtonPressTime;             // 牙齿编辑时按下鼠标的时刻

        /// <summary>
        /// 选中的牙或操作方式变了：没有选中的牙时收起操纵器，否则按当前方式重建
        /// </summary>
        private void _selectedToothChange()
        {
            // With no tooth selected, the manipulator is ended and the layout redrawn at once. The
            // layout null check lets this run before any layout exists.
            if (SelectedTooth == null)
            {
                EndManipulatingTooth();
                if (ActiveViewportLayout != null)
                    ActiveViewportLayout.Invalidate();
                return;
            }
            ResetManipulatingTooth();
        }

        /// <summary>
        /// 旋转方式换成默认的伸长/压低操纵器
        /// </summary>
        private void ApplyDefaultToothManipulator()
        {
            ToothManipulatingMode = cyleLio.Common.ToothManipulatorType.TranslationExtruOrIntru;
        }

        /// <summary>
        /// 选中的牙用 selectedMaterial，其余用 otherMaterial
        /// </summary>
        private void HighlightSelected(string toothId, string selectedMaterial, string otherMaterial)
        {
            // The block references are read from the active layout only while the cache is empty;
            // later calls reuse them. For example, with toothId "11", the block whose referenced
            // entity has Id "11" gets selectedMaterial and every other block gets otherMaterial.
            if (toothBlockReferenceList == null)
                toothBlockReferenceList = ActiveViewportLayout.ToothBlockReferenceList();
            foreach (var tbr in toothBlockReferenceList)
            {
                // Blocks that reference no entity keep their current material.
                if (tbr.EntityRefed == null)
                    continue;
                ChangeToothColor(tbr, tbr.EntityRefed.Id == toothId ? selectedMaterial : otherMaterial);
            }
        }

        private void SetToothMaterialName(ToothBlockReference blockReference, string materialName)
        {
            ChangeToothColor(blockReference, materialName);
        }

        /// <summary>
        /// 恢复上/下颌的默认材质（咬合模式下用半透明材质）
        /// </summary>
        private void SetToothMaterialName(ToothBlockReference blockReference, bool occlus)
        {
            ChangeToothColor(blockReference, occlus);
        }

        /// <summary>
        /// 调弓之后把当前牙位写回医生最终步骤
        /// </summary>
        private void UpdateDoctorStep(DentalTreatmentStep step)
        {
            if (step == null)
                return;
            // A step that is no longer in Plan.Steps gives -1, and nothing is written. IsModify is
            // set only when the write-back happened.
            int index = Plan.Steps.IndexOf(step);
            if (index < 0)
                return;
            UpdateEditStep(index);
            IsModify = true;
        }

        /// <summary>
        /// 出错时撤回最近一次操作
        /// </summary>
        private void UndoOperation()
        {
            UndoRedoManager.Instance().Undo();
        }

        /// <summary>
        /// 新加附件之后收起外部画的牙弓曲线
        /// </summary>
        private void WashExterneArch()
        {
            var mainWindow = Helper.GetMainWindow();
            // Each link from the main window down to the edit bar is checked, so with no edit bar
            // shown nothing is cleared.
            if (mainWindow == null || mainWindow.wa == null || mainWindow.wa.viewportLayouts == null || mainWindow.wa.viewportLayouts.EditBar3D == null)
                return;
            mainWindow.wa.viewportLayouts.EditBar3D.ClearArchAndArchControlPoint();
        }

        /// <summary>
        /// 切割槽中心移动后写回第一步里的附件记录
        /// </summary>
        private void cutoutBlockRef_CenterPointChanged(object sender, CutoutBlockReference.PointChangedEventArgs e)
        {
            var cutout = sender as CutoutBlockReference;
            if (cutout == null || e.NewPoint == null || Plan == null)
                return;
            // The record is searched for only in the first step, by the cutout's Id. If the first
            // step is not a DentalTreatmentStep or has no matching record, nothing is copied, but
            // the plan is still marked modified.
            var step = Plan.Steps.First() as DentalTreatmentStep;
            var record = step == null ? null : step.Attachments.FirstOrDefault(a => a.Id == cutout.Id);
            if (record != null)
                record.CutoutCenter = e.NewPoint.DeepClone();
            IsModify = true;
        }

        /// <summary>
        /// 外部读入的附件建成附件块加到牙上
        /// </summary>
        private void AddAttachmentFromOutside(cyleLio.Core.Model.Attachment attachmentInfo)
        {
            var attachment = CreateAttachmentFromInfo(attachmentInfo);
            // Attachment info that cannot be built into a block (null) is ignored.
            if (attachment != null)
                AddAttachment(attachment, null);
        }

        /// <summary>
        /// 附件移动的撤销/重做：从新位置移回旧位置，再压入反向操作
        /// </summary>
        private void UndoRedo_AttachmentMove(AttachmentObj attaObj)
        {
            // The attachment is found by Id among the active layout's entities; SingleOrDefault
            // throws if two entities share that Id.
            var attachment = ActiveViewportLayout.Entities.OfType<cyleLio.Model.Attachments.AttachmentBaseBlockRef>().SingleOrDefault(p => p.Id == attaObj.Atta.Id);
            if (attachment != null && attaObj.OldMovePoint != null && attaObj.NewMovePoint != null)
            {
                // The vector runs from NewMovePoint to OldMovePoint, so the block moves back. For
                // example, a move from (0,0,0) to (2,0,0) gives (-2,0,0). The block is moved only
                // when it was found and both points exist, but the layout is redrawn in every
                // case.
                var transformation = new devDept.Geometry.Transformation();
                transformation.Translation(new devDept.Geometry.Vector3D(attaObj.NewMovePoint, attaObj.OldMovePoint));
                attachment.TransformBy(transformation);
            }
            ActiveViewportLayout.Invalidate();
            var reverse = attaObj;
            reverse.OldMovePoint = attaObj.NewMovePoint;
            reverse.NewMovePoint = attaObj.OldMovePoint;
            UndoRedoManager.Instance().Push(UndoRedo_AttachmentMove, reverse, string.Empty);
        }
    }
}
