/*
 * Derives each tooth's designed movement between the plan's first and last steps and fills the
 * overjet and overbite tables for four upper/lower tooth pairs. SetStepToothDirectionOfMove places
 * each tooth's local frame at both steps, measures translation and rotation in the first-step
 * frame, and writes signed values into the last step's TreatInfos. RefreshCalcData picks the first
 * or last step by its type argument, reads that step's tooth list, then fills either the
 * arch-length data or both measurement tables. The table fillers share an AOOData row layout and
 * write to InitialValue, SmileValue or DoctorValue depending on that same type.
 */
using devDept.Eyeshot;
using cyleLio.Common;
using cyleLio.Common.Extensions;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Utilities;
using cyleLio.View;
using cyleLio.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using devDept.Geometry;
using cymeTo.MethodAlgorithm;
using cyleLio.Windows;
using cyleLio.View.DialogViews;
using System.Drawing.Printing;
using cyleLio.Core;
using cymeTo.Core.Extensions;
using Method = cymeTo.MethodAlgorithm.Method;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        /// <summary>
        /// For every tooth slot, builds a local frame at the first step and one at the last step.
        /// It writes the last step's designed translation and rotation, taken relative to the
        /// first-step frame, into TreatInfos[i], then copies them into the matching non-designed
        /// fields. First() and Last() throw when Plan.Steps is empty, and a plan with one step
        /// compares that step with itself.
        /// </summary>
        private void SetStepToothDirectionOfMove()
        {
            StepBase firstStep = Plan.Steps.First();
            StepBase laststep = Plan.Steps.Last();
            List<ToothBase> teeth = Plan.Denture.Teeth.ToList();
            // Both dictionaries are keyed by the tooth number as a string, so lookups use
            // tooth.Num.ToString().
            Dictionary<string, Transformation> firstTranInfoDic = firstStep.GetTransInfoDictionaryWithDent(Plan.Denture);
            Dictionary<string, Transformation> lastTranInfoDic = laststep.GetTransInfoDictionaryWithDent(Plan.Denture);
            ToothBase tooth = null;
            Transformation tran = null;
            Point3D position = null;
            Vector3D buccalVector = null;
            Vector3D distalVector = null, extrusionVector = null;
            LocalAxis oldLocalAxis = null;
            Vector3D v = null;
            Vector3D translation = null;
            LocalAxis newLocalAxis = null;
            bool isMoveExtrusion, isMoveMesial, isMoveBuccal, isRotateTraverse, isRotateCrownAxis, isOverturnRootTorque;
            // The bound is fixed at 32, so Plan.Denture.Teeth and laststep.TreatInfos need at
            // least 32 entries, and slot i in one maps to slot i in the other. Null slots, such as
            // missing teeth, are skipped and their TreatInfos are left untouched.
            for (int i = 0; i < 32; i++)
            {
                if (teeth[i] == null)
                    continue;
                tooth = teeth[i];
                tran = firstTranInfoDic.SingleOrDefault(t => t.Key == tooth.Num.ToString()).Value;
                // Position and the three axis vectors are taken through Clone() and then
                // transformed, so the tooth's own Position and vector fields are not the ones
                // passed to TransformBy.
                position = tooth.Position.Clone() as Point3D;
                buccalVector = tooth.BuccalVector.Clone() as Vector3D;
                distalVector = tooth.DistalVector.Clone() as Vector3D;
                extrusionVector = tooth.ExtrusionVector.Clone() as Vector3D;
                position.TransformBy(tran);
                buccalVector.TransformBy(tran);
                distalVector.TransformBy(tran);
                extrusionVector.TransformBy(tran);
                oldLocalAxis = new LocalAxis(position.Clone() as Point3D, buccalVector.Clone() as Vector3D, distalVector.Clone() as Vector3D, extrusionVector.Clone() as Vector3D);

                // The same frame is rebuilt from the tooth's base geometry with the last step's
                // transformation, not from the first-step result.
                tran = lastTranInfoDic.SingleOrDefault(t => t.Key == tooth.Num.ToString()).Value;
                position = tooth.Position.Clone() as Point3D;
                buccalVector = tooth.BuccalVector.Clone() as Vector3D;
                distalVector = tooth.DistalVector.Clone() as Vector3D;
                extrusionVector = tooth.ExtrusionVector.Clone() as Vector3D;
                position.TransformBy(tran);
                buccalVector.TransformBy(tran);
                distalVector.TransformBy(tran);
                extrusionVector.TransformBy(tran);
                // The global displacement of the origin is re-expressed along the first-step axes.
                // Because of this, X, Y and Z below are buccal, mesial and extrusion components in
                // the tooth's own frame.
                v = new Vector3D(position.X - oldLocalAxis.O.X, position.Y - oldLocalAxis.O.Y, position.Z - oldLocalAxis.O.Z);
                translation = oldLocalAxis.GlobalToLocal(v);
                newLocalAxis = new LocalAxis(position.Clone() as Point3D, buccalVector.Clone() as Vector3D, distalVector.Clone() as Vector3D, extrusionVector.Clone() as Vector3D);//新轴系

                // The new frame's axes are written in old-frame coordinates. The resulting
                // relative rotation is split into X, Y and Z angles in radians, which map to
                // crown-axis, traverse and root-torque respectively.
                Helper.GetQuaternionFromAixs(new LocalAxis(new Point3D(), oldLocalAxis.GlobalToLocal(newLocalAxis.xAxis), oldLocalAxis.GlobalToLocal(newLocalAxis.yAxis), oldLocalAxis.GlobalToLocal(newLocalAxis.zAxis)),
                out double rotationXAngle, out double rotationYAngle, out double rotationZAngle);

                // Components whose magnitude is below Helper.MinDoubleValue are stored as exactly
                // 0, so later sign flips never act on numeric noise.
                laststep.TreatInfos[i].TranslationBuccalDeltaDesigned = Math.Abs(translation.X) < Helper.MinDoubleValue ? 0 : translation.X;
                laststep.TreatInfos[i].TranslationMesialDeltaDesigned = Math.Abs(translation.Y) < Helper.MinDoubleValue ? 0 : translation.Y;
                laststep.TreatInfos[i].TranslationExtrusionDeltaDesigned = Math.Abs(translation.Z) < Helper.MinDoubleValue ? 0 : translation.Z;

                // A NaN angle skips the block, and the previous designed value stays in place.
                if (!double.IsNaN(rotationYAngle))
                {
                    double angle = rotationYAngle * Helper.rad2Deg;
                    laststep.TreatInfos[i].RotationTraverseAnleDesigned = Math.Abs(angle) < Helper.MinDoubleValue ? 0 : angle;
                    // Magnitudes over 180 fold back to the short way round. For example, -200°
                    // becomes 360 - 200 = 160, which is positive until the sign step below sets
                    // it.
                    if (Math.Abs(laststep.TreatInfos[i].RotationTraverseAnleDesigned) > 180)
                        laststep.TreatInfos[i].RotationTraverseAnleDesigned = 360 - Math.Abs(laststep.TreatInfos[i].RotationTraverseAnleDesigned);
                }

                if (!double.IsNaN(rotationXAngle))
                {
                    double angle = rotationXAngle * Helper.rad2Deg;
                    laststep.TreatInfos[i].RotationCrownAxisAngleDesigned = Math.Abs(angle) < Helper.MinDoubleValue ? 0 : angle;
                    if (Math.Abs(laststep.TreatInfos[i].RotationCrownAxisAngleDesigned) > 180)
                        laststep.TreatInfos[i].RotationCrownAxisAngleDesigned = 360 - Math.Abs(laststep.TreatInfos[i].RotationCrownAxisAngleDesigned);
                }

                if (!double.IsNaN(rotationZAngle))
                {
                    double angle = rotationZAngle * Helper.rad2Deg;
                    laststep.TreatInfos[i].OverturnRootTorqueAngleDesigned = Math.Abs(angle) < Helper.MinDoubleValue ? 0 : angle;
                    // Torque folds first around 90. For example, 120° becomes 180 - 120 = 60 and
                    // 300° becomes -120. The 180 check only fires when the magnitude is still over
                    // 180 after the first fold, as with 400° giving -220 and then 140.
                    if (Math.Abs(laststep.TreatInfos[i].OverturnRootTorqueAngleDesigned) > 90)
                        laststep.TreatInfos[i].OverturnRootTorqueAngleDesigned = 180 - Math.Abs(laststep.TreatInfos[i].OverturnRootTorqueAngleDesigned);
                    if (Math.Abs(laststep.TreatInfos[i].OverturnRootTorqueAngleDesigned) > 180)
                        laststep.TreatInfos[i].OverturnRootTorqueAngleDesigned = 360 - Math.Abs(laststep.TreatInfos[i].OverturnRootTorqueAngleDesigned);
                }

                // The geometry only supplies magnitudes. These helpers compare the two frames for
                // the tooth's FDI number and decide each direction flag.
                Helper.SingleToothMoveDirection(tooth.Num.TBNumToFDI(), oldLocalAxis, newLocalAxis, out isMoveExtrusion, out isMoveMesial, out isMoveBuccal);
                Helper.SingleToothRotateDirection(tooth.Num.TBNumToFDI(), oldLocalAxis, newLocalAxis, out isRotateTraverse, out isRotateCrownAxis, out isOverturnRootTorque);

                // Each flag that is true forces a non-negative value, and each flag that is false
                // forces a non-positive one. For example, a buccal delta of -0.3 with isMoveBuccal
                // true becomes 0.3.
                if (isMoveExtrusion)
                {
                    if (laststep.TreatInfos[i].TranslationExtrusionDeltaDesigned < 0)
                    {
                        laststep.TreatInfos[i].TranslationExtrusionDeltaDesigned *= -1;
                    }
                }
                else if (laststep.TreatInfos[i].TranslationExtrusionDeltaDesigned > 0)
                {
                    laststep.TreatInfos[i].TranslationExtrusionDeltaDesigned *= -1;
                }

                if (isMoveMesial)
                {
                    if (laststep.TreatInfos[i].TranslationMesialDeltaDesigned < 0)
                    {
                        laststep.TreatInfos[i].TranslationMesialDeltaDesigned *= -1;
                    }
                }
                else if (laststep.TreatInfos[i].TranslationMesialDeltaDesigned > 0)
                {
                    laststep.TreatInfos[i].TranslationMesialDeltaDesigned *= -1;
                }

                if (isMoveBuccal)
                {
                    if (laststep.TreatInfos[i].TranslationBuccalDeltaDesigned < 0)
                    {
                        laststep.TreatInfos[i].TranslationBuccalDeltaDesigned *= -1;
                    }
                }
                else if (laststep.TreatInfos[i].TranslationBuccalDeltaDesigned > 0)
                {
                    laststep.TreatInfos[i].TranslationBuccalDeltaDesigned *= -1;
                }

                if (isRotateTraverse)
                {
                    if (laststep.TreatInfos[i].RotationTraverseAnleDesigned < 0)
                    {
                        laststep.TreatInfos[i].RotationTraverseAnleDesigned *= -1;
                    }
                }
                else if (laststep.TreatInfos[i].RotationTraverseAnleDesigned > 0)
                {
                    laststep.TreatInfos[i].RotationTraverseAnleDesigned *= -1;
                }

                if (isRotateCrownAxis)
                {
                    if (laststep.TreatInfos[i].RotationCrownAxisAngleDesigned < 0)
                    {
                        laststep.TreatInfos[i].RotationCrownAxisAngleDesigned *= -1;
                    }
                }
                else if (laststep.TreatInfos[i].RotationCrownAxisAngleDesigned > 0)
                {
                    laststep.TreatInfos[i].RotationCrownAxisAngleDesigned *= -1;
                }

                // Root torque uses the opposite rule: a true flag forces a non-positive value and
                // a false flag a non-negative one.
                if (isOverturnRootTorque)
                {
                    if (laststep.TreatInfos[i].OverturnRootTorqueAngleDesigned > 0)
                    {
                        laststep.TreatInfos[i].OverturnRootTorqueAngleDesigned *= -1;
                    }
                }
                else if (laststep.TreatInfos[i].OverturnRootTorqueAngleDesigned < 0)
                {
                    laststep.TreatInfos[i].OverturnRootTorqueAngleDesigned *= -1;
                }

                // The working values start equal to the designed ones.
                laststep.TreatInfos[i].TranslationMesialDelta = laststep.TreatInfos[i].TranslationMesialDeltaDesigned;
                laststep.TreatInfos[i].TranslationExtrusionDelta = laststep.TreatInfos[i].TranslationExtrusionDeltaDesigned;
                laststep.TreatInfos[i].TranslationBuccalDelta = laststep.TreatInfos[i].TranslationBuccalDeltaDesigned;
                laststep.TreatInfos[i].RotationTraverseAngle = laststep.TreatInfos[i].RotationTraverseAnleDesigned;
                laststep.TreatInfos[i].RotationCrownAxisAngle = laststep.TreatInfos[i].RotationCrownAxisAngleDesigned;
                // The crown-tip angle is not computed in this method, so whatever designed value
                // TreatInfos[i] already held is copied.
                laststep.TreatInfos[i].OverturnCrownTipAngle = laststep.TreatInfos[i].OverturnCrownTipAngleDesigned;
                laststep.TreatInfos[i].OverturnRootTorqueAngle = laststep.TreatInfos[i].OverturnRootTorqueAngleDesigned;
            }
        }

        /// <summary>
        /// Selects the last cell of the table. The argument is true when the selected tooth's
        /// number is 16 or below (an upper tooth).
        /// </summary>
        public void RefreshSelectedCell()
        {
            // Nothing happens when the table has not been created or no tooth is selected.
            if (toothDataTable != null)
            {
                if (WorkAreaVM.DentureEditorVM.SelectedTooth != null)
                {
                    toothDataTable.SelectedLastCell(WorkAreaVM.DentureEditorVM.SelectedTooth.Num.TBNumToFDI() <= 16 ? true : false);
                }
            }
        }

        /// <summary>
        /// Type 0 measures at the first step, and any other type measures at the last step.
        /// IsArchWidth chooses between arch-length data and the overjet/overbite tables.
        /// </summary>
        public void RefreshCalcData(int type, bool IsArchWidth)
        {
            try
            {
                int stepIndex = StepIndex;
                // StepIndex is switched before the tooth list is read, so the list comes from the
                // chosen step.
                StepIndex = type != 0 ? Plan.Steps.Count() - 1 : 0;
                List<ToothBlockReference> 当前步骤选牙列表 = ActiveViewportLayout.ToothBlockReferenceList();
                if (IsArchWidth)
                {
                    // Arch width is computed for the upper (true) and the lower (false) jaw on the
                    // same tooth list.
                    SetArchLengthData(true, 当前步骤选牙列表, type);
                    SetArchLengthData(false, 当前步骤选牙列表, type);
                }
                else
                {
                    DisTableData(当前步骤选牙列表, type);
                }
                // The caller's step is restored only on success. If any call above throws, the
                // exception is rethrown and StepIndex keeps the switched value.
                StepIndex = stepIndex;
            }
            catch (Exception ex)
            { throw ex; }
        }

        /// <summary>
        /// The four rows are built only once and then reused. Index 0 is the 7/26 pair, 1 is 8/25,
        /// 2 is 9/24 and 3 is 10/23. Row labels go right 2, right 1, left 1, left 2, so the calls
        /// must keep this index order.
        /// </summary>
        private void DisTableData(List<ToothBlockReference> toothBlockReferences, int type)
        {
            try
            {
                // Both lists are created only when null, and each is checked on its own. The four
                // rows are then reused and overwritten on every call.
                if (WorkAreaVM.DentureEditorVM.OverjetData == null)
                {
                    WorkAreaVM.DentureEditorVM.OverjetData = new List<AOOData>();
                    for (int i = 2; i >= 1; i--)
                    {
                        AOOData item = new AOOData();
                        item.ToothNum = $"右{i}";
                        WorkAreaVM.DentureEditorVM.OverjetData.Add(item);
                    }
                    for (int i = 1; i <= 2; i++)
                    {
                        AOOData item = new AOOData();
                        item.ToothNum = $"左{i}";
                        WorkAreaVM.DentureEditorVM.OverjetData.Add(item);
                    }
                }
                // Overjet is measured for each upper/lower pair. A pair whose teeth are not both
                // in the list leaves its row unchanged.
                calculateTableData(WorkAreaVM.DentureEditorVM.OverjetData[0], toothBlockReferences, 7, 26, type);
                calculateTableData(WorkAreaVM.DentureEditorVM.OverjetData[1], toothBlockReferences, 8, 25, type);
                calculateTableData(WorkAreaVM.DentureEditorVM.OverjetData[2], toothBlockReferences, 9, 24, type);
                calculateTableData(WorkAreaVM.DentureEditorVM.OverjetData[3], toothBlockReferences, 10, 23, type);

                if (WorkAreaVM.DentureEditorVM.OverbiteData == null)
                {
                    WorkAreaVM.DentureEditorVM.OverbiteData = new List<AOOData>();
                    for (int i = 2; i >= 1; i--)
                    {
                        AOOData item = new AOOData();
                        item.ToothNum = $"右{i}";
                        WorkAreaVM.DentureEditorVM.OverbiteData.Add(item);
                    }
                    for (int i = 1; i <= 2; i++)
                    {
                        AOOData item = new AOOData();
                        item.ToothNum = $"左{i}";
                        WorkAreaVM.DentureEditorVM.OverbiteData.Add(item);
                    }
                }
                // Overbite uses the same rows, pairs and type rule, but a different measurement.
                calculateOverbiteTableData(WorkAreaVM.DentureEditorVM.OverbiteData[0], toothBlockReferences, 7, 26, type);
                calculateOverbiteTableData(WorkAreaVM.DentureEditorVM.OverbiteData[1], toothBlockReferences, 8, 25, type);
                calculateOverbiteTableData(WorkAreaVM.DentureEditorVM.OverbiteData[2], toothBlockReferences, 9, 24, type);
                calculateOverbiteTableData(WorkAreaVM.DentureEditorVM.OverbiteData[3], toothBlockReferences, 10, 23, type);
            }
            catch (Exception ex)
            { throw ex; }
        }

        /// <summary>
        /// Measures overjet between the two cut-edge center points of one tooth pair and stores it
        /// in the row column chosen by type. Type 0 fills InitialValue, type 1 fills SmileValue and
        /// DoctorValue, and type 2 fills only DoctorValue. Any other type stores nothing.
        /// </summary>
        private void calculateTableData(AOOData item, List<ToothBlockReference> toothBlockReferences, int upperNum, int lowerNum, int type)
        {
            try
            {
                // Both teeth are found by number in one pass, so single[0] and single[1] follow
                // the order of toothBlockReferences, not upper-then-lower.
                List<ToothBlockReference> single = toothBlockReferences.Where(s => s.Num.ToInt32() == upperNum || s.Num.ToInt32() == lowerNum).ToList();
                // Exactly two matches are required. A missing tooth, or a number that appears
                // twice, returns early and leaves the row as it was.
                if (single.Count != 2) return;
                // The measurement is taken against the global Z and Y axes, not the teeth's local
                // frames.
                double dis = Method.Measurement.Instance.OverjetMeasure(Vector3D.AxisZ, Vector3D.AxisY,
                single[0].CutEdgeCenterPoint, single[1].CutEdgeCenterPoint);
                switch (type)
                {
                    case 0:
                        // Values are rounded to one decimal, so 2.46 is stored as 2.5.
                        item.InitialValue = Math.Round(dis, 1);
                        break;
                    case 1:
                        item.SmileValue = Math.Round(dis, 1);
                        item.DoctorValue = Math.Round(dis, 1);
                        break;
                    case 2:
                        item.DoctorValue = Math.Round(dis, 1);
                        break;
                }
            }
            catch (Exception ex)
            { throw ex; }
        }

        /// <summary>
        /// Same lookup and type-to-column rule as calculateTableData, but it stores the
        /// DeepMalocclusionMeasure result along the global Z axis.
        /// </summary>
        private void calculateOverbiteTableData(AOOData item, List<ToothBlockReference> toothBlockReferences, int upperNum, int lowerNum, int type)
        {
            try
            {
                List<ToothBlockReference> single = toothBlockReferences.Where(s => s.Num.ToInt32() == upperNum || s.Num.ToInt32() == lowerNum).ToList();
                // Fewer or more than two matching teeth leaves the row unchanged.
                if (single.Count != 2) return;
                double dis = Method.Measurement.Instance.DeepMalocclusionMeasure(Vector3D.AxisZ,
                single[0].CutEdgeCenterPoint, single[1].CutEdgeCenterPoint);
                switch (type)
                {
                    case 0:
                        item.InitialValue = Math.Round(dis, 1);
                        break;
                    case 1:
                        item.SmileValue = Math.Round(dis, 1);
                        item.DoctorValue = Math.Round(dis, 1);
                        break;
                    case 2:
                        item.DoctorValue = Math.Round(dis, 1);
                        break;
                }
            }
            catch (Exception ex)
            { throw ex; }
        }

        /// <summary>
        /// Calls UpdateToothLocalAxis once for each reference, in list order. An empty list does
        /// nothing.
        /// </summary>
        private void SaveTooth(List<ToothBlockReference> toothBlockReferences)
        {
            foreach (var item in toothBlockReferences)
            {
                UpdateToothLocalAxis(item);
            }
        }
    }
}
