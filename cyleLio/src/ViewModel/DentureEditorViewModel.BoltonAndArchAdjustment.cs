/*
 * Holds two editor tools. The first is a Bolton index panel that lists the mesiodistal widths of
 * the upper and lower teeth, measured in the XY plane. The second is a set of arch adjustments.
 * ArchExpandContract moves the teeth in one synchronous call. AdjustArcWidth hands width or depth
 * changes to a BackgroundWorker. Its DoWork step fills the shared IODataBuffer singleton in a
 * fixed order: tooth array first, then the arc measurement, the signed step, and the chosen adjust
 * function. It then returns the buffer's transformations, which the completion handler applies to
 * the tooth blocks and appends to ToothTransDic. UndoArchOperation pushes a snapshot of the arch
 * counters and tooth axes onto the undo stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyleLio.Common;
using cyleLio.Common.Extensions;
using cyleLio.Core.Model;
using cyleLio.Model;
using cymeTo.BoltonIndex;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using cymeTo.MethodAlgorithm;
using cymeTo.MethodAlgorithm.Models;
using cymeTo.UndoRedoManager;
using cymeTo.Core.Helpers;
using cymeTo.Core.Extensions;
using cyleLio.Windows.Controls;
using Helper = cyleLio.Common.Helper;
using Method = cymeTo.MethodAlgorithm.Method;

namespace cyleLio.ViewModel
{
    /// <summary>
    /// 口内义齿的ViewModel
    /// </summary>
    public partial class DentureEditorViewModel : DentureViewerViewModel
    {
        #region BoltonIndex

        /// <summary>
        /// With on true, builds a new panel from the plan's teeth, skipping null entries and
        /// pontics, and adds it to the main grid. With on false, removes the panel held in
        /// boltonIndexView and clears the field; it does nothing if no panel is held.
        /// </summary>
        public void RefreshBoltonIndexView(bool on)
        {
            try
            {
                if (on)
                {
                    List<ToothBase> toothList = new System.Collections.Generic.List<Core.Model.ToothBase>();
                    foreach (var tooth in WorkAreaVM.MainWindowVM.Plan.Denture.Teeth)
                    {
                        if(tooth != null && !(tooth is Pontic))
                        {
                            toothList.Add(tooth);
                        }
                    }
                    boltonIndexView = new BoltonIndexView(toothList);
                    boltonIndexView.UpperBoltonIndexList = new List<UpperToothWidthData>();
                    boltonIndexView.LowerBoltonIndexList = new List<LowerToothWidthData>();
                    int toothNumber = 0;
                    for (int i = 0; i < toothList.Count; i++)
                    {
                        if (toothList[i] != null)
                        {
                            // Num is parsed as an integer, so a non-numeric value throws a
                            // FormatException that leaves the method through the catch below.
                            toothNumber = Convert.ToInt32(toothList[i].Num);
                            // Numbers 3 to 14 go to the upper list and 19 to 30 to the lower list.
                            // Any other number is left out of the panel, and each list keeps the
                            // plan's tooth order.
                            if (toothNumber >= 3 && toothNumber <= 14)
                            {
                                UpperToothWidthData upperData = new UpperToothWidthData();
                                upperData.ToothUpperNum = ToothHelper.Instance.NumAndFDINumConverter(toothList[i].Num);
                                upperData.ToothUpperWidth = GetToothWidth(toothList[i]);
                                boltonIndexView.UpperBoltonIndexList.Add(upperData);
                            }
                            if (toothNumber >= 19 && toothNumber <= 30)
                            {
                                LowerToothWidthData lowerData = new LowerToothWidthData();
                                lowerData.ToothLowerNum = ToothHelper.Instance.NumAndFDINumConverter(toothList[i].Num);
                                lowerData.ToothLowerWidth = GetToothWidth(toothList[i]);
                                boltonIndexView.LowerBoltonIndexList.Add(lowerData);
                            }
                        }
                    }
                    // The off branch removes the panel from this same grid, so both branches must
                    // use the same parent.
                    Helper.GetMainWindow().wa.viewportLayouts.main_grid.Children.Add(boltonIndexView);
                }
                else if (boltonIndexView != null)
                {
                    Helper.GetMainWindow().wa.viewportLayouts.main_grid.Children.Remove(boltonIndexView);
                    boltonIndexView = null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Prefers the mesial and distal edge points and falls back to the mesial and distal
        /// points. If neither pair is complete it returns 0, so such a tooth still appears in the
        /// panel, with zero width.
        /// </summary>
        private double GetToothWidth(ToothBase toothbase)
        {
            devDept.Geometry.Point3D Mesialpoint, Distalpoint;
            if (toothbase.MesialEdgePoint != null && toothbase.DistalEdgePoint != null)
            {
                Mesialpoint = toothbase.MesialEdgePoint;
                Distalpoint = toothbase.DistalEdgePoint;
            }
            else if (toothbase.MesialPoint != null && toothbase.DistalPoint != null)
            {
                Mesialpoint = toothbase.MesialPoint;
                Distalpoint = toothbase.DistalPoint;
            }
            else
            {
                return 0;
            }

            // Z is dropped before measuring. For example, mesial (1,2,5) and distal (4,6,0) become
            // (1,2,0) and (4,6,0), giving a width of 5 rather than the 3D distance.
            return Point3D.Distance(new Point3D(Mesialpoint.X, Mesialpoint.Y, 0), new Point3D(Distalpoint.X, Distalpoint.Y, 0));
        }

        #endregion


        /// <summary>
        /// Both close helpers only switch their display off through the matching toggle.
        /// </summary>
        private void CloseArchWidth() 
        {
            ToggleArchWidth(false);
        }

        private void CloseOverjetAndOverbite() 
        {
            ToggleOverjetAndOverbite(false);
        }

        #region 调弓算法

        protected internal void EndEditArch() 
        {
        }

        /// <summary>
        /// Expand gives a step of +0.2 and contract -0.2. The same signed value goes to the
        /// algorithm and to the treatment record. The algorithm also receives ToothTransDic, which
        /// the worker path here appends to as well.
        /// </summary>
        public void ArchExpandContract(bool expand, ArchExpandConstractMode mode)
        {
            // Checked before anything moves, so a missing final step leaves the teeth and the
            // record untouched.
            if (DoctorFinalStep == null) 
            {
                throw new ArgumentNullException(ExceptionInfoHelper.GetExceptionInfoWithParameter("DoctorFinalStep", "DentureEditorVM.ArchExpandContract"));
            }
            //调弓
            Algorithms.algorithm3d.ArchExpandOrContract((expand ? 1 : -1) * 0.2, mode, ActiveViewportLayout, ToothTransDic);
            // The mode is recorded as its integer value next to the signed step.
            Plan.Record.GenerateToothArcComments((int)mode, (expand ? 1 : -1) * 0.2);//矫治记录申明
            UpdateDoctorStep(DoctorFinalStep);
        }

        /// <summary>
        /// Starts the tooth computation on a BackgroundWorker and returns at once. The three flags
        /// travel as an object array whose order, expand, depth, upper, ArchAdjustWorker_DoWork
        /// reads back by index.
        /// </summary>
        public void AdjustArcWidth(bool expand, bool depth, bool upper)
        {
            object[] commArgs = new object[3] { expand, depth, upper };
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.ArchAdjustWorker_DoWork);
            worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.ArchAdjustWorker_RunWorkerCompleted);
            worker.RunWorkerAsync(commArgs);
            // The counters change by one per call right away, before and regardless of the
            // worker's result. For example, two upper-width expands and one contract leave
            // UpperArchWidth up by 1.
            if (upper)
            {
                if (depth)
                {
                    UpperArchHeight += expand ? 1 : -1;
                }
                else
                {
                    UpperArchWidth += expand ? 1 : -1;
                }
            }
            else
            {
                if (depth)
                {
                    LowerArchHeight += expand ? 1 : -1;
                }
                else
                {
                    LowerArchWidth += expand ? 1 : -1;
                }
            }
            // All four counters are written to the record on every call, not only the one just
            // changed.
            Plan.Record.GenerateToothArcComments(UpperArchWidth, UpperArchHeight, LowerArchWidth, LowerArchHeight);
        }


        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, which lets the handler touch
        /// the viewport and the edit bar.
        /// </summary>
        private void ArchAdjustWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On a worker failure, the four edit-bar click flags are reset and the wait tip is
            // hidden before the error is thrown again.
            if (e.Error != null)
            {
                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ArchExpandWidthIsOnceClick = true;
                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ArchExpandHeightIsOnceClick = true;
                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ArchContractWidthIsOnceClick = true;
                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ArchContractHeightIsOnceClick = true;
                Helper.ShowWaitTip(Visibility.Collapsed);
                throw e.Error;
            }
            try
            {
                object[] resultArgs = e.Result as object[];
                bool upper = (bool)resultArgs[0];
                ToothTransformation[] transList = resultArgs[1] as ToothTransformation[];

                // Blocks are matched by converted tooth number, so a transformation for a tooth
                // with no block is skipped.
                var list = ActiveViewportLayout.ToothBlockReferenceList();
                for (int i = 0; i < transList.Length; i++)
                {
                    if (transList[i] != null)
                    {
                        // The algorithm's tooth number (FDI) and the block's tooth number are
                        // compared through the same converter.
                        int toothNumber = ToothHelper.Instance.NumAndFDINumConverter(transList[i].ToothNumber);

                        // SingleOrDefault throws if two blocks share a number. That exception goes to
                        // the catch, which undoes the operation.
                        var blockRef = list.Where(x => ToothHelper.Instance.NumAndFDINumConverter(x.EntityRefed.Num) == toothNumber).SingleOrDefault();
                        if (blockRef != null)
                        {
                            blockRef.TransformBy(transList[i].TransValue);
                            // A block's first transformation creates its list, and later ones are
                            // appended. The dictionary therefore keeps every move in order, keyed
                            // by the tooth entity's Id.
                            if (!ToothTransDic.Keys.Contains(blockRef.EntityRefed.Id)) 
                            {
                                ToothTransDic[blockRef.EntityRefed.Id] = new List<devDept.Geometry.Transformation>();
                            }
                            ToothTransDic[blockRef.EntityRefed.Id].Add(transList[i].TransValue);
                        }
                    }
                }
                // Redraws only after all transformations are applied.
                ActiveViewportLayout.Invalidate();

                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ArchExpandWidthIsOnceClick = true;
                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ArchExpandHeightIsOnceClick = true;
                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ArchContractWidthIsOnceClick = true;
                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ArchContractHeightIsOnceClick = true;
            }
            catch (Exception)
            {
                // Any failure while applying, including a duplicate match, undoes the operation.
                UndoOperation();
            }
            finally
            {
                // Runs on success and on a caught failure alike, so the edit bar is always
                // re-armed and the wait tip hidden.
                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ArchExpandWidthIsOnceClick = true;
                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ArchExpandHeightIsOnceClick = true;
                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ArchContractWidthIsOnceClick = true;
                cyleLio.Common.Helper.GetMainWindow().wa.viewportLayouts.EditBar3D.ArchContractHeightIsOnceClick = true;
                Helper.ShowWaitTip(Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Runs on the worker thread. Its input is the array from AdjustArcWidth, and its result is
        /// a two-element array, upper flag then transformations, which the completion handler reads
        /// by position.
        /// </summary>
        private void ArchAdjustWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] commArgs = e.Argument as object[];
            bool expand = (bool)commArgs[0];
            bool depth = (bool)commArgs[1];
            bool upper = (bool)commArgs[2];

            IODataBuffer instance = IODataBuffer.Instance;
            // Holds 32 slots, one per tooth position. Positions with no block stay null.
            cymeTo.MethodAlgorithm.Tooth[] toothArray = new cymeTo.MethodAlgorithm.Tooth[32];
            var list = ActiveViewportLayout.ToothBlockReferenceList();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null)
                {
                    // The converted number minus one is the slot, so 1 lands in slot 0 and 32 in
                    // slot 31. A value outside 1 to 32 throws, and the error reaches the
                    // completion handler.
                    int toothNum = ToothHelper.Instance.NumAndFDINumConverter(list[i].Num)-1;
                    toothArray[toothNum] = new cymeTo.MethodAlgorithm.Tooth(Helper.ConvertToothNum(list[i].Num), (devDept.Eyeshot.Entities.Mesh)list[i].EntityRefed, list[i].Position, list[i].BuccalVectorAxisX, list[i].DistalVectorAxisY, list[i].ExtrusionVectorAxisZ, "");
                    // The facial axis point is stored as an index into the tooth's own mesh, found
                    // with Point2Index.
                    toothArray[toothNum].featurePoints.Add(cymeTo.MethodAlgorithm.FeaturePoints.FacialAxisPoint, toothArray[toothNum].Point2Index(list[i].FacialAxisPoint));
                }
            }
            // The buffer is a shared singleton, so the tooth array must be in place before the arc
            // measurement and the adjust call below.
            instance.ToothList = toothArray;

            Method.Measurement.GetArc();
            if (instance.InputDoubleList == null)
            {
                instance.InputDoubleList = new List<double>();
            }
            // The signed step, ±0.2, is inserted at the front of the input list. Earlier entries
            // stay behind it.
            instance.InputDoubleList.Insert(0, (expand ? 1 : -1) * 0.2);

            if (upper)
            {
                if (depth)
                {
                    Method.Function.Instance.AdjustUpperArcDepth();
                }
                else
                {
                    Method.Function.Instance.AdjustUpperArcWidth();
                }
            }
            else
            {
                if (depth)
                {
                    Method.Function.Instance.AdjustLowerArcDepth();
                }
                else
                {
                    Method.Function.Instance.AdjustLowerArcWidth();
                }
            }
            // TransList is taken from the same buffer after the adjust call has run.
            e.Result = new object[2] { upper, instance.TransList };
        }

        #endregion

        /// <summary>
        /// 撤消调弓动作
        /// </summary>
        public void UndoArchOperation()
        {
            // Captures the current arch counters so the pushed operation can restore them.
            ArchObj undoArch = new ArchObj();
            undoArch.UpperArchWidth = UpperArchWidth;
            undoArch.UpperArchHeight = UpperArchHeight;
            undoArch.LowerArchWidth = LowerArchWidth;
            undoArch.LowerArchHeight = LowerArchHeight;
            // Only blocks whose entity has a non-empty Num are captured.
            foreach (var blockRef in ActiveViewportLayout.Entities.OfType<ToothBlockReference>().Where(x => !string.IsNullOrEmpty(x.EntityRefed.Num)).ToList())
            {
                // The axis dictionary is created on the first tooth, so with no numbered teeth it
                // stays null.
                if(undoArch.Axis == null)
                {
                    undoArch.Axis = new Dictionary<string, LocalAxis>();
                }
                var refe = blockRef.EntityRefed;
                // Position and the three vectors are deep-cloned, so later moves of the tooth do
                // not change the snapshot. Adding a second block with the same Id throws.
                LocalAxis toothAxis = new LocalAxis(refe.Position.DeepClone(), refe.BuccalVector.DeepClone(),refe.DistalVector.DeepClone(),refe.ExtrusionVector.DeepClone());
                undoArch.Axis.Add(refe.Id, toothAxis);
            }
            // Undo puts every tooth and the arch sizes back to this snapshot and pushes the change
            // again for redo.
            UndoRedoManager.Instance().Push(ToothArchCancelOperation, undoArch, "");    
        }    
    }
}
