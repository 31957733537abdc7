/*
 * Boolean display switches for the denture viewer, each bound to the UI through change
 * notification. Every setter acts only when the value actually changes: it stores the field, runs
 * that switch's side effects, then raises the property-changed notification. The side-panel
 * switches (photos, approve, comments, summary, staging) close one another through the other
 * properties' own setters, so each closed panel plays its own hide storyboard. Opening a panel
 * sets its visibility and plays a show storyboard. Closing one plays a hide storyboard whose
 * Completed handler does the teardown.
 */
using cyleLio.Common;
using cyleLio.Model;
using System.Windows;
using devDept.Eyeshot;
using cyleLio.Core;
using cymeTo.Algorithm3D;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Unlike the other switches, this setter is public. The plane visibility is refreshed
        /// before the notification, so bound controls see the new value only after the scene
        /// already matches it.
        /// </summary>
        public bool IsOcclusOn
        {
            get { return isOcclusOn; }
            set
            {
                // The equality guard keeps side effects and notifications from repeating. It also
                // ends the chain when panel setters switch each other off, because a panel that is
                // already closed does nothing.
                if (isOcclusOn != value)
                {
                    isOcclusOn = value;
                    TogglePlaneVisibility();
                    OnPropertyChanged("IsOcclusOn");
                }
            }
        }

        public bool IsPonticOn
        {
            get { return ponticOn; }
            // Writable only from this assembly or derived types; other callers can only read it.
            protected internal set
            {
                if (ponticOn != value)
                {
                    ponticOn = value;
                    OnPropertyChanged("IsPonticOn");
                }
            }
        }

        public bool IsTeenOn
        {
            get { return teenOn; }
            protected internal set
            {
                if (teenOn != value)
                {
                    teenOn = value;
                    OnPropertyChanged("IsTeenOn");
                }
            }
        }

        public bool IsArchWidthOn
        {
            get { return archWidthOn; }
            protected internal set
            {
                if (archWidthOn != value)
                {
                    archWidthOn = value;
                    OnPropertyChanged("IsArchWidthOn");
                }
            }
        }

        public bool IsOverjetAndOverbiteOn
        {
            get { return overjetAndOverbiteOn; }
            protected internal set
            {
                if (overjetAndOverbiteOn != value)
                {
                    overjetAndOverbiteOn = value;
                    OnPropertyChanged("IsOverjetAndOverbiteOn");
                }
            }
        }

        public bool IsSuperimposedOn
        {
            get { return superimposedOn; }
            protected internal set
            {
                if (superimposedOn != value)
                {
                    superimposedOn = value;
                    // The play bar's thumbnail is told the new value before the notification goes
                    // out, so the two views stay in step.
                    WorkAreaVM.MainWindowVM.PlayBarVM.ToggleThumbSuper(value);
                    OnPropertyChanged("IsSuperimposedOn");
                }
            }
        }

        public bool IsOcclusalContactsOn
        {
            get { return occlusalContactsOn; }
            protected internal set
            {
                if (occlusalContactsOn != value)
                {
                    occlusalContactsOn = value;
                    OnPropertyChanged("IsOcclusalContactsOn");
                }
            }
        }

        public bool IsToothRootOn
        {
            get { return toothRootOn; }
            protected internal set
            {
                if (toothRootOn != value)
                {
                    toothRootOn = value;
                    // ToggleToothRoot runs after the field is updated, so anything it reads back
                    // from IsToothRootOn already has the new state.
                    ToggleToothRoot(value);
                    OnPropertyChanged("IsToothRootOn");
                }
            }
        }

        public bool IsPhotosOn
        {
            get { return photosOn; }
            protected internal set
            {
                if (photosOn != value)
                {
                    photosOn = value;
                    // The main window is fetched once and reused to find the show and hide
                    // storyboards in the viewport layout resources.
                    var mainWindow = cyleLio.Common.Helper.GetMainWindow();

                    if (value)
                    {
                        // Opening photos closes summary and approve through their setters, so
                        // their hide animations start as well. It does not close comments.
                        if (IsSummaryOn)
                            IsSummaryOn = false;

                        StopAutoPlay();

                        // Staging is closed through the play bar's IsOpenStagOn flag, not by
                        // setting IsStagingOn here.
                        if (IsStagingOn)
                        {
                            WorkAreaVM.MainWindowVM.PlayBarVM.IsOpenStagOn = false;
                        }

                        if (IsApproveOn)
                            IsApproveOn = false;

                        // The panel is made visible before its show storyboard begins, so the
                        // animation plays on a rendered element.
                        PhotosVisible = Visibility.Visible;
                        (mainWindow.wa.viewportLayouts.FindResource("PhotosShowStoryboard") as Storyboard).Begin();
                    }
                    else
                    {
                        // PhotosVisible is not reset here. While the hide animation runs, photosOn
                        // is already false, and Cancel_Click is run when the storyboard completes.
                        Storyboard hideStoryboard = mainWindow.wa.viewportLayouts.FindResource("PhotosHideStoryboard") as Storyboard;
                        hideStoryboard.Completed += Cancel_Click;
                        hideStoryboard.Begin();
                    }

                    OnPropertyChanged("IsPhotosOn");
                }
            }
        }

        public bool IsApproveOn
        {
            get { return approveOn; }
            protected internal set
            {
                if (approveOn != value)
                {
                    approveOn = value;
                    var mainWindow = cyleLio.Common.Helper.GetMainWindow();

                    if (value)
                    {
                        // Example with photos open and approve set to true: approveOn becomes true
                        // and autoplay stops. IsPhotosOn = false then stores false, starts
                        // PhotosHideStoryboard with Cancel_Click attached, and notifies
                        // IsPhotosOn. Then previewHeadPlay runs, and the approve panel is shown.
                        StopAutoPlay();

                        if (IsSummaryOn)
                            IsSummaryOn = false;

                        if (IsPhotosOn)
                            IsPhotosOn = false;

                        if (IsStagingOn)
                        {
                            WorkAreaVM.MainWindowVM.PlayBarVM.IsOpenStagOn = false;
                        }

                        // The head preview is started only after autoplay has stopped and the
                        // other panels have been asked to close.
                        previewHeadPlay();

                        ApproveVisible = Visibility.Visible;
                        (mainWindow.wa.viewportLayouts.FindResource("ApproveShowStoryboard") as Storyboard).Begin();
                    }
                    else
                    {
                        // Teardown of the approve panel is left to ApproveCancel_Click, which runs
                        // once the hide animation completes.
                        Storyboard hideStoryboard = mainWindow.wa.viewportLayouts.FindResource("ApproveHideStoryboard") as Storyboard;
                        hideStoryboard.Completed += ApproveCancel_Click;
                        hideStoryboard.Begin();
                    }

                    OnPropertyChanged("IsApproveOn");
                }
            }
        }

        public bool IsCommentsOn
        {
            get { return commentsOn; }
            protected internal set
            {
                if (commentsOn != value)
                {
                    commentsOn = value;
                    var mainWindow = cyleLio.Common.Helper.GetMainWindow();

                    if (value)
                    {
                        // Opening comments closes approve, summary, photos and staging, but unlike
                        // the other panels it does not call StopAutoPlay.
                        if (IsApproveOn)
                            IsApproveOn = false;
                        if (IsSummaryOn)
                            IsSummaryOn = false;
                        if (IsPhotosOn)
                            IsPhotosOn = false;
                        if (IsStagingOn)
                        {
                            WorkAreaVM.MainWindowVM.PlayBarVM.IsOpenStagOn = false;
                        }

                        CommentsVisible = Visibility.Visible;
                        (mainWindow.wa.viewportLayouts.FindResource("CommentsShowStoryboard") as Storyboard).Begin();
                    }
                    else
                    {
                        // CommentsCancel_Click runs when the hide storyboard completes, after the
                        // field has already reported false.
                        Storyboard hideStoryboard = mainWindow.wa.viewportLayouts.FindResource("CommentsHideStoryboard") as Storyboard;
                        hideStoryboard.Completed += CommentsCancel_Click;
                        hideStoryboard.Begin();
                    }
                    OnPropertyChanged("IsCommentsOn");
                }
            }
        }

        public bool IsSummaryOn
        {
            get { return summaryOn; }
            protected internal set
            {
                if (summaryOn != value)
                {
                    summaryOn = value;
                    var mainWindow = cyleLio.Common.Helper.GetMainWindow();

                    if (value)
                    {
                        // Autoplay is stopped before the other panels close and before the summary
                        // data is reloaded.
                        StopAutoPlay();

                        if (IsApproveOn)
                            IsApproveOn = false;

                        if (IsPhotosOn)
                            IsPhotosOn = false;

                        if (IsStagingOn)
                        {
                            WorkAreaVM.MainWindowVM.PlayBarVM.IsOpenStagOn = false;
                        }

                        // The summary control reloads its data before it becomes visible, so the
                        // show animation presents current content.
                        cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.summary_control.ReloadData();

                        SummaryVisible = Visibility.Visible;
                        (mainWindow.wa.viewportLayouts.FindResource("SummaryShowStoryboard") as Storyboard).Begin();
                    }
                    else
                    {
                        Storyboard hideStoryboard = mainWindow.wa.viewportLayouts.FindResource("SummaryHideStoryboard") as Storyboard;
                        // The summary's hide storyboard finishes through HistoryCancel_Click.
                        hideStoryboard.Completed += HistoryCancel_Click;
                        hideStoryboard.Begin();
                    }
                    OnPropertyChanged("IsSummaryOn");
                }
            }
        }

        public bool IsStagingOn
        {
            get { return stagingOn; }
            protected internal set
            {
                if (stagingOn != value)
                {
                    stagingOn = value;
                    var mainWindow = cyleLio.Common.Helper.GetMainWindow();

                    if (value)
                    {
                        // Opening staging closes approve, photos and summary through their setters
                        // and leaves comments open. StagingShow then prepares the staging content
                        // before the panel is made visible.
                        StopAutoPlay();

                        if (IsApproveOn)
                            IsApproveOn = false;

                        if (IsPhotosOn)
                            IsPhotosOn = false;

                        if (IsSummaryOn)
                            IsSummaryOn = false;

                        StagingShow();

                        StagingVisible = Visibility.Visible;
                        (mainWindow.wa.viewportLayouts.FindResource("StagingShowStoryboard") as Storyboard).Begin();
                    }
                    else
                    {
                        // StagingCancel_Click runs when the hide animation completes.
                        Storyboard hideStoryboard = mainWindow.wa.viewportLayouts.FindResource("StagingHideStoryboard") as Storyboard;
                        hideStoryboard.Completed += StagingCancel_Click;
                        hideStoryboard.Begin();
                    }
                    OnPropertyChanged("IsStagingOn");
                }
            }
        }

        public bool IsDiagnosticsOn
        {
            get { return diagnosticsOn; }
            protected internal set
            {
                if (diagnosticsOn != value)
                {
                    diagnosticsOn = value;
                    // The toolbar's history command is disabled while diagnostics are on and
                    // enabled again when they are turned off.
                    WorkAreaVM.MainWindowVM.ToolBarVM.IsHistoryEnabled = !value;
                    // Order matters: the diagnostics panels are updated first, then the scene is
                    // switched by ToggleDiagnostics. The IPR spacing is recomputed from the
                    // current tooth state only when diagnostics are turned on.
                    UpdateDiagnosticsPanels();
                    ToggleDiagnostics(value);
                    if (value)
                    {
                        RefreshIPRSpaceWithCurrentToothState();
                    }
                    OnPropertyChanged("IsDiagnosticsOn");
                }
            }
        }

        #endregion Properties
    }
}
