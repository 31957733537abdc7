/*
 * A WPF user control that shows one stage of a plan's step timeline. Collapsed, it shows a range
 * title; expanded, it shows a slider over the stage's steps; it also controls entry into and exit
 * from 3D edit mode. Most control flows through dependency property callbacks. Setting
 * CurrentValue or CurrentSuperValue recomputes the displayed text value and thumb visibility and
 * raises StepIndexValueChangedHandle or SuperStepIndexValueChangedHandle, and setting the text
 * properties maps back by adding InsertStepCount. Before a step change or a collapse can end edit
 * mode, SaveStep uses the play bar dialog to keep, discard or cancel pending edits. State is
 * shared with the view model graph under VM, including the static
 * DentureEditorViewModel.TreatInfos snapshot taken when editing starts.
 */
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.ViewModel;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace cyleLio.View
{
    public partial class Stage : UserControl
    {
        /// <summary>
        /// Most handlers below reach through VM.WorkAreaVM directly, so VM must be set before any
        /// of them runs; SuperValueChange is the only method here that tests VM for null.
        /// </summary>
        public static readonly DependencyProperty VMProperty = DependencyProperty.Register("VM", typeof(DentureViewerViewModel), typeof(Stage), new PropertyMetadata(null));

        /// <summary>
        /// 此Stage数据Model
        /// </summary>
        public DentureViewerViewModel VM
        {
            get { return (DentureViewerViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        /// <summary>
        /// ID is passed to ExpandChangedHandle so listeners know which stage expanded or collapsed,
        /// and ID 1 changes the step count used by SingleWidth.
        /// </summary>
        public static readonly DependencyProperty IDProperty = DependencyProperty.Register("ID", typeof(int), typeof(Stage), new PropertyMetadata(null));
        /// <summary>
        /// 当前Stage ID
        /// </summary>
        public int ID
        {
            get { return (int)GetValue(IDProperty); }
            set { SetValue(IDProperty, value); }
        }


        /// <summary>
        /// Like ControlWidth and Faciend, a change here reruns SetSliderWidth.
        /// </summary>
        public static readonly DependencyProperty CurrentMinWidthProperty = DependencyProperty.Register("CurrentMinWidth", typeof(double), typeof(Stage), new PropertyMetadata(WidthChanged));
        public double CurrentMinWidth
        {
            get { return (double)GetValue(CurrentMinWidthProperty); }
            set { SetValue(CurrentMinWidthProperty, value); }
        }

        public static readonly DependencyProperty StageTitleProperty = DependencyProperty.Register("StageTitle", typeof(string), typeof(Stage), new PropertyMetadata(null));
        public string StageTitle
        {
            get { return (string)GetValue(StageTitleProperty); }
            set { SetValue(StageTitleProperty, value); }
        }

        /// <summary>
        /// FullTitle is rebuilt by ChangeTitle from StageTitle, MinValue and MaxValue, so it
        /// follows any change to the range.
        /// </summary>
        public static readonly DependencyProperty FullTitleProperty = DependencyProperty.Register("FullTitle", typeof(string), typeof(Stage), new PropertyMetadata(null));
        public string FullTitle
        {
            get { return (string)GetValue(FullTitleProperty); }
            set { SetValue(FullTitleProperty, value); }
        }

        public static readonly DependencyProperty IsExpandProperty = DependencyProperty.Register("IsExpand", typeof(bool), typeof(Stage), new PropertyMetadata(false, IsExpandChanged));
        /// <summary>
        /// 是否展开，展开和折叠之间的区别是如果不展开，那么Min到Max的控件就不会显示
        /// </summary>
        public bool IsExpand
        {
            get { return (bool)GetValue(IsExpandProperty); }
            set { SetValue(IsExpandProperty, value); }
        }

        /// <summary>
        /// The visible grids are swapped first, then both thumbs are recomputed, because
        /// ThumbVisible and ThumbSuperVisible both require IsExpand; ValueChange and
        /// SuperValueChange also re-raise the step events with the current values.
        /// </summary>
        public static void IsExpandChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var stage = d as Stage;
            //修改展开状态
            stage.step_Stage_show();
            stage.ValueChange();
            //更新叠加状态
            stage.SuperValueChange();
        }


        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(int), typeof(Stage), new PropertyMetadata(MinValueChanged));
        /// <summary>
        /// 当Stage展开后，可以直接调整最小值
        /// </summary>
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Only the title is refreshed here; thumb visibility against the new range is recomputed
        /// on the next value or expand change.
        /// </summary>
        public static void MinValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as Stage).Stage_MinValueChanged();
        }

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(int), typeof(Stage), new PropertyMetadata(MaxValueChanged));
        /// <summary>
        /// 当Stage展开后，可以直接调整最大值
        /// </summary>
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public static void MaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as Stage).Stage_MaxValueChanged();
        }

        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register("CurrentValue", typeof(int), typeof(Stage), new PropertyMetadata(CurrentValueChanged));
        /// <summary>
        /// 修改或获取v1当前值
        /// </summary>
        public int CurrentValue
        {
            get { return (int)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        /// <summary>
        /// While 3D editing is on, moving off MaxValue on an expanded or doctor-key stage first
        /// goes through SaveStep, with MaxValue as the value to snap back to. Example: with
        /// MaxValue 12 and unsaved edits, dragging to 9 and choosing Cancel sets CurrentValue back
        /// to 12. That nested set re-enters this callback with NewValue equal to MaxValue and
        /// reaches ValueChange, so the early return skips only the second update.
        /// </summary>
        public static void CurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var stage = d as Stage;

            if (stage.VM.WorkAreaVM.DentureEditorVM.Is3DControlsOn && (int)args.NewValue != stage.MaxValue)
            {
                if (stage.IsExpand || stage.IsDoctorKey)
                {
                    if (!stage.SaveStep(stage.MaxValue))
                    {
                        stage.VM.WorkAreaVM.DentureEditorVM.Is3DControlsOn = false;
                        stage.ValueChange();
                    }
                    return;
                }
            }

            stage.ValueChange();
        }

        /// <summary>
        /// CurrentValueText is the step number within the stage: CurrentValue minus
        /// InsertStepCount. Example: CurrentValue 15 with InsertStepCount 3 shows 12.
        /// </summary>
        public static readonly DependencyProperty CurrentValueTextProperty = DependencyProperty.Register("CurrentValueText", typeof(int), typeof(Stage), new PropertyMetadata(CurrentValueTextChanged));
        /// <summary>
        /// 修改或获取v1当前值
        /// </summary>
        public int CurrentValueText
        {
            get { return (int)GetValue(CurrentValueTextProperty); }
            set { SetValue(CurrentValueTextProperty, value); }
        }

        /// <summary>
        /// ValueChange and TextValueChange set each other, but the round trip yields the value
        /// already held, so the property system raises no further change and the loop stops.
        /// </summary>
        public static void CurrentValueTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as Stage).TextValueChange();
        }

        /// <summary>
        /// The superimposed step uses the same InsertStepCount offset as CurrentValue and has its
        /// own thumb and event.
        /// </summary>
        public static readonly DependencyProperty CurrentSuperValueProperty = DependencyProperty.Register("CurrentSuperValue", typeof(int), typeof(Stage), new PropertyMetadata(CurrentSuperValueChanged));
        /// <summary>
        /// 叠加，修改或获取v5当前值
        /// </summary>
        public int CurrentSuperValue
        {
            get { return (int)GetValue(CurrentSuperValueProperty); }
            set { SetValue(CurrentSuperValueProperty, value); }
        }
        public static void CurrentSuperValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as Stage).SuperValueChange();
        }


        public static readonly DependencyProperty CurrentSuperValueTextProperty = DependencyProperty.Register("CurrentSuperValueText", typeof(int), typeof(Stage), new PropertyMetadata(CurrentSuperValueTextChanged));
        /// <summary>
        /// /// 修改或获取v5当前值
        /// </summary>
        public int CurrentSuperValueText
        {
            get { return (int)GetValue(CurrentSuperValueTextProperty); }
            set { SetValue(CurrentSuperValueTextProperty, value); }
        }
        public static void CurrentSuperValueTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as Stage).SuperTextValueChange();
        }


        public static readonly DependencyProperty ThumbVisibleProperty = DependencyProperty.Register("ThumbVisible", typeof(bool), typeof(Stage), new PropertyMetadata(false));
        /// <summary>
        /// 小齿轮是否可见
        /// </summary>
        public bool ThumbVisible
        {
            get { return (bool)GetValue(ThumbVisibleProperty); }
            set { SetValue(ThumbVisibleProperty, value); }
        }

        public static readonly DependencyProperty ThumbSuperVisibleProperty = DependencyProperty.Register("ThumbSuperVisible", typeof(bool), typeof(Stage), new PropertyMetadata(false));
        /// <summary>
        /// 叠加小齿轮是否可见
        /// </summary>
        public bool ThumbSuperVisible
        {
            get { return (bool)GetValue(ThumbSuperVisibleProperty); }
            set { SetValue(ThumbSuperVisibleProperty, value); }
        }

        public static readonly DependencyProperty EditStepProperty = DependencyProperty.Register("EditStep", typeof(bool), typeof(Stage), new PropertyMetadata(false));
        /// <summary>
        /// 编辑状态的Stage
        /// </summary>
        public bool EditStep
        {
            get { return (bool)GetValue(EditStepProperty); }
            set { SetValue(EditStepProperty, value); }
        }

        public static readonly DependencyProperty IsEditProperty = DependencyProperty.Register("IsEdit", typeof(bool), typeof(Stage), new PropertyMetadata(false));
        public bool IsEdit
        {
            get { return (bool)GetValue(IsEditProperty); }
            set { SetValue(IsEditProperty, value); }
        }



        public static readonly DependencyProperty DoctorCommentProperty = DependencyProperty.Register("DoctorComment", typeof(string), typeof(Stage), new PropertyMetadata(null));
        /// <summary>
        /// 医生注释
        /// </summary>
        public string DoctorComment
        {
            get { return (string)GetValue(DoctorCommentProperty); }
            set { SetValue(DoctorCommentProperty, value); }
        }


        public static readonly DependencyProperty SliderWidthProperty = DependencyProperty.Register("SliderWidth", typeof(double), typeof(Stage), new PropertyMetadata(null));
        /// <summary>
        /// 滑动块宽度
        /// </summary>
        public double SliderWidth
        {
            get { return (double)GetValue(SliderWidthProperty); }
            set { SetValue(SliderWidthProperty, value); }
        }


        /// <summary>
        /// ControlWidth is the whole width available to the control; SetSliderWidth subtracts fixed
        /// space from it.
        /// </summary>
        public static readonly DependencyProperty ControlWidthProperty = DependencyProperty.Register("ControlWidth", typeof(double), typeof(Stage), new PropertyMetadata(WidthChanged));

        public double ControlWidth
        {
            get { return (double)GetValue(ControlWidthProperty); }
            set { SetValue(ControlWidthProperty, value); }
        }

        /// <summary>
        /// Faciend multiplies NoExpandWidth in SetSliderWidth, so each unit takes 60 units of width
        /// from the slider.
        /// </summary>
        public static readonly DependencyProperty FaciendProperty = DependencyProperty.Register("Faciend", typeof(int), typeof(Stage), new PropertyMetadata(WidthChanged));

        public int Faciend
        {
            get { return (int)GetValue(FaciendProperty); }
            set { SetValue(FaciendProperty, value); }
        }

        /// <summary>
        /// This is use to calc Slider width.
        /// </summary>
        public static void WidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as Stage).SetSliderWidth();
        }


        public static readonly DependencyProperty StageBackgroundProperty = DependencyProperty.Register("StageBackground", typeof(SolidColorBrush), typeof(Stage), new PropertyMetadata(null));
        /// <summary>
        /// The background color of this Stage.
        /// </summary>
        public SolidColorBrush StageBackground
        {
            get { return (SolidColorBrush)GetValue(StageBackgroundProperty); }
            set { SetValue(StageBackgroundProperty, value); }
        }


        /// <summary>
        /// A doctor-key stage shows only MaxValue (or its title) as its title, ignores double-click
        /// expansion, and enters editing through Button_EditStep_Click.
        /// </summary>
        public static readonly DependencyProperty IsDoctorKeyProperty = DependencyProperty.Register("IsDoctorKey", typeof(bool), typeof(Stage), new PropertyMetadata(null));
        public bool IsDoctorKey
        {
            get { return (bool)GetValue(IsDoctorKeyProperty); }
            set { SetValue(IsDoctorKeyProperty, value); }
        }


        /// <summary>
        /// ExpandChangedHandle fires before IsExpand is changed in the click handlers, so listeners
        /// see the request while the old state is still in place.
        /// </summary>
        public delegate void ExpandChanged(int id, bool expand);
        public event ExpandChanged ExpandChangedHandle;
        public delegate void StepIndexValueChanged(int value);
        public event StepIndexValueChanged StepIndexValueChangedHandle;
        public delegate void SuperStepIndexValueChanged(int value);
        public event SuperStepIndexValueChanged SuperStepIndexValueChangedHandle;
        public delegate void SelectedStage(int id);
        public event SelectedStage SelectedStageHandle;

        /// <summary>
        /// NormalWidth is divided among the stage's steps by SingleWidth.
        /// </summary>
        public double NormalWidth;

        public double DoctorWidth;
        /// <summary>
        /// OtherWidth and NoExpandWidth feed SetSliderWidth. Example: ControlWidth 1000 and Faciend
        /// 4 give 1000 - 190 - 4*60 = 570.
        /// </summary>
        public double OtherWidth = 190;
        public double NoExpandWidth = 60;

        public bool IsInsertKey;
        /// <summary>
        /// InsertStepCount is the offset between the absolute step index in CurrentValue and
        /// CurrentSuperValue and the stage-relative numbers shown in the text properties.
        /// </summary>
        public int InsertStepCount;
        public double SingleWidth
        {
            get
            {
                // The step count is MaxValue - MinValue, plus one for every stage except ID 1.
                // Example: Min 1 and Max 5 give 5 for ID 2 but 4 for ID 1. A zero count returns
                // the full NormalWidth instead of dividing by zero.
                int count = MaxValue - MinValue + (ID == 1 ? 0 : 1);
                if (count == 0)
                    return NormalWidth;
                return NormalWidth / count;
            }
        }

        public SolidColorBrush NormalBackground;

        private DispatcherTimer _timer = new DispatcherTimer();

        public Stage()
        {
            // The double-click handler is attached only after InitializeComponent has created
            // btnExpand, and the first title is built from the current property values.
            InitializeComponent();
            AddDoubleClickEvent();
            ChangeTitle(StageTitle);
        }

        /// <summary>
        /// 展开删除按钮
        /// </summary>
        private void btn_normal_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the normal button hands stage deletion to the play bar view model.
            VM.WorkAreaVM.MainWindowVM.PlayBarVM.DeleteStageDoubleClickEvent();
        }

        /// <summary>
        /// 展开收缩按钮
        /// </summary>
        private void Button_Expand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If editing is active and SaveStep returns true, the user cancelled, so the stage
                // stays expanded and in edit mode.
                if (VM.WorkAreaVM.DentureEditorVM.Is3DControlsOn)
                {
                    if (SaveStep())
                    {
                        return;
                    }
                }

                // Collapsing restores the normal background and turns 3D editing off.
                ExpandChangedHandle?.Invoke(ID, false);
                IsExpand = false;

                SetBackground(NormalBackground);

                Refresh3DControl(false);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// 最后一步编辑
        /// </summary>
        private void Button_EditStep_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only doctor-key stages act on this button; the DoctorIsOn flag below is set
                // either way.
                if (IsDoctorKey)
                {
                    Helper.ShowWaitTip(Visibility.Visible);
                    //先提示消除所有警报
                    Helper.MessageBox(Visibility.Collapsed);

                    if (VM.WorkAreaVM.DentureEditorVM.Is3DControlsOn)
                    {
                        // When already editing, the play bar performs the save.
                        VM.WorkAreaVM.MainWindowVM.PlayBarVM.SaveEditStep();
                    }
                    else
                    {
                        // IPR display is switched off around the step jump and restored afterwards
                        // if it was on before.
                        var on = VM.WorkAreaVM.DentureViewerVM.IsIPROn;
                        if (on)
                            VM.WorkAreaVM.DentureViewerVM.ToggleIPR(false);
                        // The absolute index of the stage's last step includes the insert offset.
                        // Example: MaxValue 20 and InsertStepCount 2 select step 22. This is set
                        // while 3D editing is still off, so CurrentValueChanged shows no save
                        // prompt for the jump.
                        CurrentValue = MaxValue + InsertStepCount;

                        Refresh3DControl(true);

                        if (on)
                            VM.WorkAreaVM.DentureViewerVM.ToggleIPR(true);

                        //进入修改模式时,复制一次初始牙齿数据
                        DentureEditorViewModel.TreatInfos = VM.Plan.Steps[CurrentValue].TreatInfos.Select(item => item.Clone() as ToothTreatInfo).ToList();

                        ExpandChangedHandle?.Invoke(ID, false);
                        SetBackground(FindResource("MouseOverBackgroundBrush") as SolidColorBrush);
                    }
                }
                if (VM.WorkAreaVM.DentureViewerVM.toothDataTable != null)
                    VM.WorkAreaVM.DentureViewerVM.toothDataTable.DoctorIsOn = true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
            finally
            {
                // The wait tip is hidden on every path, including exceptions.
                Helper.ShowWaitTip(Visibility.Collapsed);
            }
        }

        private void UC_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Expansion is blocked during approval when insert steps exist, on doctor-key stages,
            // and while the play bar has a step open.
            try
            {
                //审批状态下,如果已有预排组,不允许更改阶段
                if (VM.WorkAreaVM.MainWindowVM.PlayBarVM.IsApprove && VM.WorkAreaVM.MainWindowVM.AllInsertSteps.Count > 0)
                    return;
                if (IsDoctorKey)
                    return;
                if (VM.WorkAreaVM.MainWindowVM.PlayBarVM.IsOpenStepOn)
                    return;
                //进行小步骤展开
                if (ExpandChangedHandle != null)
                    ExpandChangedHandle(ID, true);

                IsExpand = true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// 添加双击事件
        /// </summary>
        public void AddDoubleClickEvent()
        {
            try
            {
                // Detaching first means repeated calls leave at most one subscription; detaching a
                // handler that was never attached has no effect.
                DelDoubleClickEvent();
                btnExpand.MouseDoubleClick += UC_MouseDoubleClick;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }

        /// <summary>
        /// 删除双击事件
        /// </summary>
        public void DelDoubleClickEvent()
        {
            try
            {
                btnExpand.MouseDoubleClick -= UC_MouseDoubleClick;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }

        /// <summary>
        /// 刷新3D以修改，modify
        /// </summary>
        public void Refresh3DControl(bool on)
        {
            try
            {
                // Is3DControlsOn on the editor view model is the switch for edit mode that the
                // handlers here read.
                VM.WorkAreaVM.DentureEditorVM.Is3DControlsOn = on;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }

        private void SetSliderWidth()
        {
            try
            {
                // The result can be negative when ControlWidth is smaller than the fixed space
                // subtracted.
                SliderWidth = ControlWidth - OtherWidth - Faciend * NoExpandWidth;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }



        /// <summary>
        /// 当前值改变
        /// </summary>
        public void ValueChange(int value = 0)
        {
            try
            {
                // The thumb appears only when the stage-relative step lies within [MinValue,
                // MaxValue] and the stage is expanded. Example: Min 5, Max 10, InsertStepCount 0
                // and CurrentValue 12 hide it.
                CurrentValueText = CurrentValue - InsertStepCount;
                ThumbVisible = CurrentValueText >= MinValue && CurrentValueText <= MaxValue && IsExpand;

                // Listeners receive the absolute index, not the displayed text value.
                StepIndexValueChangedHandle?.Invoke(CurrentValue);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }

        public void TextValueChange(int value = 0)
        {
            try
            {
                // The displayed number is converted back to an absolute index by adding the
                // offset.
                CurrentValue = CurrentValueText + InsertStepCount;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }

        public void SuperValueChange()
        {
            try
            {
                CurrentSuperValueText = CurrentSuperValue - InsertStepCount;
                // The overlay thumb also needs superimposition switched on in VM, on top of the
                // range and expand checks used for the main thumb.
                ThumbSuperVisible = VM != null && VM.IsSuperimposedOn && CurrentSuperValueText >= MinValue && CurrentSuperValueText <= MaxValue && IsExpand;
                SuperStepIndexValueChangedHandle?.Invoke(CurrentSuperValue);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }

        public void SuperTextValueChange()
        {
            try
            {
                CurrentSuperValue = CurrentSuperValueText + InsertStepCount;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }


        private void Stage_MinValueChanged()
        {
            try
            {
                ChangeTitle(StageTitle);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        private void Stage_MaxValueChanged()
        {
            try
            {
                ChangeTitle(StageTitle);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        public void ChangeTitle(string title)
        {
            try
            {
                // A doctor-key stage shows its title, or MaxValue alone when the title is null or
                // empty.
                if (IsDoctorKey)
                {
                    FullTitle = string.IsNullOrEmpty(title) ? string.Format("{0}", MaxValue) : title;

                }
                else
                {
                    // Other stages join title, MinValue, a dash and MaxValue. Example: "Stage", 3
                    // and 8 give "Stage3-8"; a null title gives "3-8".
                    FullTitle = string.Format("{0}{1}{2}{3}", title, MinValue, "-", MaxValue);
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// 修改展开状态
        /// </summary>
        private void step_Stage_show()
        {
            try
            {
                // The two grids are kept mutually exclusive: the normal grid shows when collapsed
                // and the expand grid when expanded.
                grid_normal.Visibility = IsExpand ? Visibility.Collapsed : Visibility.Visible;
                grid_expand.Visibility = IsExpand ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// 设置背景颜色
        /// </summary>
        public void SetBackground(SolidColorBrush color)
        {
            StageBackground = color;
        }

        /// <summary>
        /// 保存小步骤
        /// </summary>
        private void Btn_EditStep_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Helper.ShowWaitTip(Visibility.Visible);
                //先提示消除所有警报
                Helper.MessageBox(Visibility.Collapsed);
                // EditStep true starts editing at MaxValue without the InsertStepCount offset used
                // by the doctor path. The step is set before 3D is switched on, so when editing
                // was off this jump opens no save prompt.
                if (EditStep)
                {
                    CurrentValue = MaxValue;
                    Refresh3DControl(true);

                    //进入修改模式时,复制一次初始牙齿数据
                    DentureEditorViewModel.TreatInfos = VM.Plan.Steps[CurrentValue].TreatInfos.Select(item => item.Clone() as ToothTreatInfo).ToList();
                }
                else
                {
                    // Otherwise this is a save request; any result other than Cancel ends editing,
                    // while Cancel keeps 3D on.
                    if (!SaveStep(CurrentValue))
                    {
                        Refresh3DControl(false);
                        return;
                    }

                    Refresh3DControl(true);
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
            finally
            {
                Helper.ShowWaitTip(Visibility.Collapsed);
            }
        }

        /// <summary>
        /// 审批状态为重新提交时,更新阶段
        /// </summary>
        public void SaveStepByApprove()
        {
            // Same commit as the Yes branch of SaveStep, but without a dialog; nothing happens
            // when there are no modifications and no pending attachment additions or deletions.
            if (!VM.IsModify && VM.WorkAreaVM.DentureEditorVM.AddAttachmentList.Count == 0 && VM.WorkAreaVM.DentureEditorVM.DelAttachmentList.Count == 0)
            {
                return;
            }

            VM.WorkAreaVM.DentureEditorVM.UpdateEditStep(MaxValue);

            VM.WorkAreaVM.DentureEditorVM.Is3DControlsOn = false;
            VM.WorkAreaVM.DentureEditorVM.ClearListForAddOrDel();
            EditStep = false;
            // IsEdit becomes true only for stages that are not doctor-key.
            IsEdit = !IsDoctorKey;
        }

        /// <summary>
        /// 修改步骤,返回true表示取消并继续编辑
        /// </summary>
        /// <param name="value"></param>
        public bool SaveStep(int value = -1)
        {
            try
            {
                // The return value means keep editing: it is true only after Cancel. Edits count
                // as pending when VM.IsModify is set or either attachment list is non-empty.
                var keepEditing = true;
                if (VM.IsModify || VM.WorkAreaVM.DentureEditorVM.AddAttachmentList.Count != 0 || VM.WorkAreaVM.DentureEditorVM.DelAttachmentList.Count != 0)
                {
                    // The dialog result is read back from the play bar's EditResult after
                    // UpdateStepDialog returns.
                    VM.WorkAreaVM.MainWindowVM.PlayBarVM.UpdateStepDialog();
                    var result = VM.WorkAreaVM.MainWindowVM.PlayBarVM.EditResult;

                    switch (result)
                    {
                        case DialogBoxResult.Yes:
                            // Yes writes the edits into the step at MaxValue, clears the pending
                            // lists and leaves edit mode.
                            VM.WorkAreaVM.DentureEditorVM.UpdateEditStep(MaxValue);
                            VM.WorkAreaVM.DentureEditorVM.Is3DControlsOn = false;
                            VM.WorkAreaVM.DentureEditorVM.ClearListForAddOrDel();
                            keepEditing = false;
                            EditStep = false;
                            IsEdit = !IsDoctorKey;
                            break;
                        case DialogBoxResult.No:
                            // No restores attachments, reloads the viewer from the current step to
                            // drop edits, removes edited gingiva and leaves edit mode.
                            VM.WorkAreaVM.DentureEditorVM.RestoreAttachment();
                            VM.WorkAreaVM.DentureViewerVM.CurrentStepChanged(null, new StepChangedEventArgs(null, VM.Plan.Steps[CurrentValue]));
                            VM.WorkAreaVM.DentureEditorVM.Is3DControlsOn = false;
                            VM.WorkAreaVM.DentureEditorVM.ClearListForAddOrDel();
                            VM.WorkAreaVM.DentureViewerVM.RemoveEditGingival();
                            keepEditing = false;
                            EditStep = false;
                            break;
                        case DialogBoxResult.Cancel:
                            // Cancel moves the slider back to the given step when one is passed
                            // (the default -1 skips this) and keeps EditStep on.
                            if (value >= 0)
                            {
                                CurrentValue = value;
                            }
                            EditStep = true;
                            break;
                        default:
                            // Any other dialog result ends editing without changing EditStep,
                            // IsEdit or the editor lists.
                            keepEditing = false;
                            break;
                    }
                }
                else
                {
                    // With nothing pending, editing simply ends; edited gingiva is removed only
                    // for stages that are not doctor-key.
                    keepEditing = false;
                    EditStep = false;
                    if (!IsDoctorKey)
                        VM.WorkAreaVM.DentureViewerVM.RemoveEditGingival();
                }
                return keepEditing;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }

        /// <summary>
        /// 点击最后面的编辑按钮
        /// </summary>
        public void EditLastStep()
        {
            try
            {
                // Runs the doctor-key edit button logic from code; that handler does not read its
                // sender or event arguments.
                Button_EditStep_Click(null, null);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }
    }
}
