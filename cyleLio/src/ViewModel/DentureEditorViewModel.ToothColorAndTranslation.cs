/*
 * Recolors tooth block references, sets up the on-screen manipulator that moves or rotates the
 * selected tooth, and records each tooth move for undo and redo. A color change writes one
 * material name to the referenced tooth entity and also to its displayed surface: the first
 * beautified surface for a new-surface tooth, otherwise the separate surface tooth when one
 * exists. NewTranslateTooth picks a manipulator by ToothManipulatingMode, attaches it to the
 * selected tooth and wires its change and mouse-up handlers. Each change goes through TransTooth,
 * which merges steps into the shared _transObj record. That record is pushed to UndoRedoManager
 * once a step ends, and a finished drag may also refit the gingiva.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Manipulation;
using cyleLio.Model;
using cymeTo.UndoRedoManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ManipulatorBase = cyleLio.Manipulation.ManipulatorBase;
using cymeTo.Core.Extensions;
using ToothManipulatorType = cyleLio.Common.ToothManipulatorType;
using CrownTipManipulator = cyleLio.Manipulation.CrownTipManipulator;
using RootTorqueManipulator = cyleLio.Manipulation.RootTorqueManipulator;
using TransformationChangedEventHander = cyleLio.Manipulation.TransformationChangedEventHander;

namespace cyleLio.ViewModel
{
    public partial class DentureEditorViewModel : DentureViewerViewModel
    {
        #region change color
        /// <summary>
        /// Paints teeth whose entity Id contains stepIndex as a substring with iprModifiedColor,
        /// and every other tooth with suggestColor. Locked references keep their material in both
        /// branches. Pontics are skipped only in the non-matching branch, so a matching pontic
        /// still takes iprModifiedColor. The view is not redrawn here, so callers must invalidate
        /// it themselves.
        /// </summary>
        private void ChangeNewSurfaceColor(string stepIndex, string iprModifiedColor, string suggestColor) {
            foreach(var br in toothBlockReferenceList) {
                if(br.EntityRefed.Id.Contains(stepIndex)) {
                    if(br.IsLocked)
                        continue;
                    br.EntityRefed.MaterialName = iprModifiedColor;
                    // A new-surface tooth is drawn through its first beautified surface, so that
                    // surface is recolored. Otherwise the separate surface tooth is recolored when
                    // present. An empty beautified list changes only the entity.
                    if(br.EntityRefed.IsNewSurface) {
                        if(br.BeautifySurfaceTooth.Count() > 0) {
                            br.BeautifySurfaceTooth[0].MaterialName = iprModifiedColor;
                        }
                    }
                    else if(br.SurTooth != null) {
                        br.SurTooth.MaterialName = iprModifiedColor;
                    }
                }
                else {
                    if(br.IsLocked)
                        continue;
                    if(br.EntityRefed is Pontic)
                        continue;
                    br.EntityRefed.MaterialName = suggestColor;
                    if(br.EntityRefed.IsNewSurface) {
                        if(br.BeautifySurfaceTooth.Count() > 0) {
                            br.BeautifySurfaceTooth[0].MaterialName = suggestColor;
                        }
                    }
                    else if(br.SurTooth != null) {
                        br.SurTooth.MaterialName = suggestColor;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the arch's default tooth material. When isColorSkin is true the alpha variant is
        /// chosen, so an upper tooth gets ToothDefault_Upper_Alpha_Normal and a lower one
        /// ToothDefault_Lower_Alpha_Normal.
        /// </summary>
        private void ChangeToothColor(ToothBlockReference blockReference, bool isColorSkin) {
            // Locked teeth and pontics keep their material, but the view is still redrawn, so both
            // exits leave it invalidated.
            if(blockReference.IsLocked || blockReference.EntityRefed is Pontic) {
                ActiveViewportLayout.Invalidate();
                return;
            }
            string materialName;
            if(isColorSkin)
                materialName = blockReference.EntityRefed.Location == DentalUpperLowerKind.Upper ? Helper.ToothDefault_Upper_Alpha_Normal : Helper.ToothDefault_Lower_Alpha_Normal;
            else
                materialName = blockReference.EntityRefed.Location == DentalUpperLowerKind.Upper ? Helper.ToothDefault_Upper_Normal : Helper.ToothDefault_Lower_Normal;
            blockReference.EntityRefed.MaterialName = materialName;
            if(!blockReference.EntityRefed.IsNewSurface) {
                if(blockReference.SurTooth != null)
                    blockReference.SurTooth.MaterialName = materialName;
            }
            else if(blockReference.BeautifySurfaceTooth.Count() > 0) {
                blockReference.BeautifySurfaceTooth[0].MaterialName = materialName;
            }
            ActiveViewportLayout.Invalidate();
        }

        /// <summary>
        /// Same propagation as the overload above, but with a material name supplied by the caller
        /// instead of the arch default.
        /// </summary>
        private void ChangeToothColor(ToothBlockReference blockReference, string materialName) {
            if(blockReference.IsLocked || blockReference.EntityRefed is Pontic) {
                ActiveViewportLayout.Invalidate();
                return;
            }
            blockReference.EntityRefed.MaterialName = materialName;
            if(!blockReference.EntityRefed.IsNewSurface) {
                if(blockReference.SurTooth != null)
                    blockReference.SurTooth.MaterialName = materialName;
            }
            else if(blockReference.BeautifySurfaceTooth.Count() > 0) {
                blockReference.BeautifySurfaceTooth[0].MaterialName = materialName;
            }
            ActiveViewportLayout.Invalidate();
        }
        #endregion

        /// <summary>
        /// Rebuilds the manipulator for the current mode only while a tooth is being edited in the
        /// Tooth category; otherwise nothing changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetManipulatingTooth() {
            if(IsEditingTooth) {
                if(this.EditingCategory == EditingCategory.Tooth) {
                    // EndManipulatingTooth runs here and again at the start of NewTranslateTooth,
                    // so the rebuild always begins from an ended manipulation.
                    EndManipulatingTooth();
                    NewTranslateTooth();
                }
            }
        }

        /// <summary>
        /// Replaces any existing manipulator with one for ToothManipulatingMode on the selected
        /// tooth, and a pontic or an empty selection gets none. Each case creates the manipulator,
        /// redraws, enables it with its ManipulatorType and the selected block reference, then
        /// subscribes the handler for that kind of change.
        /// </summary>
        private void NewTranslateTooth() {
            try {
                if(SelectedTooth == null)
                    return;

                if(this.SelectedTooth is Pontic)
                    return;

                // The previous manipulation is ended and its manipulator removed before a new one
                // is assigned to manipulate.
                EndManipulatingTooth();
                BuryManipulator();

                switch(ToothManipulatingMode) {
                    // None only redraws, and manipulate keeps whatever value BuryManipulator left,
                    // which the null check below tests.
                    case ToothManipulatorType.None:
                        ActiveViewportLayout.Invalidate();
                        break;
                    case ToothManipulatorType.TranslationExtruOrIntru:
                        manipulate = new TranslateManipulator(ActiveViewportLayout);
                        ActiveViewportLayout.Invalidate();
                        manipulate.Enable(ManipulatorType.TranslationExtruOrIntru, this.SelectedToothBlockReference);
                        manipulate.TransformationChanged += new TransformationChangedEventHander(OnIntrusionExtrusionChanged);
                        break;
                    case ToothManipulatorType.TranslationBuccalOrLingual:
                        manipulate = new TranslateManipulator(ActiveViewportLayout);
                        ActiveViewportLayout.Invalidate();
                        manipulate.Enable(ManipulatorType.TranslationBuccalOrLingual, this.SelectedToothBlockReference);
                        manipulate.TransformationChanged += new TransformationChangedEventHander(OnTranslationBuccalLingualChanged);
                        break;
                    case ToothManipulatorType.TranslationMesialOrDistal:
                        manipulate = new TranslateManipulator(ActiveViewportLayout);
                        ActiveViewportLayout.Invalidate();
                        // Mesial-distal moves follow an arch curve, and a tooth number below 17
                        // builds it from the upper arch. For example, tooth 8 uses the upper teeth
                        // and tooth 24 the lower ones.
                        var curve = GetCurveBoutPlane(SelectedTooth.Num.ToInt32() < 17);
                        manipulate.Enable(ManipulatorType.TranslationMesialOrDistal, this.SelectedToothBlockReference, curve);
                        manipulate.TransformationChanged += new TransformationChangedEventHander(OnTranslationMesialDistalChanged);
                        break;
                    case ToothManipulatorType.RotationTransverse:
                        manipulate = new RotateManipulator(ActiveViewportLayout);
                        ActiveViewportLayout.Invalidate();
                        manipulate.Enable(ManipulatorType.RotationTransverse, this.SelectedToothBlockReference);
                        manipulate.TransformationChanged += new TransformationChangedEventHander(OnRotationMesialDistalChanged);
                        break;
                    case ToothManipulatorType.RotationCrownAngulation:
                        manipulate = new AngulateManipulator(ActiveViewportLayout);
                        ActiveViewportLayout.Invalidate();
                        manipulate.Enable(ManipulatorType.RotationCrownAngulation, this.SelectedToothBlockReference);
                        manipulate.TransformationChanged += new TransformationChangedEventHander(OnAngulationMesialDistalChanged);
                        break;
                    case ToothManipulatorType.RotationRootTorque:
                        manipulate = new RootTorqueManipulator(ActiveViewportLayout);
                        ActiveViewportLayout.Invalidate();
                        manipulate.Enable(ManipulatorType.RotationRootTorque, this.SelectedToothBlockReference);
                        manipulate.TransformationChanged += new TransformationChangedEventHander(OnOverturnRootTorqueAngleChanged);
                        break;
                    case ToothManipulatorType.RotationCrownTip:
                        manipulate = new CrownTipManipulator(ActiveViewportLayout);
                        ActiveViewportLayout.Invalidate();
                        manipulate.Enable(ManipulatorType.RotationCrownTip, this.SelectedToothBlockReference);
                        manipulate.TransformationChanged += new TransformationChangedEventHander(OnOverturnRootTorqueAngleReversedChanged);
                        break;
                }

                if(manipulate == null)
                    return;

                // Removing before adding keeps a single mouse-up subscription when the same
                // manipulator is wired again, since delegates to the same method and target
                // compare equal.
                manipulate.OnManipulatorMouseUp -= new ManipulatorBase.ManipulatorMouseUp(OnManiMouseUp);
                manipulate.OnManipulatorMouseUp += new ManipulatorBase.ManipulatorMouseUp(OnManiMouseUp);
            }
            catch(Exception ex) {
                // The failure is logged with its stack trace and rethrown, so callers still see
                // it.
                Helper.Log(ex.Message, ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Builds the guide curve for mesial-distal translation through the main window's 3D edit
        /// bar. It takes a plane from all tooth and pontic references, gets curve points from the
        /// chosen arch's visible teeth against that plane, then builds a curve through them.
        /// </summary>
        private Curve GetCurveBoutPlane(bool isUpper) {
            // The plane must be computed before the points, because GetCurvePoints takes it as
            // input.
            var editBar = Helper.GetMainWindow().wa.viewportLayouts.EditBar3D;
            var brList = cyleLio.Common.Extensions.ViewportLayoutExtension.ToothBlockReferenceList(ActiveViewportLayout);
            // Only visible teeth of the chosen arch supply curve points. The plane is taken from
            // the tooth (Tooth) and pontic references of both arches.
            var pointsBr = brList.Where(x => x.EntityRefed.Visible && x.EntityRefed.Location == (isUpper ? DentalUpperLowerKind.Upper : DentalUpperLowerKind.Lower)).ToList();
            var pins = brList.Where(t => t.EntityRefed is cyleLio.Core.Model.Tooth || t.EntityRefed is Pontic).ToList();
            var plane = editBar.GetPlaneByToothPoint(pins);
            var curvePoints = editBar.GetCurvePoints(pointsBr, plane);
            return editBar.CreateCurve(curvePoints);
        }

        /// <summary>
        /// A mouse-up on the manipulator ends a drag, so the pending undo record is pushed and the
        /// gingiva may be refit.
        /// </summary>
        void OnManiMouseUp() {
            UpdateGingivaAfterToothMoved(true);
        }
        /// <summary>
        /// With the default isDrag of false, this only pushes a pending undo record; the gingiva is
        /// refit only when a caller passes true.
        /// </summary>
        public void UpdateGingivaByToothPositionChanged(bool isDrag = false) {
            UpdateGingivaAfterToothMoved(isDrag);
        }

        private void UpdateGingivaAfterToothMoved(bool isDrag = true) {
            // A non-empty ToothId marks a record built by TransTooth that has not yet been pushed.
            // Pushing it and clearing the id makes the next step start a fresh record instead of
            // merging into one already on the stack.
            if(manipulate != null && manipulate.IsModify && !string.IsNullOrEmpty(_transObj.ToothId)) {
                UndoRedoManager.Instance().Push(TransRedo, _transObj, "");
                _transObj.ToothId = string.Empty;
            }
            if(!isDrag)
                return;
            // The gingiva is left alone while the root view is on, when no manipulator or
            // selection exists, or when the tooth has BoundPoints set.
            if(IsToothRootOn)
                return;
            if(manipulate == null)
                return;
            if(SelectedToothBlockReference == null)
                return;
            if(SelectedToothBlockReference.EntityRefed.BoundPoints != null)
                return;
            GingivaWorkerManager.UpdateGingivaWithToothBrPositionChangedWithSurface_backup(ActiveViewportLayout, SelectedToothBlockReference, StepIndex);
        }

        //Undo/Redo
        void TransTooth(ManipulatorBase manipulator, Transformation transform, double oldValue, double newValue) {
            // Applies one manipulator step to the target and merges it into the pending undo
            // record. The transform is applied before ToothMove runs with true and then false, and
            // the tooth comments are regenerated from the converted tooth number.
            manipulator.Target.TransformBy(transform);
            CopyValueFromIPR();
            ToothMove(manipulator.Target, true, transform);
            ToothMove(manipulator.Target, false, transform);
            Plan.Record.GenerateToothComments(Helper.ConvertToothNum(SelectedTooth.Num));
            // The first step for a tooth id creates its list, and later steps append in order, so
            // the list holds that tooth's moves in the order they happened.
            if(ToothTransDic.Keys.Contains(SelectedTooth.Id)) {
                ToothTransDic[SelectedTooth.Id].Add(transform);
            }
            else {
                ToothTransDic[SelectedTooth.Id] = new List<Transformation>();
                ToothTransDic[SelectedTooth.Id].Add(transform);
            }
            ActiveViewportLayout.Invalidate();
            // Open measurement views are refreshed, so arch width and overjet and overbite match
            // the moved tooth.
            if(archWidthView != null) {
                RefreshCalcData(2, true);
            }
            if(overjetAndOverbiteView != null) {
                RefreshCalcData(2, false);
            }
            // Consecutive steps fold into one record: OldValue stays from the first step, Trans is
            // multiplied, and NewValue is replaced. For example, steps from 0 to 1 and then from 1
            // to 2.5 give OldValue 0, NewValue 2.5, and Trans equal to the first transform times
            // the second.
            if(string.IsNullOrEmpty(_transObj.ToothId)) {
                _transObj = new TransObj() { ToothId = SelectedTooth.Id, Trans = transform, ManipulatingMode = ToothManipulatingMode, OldValue = oldValue, NewValue = newValue };
            }
            else {
                _transObj.Trans *= transform;
                _transObj.NewValue = newValue;
            }
            // A step outside a drag (a button, key or typed value) is pushed at once; during a drag
            // the record is pushed on mouse up.
            if(manipulator.IsDragOver || !manipulator.IsModify) {
                //Undo / Redo
                UndoRedoManager.Instance().Push(TransRedo, _transObj, "");
                // Clearing ToothId marks that no record is pending, so the next call creates a new
                // TransObj.
                _transObj.ToothId = string.Empty;
            }
        }
    }
}
