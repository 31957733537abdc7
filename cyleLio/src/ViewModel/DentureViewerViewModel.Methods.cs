/*
 * Carries the viewer view model's loading, step and panel logic. Loading runs in stages:
 * RefreshRelatedChildWindows raises the loading flag and starts reading the patient structure.
 * ShowPatientStructure records the base teeth and hands the viewport, base teeth and tooth blocks
 * to a BackgroundWorker. That worker's completion handler passes the array on, or on error lowers
 * the flag, starts an error flow, logs and rethrows. Step helpers re-apply a step's transforms to
 * one layout or to all of them, then refresh IPR, occlusion and play-bar state. Panel handlers
 * keep measure and diagnostics from both being on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Model.Marks;
using cyleLio.View.DialogViews;
using cyleLio.Windows.Controls;
using Rs = cyleLio.Properties.Rs;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 载入的分析视图种类（ViewLoaded 事件按类型名建对应的面板）
    /// </summary>
    public enum LoadingType
    {
        ClinicalDiagnosis,
        SkullMeasure,
        IPRSpaceRefresh,
    }

    /// <summary>
    /// 其余各部分调用、却没有写出的方法
    /// </summary>
    public partial class DentureViewerViewModel
    {
        /// <summary>
        /// ViewLoaded 的接收方按类型名 "ClinicalDiag" 建临床诊断面板
        /// </summary>
        public sealed class ClinicalDiag { }

        /// <summary>
        /// ViewLoaded 的接收方按类型名 "SkullMeasureView" 建头影测量面板
        /// </summary>
        public sealed class SkullMeasureView { }

        /// <summary>
        /// 各步记下的最大 IPR 值里牙间位点的种类（IPRSiteInfos 里都是牙间 IPR 位点，位点码即其牙号）
        /// </summary>
        private const string IPRSiteType = "IPR";

        /// <summary>
        /// 播放中的步骤（空泡刷新时记下）
        /// </summary>
        private int playStepIndex = -1;

        #region 载入

        /// <summary>
        /// 载入分析视图前的准备，返回要建的面板类型
        /// </summary>
        private Type Countdown(LoadingType loadingType)
        {
            // ClinicalDiagnosis and SkullMeasure map to their marker types. IPRSpaceRefresh and
            // any other value reach the default branch, which first recomputes IPR spaces from the
            // current tooth state and then returns IPRSpaceManager.
            switch (loadingType)
            {
                case LoadingType.ClinicalDiagnosis:
                    return typeof(ClinicalDiag);
                case LoadingType.SkullMeasure:
                    return typeof(SkullMeasureView);
                default:
                    RefreshIPRSpaceWithCurrentToothState();
                    return typeof(IPRSpaceManager);
            }
        }

        /// <summary>
        /// 视口换了义齿与步骤之后，按顺序重建牙列：读牙、处理、显示
        /// </summary>
        private void RefreshRelatedChildWindows(DentureControl viewportLayout)
        {
            // Without a layout or a plan, nothing starts and the loading flag stays as it was. The
            // flag raised here is lowered in ToothListReload_Completed when the reload fails.
            if (viewportLayout == null || Plan == null)
                return;
            WorkAreaVM.MainWindowVM.IsPlanOnloading = true;
            applyDefaultView = true;
            ReadPatientStructure(viewportLayout);
        }

        private void ProcessPatientStructure_DoWork(object sender, DoWorkEventArgs e)
        {
            WorkAreaVM.MainWindowVM.ProgressTip = Rs.GetStringValue("ToothListOnLoading");
            WorkAreaVM.MainWindowVM.SetPercentageValue(0.01);
            // The argument is passed through unchanged as the result, so the completion handler
            // receives the same array. This stage only reports 1% progress.
            e.Result = e.Argument;
        }

        /// <summary>
        /// 记下基础牙，再在后台建牙列与牙龈（result：视口、基础牙、牙块）
        /// </summary>
        private void ShowPatientStructure(object[] result)
        {
            // The whole array, not only the base teeth, goes to the worker, so
            // BackgroundToothListReload sees the viewport, the base teeth and the blocks in the
            // same slots.
            gingivaBaseTeeth = result[1] as List<ToothBase>;
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += BackgroundToothListReload;
            backgroundWorker.RunWorkerCompleted += ToothListReload_Completed;
            backgroundWorker.RunWorkerAsync(result);
        }

        private void ToothListReload_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error, the loading flag is cleared first so the main window does not stay in the
            // loading state. The exception is rethrown after logging, so LoadingToothListByAsync
            // is not reached.
            if (e.Error != null)
            {
                WorkAreaVM.MainWindowVM.IsPlanOnloading = false;
                SusFlowHelper.StartFlow("BigError", 31540);
                Helper.Log(e.Error.Message, e.Error.StackTrace);
                throw e.Error;
            }
            LoadingToothListByAsync(e.Result as object[]);
        }

        /// <summary>
        /// 新牙列载入前清掉视口里上一个病例的实体
        /// </summary>
        private void BeforeToothListReload()
        {
            // Every entity of the active layout goes, together with both per-step gingiva caches.
            ActiveViewportLayout.Entities.Clear();
            upperGingivaByStep.Clear();
            lowerGingivaByStep.Clear();
        }

        /// <summary>
        /// 为新牙列生成各步的牙龈
        /// </summary>
        private void PrepareToothList(List<ToothBlockReference> teeth)
        {
            // A null or empty block list skips gingiva generation entirely.
            if (teeth == null || teeth.Count == 0)
                return;
            CreatGingivaPart(teeth);
        }

        /// <summary>
        /// 载入后把当前步骤的变换用到牙上
        /// </summary>
        private void TransOperation(DentureControl viewportLayout)
        {
            if (viewportLayout == null || Step == null)
                return;
            // The active layout is set first; each other layout then gets the same step, so all
            // views match.
            RefreshSpecifiedStep(viewportLayout, Step);
            // The gallery view modes' other viewports show the plan at the same step.
            foreach (var otherViewportLayout in AllViewportLayouts.Where(v => v != viewportLayout))
                RefreshSpecifiedStep(otherViewportLayout, Step);
        }

        private void BackgroundViewLoad(object sender, DoWorkEventArgs e)
        {
            backgroundWorker_ProgressChanged();
        }

        private void BackgroundViewLoad_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // Unlike the tooth-list reload, an error here is only logged. The face-midline
            // completion and the redraw are skipped.
            if (e.Error != null)
            {
                Helper.Log(e.Error.Message, e.Error.StackTrace);
                return;
            }
            backgroundWorker_RemoveFaceMidLineCompleted(sender, e);
            ActiveViewportLayout.Invalidate();
        }

        /// <summary>
        /// 计划状态变了，让播放条和工具栏重读计划
        /// </summary>
        private void RefreshPlanStatus()
        {
            var mainWindowVM = WorkAreaVM.MainWindowVM;
            // Each view model is checked separately, so a missing toolbar does not stop the play
            // bar from refreshing.
            if (mainWindowVM.ToolBarVM != null)
                mainWindowVM.ToolBarVM.NotifyPropertyChanged("Plan");
            if (mainWindowVM.PlayBarVM != null)
            {
                mainWindowVM.PlayBarVM.NotifyPropertyChanged("Plan");
                mainWindowVM.PlayBarVM.RefreshStage();
            }
        }

        /// <summary>
        /// 基础牙的深拷贝，空位略去
        /// </summary>
        private List<ToothBase> DeepCopyTeethArray(List<ToothBase> teeth)
        {
            // Null input gives an empty list, and null entries are dropped, so positions shift.
            // For example, [A, null, B] gives copies [A', B'].
            if (teeth == null)
                return new List<ToothBase>();
            return teeth.Where(t => t != null).Select(t => t.Clone() as ToothBase).ToList();
        }

        /// <summary>
        /// 牙号的 1 起序号
        /// </summary>
        private int GetIndexOfTooth(string num)
        {
            // The tooth number string is parsed as an integer, so "11" gives 11. A null string
            // gives 0, and non-numeric text throws FormatException.
            return Convert.ToInt32(num);
        }

        private void UpdateToothLocalAxis(ToothBlockReference item)
        {
            item.CopyAxesFromEntity();
        }

        private void WriteError()
        {
            Helper.Log("WriteError", Environment.StackTrace);
        }

        #endregion

        #region 步骤与显示

        private void StopAutoPlay()
        {
            RefreshPlayOrPause();
        }

        /// <summary>
        /// 出错时回到进入分析视图之前的步骤
        /// </summary>
        private void RevertLastStep()
        {
            if (Plan == null || Plan.Steps == null || Plan.Steps.Count == 0)
                return;
            // The saved index is clamped into the plan's range. For example, previousStepIndex 9
            // with six steps gives StepIndex 5.
            StepIndex = Math.Max(0, Math.Min(previousStepIndex, Plan.Steps.Count - 1));
        }

        /// <summary>
        /// 换步之后刷新步骤显示与播放条
        /// </summary>
        private void RefreshStepDisplay()
        {
            // Both properties are raised before the play bar refreshes, so bindings see the new
            // step first.
            OnPropertyChanged("Step");
            OnPropertyChanged("StepIndex");
            var playBar = WorkAreaVM.MainWindowVM.PlayBarVM;
            if (playBar != null)
            {
                playBar.NotifyPropertyChanged("CurrentStepIndex");
                playBar.RefreshStage();
            }
            ActiveViewportLayout.Invalidate();
        }

        /// <summary>
        /// 按当前步骤重算咬合接触
        /// </summary>
        private void RegenerateOcclusion()
        {
            RefreshOcclusalContacts();
        }

        /// <summary>
        /// 咬合平面随 IsOcclusOn 显示或隐藏
        /// </summary>
        private void TogglePlaneVisibility()
        {
            if (ActiveViewportLayout == null)
                return;
            // Every bite plane in the active layout follows the IsOcclusOn flag.
            foreach (var plane in ActiveViewportLayout.Entities.OfType<DentalBitePlane>())
                plane.Visible = IsOcclusOn;
            ActiveViewportLayout.Invalidate();
        }

        private void RefreshGridState()
        {
            // Only the non-active layouts are updated here. A null layout list counts as no
            // layouts. IsGridOn is raised after the loop.
            foreach (var view in AllViewportLayouts ?? new List<DentureControl>())
            {
                if (view != ActiveViewportLayout)
                {
                    view.ShowGrid = IsGridOn;
                    view.Invalidate();
                }
            }
            OnPropertyChanged("IsGridOn");
        }

        /// <summary>
        /// IPR 标示按所给步骤的牙位重算
        /// </summary>
        private void RefreshStepState(int stepIndex)
        {
            // Indexes outside 0..Steps.Count-1 are ignored. The step's transforms go to the active
            // layout only, and IPR is recomputed afterwards.
            if (Plan == null || stepIndex < 0 || stepIndex >= Plan.Steps.Count)
                return;
            RefreshSpecifiedStep(ActiveViewportLayout, Plan.Steps[stepIndex]);
            RefreshIPRSpaceWithCurrentToothState();
        }

        /// <summary>
        /// 附件刷新之后重画，叠加对比与咬合接触各自另行刷新
        /// </summary>
        private void RedrawAfterAttachmentRefresh()
        {
            ActiveViewportLayout.Invalidate();
        }

        /// <summary>
        /// 去掉面中线之后按当前步骤重排牙位
        /// </summary>
        private void RefreshCurrentStepAndRedraw()
        {
            if (Step != null)
                RefreshSpecifiedStep(ActiveViewportLayout, Step);
            ActiveViewportLayout.Invalidate();
        }

        /// <summary>
        /// 分析视图下关掉牙齿的三维编辑
        /// </summary>
        private void SetEditor3DControlsOn(bool on)
        {
            var editor = WorkAreaVM.DentureEditorVM;
            // The flag is assigned only when it differs, so an unchanged value triggers no setter
            // work.
            if (editor != null && editor.Is3DControlsOn != on)
                editor.Is3DControlsOn = on;
        }

        /// <summary>
        /// 第二视图之前：收起牙齿操纵器，整副牙列先缩放到视口里，随后的 SetView 再定相机方向
        /// </summary>
        private void PrepareSecondaryView(DentureControl viewportLayout)
        {
            // The manipulator is buried only when an editor and its manipulator exist. The zoom
            // fit runs in any case.
            if (WorkAreaVM.DentureEditorVM != null && WorkAreaVM.DentureEditorVM.manipulate != null)
                WorkAreaVM.DentureEditorVM.manipulate.Bury();
            viewportLayout.ZoomFit();
        }

        /// <summary>
        /// 实体是否挂在这块网格（托槽）上：EntityData 以网格的 EntityData 开头
        /// </summary>
        private bool IsLinkedToMesh(Entity entity, Mesh mesh)
        {
            if (entity == null || ReferenceEquals(entity, mesh) || entity.EntityData == null || mesh.EntityData == null)
                return false;
            // The tag is the mesh's EntityData text with its last Helper.EntityDataBracket.Length
            // characters removed. A match must be visible, must not be a Mesh, and must have
            // EntityData text that starts with this tag. The mesh itself and entities without data
            // never match.
            string key = mesh.EntityData.ToString();
            string tag = key.Substring(0, key.Length - Helper.EntityDataBracket.Length);
            return entity.Visible && entity.EntityData.ToString().StartsWith(tag) && !(entity is Mesh);
        }

        /// <summary>
        /// 度量与诊断共用的面板可见性
        /// </summary>
        private void OnMeasureChanged()
        {
            // Turning measure on switches diagnostics off. The shared panel shows while either
            // flag is on.
            if (IsMeasureOn && IsDiagnosticsOn)
                IsDiagnosticsOn = false;
            UpdateDiagnosticsPanels();
        }

        private void UpdateDiagnosticsPanels()
        {
            DiagnonsisOrMeasureVisiable = (IsDiagnosticsOn || IsMeasureOn) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 牙齿移动后刷新 Bolton 面板
        /// </summary>
        private void RefreshBoltonTx(List<ToothBase> teeth)
        {
            // Skipped when there are no teeth, the Bolton panel is off, or there is no editor.
            // Otherwise the view is refreshed twice, first with false and then with true.
            if (teeth == null || !IsBoltonIndex || WorkAreaVM.DentureEditorVM == null)
                return;
            WorkAreaVM.DentureEditorVM.RefreshBoltonIndexView(false);
            WorkAreaVM.DentureEditorVM.RefreshBoltonIndexView(true);
        }

        #endregion
    }
}
