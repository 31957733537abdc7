/*
 * Code-behind for a WPF toolbar that connects routed command bindings to the view models reached
 * through the VM dependency property. Each command has a CanExecute handler and an Executed
 * handler. The CanExecute handler enables the command from null checks, a loaded step or plan, and
 * the measure, diagnostics and 3D-controls flags. The Executed handler toggles a viewer display,
 * sets a navigation or gallery mode, or starts an approval. Most handlers share one error pattern:
 * a WebException goes to Helper.WebExceptionHandle, anything else to Helper.ExceptionHandle, with
 * a debugger break first if one is attached. Approval state is held in bool dependency properties
 * that SetApproveValue resets, and in Helper.PatientInfo, whose status ExecutedUpdata rebuilds
 * from the server's patient list.
 */
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using cymeTo.UndoRedoManager;
using cyleLio.Properties;
using System.Windows.Input;
using cyleLio.View.DialogViews;
using cyleLio.View;

namespace cyleLio
{
    /// <summary>
    /// ToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class ToolBar : UserControl
    {
        /// <summary>
        /// When true, CanExecuteApprovePlan returns false. SetApproveValue sets it together with
        /// IsProduce.
        /// </summary>
        public static readonly DependencyProperty IsApproveProperty = DependencyProperty.Register("IsApprove", typeof(bool), typeof(ToolBar), new PropertyMetadata(false));

        /// <summary>
        /// When true, CanExecuteApproveAnimationPlan returns false. SetApproveValue always clears
        /// it.
        /// </summary>
        public static readonly DependencyProperty IsApproveAnimationProperty = DependencyProperty.Register("IsApproveAnimation", typeof(bool), typeof(ToolBar), new PropertyMetadata(false));

        /// <summary>
        /// When true, CanExecutePatientPlan returns false. SetApproveValue always clears it.
        /// </summary>
        public static readonly DependencyProperty IsPatientApproveProperty = DependencyProperty.Register("IsPatientApprove", typeof(bool), typeof(ToolBar), new PropertyMetadata(false));

        /// <summary>
        /// Holds the toolbar's view model. Nearly every CanExecute handler returns false while it
        /// is null. The Executed handlers dereference it and its DentureViewerVM, WorkAreaVM and
        /// MainWindowVM without further checks.
        /// </summary>
        public static readonly DependencyProperty VMProperty = DependencyProperty.Register("VM", typeof(ToolBarViewModel), typeof(ToolBar), new PropertyMetadata(null, OnVMPropertyChanged));

        /// <summary>
        /// The metadata default is Visible, but the constructor replaces it with a value chosen
        /// from the current theme.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(Visibility), typeof(ToolBar), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Registered with IsPanChanged. When the effective value changes, from code or from a
        /// binding, the viewer's navigation mode is switched through OnIsPanChanged. Setting the
        /// same value again raises no callback.
        /// </summary>
        public static readonly DependencyProperty IsPanProperty = DependencyProperty.Register("IsPan", typeof(bool), typeof(ToolBar), new PropertyMetadata(false, IsPanChanged));

        /// <summary>
        /// When true, CanExecuteApproveOcclus returns false. SetApproveValue always clears it.
        /// </summary>
        public static readonly DependencyProperty IsApproveOcclusProperty = DependencyProperty.Register("IsApproveOcclus", typeof(bool), typeof(ToolBar), new PropertyMetadata(false));

        /// <summary>
        /// When true, CanExecuteApproveLastStep returns false. SetApproveValue always clears it.
        /// </summary>
        public static readonly DependencyProperty IsApproveLastStepProperty = DependencyProperty.Register("IsApproveLastStep", typeof(bool), typeof(ToolBar), new PropertyMetadata(false));

        /// <summary>
        /// SetApproveValue assigns this together with IsApprove, so the two always receive the same
        /// value there.
        /// </summary>
        public static readonly DependencyProperty IsProduceProperty = DependencyProperty.Register("IsProduce", typeof(bool), typeof(ToolBar), new PropertyMetadata(false));

        public bool IsPan
        {
            get
            {
                return (bool)GetValue(IsPanProperty);
            }
            set
            {
                SetValue(IsPanProperty, value);
            }
        }

        /// <summary>
        /// PropertyMetadata requires a static callback, so this one forwards to the instance method
        /// of the ToolBar whose IsPan changed.
        /// </summary>
        public static void IsPanChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as ToolBar).OnIsPanChanged();
        }

        public bool IsProduce
        {
            get
            {
                return (bool)GetValue(IsProduceProperty);
            }
            set
            {
                SetValue(IsProduceProperty, value);
            }
        }

        public bool IsApprove
        {
            get
            {
                return (bool)GetValue(IsApproveProperty);
            }
            set
            {
                SetValue(IsApproveProperty, value);
            }
        }

        public bool IsApproveAnimation
        {
            get
            {
                return (bool)GetValue(IsApproveAnimationProperty);
            }
            set
            {
                SetValue(IsApproveAnimationProperty, value);
            }
        }

        public bool IsPatientApprove
        {
            get
            {
                return (bool)GetValue(IsPatientApproveProperty);
            }
            set
            {
                SetValue(IsPatientApproveProperty, value);
            }
        }

        public ToolBarViewModel VM
        {
            get
            {
                return (ToolBarViewModel)GetValue(VMProperty);
            }
            set
            {
                SetValue(VMProperty, value);
            }
        }

        public Visibility Visible
        {
            get
            {
                return (Visibility)GetValue(VisibleProperty);
            }
            set
            {
                SetValue(VisibleProperty, value);
            }
        }

        public bool IsApproveOcclus
        {
            get
            {
                return (bool)GetValue(IsApproveOcclusProperty);
            }
            set
            {
                SetValue(IsApproveOcclusProperty, value);
            }
        }

        public bool IsApproveLastStep
        {
            get
            {
                return (bool)GetValue(IsApproveLastStepProperty);
            }
            set
            {
                SetValue(IsApproveLastStepProperty, value);
            }
        }

        public ToolBar()
        {
            InitializeComponent();
            // Visible is set to Visible only when Helper.Themes equals Strings.Default. Any other
            // theme collapses the toolbar.
            Visible = Helper.Themes.Equals(Strings.Default) ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnVMPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private void CanExecuteUndoCooperative(object sender, CanExecuteRoutedEventArgs e)
        {
            // This is the usual gate for step-level commands. It needs a view model, a viewer VM
            // and a loaded Step, and neither diagnostics nor measure mode may be on.
            e.CanExecute = VM != null && VM.DentureViewerVM != null &&
                           VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedUndoCooperative(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void CanExecuteUndo(object sender, CanExecuteRoutedEventArgs e)
        {
            // Asks the UndoRedoManager instance whether it holds undo operations. WPF re-evaluates
            // CanExecute on command requery, so the button follows the undo stack without explicit
            // notification.
            e.CanExecute = UndoRedoManager.Instance().HasUndoOperations;
        }

        private void ExecutedUndo(object sender, ExecutedRoutedEventArgs e)
        {
            // WebException is caught before Exception because it derives from Exception, and C#
            // rejects a catch for a derived type placed after its base. Debugger.Break only fires
            // with a debugger attached, so ordinary runs go straight to the Helper handlers.
            try
            {
                UndoRedoManager.Instance().Undo();
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            // Mirrors the undo gate: Redo is offered only while the manager reports redo
            // operations.
            e.CanExecute = UndoRedoManager.Instance().HasRedoOperations;
        }

        private void ExecutedRedo(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Errors from Redo are routed the same way as errors from Undo.
                UndoRedoManager.Instance().Redo();
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteChangeCutting(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null &&
                           VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedChangeCutting(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // (bool)e.Parameter unboxes the command parameter. A null parameter throws
                // NullReferenceException and a non-bool one throws InvalidCastException, and both
                // end in the generic catch. The checked state is passed on to ToggleSuperimposed.
                VM.DentureViewerVM.ToggleSuperimposed((bool)e.Parameter);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteShowPjysioglyph(object sender, CanExecuteRoutedEventArgs e)
        {
        }

        private void ExecutedShowPjysioglyph(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void CanExecuteLoadModel(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike the step commands, this gate needs only a Plan and ignores diagnostics mode.
            // Measure mode still blocks it.
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Plan != null &&
                !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedLoadModel(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The bool parameter is passed to ToggleGrid.
                VM.DentureViewerVM.ToggleGrid((bool)e.Parameter);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecutePan(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while the current navigation mode is not Rotate. CanExecuteRotate below
            // applies the same test with Pan.
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Plan != null &&
                VM.DentureViewerVM.NavigationMode != NavigationMode.Rotate;
        }

        private void ExecutedRotate(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Sets Rotate mode on the viewer. The IsPan dependency property is not updated
                // here.
                VM.DentureViewerVM.SetNavigationMode(NavigationMode.Rotate);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteRotate(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while the current navigation mode is not Pan. This mirrors
            // CanExecutePan.
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Plan != null &&
                VM.DentureViewerVM.NavigationMode != NavigationMode.Pan;
        }

        private void ExecutedPan(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Sets Pan mode on the viewer. The IsPan dependency property is not updated here.
                VM.DentureViewerVM.SetNavigationMode(NavigationMode.Pan);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteFitAll(object sender, CanExecuteRoutedEventArgs e)
        {
            // The gallery commands need only the view model and viewer VM, not a step or plan.
            e.CanExecute = VM != null && VM.DentureViewerVM != null;
        }

        private void CanExecuteReset(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null;
        }

        private void ExecutedFitAll(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Writes GalleryViewMode.Single to the work area VM. The four gallery handlers
                // each assign one fixed mode (Single, Occlusal, Dual, Composite) rather than
                // toggling a mode.
                VM.WorkAreaVM.GalleryViewMode = GalleryViewMode.Single;
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteSwitchOcclusGingivalMode(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null;
        }

        private void ExecutedSwitchOcclusGingivalMode(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Assigns GalleryViewMode.Occlusal.
                VM.WorkAreaVM.GalleryViewMode = GalleryViewMode.Occlusal;
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteSingleDisplay(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null;
        }

        private void ExecutedSingleDisplay(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Assigns GalleryViewMode.Dual.
                VM.WorkAreaVM.GalleryViewMode = GalleryViewMode.Dual;
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteDoubleDisplay(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null;
        }

        private void ExecutedDoubleDisplay(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Assigns GalleryViewMode.Composite.
                VM.WorkAreaVM.GalleryViewMode = GalleryViewMode.Composite;
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteAttachment(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null &&
                           VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedAttachment(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // One parameter drives two toggles, attachments first and then cuttings, so both
                // are shown or hidden together. If ToggleAttachment throws, ToggleCutting is
                // skipped.
                VM.DentureViewerVM.ToggleAttachment((bool)e.Parameter);
                VM.DentureViewerVM.ToggleCutting((bool)e.Parameter);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteOcclusion(object sender, CanExecuteRoutedEventArgs e)
        {
            // This gate reads VM.Plan rather than the viewer's Step and requires the plan to
            // report HasOverSteps.
            e.CanExecute = VM != null && VM.Plan != null &&
                           VM.Plan.HasOverSteps && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedOcclusion(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // e.Parameter is ignored; IsOverOn is inverted instead, so repeated executions
                // alternate between on and off.
                VM.DentureViewerVM.ToggleOver(!VM.DentureViewerVM.IsOverOn);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteIPR(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null &&
                           VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedIPR(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The bool parameter is passed to ToggleIPR.
                VM.DentureViewerVM.ToggleIPR((bool)e.Parameter);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Cached flag that says whether the current plan's denture contains a Pontic. Only
        /// RefreshPonticCount writes it, and CanExecutePonitc reads it.
        /// </summary>
        bool hasPonticTeeth = false;

        private void CanExecutePonitc(object sender, CanExecuteRoutedEventArgs e)
        {
            // hasPonticTeeth is tested first, so without pontics the command stays disabled.
            // Because the field is not a dependency property, the button only reflects a change on
            // the next command requery.
            e.CanExecute = hasPonticTeeth && VM != null && VM.DentureViewerVM != null &&
                           VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedPonitc(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The bool parameter is passed to TogglePontic.
                VM.DentureViewerVM.TogglePontic((bool)e.Parameter);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteVacuoles(object sender, CanExecuteRoutedEventArgs e)
        {
            // In addition to the step gate, this requires DentureEditorVM.Is3DControlsOn to be
            // false.
            e.CanExecute = VM != null && VM.DentureViewerVM != null &&
                           VM.DentureViewerVM.Step != null && !VM.DentureEditorVM.Is3DControlsOn && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedVacuoles(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The bool parameter is passed to ToggleVacuoles.
                VM.DentureViewerVM.ToggleVacuoles((bool)e.Parameter);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteNumber(object sender, CanExecuteRoutedEventArgs e)
        {
            // This gate omits the diagnostics check, so tooth numbers can still be toggled while
            // diagnostics is on. Measure mode still blocks it.
            e.CanExecute = VM != null && VM.DentureViewerVM != null &&
                           VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedNumber(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.DentureViewerVM.ToggleNumber((bool)e.Parameter);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteTeen(object sender, CanExecuteRoutedEventArgs e)
        {
            // Returns false unconditionally, so the teen toggle stays disabled whatever the plan
            // state.
            e.CanExecute = false;
        }

        private void ExecutedTeen(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.DentureViewerVM.ToggleTeen((bool)e.Parameter);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteArchWidth(object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs a Plan instead of a Step, and neither diagnostics nor measure mode may be on.
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Plan != null &&
                           !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedArchWidth(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The bool parameter is passed to ToggleArchWidth.
                VM.DentureViewerVM.ToggleArchWidth((bool)e.Parameter);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteOverjetAndOverbite(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same Plan-based gate as arch width.
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Plan != null &&
                           !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedOverjetAndOverbite(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The bool parameter is passed to ToggleOverjetAndOverbite.
                VM.DentureViewerVM.ToggleOverjetAndOverbite((bool)e.Parameter);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteBoltonIndex(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null &&
                           VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedBoltonIndex(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The bool parameter is passed to ToggleBoltonIndex.
                VM.DentureViewerVM.ToggleBoltonIndex((bool)e.Parameter);
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteApproveOcclus(object sender, CanExecuteRoutedEventArgs e)
        {
            // Reads the global Helper.PatientInfo, not the view model. The patient's status must
            // be ApproveOcclus or ApproveOcclusAgain and IsApproveOcclus must be false. For
            // example, a patient with status ApproveOcclusAgain and a cleared flag enables it.
            // SetApproveValue clears that flag, which can re-enable the command.
            e.CanExecute = !IsApproveOcclus && Helper.PatientInfo != null && (Helper.PatientInfo.status == PatientStatus.ApproveOcclus || Helper.PatientInfo.status == PatientStatus.ApproveOcclusAgain);
        }

        private void ExecutedApproveOcclus(object sender, ExecutedRoutedEventArgs e)
        {
            // PatientApproveType is assigned before IsApproveOn, so the type is already set when
            // IsApproveOn changes. No server request is made here.
            VM.DentureViewerVM.PatientApproveType = ApproveType.Occlus;
            VM.DentureViewerVM.IsApproveOn = true;
        }

        private void CanExecuteApproveLastStep(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same pattern as the occlusion gate, using the ApproveLastStep and
            // ApproveLastStepAgain statuses and the IsApproveLastStep flag.
            e.CanExecute = !IsApproveLastStep && Helper.PatientInfo != null && (Helper.PatientInfo.status == PatientStatus.ApproveLastStep || Helper.PatientInfo.status == PatientStatus.ApproveLastStepAgain);
        }

        private void ExecutedApproveLastStep(object sender, ExecutedRoutedEventArgs e)
        {
            // Sets the LastStep type first, then turns approval on.
            VM.DentureViewerVM.PatientApproveType = ApproveType.LastStep;
            VM.DentureViewerVM.IsApproveOn = true;
        }

        /// <summary>
        /// Sends an approval of the given type for the open patient after the user confirms it. The
        /// license is checked first: a missing or expired activation shows a message and returns
        /// before any dialog appears. message is a resource key, resolved through Rs, that forms
        /// the dialog text.
        /// </summary>
        private void ExecutedApprove(int type, string message)
        {
            try
            {
                PatientControl ctrl = Helper.GetMainWindow().patientControl;
                // ActivationInfo is read right after CheckLicense. A null ActivationInfo is
                // treated the same as an expired one.
                ctrl.CheckLicense();
                if (ctrl.ActivationInfo == null || ctrl.ActivationInfo.IsTimeOver)
                {
                    Helper.MessageBox(Rs.GetStringValue("License_TimeOver"));
                    return;
                }
                OptionDialog dialog = new OptionDialog();
                dialog.Message = Rs.GetStringValue(message);
                // The callback acts only on DialogBoxResult.Yes; any other result does nothing. It
                // has its own catch pair, so a failed request is reported inside the callback.
                dialog.ButtonClickHandle += delegate(DialogBoxResult arg)
                {
                    if (arg == DialogBoxResult.Yes)
                    {
                        try
                        {
                            int  status;
                            // Only a response code of 0 reaches the status switch, and status is
                            // read only in that case. Any other code shows a failure message whose
                            // key depends on type: type 1 shows Toolbar_Context_Text4, every other
                            // type shows Common_RequestFail.
                            if (DAL.ApprovePlan(type, Helper.PatientInfo.id, out status).code == 0)
                            {
                                // status 0 shows a success tip, 1 and 2 each show their own
                                // message box, and any other value shows a failure tip.
                                switch (status)
                                {
                                    case 0:
                                        Helper.ShowSmileTip(Rs.GetStringValue("Common_RequestSussceful"));
                                        break;
                                    case 1:
                                        Helper.MessageBox(Rs.GetStringValue("UploadModifyNumber"));
                                        break;
                                    case 2:
                                        Helper.MessageBox(Rs.GetStringValue("Message_DataFlowError"));
                                        break;
                                    default:
                                        Helper.ShowSmileTip(Rs.GetStringValue("Common_OperateFail"));
                                        break;
                                }
                            }
                            else
                            {
                                if (type == 1)
                                {
                                    Helper.MessageBox(Rs.GetStringValue("Toolbar_Context_Text4"));
                                }
                                else
                                { 
                                    Helper.MessageBox(Rs.GetStringValue("Common_RequestFail"));
                                }
                            }
                        }
                        catch (System.Net.WebException ex)
                        {
                            if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                            Helper.WebExceptionHandle(ex);
                        }
                        catch (Exception ex)
                        {
                            if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                            Helper.ExceptionHandle(ex);
                        }
                    }
                };
                // ShowDialog blocks until the dialog closes. The approval request, if any, is made
                // from the button callback registered above.
                dialog.ShowDialog();
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteApprovePlan(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled when IsApprove is false and the patient's status is ApprovePlan or
            // ApprovePlanAgain. SetApproveValue(true) turns it off.
            e.CanExecute = !IsApprove && Helper.PatientInfo != null && (Helper.PatientInfo.status == PatientStatus.ApprovePlan || Helper.PatientInfo.status == PatientStatus.ApprovePlanAgain);
        }

        private void ExecutedApprovePlan(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Selects the Plan approval type before switching approval on.
                VM.DentureViewerVM.PatientApproveType = ApproveType.Plan;
                VM.DentureViewerVM.IsApproveOn = true;
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteResetChanges(object sender, CanExecuteRoutedEventArgs e)
        {
            // As the Changes window's Reset: offered while the plan has changes to drop.
            e.CanExecute = VM != null && VM.Plan != null && VM.Plan.HasChanges;
        }

        /// <summary>
        /// Does what the Changes window's Reset does: the dialog's OK resets the kinds left ticked.
        /// </summary>
        private void ExecutedResetChanges(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Setting Owner ties the dialog to the window that hosts this toolbar, so the
                // modal dialog stays in front of that window.
                var dialog = new ResetChangesDialog { Owner = Window.GetWindow(this) };
                // ShowDialog returns a nullable bool. Only true applies the reset; false or null
                // leaves the plan as it is.
                if (dialog.ShowDialog() == true)
                {
                    VM.DentureViewerVM.ResetChanges(dialog.ResetAttachments, dialog.ResetCuttings, dialog.ResetMovements);
                }
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteUpdata(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the step gate, so the refresh is not offered during diagnostics or measuring.
            e.CanExecute = VM != null && VM.DentureViewerVM != null &&
                           VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedUpdata(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // SingleOrDefault allows at most one checked step per list. Two checked items
                // throw InvalidOperationException, which the generic catch handles.
                StepInfo checkedStep = VM.MainWindowVM.PatientSolutionsList.Where(t => t.IsChecked).SingleOrDefault();
                // Falls back to the feedback list when no patient step is checked or the checked
                // one has a step_id of 0 or less. Example: if the patient list checks step_id 0
                // and the feedback list checks nothing, checkedStep ends up null and
                // RefreshSolutionList receives 0.
                if (checkedStep == null || checkedStep.step_id <= 0)
                {
                    checkedStep = VM.MainWindowVM.FeedBackSolutionsList.Where(t => t.IsChecked).SingleOrDefault();
                }
                VM.MainWindowVM.RefreshSolutionList(checkedStep == null ? 0 : checkedStep.step_id);

                PhotosViewControl photosControl = Helper.GetMainWindow().wa.viewportLayouts.photo_control;
                // The comments control is taken only when grid_comments has a child. The as cast
                // yields null if the first child is not a CommentsViewControl, and each reload
                // below is skipped on null.
                CommentsViewControl commentsControl = null;
                MainWindow mainWindow = Helper.GetMainWindow();
                if (mainWindow != null && mainWindow.wa.viewportLayouts.grid_comments.Children.Count > 0)
                {
                    commentsControl = mainWindow.wa.viewportLayouts.grid_comments.Children[0] as CommentsViewControl;
                }
                if (photosControl != null)
                {
                    photosControl.ReloadData();
                }
                if (commentsControl != null)
                {
                    commentsControl.InitCommentInfo();
                }
                // The play bar, clinical diagnosis, patient information and summary are reloaded
                // in sequence before the server's patient list is fetched.
                VM.MainWindowVM.PlayBarVM.RefreshData();
                if (VM.DentureViewerVM.ClinicalDiagnosisVM != null)
                {
                    // ClinicalDiagnosisVM is reset only when it exists, using the open patient's
                    // id and the viewer's UpdataClinicalUri.
                    VM.DentureViewerVM.ClinicalDiagnosisVM.Reset(Helper.PatientInfo.id, VM.DentureViewerVM.UpdataClinicalUri, -1, -1);
                }
                Helper.ShowSmileTip(Rs.GetStringValue("Toolbar_Updata_Tip"));
                mainWindow.RefreshPatientInformatiom(Helper.PatientInfo.id);
                mainWindow.wa.viewportLayouts.summary_control.ReloadData();

                // Fetches the doctor's patient list. If the result is null or empty, nothing after
                // the view reloads runs, so PatientInfo and the approve buttons keep their current
                // state.
                List<PatientListInfo> patients = DAL.GetPatientListInfoByDoctorID(DAL.CurrentInfo.user_id, 1);
                if (patients != null && patients.Count > 0)
                {
                    // Finds the open patient by id. A duplicate id in the list throws, and the
                    // generic catch reports it.
                    PatientListInfo patient = patients.Where(t => t.id == Helper.PatientInfo.id).SingleOrDefault();
                    if (patient != null)
                    {
                        // The first four characters of event_time form the tag that is compared
                        // with Helper's T constants. An event_time shorter than four characters
                        // makes Substring throw ArgumentOutOfRangeException, which the generic
                        // catch handles.
                        string eventTag = patient.event_time.Substring(0, 4);
                        // For event_id 6, tags T0, T1 and T9 map to ApproveOcclus,
                        // ApproveOcclusAgain and SubmitOcclus. Any other tag maps to
                        // SubmitLastStep.
                        if (patient.event_id == 6)
                        {
                            if (eventTag.Equals(Helper.T0))
                            {
                                patient.status = PatientStatus.ApproveOcclus;
                            }
                            else if (eventTag.Equals(Helper.T1))
                            {
                                patient.status = PatientStatus.ApproveOcclusAgain;
                            }
                            else if (eventTag.Equals(Helper.T9))
                            {
                                patient.status = PatientStatus.SubmitOcclus;
                            }
                            else
                            {
                                patient.status = PatientStatus.SubmitLastStep;
                            }
                        }
                        // For event_id 8, ten tags are checked. An unmatched tag keeps the status
                        // the server returned, as does any event_id other than 6 or 8. Example:
                        // tag T9 gives SubmitPlanAgain under event 8 but SubmitOcclus under event
                        // 6.
                        if (patient.event_id == 8)
                        {
                            if (eventTag.Equals(Helper.T0))
                            {
                                patient.status = PatientStatus.ApproveLastStep;
                            }
                            else if (eventTag.Equals(Helper.T1))
                            {
                                patient.status = PatientStatus.ApproveLastStepAgain;
                            }
                            else if (eventTag.Equals(Helper.T3))
                            {
                                patient.status = PatientStatus.SubmitPlan;
                            }
                            else if (eventTag.Equals(Helper.T4))
                            {
                                patient.status = PatientStatus.None;
                            }
                            else if (eventTag.Equals(Helper.T5))
                            {
                                patient.status = PatientStatus.ApprovePlanAgain;
                            }
                            else if (eventTag.Equals(Helper.T8))
                            {
                                patient.status = PatientStatus.SubmitLastStepAgain;
                            }
                            else if (eventTag.Equals(Helper.T9))
                            {
                                patient.status = PatientStatus.SubmitPlanAgain;
                            }
                            else if (eventTag.Equals(Helper.T2))
                            {
                                patient.status = PatientStatus.SubmitAnimation;
                            }
                            else if (eventTag.Equals(Helper.T6))
                            {
                                patient.status = PatientStatus.ApproveAnimation;
                            }
                            else if (eventTag.Equals(Helper.T7))
                            {
                                patient.status = PatientStatus.PatientApprove;
                            }
                        }
                    }
                    // Assigned only when a listed patient matches the open patient id; otherwise
                    // the current PatientInfo and approve buttons are kept as they are.
                    if (patient == null)
                    {
                        return;
                    }
                    // The rebuilt record replaces Helper.PatientInfo, which the approve CanExecute
                    // handlers read. All five approve buttons are then hidden, so at most one of
                    // them is shown again below.
                    Helper.PatientInfo = patient;
                    VM.ApproveOcclusVisible = Visibility.Collapsed;
                    VM.ApproveLastStepVisible = Visibility.Collapsed;
                    VM.ApprovePlanVisible = Visibility.Collapsed;
                    VM.ApproveAnimationPlanVisible = Visibility.Collapsed;
                    VM.PatientApprovePlanVisible = Visibility.Collapsed;

                    // With no checked step, the open plan counts as the latest. Otherwise the
                    // latest step is the patient step with the greatest parsed Sub_time, taking
                    // the first one on ties. A Sub_time that DateTime.Parse rejects throws
                    // FormatException into the generic catch.
                    bool isLatestStep = true;
                    if (checkedStep != null)
                    {
                        DateTime max = VM.MainWindowVM.PatientSolutionsList.Max(item => DateTime.Parse(item.Sub_time));
                        StepInfo latestStep = VM.MainWindowVM.PatientSolutionsList.FirstOrDefault(item => DateTime.Parse(item.Sub_time).Equals(max));
                        // Example: step 3 has Sub_time 10:00 and step 5 has 11:00. If step 3 is
                        // checked, every approve button stays hidden; if step 5 is checked, the
                        // status chooses one button.
                        isLatestStep = checkedStep.step_id == latestStep.step_id;
                    }

                    // The status groups do not overlap, so at most one button becomes Visible, and
                    // only for the latest step. None, and any status outside these groups, leave
                    // all five buttons hidden.
                    if (patient.status == PatientStatus.SubmitOcclus || patient.status == PatientStatus.ApproveOcclus || patient.status == PatientStatus.ApproveOcclusAgain)
                    {
                        if (isLatestStep)
                        {
                            VM.ApproveOcclusVisible = Visibility.Visible;
                        }
                    }
                    else if (patient.status == PatientStatus.SubmitLastStep || patient.status == PatientStatus.SubmitLastStepAgain || patient.status == PatientStatus.ApproveLastStep || patient.status == PatientStatus.ApproveLastStepAgain)
                    {
                        if (isLatestStep)
                        {
                            VM.ApproveLastStepVisible = Visibility.Visible;
                        }
                    }
                    else if (patient.status == PatientStatus.SubmitPlan || patient.status == PatientStatus.SubmitPlanAgain || patient.status == PatientStatus.ApprovePlan || patient.status == PatientStatus.ApprovePlanAgain)
                    {
                        if (isLatestStep)
                        {
                            VM.ApprovePlanVisible = Visibility.Visible;
                        }
                    }
                    else if (patient.status == PatientStatus.SubmitAnimation || patient.status == PatientStatus.ApproveAnimation)
                    {
                        if (isLatestStep)
                        {
                            VM.ApproveAnimationPlanVisible = Visibility.Visible;
                        }
                    }
                    else if (patient.status == PatientStatus.PatientApprove)
                    {
                        if (isLatestStep)
                        {
                            VM.PatientApprovePlanVisible = Visibility.Visible;
                        }
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteInfomationSummary(object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs only a loaded step. Measure and diagnostics modes do not block the summary.
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        private void ExecutedInfomationSummary(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The Summary button shows or hides the information summary with its state; it
                // handles only the generic exception type.
                VM.DentureViewerVM.IsSummaryOn = (bool)e.Parameter;
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteApproveAnimationPlan(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike the occlusion, last-step and plan gates, this one checks view state and
            // IsApproveAnimation rather than the patient's status.
            e.CanExecute = !IsApproveAnimation && VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedApproveAnimationPlan(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Selects the AnimationPlan type before switching approval on.
                VM.DentureViewerVM.PatientApproveType = ApproveType.AnimationPlan;
                VM.DentureViewerVM.IsApproveOn = true;
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecutePatientPlan(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same view-state gate, blocked by IsPatientApprove.
            e.CanExecute = !IsPatientApprove && VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedPatientPlan(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Selects the PatientPlan type before switching approval on.
                VM.DentureViewerVM.PatientApproveType = ApproveType.PatientPlan;
                VM.DentureViewerVM.IsApproveOn = true;
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteSubmitPlan(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedSubmitPlan(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void CanExecutePrint(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsMeasureOn && !VM.DentureViewerVM.IsDiagnosticsOn;
        }

        private void ExecutedPrint(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void CanExecuteClean(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsMeasureOn && !VM.DentureEditorVM.Is3DControlsOn;
        }

        private void ExecutedClean(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void CanExecuteMeasure(object sender, CanExecuteRoutedEventArgs e)
        {
            // Measure mode is blocked while diagnostics or the editor's 3D controls are on.
            // Together with the diagnostics gate below, this lets at most one of measure and
            // diagnostics be switched on through the toolbar.
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureEditorVM.Is3DControlsOn;
        }

        private void ExecutedMeasure(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The parameter is ignored and the flag is inverted. While measuring is on, the
                // commands whose gates check IsMeasureOn are disabled.
                VM.DentureViewerVM.IsMeasureOn = !VM.DentureViewerVM.IsMeasureOn;
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteDiagnostics(object sender, CanExecuteRoutedEventArgs e)
        {
            // Blocked while measuring or while the editor's 3D controls are on, which mirrors the
            // measure gate.
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsMeasureOn && !VM.DentureEditorVM.Is3DControlsOn;
        }

        private void ExecutedDiagnostics(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Inverts IsDiagnosticsOn. While diagnostics is on, the commands whose gates check
                // it are disabled.
                VM.DentureViewerVM.IsDiagnosticsOn = !VM.DentureViewerVM.IsDiagnosticsOn;
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecuteToothRoot(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null && !VM.DentureViewerVM.IsDiagnosticsOn && !VM.DentureViewerVM.IsMeasureOn;
        }

        private void ExecutedToothRoot(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The parameter is ignored and IsToothRootOn is inverted.
                VM.DentureViewerVM.IsToothRootOn = !VM.DentureViewerVM.IsToothRootOn;
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void CanExecutePhotos(object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs only a loaded step, so photos can be opened during measuring or diagnostics.
            e.CanExecute = VM != null && VM.DentureViewerVM != null && VM.DentureViewerVM.Step != null;
        }

        private void ExecutedPhotos(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Inverts IsPhotosOn.
                VM.DentureViewerVM.IsPhotosOn = !VM.DentureViewerVM.IsPhotosOn;
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void ExecutedToggleMask(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the dbtnView drop-down. Marking the event handled stops the routed event
                // from bubbling to ancestor handlers.
                dbtnView.IsOpen = false;
                e.Handled = true;
            }
            catch (System.Net.WebException ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void lbxSubmitted_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox box = sender as ListBox;
            Point point = e.GetPosition(box);
            // Hit-tests at the mouse position and walks up the visual tree until a ListBoxItem is
            // found. A double-click on empty space or on the scroll bar climbs to null and does
            // nothing.
            IInputElement element = box.InputHitTest(point);
            DependencyObject dependencyObject = element as DependencyObject;
            while (dependencyObject != null)
            {
                if(dependencyObject is ListBoxItem)
                {
                    // Closes the dbtnPast drop-down before any plan is loaded.
                    dbtnPast.IsOpen = false;
                    StepInfo info = box.SelectedItem as StepInfo;
                    ObservableCollection<StepInfo> collection = box.ItemsSource as ObservableCollection<StepInfo>;
                    // Only the selected step in this box's collection is checked and all others
                    // are cleared. Steps with the same id in other collections are handled by
                    // SelectionChanged.
                    for (int i = 0; i < collection.Count; i++)
                    {
                        collection[i].IsChecked = info.step_id == collection[i].step_id ? true : false;
                    }
                    // A plan is opened only for a different step than Helper.StepID. The path
                    // joins the patient folder and patient_id with a backslash; for example,
                    // Patients and patient 42 give Patients\42.
                    if (info != null && info.step_id != Helper.StepID)
                    {
                        string path = Helper.GetMainWindow().patientControl.PatientFolder + @"\" + info.patient_id;
                        VM.MainWindowVM.OpenHistoryPlan(path,info);
                    }
                    break;
                }
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
        }

        private void lbxSubmitted_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StepInfo info = (sender as ListBox).SelectedItem as StepInfo;
            // A cleared selection returns early, so the previously checked steps stay checked.
            if (info == null)
            {
                return;
            }
            // Both lists are updated, so every step with the selected step_id in either list
            // becomes checked and all other steps are cleared.
            foreach (StepInfo step in VM.MainWindowVM.PatientSolutionsList)
            {
                step.IsChecked = info.step_id == step.step_id ? true : false;
            }
            foreach (StepInfo step in VM.MainWindowVM.FeedBackSolutionsList)
            {
                step.IsChecked = info.step_id == step.step_id ? true : false;
            }
        }

        private void OnIsPanChanged()
        {
            // true selects Pan and false selects Rotate. This keeps the viewer in step with IsPan
            // whenever the property changes.
            VM.DentureViewerVM.SetNavigationMode(IsPan ? NavigationMode.Pan : NavigationMode.Rotate);
        }

        /// <summary>
        /// Clears the four per-kind approval flags, which can re-enable the occlusion, last-step,
        /// animation and patient approval commands. IsApprove and IsProduce both receive value, so
        /// passing true disables the plan approval command.
        /// </summary>
        public void SetApproveValue(bool value)
        {
            IsApproveAnimation = false;
            IsPatientApprove = false;
            IsApproveOcclus = false;
            IsApproveLastStep = false;
            IsApprove = value;
            IsProduce = value;
        }

        public void RefreshPonticCount()
        {
            // The flag is cleared first, so a plan without pontics turns it off. The loop stops at
            // the first Pontic it finds. An exception reaches the caller with the flag still
            // false.
            hasPonticTeeth = false;
            try
            {
                foreach (var item in VM.MainWindowVM.Plan.Denture.Teeth)
                {
                    if (item is Pontic)
                    {
                        hasPonticTeeth = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void SetGaussianBlur()
        {
            // A VisualBrush paints a live image of maskDock, scaled uniformly to keep its aspect
            // ratio, as the background of borderBrush. The blur with radius 25 and the Performance
            // bias is then applied to that border.
            VisualBrush v = new VisualBrush();
            v.Stretch = Stretch.Uniform;
            v.Visual = maskDock;
            borderBrush.Background = v;
            borderBrush.Effect = new BlurEffect() { Radius = 25, RenderingBias = RenderingBias.Performance };
        }
    }
}
