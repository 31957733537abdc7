/*
 * Switches the denture viewer between standard camera views and sets which viewport entities are
 * visible for the chosen arch and step. The overloads with no arguments or a bool set the editor's
 * only-upper or only-lower flag, then call the overloads taking a DentureControl. Those set
 * DentalShowingMode, the manipulator's visibility and the control's ViewMode, then turn the camera
 * with SetView and invalidate. DentalShowingMode must be set before UpdateToothLocationAfterView
 * runs, because that method reads it to show or hide each tooth block. SetViewMode, ResetViewModel
 * and OnViewPortChange each walk the layout's entity list and set Visible flags by entity type and
 * EntityData suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Common;
using cyleLio.Model;
using cymeTo.DynamicGingival.Model;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 义齿三维数据查看视图模型
    /// </summary>
    public partial class DentureViewerViewModel : ViewModelBase
    {
        /// <summary>
        /// Shows the whole model again, but only when the control is not already in Both mode;
        /// otherwise it does nothing. Teeth, surfaces, gingiva parts and widgets are shown. Pontics
        /// are shown only when IsPonticOn, tooth appendages follow IsNumberOn, and attachments
        /// follow IsAttachmentOn.
        /// </summary>
        private void SetViewMode(Windows.Controls.DentureControl viewportLayout)
        {
            try
            {
                if (viewportLayout.ViewMode != ToothViewMode.Both)
                {
                    int count = viewportLayout.Entities.Count;
                    int entityIndex;
                    // Becomes true at the first selected tooth and is never reset, so it means "a
                    // selected tooth appeared earlier in the list".
                    bool selected = false;
                    for (entityIndex = 0; entityIndex < count; entityIndex++)
                    {
                        ToothBlockReference toothBlockReference = viewportLayout.Entities[entityIndex] as ToothBlockReference;
                        if (toothBlockReference != null)
                        {
                            ToothBase entityRefed = toothBlockReference.EntityRefed;
                            if (entityRefed != null)
                            {
                                if (entityRefed is Tooth)
                                {
                                    if (!selected)
                                    {
                                        selected = entityRefed.Selected;
                                    }
                                    toothBlockReference.Visible = true;
                                    continue;
                                }
                                // A pontic block seen while IsPonticOn is false is not shown here;
                                // it falls through to the type checks below.
                                if (entityRefed is Pontic && IsPonticOn)
                                {
                                    toothBlockReference.Visible = true;
                                    continue;
                                }
                            }
                        }
                        Surface surface = viewportLayout.Entities[entityIndex] as Surface;
                        if (surface != null)
                        {
                            surface.Visible = true;
                            continue;
                        }
                        GingivaPart gingivaPart = viewportLayout.Entities[entityIndex] as GingivaPart;
                        if (gingivaPart != null)
                        {
                            gingivaPart.Visible = true;
                            continue;
                        }
                        WidgetsBlockReference widgetsBlockReference = viewportLayout.Entities[entityIndex] as WidgetsBlockReference;
                        if (widgetsBlockReference != null)
                        {
                            widgetsBlockReference.Visible = true;
                            continue;
                        }
                        ToothAppendagesBlockReference toothAppendagesBlockReference = viewportLayout.Entities[entityIndex] as ToothAppendagesBlockReference;
                        if (toothAppendagesBlockReference != null)
                        {
                            toothAppendagesBlockReference.Visible = IsNumberOn;
                            continue;
                        }
                        BlockReference blockReference = viewportLayout.Entities[entityIndex] as BlockReference;
                        // These origin blocks are shown only if a selected tooth came before them
                        // in Entities. A selected tooth that comes later in the list does not
                        // count, because selected is built up during this same loop.
                        if (blockReference != null && blockReference.BlockName.StartsWith("INS_PRV_ORIGIN"))
                        {
                            blockReference.Visible = selected;
                            continue;
                        }
                        AttachmentBase attachmentBase = viewportLayout.Entities[entityIndex] as AttachmentBase;
                        if (attachmentBase != null)
                        {
                            attachmentBase.Visible = IsAttachmentOn;
                        }
                    }
                    // Setting Both after the loop makes the guard at the top skip the next call
                    // until some other code changes ViewMode.
                    viewportLayout.ViewMode = ToothViewMode.Both;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and then thrown again, so callers still see the failure.
                cyleLio.Common.Helper.Log(ex.Message, ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// Visibility for the entities that apply at step 0. A mesh tagged with the
        /// EntityDataBracket suffix is shown only when 3D controls are off, StepIndex is 0, and at
        /// least one entity links to it. LinearPaths ending in the bracket suffix follow the
        /// upper-arch modes, those ending in "_BC_Lower" follow the lower-arch modes, and other
        /// paths are left unchanged.
        /// </summary>
        private void ResetViewModel()
        {
            using (IEnumerator<Entity> enumerator = ActiveViewportLayout.Entities.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Entity current = enumerator.Current;
                    Mesh mesh = current as Mesh;
                    if (mesh != null && mesh.EntityData != null && mesh.EntityData.ToString().EndsWith(Common.Helper.EntityDataBracket))
                    {
                        // Scans the whole entity list once for each tagged mesh; only whether the
                        // result is zero matters.
                        int count = ActiveViewportLayout.Entities.Where(entity => IsLinkedToMesh(entity, mesh)).Count();
                        mesh.Visible = (!WorkAreaVM.DentureEditorVM.Is3DControlsOn && StepIndex == 0 && count > 0);
                        continue;
                    }
                    if (current is LinearPath)
                    {
                        if (current.EntityData != null && current.EntityData.ToString().EndsWith(Common.Helper.EntityDataBracket))
                        {
                            // Example: with DentalShowingLower at step 0, bracket-tagged paths are
                            // hidden and "_BC_Lower" paths are shown. At any other step, both
                            // kinds are hidden.
                            current.Visible = (StepIndex == 0 && (DentalShowingMode == DentalShowingMode.DentalShowingBoth || DentalShowingMode == DentalShowingMode.DentalShowingUpper));
                            continue;
                        }
                        if (current.EntityData != null && current.EntityData.ToString().EndsWith("_BC_Lower"))
                        {
                            current.Visible = (StepIndex == 0 && (DentalShowingMode == DentalShowingMode.DentalShowingBoth || DentalShowingMode == DentalShowingMode.DentalShowingLower));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives bracket-tagged meshes and every LinearPath the same visibility. Unlike
        /// ResetViewModel, it ignores the path's EntityData.
        /// </summary>
        private void OnViewPortChange(bool visible)
        {
            using (IEnumerator<Entity> enumerator = ActiveViewportLayout.Entities.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Entity current = enumerator.Current;
                    Mesh mesh = current as Mesh;
                    if (mesh != null && mesh.EntityData != null && mesh.EntityData.ToString().EndsWith(Common.Helper.EntityDataBracket))
                    {
                        mesh.Visible = visible;
                    }
                    else if (current is LinearPath)
                    {
                        current.Visible = visible;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless IsVacuoles is set. The tooth blocks are copied with ToList before
        /// the loop. Both mode shows every block, Upper or Lower shows only the blocks whose
        /// Location matches, and any other mode leaves them unchanged.
        /// </summary>
        private void UpdateToothLocationAfterView()
        {
            if (IsVacuoles)
            {
                foreach (ToothBlockReference item in ( from _ in ActiveViewportLayout.Entities
                                                       where _ is ToothBlockReference
                                                       select _ as ToothBlockReference).ToList())
                {
                    if (DentalShowingMode == DentalShowingMode.DentalShowingBoth)
                    {
                        item.Visible = true;
                    }
                    else if (DentalShowingMode == DentalShowingMode.DentalShowingUpper)
                    {
                        item.Visible = (item.Location == DentalUpperLowerKind.Upper);
                    }
                    else if (DentalShowingMode == DentalShowingMode.DentalShowingLower)
                    {
                        item.Visible = (item.Location == DentalUpperLowerKind.Lower);
                    }
                }
            }
        }

        /// <summary>
        /// Front view: clears both only-arch flags and shows both arches and the manipulator. It
        /// does not change the control's ViewMode, unlike ViewUpper and ViewLower.
        /// </summary>
        public void ViewAnter(Windows.Controls.DentureControl viewportLayout)
        {
            if (viewportLayout == null)
            {
                return;
            }
            WorkAreaVM.DentureEditorVM.IsOnlyUpper = false;
            WorkAreaVM.DentureEditorVM.IsOnlyLower = false;
            DentalShowingMode = DentalShowingMode.DentalShowingBoth;
            if (WorkAreaVM.DentureEditorVM.manipulate != null)
            {
                WorkAreaVM.DentureEditorVM.manipulate.ManipulatorObject.Visible = true;
            }
            UpdateToothLocationAfterView();
            viewportLayout.SetView(viewType.Front, true, true, -120, false);
            viewportLayout.Invalidate();
        }

        /// <summary>
        /// Reads IsOnlyUpper, so the flag must be set first, as ViewUpper(bool) does. The camera is
        /// not moved here.
        /// </summary>
        public void ViewUpper(Windows.Controls.DentureControl viewportLayout)
        {
            DentalShowingMode = (WorkAreaVM.DentureEditorVM.IsOnlyUpper ? DentalShowingMode.DentalShowingUpper : DentalShowingMode.DentalShowingBoth);
            if (WorkAreaVM.DentureEditorVM.manipulate != null)
            {
                // The manipulator stays visible only when its target tooth is on the upper arch,
                // even when both arches are shown.
                WorkAreaVM.DentureEditorVM.manipulate.ManipulatorObject.Visible = (WorkAreaVM.DentureEditorVM.manipulate.Target.Location == DentalUpperLowerKind.Upper);
            }
            UpdateToothLocationAfterView();
            viewportLayout.ViewMode = (WorkAreaVM.DentureEditorVM.IsOnlyUpper ? ToothViewMode.Upper : ToothViewMode.Both);
            viewportLayout.Invalidate();
        }

        /// <summary>
        /// Mirror of ViewUpper for the lower arch, driven by IsOnlyLower; the manipulator is
        /// visible only for a lower-arch target.
        /// </summary>
        public void ViewLower(Windows.Controls.DentureControl viewportLayout)
        {
            DentalShowingMode = (WorkAreaVM.DentureEditorVM.IsOnlyLower ? DentalShowingMode.DentalShowingLower : DentalShowingMode.DentalShowingBoth);
            if (WorkAreaVM.DentureEditorVM.manipulate != null)
            {
                WorkAreaVM.DentureEditorVM.manipulate.ManipulatorObject.Visible = (WorkAreaVM.DentureEditorVM.manipulate.Target.Location == DentalUpperLowerKind.Lower);
            }
            UpdateToothLocationAfterView();
            viewportLayout.ViewMode = (WorkAreaVM.DentureEditorVM.IsOnlyLower ? ToothViewMode.Lower : ToothViewMode.Both);
            viewportLayout.Invalidate();
        }

        /// <summary>
        /// Applies ViewUpper's arch filtering, then turns the camera to viewType.Bottom.
        /// </summary>
        public void ViewMaxil(Windows.Controls.DentureControl viewportLayout)
        {
            if (viewportLayout == null)
            {
                return;
            }
            ViewUpper(viewportLayout);
            viewportLayout.SetView(viewType.Bottom, true, true, -120, false);
            viewportLayout.Invalidate();
        }

        /// <summary>
        /// Applies ViewLower's arch filtering, then turns the camera to viewType.Top.
        /// </summary>
        public void ViewMand(Windows.Controls.DentureControl viewportLayout)
        {
            if (viewportLayout == null)
            {
                return;
            }
            ViewLower(viewportLayout);
            viewportLayout.SetView(viewType.Top, true, true, -120, false);
            viewportLayout.Invalidate();
        }

        /// <summary>
        /// Calls viewType.Left, while ViewLeft calls viewType.Right; swapping them would flip the
        /// side each command shows. Neither method changes arch visibility.
        /// </summary>
        public void ViewRight(Windows.Controls.DentureControl viewportLayout)
        {
            if (viewportLayout != null)
            {
                viewportLayout.SetView(viewType.Left, true, true, -120, false);
                viewportLayout.Invalidate();
            }
        }

        public void ViewLeft(Windows.Controls.DentureControl viewportLayout)
        {
            if (viewportLayout != null)
            {
                viewportLayout.SetView(viewType.Right, true, true, -120, false);
                viewportLayout.Invalidate();
            }
        }

        /// <summary>
        /// Shortcut overloads from here on act on ActiveViewportLayout.
        /// </summary>
        public virtual void ViewAnter()
        {
            ViewAnter(ActiveViewportLayout);
        }

        /// <summary>
        /// Stores the flag before delegating because ViewUpper(DentureControl) chooses its mode
        /// from it. For example, onlyUpper = false gives DentalShowingBoth and ToothViewMode.Both.
        /// </summary>
        public virtual void ViewUpper(bool onlyUpper)
        {
            WorkAreaVM.DentureEditorVM.IsOnlyUpper = onlyUpper;
            ViewUpper(ActiveViewportLayout);
        }

        public virtual void ViewLower(bool onlyLower)
        {
            WorkAreaVM.DentureEditorVM.IsOnlyLower = onlyLower;
            ViewLower(ActiveViewportLayout);
        }

        /// <summary>
        /// 观察上颌
        /// </summary>
        public virtual void ViewMaxil()
        {
            // Forces only-upper mode if it is not already on, so the maxillary view shows the
            // upper arch alone. ViewMaxil(layout) then calls ViewUpper again with the same flag.
            // IsOnlyLower is not cleared here.
            if (!WorkAreaVM.DentureEditorVM.IsOnlyUpper)
            {
                ViewUpper(true);
            }
            ViewMaxil(ActiveViewportLayout);
        }

        /// <summary>
        /// 观察下颌
        /// </summary>
        public virtual void ViewMand()
        {
            // Forces only-lower mode if needed before the mandibular view; ViewMand(layout)
            // repeats ViewLower with the flag already set.
            if (!WorkAreaVM.DentureEditorVM.IsOnlyLower)
            {
                ViewLower(true);
            }
            ViewMand(ActiveViewportLayout);
        }
    }
}
