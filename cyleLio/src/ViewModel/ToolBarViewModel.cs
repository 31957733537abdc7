/*
 * Backs the toolbar by reading the work area, denture viewer, editor and plan through the main
 * window view model, and by keeping five approval-button visibilities mutually exclusive. Setting
 * MainWindowVM raises notifications for the derived properties. It also subscribes to the work
 * area's gallery-mode event, whose handler refreshes the viewer-dependent bindings. The derived
 * getters return null at whichever link in the chain is missing. Making any approval visibility
 * Visible collapses the other four through their own setters, and each setter raises its own
 * notification.
 */
using cyleLio.Core.Model;
using cyleLio.Utilities;
using System;
using System.Windows;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 工具栏视图模型
    /// </summary>
    public class ToolBarViewModel : ViewModelBase
    {
        #region 字段

        private MainWindowViewModel _mainWindowVM;

        private Visibility _feedBackSolutionVisibity;

        /// <summary>
        /// Nothing here assigns these before use, so each starts at default(Visibility), which is
        /// Visible.
        /// </summary>
        private Visibility _approveOcclusVisible;
        private Visibility _approveLastStepVisible;
        private Visibility _approvePlanVisible;
        private Visibility _approveAnimationPlanVisible;
        private Visibility _patientApprovePlanVisible;
        
        /// <summary>
        /// Backing field for IsHistoryEnabled; it only changes through the property setter.
        /// </summary>
        private bool _IsHistoryEnabled;

        #endregion

        #region 属性

        public MainWindowViewModel MainWindowVM
        {
            get { return _mainWindowVM; }
            set
            {
                if (_mainWindowVM != value)
                {
                    _mainWindowVM = value;

                    // WorkAreaVM, DentureViewerVM and Plan are read through MainWindowVM, so
                    // bindings to them must be told that they may have changed as well.
                    OnPropertyChanged("MainWindowVM");
                    OnPropertyChanged("WorkAreaVM");
                    OnPropertyChanged("DentureViewerVM");
                    OnPropertyChanged("Plan");

                    // The gallery subscription is made only if the new main window view model
                    // already has a work area at the moment of assignment.
                    if (_mainWindowVM != null && _mainWindowVM.WorkAreaVM != null)
                        _mainWindowVM.WorkAreaVM.GalleryViewModeChanged += workArea_GalleryViewModeChanged;
                }
            }
        }

        public Visibility FeedBackSolutionVisibity
        {
            get { return _feedBackSolutionVisibity; }
            set
            {
                if (_feedBackSolutionVisibity != value)
                {
                    _feedBackSolutionVisibity = value;
                    OnPropertyChanged("FeedBackSolutionVisibity");
                }
            }
        }

        /// <summary>
        /// Switching gallery view mode can change which denture viewer the work area exposes, and
        /// with it whether the animation approval button applies, so these bindings are refreshed.
        /// </summary>
        void workArea_GalleryViewModeChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("DentureViewerVM");
            OnPropertyChanged("DentureEditorVM");
            OnPropertyChanged("ApproveAnimationPlanVisible");
        }

        public WorkAreaViewModel WorkAreaVM
        {
            // Returns null while no main window view model is set, which in turn makes the
            // properties that read through this one return null.
            get { return (MainWindowVM != null) ? MainWindowVM.WorkAreaVM : null; }
        }
        public DentureViewerViewModel DentureViewerVM
        {
            get
            {
                return (WorkAreaVM != null) ? WorkAreaVM.DentureViewerVM : null;
            }
        }

        public DentureEditorViewModel DentureEditorVM
        {
            // The 'as' cast yields null both when there is no viewer and when the viewer is not a
            // DentureEditorViewModel.
            get { return DentureViewerVM as DentureEditorViewModel; }
        }

        public DentalPlan Plan
        {
            get { return (MainWindowVM != null && MainWindowVM.WorkAreaVM != null) ? MainWindowVM.WorkAreaVM.Plan : null; }
            set
            {
                // When the chain is incomplete, the assignment is dropped without an error and
                // nothing is stored here.
                if (MainWindowVM != null && MainWindowVM.WorkAreaVM != null)
                {
                    MainWindowVM.WorkAreaVM.Plan = value;
                }
            }
        }

        public bool IsHistoryEnabled
        {
            get { return _IsHistoryEnabled; }
            set
            {
                if (_IsHistoryEnabled != value)
                {
                    _IsHistoryEnabled = value;
                    // The notification name comes from a StringNodes constant, so binding paths
                    // must use that exact string.
                    OnPropertyChanged(StringNodes.Property_IsHistoryEnabled);
                }
            }
        }

        /// <summary>
        /// 咬合确认
        /// </summary>
        public Visibility ApproveOcclusVisible
        {
            get { return _approveOcclusVisible; }
            set
            {
                if (_approveOcclusVisible != value)
                {
                    _approveOcclusVisible = value;
                    // Only Visible cascades to the others; Collapsed or Hidden leaves them
                    // untouched. For example, if ApprovePlanVisible is Visible and this property
                    // is then set to Visible, the ApprovePlanVisible setter receives Collapsed,
                    // stores it and raises its own notification without cascading, and this setter
                    // then raises its notification last.
                    if (value == Visibility.Visible)
                    {
                        // The field was updated before this cascade, so if any cascade re-entered
                        // this setter, the equality check would stop it and the recursion would
                        // end.
                        ApproveLastStepVisible = Visibility.Collapsed;
                        ApprovePlanVisible = Visibility.Collapsed;
                        ApproveAnimationPlanVisible = Visibility.Collapsed;
                        PatientApprovePlanVisible = Visibility.Collapsed;
                    }
                    // This is raised after the other four have been collapsed, so bindings see
                    // their changes before this one.
                    OnPropertyChanged(StringNodes.Property_ApproveOcclusVisibility);
                }
            }
        }

        /// <summary>
        /// 请求医生审批
        /// </summary>
        public Visibility ApproveLastStepVisible
        {
            get { return _approveLastStepVisible; }
            set
            {
                if (_approveLastStepVisible != value)
                {
                    _approveLastStepVisible = value;
                    // This uses the same exclusion rule: showing the request for doctor approval
                    // hides the occlusion, plan, animation and patient buttons.
                    if (value == Visibility.Visible)
                    {
                        ApproveOcclusVisible = Visibility.Collapsed;
                        ApprovePlanVisible = Visibility.Collapsed;
                        ApproveAnimationPlanVisible = Visibility.Collapsed;
                        PatientApprovePlanVisible = Visibility.Collapsed;
                    }
                    OnPropertyChanged(StringNodes.Property_ApproveLastStepVisibility);
                }
            }
        }

        /// <summary>
        /// 医生审批，只能看方案
        /// </summary>
        public Visibility ApprovePlanVisible
        {
            get { return _approvePlanVisible; }
            set
            {
                if (_approvePlanVisible != value)
                {
                    _approvePlanVisible = value;
                    // Showing the plan-only doctor approval collapses the other four approval
                    // buttons.
                    if (value == Visibility.Visible)
                    {
                        ApproveOcclusVisible = Visibility.Collapsed;
                        ApproveLastStepVisible = Visibility.Collapsed;
                        ApproveAnimationPlanVisible = Visibility.Collapsed;
                        PatientApprovePlanVisible = Visibility.Collapsed;
                    }
                    OnPropertyChanged(StringNodes.Property_ApproveCheckPlanVisibity);
                }
            }
        }

        /// <summary>
        /// 医生审批，可看动画
        /// </summary>
        public Visibility ApproveAnimationPlanVisible
        {
            get { return _approveAnimationPlanVisible; }
            set
            {
                if (_approveAnimationPlanVisible != value)
                {
                    _approveAnimationPlanVisible = value;
                    if (value == Visibility.Visible)
                    {
                        ApproveOcclusVisible = Visibility.Collapsed;
                        ApproveLastStepVisible = Visibility.Collapsed;
                        ApprovePlanVisible = Visibility.Collapsed;
                        PatientApprovePlanVisible = Visibility.Collapsed;
                    }
                    // A literal name is used here; it matches the name that the gallery-mode
                    // handler raises, so both notifications reach the same binding.
                    OnPropertyChanged("ApproveAnimationPlanVisible");
                }
            }
        }

        /// <summary>
        /// 患者审批
        /// </summary>
        public Visibility PatientApprovePlanVisible
        {
            get { return _patientApprovePlanVisible; }
            set
            {
                if (_patientApprovePlanVisible != value)
                {
                    _patientApprovePlanVisible = value;
                    // Patient approval follows the same rule and collapses the four doctor-side
                    // and occlusion buttons when it becomes Visible.
                    if (value == Visibility.Visible)
                    {
                        ApproveOcclusVisible = Visibility.Collapsed;
                        ApproveLastStepVisible = Visibility.Collapsed;
                        ApprovePlanVisible = Visibility.Collapsed;
                        ApproveAnimationPlanVisible = Visibility.Collapsed;
                    }
                    OnPropertyChanged(StringNodes.Property_ApprovePatientPlanVisibity);
                }
            }
        }

        #endregion

        /// <summary>
        /// Lets other code in the assembly raise notifications on this toolbar, including for the
        /// derived pass-through properties that have no setter of their own.
        /// </summary>
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
