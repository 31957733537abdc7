/*
 * Loads a denture view in stages, each on its own BackgroundWorker, and also resets plan edits.
 * The DoWork handlers here only set the progress text and a small percentage and pass their
 * argument on to the completion handlers, which do the scene work. The stages run in a fixed
 * order: gingiva and teeth, then the superimposed view, then TransOperation, then IPR sites, view
 * settings and plan status, then the final view load. If a stage fails, its completion handler
 * clears IsPlanOnloading, logs, frees memory and rethrows, and no later stage starts.
 */
using cyleLio.Common;
using cyleLio.Common.Extensions;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Properties;
using cyleLio.Windows.Controls;
using cymeTo.ClinicalDiagnosis;
using cymeTo.DynamicGingival.Model;
using cymeTo.DynamicGingiva;
using cymeTo.MethodAlgorithm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using devDept.Eyeshot.Entities;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using devDept.Geometry;
using cymeTo.StaticGingiva;
using system = System;
using text = System.Text;
using devDept.Eyeshot;
using System.Windows.Controls;
using cymeTo.Core;

namespace cyleLio.ViewModel
{
public partial class DentureViewerViewModel : ViewModelBase
{
        #region Method defines

        /// <summary>
        /// 牙列数据后台加载
        /// </summary>
        private void BackgroundToothListReload(object sender, DoWorkEventArgs e)
        {
            // Declared outside the try so both hold null until the argument array has been read.
            DentureControl ul = null;
            List<ToothBlockReference> _UpperLowerTooth = null;

            try
            {
                WorkAreaVM.MainWindowVM.ProgressTip = Rs.GetStringValue("ToothListOnLoading");

                // Invoke blocks this worker thread until BeforeToothListReload has run on the UI
                // thread, so the UI is prepared before PrepareToothList touches the teeth; if
                // there is no Application the step is skipped.
                Application.Current?.Dispatcher.Invoke(new Action(BeforeToothListReload));

                // The argument array is read at index 0 (the DentureControl) and index 2 (the
                // tooth list); index 1 is not used here.
                var arguments = e.Argument as object[];

                ul = arguments[0] as DentureControl;
                _UpperLowerTooth = arguments[2] as List<ToothBlockReference>;

                // PrepareToothList runs before the result is built, because result slots 0 and 1
                // read upperGingivaByStep and lowerGingivaByStep.
                PrepareToothList(_UpperLowerTooth);

                // Result layout: [0] first upper gingiva step or null, [1] first lower gingiva
                // step or null, [2] tooth list, [3] DentureControl; BackgroundListReload_Completed
                // reads slots 2 and 3 of an array with this layout.
                var result = new object[4];

                result[0] = upperGingivaByStep.Count > 0 ? upperGingivaByStep[0] : null;
                result[1] = lowerGingivaByStep.Count > 0 ? lowerGingivaByStep[0] : null;
                result[2] = _UpperLowerTooth;
                result[3] = ul;

                e.Result = result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 异步加载牙列
        /// </summary>
        private void LoadingToothListByAsync(object[] UpperLowerGingivas)
        {
            // A new worker is made for each call, so each load gets its own handlers; the array
            // passes unchanged through BackgroundGingivaReload into BackgroundListReload_Completed
            // as e.Result.
            BackgroundWorker backgroundWorker = new BackgroundWorker();

            backgroundWorker.DoWork += BackgroundGingivaReload;
            backgroundWorker.RunWorkerCompleted += BackgroundListReload_Completed;

            backgroundWorker.RunWorkerAsync(UpperLowerGingivas);
        }


        /// <summary>
        /// 重新刷新上下牙龈
        /// </summary>
        private void RefreshUpperLowerGingivas(DentureControl mainViewControl, Dictionary<int, Entity> Gingivas, string layerType)
        {
            // Each key is a step index and each value must be a GingivaSurface, since the cast
            // result is used without a null check.
            foreach (KeyValuePair<int, Entity> item in Gingivas)
            {
                GingivaSurface UpperOrLower = item.Value as GingivaSurface;

                UpperOrLower.StepIndex = item.Key;
                // Each step's surface is added hidden; the step to show is made visible later, for
                // example by RefreshGingivalByIndex with index 0 at the end of LoadData_Completed.
                UpperOrLower.SetVisible(false);

                UpperOrLower.AddIntoViewport(mainViewControl, layerType);
            }
        }

        /// <summary>
        /// 重新刷新上下牙龈
        /// </summary>
        private void RefreshUpperLowerGingivaParts(DentureControl mainViewControl, Dictionary<int, Entity> Gingivas, string layerType)
        {
            // Unlike RefreshUpperLowerGingivas, values that are not a GingivaPart are skipped, not
            // dereferenced.
            foreach (var item in Gingivas)
            {
                if (item.Value is GingivaPart UpperOrLowerGP)
                {
                    UpperOrLowerGP.StepIndex = item.Key;
                    UpperOrLowerGP.AddIntoViewport(mainViewControl, layerType);
                }
            }
        }

        /// <summary>
        /// 初始化IPR位点信息
        /// </summary>
        private void InitIPRSiteInfos(List<ToothBlockReference> toothList, DentalPlan plan)
        {
            // Sites are built only when none exist, so a caller that wants a rebuild sets
            // IPRSiteInfos to null first, as ResetChanges and LoadData_Completed do.
            if (IPRSpaceManager.IPRSiteInfos == null)
            {
                IPRSpaceManager.IPRSiteInfos = new ObservableCollection<IPRSiteInfo>(IPRSpaceManager.GenerationIprSiteInfos(toothList));
                // Fills in the IPR space values for upper and lower arches together before the
                // collection is shared with the clinical diagnosis view model, so both read the
                // same instance.
                IPRSpaceManager.GetAllIPRSpaceValueWithDentalKind(IPRSpaceManager.IPRSiteInfos, DentalUpperLowerKind.Both, false);
                ClinicalDiagnosisVM.IPRSiteInfos = IPRSpaceManager.IPRSiteInfos;
            }
        }

        /// <summary>
        /// 获取所有牙齿数据
        /// </summary>
        /// <returns></returns>
        public List<ToothBlockReference> GetToothList()
        {
            return ActiveViewportLayout.ToothBlockReferenceList();
        }

        /// <summary>
        /// 重置修改：所选种类（附件、片切(IPR)、牙齿移动）退回载入时的方案数据，再刷新牙齿与当前步骤
        /// </summary>
        public void ResetChanges(bool attachments, bool cuttings, bool movements)
        {
            // The flags choose what is reverted; for example (true, false, false) restores
            // attachments only, and then just the attachment list is cleared and the attachments
            // redrawn.
            Plan.Revert(attachments, cuttings, movements);
            // The attachments added or removed while editing are back in the plan already, and the
            // edit copy of the movements starts again from the current step, as on entering editing.
            if (attachments)
                WorkAreaVM.DentureEditorVM.ClearListForAddOrDel();
            // Each ToothTreatInfo is cloned so edits to the editor copy do not change the step's
            // own list.
            if (movements)
                DentureEditorViewModel.TreatInfos = Step.TreatInfos.Select(item => item.Clone() as ToothTreatInfo).ToList();
            // The undo history holds the changes just dropped.
            cymeTo.UndoRedoManager.UndoRedoManager.Instance().Clear();
            // The step refresh moves the teeth and redraws the gingiva, IPR and the step shown.
            CurrentStepChanged(null, new StepChangedEventArgs(null, Step));
            // The IPR sites are built again on the teeth as after loading, and the attachments are
            // drawn again from the plan.
            if (cuttings)
            {
                IPRSpaceManager.IPRSiteInfos = null;
                InitIPRSiteInfos(ActiveViewportLayout.ToothBlockReferenceList(), Plan);
                IPRSpaceManager.FirstIprSiteInfos = new List<IPRSiteInfo>(IPRSpaceManager.IPRSiteInfos);
                RefreshIPRSpaceWithCurrentToothState();
            }
            // Runs whatever flags are passed, so the attachments on screen match the plan after
            // any reset.
            RefreshAttachment(ActiveViewportLayout);
        }

        #endregion Method defines

        #region Background task

        /// <summary>
        /// 上下龈数据后台加载
        /// </summary>
        private void BackgroundGingivaReload(object sender, DoWorkEventArgs e)
        {
            // Only updates the progress shown; the data passes through unchanged for the
            // completion handler.
            WorkAreaVM.MainWindowVM.ProgressTip = Rs.GetStringValue("GingivaOnLoading");

            WorkAreaVM.MainWindowVM.SetPercentageValue(0.01);

            e.Result = e.Argument;
        }

        /// <summary>
        /// 后台任务(加载时，刷新视图)
        /// </summary>
        private void BackgroundListReload_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // RunWorkerCompleted is raised on the synchronization context captured when the
                // worker started, so the scene changes below run there and not on the worker
                // thread.
                if (e.Error == null)
                {
                    var result = e.Result as object[];

                    // The tooth list must be non-empty, since First() is called on it next.
                    List<ToothBlockReference> _UpperLowerTooth = result[2] as List<ToothBlockReference>;
                    DentureControl ul = result[3] as DentureControl;

                    //上下牙龈
                    if (_UpperLowerTooth.First().EntityRefed.BoundPoints == null)
                    {
                        RefreshUpperLowerGingivas(ul, upperGingivaByStep, Common.Helper.LayerUpperGingiva);
                        RefreshUpperLowerGingivas(ul, lowerGingivaByStep, Common.Helper.LayerLowerGingiva);
                    }
                    else
                    {
                        RefreshUpperLowerGingivaParts(ul, upperGingivaByStep, Common.Helper.LayerUpperGingiva);
                        RefreshUpperLowerGingivaParts(ul, lowerGingivaByStep, Common.Helper.LayerLowerGingiva);
                    }

                    // Teeth are added after the gingiva, then Invalidate asks the control to
                    // redraw with both.
                    ul.Entities.AddRange(_UpperLowerTooth);
                    ul.Invalidate();

                    //更新正牙诊断数据
                    DesignDataBuffer.Instance.ToothBlockReferenceList = _UpperLowerTooth;
                    // The buffer is given the new tooth list before CreateIODataBufferToothList
                    // and UpdateIODataBufferDentalInfo run, so both read this load's teeth.
                    DesignDataBuffer.Instance.CreateIODataBufferToothList();

                    // A non-empty plane list is replaced with an empty one; a null list stays
                    // null.
                    if (IODataBuffer.Instance.PlaneList != null && IODataBuffer.Instance.PlaneList.Count > 0)
                    {
                        IODataBuffer.Instance.PlaneList = new List<Plane>();
                    }
                    //其它实时更新的项
                    DesignDataBuffer.Instance.UpdateIODataBufferDentalInfo();

                    Common.Helper.FreeMemory();

                    // Starts the next stage only on success, passing the same DentureControl along
                    // the chain.
                    LoadingUpperOrLowerBoltonByAsync(ul);
                }
                else
                {
                    // Clears the loading flag before rethrowing, since no later stage will run to
                    // clear it.
                    WorkAreaVM.MainWindowVM.IsPlanOnloading = false;

                    throw e.Error;
                }

            }
            catch (Exception ex)
            {
                Common.Helper.FreeMemory();
                Common.Helper.Log(ex.ToString(), ex.StackTrace);

                throw ex;
            }
        }

        /// <summary>
        /// 异步加载上下颌
        /// </summary>
        private void LoadingUpperOrLowerBoltonByAsync(DentureControl ul)
        {
            // Same pattern as the previous stage: the DentureControl rides through DoWork
            // unchanged into BackgroundBoltonReload_Completed.
            BackgroundWorker backgroundWorker = new BackgroundWorker();

            backgroundWorker.DoWork += BackgroundBoltonReload;
            backgroundWorker.RunWorkerCompleted += BackgroundBoltonReload_Completed;

            backgroundWorker.RunWorkerAsync(ul);
        }

        /// <summary>
        /// 后台加载上下颌真实物理数据
        /// </summary>
        private void BackgroundBoltonReload(object sender, DoWorkEventArgs e)
        {
            WorkAreaVM.MainWindowVM.ProgressTip = Rs.GetStringValue("BoltonOnLoading");

            WorkAreaVM.MainWindowVM.SetPercentageValue(0.01);

            e.Result = e.Argument;
        }

        /// <summary>
        /// 后台任务(加载时，刷新视图)
        /// </summary>
        private void BackgroundBoltonReload_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    var ul = e.Result as DentureControl;

                    // Turns the superimposed view on before the next stage starts.
                    ToggleSuperimposed(true);

                    LoadingUpperOrLowerToothByAsync(ul);
                }
                else
                {
                    WorkAreaVM.MainWindowVM.IsPlanOnloading = false;
                    throw e.Error;
                }
            }
            catch (Exception ex)
            {
                Common.Helper.FreeMemory();
                Common.Helper.Log(ex.ToString(), ex.StackTrace);

                throw ex;
            }
        }

        /// <summary>
        /// 异步加载上下颌数据
        /// </summary>
        private void LoadingUpperOrLowerToothByAsync(DentureControl ul)
        {
            // Starts the stage whose completion handler calls TransOperation on the control.
            BackgroundWorker backgroundWorker = new BackgroundWorker();

            backgroundWorker.DoWork += BackgroundToothReload;
            backgroundWorker.RunWorkerCompleted += BackgroundToothReload_Completed;

            backgroundWorker.RunWorkerAsync(ul);
        }

        /// <summary>
        /// 后台加载上下颌数据
        /// </summary>
        private void BackgroundToothReload(object sender, DoWorkEventArgs e)
        {
            // Shows the same progress text as the previous stage.
            WorkAreaVM.MainWindowVM.ProgressTip = Rs.GetStringValue("BoltonOnLoading");

            WorkAreaVM.MainWindowVM.SetPercentageValue(0.01);

            e.Result = e.Argument;
        }

        /// <summary>
        /// 后台任务(加载时，刷新视图)
        /// </summary>
        private void BackgroundToothReload_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    var ul = e.Result as DentureControl;

                    // TransOperation runs on the control before the final load stage is started.
                    TransOperation(ul);

                    LoadingUpperOrLowerGingivaByAsync(ul);
                }
                else
                {
                    WorkAreaVM.MainWindowVM.IsPlanOnloading = false;
                    throw e.Error;
                }

            }
            catch (Exception ex)
            {
                Common.Helper.FreeMemory();
                Common.Helper.Log(ex.ToString(), ex.StackTrace);

                throw ex;
            }
        }

        /// <summary>
        /// 异步加载上下颌牙龈真实物理数据
        /// </summary>
        private void LoadingUpperOrLowerGingivaByAsync(DentureControl ul)
        {
            // Last data stage; its completion handler, LoadData_Completed, finishes the load.
            BackgroundWorker backgroundWorker = new BackgroundWorker();

            backgroundWorker.DoWork += BackgroundUpperOrLowerGingivaReload;
            backgroundWorker.RunWorkerCompleted += LoadData_Completed;

            backgroundWorker.RunWorkerAsync(ul);
        }

        /// <summary>
        /// 后台加载上下颌牙龈真实物理数据
        /// </summary>
        private void BackgroundUpperOrLowerGingivaReload(object sender, DoWorkEventArgs e)
        {
            WorkAreaVM.MainWindowVM.ProgressTip = Rs.GetStringValue("GingivaOnLoading");

            WorkAreaVM.MainWindowVM.SetPercentageValue(0.01);

            e.Result = e.Argument;
        }

        /// <summary>
        /// 后台任务(加载时，刷新视图)
        /// </summary>
        private void LoadData_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    //准备IPR数据
                    IPRSpaceManager.IPRSiteInfos = null;
                    IPRSpaceManager.FirstIprSiteInfos = null;

                    InitIPRSiteInfos(ActiveViewportLayout.ToothBlockReferenceList(), Plan);
                    // FirstIprSiteInfos is a separate list holding the sites as loaded; later
                    // changes to IPRSiteInfos membership do not change it.
                    IPRSpaceManager.FirstIprSiteInfos = new List<IPRSiteInfo>(IPRSpaceManager.IPRSiteInfos);

                    // Updates the IPR space values for the teeth as they now stand, after the
                    // sites exist.
                    RefreshIPRSpaceWithCurrentToothState();

                    ResetViewSettings();
                    RefreshViewIfInitialLoad();
                    RefreshRecordParam();

                    // Removed first, so a load (the gingiva reload ends here too) leaves one
                    // subscription and a step change refreshes once.
                    StepChanged -= WorkAreaVM.DentureViewerVM.CurrentStepChanged;
                    StepChanged += WorkAreaVM.DentureViewerVM.CurrentStepChanged;

                    // Clears the editor's tooth list before memory is freed.
                    WorkAreaVM.DentureEditorVM.toothBlockReferenceList = null;
                    Common.Helper.FreeMemory();

                    RefreshPlanStatus();

                    // Measurement and clinical data are loaded and their play bar status refreshed
                    // only when PatientStatus is true and at least one insert step exists.
                    if (Common.Helper.PatientStatus() && WorkAreaVM.MainWindowVM.AllInsertSteps.Count > 0)
                    {
                        InsertMeasureViewModel.LoadData();
                        InsertClinicalViewModel.LoadData();

                        WorkAreaVM.MainWindowVM.PlayBarVM.RefreshMeasureStatus();
                        WorkAreaVM.MainWindowVM.PlayBarVM.RefreshDiagnosticsStatus();
                    }

                    // Shows gingiva step 0, one of the surfaces added hidden earlier.
                    RefreshGingivalByIndex(ActiveViewportLayout, 0);

                    // The loading flag is cleared before OnViewLoaded and the final background
                    // view load start.
                    WorkAreaVM.MainWindowVM.IsPlanOnloading = false;

                    Common.Helper.FreeMemory();

                    OnViewLoaded(Countdown(LoadingType.SkullMeasure));

                    LoadingViewByAsync();
                }
                else
                {
                    WorkAreaVM.MainWindowVM.IsPlanOnloading = false;
                    throw e.Error;
                }
            }
            catch (Exception ex)
            {
                Common.Helper.FreeMemory();
                Common.Helper.Log(ex.ToString(), ex.StackTrace);

                throw ex;
            }
        }

        /// <summary>
        /// 加载完成后的后台任务
        /// </summary>
        private void LoadingViewByAsync()
        {
            // Unlike the earlier stages, this worker starts with no argument, so its handlers get
            // no DentureControl.
            BackgroundWorker backgroundWorker = new BackgroundWorker();

            backgroundWorker.DoWork += BackgroundViewLoad;
            backgroundWorker.RunWorkerCompleted += BackgroundViewLoad_Completed;

            backgroundWorker.RunWorkerAsync();
        }

        #endregion Background task
    }
}
