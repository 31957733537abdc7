/*
 * Drives the play bar: it steps the denture viewer through the plan on a timer, builds the stage
 * strips, places the two slider thumbs and toggles the step table, staging and comments panels. It
 * stores no step number itself. CurrentStepIndex and CurrentSuperStepIndex read and write the
 * denture viewer's StepIndex and SuperStepIndex, clamped to 0..MaximumStepIndex, reached through
 * MainWindowVM and then WorkAreaVM. Controls are looked up each time through
 * Helper.GetMainWindow().playBar, so methods that need them return quietly when the window or bar
 * is absent. Stage controls push index changes in through their events, while RefreshStage and
 * RefreshThumbs push the current step back out to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.View;
using cyleLio.View.DialogViews;
using Rs = cyleLio.Properties.Rs;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 播放条视图模型：步骤播放、阶段条、步骤表与阶段表的开关
    /// </summary>
    public class PlayBarViewModel : ViewModelBase
    {
        #region 字段

        private MainWindowViewModel _mainWindowVM;
        private bool _isPlaying;
        private bool _isAddStep;
        private bool _isApprove;
        private bool _isCommentsOn;
        private bool _isOpenStepOn;
        private bool _isOpenStagOn;
        private Visibility _playBarVisible = Visibility.Visible;
        /// <summary>
        /// The drag flags are set on mouse down and cleared by ThumbMouseUp. When both are set,
        /// ThumbMouseMove drives the super thumb.
        /// </summary>
        private bool _isThumbDragging;
        private bool _isThumbSuperDragging;
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread that created it, so the handler
        /// can touch bound properties and controls directly.
        /// </summary>
        private readonly DispatcherTimer _playTimer;

        /// <summary>
        /// 播放时两步之间的间隔
        /// </summary>
        public static TimeSpan PlayInterval = TimeSpan.FromMilliseconds(600);

        #endregion

        public PlayBarViewModel()
        {
            _playTimer = new DispatcherTimer { Interval = PlayInterval };
            _playTimer.Tick += PlayTimer_Tick;
        }

        #region 属性

        public MainWindowViewModel MainWindowVM
        {
            get { return _mainWindowVM; }
            set
            {
                if (_mainWindowVM != value)
                {
                    _mainWindowVM = value;
                    OnPropertyChanged("MainWindowVM");
                    // WorkAreaVM, DentureViewerVM and Plan are all derived from MainWindowVM, so
                    // they are announced together with it.
                    OnPropertyChanged("WorkAreaVM");
                    OnPropertyChanged("DentureViewerVM");
                    OnPropertyChanged("Plan");
                }
            }
        }

        public WorkAreaViewModel WorkAreaVM
        {
            get { return (MainWindowVM != null) ? MainWindowVM.WorkAreaVM : null; }
        }

        public DentureViewerViewModel DentureViewerVM
        {
            get { return (WorkAreaVM != null) ? WorkAreaVM.DentureViewerVM : null; }
        }

        public DentalPlan Plan
        {
            get { return (WorkAreaVM != null) ? WorkAreaVM.Plan : null; }
        }

        /// <summary>
        /// 当前步骤（即义齿浏览器的步骤）
        /// </summary>
        public int CurrentStepIndex
        {
            get { return DentureViewerVM != null ? DentureViewerVM.StepIndex : 0; }
            set
            {
                // With no viewer or plan, setting the step does nothing.
                if (DentureViewerVM == null || Plan == null)
                    return;
                // Clamped to the plan's range. For example, with 10 steps the maximum is 9, so 12
                // becomes 9 and -1 becomes 0.
                int index = Math.Max(0, Math.Min(value, MaximumStepIndex));
                if (DentureViewerVM.StepIndex != index)
                {
                    DentureViewerVM.StepIndex = index;
                    OnPropertyChanged("CurrentStepIndex");
                }
            }
        }

        /// <summary>
        /// 当前叠加步骤
        /// </summary>
        public int CurrentSuperStepIndex
        {
            get { return DentureViewerVM != null ? DentureViewerVM.SuperStepIndex : 0; }
            set
            {
                if (DentureViewerVM == null || Plan == null)
                    return;
                int index = Math.Max(0, Math.Min(value, MaximumStepIndex));
                if (DentureViewerVM.SuperStepIndex != index)
                {
                    DentureViewerVM.SuperStepIndex = index;
                    OnPropertyChanged("CurrentSuperStepIndex");
                }
                // Runs even when the value didn't change, so the thumbs are repositioned on every
                // set.
                RefreshThumbs();
            }
        }

        /// <summary>
        /// 最后一步的序号
        /// </summary>
        public int MaximumStepIndex
        {
            // An empty or missing step list gives 0 rather than -1.
            get { return (Plan == null || Plan.Steps == null) ? 0 : Math.Max(0, Plan.Steps.Count - 1); }
        }

        public bool IsPlaying
        {
            get { return _isPlaying; }
            private set
            {
                if (_isPlaying != value)
                {
                    _isPlaying = value;
                    OnPropertyChanged("IsPlaying");
                }
            }
        }

        /// <summary>
        /// 插入步骤模式
        /// </summary>
        public bool IsAddStep
        {
            get { return _isAddStep; }
            set
            {
                if (_isAddStep != value)
                {
                    _isAddStep = value;
                    OnPropertyChanged("IsAddStep");
                }
            }
        }

        /// <summary>
        /// 审批状态
        /// </summary>
        public bool IsApprove
        {
            get { return _isApprove; }
            set
            {
                if (_isApprove != value)
                {
                    _isApprove = value;
                    OnPropertyChanged("IsApprove");
                }
            }
        }

        /// <summary>
        /// 评论面板，开关经义齿浏览器的 IsCommentsOn 完成
        /// </summary>
        public bool IsCommentsOn
        {
            get { return _isCommentsOn; }
            set
            {
                if (_isCommentsOn != value)
                {
                    _isCommentsOn = value;
                    // The value is forwarded only when it differs from the viewer's, so a value
                    // the viewer pushes back is not set again.
                    if (DentureViewerVM != null && DentureViewerVM.IsCommentsOn != value)
                        DentureViewerVM.IsCommentsOn = value;
                    OnPropertyChanged("IsCommentsOn");
                }
            }
        }

        /// <summary>
        /// 步骤表
        /// </summary>
        public bool IsOpenStepOn
        {
            get { return _isOpenStepOn; }
            set
            {
                if (_isOpenStepOn != value)
                {
                    _isOpenStepOn = value;
                    var mainWindow = Helper.GetMainWindow();
                    if (mainWindow != null && mainWindow.playBar != null)
                    {
                        // 步骤表（牙齿数据表）第一次打开时放进播放条的步骤表格子
                        if (value && mainWindow.playBar.grid_steptable.Children.Count == 0)
                            mainWindow.playBar.grid_steptable.Children.Add(new ToothDataTable { VM = MainWindowVM });
                        // Keeps the toggle button in line when the value is set from code rather
                        // than by a click.
                        mainWindow.playBar.btnOpenStep.IsChecked = value;
                    }
                    OnPropertyChanged("IsOpenStepOn");
                }
            }
        }

        /// <summary>
        /// 阶段表，开关经义齿浏览器的 IsStagingOn 完成
        /// </summary>
        public bool IsOpenStagOn
        {
            get { return _isOpenStagOn; }
            set
            {
                if (_isOpenStagOn != value)
                {
                    _isOpenStagOn = value;
                    // Forwarded only when different, as with IsCommentsOn.
                    if (DentureViewerVM != null && DentureViewerVM.IsStagingOn != value)
                        DentureViewerVM.IsStagingOn = value;
                    var mainWindow = Helper.GetMainWindow();
                    if (mainWindow != null && mainWindow.playBar != null)
                        mainWindow.playBar.btnOpenStag.IsChecked = value;
                    OnPropertyChanged("IsOpenStagOn");
                }
            }
        }

        public Visibility PlayBarVisible
        {
            get { return _playBarVisible; }
            set
            {
                if (_playBarVisible != value)
                {
                    _playBarVisible = value;
                    OnPropertyChanged("PlayBarVisible");
                }
            }
        }

        /// <summary>
        /// 保存修改对话框的结果（UpdateStepDialog 之后读）
        /// </summary>
        public DialogBoxResult EditResult { get; private set; }

        public bool IsMeasureOn
        {
            get { return DentureViewerVM != null && DentureViewerVM.IsMeasureOn; }
        }

        public bool IsDiagnosticsOn
        {
            get { return DentureViewerVM != null && DentureViewerVM.IsDiagnosticsOn; }
        }

        #endregion

        /// <summary>
        /// 外部调用OnPropertyChanged
        /// </summary>
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        #region 播放

        public void PlayOrPause()
        {
            RefreshPlayOrPause(!IsPlaying);
        }

        /// <summary>
        /// 开始或停止播放；从最后一步开始播放时先回到第一步
        /// </summary>
        public void RefreshPlayOrPause(bool play)
        {
            // Playing needs at least two steps; otherwise this call acts as a stop. Starting from
            // the last step rewinds to step 0 first.
            if (play && Plan != null && Plan.Steps != null && Plan.Steps.Count > 1)
            {
                if (CurrentStepIndex >= MaximumStepIndex)
                    CurrentStepIndex = 0;
                IsPlaying = true;
                _playTimer.Interval = PlayInterval;
                _playTimer.Start();
            }
            else
            {
                _playTimer.Stop();
                IsPlaying = false;
            }
            // The button's checked state follows IsPlaying, including when a play request was
            // refused.
            var mainWindow = Helper.GetMainWindow();
            if (mainWindow != null && mainWindow.playBar != null)
                mainWindow.playBar.tbtnPlayOrPause.IsChecked = IsPlaying;
        }

        private void PlayTimer_Tick(object sender, EventArgs e)
        {
            // If the step is already at the end when the timer fires, for example after a manual
            // jump, playback stops without moving.
            if (CurrentStepIndex >= MaximumStepIndex)
            {
                RefreshPlayOrPause(false);
                return;
            }
            // The increment goes through the clamped setter, and playback stops as soon as the
            // last step is shown. For example, with a maximum of 3 and the step at 2, one tick
            // moves to 3 and stops.
            CurrentStepIndex++;
            if (CurrentStepIndex >= MaximumStepIndex)
                RefreshPlayOrPause(false);
            // 计时器换步不经输入，首/上/下/末按钮的可用状态要另行刷新
            CommandManager.InvalidateRequerySuggested();
        }

        public void GotoFirst()
        {
            CurrentStepIndex = 0;
        }

        public void GotoNext()
        {
            // At the last step the setter's clamp keeps the index where it is.
            CurrentStepIndex++;
        }

        public void GotoLast()
        {
            CurrentStepIndex = MaximumStepIndex;
        }

        #endregion

        #region 阶段条

        private IEnumerable<Stage> Stages
        {
            get
            {
                var mainWindow = Helper.GetMainWindow();
                if (mainWindow == null || mainWindow.playBar == null)
                    return Enumerable.Empty<Stage>();
                // Stages are read live from the bar's panel, and only its Stage children count.
                return mainWindow.playBar.sp.Children.OfType<Stage>();
            }
        }

        /// <summary>
        /// 按计划建阶段条：普通步骤一段，医生修改的最后一步一段
        /// </summary>
        public void CreateStage()
        {
            var mainWindow = Helper.GetMainWindow();
            if (mainWindow == null || mainWindow.playBar == null || Plan == null || Plan.Steps == null)
                return;
            StackPanel sp = mainWindow.playBar.sp;
            // Handlers are detached before clearing, so discarded stages can no longer push steps
            // into this view model.
            foreach (var old in sp.Children.OfType<Stage>())
            {
                old.StepIndexValueChangedHandle -= Stage_StepIndexValueChanged;
                old.SuperStepIndexValueChangedHandle -= Stage_SuperStepIndexValueChanged;
            }
            sp.Children.Clear();

            // MainWindowVM is non-null here because the Plan check above passed only through it.
            int insertCount = MainWindowVM.AllInsertSteps == null ? 0 : MainWindowVM.AllInsertSteps.Count;
            int last = MaximumStepIndex;
            // The doctor's final step gets its own stage only when the plan has at least two
            // steps. For example, with last = 9: stage 1 spans 0..8 and stage 2 spans 9..9;
            // without a doctor step, stage 1 spans 0..9.
            bool hasDoctorStep = Plan.DoctorFinalStep != null && last > 0;
            var stage = NewStage(1, 0, hasDoctorStep ? last - 1 : last, false, insertCount);
            sp.Children.Add(stage);
            if (hasDoctorStep)
                sp.Children.Add(NewStage(2, last, last, true, 0));
            RefreshStage();
        }

        private Stage NewStage(int id, int min, int max, bool isDoctorKey, int insertCount)
        {
            var stage = new Stage();
            stage.VM = DentureViewerVM;
            stage.ID = id;
            // 标题在 Min/Max 改变时按 IsDoctorKey 生成，所以先设 IsDoctorKey
            stage.IsDoctorKey = isDoctorKey;
            stage.MinValue = min;
            stage.MaxValue = max;
            stage.IsInsertKey = insertCount > 0;
            stage.InsertStepCount = insertCount;
            stage.StepIndexValueChangedHandle += Stage_StepIndexValueChanged;
            stage.SuperStepIndexValueChangedHandle += Stage_SuperStepIndexValueChanged;
            return stage;
        }

        private void Stage_StepIndexValueChanged(int value)
        {
            CurrentStepIndex = value;
        }

        private void Stage_SuperStepIndexValueChanged(int value)
        {
            CurrentSuperStepIndex = value;
        }

        /// <summary>
        /// 阶段条的当前值跟随当前步骤
        /// </summary>
        public void RefreshStage()
        {
            foreach (var stage in Stages)
            {
                // Reassigning VM keeps each stage bound to whichever viewer is current.
                stage.VM = DentureViewerVM;
                int index = CurrentStepIndex;
                // A stage takes the index only if it falls within its range; other stages keep
                // their previous CurrentValue.
                if (index >= stage.MinValue && index <= stage.MaxValue)
                    stage.CurrentValue = index;
            }
            RefreshThumbs();
        }

        /// <summary>
        /// 滑块放到当前步骤（与叠加步骤）在条上的位置，与 ThumbMouseMove 的换算相同
        /// </summary>
        public void RefreshThumbs()
        {
            var mainWindow = Helper.GetMainWindow();
            if (mainWindow == null || mainWindow.playBar == null)
                return;
            PlayBar playBar = mainWindow.playBar;
            playBar.btnThumb.Margin = new Thickness(ThumbLeft(CurrentStepIndex, playBar), 0, 0, 0);
            playBar.btnThumbSuper.Margin = new Thickness(ThumbLeft(CurrentSuperStepIndex, playBar), 0, 0, 0);
        }

        /// <summary>
        /// 步骤在条上的 x（第 index 步占宽度的 index / 最后一步），滑块中心对准它，不出条
        /// </summary>
        private double ThumbLeft(int index, PlayBar playBar)
        {
            double width = playBar.main_grid.ActualWidth;
            // The position is x = index / max × width. For example, with width 900, max 9 and
            // index 3, x = 300; a 20-wide thumb then gets a margin of 290. Clamping keeps the
            // thumb on the bar, so index 0 gives -10, which becomes 0. Both thumbs use btnThumb's
            // width.
            double x = MaximumStepIndex > 0 ? (double)index / MaximumStepIndex * width : 0;
            return Math.Max(0, Math.Min(x - playBar.btnThumb.Width / 2, width - playBar.btnThumb.Width));
        }

        /// <summary>
        /// 计划载入后刷新播放条
        /// </summary>
        public void RefreshData()
        {
            // Playback is stopped and the panels closed before the bindings and stages are
            // refreshed for the new plan.
            RefreshPlayOrPause(false);
            IsOpenStepOn = false;
            IsOpenStagOn = false;
            IsCommentsOn = false;
            OnPropertyChanged("Plan");
            OnPropertyChanged("DentureViewerVM");
            OnPropertyChanged("MaximumStepIndex");
            OnPropertyChanged("CurrentStepIndex");
            OnPropertyChanged("CurrentSuperStepIndex");
            RefreshStage();
            CommandManager.InvalidateRequerySuggested();
        }

        public void SetDoctorStageBackground()
        {
            foreach (var stage in Stages.Where(s => s.IsDoctorKey))
                stage.SetBackground(stage.NormalBackground);
        }

        public void DeleteStageDoubleClickEvent()
        {
            foreach (var stage in Stages)
                stage.DelDoubleClickEvent();
        }

        /// <summary>
        /// 保存医生修改中的步骤
        /// </summary>
        public void SaveEditStep()
        {
            // Prefers the doctor's stage and otherwise uses the last stage, saving at its
            // MaxValue, the stage's final step.
            var stage = Stages.FirstOrDefault(s => s.IsDoctorKey) ?? Stages.LastOrDefault();
            if (stage != null)
                stage.SaveStep(stage.MaxValue);
        }

        /// <summary>
        /// 审批前保存医生修改中的步骤
        /// </summary>
        public void SaveEditDataByApprove()
        {
            var stage = Stages.FirstOrDefault(s => s.IsDoctorKey) ?? Stages.LastOrDefault();
            if (stage != null)
                stage.SaveStepByApprove();
        }

        /// <summary>
        /// 询问是否保存修改，结果在 EditResult
        /// </summary>
        public void UpdateStepDialog()
        {
            // Reset to Cancel, so the result stays Cancel if the dialog closes without a button
            // click. ShowDialog is modal, so EditResult is final when this method returns.
            EditResult = DialogBoxResult.Cancel;
            var dialog = new OptionDialog();
            dialog.Message = Rs.GetStringValue("TitleSave_the_current_plan");
            dialog.Owner = Helper.GetMainWindow();
            dialog.ButtonClickHandle += delegate (DialogBoxResult result)
            {
                EditResult = result;
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// 叠加对比打开时显示第二个滑块
        /// </summary>
        public void ToggleThumbSuper(bool on)
        {
            var mainWindow = Helper.GetMainWindow();
            if (mainWindow != null && mainWindow.playBar != null)
                mainWindow.playBar.btnThumbSuper.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
            foreach (var stage in Stages)
                stage.ThumbSuperVisible = on;
            // When turned on, the super step starts at the current step, and the setter also
            // repositions both thumbs.
            if (on)
                CurrentSuperStepIndex = CurrentStepIndex;
        }

        public void CloseDiagnostics()
        {
            if (DentureViewerVM != null && DentureViewerVM.IsDiagnosticsOn)
                DentureViewerVM.IsDiagnosticsOn = false;
            RefreshDiagnosticsStatus();
        }

        public void RefreshMeasureStatus()
        {
            OnPropertyChanged("IsMeasureOn");
        }

        public void RefreshDiagnosticsStatus()
        {
            OnPropertyChanged("IsDiagnosticsOn");
        }

        #endregion

        #region 滑块拖动

        public void ThumbMouseDown()
        {
            // Pressing a thumb stops playback, so the timer doesn't move the step during the drag.
            RefreshPlayOrPause(false);
            _isThumbDragging = true;
        }

        public void ThumbSuperMouseDown()
        {
            RefreshPlayOrPause(false);
            _isThumbSuperDragging = true;
        }

        /// <summary>
        /// 拖动滑块时按鼠标在条上的位置换算步骤
        /// </summary>
        public void ThumbMouseMove(MouseEventArgs e)
        {
            if (!_isThumbDragging && !_isThumbSuperDragging)
                return;
            // A move with the button already released ends the drag, which covers a mouse-up that
            // was never received.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                ThumbMouseUp();
                return;
            }
            var mainWindow = Helper.GetMainWindow();
            if (mainWindow == null || mainWindow.playBar == null)
                return;
            FrameworkElement bar = mainWindow.playBar.main_grid;
            if (bar.ActualWidth <= 0)
                return;
            double x = e.GetPosition(bar).X;
            // This is the inverse of ThumbLeft without the half-thumb offset. For example, width
            // 900, max 9 and x 310 give 3.1, which rounds to 3. Math.Round rounds halves to even,
            // so 4.5 gives 4, and the setter clamps positions beyond the bar.
            int index = (int)Math.Round(x / bar.ActualWidth * MaximumStepIndex);
            if (_isThumbSuperDragging)
                CurrentSuperStepIndex = index;
            else
                CurrentStepIndex = index;
        }

        public void ThumbMouseUp()
        {
            _isThumbDragging = false;
            _isThumbSuperDragging = false;
        }

        #endregion
    }
}
