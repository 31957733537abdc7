/*
 * Hides IPR site markers whose teeth are outside the visible part of the active viewport while the
 * user rotates, and copies measurement points into and out of MeasurePoints. It also loads a
 * patient's teeth in a chain of two BackgroundWorker runs. ReadPatientStructure builds the tooth
 * pieces off the UI thread. Its completion handler may replay insert steps while keeping the arch
 * curves, gingiva UV strings and measure points as they were, then starts ProcessPatientStructure,
 * whose result goes to ShowPatientStructure. On a worker error each completion handler clears
 * IsPlanOnloading, and any exception it meets is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using cyleLio.Model;
using cyleLio.Common;
using cyleLio.Core.Model;
using System.ComponentModel;
using cyleLio.Core;
using cymeTo.SkullMeasurements.Model;
using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Geometry;
using cyleLio.Windows;
using cyleLio.Windows.Controls;
using cymeTo.StaticGingiva;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using cymeTo.Core;
using cymeTo.Core.Extensions;
using cymeTo.Algorithm3D.Model;
using System.Diagnostics;
using cyleLio.Properties;

namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        #region 相机事件传递
        #region  触发模型上的鼠标拖动，进行相机操作

        /// <summary>
        /// Acts only during a left-button drag in Rotate mode.
        /// </summary>
        private void _3d_MouseMove(object sender, MouseEventArgs e)
        {
            if (ActiveViewportLayout.ActionMode != actionType.Rotate)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // lastWheelZoomTime is reset after each refresh, so a drag refreshes at most once per
            // 500 ms: a move 300 ms after the last refresh is ignored, and one at 600 ms goes
            // through.
            System.TimeSpan expendTime = DateTime.Now - lastWheelZoomTime;
            if (expendTime.TotalMilliseconds < 500)
            {
                return;
            }

            SyncAllViewportsWithThis();
            lastWheelZoomTime = DateTime.Now;
        }

        /// <summary>
        /// Sets the Visible flag of each IPR site from what the active viewport can see; it does
        /// nothing while IPR is off.
        /// </summary>
        private void SyncAllViewportsWithThis()
        {
            if (!IsIPROn)
            {
                return;
            }

            var mainWindow = Helper.GetMainWindow();

            // The origin of the active border in main-window coordinates, plus the layout's width
            // and height, gives the rectangle passed to GetAllVisibleEntities, which returns
            // indices into ActiveViewportLayout.Entities.
            System.Windows.Point pointInDeviceUnits = mainWindow.wa.viewportLayouts.borderActive.TranslatePoint(new System.Windows.Point(0, 0), mainWindow);
            int[] selected = ActiveViewportLayout.GetAllVisibleEntities(new System.Drawing.Rectangle((int)pointInDeviceUnits.X, (int)pointInDeviceUnits.Y, (int)ActiveViewportLayout.Width, (int)ActiveViewportLayout.Height), true);

            List<ToothBlockReference> refs = new List<ToothBlockReference>();
            for (int i = 0; i < selected.Length; i++)
            {
                var _ref = ActiveViewportLayout.Entities[selected[i]] as ToothBlockReference;
                if (_ref != null)
                {
                    refs.Add(_ref);
                }
            }

            // Hidden teeth are all ToothBlockReference entities of the layout minus the visible
            // ones, compared with the default equality of ToothBlockReference.
            var otherRefs = ActiveViewportLayout.Entities.Cast<Entity>().Where(t => t is ToothBlockReference).Select(t => t as ToothBlockReference).Except(refs).ToList();
            var IPRSiteInfos = this.IPRSpaceManager.IPRSiteInfos;
            foreach (var item in IPRSiteInfos)
            {
                // A site stays visible only when no hidden tooth matches either of its teeth; e.g.
                // with tooth A visible and tooth B hidden, the A–B site is hidden.
                item.Visible = otherRefs.SingleOrDefault(t => t.ToothId == item.ToothOne.EntityRefed.Id || t.ToothId == item.ToothTwo.EntityRefed.Id) == null;
            }
        }

        #endregion
        #endregion

        #region 从SkullIntactIosPoint界面获取的参考点
        /// <summary>
        /// 返回颌面部测量需要取的几个关键点
        /// </summary>
        private ContrastPoint GetDentalPlanMeasurePoints()
        {
            // Returns null unless PointsIsNotNull holds; SetDentalPlanMeasurePoints changes
            // nothing when given that null.
            if (!MeasurePoints.PointsIsNotNull())
            {
                return null;
            }
            else
            {
                // Each of the twelve points is cast to StandardMPoint and passed through Clone, so
                // the result holds what Clone returns, not the MeasurePoints objects themselves.
                return new ContrastPoint(0)
                {
                    SaddlePoint = (StandardMPoint)(MeasurePoints.SaddlePoint as StandardMPoint).Clone(),
                    NasalPoint = (StandardMPoint)(MeasurePoints.NasalPoint as StandardMPoint).Clone(),
                    EarPoint = (StandardMPoint)(MeasurePoints.EarPoint as StandardMPoint).Clone(),
                    UpperSlotPoint = (StandardMPoint)(MeasurePoints.UpperSlotPoint as StandardMPoint).Clone(),
                    UpperIncisorPoint = (StandardMPoint)(MeasurePoints.UpperIncisorPoint as StandardMPoint).Clone(),
                    UpperRootPoint = (StandardMPoint)(MeasurePoints.UpperRootPoint as StandardMPoint).Clone(),
                    OrbitalPoint = (StandardMPoint)(MeasurePoints.OrbitalPoint as StandardMPoint).Clone(),
                    LowerSlotPoint = (StandardMPoint)(MeasurePoints.LowerSlotPoint as StandardMPoint).Clone(),
                    LowerIncisorPoint = (StandardMPoint)(MeasurePoints.LowerIncisorPoint as StandardMPoint).Clone(),
                    LowerRootPoint = (StandardMPoint)(MeasurePoints.LowerRootPoint as StandardMPoint).Clone(),
                    ChinPoint = (StandardMPoint)(MeasurePoints.ChinPoint as StandardMPoint).Clone(),
                    LowerAnglePoint = (StandardMPoint)(MeasurePoints.LowerAnglePoint as StandardMPoint).Clone()
                };
            }
        }

        /// <summary>
        /// IOS界面设置参考点
        /// </summary>
        public void SetDentalPlanMeasurePoints(ContrastPoint points)
        {
            // A null argument is ignored; otherwise only non-null points overwrite MeasurePoints,
            // each with a clone, so a partly filled ContrastPoint leaves the other stored points
            // as they were.
            if (points == null)
            {
                return;
            }

            if (points.SaddlePoint != null)
            {
                MeasurePoints.SaddlePoint = (StandardMPoint)(points.SaddlePoint as StandardMPoint).Clone();
            }

            if (points.NasalPoint != null)
            {
                MeasurePoints.NasalPoint = (StandardMPoint)(points.NasalPoint as StandardMPoint).Clone();
            }

            if (points.EarPoint != null)
            {
                MeasurePoints.EarPoint = (StandardMPoint)(points.EarPoint as StandardMPoint).Clone();
            }

            if (points.UpperSlotPoint != null)
            {
                MeasurePoints.UpperSlotPoint = (StandardMPoint)(points.UpperSlotPoint as StandardMPoint).Clone();
            }

            if (points.UpperIncisorPoint != null)
            {
                MeasurePoints.UpperIncisorPoint = (StandardMPoint)(points.UpperIncisorPoint as StandardMPoint).Clone();
            }

            if (points.UpperRootPoint != null)
            {
                MeasurePoints.UpperRootPoint = (StandardMPoint)(points.UpperRootPoint as StandardMPoint).Clone();
            }

            if (points.OrbitalPoint != null)
            {
                MeasurePoints.OrbitalPoint = (StandardMPoint)(points.OrbitalPoint as StandardMPoint).Clone();
            }

            if (points.LowerSlotPoint != null)
            {
                MeasurePoints.LowerSlotPoint = (StandardMPoint)(points.LowerSlotPoint as StandardMPoint).Clone();
            }

            if (points.LowerIncisorPoint != null)
            {
                MeasurePoints.LowerIncisorPoint = (StandardMPoint)(points.LowerIncisorPoint as StandardMPoint).Clone();
            }

            if (points.LowerRootPoint != null)
            {
                MeasurePoints.LowerRootPoint = (StandardMPoint)(points.LowerRootPoint as StandardMPoint).Clone();
            }

            if (points.ChinPoint != null)
            {
                MeasurePoints.ChinPoint = (StandardMPoint)(points.ChinPoint as StandardMPoint).Clone();
            }

            if (points.LowerAnglePoint != null)
            {
                MeasurePoints.LowerAnglePoint = (StandardMPoint)(points.LowerAnglePoint as StandardMPoint).Clone();
            }
        }
        #endregion

        #region 从数据层读牙颌模型

        /// <summary>
        /// 控制托盘Bar  Diagnsosis  Measure
        /// </summary>
        private void SetDiagnsosisBarAndMeasureBotton()
        {
            // Either mode being on swaps the edit bar for the diagnosis/measure bar; after each
            // call exactly one of the two is visible.
            if (IsMeasureOn || IsDiagnosticsOn)
            {
                EditBarVisiable = Visibility.Collapsed;
                DiagnonsisOrMeasureVisiable = Visibility.Visible;
            }
            else
            {
                EditBarVisiable = Visibility.Visible;
                DiagnonsisOrMeasureVisiable = Visibility.Collapsed;
            }
        }
        private void ReadPatientStructure(DentureControl denture)
        {
            // DoWork runs on a worker thread and gets the denture as e.Argument; the completion
            // handler then receives the object array that DoWork stores in e.Result.
            BackgroundWorker backworker = new BackgroundWorker();
            backworker.DoWork += new DoWorkEventHandler(ReadPatientStructure_DoWork);
            backworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ReadPatientStructure_RunWorkerCompleted);
            backworker.RunWorkerAsync(denture);
        }

        #endregion

        private void ReadPatientStructure_DoWork(object sender, DoWorkEventArgs e)
        {
            DentureControl denture;
            List<ToothBase> tooth;
            List<ToothBlockReference> refs;
            // ProgressTip is set from the worker thread; the empty Dispatcher.Invoke that follows
            // blocks until the UI thread has run it, before any tooth pieces are built.
            WorkAreaVM.MainWindowVM.ProgressTip = Rs.GetStringValue("AddReferToActivePatient");
            App.Current.Dispatcher.Invoke(new Action(delegate
            {
            }));
            denture = e.Argument as DentureControl;
            tooth = new List<ToothBase>();
            // The tooth list created above is replaced by the out value. Only the list filled by
            // CreatePieces is passed on.
            refs = CreatePieces(denture, out tooth);
            // The gallery view modes' other viewports get the same teeth in blocks of their own,
            // added on the UI thread as the active one's are; each CreatePieces call lists the
            // missing teeth again, so only the first call's entries are kept.
            int lackedCount = Plan.LackedTooth.Count;
            foreach (var viewportLayout in AllViewportLayouts.Where(v => v != denture))
            {
                var pieces = CreatePieces(viewportLayout, out _);
                App.Current.Dispatcher.Invoke(new Action(delegate { viewportLayout.Entities.AddRange(pieces); }));
            }
            // E.g. if the first call leaves 3 lacked teeth and two other viewports each add 3
            // more, Count reaches 9 and index 3 is removed six times.
            while (Plan.LackedTooth.Count > lackedCount)
                Plan.LackedTooth.RemoveAt(lackedCount);
            // The completion handler forwards this array, in the order denture, tooth list,
            // references, unchanged to ProcessPatientStructure.
            e.Result = new object[] { denture, tooth, refs };
        }

        #region 实体显示其位置
        /// <summary>
        /// Draws a local axis in the active viewport for each non-null tooth reference. Teeth
        /// numbered up to 16 use the referenced entity's position and its distal, buccal and
        /// extrusion vectors; higher numbers use the reference's own ToothAxix frame.
        /// </summary>
        void ShowPositionAxix(List<ToothBlockReference> refers)
        {
            foreach (var item in refers)
            {
                if (item != null && item.Num.ToInt32() <= 16)
                {
                    Axis ax = new Axis(item.EntityRefed.Position, item.EntityRefed.DistalVector, item.EntityRefed.BuccalVector, item.EntityRefed.ExtrusionVector);
                    ax.ShowAxis(ActiveViewportLayout, 5, 1, 0.02, 0.15);
                }

                if (item != null && item.Num.ToInt32() > 16)
                {
                    Axis ax = new Axis(item.ToothAxix.OriginalPoint, item.ToothAxix.AxisX, item.ToothAxix.AxisY, item.ToothAxix.AxisZ);
                    ax.ShowAxis(ActiveViewportLayout, 5, 1, 0.02, 0.15);
                }
            }
        }
        #endregion

        private void ReadPatientStructure_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    var result = e.Result as object[];

                    if (Helper.PatientStatus())
                    {
                        // The measure points, gingiva UV strings and arch curve strings are
                        // captured before the insert steps are replayed and written back
                        // afterwards, so whatever LoadInsertModel leaves in them is replaced by
                        // the values held before the loop.
                        var ocp = GetDentalPlanMeasurePoints();
                        string upperUv = Dent.UpperGingivaUV;
                        string lowerUv = Dent.LowerGingivaUV;

                        string upperAc = Dent.UpperArchCurve;
                        string lowerAc = Dent.LowerArchCurve;
                        foreach (var item in WorkAreaVM.MainWindowVM.AllInsertSteps)
                        {
                            LoadInsertModel(item.step_insert);
                        }
                        Dent.UpperArchCurve = upperAc;
                        Dent.LowerArchCurve = lowerAc;
                        Dent.UpperGingivaUV = upperUv;
                        Dent.LowerGingivaUV = lowerUv;
                        SetDentalPlanMeasurePoints(ocp);
                    }

                    // Runs whether or not PatientStatus held, and passes the worker's object array
                    // on unchanged.
                    ProcessPatientStructure(result);
                }
                else
                {
                    WorkAreaVM.MainWindowVM.IsPlanOnloading = false;
                    // Rethrowing lands in the catch below, so a worker error also starts the error
                    // flow and is logged before it propagates.
                    throw e.Error;
                }
            }
            catch (Exception ex)
            {
                SusFlowHelper.StartFlow("BigError", 31540);
                Helper.Log(ex.Message, ex.StackTrace);
                throw ex;
            }
        }

        private void ProcessPatientStructure(object[] result)
        {
            // Second background stage: the object array from the first stage becomes its argument.
            BackgroundWorker backworker = new BackgroundWorker();
            backworker.DoWork += new DoWorkEventHandler(ProcessPatientStructure_DoWork);
            backworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ProcessPatientStructure_RunWorkerCompleted);
            backworker.RunWorkerAsync(result);
        }

        private void ProcessPatientStructure_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    var result = e.Result as object[];
                    // ShowPatientStructure receives whatever ProcessPatientStructure_DoWork stored
                    // in e.Result, cast to object[].
                    ShowPatientStructure(result);
                }
                else
                {
                    WorkAreaVM.MainWindowVM.IsPlanOnloading = false;
                    // As in the first stage, only a worker error clears IsPlanOnloading; an
                    // exception from ShowPatientStructure goes straight to the catch, which logs
                    // and rethrows it.
                    throw e.Error;
                }
            }
            catch (Exception ex)
            {
                SusFlowHelper.StartFlow("BigError", 31540);
                Helper.Log(ex.Message, ex.StackTrace);
                throw ex;
            }
        }
    }
}
