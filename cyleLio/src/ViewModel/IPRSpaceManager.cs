/*
 * Computes and stores signed gap or IPR values between neighbouring teeth on a 32-position arch,
 * numbered 1 to 32 with 1 to 16 treated as one arch and 17 to 32 as the other.
 * GenerationIprSiteInfos pairs each present tooth with the next present tooth on the same arch.
 * GetSingleIPRSpaceValue measures each pair from tooth vertices and arch planes held in the
 * IODataBuffer singleton, and the update methods subtract any baseline IPR kept in
 * FirstIprSiteInfos before writing IPR or TrueValue back onto the site. CloseSingleIPROrSpace
 * writes two tooth indices and a target value into IODataBuffer and invokes a named algorithm
 * method. It then reads the resulting ToothTransformation array back by reflection, applies it to
 * the tooth references and appends it to the editor's ToothTransDic, so these steps must run in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Properties;
using cymeTo.Core.Extensions;
using cymeTo.MethodAlgorithm;
using cymeTo.MethodAlgorithm.Models;
using Point2D = devDept.Geometry.Point2D;
using PointExtension = devDept.Geometry.Point3D;
using Tooth = cymeTo.MethodAlgorithm.Tooth;
using ToothBaseBlockReference = cyleLio.Core.Model.ToothBaseBlockReference;
using VectorExtension = devDept.Geometry.Vector3D;
using cyleLio.Core;
using cymeTo.MethodAlgorithm.Method;
using MessageBoxButton = cyleLio.Common.MessageBoxButton;
using MessageBoxImage = cyleLio.Common.MessageBoxImage;
using ToothBase = cyleLio.Core.Model.ToothBase;
using ToothBlockReference = cyleLio.Model.ToothBlockReference;

namespace cyleLio.ViewModel
{
    public class IPRSpaceManager : ViewModelBase
    {
        public delegate void ChildThreadExceptionEventHandler(Exception ex);
        /// <summary>
        /// Raised only through ApplyChildThreadExceptionEvent; GetAllIPRSpaceValueWithDentalKind
        /// subscribes a handler that shows the calculating-overtime message box.
        /// </summary>
        public event ChildThreadExceptionEventHandler ChildThreadExceptionEvent;        //子线程异常事件
        private void ApplyChildThreadExceptionEvent(Exception ex)
        {
            // The null-conditional invoke makes raising the event with no subscriber a no-op.
            ChildThreadExceptionEvent?.Invoke(ex);
        }

        #region member

        #region IPRSiteInfos

        private ObservableCollection<IPRSiteInfo> iprSiteInfos;
        /// <summary> 
        /// IPRSiteInfos 
        /// </summary> 
        public ObservableCollection<IPRSiteInfo> IPRSiteInfos
        {
            get { return iprSiteInfos; }
            set
            {
                // Change notification is raised only when a different collection reference is
                // assigned, not when items inside the collection change.
                if (iprSiteInfos != value)
                {
                    iprSiteInfos = value;
                    OnPropertyChanged("IPRSiteInfos");
                }
            }
        }

        #endregion

        private bool isMaxValueOn;
        public bool IsMaxValueOn
        {
            get
            {
                return isMaxValueOn;
            }

            set
            {
                if (isMaxValueOn != value)
                {
                    isMaxValueOn = value;
                    OnPropertyChanged(nameof(IsMaxValueOn));
                }
            }
        }

        #region FirstIprSiteInfos

        private List<IPRSiteInfo> firstIprSiteInfos;
        /// <summary> 
        /// FirstIprSiteInfos 
        /// </summary> 
        public List<IPRSiteInfo> FirstIprSiteInfos
        {
            get { return firstIprSiteInfos; }
            set
            {
                // Assigning the same list reference again does nothing; assigning null clears the
                // baseline so the update methods skip baseline subtraction.
                if (firstIprSiteInfos != value)
                {
                    if (value == null)
                    {
                        firstIprSiteInfos = null;
                        return;
                    }
                    // Builds a fresh snapshot: each entry shares the tooth references but gets a
                    // new IPR object carrying Tooth1Num, Tooth2Num and Value. Later edits to the
                    // source list's IPR objects therefore do not alter the baseline.
                    firstIprSiteInfos = new List<IPRSiteInfo>();
                    for (int i = 0; i < value.Count; i++)
                    {
                        try
                        {
                            var iprSiteInfo = new IPRSiteInfo()
                            {
                                ToothOne = value[i].ToothOne,
                                ToothTwo = value[i].ToothTwo,
                                IPR = value[i].IPR == null ? null : new IPR(value[i].IPR.Tooth1Num, value[i].IPR.Tooth2Num, 0) { Value = value[i].IPR.Value }
                            };
                            firstIprSiteInfos.Add(iprSiteInfo);
                        }
                        catch (Exception)
                        {
                            // An entry that fails to copy is left out of the snapshot; the
                            // debugger breaks only when one is attached.
                            if (Debugger.IsAttached) Debugger.Break();
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Static, so every IPRSpaceManager instance shares the same maximum.
        /// </summary>
        private static double maxIprValue = 0.5;
        public static double MaxIprValue
        {
            get { return maxIprValue; }
            set { maxIprValue = value; }
        }
        #endregion




        #region constructor
        public IPRSpaceManager()
        { }


        #endregion




        /// <summary>
        /// 用一个Parallel.ForEach循环来计算出IPR间隙
        /// </summary>
        /// <param name="iprSiteInfos"></param>
        /// <param name="dentalKind"></param>
        /// <param name="IsFirst"></param>
        public void GetAllIPRSpaceValueWithDentalKind(ObservableCollection<IPRSiteInfo> iprSiteInfos, DentalUpperLowerKind dentalKind, bool IsFirst = false)
        {
            // The token cancels after 20000 ms. Parallel.ForEach observes it between iterations
            // and then throws OperationCanceledException, which the first catch turns into the
            // overtime message.
            var cts = new CancellationTokenSource(20000);
            ParallelOptions myPo = new ParallelOptions();
            myPo.CancellationToken = cts.Token;
            ChildThreadExceptionEvent += ex => Common.Helper.MessageBox(Rs.GetStringValue("Info_CalculatingOvertimeRestart"), MessageBoxButton.OK, MessageBoxImage.Error);
            try
            {
                Parallel.ForEach(iprSiteInfos, myPo, item =>
                {
                    // Skips sites on the other arch; any other DentalUpperLowerKind value
                    // processes every site.
                    if ((dentalKind == DentalUpperLowerKind.Upper && !item.IsUpper) || (dentalKind == DentalUpperLowerKind.Lower && item.IsUpper))
                    {
                        return;
                    }
                    // The sites are handled concurrently, and each iteration writes only to its
                    // own item.
                    double value = GetSingleIPRSpaceValue(item);        //计算两颗牙之间的间隙
                    if (FirstIprSiteInfos != null)
                    {
                        // Baseline lookup matches the site by the referenced entities' numbers;
                        // SingleOrDefault throws if the baseline holds two entries for the same
                        // pair.
                        IPRSiteInfo _iprSiteInfo = FirstIprSiteInfos.Where(t => t.ToothOne.EntityRefed.Num == item.ToothOne.EntityRefed.Num && t.ToothTwo.EntityRefed.Num == item.ToothTwo.EntityRefed.Num).SingleOrDefault();
                        if (_iprSiteInfo != null)
                        {
                            // Only a baseline marked IsIPR is subtracted. For example, a measured
                            // 0.30 with a baseline IPR of 0.20 leaves 0.10.
                            if (_iprSiteInfo.IPR != null && _iprSiteInfo.IPR.IsIPR)
                                value -= _iprSiteInfo.IPR.Value;
                        }
                    }
                    // A NaN result, meaning no overlapping grid cells, fails this comparison and
                    // so ends up in TrueValue with IPR cleared.
                    if (Math.Abs(value) >= Common.Helper.IPROrSpaceMinAbsValue)
                    {
                        if (item.IPR == null)
                        {
                            item.IPR = new IPR();
                        }
                        // IprIndex is reset to -1 here; the single-tooth update methods leave it
                        // unchanged.
                        item.IPR.IprIndex = -1;
                        item.IPR.Value = value;
                    }
                    else
                    {
                        // Below the threshold the value is kept only as TrueValue and the site
                        // loses its IPR object.
                        item.TrueValue = value;
                        item.IPR = null;
                    }
                });
            }
            catch (System.OperationCanceledException e)
            {
                Common.Helper.MessageBox(Rs.GetStringValue("Info_CalculatingOvertimeRestart"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw e;
            }
        }

        /// <summary>
        /// 当牙齿移动后，更新其左右两侧的IPR间隙
        /// </summary>
        /// <param name="num"></param>
        /// <param name="im"></param>
        /// <param name="tmesh"></param>
        /// <param name="teeth"></param>
        public void UpdateAdjacentIPRSpaceWithTooth(int num, IPRSpaceManager im, List<ToothBlockReference> tmesh = null, List<ToothBlockReference> teeth = null)
        {
            // Finds the site where the tooth is the first member and the one where it is the
            // second. The number is parsed with Convert.ToInt32, and SingleOrDefault throws if
            // more than one site matches. The sites are searched in im's collection, but the
            // baseline comes from this instance.
            IPRSiteInfo previousIPRInfo = im.IPRSiteInfos.SingleOrDefault(info => Convert.ToInt32(info.ToothOne.Num) == num);
            IPRSiteInfo nextIPRInfo = im.IPRSiteInfos.SingleOrDefault(info => Convert.ToInt32(info.ToothTwo.Num) == num);

            // Both neighbouring sites are measured in parallel; a tooth at the end of an arch
            // yields a null entry, which the body skips.
            Parallel.ForEach(new List<IPRSiteInfo> { previousIPRInfo, nextIPRInfo },
            info =>
            {
                if (info == null) return;
                double value = GetSingleIPRSpaceValue(info);        //计算两颗牙之间的间隙
                if (FirstIprSiteInfos != null)
                {
                    IPRSiteInfo _iprSiteInfo = FirstIprSiteInfos.Where(t => t.ToothOne.EntityRefed.Num == info.ToothOne.EntityRefed.Num && t.ToothTwo.EntityRefed.Num == info.ToothTwo.EntityRefed.Num).SingleOrDefault();
                    if (_iprSiteInfo != null)
                    {
                        if (_iprSiteInfo.IPR != null && _iprSiteInfo.IPR.IsIPR)
                            value -= _iprSiteInfo.IPR.Value;
                    }
                }
                if (Math.Abs(value) >= Common.Helper.IPROrSpaceMinAbsValue)
                {
                    if (info.IPR == null)
                        info.IPR = new IPR();
                    info.IPR.Value = value;
                }
                else
                {
                    info.IPR = null;
                    info.TrueValue = value;
                }
            });
            // NoticePositionChanged runs after the parallel loop has finished, on the calling
            // thread.
            if (previousIPRInfo != null)
            {
                previousIPRInfo.NoticePositionChanged();
            }
            if (nextIPRInfo != null)
            {
                nextIPRInfo.NoticePositionChanged();
            }
        }
        /// <summary>
        /// 当牙齿移动后，更新其左右两侧的IPR间隙
        /// </summary>
        /// <param name="tooth"></param>
        /// <param name="IPRSiteInfos"></param>
        public void UpdateAdjacentIPRSpaceWithTooth(ToothBlockReference tooth, ObservableCollection<IPRSiteInfo> IPRSiteInfos)
        {
            // Matches sites by comparing the Num strings directly, without parsing them.
            IPRSiteInfo previousIPRInfo = IPRSiteInfos.SingleOrDefault(info => info.ToothOne.Num == tooth.Num);
            IPRSiteInfo nextIPRInfo = IPRSiteInfos.SingleOrDefault(info => info.ToothTwo.Num == tooth.Num);

            Parallel.ForEach(new List<IPRSiteInfo> { previousIPRInfo, nextIPRInfo },
            info =>
            {
                if (info == null) return;
                double value = GetSingleIPRSpaceValue(info);        //计算两颗牙之间的间隙
                // The threshold is applied to the change from ProValue, but above it IPR.Value
                // receives the raw measurement. For example, with ProValue 0.30 a measurement of
                // 0.32 gives a 0.02 difference. If that is below the threshold, TrueValue becomes
                // 0.02 and the existing IPR object is left untouched.
                if (Math.Abs(value - info.ProValue) >= Common.Helper.IPROrSpaceMinAbsValue)
                {
                    if (info.IPR == null)
                        info.IPR = new IPR();
                    info.IPR.Value = value;
                }
                else
                {
                    info.TrueValue = value - info.ProValue;
                }
            });

            if (previousIPRInfo != null)
            {
                previousIPRInfo.NoticePositionChanged();
            }
            if (nextIPRInfo != null)
            {
                nextIPRInfo.NoticePositionChanged();
            }
        }

        /// <summary>
        /// 关闭指定位置的IPR或间隙
        /// </summary>
        /// <param name="iprSiteInfo"></param>
        /// <param name="toothList"></param>
        /// <param name="value"></param>
        public void CloseSingleIPROrSpace(IPRSiteInfo iprSiteInfo, List<ToothBlockReference> toothList, double value = 0)
        {
            // Fills IODataBuffer with the pair's zero-based indices and the target value; this
            // must precede InvokeMethod, which reads those inputs.
            ApplyTransToIODataBuffer(iprSiteInfo, value);
            InvokeMethod("調整牙坯位置", 1);
            // 作用采集数据
            ConvertStringDataOfTransToDoubleData(toothList);
            // Every tooth in the list is refreshed in DesignDataBuffer, including teeth the
            // conversion did not move.
            toothList.ForEach(item => DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(item));

            // Re-measures the pair after the move. The IPR is updated only when the result reaches
            // the threshold; otherwise the site keeps its previous IPR.
            double trueValue = GetSingleIPRSpaceValue(iprSiteInfo);
            if (Math.Abs(trueValue) >= Common.Helper.IPROrSpaceMinAbsValue)
            {
                if (iprSiteInfo.IPR == null)
                {
                    iprSiteInfo.IPR = new IPR();
                }
                iprSiteInfo.IPR.Value = trueValue;
            }

            // The overtime flag is checked only after the whole close sequence has finished.
            if (Function.Instance.IsCalculatingOvertime)
            {
                Common.Helper.MessageBox(Rs.GetStringValue("Info_CalculatingOvertimeRestart"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 根据牙齿列表生成相邻两颗牙的IPR位置信息
        /// </summary>
        /// <param name="toothbaseBrList"></param>
        /// <returns></returns>
        public static List<IPRSiteInfo> GenerationIprSiteInfos(List<ToothBlockReference> toothbaseBrList)
        {
            // Works on a copy so that removing Vacuoles entries does not change the caller's list.
            List<ToothBlockReference> brList = new List<ToothBlockReference>(toothbaseBrList);
            brList.RemoveAll(item => item.EntityRefed is Vacuoles);
            List<IPRSiteInfo> iprSiteInfos = new List<IPRSiteInfo>();
            int i = 1;
            // Walks tooth numbers 1 to 31, and each present tooth starts a pair with the next
            // present number. Number 16 is never a starting tooth, so no pair spans from 16 into
            // 17.
            while (i < 32)
            {
                if (i == 16)
                {
                    i++;
                    continue;
                }
                // SingleOrDefault throws if two references share a tooth number.
                ToothBlockReference toothOne = brList.SingleOrDefault(br => StringExtensions.ToInt32(br.Num) == i);
                if (toothOne == null)
                {
                    i++;
                    continue;
                }
                ToothBlockReference toothTwo = null;
                while (true)
                {
                    i++;
                    toothTwo = brList.SingleOrDefault(br => StringExtensions.ToInt32(br.Num) == i);
                    if (toothTwo != null)
                    {
                        break;
                    }
                    // While both the starting tooth and the candidate are below 16, the search
                    // keeps scanning forward over missing upper teeth.
                    if (StringExtensions.ToInt32(toothOne.Num) < 16 && i < 16)
                    {
                        continue;
                    }
                    // A starting tooth of 16 or below stops once the search reaches 16, so an
                    // upper tooth never pairs with a lower one. A lower tooth keeps scanning until
                    // 32. For example, with upper teeth 3, 4 and 6 present, this yields the pairs
                    // (3,4) and (4,6), and then tooth 6 finds nothing.
                    if (StringExtensions.ToInt32(toothOne.Num) <= 16 || i >= 32)
                    {
                        break;
                    }
                }
                // The outer index is already at toothTwo's number, so the second tooth of this
                // pair becomes the first tooth of the next one.
                if (toothTwo != null)
                {
                    IPRSiteInfo iprSiteInfo = new IPRSiteInfo()
                    {
                        ToothOne = toothOne,
                        ToothTwo = toothTwo,
                        Visible = toothOne.Visible && toothTwo.Visible
                    };
                    iprSiteInfos.Add(iprSiteInfo);
                }
            }
            return iprSiteInfos;
        }

        private void ApplyTransToIODataBuffer(IPRSiteInfo iprSiteInfo, double value = 0)
        {
            ToothBaseBlockReference toothOne = iprSiteInfo.ToothOne;
            ToothBaseBlockReference toothTwo = iprSiteInfo.ToothTwo;
            if (toothOne == null || toothTwo == null)
            {
                throw new ArgumentNullException();
            }
            // Throws ArgumentNullException before touching the buffer if either tooth reference is
            // missing.
            SetIODataBufferInput(toothOne.Num, toothTwo.Num, value);
        }

        private void SetIODataBufferInput(string toothNum1, string toothNum2, double value = 0)
        {
            // Clearing first leaves exactly two tooth indices, converted from 1-32 numbering to
            // 0-31, and one double as the algorithm input.
            cymeTo.MethodAlgorithm.IODataBuffer.Instance.InputToothIndexs.Clear();
            cymeTo.MethodAlgorithm.IODataBuffer.Instance.InputToothIndexs.Add(StringExtensions.ToInt32(toothNum1) - 1);
            cymeTo.MethodAlgorithm.IODataBuffer.Instance.InputToothIndexs.Add(StringExtensions.ToInt32(toothNum2) - 1);
            cymeTo.MethodAlgorithm.IODataBuffer.Instance.InputDoubleList.Clear();
            cymeTo.MethodAlgorithm.IODataBuffer.Instance.InputDoubleList.Add(value);
        }

        private void InvokeMethod(string methodName, int option)
        {
            MethodInvoker.Instance.InvokeMethod(methodName, option);
        }

        private Dictionary<string, List<Transformation>> ToothTransDic
        {
            get
            {
                // Proxies the dictionary owned by the main window's denture editor, which maps
                // entity Id to the ordered list of transformations applied to that tooth.
                return Common.Helper.GetMainWindow().VM.WorkAreaVM.DentureEditorVM.ToothTransDic;
            }
            set
            {
                // Assignment is forwarded only when the reference differs.
                if (ToothTransDic != value)
                {
                    Common.Helper.GetMainWindow().VM.WorkAreaVM.DentureEditorVM.ToothTransDic = value;
                }
            }
        }

        private void ConvertStringDataOfTransToDoubleData(List<ToothBlockReference> brList)
        {
            // The name of the IODataBuffer property holding the result; a null name throws
            // ArgumentNullException.
            string propName = IODataBuffer.Instance.ChangedPropertyNames;
            if (propName == null)
            {
                throw new ArgumentNullException();
            }
            // Reset before reading, so the next call cannot reuse this name.
            IODataBuffer.Instance.ChangedPropertyNames = string.Empty;
            System.Reflection.PropertyInfo pi = typeof(IODataBuffer).GetProperty(propName);
            // Only a ToothTransformation[] property is accepted; any other type throws
            // ArgumentException.
            if (pi.PropertyType != typeof(ToothTransformation[]))
            {
                throw new ArgumentException();
            }
            ToothTransformation[] transList = pi.GetValue(IODataBuffer.Instance) as ToothTransformation[];
            // The property is set to null after reading, so each result is consumed once.
            pi.SetValue(IODataBuffer.Instance, null);
            if (transList != null)
            {
                for (int tbrNumber = 0; tbrNumber < transList.Length; ++tbrNumber)
                {
                    if (transList[tbrNumber] != null)
                    {
                        // Array slot k belongs to tooth number k+1; slots that are null, or that
                        // have no matching reference in brList, are skipped.
                        var tb = brList.SingleOrDefault(tt => StringExtensions.ToInt32(tt.Num) == tbrNumber + 1);
                        if (tb != null)
                        {
                            tb.TransformBy(transList[tbrNumber].TransValue);
                            // Creates the history list on a tooth's first transformation, then
                            // appends in the order applied.
                            if (!ToothTransDic.Keys.Contains(tb.EntityRefed.Id))
                            {
                                ToothTransDic[tb.EntityRefed.Id] = new List<Transformation>();
                            }
                            ToothTransDic[tb.EntityRefed.Id].Add(transList[tbrNumber].TransValue);

                            DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(tb);
                        }
                    }
                }
            }
        }

        #region 获取单独两颗牙应该减去的Ipr值
        public Task<double> GetSingleIPRSpaceValueAsync(IPRSiteInfo iprSiteInfo)
        {
            ToothBaseBlockReference m1 = iprSiteInfo.ToothOne;
            ToothBaseBlockReference m2 = iprSiteInfo.ToothTwo;
            // Throws before starting the task if either tooth reference is missing.
            if (m1 == null || m2 == null) { throw new ArgumentNullException(); }
            return GetSingleIPRSpaceValueAsync(m1.Num, m2.Num);
        }
        public Task<double> GetSingleIPRSpaceValueAsync(string toothNum1, string toothNum2)
        {
            // Runs on the thread pool, so callers get a Task and exceptions surface when it is
            // awaited.
            return Task.Run<double>(() =>
            {
                Plane plane;
                int tooth1Index, tooth2Index;
                Tooth t1 = null;
                Tooth t2 = null;
                tooth1Index = StringExtensions.ToInt32(toothNum1) - 1;
                tooth2Index = StringExtensions.ToInt32(toothNum2) - 1;
                t1 = IODataBuffer.Instance.ToothList[tooth1Index];
                t2 = IODataBuffer.Instance.ToothList[tooth2Index];
                if (t1 == null || t2 == null)
                {
                    throw new ArgumentNullException("tooth1");
                }
                // The plane is chosen from the first tooth alone: indices 0-15 use PlaneList[0],
                // and the rest use PlaneList[1].
                plane = tooth1Index < 16
                    ? cymeTo.MethodAlgorithm.IODataBuffer.Instance.PlaneList[0]
                    : cymeTo.MethodAlgorithm.IODataBuffer.Instance.PlaneList[1];
                if (plane == null)
                {
                    throw new ArgumentNullException(nameof(plane));
                }
                // Unlike the synchronous path, the direction here comes from the teeth's axis
                // origins projected onto the arch plane, not from vertex centroids.
                VectorExtension planeCenterToToothCenterVectorX = new VectorExtension(plane.PointAt(plane.Project(t1.axis.O)), plane.PointAt(plane.Project(t2.axis.O)));
                planeCenterToToothCenterVectorX.Normalize();
                return GetSingleIPRSpaceValue(t1, t2, planeCenterToToothCenterVectorX);
            });
        }

        #endregion

        public double GetSingleIPRSpaceValue(IPRSiteInfo iprSiteInfo, Mesh m1 = null, Mesh m2 = null)
        {
            ToothBaseBlockReference bl1 = iprSiteInfo.ToothOne;
            ToothBaseBlockReference bl2 = iprSiteInfo.ToothTwo;
            if (bl1 == null || bl2 == null) { throw new ArgumentNullException(); }
            // Passes the meshes through; when both are supplied, the mesh slicing path is used
            // instead of the vertex-grid measurement.
            return GetSingleIPRSpaceValue(bl1.Num, bl2.Num, m1, m2);
        }

        /// <summary>
        /// 获取单独两颗牙应该减去的Ipr值
        /// </summary>
        /// <param name="toothNum1">牙齿编号,如果传入牙齿模型则该项可以忽略</param>
        /// <param name="toothNum2">牙齿编号,如果传入牙齿模型则该项可以忽略</param>
        /// <param name="t1">牙齿模型,一般传入精确牙齿,可忽略</param>
        /// <param name="t2">牙齿模型,一般传入打印牙,可忽略</param>
        public double GetSingleIPRSpaceValue(string toothNum1, string toothNum2, Mesh m1, Mesh m2, ToothBase t1 = null, ToothBase t2 = null)
        {
            int tooth1Index, tooth2Index;
            Tooth tooth1 = null, tooth2 = null;
            tooth1Index = StringExtensions.ToInt32(toothNum1) - 1;  //传进来的整个牙弓的32个牙齿编号，范围从1-32，下标转为0-31
            tooth2Index = StringExtensions.ToInt32(toothNum2) - 1;
            // Both models must be supplied to be used; if only one is given, both teeth come from
            // IODataBuffer.ToothList. The tooth numbers still select the arch plane.
            if (t1 != null && t2 != null)    //如果传进来的牙齿模型不为空，则直接使用牙齿模型
            {
                ConvertToTooth(t1, t2, out tooth1, out tooth2);
            }
            else
            {
                tooth1 = IODataBuffer.Instance.ToothList[tooth1Index];
                tooth2 = IODataBuffer.Instance.ToothList[tooth2Index];
            }
            if (tooth1 == null || tooth2 == null)
            {
                throw new ArgumentNullException(nameof(tooth1));
            }
            Plane plane = tooth1Index < 16 ? IODataBuffer.Instance.PlaneList[0] : IODataBuffer.Instance.PlaneList[1];
            if (plane == null)
            {
                throw new ArgumentNullException(nameof(plane));
            }
            // Vertex centroids are averaged per tooth; projecting both onto the arch plane and
            // mapping them back gives an in-plane direction from tooth one to tooth two. For
            // example, projected centroids at (0,0) and (8,1) give the direction (8,1)/8.06.
            Point3D t1Center = new Point3D();
            Point3D t2Center = new Point3D();
            for (int i = 0; i < tooth1.Vertices.Length; i++)
            {
                t1Center += tooth1.Vertices[i];
            }
            t1Center /= tooth1.Vertices.Length;
            for (int i = 0; i < tooth2.Vertices.Length; i++)
            {
                t2Center += tooth2.Vertices[i];
            }
            t2Center /= tooth2.Vertices.Length;
            Vector3D p1 = new Vector3D(plane.PointAt(plane.Project(t1Center)), plane.PointAt(plane.Project(t2Center)));
            p1.Normalize();
            if (!(m1 == null || m2 == null))
            {
                // With both meshes present the result comes from CollisionTeeth.SliceCut using the
                // arch plane and a 60° (π/3) angle, and the direction computed above goes unused.
                return CollisionTeeth.SliceCut(m1, m2, plane, (60d / 180) * Math.PI);
            }
            var result = GetSingleIPRSpaceValue(tooth1, tooth2, p1);
            return result;
        }

        /// <summary>
        /// 算法主入口
        /// </summary>
        /// <param name="t1">牙齿1</param>
        /// <param name="t2">牙齿2</param>
        /// <param name="direction">牙齿1与牙齿2的平面方向</param>
        /// <returns></returns>
        private double GetSingleIPRSpaceValue(Tooth t1, Tooth t2, Vector3D direction)
        {
            // Grid cell size, in mm, used to group vertices whose projections fall close together.
            double accuracy = 0.2;  //分割的精度,设定为0.2mm

            if (t1 == null)
            {
                throw new ArgumentException(nameof(t1));
            }
            if (t2 == null)
            {
                throw new ArgumentException(nameof(t2));
            }
            // Casting to Point3D and comparing with the origin rejects a zero-length direction,
            // which could not be normalised or used as a plane normal.
            if (direction == null || (Point3D)direction == Point3D.Origin)
            {
                throw new ArgumentException(nameof(direction));
            }

            Point3D t1Center = new Point3D();       //t1中心点
            Point3D t2Center = new Point3D();

            for (int i = 0; i < t1.Vertices.Length; i++)
            {
                t1Center += t1.Vertices[i];
            }
            t1Center /= t1.Vertices.Length;
            for (int i = 0; i < t2.Vertices.Length; i++)
            {
                t2Center += t2.Vertices[i];
            }
            t2Center /= t2.Vertices.Length;                             //计算牙齿的中心点
            // The planes pass through each centroid with opposite normals. The positive-distance
            // test below keeps tooth one's half facing along direction and tooth two's half facing
            // back toward it, relying on a signed distance.
            Plane plane1 = new Plane(t1Center, direction);
            Plane plane2 = new Plane(t2Center, direction * -1);

            //只保留朝向对方牙齿一侧的顶点
            List<int> t1Segment = new List<int>();
            for (int i = 0; i < t1.Vertices.Length; i++)
            {
                if (t1.Vertices[i].DistanceTo(plane1) > 0)
                {
                    t1Segment.Add(i);
                }
            }
            List<int> t2Segment = new List<int>();
            for (int i = 0; i < t2.Vertices.Length; i++)
            {
                if (t2.Vertices[i].DistanceTo(plane2) > 0)
                {
                    t2Segment.Add(i);
                }
            }

            //将牙齿各自分割成若干个格子
            Dictionary<Point2D, List<List<int>>> seg = new Dictionary<Point2D, List<List<int>>>();           //记录牙齿1和牙齿2投影到同一个平面格子的情况,key代表投影后的数值,
            for (int i = 0; i < t1Segment.Count; i++)
            {
                Point2D t1Key = plane1.Project(t1.Vertices[t1Segment[i]]);
                t1Key = GetGridKey(t1Key, accuracy);
                if (!seg.ContainsKey(t1Key))
                {
                    seg.Add(t1Key, new List<List<int>>() { new List<int>(), new List<int>() });
                }
                seg[t1Key][0].Add(t1Segment[i]);
            }
            for (int i = 0; i < t2Segment.Count; i++)
            {
                Point2D t2Key = plane1.Project(t2.Vertices[t2Segment[i]]);
                t2Key = GetGridKey(t2Key, accuracy);
                // Cells are created only from tooth one, so tooth two vertices whose cell holds no
                // tooth one vertex are dropped.
                if (!seg.ContainsKey(t2Key))
                {
                    continue;
                }
                seg[t2Key][1].Add(t2Segment[i]);
            }

            List<double> vs = new List<double>();
            foreach (var key in seg.Keys)
            {
                List<int> v1s = seg[key][0];
                List<int> v2s = seg[key][1];
                // For each tooth one vertex, picks the tooth two vertex in the same cell whose
                // connecting line is closest to parallel with direction. The angle is folded into
                // 0 to π/2 so that opposite-pointing lines also count.
                foreach (int i in v1s)
                {
                    double minAngle = double.MaxValue;
                    double v = double.NaN;
                    foreach (int j in v2s)
                    {
                        VectorExtension v2v1 = new VectorExtension(t1.Vertices[i], t2.Vertices[j]);
                        var len = v2v1.Length;
                        v2v1.Normalize();
                        double angle = VectorExtension.AngleBetween(direction, v2v1);
                        if (angle > Math.PI - angle)
                        {
                            angle = Math.PI - angle;
                        }
                        if (angle < minAngle)
                        {
                            minAngle = angle;
                            // Projects that connecting segment onto direction: a positive value
                            // means a gap and a negative value means overlap. For example, a 0.5
                            // segment at angle 0 gives 0.5, and at angle π gives -0.5.
                            v = len * Math.Cos(VectorExtension.AngleBetween(v2v1, direction));
                        }
                    }
                    // NaN marks a tooth one vertex whose cell has no tooth two vertex; it
                    // contributes nothing.
                    if (double.IsNaN(v)) continue;
                    vs.Add(v);
                }
            }

            if (vs.Count == 0)
            {
                // NaN when no cell holds vertices from both teeth.
                return double.NaN;
            }
            // The smallest value wins: the deepest overlap if any exists, otherwise the narrowest
            // gap.
            vs.Sort();
            return vs[0];
        }
        /// <summary>
        /// 拆分平面为若干个格子,计算落在各自格子之中的点
        /// </summary>
        private Point2D GetGridKey(Point2D p, double accuracy)
        {

            // The (int) cast truncates toward zero, so 0.47 maps to 0.4 and -0.47 to -0.4. The
            // cells adjacent to zero therefore meet at a shared key of 0, giving that cell twice
            // the width of the others.
            return new Point2D()
            {
                X = (int)(p.X / accuracy) * accuracy,
                Y = (int)(p.Y / accuracy) * accuracy
            };
        }
        /// <summary>
        /// 将牙坯与印模转换为算法使用的牙齿对象
        /// </summary>
        /// <param name="toothbase">传入的第一颗牙坯为第一颗牙</param>
        /// <param name="model">传入的第二颗印模</param> 
        /// <param name="tooth1">牙坯</param>
        /// <param name="tooth2">印模</param>
        private void ConvertToTooth(ToothBase toothbase, ToothBase model, out Tooth tooth1, out Tooth tooth2)
        {
            // Builds algorithm Tooth objects from each model's number, position and buccal, distal
            // and extrusion vectors. The first argument always becomes tooth1.
            tooth1 = new Tooth(toothbase.Num, toothbase, toothbase.Position, toothbase.BuccalVector, toothbase.DistalVector, toothbase.ExtrusionVector, "IPR辅助");
            tooth2 = new Tooth(model.Num, model, model.Position, model.BuccalVector, model.DistalVector, model.ExtrusionVector, "IPR辅助");

            // The vertex arrays are copied into new arrays of the same length instead of assigning
            // the models' arrays directly.
            tooth1.Vertices = new Point3D[toothbase.Vertices.Length];
            toothbase.Vertices.CopyTo(tooth1.Vertices, 0);
            tooth2.Vertices = new Point3D[model.Vertices.Length];
            model.Vertices.CopyTo(tooth2.Vertices, 0);
        }
    }
}
