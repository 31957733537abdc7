/*
 * Replays single-tooth moves for the full-arch editor's undo and redo, and keeps each tooth's
 * treatment data in step with its pose. TransUndo applies a recorded matrix and pushes TransRedo;
 * TransRedo applies the inverse and pushes TransUndo, both with the same TransObj. Each writes the
 * manipulator value into the tooth entity and its TreatInfos entry, maintains the per-tooth matrix
 * list in ToothTransDic, and reverts the plan on any exception. UpdataTreatInfo folds a relative
 * move into TreatInfos, and RefreshDoctorFinalStepAllDenture wires or unwires position events and
 * locks as the 3D controls toggle.
 */
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Manipulation;
using cyleLio.Model;
using cyleLio.Windows.Controls;
using cymeTo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Windows.Media;
using cyleLio.Common.Extensions;
using cyleLio.Common;
using System.Xml.Linq;
using System.Diagnostics;

using cymeTo.Algorithm3D;
using ToothManipulatorType = cyleLio.Common.ToothManipulatorType;

namespace cyleLio.ViewModel
{
    //全牙弓编辑视图模型
    public partial class DentureEditorViewModel : DentureViewerViewModel
    {
        #region 方法
        #region EditorWIndow的View事件实现

        /// <summary>
        /// 撤销全弓时
        /// </summary>
        /// <param name="transObj">变换数据封装</param>
        private void TransUndo(TransObj transObj)
        {
            // Any failure below reverts the plan, logs, and rethrows, so a half-applied step does
            // not stay in the plan while the caller still sees the exception.
            try
            {
                // The stored matrix is used as recorded, not inverted; TransRedo applies its
                // inverse, so the two methods reverse each other's geometry.
                Transformation trans = new Transformation(transObj.Trans.Matrix);
                // SingleOrDefault throws if two teeth share the same id; if none matches, tbr
                // is null and the next line throws, which the catch turns into a plan revert.
                // Applied after the current pose, as the move (TransTooth) and the undo did.
                var tbr = (ToothBlockReference)ActiveViewportLayout.Entities.SingleOrDefault(t => t is ToothBlockReference b && b.ID == transObj.ToothId);
                tbr.TransformBy(trans);

                // true selects NewValue; the call also ends any active manipulator and clears the
                // selection before writing the field.
                ApplyManipulatorValue(transObj, tbr, true);
                // Comments are regenerated after the new value is in place, so they read the
                // updated fields.
                Plan.Record.GenerateToothComments(Common.Helper.ConvertToothNum(tbr.Num));

                // Creates the tooth's list on first use; each applied matrix is appended so the
                // list mirrors the moves currently on the tooth.
                if (!ToothTransDic.Keys.Contains(transObj.ToothId))
                {
                    ToothTransDic[transObj.ToothId] = new List<Transformation>();
                }
                ToothTransDic[transObj.ToothId].Add(trans);

                // IPR spacing depends on tooth positions, so this tooth's buffered data is
                // refreshed before the spaces are recomputed.
                if (IsIPROn)
                {
                    cyleLio.Model.DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(tbr);
                    RefreshIPRSpaceWithCurrentToothState();
                }

                ActiveViewportLayout.Invalidate();

                // Registers the opposite operation with the same TransObj, so the next undo/redo
                // request calls TransRedo on it.
                cymeTo.UndoRedoManager.UndoRedoManager.Instance()
                    .Push(TransRedo, transObj, "");
            }
            catch (Exception e)
            {
                Plan.Revert();
                Helper.Log(e.Message, e.StackTrace);
                throw e;
            }

        }

        /// <summary>
        /// 重做全弓时
        /// </summary>
        /// <param name="transObj">变换数据封装</param>
        private void TransRedo(TransObj transObj)
        {
            try
            {
                Transformation trans = new Transformation(transObj.Trans.Matrix);
                // Inverting moves the tooth back by exactly what TransUndo applied, e.g. a matrix
                // translating 0.5 along X is reversed by one translating -0.5.
                trans.Invert();
                var tbr = (ToothBlockReference)ActiveViewportLayout.Entities.SingleOrDefault(t => t is ToothBlockReference b && b.ID == transObj.ToothId);
                tbr.TransformBy(trans);  //逆转一次

                // false restores OldValue into the entity field and its TreatInfos entry.
                ApplyManipulatorValue(transObj, tbr, false);

                // Takes off the most recent recorded matrix, balancing TransUndo's Add; the checks
                // leave a missing or empty list untouched.
                if (ToothTransDic.Keys.Contains(transObj.ToothId) && ToothTransDic[transObj.ToothId].Count != 0)
                {
                    ToothTransDic[transObj.ToothId].Remove(ToothTransDic[transObj.ToothId].LastOrDefault());
                }

                if (IsIPROn)
                {
                    cyleLio.Model.DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(tbr);
                    RefreshIPRSpaceWithCurrentToothState();
                }

                // Sums all seven movement fields, and the total is passed with the tooth number to
                // refresh that tooth's comment, e.g. 0.5 and -0.2 with the rest zero gives 0.3.
                double Offset = tbr.EntityRefed.IntrusionExtrusion
                    + tbr.EntityRefed.TranslationBuccalLingual
                    + tbr.EntityRefed.TranslationMesialDistal
                    + tbr.EntityRefed.RotationMesialDistal
                    + tbr.EntityRefed.AngulationMesialDistal
                    + tbr.EntityRefed.OverturnRootTorqueAngle
                    + tbr.EntityRefed.OverturnCrownTipAngle;

                Plan.Record.RefereshSpecifiedToothComment(tbr.Num, Offset);

                ActiveViewportLayout.Invalidate();

                cymeTo.UndoRedoManager.UndoRedoManager.Instance()
                    .Push(TransUndo, transObj, "");
            }
            catch (Exception e)
            {
                Plan.Revert();
                Helper.Log(e.Message, e.StackTrace);
                throw e;
            }
        }

        /// <summary>
        /// Writes one manipulator field, chosen by ManipulatingMode, both on the tooth entity and
        /// on its TreatInfos entry; a mode without a case changes nothing.
        /// </summary>
        private void ApplyManipulatorValue(TransObj transObj, ToothBlockReference tbr, bool applyNewValue)
        {
            // Ends any active manipulator first so its handle does not stay attached to the pose
            // being replaced.
            EndManipulatingTooth();
            if (SelectedTooth != null)
            {
                SelectedTooth = null;
            }

            Double val;
            if (applyNewValue)
            {
                val = transObj.NewValue;
            }
            else
            {
                val = transObj.OldValue;
            }
            // tbr.Num is one-based: tooth "3" maps to TreatInfos[2]; a non-numeric Num makes
            // Convert.ToInt32 throw, which both callers' catch blocks handle.
            int index = (Convert.ToInt32(tbr.Num) - 1);
            switch (transObj.ManipulatingMode)
            {
                case ToothManipulatorType.TranslationExtruOrIntru:
                    tbr.EntityRefed.IntrusionExtrusion = val;
                    TreatInfos[index].TranslationExtrusionDelta = val;
                    break;
                case ToothManipulatorType.TranslationBuccalOrLingual:
                    tbr.EntityRefed.TranslationBuccalLingual = val;
                    TreatInfos[index].TranslationBuccalDelta = val;
                    break;
                case ToothManipulatorType.TranslationMesialOrDistal:
                    tbr.EntityRefed.TranslationMesialDistal = val;
                    TreatInfos[index].TranslationMesialDelta = val;
                    break;
                case ToothManipulatorType.RotationTransverse:
                    tbr.EntityRefed.RotationMesialDistal = val;
                    TreatInfos[index].RotationTraverseAngle = val;
                    break;
                case ToothManipulatorType.RotationCrownAngulation:
                    tbr.EntityRefed.AngulationMesialDistal = val;
                    TreatInfos[index].RotationCrownAxisAngle = val;
                    break;
                case ToothManipulatorType.RotationRootTorque:
                    tbr.EntityRefed.OverturnRootTorqueAngle = val;
                    TreatInfos[index].OverturnRootTorqueAngle = val;
                    break;
                case ToothManipulatorType.RotationCrownTip:
                    tbr.EntityRefed.OverturnCrownTipAngle = val;
                    TreatInfos[index].OverturnCrownTipAngle = val;
                    break;
            }
        }

        /// <summary>
        /// 对TreatInfos相应元素的相应属性赋值
        /// </summary>	
        /// <param name="tbr">牙齿操作对应的牙齿模型</param>
        /// <param name="relativeTransformation">相对变换矩阵</param>
        public void UpdataTreatInfo(ToothBlockReference tbr, Transformation relativeTransformation)
        {
            //索引处理
            int index = GetToothBlockReferenceIndexOfToothArray(tbr);
            // A frame at the tooth position with world axes; conjugating by it re-expresses the
            // relative transform about that point before it is split into translation and
            // rotation.
            Transformation toInit = TransformAlgorithms.GetCoordinationTransformation(tbr.Position, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
            Transformation toInitInvert = (Transformation)toInit.Clone();
            toInitInvert.Invert();
            // The tooth's stored rotation vector as a matrix, so the new rotation can be composed
            // onto it.
            Transformation toInitRotation = TransformAlgorithms.GetRotation(TreatInfos[index].Rotation, Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
            Transformation translationMatrix;
            Transformation rotationMatrix;
            TransformAlgorithms.Decompose((toInitInvert * relativeTransformation) * toInit, out translationMatrix, out rotationMatrix);
            TreatInfos[index].RealTransformation = (Transformation)tbr.TransformationEnhance.Clone();
            // Rotation accumulates by matrix composition, the new rotation applied after the
            // stored one, then converted back to a vector; it is not added component-wise like
            // Translation.
            TreatInfos[index].Rotation = TransformAlgorithms.RotationMatrixToVector(rotationMatrix * toInitRotation);
            // Translation accumulates by vector addition, so repeated moves sum: 1 then 2 along X
            // gives 3.
            TreatInfos[index].Translation += TransformAlgorithms.TranslationMatrixToVector(translationMatrix);
            // RealTransformation and RealTrans each receive their own clone of the tooth's current
            // full transformation.
            TreatInfos[index].RealTrans = (Transformation)tbr.TransformationEnhance.Clone();
            // Flags the design as having unsaved changes.
            IsModify = true;
        }

        /// <summary>
        /// Maps the referenced entity's one-based number to a zero-based TreatInfos index, e.g.
        /// "12" gives 11.
        /// </summary>
        public int GetToothBlockReferenceIndexOfToothArray(ToothBlockReference toothbaseBlockReference)
        {
            return Convert.ToInt32((toothbaseBlockReference.EntityRefed.Num)) - 1;
        }

        /// <summary>
        /// 通过牙齿标号返回TreatInfos集中对应牙齿的InfoIndex
        /// </summary>
        /// <param name="id">牙齿标号</param>
        /// <returns>TreatInfos集中该牙齿的InfoIndex，怎样InfoIndex没获得则返回-1</returns>
        public int GetToothBlockReferenceIndexOfToothArray(string id)
        {
            // Returns the array position of the first tooth whose Id matches, or -1; null slots
            // are skipped but still count, so the result is a slot position in Teeth.
            int index = -1;
            var teeths = WorkAreaVM.MainWindowVM.Plan.Denture.Teeth.ToArray();
            for (int i = 0; i < teeths.Length; i++)
            {
                if (teeths[i] == null)
                    continue;
                if (teeths[i].Id == id)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// 结束当前牙齿操作
        /// </summary>
        public void EndManipulatingTooth()
        {
            // The guard makes repeated calls harmless; unsubscribing before Bury keeps the
            // discarded manipulator from raising mouse-up into this view model.
            if (manipulate != null)
            {
                manipulate.OnManipulatorMouseUp -= OnManiMouseUp;
                manipulate.Bury();
                manipulate = null;
            }
        }

        /// <summary>
        /// 根据3D控件开关状态刷新牙齿的事件订阅及锁定状态
        /// </summary>
        public void RefreshDoctorFinalStepAllDenture()
        {
            try
            {
                // On: every tooth gets the PositionChanged handler, and teeth recorded in
                // LockedToothList are locked again with the normal bracket material.
                if (Is3DControlsOn == true)  //若3D界面打开
                {
                    var tbrs = ActiveViewportLayout.ToothBlockReferenceList();
                    foreach (var item in tbrs)
                    {

                        item.PositionChanged += ToothBlockReference_PositionChanged;
                        //重新锁定连线后主教师锁定的牙齿
                        if (LockedToothList != null)
                        {
                            foreach (string id in LockedToothList)
                            {
                                if (item.Num == id)
                                {
                                    item.IsLocked = true;
                                    item.EntityRefed.MaterialName = Helper.Bracket_Normal;
                                    // The material goes on the entity and on the surface shown:
                                    // the first beautified surface for new-surface teeth,
                                    // otherwise SurTooth when present.
                                    if (item.EntityRefed.IsNewSurface == true)
                                    {
                                        if (item.BeautifySurfaceTooth != null && item.BeautifySurfaceTooth.Count() > 0)
                                            item.BeautifySurfaceTooth[0].MaterialName = Helper.Bracket_Normal;
                                    }
                                    else if (item.SurTooth != null)
                                    {
                                        item.SurTooth.MaterialName = Helper.Bracket_Normal;
                                    }
                                }
                            }
                        }

                    }
                    // Gingiva is rebuilt from the current tooth positions after all teeth are
                    // processed.
                    RefreshGingivaWithTooth(ActiveViewportLayout);
                    ActiveViewportLayout.Invalidate();
                }
                else    //若3D界面未打开
                {
                    // Off: manipulation ends, handlers are removed, selection is cleared, and
                    // locked teeth are recorded in LockedToothList before being unlocked, so the
                    // On branch can restore them.
                    EndManipulatingTooth();
                    foreach (ToothBlockReference item in ActiveViewportLayout.ToothBlockReferenceList())
                    {

                        item.PositionChanged -= ToothBlockReference_PositionChanged;
                        item.Selected = false;
                        //解除连线后主教师锁定的牙齿
                        if (item.IsLocked == true)
                        {
                            LockedToothList.Add(item.Num);
                            item.IsLocked = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Same revert, log and rethrow handling as the undo and redo steps.
                Plan.Revert();
                Helper.Log(e.Message, e.StackTrace);
                throw e;
            }
        }

        #endregion
        #endregion
    }
}
