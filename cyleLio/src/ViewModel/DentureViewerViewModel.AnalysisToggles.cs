/*
 * Switches analysis overlays in the 3D denture viewer: tooth roots, clinical diagnosis,
 * measurement and the Bolton index. It also re-applies stored toggle flags, recolours teeth and
 * gingiva, clears collision faces, handles vacuole space records and loads the whole denture. Most
 * toggle methods wrap their work in a try/catch that calls RevertLastStep and then a Helper
 * handler. Diagnostics and measurement jump to step 0 through PrepareAnalysisView, which turns
 * several overlays off, and return to previousStepIndex when switched off. Diagnostics also keeps
 * lockedToothNumbers as state between its on and off calls, so the same teeth are unlocked and
 * then locked again.
 */
using cyleLio.Common;
using cyleLio.Common.Extensions;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using cyleLio.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using devDept.Eyeshot; 
using devDept.Eyeshot.Entities;
using System.Timers;
using System.Net;
using CollisionFace = cyleLio.Core.Model.CollisionFace;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// The viewmodel to control a eyeshot 3D viewer
    /// </summary>
    public partial class DentureViewerViewModel : ViewModelBase
    {
        /// <summary>
        ///  Toggle tooth roots in current step
        /// </summary>
        protected internal void ToggleToothRoot(bool on)
        {
            // Any failure below goes to RevertLastStep before the Helper handler is called.
            // WebException is caught first because it derives from Exception and the general
            // clause would otherwise take it.
            try
            {
                RefreshPlayOrPause();
                // Gingiva visibility is the inverse of the flag: on=true refreshes the gingiva as
                // hidden, and on=false shows it again.
                GingivaWorkerManager.RefreshGingivaWithVisibility(!on, DentalShowingMode);

                foreach (var entity in ActiveViewportLayout.ToothBlockReferenceList())
                {
                    // Teeth without a root entity are skipped, so a missing root never throws
                    // here.
                    if (entity.RootTooth != null)
                    {
                        entity.RootTooth.Visible = on;
                    }
                }

                //超齿牙齿区域显示
                if (IsSuperimposedOn)
                {
                    // Superimposed teeth keep their roots inside the block definition, looked up
                    // by BlockName, and a root is recognised by EntityData equal to
                    // Helper.EntityDataRoot. Visibility here follows IsToothRootOn at call time,
                    // not the on argument.
                    var blocks = ActiveViewportLayout.Entities.Where(i => i is ToothSuperBlockReference).Select(j => (ToothSuperBlockReference)j).ToList();
                    foreach (var t in blocks)
                    {
                        if (t == null) continue;
                        var block = ActiveViewportLayout.Blocks[t.BlockName];
                        // The block's entities are copied to a list before the loop walks them.
                        var entities = block.Entities.ToList();
                        foreach (var b in entities)
                        {
                            if (b.EntityData == null) continue;
                            if (!b.EntityData.Equals(Helper.EntityDataRoot)) continue;
                            b.Visible = IsToothRootOn;
                        }
                    }
                }

                //不动牙齿 牙齿区域显示
                if (IsInsertModelOn)
                {
                    // Same walk as for superimposed teeth, applied to the insert-model blocks,
                    // again using IsToothRootOn.
                    var blocks = ActiveViewportLayout.Entities.Where(i => i is ToothInsertBlockReference).Select(j => (ToothInsertBlockReference)j).ToList();
                    foreach (var t in blocks)
                    {
                        if (t == null) continue;
                        var block = ActiveViewportLayout.Blocks[t.BlockName];
                        var entities = block.Entities.ToList();
                        foreach (var b in entities)
                        {
                            if (b.EntityData == null) continue;
                            if (!b.EntityData.Equals(Helper.EntityDataRoot)) continue;
                            b.Visible = IsToothRootOn;
                        }
                    }
                }

                // A single redraw after all visibility changes are made.
                ActiveViewportLayout.Invalidate();
            }
            catch (WebException webex)
            {
                RevertLastStep();
                Helper.WebExceptionHandle(webex);
            }
            catch (Exception ex)
            {
                RevertLastStep();
                Helper.ExceptionHandle(ex);
            }


        }
        /// <summary>
        ///  Toggle ClinicalDiagnosis(临床诊断)in current step
        /// </summary>
        protected internal void ToggleDiagnostics(bool on)
        {
            try
            {
                RefreshPlayOrPause();
                if (on)
                {
                    // An existing manipulator in the editor is buried before the diagnosis loads;
                    // when none exists, this step is skipped.
                    if (WorkAreaVM.DentureEditorVM.manipulate != null)
                    {
                        WorkAreaVM.DentureEditorVM.manipulate.Bury();
                    }
                    // The clinical diagnosis load comes first, then the IPR space refresh.
                    // PrepareAnalysisView then moves to step 0 and clears the overlays.
                    OnViewLoaded(Countdown(LoadingType.ClinicalDiagnosis));

                    OnViewLoaded(Countdown(LoadingType.IPRSpaceRefresh));

                    PrepareAnalysisView(on);
                }
                else
                {
                    // Switching off asks the diagnosis view model to recover what it changed in
                    // the layout, returns to previousStepIndex and re-applies the navigation mode.
                    ClinicalDiagnosisVM.RecoveredChangedByClinicalDiagnosis(ActiveViewportLayout);

                    StepIndex = previousStepIndex;
                    SetNavigationMode(NavigationMode);
                    // Blocks the calling thread for 300 ms before ViewAnter is called three times
                    // in a row.
                    Thread.Sleep(300);
                    for (int i = 0; i < 3; i++)
                    {
                        ViewAnter(ActiveViewportLayout);
                    }
                }
                // A new list is created when switching on, so switching off can read the numbers
                // recorded by the earlier call.
                if (on || lockedToothNumbers == null)
                    lockedToothNumbers = new List<string>();
                // With the view switched on, this releases every locked tooth and records its
                // number in the freshly created list; switching off reads that list and locks
                // those teeth again.
                ToothBlockLockRecord(!on, lockedToothNumbers,ActiveViewportLayout);
            }
            catch (WebException webex)
            {
                RevertLastStep();
                Helper.WebExceptionHandle(webex);
            }
            catch (Exception ex)
            {
                RevertLastStep();
                Helper.ExceptionHandle(ex);
            }


        }

        /// <summary>
        ///  Toggle measurement(度量) in current step
        /// </summary>
        protected internal void ToggleMeasure(bool on)
        {
            try
            {
                RefreshPlayOrPause();
                if (on)
                {
                    // Unlike diagnostics, measurement loads only the IPR space refresh, and
                    // switching off restores the step without any relocking of teeth.
                    OnViewLoaded(Countdown(LoadingType.IPRSpaceRefresh));
                    PrepareAnalysisView(on);
                }
                else
                {
                    StepIndex = previousStepIndex;
                }


            }
            catch (WebException webex)
            {
                RevertLastStep();
                Helper.WebExceptionHandle(webex);
            }
            catch (Exception ex)
            {
                RevertLastStep();
                Helper.ExceptionHandle(ex);
            }


        }

        /// <summary>
        ///  Toggle Bolton Index in current step
        /// </summary>
        protected internal void ToggleBoltonIndex(bool on)
        {
            // The flag is set before the editor refreshes its Bolton view. With no try/catch here,
            // exceptions reach the caller.
            IsBoltonIndex = on;
            WorkAreaVM.DentureEditorVM.RefreshBoltonIndexView(on);
        }




        /// <summary>
        ///  Toggle all settings
        /// </summary>
        protected internal virtual void ReToggleSettings()
        {
            // Each stored flag is passed back to its own toggle. Superimposition is re-applied
            // only when SuperStepIndex is not -1. The method is virtual, so derived classes may
            // replace this sequence.
            SetNavigationMode(NavigationMode);
            if (SuperStepIndex != -1)
                ToggleSuperimposed(IsSuperimposedOn);
            ToggleOcclusalContacts(IsOcclusalContactsOn);
            ToggleAttachment(IsAttachmentOn);
            ToggleCutting(IsCuttingOn);
            ToggleGrid(IsGridOn);
            ToggleIPR(IsIPROn);
            ToggleNumber(IsNumberOn);
            ToggleOver(IsOverOn);
            TogglePontic(IsPonticOn);
            ToggleTeen(IsTeenOn);
        }

        /// <summary>
        ///  Refresh tooth materials and gingiva of the current step
        /// </summary>
        void RefreshToothMaterials()
        {
            var toothRefList = ActiveViewportLayout.ToothBlockReferenceList();
            // With occlusion on, the alpha material set is used. Example: an unlocked upper tooth
            // gets ToothDefault_Upper_Alpha_Normal, and a locked tooth gets Bracket_Alpha_Normal
            // whichever jaw it is in.
            if (IsOcclusOn)
            {
                foreach (var toothBlockReference in toothRefList)
                {
                    string materialName = toothBlockReference.EntityRefed.Location == DentalUpperLowerKind.Upper ?
                        Helper.ToothDefault_Upper_Alpha_Normal : Helper.ToothDefault_Lower_Alpha_Normal;
                    SetToothMaterial(toothBlockReference, toothBlockReference.IsLocked ? Helper.Bracket_Alpha_Normal : materialName);
                }

                // Collision detection is recomputed, attachments are switched off through their
                // property, and gingiva is hidden for both jaws.
                RefreshCollisionDetection();

                if (IsAttachmentOn)
                {
                    IsAttachmentOn = false;
                }

                this.GingivaWorkerManager.RefreshGingivaWithVisibility(false, Core.DentalShowingMode.DentalShowingBoth);
            }
            else
            {
                // Without occlusion, the normal material set is chosen by the same jaw and lock
                // rules.
                foreach (var toothBlockReference in toothRefList)
                {
                    string materialName = toothBlockReference.EntityRefed.Location == DentalUpperLowerKind.Upper ?
                        Helper.ToothDefault_Upper_Normal : Helper.ToothDefault_Lower_Normal;
                    SetToothMaterial(toothBlockReference, toothBlockReference.IsLocked ? Helper.Bracket_Normal : materialName);
                }

                // Removes every CollisionFace. The i-- after Remove keeps the index on the item
                // that shifted down: with faces at 3 and 4, removing 3 moves the next face to 3,
                // and i-- then i++ checks 3 again.
                for (int i = 0; i < ActiveViewportLayout.Entities.Count; i++)
                {
                    Entity entity = ActiveViewportLayout.Entities[i];
                    if (!(entity is CollisionFace)) continue;
                    ActiveViewportLayout.Entities.Remove(entity);
                    i--;
                }

                // Gingiva is shown for the upper jaw only, the lower jaw only or both, following
                // the editor's flags in that order.
                if (WorkAreaVM.DentureEditorVM.IsOnlyUpper)
                {
                    this.GingivaWorkerManager.RefreshGingivaWithVisibility(true, Core.DentalShowingMode.DentalShowingUpper);
                }
                else if (WorkAreaVM.DentureEditorVM.IsOnlyLower)
                {
                    this.GingivaWorkerManager.RefreshGingivaWithVisibility(true, Core.DentalShowingMode.DentalShowingLower);
                }
                else
                {
                    this.GingivaWorkerManager.RefreshGingivaWithVisibility(true, Core.DentalShowingMode.DentalShowingBoth);
                }
            }

            ActiveViewportLayout.Invalidate();
        }

        /// <summary>
        ///  Apply a material to the tooth surface and its beautified or additional surfaces
        /// </summary>
        void SetToothMaterial(ToothBlockReference toothBlockReference, string materialName)
        {
            // The main surface always takes the material. A new-surface tooth also sets up to two
            // beautify surfaces, each guarded by the count; otherwise the surrounding surface is
            // set when it exists.
            toothBlockReference.EntityRefed.MaterialName = materialName;
            if (toothBlockReference.EntityRefed.IsNewSurface)
            {
                if (toothBlockReference.BeautifySurfaceTooth.Count() > 0)
                {
                    toothBlockReference.BeautifySurfaceTooth[0].MaterialName = materialName;
                }
                if (toothBlockReference.BeautifySurfaceTooth.Count() > 1)
                {
                    toothBlockReference.BeautifySurfaceTooth[1].MaterialName = materialName;
                }
            }
            else if (toothBlockReference.SurTooth != null)
            {
                toothBlockReference.SurTooth.MaterialName = materialName;
            }
        }

        /// <summary>
        ///  Remove collision faces and recalculate them on the first and last step
        /// </summary>
        void RefreshCollisionFaces()
        {
            ActiveViewportLayout.ToothBlockReferenceList();

            // Same removal walk as in RefreshToothMaterials, with i-- after each Remove.
            for (int i = 0; i < ActiveViewportLayout.Entities.Count; i++)
            {
                Entity entity = ActiveViewportLayout.Entities[i];
                if (!(entity is CollisionFace)) continue;
                ActiveViewportLayout.Entities.Remove(entity);
                i--;
            }

            // Collision detection reruns only on the first or last step. With 10 steps, that means
            // StepIndex 0 or 9.
            if (StepIndex == 0 || StepIndex == Plan.Steps.Count - 1)
            {
                RefreshCollisionDetection();
            }

            ActiveViewportLayout.Invalidate();
        }

        /// <summary>
        ///  Reset the view settings before diagnostics or measurement
        /// </summary>
        void PrepareAnalysisView(bool on)
        {
            // Jumps to step 0 and switches off attachments, grid, IPR, superimposition, occlusion
            // and roots, whatever their earlier state.
            StepIndex = 0;
            ToggleAttachment(false);
            ToggleGrid(false);
            ToggleIPR(false);
            ToggleSuperimposed(false);
            IsOcclusOn = false;
            IsToothRootOn = false;
            // The on case calls Remove for every tooth in ToothList; the off case calls
            // AddToothBlockReferencePositionChanged instead. The editor's 3D controls are switched
            // off in both cases.
            if (on)
            {
                ToothList.ForEach(Remove);
            }
            else
            {
                ToothList.ForEach(AddToothBlockReferencePositionChanged);
            }
            SetEditor3DControlsOn(false);
        }

        /// <summary>
        /// Toggle black printing by toothreference-contour validation
        /// </summary>
        /// <param name="on">on/off black-printing mode</param>
        /// <param name="lockedToothNOS">tooth references to be locked</param>
        /// <param name="viewport">current viewport-layout</param>
        void ToothBlockLockRecord(bool on, List<string> lockedToothNOS, ViewportLayout viewport)
        {
            // A null list throws ArgumentNullException with no parameter name.
            if (lockedToothNOS is null)
            {
                throw new ArgumentNullException();
            }
            // With on=true, teeth whose Num is in the list are locked. With on=false, each locked
            // tooth's Num is appended and the tooth is unlocked. Example: teeth "11" and "21" are
            // locked; an off pass yields ["11","21"] with both unlocked, and a later on pass locks
            // both again.
            for (int i = 0; i < viewport.Entities.Count; i++)
            {
                Entity entity = viewport.Entities[i];

                if (!(entity is ToothBlockReference))
                {
                    continue;
                }

                // Only ToothBlockReference entities get this far, so the cast cannot fail.
                var toothBlockReference = (ToothBlockReference)entity as ToothBlockReference;
                if (on)
                {
                    if (lockedToothNOS.Contains(toothBlockReference.Num))
                    {
                        toothBlockReference.IsLocked = true;
                    }
                }
                else
                {
                    if (toothBlockReference.IsLocked)
                    {
                        lockedToothNOS.Add(toothBlockReference.Num);
                        toothBlockReference.IsLocked = false;
                    }
                }
            }
        }
    }

    // Space Rec for Vacuoles....
    public partial class DentureViewerViewModel : ViewModelBase
    {
        public void OnVacuolesChanged(bool value, bool type = true, int playStepIndex = -1)
        {
            // The action sets the playStepIndex field to this call's playStepIndex argument.
            var oniIprPositionAlteredCancel = new Action(() =>
            {
                this.playStepIndex = playStepIndex;
            });

            try
            {
                // Vacuoles are cleared on every call, so value=false leaves none shown.
                ClearVacuoles();
                if (value)
                {
                    //Vacuole
                    if (this.IPRSpaceManager.IPRSiteInfos == null) return;
                    if (this.IPRSpaceManager.FirstIprSiteInfos == null) return;

                    // The space records are built once by GetSpaceRec and reused until
                    // ClearVacuoleData sets them to null.
                    if (neighboorSpaceRecList == null)
                    {
                        neighboorSpaceRecList = GetSpaceRec();
                    }

                    if (neighboorSpaceRecList != null && neighboorSpaceRecList.Count > 0)
                    {
                        // Only the first record whose IPR position is unaltered is used. For each
                        // of its space infos the action runs, assigning the same playStepIndex
                        // each time.
                        SpaceRec firstSpaceRec = neighboorSpaceRecList.FirstOrDefault(oo => oo.IPRPositionAltered == false);
                        if (firstSpaceRec != null)
                        {
                            firstSpaceRec.SpaceInfos.ForEach(spaceInfo =>
                            {
                                oniIprPositionAlteredCancel();
                            });
                        }
                    }
                }
                ActiveViewportLayout.Invalidate();
            }
            catch (Exception ex)
            {
                // Here the exception is not passed to a Helper handler, and only RevertLastStep
                // runs.
                RevertLastStep();
            }


        }

        public void ClearVacuoleData()
        {
            // After this, the next OnVacuolesChanged(true) rebuilds the list through GetSpaceRec.
            neighboorSpaceRecList = null;
        }

    }

    public partial class DentureViewerViewModel : ViewModelBase
    {

        public void LoadAllDenture()
        {
            // Does nothing when Step is null; otherwise it forwards Step with a second argument of
            // 1.
            if (Step != null)
            {
                LoadAllDenture(Step, 1);
            }
        }
    }
}
