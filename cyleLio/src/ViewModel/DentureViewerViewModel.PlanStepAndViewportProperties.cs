/*
 * Holds the denture viewer's bindable state: the current and super plan step, what is displayed,
 * the viewport list and the display toggles. Setting WorkAreaVM subscribes OnPlanChanged, which
 * resets both step indexes to zero on this view model and on the play bar. The index setters look
 * up steps in Plan.Steps and pass old and new steps to OnStepChanged or OnSuperStepChanged. Plan
 * reads through WorkAreaVM, so WorkAreaVM must be set before Plan, Step, DoctorFinalStep or either
 * index setter is used. Most setters act and notify only when the value really changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using cyleLio.Common;
using static cyleLio.Common.Helper;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Windows.Controls;
using cymeTo.ClinicalDiagnosis;
using cymeTo.Core;
using cymeTo.Core.Helpers;
using cymeTo.DynamicGingiva;
using cymeTo.SkullMeasurements;
using cymeTo.StaticGingiva;
using Microsoft.Win32;
using Newtonsoft.Json;
// ReSharper disable All

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        #region property

        public WorkAreaViewModel WorkAreaVM
        {
            get { return workAreaVM; }
            set
            {
                // The old work area is unsubscribed before the swap, so only the current one can
                // reset steps here; assigning the same instance again does nothing.
                if (workAreaVM != value)
                {
                    if (workAreaVM != null)
                        workAreaVM.PlanChanged -= OnPlanChanged;
                    workAreaVM = value;
                    if (workAreaVM != null)
                        workAreaVM.PlanChanged += OnPlanChanged;
                    OnPropertyChanged("WorkAreaVM");
                    // Plan has no field of its own and is read from WorkAreaVM, so swapping the
                    // work area must also refresh bindings to Plan.
                    OnPropertyChanged("Plan");
                }
            }
        }
        void OnPlanChanged(object sender, PlanChangedEventArgs e)
        {
            try
            {
                // Set for every plan change, including a change to no plan.
                applyDefaultView = true;
                if (e.Plan != null)
                {
                    // The view model and the play bar are both set to zero so they agree;
                    // StepIndex only calls OnStepChanged if it was not already zero.
                    StepIndex = 0;
                    WorkAreaVM.MainWindowVM.PlayBarVM.CurrentStepIndex = 0;
                    SuperStepIndex = 0;
                    WorkAreaVM.MainWindowVM.PlayBarVM.CurrentSuperStepIndex = 0;
                    // The new plan's final step is passed straight to the handler instead of going
                    // through the DoctorFinalStep setter, which would write it back into the plan.
                    OnDoctorFinalStepChanged(e.Plan.DoctorFinalStep);
                    OnPropertyChanged("DentalShowingMode");
                    OnPropertyChanged("IsMeshViewOn");
                }
                OnPropertyChanged("Plan");
            }
            catch (Exception ex)
            {
                // The error is logged and then thrown again, so callers of the PlanChanged event
                // still see it.
                Helper.Log(ex.Message, ex.StackTrace);
                throw ex;
            }
        }

        public InsertMeasureViewModel InsertMeasureViewModel
        {
            get
            {
                // Created lazily on the first read; that creation raises no change notification.
                if (imVM == null)
                    imVM = new InsertMeasureViewModel();
                return imVM;
            }
            set
            {
                if (imVM != value)
                {
                    imVM = value;
                    OnPropertyChanged("InsertMeasureViewModel");
                }
            }
        }
        public InsertClinicalSummaryViewModel InsertClinicalViewModel
        {
            get
            {
                // Created lazily like InsertMeasureViewModel; a later set replaces it and
                // notifies.
                if (icsVM == null)
                    icsVM = new InsertClinicalSummaryViewModel();
                return icsVM;
            }
            set
            {
                if (icsVM != value)
                {
                    icsVM = value;
                    OnPropertyChanged("InsertClinicalViewModel");
                }
            }
        }
        public DentalPlan Plan
        {
            // Throws if WorkAreaVM is null, which is why the null checks in Step and
            // DoctorFinalStep do not cover that case.
            get { return WorkAreaVM.Plan; }
        }

        public DentalTreatmentStep DoctorFinalStep
        {
            get { return Plan == null ? null : Plan.DoctorFinalStep; }
            protected internal set
            {
                // Plan must be non-null here; the value is stored on the plan first and the
                // handler runs afterwards.
                Plan.DoctorFinalStep = value;
                OnDoctorFinalStepChanged(value);
            }
        }
        /// <summary>
        ///  the only way to modify StepIndex outside is set value
        /// </summary>
        public int StepIndex
        {
            get
            {
                return stepIndex;
            }
            set
            {
                if (stepIndex != value)
                {
                    // A negative old index is stored as 0.
                    previousStepIndex = stepIndex < 0 ? 0 : stepIndex;
                    int oldStepIndex;
                    // The old index is clamped to the last valid step, for example a stepIndex of
                    // 7 with 5 steps gives 4; with no steps it becomes -1, which later gives a
                    // null old step.
                    if (stepIndex < Plan.Steps.Count)
                        oldStepIndex = stepIndex;
                    else
                        oldStepIndex = Plan.Steps.Count - 1;
                    stepIndex = value;
                    // While the 3D controls are on, the new index is stored but no step change
                    // runs and no notification is raised, so bindings keep the previous step until
                    // a later change.
                    if (!WorkAreaVM.DentureEditorVM.Is3DControlsOn)
                    {
                        // If the new index is out of range, the old step is passed as the new one.
                        // With an empty Steps list, null is passed instead.
                        OnStepChanged(oldStepIndex >= 0 ? Plan.Steps[oldStepIndex] : null,
                            (stepIndex >= 0 && Plan.Steps.Count > stepIndex) ?
                            Plan.Steps[stepIndex] : (oldStepIndex >= 0 ? Plan.Steps[oldStepIndex] : null));
                        // Step is notified before StepIndex so bindings on the step object refresh
                        // together with the index.
                        OnPropertyChanged("Step");
                        OnPropertyChanged("StepIndex");
                    }
                }
            }
        }
        /// <summary>
        /// Return Cased Step
        /// </summary>
        public StepBase Step
        {
            get
            {
                // Checked first so a plan without steps gives null instead of failing on Count.
                if (Plan == null || Plan.Steps == null)
                    return null;
                // Out-of-range indexes clamp to the first or last step rather than returning null.
                // An empty Steps list gives null.
                if (stepIndex >= 0 && stepIndex < Plan.Steps.Count)
                    return Plan.Steps[stepIndex];
                else if (stepIndex < 0)
                    return Plan.Steps.FirstOrDefault();
                else if (stepIndex >= Plan.Steps.Count)
                    return Plan.Steps.LastOrDefault();
                return null;
            }
        }

        public int SuperStepIndex
        {
            get
            {
                return superStepIndex;
            }
            set
            {
                if (superStepIndex != value)
                {
                    // Unlike StepIndex, neither index is clamped: with 3 steps, going from 5 to 1
                    // passes null as the old step and Steps[1] as the new one.
                    int oldSuperStepIndex = superStepIndex;
                    superStepIndex = value;
                    OnSuperStepChanged(
                        (oldSuperStepIndex >= 0 && oldSuperStepIndex < Plan.Steps.Count) ? Plan.Steps[oldSuperStepIndex] : null,
                        superStepIndex >= 0 && Plan.Steps.Count > superStepIndex ? Plan.Steps[superStepIndex] : null);
                    OnPropertyChanged("SuperStep");
                    OnPropertyChanged("SuperStepIndex");
                }
            }
        }
        public int SuperAlpha
        {
            get
            {
                return superAlpha;
            }
            set
            {
                // Accepts 0 to 255 inclusive; values outside throw, and no change notification is
                // raised either way.
                if (value < 0 || value > 255)
                    throw new ArgumentOutOfRangeException(
                        ExceptionInfoHelper.GetExceptionInfoWithParameter(
                            "SuperAlpha或SmallestMove值超出范围", "value值不在0-50之间"));
                superAlpha = value;
            }
        }
        public NavigationMode NavigationMode
        {
            get
            {
                return navigationMode;
            }
            protected internal set
            {
                if (navigationMode != value)
                {
                    navigationMode = value;
                    OnPropertyChanged("NavigationMode");
                }
            }
        }
        public DentalShowingMode DentalShowingMode
        {
            get
            {
                return dentalShowingMode;
            }
            set
            {
                if (dentalShowingMode != value)
                {
                    dentalShowingMode = value;
                    // Only Both and Upper are matched explicitly; every other mode maps to Lower.
                    // ActiveViewportLayout must already be set.
                    ActiveViewportLayout.OnToothUpperOrLowerViewModeChanged(value == DentalShowingMode.DentalShowingBoth ? DentalUpperLowerKind.Both :
                    value == DentalShowingMode.DentalShowingUpper ? DentalUpperLowerKind.Upper : DentalUpperLowerKind.Lower);
                    // The gingiva visibility is not refreshed while tooth roots are shown.
                    if(!IsToothRootOn)  GingivaWorkerManager.RefreshGingivaWithVisibility(value);
                    OnDentalShowingModeChanged(value);
                    OnPropertyChanged("DentalShowingMode");
                }
            }
        }

        public IList<DentureControl> AllViewportLayouts
        {
            get
            {
                return activeViewportLayoutList;
            }
            set
            {
                if (activeViewportLayoutList != value)
                {
                    // The loops read AllViewportLayouts, which returns the field, so they walk the
                    // old list before the assignment and the new list after it. Handlers are
                    // detached from the old views so those views no longer drive zoom, camera or
                    // mouse handling.
                    if (activeViewportLayoutList != null)
                        foreach (var view in AllViewportLayouts)
                        {
                            view.PreviewMouseWheel -= ZoomControl_MouseWheel;
                            view.CameraMoveEnd -= ActiveViewportLayout_CameraMove;
                            view.MouseMove -= _3d_MouseMove;
                        }
                    activeViewportLayoutList = value;
                    // A null list is stored without any handlers attached.
                    if (activeViewportLayoutList != null)
                        foreach (var view in AllViewportLayouts)
                        {
                            view.PreviewMouseWheel += ZoomControl_MouseWheel;
                            view.CameraMoveEnd += ActiveViewportLayout_CameraMove;
                            view.MouseMove += _3d_MouseMove;
                        }
                }
            }
        }
        /// <summary>
        /// active view
        /// </summary>
        public virtual DentureControl ActiveViewportLayout
        {
            get
            {
                return activeViewportLayout;
            }
            set
            {
                // No change notification and no event wiring happen here; the handlers are
                // attached through AllViewportLayouts.
                if (activeViewportLayout != value)
                {
                    activeViewportLayout = value;
                }

            }
        }
        public bool IsGridOn
        {
            get { return gridOn; }
            // These toggle setters are protected internal, so bindings can only read them; they
            // are changed by derived classes or code in the same assembly.
            protected internal set
            {
                if (gridOn != value)
                {
                    gridOn = value;
                    OnPropertyChanged("IsGridOn");
                }
            }
        }
        public bool IsAttachmentOn
        {
            get { return attachmentOn; }
            protected internal set
            {
                if (attachmentOn != value)
                {
                    attachmentOn = value;
                    // The attachment refresh runs on the active viewport after the field is
                    // updated, so it sees the new value, and before bindings are notified.
                    RefreshAttachment(ActiveViewportLayout);
                    OnPropertyChanged("IsAttachmentOn");
                }
            }
        }
        public bool IsCuttingOn
        {
            get { return cuttingOn; }
            protected internal set
            {
                if (cuttingOn != value)
                {
                    cuttingOn = value;
                    OnPropertyChanged("IsCuttingOn");
                }
            }
        }
        public bool IsIPROn
        {
            get { return iprOn; }
            protected internal set
            {
                if (iprOn != value)
                {
                    iprOn = value;
                    OnPropertyChanged("IsIPROn");
                }
            }
        }
        public bool IsOverOn
        {
            get { return overOn; }
            protected internal set
            {
                if (overOn != value)
                {
                    overOn = value;
                    OnPropertyChanged("IsOverOn");
                    // DentalShowingMode and IsMeshViewOn are notified again so bindings that
                    // depend on the overlap toggle read their values again, even though their own
                    // values did not change here.
                    OnPropertyChanged("DentalShowingMode");
                    OnPropertyChanged("IsMeshViewOn");
                }
            }
        }
        public bool IsNumberOn
        {
            get { return numberOn; }
            protected internal set
            {
                if (numberOn != value)
                {
                    numberOn = value;
                    OnPropertyChanged("IsNumberOn");
                }
            }
        }

        #endregion
    }
}
