/*
 * Holds the denture viewer's display state (visibility switches, arch and tooth caches, patient
 * paths and helper managers) and the events other parts subscribe to for showing-mode, step and
 * view changes. Step-change notifications run through the active viewport layout's dispatcher, so
 * subscribers run on that control's thread. The caller blocks until they finish.
 * CurrentStepChanged is the handler that brings the scene up to a new step by chaining the
 * viewer's refresh routines, each gated by its own switch. The view loaded and view cleared events
 * carry no sender and only pass through their arguments.
 */
using static cyleLio.ViewModel.DentalCurveManager;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.View;
using cyleLio.Windows.Controls;
using cymeTo.ClinicalDiagnosis;
using cymeTo.Core;
using cymeTo.MethodAlgorithm;
using cymeTo.SkullMeasurements;
using cymeTo.StaticGingiva;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Path = System.IO.Path;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        private WorkAreaViewModel workAreaVM;
        private InsertMeasureViewModel imVM;

        private InsertClinicalSummaryViewModel icsVM;

        #region property

        private DentalShowingMode dentalShowingMode;

        private Visibility isBrushOn;

        private Visibility isAttachmentOn;

        private Visibility isIPROn;

        private Visibility isCrowdMask;

        private Visibility isAnteriorEndOn;

        private Visibility isPosteriorEndOn;

        private Visibility isGroundTruthManualSegment;

        private Visibility isTopOn;

        private Visibility isBottomOn;

        private Visibility isOnlyCrownOn;

        private Thickness crownMargin;

        private int insideOrOut;

        private int outsideStep;

        private int lockPointIndex;

        private int archRotationPointIndex;

        private List<ToothBase> displayTeeth;

        private IList<DentureControl> activeViewportLayoutList;

        private DentureControl activeViewportLayout;

        private IPRSpaceManager iprSpaceManager;

        private GingivaWorkerManager gingivaWorkerManager;

        private ClinicalDiagnosisViewModel clinicalDiagnosisVM;

        private SkullMeasurementViewModel skullMeasurementVM;

        private NavigationMode navigationMode;

        private bool isFiveStarCenterAlignment;

        private bool existMaxilla;

        private bool existMandible;

        private bool isMaxillaryDeciduous;

        private bool isMandibularDeciduous;

        private bool existMaxillaImplant;

        private bool existMandibleImplant;

        private bool isShowRealGum;

        private bool isUpperRealTooth;

        private bool isDisplayRealTooth;

        private bool isOcclusOn;

        private bool isVacuoles;

        private bool isMaxillaryVisible;

        private bool isMandibularVisible;

        private bool isAttachmentVisible;

        private bool isIPRVisible;

        private bool isGingivaVisible;

        private bool isRootVisible;

        private bool isMeasureOn;

        private bool isClinicalSummaryOn;

        private bool isSkullMeasurementOn;

        private bool isSegmentEditing;

        private bool isGingivaGenerating;

        private bool isStepRefreshing;

        private bool isInitialized;

        private List<string> insertDiagonalOrders;

        private bool hasPendingRefresh;

        private double refreshInterval;

        private DateTime lastRefreshTime;

        private StaticGingivaWorker upperStaticGingivaWorker;

        private StaticGingivaWorker lowerStaticGingivaWorker;

        /// <summary>
        /// 牙齿根部渲染用网格
        /// </summary>
        public Dictionary<string, Mesh> TeethRoot;

        public bool IsModify;

        /// <summary>
        /// 治疗方案类型
        /// </summary>
        public ApproveType PatientApproveType;

        /// <summary>
        /// 患者数据文件夹路径
        /// </summary>
        public string CurrentPatientDataPath;

        /// <summary>
        /// 获取或设置临时存储的获取牙齿状态报告集合
        /// </summary>
        private List<ToothAttachmentTable> toothAttachmentTableList;

        /// <summary>
        /// 邻牙查看
        /// </summary>
        private List<SpaceRec> neighboorSpaceRecList;

        private List<ToothBaseBlockReference> toothBlockReferences;

        private Dictionary<int, double> toothDistances;

        private Curve upperArchCurve;

        private Curve lowerArchCurve;

        private double archCurveOffset;

        private int selectedToothIndex;

        private Dictionary<int, Entity> upperToothEntities;

        private Dictionary<int, Entity> lowerToothEntities;

        /// <summary>
        /// 牙龈由客户端生成的保存路径
        /// </summary>
        public string GingivaPartDataPath
        {
            // Rebuilt on every read from CurrentPatientDataPath, so changing the patient path
            // moves this folder too; Path.Combine throws if CurrentPatientDataPath is still null.
            get { return Path.Combine(this.CurrentPatientDataPath, Constants.PatientPartGingivaFolderName); }
        }

        #endregion

        #region toothDataTable

        /// <summary>
        /// 获取牙齿数据表
        /// </summary>
        public ToothDataTable toothDataTable
        {
            // Looks up the table through the main window's play bar each time rather than caching
            // it.
            get
            {
                // Only the grid's first child is examined.
                Grid gridStepTable = Helper.GetMainWindow().playBar.grid_steptable;
                // Yields null both when the grid is empty and when its first child is some other
                // kind of element, so callers must null-check.
                return gridStepTable.Children.Count == 0 ? null : gridStepTable.Children[0] as ToothDataTable;
            }
        }

        #endregion

        #region dentalShowingModeChanged
        public event DentalShowingModeChangedEventHandler DentalShowingModeChanged;

        /// <summary>
        /// Raises the event with the given mode wrapped in event args; with no subscribers nothing
        /// happens.
        /// </summary>
        public void OnDentalShowingModeChanged(DentalShowingMode dentalShowingMode)
        {
            if (DentalShowingModeChanged != null)
            {
                DentalShowingModeChanged(this, new DentalShowingModeEventArgs(dentalShowingMode));
            }
        }
        #endregion

        #region stepChanged


        public event StepChangedEventHandler StepChanged;

        /// <summary>
        /// StepChanged事件触发器
        /// </summary>
        /// <param name="oldStep">原来的步骤</param>
        /// <param name="newStep">变化后的步骤</param>
        protected virtual void OnStepChanged(StepBase oldStep, StepBase newStep)
        {
            if (ActiveViewportLayout != null)
            {
                // Off the viewport's thread, the call re-enters itself through a synchronous
                // Invoke, so the second pass takes the else branch on the right thread.
                if (!ActiveViewportLayout.CheckAccess())
                {
                    ActiveViewportLayout.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        OnStepChanged(oldStep, newStep);
                    }));
                }
                else
                {
                    // Subscribers receive this view model as sender plus both steps, so they can
                    // compare the previous step with the new one.
                    if (StepChanged != null)
                        StepChanged(this, new StepChangedEventArgs(oldStep, newStep));
                }

            }
        }

        /// <summary>
        /// Takes the new step from the event args for the gallery refresh but uses the StepIndex
        /// property for the gingiva, so StepIndex must already point at the new step when this
        /// runs.
        /// </summary>
        public void CurrentStepChanged(object sender, StepChangedEventArgs e)
        {
            // The tooth positions for the new step are refreshed first, because the gingiva, IPR
            // spacing, occlusion and attachment refreshes below are computed from the current
            // tooth state. The other viewports the gallery view mode shows take the step too.
            RefreshSpecifiedStepAllGalleryViewMode(e.NewStep);
            RefreshGingivalByIndex(ActiveViewportLayout, StepIndex);

            // IPR spacing is only recomputed while that overlay is switched on; turning it on
            // later needs its own refresh to catch up.
            if (IsIPROn)
            {
                RefreshIPRSpaceWithCurrentToothState();
            }

            if (IsOcclusOn)
            {
                // Occlusion regeneration is skipped while the main window reports a plan still
                // loading, which avoids recomputing it for every step replayed during the load.
                if (!WorkAreaVM.MainWindowVM.IsPlanOnloading)
                {
                    RegenerateOcclusion();
                }
            }

            if (IsAttachmentOn)
            {
                // Attachment visibility is refreshed only for the active viewport layout, not for
                // the other gallery viewports.
                RefreshAttachmentVisible(ActiveViewportLayout);
            }

            // Runs after the per-overlay refreshes, whether or not any of them fired.
            RefreshStepDisplay();

            if (IsVacuoles)
            {
                // The vacuole view is only redrawn when neighbour space records have already been
                // collected; otherwise the step change leaves it untouched.
                if (neighboorSpaceRecList != null)
                {
                    OnVacuolesChanged(true, false, -1);
                }
            }
        }


        #region SuperStepChanged

        public event StepChangedEventHandler SuperStepChanged;

        /// <summary>
        /// Same guard and thread marshalling as OnStepChanged, but returns early instead of
        /// wrapping everything in the null check.
        /// </summary>
        protected void OnSuperStepChanged(StepBase oldStep, StepBase newStep)
        {
            if (ActiveViewportLayout == null)
            {
                return;
            }

            if (!ActiveViewportLayout.CheckAccess())
            {
                ActiveViewportLayout.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    OnSuperStepChanged(oldStep, newStep);
                }));
            }
            else
            {
                // The superimposed gallery is refreshed before the event fires, so subscribers see
                // the updated viewports.
                RefreshSuperimposedSpecifiedGalleryViewMode();
                if (SuperStepChanged != null)
                    SuperStepChanged(this, new StepChangedEventArgs(oldStep, newStep));
            }
        }

        #endregion

        /// <summary>
        /// Handlers receive only the type of the view that finished loading, with no sender.
        /// </summary>
        public delegate void ViewLoadedEventHandler(Type viewType);

        public event ViewLoadedEventHandler ViewLoaded;
        /// <summary>
        /// Forwards the view type to every subscriber; with none attached the call does nothing.
        /// </summary>
        public void OnViewLoaded(Type viewType)
        {
            if (ViewLoaded != null)
            {
                ViewLoaded(viewType);
            }
        }

        public delegate void ViewClearEventHandler();

        public event ViewClearEventHandler ViewClear;
        /// <summary>
        /// Signals subscribers with no arguments; nothing happens when none are attached.
        /// </summary>
        public void OnViewClear()
        {
            if (ViewClear != null)
            {
                ViewClear();
            }
        }

        #endregion
    }
}
