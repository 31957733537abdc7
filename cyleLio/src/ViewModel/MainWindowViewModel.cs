/*
 * Drives the main window: it creates the menu, title, tool, play, status and work-area view
 * models, points each of them back at itself, and passes plan and viewer changes on to them.
 * Opening a plan runs in two halves. LoadPlan runs on the calling thread: it resets the editor,
 * sets the approval buttons from the patient status, fetches photos and starts a BackgroundWorker.
 * Its DoWork downloads and unzips the model, reads the tooth meshes, insert steps, the chosen
 * solution step, gingiva and attachment tables, raising ProgressPercent from 0 to about 0.4.
 * RunWorkerCompleted then installs the returned DentalPlan, refreshes the bars and the viewer, and
 * loads the dentures; a cancel or an exception from DoWork is reported there instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Model;
using cyleLio.Properties;
using cyleLio.View;
using cymeTo.Core.Extensions;
using cymeTo.Core.Zip;
using Newtonsoft.Json.Linq;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot.Translators;
using cymeTo.Core.Model;
using cyleLio.Core.Model;
using System.Threading;
using System.Windows.Input;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 主窗口ViewModel
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the child view models; each is set once in the constructor and each
        /// child holds a MainWindowVM reference back to this object.
        /// </summary>
        private MenuBarViewModel _menuBarVM;
        private TitleBarViewModel _titleBarVM;
        private ToolBarViewModel _toolBarVM;
        private PlayBarViewModel _playBarVM;
        private StatusBarViewModel _statusBarVM;
        private WorkAreaViewModel _workAreaVM;
        /// <summary>
        /// Created on first read of PatientPhotos, then replaced with the server's photos each time
        /// a plan load starts.
        /// </summary>
        private PatientPhoto _PatientPhotos;
        private Storyboard _storyboard;
        /// <summary>
        /// Backing list for PatientSolutionsList; created on first read, so the getter never
        /// returns null.
        /// </summary>
        private ObservableCollection<StepInfo> _PatientList;
        /// <summary>
        /// Backing list for FeedBackSolutionsList, created on first read in the same way.
        /// </summary>
        private ObservableCollection<StepInfo> _feedbackList;

        /// <summary>
        /// 插入步骤列表
        /// </summary>
        public List<InsertStepInfo> AllInsertSteps;

        /// <summary>
        /// 建各栏的视图模型，并让它们都指向本主窗口视图模型
        /// </summary>
        public MainWindowViewModel()
        {
            // Created here so that ClosePlanFile, DoWork and the Clear calls can rely on a list,
            // even before the first load assigns a new one.
            AllInsertSteps = new List<InsertStepInfo>();
            // The work area is created first. Its setter calls NotifyDentureViewerVMChanged, which
            // skips PlayBarVM and ToolBarVM while they are still null.
            WorkAreaVM = new WorkAreaViewModel { MainWindowVM = this };
            MenuBarVM = new MenuBarViewModel { MainWindowVM = this };
            TitleBarVM = new TitleBarViewModel { MainWindowVM = this };
            ToolBarVM = new ToolBarViewModel { MainWindowVM = this };
            PlayBarVM = new PlayBarViewModel { MainWindowVM = this };
            StatusBarVM = new StatusBarViewModel { MainWindowVM = this };
            // One worker serves every plan load; DoWork does the download and parsing, and
            // RunWorkerCompleted runs when it finishes.
            LoadPlanBackWorker = new BackgroundWorker();
            LoadPlanBackWorker.DoWork += iFace_DoWork;
            LoadPlanBackWorker.RunWorkerCompleted += LoadPlanBackWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// 自定义光标
        /// </summary>
        private Cursor _CustomCursor;
        /// <summary>
        /// 自定义光标
        /// </summary>
        public Cursor CustomCursor
        {
            get
            {
                return _CustomCursor;
            }
            set
            {
                // Raises a change only when a different cursor is assigned; the same pattern
                // guards most setters below.
                if (_CustomCursor != value)
                {
                    _CustomCursor = value;
                    OnPropertyChanged("CustomCursor");
                }
            }
        }

        /// <summary>
        /// 菜单栏视图模型
        /// </summary>
        public MenuBarViewModel MenuBarVM
        {
            get
            {
                return _menuBarVM;
            }
            set
            {
                if (_menuBarVM != value)
                {
                    _menuBarVM = value;
                    OnPropertyChanged("MenuBarVM");
                }
            }
        }

        /// <summary>
        /// 标题栏视图模型
        /// </summary>
        public TitleBarViewModel TitleBarVM
        {
            get
            {
                return _titleBarVM;
            }
            set
            {
                if (_titleBarVM != value)
                {
                    _titleBarVM = value;
                    OnPropertyChanged("TitleBarVM");
                }
            }
        }

        /// <summary>
        /// 工具栏视图模型
        /// </summary>
        public ToolBarViewModel ToolBarVM
        {
            get
            {
                return _toolBarVM;
            }
            set
            {
                if (_toolBarVM != value)
                {
                    _toolBarVM = value;
                    OnPropertyChanged("ToolBarVM");
                }
            }
        }

        /// <summary>
        /// 播放条视图模型
        /// </summary>
        public PlayBarViewModel PlayBarVM
        {
            get
            {
                return _playBarVM;
            }
            set
            {
                if (_playBarVM != value)
                {
                    _playBarVM = value;
                    OnPropertyChanged("PlayBarVM");
                }
            }
        }

        /// <summary>
        /// 状态栏视图模型
        /// </summary>
        public StatusBarViewModel StatusBarVM
        {
            get
            {
                return _statusBarVM;
            }
            set
            {
                if (_statusBarVM != value)
                {
                    _statusBarVM = value;
                    OnPropertyChanged("StatusBarVM");
                }
            }
        }

        /// <summary>
        /// 工作区视图模型
        /// </summary>
        public WorkAreaViewModel WorkAreaVM
        {
            get
            {
                return _workAreaVM;
            }
            set
            {
                // Assigning the same instance returns at once, so handlers are never attached
                // twice.
                if (_workAreaVM == value)
                {
                    return;
                }
                // Handlers come off the old work area so that its later PlanChanged or
                // GalleryViewModeChanged events no longer reach this view model.
                if (_workAreaVM != null)
                {
                    _workAreaVM.PlanChanged -= _workAreaVM_PlanChanged;
                    _workAreaVM.GalleryViewModeChanged -= WorkAreaVM_GalleryViewModeChanged;
                }
                _workAreaVM = value;
                if (_workAreaVM != null)
                {
                    _workAreaVM.PlanChanged += _workAreaVM_PlanChanged;
                    _workAreaVM.GalleryViewModeChanged += WorkAreaVM_GalleryViewModeChanged;
                }
                OnPropertyChanged("WorkAreaVM");
                // The viewer view model is read through WorkAreaVM, so swapping the work area also
                // changes DentureViewerVM for bound views.
                NotifyDentureViewerVMChanged();
            }
        }

        /// <summary>
        /// 开始检查异步事件
        /// </summary>
        private BackgroundWorker _LoadPlanBackWorker;
        /// <summary>
        /// 开始检查异步事件
        /// </summary>
        public BackgroundWorker LoadPlanBackWorker
        {
            // Replacing this worker drops the DoWork and completion handlers wired in the
            // constructor.
            get { return _LoadPlanBackWorker; }
            set { _LoadPlanBackWorker = value; }
        }

        /// <summary>
        /// Set true by DoWork when a load begins, and set false on the error and cancel paths of
        /// RunWorkerCompleted.
        /// </summary>
        private bool _IsPlanOnloading;
        /// <summary>
        /// 正在打开方案
        /// </summary>
        public bool IsPlanOnloading
        {
            get
            {
                return _IsPlanOnloading;
            }
            set
            {
                if (_IsPlanOnloading != value)
                {
                    _IsPlanOnloading = value;
                    OnPropertyChanged("IsPlanOnloading");
                }

            }
        }

        /// <summary>
        /// DoWork sets this true and RunWorkerCompleted sets it false after LoadAllDenture.
        /// </summary>
        private bool _IsModelLoaded;
        /// <summary>
        /// 模型已经被加载
        /// </summary>
        public bool IsModelLoaded
        {
            get
            {
                return _IsModelLoaded;
            }
            set
            {
                if (_IsModelLoaded != value)
                {
                    _IsModelLoaded = value;
                    // The play bar is hidden while a model is loading and shown again when loading
                    // ends, so true maps to Hidden.
                    PlayBarVM.PlayBarVisible = value ? Visibility.Hidden : Visibility.Visible;
                    OnPropertyChanged("IsModelLoaded");
                }

            }
        }

        /// <summary>
        /// Read-only collection of tool windows keyed by a string, exposed for binding.
        /// </summary>
        private readonly ObservableCollection<Tuple<string, ToolWindowWrapper>> _toolWindows = new ObservableCollection<Tuple<string, ToolWindowWrapper>>();
        /// <summary>
        /// 工具窗口
        /// </summary>
        public ObservableCollection<Tuple<string, ToolWindowWrapper>> ToolWindows
        {
            get
            {
                return _toolWindows;
            }
        }

        public DentureCompositeEditorViewModel DentureCompositeEditorVM
        {
            // Read from the main window's viewport layouts on every access instead of being
            // stored, so it needs that window to exist.
            get { return Helper.GetMainWindow().wa.viewportLayouts.VM; }
        }

        /// <summary>
        /// Returns null whenever no work area is set.
        /// </summary>
        public TreatmentPropertyViewModel TreatmentPropertyVM
        {
            get
            {
                if (WorkAreaVM != null)
                    return WorkAreaVM.TreatmentPropertyVM;
                return null;
            }

        }

        public DentureViewerViewModel DentureViewerVM
        {
            get
            {
                if (WorkAreaVM != null)
                    return WorkAreaVM.DentureViewerVM;
                return null;
            }
        }

        /// <summary>
        /// Holds the name passed to OpenPlan; RunWorkerCompleted passes it to AddRecentPlan, and
        /// GetDirectiory lists the folder of this name.
        /// </summary>
        private string _FileName;
        /// <summary>
        /// 当前方案文件名
        /// </summary>
        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                if (_FileName != value)
                {
                    _FileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }

        /// <summary>
        /// DoWork sets this to the local path step_&lt;step id&gt;.ifeb under the patient data
        /// folder; the chosen solution step is downloaded there and then read.
        /// </summary>
        private string _NewStepFileName;
        /// <summary>
        /// 切换方案名字存储
        /// </summary>
        public string NewStepFileName
        {
            get { return _NewStepFileName; }
            set
            {
                if (_NewStepFileName != value)
                {
                    _NewStepFileName = value;
                    OnPropertyChanged("NewStepFileName");
                }
            }
        }

        /// <summary>
        /// First points at the downloaded gingiva zip; after the download DoWork changes it to the
        /// gingiva path under GingivaPartDataPath.
        /// </summary>
        private string _GingivaFileName;
        /// <summary>
        /// 牙龈文件名
        /// </summary>
        public string GingivaFileName
        {
            get
            {
                return _GingivaFileName;
            }
            set
            {
                if (_GingivaFileName != value)
                {
                    _GingivaFileName = value;
                    OnPropertyChanged("GingivaFileName");
                }
            }
        }

        private DentalPlan _Plan;
        /// <summary>
        /// 修复方案对象
        /// </summary>
        public DentalPlan Plan
        {
            get
            {
                return _Plan;
            }
            set
            {
                // WorkAreaVM must already be set, because the new plan is handed to it before any
                // null check; the bars are then told to re-read Plan.
                if (_Plan != value)
                {
                    _Plan = value;
                    WorkAreaVM.Plan = _Plan;
                    OnPropertyChanged("Plan");
                    if (TitleBarVM != null)
                    {
                        TitleBarVM.NotifyPropertyChanged("Plan");
                    }
                    if (ToolBarVM != null)
                    {
                        ToolBarVM.NotifyPropertyChanged("Plan");
                    }
                    if (PlayBarVM != null)
                    {
                        PlayBarVM.NotifyPropertyChanged("Plan");
                    }
                    if (StatusBarVM != null)
                    {
                        StatusBarVM.NotifyPropertyChanged("Plan");
                    }
                    if (WorkAreaVM != null)
                    {
                        WorkAreaVM.NotifyPropertyChanged("Plan");
                    }
                }
            }
        }

        /// <summary>
        /// No code in this class reads or writes this list apart from the property below.
        /// </summary>
        private ObservableCollection<DentalPlanInfo> _RalatedPlanInfos;
        public ObservableCollection<DentalPlanInfo> RelatedPlanInfos
        {
            get
            {
                return _RalatedPlanInfos;
            }
            set
            {
                if (_RalatedPlanInfos != value)
                {
                    _RalatedPlanInfos = value;
                    OnPropertyChanged("RelatedPlanInfos");
                }

            }
        }

        private string _ProgressTip;
        /// <summary>
        /// 进度信息
        /// </summary>
        public string ProgressTip
        {
            get { return _ProgressTip; }
            set
            {
                if (_ProgressTip != value)
                {
                    _ProgressTip = value;
                    OnPropertyChanged("ProgressTip");
                }
            }
        }

        /// <summary>
        /// Load progress as a fraction: DoWork moves it through about 0.05, 0.1, 0.25, 0.35 and 0.4
        /// as each stage ends.
        /// </summary>
        private double _ProgressPercent;

        public double ProgressPercent
        {
            get { return _ProgressPercent; }
            set
            {
                if (_ProgressPercent != value)
                {
                    _ProgressPercent = value;
                    OnPropertyChanged("ProgressPercent");
                }
            }
        }

        /// <summary>
        /// Never returns null: an empty collection is created on first read. RefreshSolutionList
        /// replaces it with a fresh collection.
        /// </summary>
        public ObservableCollection<StepInfo> PatientSolutionsList
        {
            get
            {
                if (_PatientList == null)
                {
                    _PatientList = new ObservableCollection<StepInfo>();
                }
                return _PatientList;
            }
            set
            {
                if (_PatientList != value)
                {
                    _PatientList = value;
                    OnPropertyChanged("PatientSolutionsList");
                }
            }
        }

        /// <summary>
        /// Holds the feedback solutions; like PatientSolutionsList it is created empty on first
        /// read.
        /// </summary>
        public ObservableCollection<StepInfo> FeedBackSolutionsList
        {
            get
            {
                if (_feedbackList == null)
                {
                    _feedbackList = new ObservableCollection<StepInfo>();
                }
                return _feedbackList;
            }
            set
            {
                if (_feedbackList != value)
                {
                    _feedbackList = value;
                    OnPropertyChanged("FeedBackSolutionsList");
                }
            }
        }

        /// <summary>
        /// Lazily created so bindings and photo_control.ReloadData always receive an object.
        /// </summary>
        public PatientPhoto PatientPhotos
        {
            get
            {
                if (_PatientPhotos == null)
                {
                    _PatientPhotos = new PatientPhoto();
                }
                return _PatientPhotos;
            }
            set
            {
                if (_PatientPhotos != value)
                {
                    _PatientPhotos = value;
                    OnPropertyChanged("PatientPhotos");
                }
            }
        }

        #region Public Method

        /// <summary>
        /// 关闭当前方案：停止播放，清掉视口与插入步骤，计划置空
        /// </summary>
        public void ClosePlanFile()
        {
            // Stops playback first, so no animation keeps running over entities that are about to
            // be removed.
            if (PlayBarVM != null)
                PlayBarVM.RefreshPlayOrPause(false);
            // Viewer manager, entities and blocks are cleared before Plan is set to null, so no
            // viewport keeps drawing meshes of the closed plan.
            if (DentureViewerVM != null)
            {
                DentureViewerVM.ClearManager();
                if (DentureViewerVM.ActiveViewportLayout != null)
                {
                    DentureViewerVM.ActiveViewportLayout.Entities.Clear();
                    DentureViewerVM.ActiveViewportLayout.Blocks.Clear();
                    DentureViewerVM.ActiveViewportLayout.Invalidate();
                }
                DentureViewerVM.OnViewClear();
            }
            // Setting null goes through the Plan setter, which also clears WorkAreaVM.Plan and
            // tells each bar.
            Plan = null;
            if (AllInsertSteps != null)
                AllInsertSteps.Clear();
            // Play bar data is refreshed last, once the plan and insert steps are gone.
            if (PlayBarVM != null)
                PlayBarVM.RefreshData();
        }

        /// <summary>
        /// 通知DentureViewer视图模型的属性已经发生了改变
        /// </summary>
        public void NotifyDentureViewerVMChanged()
        {
            // Tells bindings on this view model and on the play and tool bars to re-read
            // DentureViewerVM; bars still null are skipped.
            OnPropertyChanged("DentureViewerVM");
            if (PlayBarVM != null)
            {
                PlayBarVM.NotifyPropertyChanged("DentureViewerVM");
            }
            if (ToolBarVM != null)
            {
                ToolBarVM.NotifyPropertyChanged("DentureViewerVM");
            }
        }

        /// <summary>
        /// 打开方案
        /// </summary>
        /// <param name="fileName">方案文件或方案目录</param>
        protected internal void OpenPlan(string fileName)
        {
            // Detached so that step changes made while the new plan loads do not run
            // CurrentStepChanged.
            DentureViewerVM.StepChanged -= DentureViewerVM.CurrentStepChanged;
            // Kept so the loaded plan enters Recent Plans under the name it was opened by.
            FileName = fileName;
            // A plan file is opened from its folder, under which the load builds every path.
            LoadPlan(File.Exists(fileName) ? Path.GetDirectoryName(fileName) : fileName, null);
        }

        /// <summary>
        /// 打开历史方案
        /// </summary>
        /// <param name="folder">方案目录</param>
        /// <param name="step">指定方案</param>
        public void OpenHistoryPlan(string folder, StepInfo step)
        {
            // Detached as in OpenPlan, so step changes during loading do not trigger it.
            DentureViewerVM.StepChanged -= DentureViewerVM.CurrentStepChanged;
            LoadPlan(folder, step);
        }

        /// <summary>
        /// 刷新方案列表
        /// </summary>
        /// <param name="id">需要选中的方案编号</param>
        public void RefreshSolutionList(int id = 0)
        {
            // Without a selected patient there is nothing to query, and both lists keep their
            // current contents.
            if (Helper.PatientInfo == null)
            {
                return;
            }
            // Type 2 gives the patient's solutions and type 3 the feedback solutions, both for the
            // same patient id.
            List<StepInfo> solutions = DAL.GetStepByPaientID(2, Helper.PatientInfo.id);
            List<StepInfo> feedbacks = DAL.GetStepByPaientID(3, Helper.PatientInfo.id);
            // An id of 0 or less selects nothing; otherwise the solutions are searched first and
            // the feedbacks only when no solution has that id. Because SingleOrDefault is used,
            // two entries with the same id throw.
            if (id > 0)
            {
                StepInfo current = solutions.Where(t => t.step_id == id).SingleOrDefault();
                if (current != null && current.step_id > 0)
                {
                    current.IsChecked = true;
                }
                else
                {
                    current = feedbacks.Where(t => t.step_id == id).SingleOrDefault();
                    if (current != null && current.step_id > 0)
                    {
                        current.IsChecked = true;
                    }
                }
            }
            // New collections are assigned rather than filled in place, so the IsChecked flag set
            // above rides along in the fresh lists and each setter raises its change.
            PatientSolutionsList = new ObservableCollection<StepInfo>(solutions);
            FeedBackSolutionsList = new ObservableCollection<StepInfo>(feedbacks);
            // The feedback section shows only when at least one feedback exists.
            ToolBarVM.FeedBackSolutionVisibity = FeedBackSolutionsList.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Runs after DoWork ends. It handles three cases: an exception from DoWork, a cancelled
        /// load, and a finished DentalPlan in e.Result.
        /// </summary>
        private void LoadPlanBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The worker's exception is thrown again here so the catch blocks below report it;
                // IsPlanOnloading is reset first because the throw skips the rest.
                if (e.Error != null)
                {
                    IsPlanOnloading = false;
                    throw e.Error;
                }

                // DoWork sets e.Cancel when the patient has no prepared model, no solutions, or no
                // model folder after the download. The title bar button handler is invoked before
                // the error message is shown.
                if (e.Cancelled)
                {
                    Helper.GetMainWindow().titleBar.Button_Click(null, null);
                    IsPlanOnloading = false;
                    Helper.MessageBox(Rs.GetStringValue("ERR_COPY_PLANE"));
                    return;
                }
                // Clearing first makes every bar see a null plan before the new one arrives, even
                // when both plans come from the same patient.
                if (Plan != null)
                {
                    Plan = null;
                }
                // A non-DentalPlan result leaves Plan null; the stage and the recent-plan entry
                // are then skipped, but the views below still refresh.
                Plan = e.Result as DentalPlan;
                if (Plan != null)
                {
                    // CreateStage runs only with a plan; AddRecentPlan stores it under the name
                    // OpenPlan kept in FileName, which OpenHistoryPlan does not update.
                    PlayBarVM.CreateStage();
                    GlobalManager.AppSettings.AddRecentPlan(Plan, FileName);
                }

                // Photos, pontic count and gallery size are refreshed from the live window;
                // gallery width and height follow the work area's current actual size.
                MainWindow mw = Helper.GetMainWindow();
                mw.wa.viewportLayouts.photo_control.ReloadData(PatientPhotos);
                mw.toolBar.RefreshPonticCount();
                DentureCompositeEditorVM.GalleryViewHeight = Helper.GetMainWindow().wa.ActualHeight;
                DentureCompositeEditorVM.GalleryViewWidth = Helper.GetMainWindow().wa.ActualWidth;
                DentureCompositeEditorVM.NotifycationUI();

                DentureViewerVM.DiagnonsisOrMeasureVisiable = Visibility.Collapsed;

                DentureViewerVM.ClearManager();
                // The new patient's clinical record is read and the analysis panels are emptied;
                // this comes before LoadAllDenture, whose load fills again the tooth transforms,
                // insert data and panels that ClearData empties.
                DentureViewerVM.ClearData();

                // The comments control is taken only when it is the first child of grid_comments;
                // otherwise comment info is not reset.
                CommentsViewControl ctrl = null;
                if (mw.wa.viewportLayouts.grid_comments.Children.Count > 0)
                {
                    ctrl = mw.wa.viewportLayouts.grid_comments.Children[0] as CommentsViewControl;
                }
                if (ctrl != null)
                    ctrl.InitCommentInfo();

                // Play bar data is refreshed before LoadAllDenture runs.
                PlayBarVM.RefreshData();

                DentureViewerVM.LoadAllDenture();

                // Clearing the flag shows the play bar again through the IsModelLoaded setter.
                IsModelLoaded = false;


            }
            catch (WebException ex)
            {
                // Network failures are logged and passed to the web exception handler.
                if (Debugger.IsAttached) Debugger.Break();
                Helper.Log(ex.StackTrace, ex.Message);
                Helper.WebExceptionHandle(ex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                // An inner exception whose message contains "Access" gets the CANT_OPEN_TOO_MUCH
                // message; any other exception goes to the general handler.
                if (ex.InnerException != null && ex.InnerException.Message.Contains("Access"))
                {
                    Helper.MessageBox(Rs.GetStringValue("CANT_OPEN_TOO_MUCH"), cyleLio.Common.MessageBoxButton.OK, cyleLio.Common.MessageBoxImage.Error);
                }
                else
                {
                    Helper.ExceptionHandle(ex);
                }
            }
        }

        /// <summary>
        /// Adds 0.02 five times with a 100 ms pause each, about +0.1 over half a second, blocking
        /// the calling thread.
        /// </summary>
        public void SetPercentageValue()
        {
            for (int i = 0; i < 5; i++)
            {
                ProgressPercent += 0.02;
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Adds value five times with a 100 ms pause each; DoWork passes 0.01, a rise of about 0.05
        /// taking about 0.5 s.
        /// </summary>
        public void SetPercentageValue(double value)
        {
            for (int i = 0; i < 5; i++)
            {
                ProgressPercent += value;
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Adds value count times, sleeping 100 ms after each; for example count 3 and value 0.1
        /// add about 0.3 over about 0.3 s.
        /// </summary>
        public void SetPercentageValue(int count, double value)
        {
            for (int i = 0; i < count; i++)
            {
                ProgressPercent += value;
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// 准备并启动打开方案的后台任务
        /// </summary>
        /// <param name="folder">方案目录</param>
        /// <param name="step">指定方案</param>
        private void LoadPlan(string folder, StepInfo step)
        {
            // Runs on the calling thread before the worker starts; playback of an added step is
            // turned off when the current plan has steps.
            if (Plan != null && Plan.Steps.Count > 0)
            {
                PlayBarVM.IsAddStep = false;
            }
            // Arch sizes and vacuole data of the previous plan are reset before anything new is
            // loaded.
            DentureCompositeEditorVM.UpperArchWidth = 0;
            DentureCompositeEditorVM.UpperArchHeight = 0;
            DentureCompositeEditorVM.LowerArchWidth = 0;
            DentureCompositeEditorVM.LowerArchHeight = 0;
            DentureViewerVM.ClearVacuoleData();

            PatientListInfo patient = Helper.PatientInfo;
            bool isShow = true;
            // When a specific step is opened, approval buttons show only if it is the newest
            // solution by Sub_time. An older step sets isShow false and keeps every button
            // collapsed. Opening without a step always shows them.
            if (step != null)
            {
                // Sub_time must parse with DateTime.Parse for each solution, and the list must not
                // be empty, or Max throws.
                DateTime max = PatientSolutionsList.Max(item => DateTime.Parse(item.Sub_time));
                StepInfo latest = PatientSolutionsList.FirstOrDefault(item => DateTime.Parse(item.Sub_time).Equals(max));
                isShow = step.step_id == latest.step_id;
            }

            // Every approval button starts collapsed; the switch below shows at most one of them.
            ToolBarVM.ApproveOcclusVisible = Visibility.Collapsed;
            ToolBarVM.ApproveLastStepVisible = Visibility.Collapsed;
            ToolBarVM.ApprovePlanVisible = Visibility.Collapsed;
            _toolBarVM.ApproveAnimationPlanVisible = Visibility.Collapsed;
            _toolBarVM.PatientApprovePlanVisible = Visibility.Collapsed;
            MainWindow mw = Helper.GetMainWindow();
            // The patient status picks which approval button shows; when it is shown, the matching
            // toolbar flag is reset to false.
            switch (patient.status)
            {
                case PatientStatus.SubmitOcclus:
                case PatientStatus.ApproveOcclus:
                case PatientStatus.ApproveOcclusAgain:
                    ToolBarVM.ApproveOcclusVisible = isShow ? Visibility.Visible : Visibility.Collapsed;
                    if (isShow)
                    {
                        mw.toolBar.IsApproveOcclus = false;
                    }
                    break;
                case PatientStatus.SubmitLastStep:
                case PatientStatus.SubmitLastStepAgain:
                case PatientStatus.ApproveLastStep:
                case PatientStatus.ApproveLastStepAgain:
                    ToolBarVM.ApproveLastStepVisible = isShow ? Visibility.Visible : Visibility.Collapsed;
                    if (isShow)
                    {
                        mw.toolBar.IsApproveLastStep = false;
                    }
                    break;
                case PatientStatus.SubmitPlan:
                case PatientStatus.SubmitPlanAgain:
                case PatientStatus.ApprovePlan:
                case PatientStatus.ApprovePlanAgain:
                    ToolBarVM.ApprovePlanVisible = isShow ? Visibility.Visible : Visibility.Collapsed;
                    if (isShow)
                    {
                        mw.toolBar.IsApprove = false;
                    }
                    break;
                case PatientStatus.SubmitAnimation:
                case PatientStatus.ApproveAnimation:
                    ToolBarVM.ApproveAnimationPlanVisible = isShow ? Visibility.Visible : Visibility.Collapsed;
                    if (isShow)
                    {
                        mw.toolBar.IsApproveAnimation = false;
                    }
                    break;
                case PatientStatus.PatientApprove:
                    ToolBarVM.PatientApprovePlanVisible = isShow ? Visibility.Visible : Visibility.Collapsed;
                    if (isShow)
                    {
                        mw.toolBar.IsPatientApprove = false;
                    }
                    break;
                // Any other status leaves all approval buttons collapsed.
                default:
                    break;
            }

            // Photos are fetched before the worker starts; RunWorkerCompleted hands them to the
            // photo control.
            PatientPhotos = DAL.GetPhotoByPatientID(Helper.PatientInfo.id);
            WorkAreaVM.MainWindowVM.PlayBarVM.IsOpenStepOn = false;
            // DoWork reads folder from slot 0 and the optional step from slot 1.
            object[] args = new object[] { folder, step };
            // RunWorkerAsync throws if the worker is still busy with an earlier load.
            LoadPlanBackWorker.RunWorkerAsync(args);
        }

        /// <summary>
        /// 打开修复方案异步事件
        /// </summary>
        private void iFace_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and returns the plan in e.Result; setting e.Cancel makes
            // RunWorkerCompleted see Cancelled.
            DentalPlan plan = null;
            // Marks loading at once; this hides the play bar until RunWorkerCompleted clears the
            // flag.
            IsModelLoaded = true;
            IsPlanOnloading = true;
            object[] args = e.Argument as object[];
            // Every download and file path below is built from this folder.
            DentureViewerVM.CurrentPatientDataPath = args[0].ToString();
            StepInfo stepInfo = args[1] as StepInfo;
            ProgressTip = Rs.GetStringValue("GET_PLANE_APPEARANCE");
            ProgressPercent = 0d;
            string zipPath = string.Empty;
            string modelDir = string.Empty;
            // Five steps of 0.01 take progress to about 0.05 before the download starts.
            SetPercentageValue(0.01);

            #region 下载模型数据

            // Prepared model entries come from query type 1; none means the load is cancelled.
            List<PrepareModelInfo> prepareModels = DAL.GetPrepareModelPathByPaientID(1, Helper.PatientInfo.id);
            if (prepareModels == null || prepareModels.Count <= 0)
            {
                e.Cancel = true;
                return;
            }
            // Reloads both solution lists for the current patient before a step is chosen; an
            // empty solution list cancels.
            RefreshSolutionList(0);
            if (PatientSolutionsList == null || PatientSolutionsList.Count <= 0)
            {
                e.Cancel = true;
                return;
            }

            // The confirmed solution is used (confirm_flag 1), else the first in the list; more
            // than one confirmed entry makes SingleOrDefault throw.
            StepInfo confirmedStep = PatientSolutionsList.Where(t => t.confirm_flag == 1).SingleOrDefault();
            if (confirmedStep == null)
            {
                confirmedStep = PatientSolutionsList.First();
            }
            // The requested step's model version wins over the confirmed step's, and picks the
            // matching prepared model.
            string modelVer = stepInfo == null ? confirmedStep.model_ver : stepInfo.model_ver;
            PrepareModelInfo prepareModel = prepareModels.FirstOrDefault(model => model.ver_num == modelVer);
            Helper.ModelVersion = prepareModel.ver_num;
            int programsNum = stepInfo != null ? stepInfo.programs_num : confirmedStep.programs_num;
            // Folder and zip names join the data path, "model_", the programs number and the
            // version with no separator: programs 3 and version 2 give model_32.zip and folder
            // model_32.
            zipPath = string.Concat(DentureViewerVM.CurrentPatientDataPath, "\\model_", programsNum, Helper.ModelVersion, ".zip");
            modelDir = string.Concat(DentureViewerVM.CurrentPatientDataPath, "\\model_", programsNum, Helper.ModelVersion);

            // The download runs only when the unzipped folder is missing; an existing folder is
            // reused as it is.
            if (!Directory.Exists(modelDir))
            {
                try
                {
                    // A leftover zip is deleted so the download writes a fresh file.
                    if (File.Exists(zipPath))
                    {
                        File.Delete(zipPath);
                    }
                    DAL.client = new WebClient();
                    System.Net.ServicePointManager.Expect100Continue = false;
                    System.Threading.Tasks.Task downloadTask = DAL.client.DownloadFileTaskAsync(prepareModel.model_path, zipPath);
                    // The progress handler is attached after the download starts and maps 0–100
                    // percent to 0.05–0.1.
                    DAL.client.DownloadProgressChanged += DownloadClient_DownloadProgressChanged;
                    // Wait blocks the worker until the file is saved; a failed download surfaces
                    // here as an exception.
                    downloadTask.Wait();
                    // After unzipping, progress is set to exactly 0.1, which the check below
                    // relies on.
                    UnZipFloClass.unZipFile(zipPath, modelDir);
                    ProgressPercent = 0.1;
                }
                catch (Exception ex)
                {
                    Helper.Log(ex.StackTrace == null ? "output is null" : ex.StackTrace.ToString(), ex.Message);
                    if (Debugger.IsAttached) Debugger.Break();
                    // The exception is logged and thrown again, so it reaches RunWorkerCompleted
                    // as e.Error.
                    throw ex;
                }
            }
            // If unzipping left no folder, the load is cancelled instead of reading missing files.
            if (!Directory.Exists(modelDir))
            {
                e.Cancel = true;
                return;
            }
            // When the folder already existed, progress is still about 0.05; five more steps of
            // 0.01 bring it to about 0.1.
            if (ProgressPercent != 0.1)
            {
                SetPercentageValue(0.01);
            }

            #endregion

            #region 加载牙齿模型

            ProgressTip = Rs.GetStringValue("LOAD_PLANE_MODEL");
            // modelDir was always set above, so this fallback to the plain "model" folder only
            // matters if that code changes.
            if (string.IsNullOrEmpty(modelDir))
            {
                modelDir = DentureViewerVM.CurrentPatientDataPath + "\\model";
            }
            // EndTeeth.ifeb is preferred and sets IsNewSurface; without it, InsetrTeeth.ifeb is
            // read with false as the second argument.
            if (File.Exists(modelDir + "\\EndTeeth.ifeb"))
            {
                Helper.IsNewSurface = true;
                plan = XmlRead.GetDentalPlan(modelDir + "\\EndTeeth.ifeb", true);
            }
            else
            {
                plan = XmlRead.GetDentalPlan(modelDir + "\\InsetrTeeth.ifeb", false);
            }

            // Each non-null tooth adds 0.002 twice, 0.004 in all; progress is then set to 0.25
            // whatever the tooth count.
            double step = 0.002;
            ObservableCollection<ToothBase> teeth = plan.Denture.UpperMandible.Teeth;
            // The first non-null upper tooth decides IsRealTooth by whether it has BoundPoints; an
            // upper arch of only nulls makes First throw.
            if (teeth.First(tooth => tooth != null).BoundPoints != null)
            {
                Helper.IsRealTooth = true;
            }
            // Null slots are skipped and add no progress.
            for (int i = 0; i < teeth.Count; i++)
            {
                if (teeth[i] == null)
                {
                    continue;
                }
                // Each tooth reads tooth_<Num>.stl from the model folder; without that file the
                // tooth keeps the geometry from the plan file.
                string toothPath = modelDir + "\\tooth_" + teeth[i].Num + ".stl";
                if (File.Exists(toothPath))
                {
                    Mesh mesh = LoadStLData(toothPath);
                    teeth[i].Vertices = mesh.Vertices;
                    teeth[i].Triangles = mesh.Triangles;
                    teeth[i].UpdateNormals();
                }
                ProgressPercent += step;
                ProgressPercent += step;
            }

            // The lower arch is read the same way as the upper one.
            teeth = plan.Denture.LowerMandible.Teeth;
            for (int i = 0; i < teeth.Count; i++)
            {
                if (teeth[i] == null)
                {
                    continue;
                }
                string toothPath = modelDir + "\\tooth_" + teeth[i].Num + ".stl";
                if (File.Exists(toothPath))
                {
                    Mesh mesh = LoadStLData(toothPath);
                    teeth[i].Vertices = mesh.Vertices;
                    teeth[i].Triangles = mesh.Triangles;
                    teeth[i].UpdateNormals();
                }
                ProgressPercent += step;
                ProgressPercent += step;
            }
            ProgressPercent = 0.25;

            #endregion

            #region 下载插入步骤

            // When Helper.PatientStatus() is false no insert steps are loaded and the list is
            // emptied.
            if (Helper.PatientStatus())
            {
                AllInsertSteps = DAL.GetHalfList(Helper.PatientInfo.id);
                // Each insert step gets an equal integer share of 100; with 4 steps each share is
                // 25, and 0 steps gives 100.
                int percentPerStep = AllInsertSteps.Count == 0 ? 100 : 100 / AllInsertSteps.Count;
                foreach (InsertStepInfo insertStep in AllInsertSteps)
                {
                    double startPercent = ProgressPercent;
                    string insertDir = string.Concat(DentureViewerVM.CurrentPatientDataPath, "\\insert", insertStep.step_insert);
                    string insertZip = string.Concat(DentureViewerVM.CurrentPatientDataPath, "\\insert", insertStep.step_insert, ".zip");
                    // A step whose zip is already on disk is not downloaded or unzipped again,
                    // only counted in the progress.
                    if (!File.Exists(insertZip))
                    {
                        // path holds comma-separated URLs; fewer than two skips the step with no
                        // progress, and only the first URL is downloaded.
                        string[] urls = StringExtensions.Split(insertStep.path, ",");
                        if (urls.Length < 2)
                        {
                            continue;
                        }
                        DAL.client = new WebClient();
                        System.Threading.Tasks.Task insertTask = DAL.client.DownloadFileTaskAsync(urls[0], insertZip);
                        DAL.client.DownloadProgressChanged += (s, progressArgs) =>
                        {
                            // Download percent p adds p/100000 of the share: with share 25, a full
                            // download adds 0.025 to the start value.
                            this.ProgressPercent = startPercent + progressArgs.ProgressPercentage / 100000d * percentPerStep;
                        };
                        insertTask.Wait();
                        UnZipFloClass.unZipFile(insertZip, insertDir);
                    }
                    // Once a step ends, progress is its start plus share/1000, 0.025 for a share
                    // of 25, whether it was downloaded or not.
                    ProgressPercent = startPercent + percentPerStep / 1000d;
                }
            }
            else
            {
                AllInsertSteps.Clear();
            }
            // Progress is set to 0.35 after this stage whatever the number of insert steps.
            ProgressPercent = 0.35;

            #endregion

            #region 方案切换

            int currentIndex = 0;
            // An explicit step sets the global step id, number and stage, and checks only that
            // step in both lists; otherwise the confirmed step is used.
            if (stepInfo != null)
            {
                Helper.StepID = stepInfo.step_id;
                Helper.StepNum = stepInfo.ver_num;
                Helper.Cur_Stage = stepInfo.cur_stage;
                foreach (StepInfo solution in PatientSolutionsList)
                {
                    solution.IsChecked = solution.step_id == stepInfo.step_id;
                }
                foreach (StepInfo feedback in FeedBackSolutionsList)
                {
                    feedback.IsChecked = feedback.step_id == stepInfo.step_id;
                }
                NewStepFileName = string.Concat(DentureViewerVM.CurrentPatientDataPath, "\\step_", stepInfo.step_id, ".ifeb");
                GingivaFileName = string.Concat(DentureViewerVM.CurrentPatientDataPath, "\\gingiva", stepInfo.step_id, ".zip");
                // IndexOf the null that SingleOrDefault returns gives -1 when the step is only a
                // feedback and not a solution.
                currentIndex = PatientSolutionsList.IndexOf(PatientSolutionsList.Where(t => t.step_id == stepInfo.step_id).SingleOrDefault());
            }
            else
            {
                // Without an explicit step, currentIndex stays 0 and the confirmed step stands in
                // for stepInfo below.
                Helper.StepID = confirmedStep.step_id;
                Helper.StepNum = confirmedStep.ver_num;
                Helper.Cur_Stage = confirmedStep.cur_stage;
                confirmedStep.IsChecked = true;
                stepInfo = confirmedStep;
                NewStepFileName = string.Concat(DentureViewerVM.CurrentPatientDataPath, "\\step_", confirmedStep.step_id, ".ifeb");
                GingivaFileName = string.Concat(DentureViewerVM.CurrentPatientDataPath, "\\gingiva", confirmedStep.step_id, ".zip");
            }

            // Insert steps are kept only for a step at or before the confirmed one in the list.
            // Confirmed at index 1 and opened at 3 clears them; a feedback step at -1 keeps them.
            // No confirmed step clears them.
            int confirmedIndex = -1;
            List<StepInfo> confirmedSteps = PatientSolutionsList.Where(t => t.confirm_flag == 1).ToList();
            if (confirmedSteps == null || confirmedSteps.Count == 0)
            {
                AllInsertSteps.Clear();
            }
            else
            {
                confirmedIndex = PatientSolutionsList.IndexOf(confirmedSteps[0]);
                if (currentIndex > confirmedIndex)
                {
                    AllInsertSteps.Clear();
                }
            }

            try
            {
                // The step file is always downloaded again; the old copy is deleted first.
                if (File.Exists(NewStepFileName))
                {
                    File.Delete(NewStepFileName);
                }
                DAL.DownloadFile(stepInfo.path, NewStepFileName);
                // Gingiva is fetched only when the step has gum_path; the old zip and every entry
                // in GingivaPartDataPath are deleted first, so no parts of a previous step remain.
                if (!string.IsNullOrEmpty(stepInfo.gum_path))
                {
                    if (File.Exists(GingivaFileName))
                    {
                        File.Delete(GingivaFileName);
                    }
                    if (Directory.Exists(DentureViewerVM.GingivaPartDataPath))
                    {
                        var needDeleteFiles = Directory.GetFileSystemEntries(DentureViewerVM.GingivaPartDataPath);
                        for (int i = 0; i < needDeleteFiles.Length; i++)
                        {
                            File.Delete(needDeleteFiles[i]);
                        }
                    }
                    DAL.DownloadFile(stepInfo.gum_path, GingivaFileName);
                    UnZipFloClass.unZipFile(GingivaFileName, DentureViewerVM.GingivaPartDataPath);
                }
                // Runs whether or not gingiva was downloaded, so GingivaFileName always ends up as
                // the path named gingiva under GingivaPartDataPath.
                GingivaFileName = DentureViewerVM.GingivaPartDataPath + "\\gingiva";
            }
            catch (Exception ex)
            {
                Helper.Log(ex.StackTrace == null ? "output is null" : ex.StackTrace.ToString(), ex.Message);
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }

            // The downloaded step file supplies the plan's steps and replaces any read from the
            // model file.
            List<StepBase> soulotionSteps = XmlRead.GetSolutionSteps(NewStepFileName);
            plan.Steps = new ObservableCollection<StepBase>(soulotionSteps);
            ProgressPercent = 0.4;

            #endregion

            #region 加载附件数据

            // Attachment tables are loaded only when the server returns code 0 with data holding a
            // non-empty "url".
            Result attachmentInfo = DAL.GetAttachmentDownLoadInfo(Helper.PatientInfo.id, Helper.StepID);
            if (attachmentInfo != null && attachmentInfo.data != null && attachmentInfo.code == 0)
            {
                // The data is parsed as JSON and its "url" field read as text.
                string attachmentUrl = JObject.Parse(attachmentInfo.data.ToString())["url"].ToString();
                if (!string.IsNullOrEmpty(attachmentUrl))
                {
                    string attachmentTablesPath = DentureViewerVM.CurrentPatientDataPath + "\\ToothAttachTables.xml";
                    if (File.Exists(attachmentTablesPath))
                    {
                        File.Delete(attachmentTablesPath);
                    }
                    DAL.DownloadFile(attachmentUrl, attachmentTablesPath);
                    DentureViewerVM.AttachmentTables = XmlRead.GetToothAttachtTables(attachmentTablesPath);
                }
            }

            #endregion

            // The plan is returned through e.Result; RunWorkerCompleted casts it back to
            // DentalPlan.
            e.Result = plan;
        }

        /// <summary>
        /// Maps model download percent p to 0.05 + p × 0.0005: 0 gives 0.05, 50 gives 0.075, and
        /// 100 gives 0.1.
        /// </summary>
        private void DownloadClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgressPercent = 0.05 + e.ProgressPercentage * 0.0005;
        }

        /// <summary>
        /// Raised by the work area when its plan changes; the bars re-read Plan, but the Plan
        /// property of this view model is not updated.
        /// </summary>
        void _workAreaVM_PlanChanged(object sender, PlanChangedEventArgs e)
        {
            if (TitleBarVM != null)
            {
                TitleBarVM.NotifyPropertyChanged("Plan");
            }
            if (ToolBarVM != null)
            {
                ToolBarVM.NotifyPropertyChanged("Plan");
            }
            if (PlayBarVM != null)
            {
                PlayBarVM.NotifyPropertyChanged("Plan");
            }
            if (StatusBarVM != null)
            {
                StatusBarVM.NotifyPropertyChanged("Plan");
            }
        }

        /// <summary>
        /// Refreshes the composite editor's UI and applies the work area's current gallery mode;
        /// any failure is logged and thrown again.
        /// </summary>
        private void WorkAreaVM_GalleryViewModeChanged(object sender, EventArgs e)
        {
            try
            {
                DentureCompositeEditorVM.NotifycationUI();
                DentureCompositeEditorVM.RefreshViewMode(WorkAreaVM.GalleryViewMode);
            }
            catch (WebException ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
        }
        #endregion

        #region Load Method

        /// <summary>
        /// 获得当前方案目录下匹配的文件
        /// </summary>
        /// <param name="path">目录</param>
        /// <param name="index">数值</param>
        private Dictionary<string, string> GetDirectiory(string path, string index)
        {
            // Lists the files in the folder of the current FileName, not the folder passed in
            // path.
            string[] allFiles = Directory.GetFiles(Path.GetDirectoryName(_FileName));
            Dictionary<string, string> fileNames = new Dictionary<string, string>();
            // Greedy first group: on a full path the match ends at the last underscore followed by
            // digits, with group 2 the underscore and group 3 the digits.
            Regex regex = new Regex(@"(.+)(_)(\d+)");
            for (int i = 0; i < allFiles.Length; i++)
            {
                Match match = regex.Match(allFiles[i]);
                // A file is kept only when its captured group 2 equals index.
                if (match.Success && match.Groups[2].ToString().Equals(index))
                {
                    // Keyed by the digits; a later file with the same digits replaces the earlier
                    // one.
                    fileNames[match.Groups[3].ToString()] = allFiles[i];
                }
            }
            return fileNames;
        }

        /// <summary>
        /// 通过 EyeShot Stl阅读器加载Stl文件
        /// </summary>
        /// <param name="path">文件路径</param>
        private Mesh LoadStLData(string path)
        {
            // Reads one STL file through Eyeshot with smooth mesh nature, unlocked with the
            // application's license.
            ReadSTL readstl = new ReadSTL(path, Mesh.natureType.Smooth);

            readstl.Unlock(Helper.Licensed);

            readstl.DoWork();

            // A failed read throws an exception whose message is LOAD_MODEL_FAILURE, and the plan
            // load ends through e.Error.
            if (!readstl.Result)
            {
                throw new Exception("LOAD_MODEL_FAILURE");
            }

            // Only the first entity of the file is used, taken as a Mesh.
            Mesh surface = readstl.Entities[0] as Mesh;

            // Vertices the dictionary treats as equal are merged, each new one getting the next
            // index in the order first seen.
            Dictionary<Point3D, int> dict = new Dictionary<Point3D, int>();
            for (int j = 0; j < surface.Vertices.Length; j++)
            {
                if (!dict.ContainsKey(surface.Vertices[j]))
                {
                    dict.Add(surface.Vertices[j], dict.Count);
                }
            }
            Point3D[] points = new Point3D[dict.Count];
            foreach (Point3D key in dict.Keys)
            {
                points[dict[key]] = new Point3D(key.X, key.Y, key.Z);
            }
            // For example, two triangles sharing an edge stored as 6 vertices become 4 points, and
            // each corner is looked up by its point.
            SmoothTriangle[] polygons = new SmoothTriangle[surface.Triangles.Length];
            // When no vertices merged, the indices already match the new point array and are
            // copied directly.
            if (dict.Count == surface.Vertices.Length)
            {
                for (int j = 0; j < surface.Triangles.Length; j++)
                {
                    polygons[j] = new SmoothTriangle(surface.Triangles[j].V1, surface.Triangles[j].V2, surface.Triangles[j].V3);
                }
            }
            else
            {
                for (int j = 0; j < surface.Triangles.Length; j++)
                {
                    polygons[j] = new SmoothTriangle(dict[surface.Vertices[surface.Triangles[j].V1]],
                        dict[surface.Vertices[surface.Triangles[j].V2]],
                        dict[surface.Vertices[surface.Triangles[j].V3]]);
                }
            }
            // A new mesh is built from the merged points and remapped triangles, and its normals
            // are recomputed.
            Mesh result = new Mesh(points, polygons);
            result.UpdateNormals();
            return result;
        }

        /// <summary>
        /// Reads an OBJ file through Eyeshot the same way and returns its first entity as a Mesh,
        /// without merging vertices; a failed read throws LOAD_MODEL_FAILURE.
        /// </summary>
        private Mesh LoadObjData(string path)
        {
            ReadOBJ _loadOBJ = null;
            _loadOBJ = new ReadOBJ(path);
            _loadOBJ.Unlock(Helper.Licensed);
            _loadOBJ.DoWork();
            if (_loadOBJ.Result)
            {
                return _loadOBJ.Entities[0] as Mesh;
            }
            else
            {
                throw new Exception("LOAD_MODEL_FAILURE");
            }
        }

        #endregion
    }
}
