/*
 * Runs a tooth-alignment algorithm and applies its results to the 3D view, and keeps a zoom factor
 * in step with the camera. Each algorithm call follows one order: two zero-based tooth indices and
 * one value are written into the shared IODataBuffer singleton, a method is run by name through
 * MethodInvoker, and the output is read from the buffer property named in ChangedPropertyNames.
 * Reading clears that name and nulls the property, so each result can be read only once. Results
 * are either a list of doubles or an array of per-tooth transformations that move the matching
 * tooth blocks in the viewport. Zoom buttons and the mouse wheel stop at a ZoomFactor of 30 and
 * 0.76, and ZoomFactor is recomputed from the camera after every zoom or camera move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Windows.Controls;
using System.Reflection;
using cymeTo.MethodAlgorithm;
using cymeTo.MethodAlgorithm.Models;
using cymeTo.Algorithm3D;
using cymeTo.Core.Helpers;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model;
namespace cyleLio.ViewModel
{
    public partial class DentureViewerViewModel : ViewModelBase
    {
        #region 数据绑定

        #region ZoomFactor 获得或设置相机为投影时的缩放系数

        /// <summary>
        /// ZoomFactor 获得或设置相机为投影时的缩放系数 
        /// </summary>
        public double ZoomFactor
        {
            get
            {
                return zoomFactor;
            }
            set
            {
                // Change notification is raised only when the value actually differs, so setting
                // the same value again triggers no bindings.
                if (zoomFactor != value)
                {
                    zoomFactor = value;
                    OnPropertyChanged("ZoomFactor");
                }
            }
        }
        #endregion

        #endregion

        #region 方法
        /// <summary>
        /// 在界面线程中处理收到的邻面去信息列表
        /// </summary>
        /// <param name="parameter">包含邻面去信息列表的数据</param>
        private void OnIPRSiteInfoReceived(object parameter)
        {
            // The example object only supplies the target type. Anonymous types with the same
            // property names and types in one assembly share a type, so the cast succeeds only for
            // an object shaped as { IPRSiteInfo = List<IPRSiteInfo> }.
            var data = this.GetDataByDynamicObj(parameter, new { IPRSiteInfo = new List<IPRSiteInfo>() });

            // Work is queued on the main window's dispatcher and runs after this method returns.
            // Sites are closed in list order with a value of 0, so each site sees the tooth moves
            // made for the sites before it.
            cyleLio.Common.Helper.GetMainWindow().Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (IPRSiteInfo iprSiteInfo in data.IPRSiteInfo)
                {
                    CloseSingleIPROrSpace(iprSiteInfo);
                }
            }));
        }

        /// <summary>
        /// 按示例类型转换数据
        /// </summary>
        /// <typeparam name="T">目标类型</typeparam>
        /// <param name="obj">要转换的数据</param>
        /// <param name="example">目标类型的示例</param>
        /// <returns>转换后的数据</returns>
        private T GetDataByDynamicObj<T>(object obj, T example)
        {
            return (T)obj;
        }

        /// <summary>
        /// 计算单独邻面去量比
        /// </summary>
        /// <param name="iprSiteInfo">邻面去信息</param>
        /// <returns>计算后的去量</returns>
        private double CalculateCurtailmentRate(IPRSiteInfo iprSiteInfo)
        {
            // Inputs are filled with a value of 0, the algorithm entry named "InvokeMethod" is run
            // with argument 0, and the first double of its output is returned.
            FillIpreData(iprSiteInfo, 0d);
            InvokeMethod("InvokeMethod", 0);
            return GetCurtailmentRate();
        }

        /// <summary>
        /// 计算两颗牙齿之间的去量比
        /// </summary>
        /// <param name="toothNumOne">第一颗牙齿编号</param>
        /// <param name="toothNumTwo">第二颗牙齿编号</param>
        /// <returns>计算后的去量</returns>
        private double CalculateCurtailmentRate(string toothNumOne, string toothNumTwo)
        {
            // Same sequence as the overload above, but it starts from raw tooth numbers and skips
            // the null check on the tooth blocks.
            AddInputDataInternal(toothNumOne, toothNumTwo, 0d);
            InvokeMethod("InvokeMethod", 0);
            return GetCurtailmentRate();
        }

        /// <summary>
        /// 关闭单个邻面去或间隙
        /// </summary>
        /// <param name="iprSiteInfo">邻面去信息</param>
        /// <param name="value">去量</param>
        public void CloseSingleIPROrSpace(IPRSiteInfo iprSiteInfo, double value = 0)
        {
            // The value defaults to 0. The transformations must be read straight after the invoke,
            // because the next buffer call replaces ChangedPropertyNames.
            FillIpreData(iprSiteInfo, value);
            InvokeMethod(nameof(cymeTo.MethodAlgorithm.Method.Function.調整牙坯位置), 1);
            ApplyToothTransformations();
        }

        /// <summary>
        /// 填写计算去量值的邻面去信息
        /// </summary>
        /// <param name="iprSiteInfo">邻面去信息</param>
        /// <param name="value">去量</param>
        private void FillIpreData(IPRSiteInfo iprSiteInfo, double value = 0d)
        {
            ToothBaseBlockReference toothOne = iprSiteInfo.ToothOne;
            ToothBaseBlockReference toothTwo = iprSiteInfo.ToothTwo;

            // Throws before touching the buffer, so the previous inputs stay in place when either
            // tooth is missing.
            if (toothOne == null || toothTwo == null)
            {
                throw new ArgumentNullException();
            }

            AddInputDataInternal(toothOne.Num, toothTwo.Num, value);

        }

        private void AddInputDataInternal(string toothNumOne, string toothNumTwo, double dataValue = 0)
        {
            // The buffer is shared, and these lists are replaced on every call. For example, "_26"
            // parses to 26 and is stored as index 25.
            IODataBuffer.Instance.InputToothIndexs.Clear();
            IODataBuffer.Instance.InputToothIndexs.Add(ComputerToothNumber(toothNumOne) - 1);
            IODataBuffer.Instance.InputToothIndexs.Add(ComputerToothNumber(toothNumTwo) - 1);

            IODataBuffer.Instance.InputDoubleList.Clear();
            IODataBuffer.Instance.InputDoubleList.Add(dataValue);

        }
        /// <summary>
        /// 动态调用算法方法
        /// </summary>
        /// <param name="methodName">方法名</param>
        /// <param name="parameter">参数</param>
        private void InvokeMethod(string methodName, int parameter)
        {
            MethodInvoker.Instance.InvokeMethod(methodName, parameter);
        }

        /// <summary>
        /// 获取去量比
        /// </summary>
        /// <returns>计算后的去量</returns>
        private double GetCurtailmentRate()
        {
            // The output's location is named by ChangedPropertyNames rather than fixed. It is
            // cleared before reading so the same change is not consumed twice.
            string fieldChanges = IODataBuffer.Instance.ChangedPropertyNames;
            if (fieldChanges == null)
                throw new ArgumentNullException("GetCurtailmentRate");
            IODataBuffer.Instance.ChangedPropertyNames = string.Empty;
            PropertyInfo property = typeof(IODataBuffer).GetProperty(fieldChanges);
            // Returns 0 when no such property exists or it is not a List<double>. In that case the
            // property is left untouched.
            if (property == null || property.PropertyType != typeof(List<double>))
                return 0;
            List<double> transResultList = property.GetValue(IODataBuffer.Instance) as List<double>;
            // The property is nulled once read, so a later call cannot see a stale result.
            property.SetValue(IODataBuffer.Instance, null);
            if (transResultList == null || transResultList.Count <= 0)
                return 0;

            // Only the first element is used. For example, a list of [0.3, 0.1] returns 0.3.
            return transResultList.First();
        }

        /// <summary>
        /// 从牙齿编号中解析出牙号，如"_26"解析为26
        /// </summary>
        /// <param name="val">牙齿编号</param>
        /// <returns>牙号</returns>
        private int ComputerToothNumber(string val)
        {
            // At least one underscore is required, and only the segment after the first one is
            // parsed. "_26" gives 26 and "UL_26_x" also gives 26. "26" with no underscore throws
            // ArgumentException, and "_ab" throws FormatException.
            if (string.IsNullOrEmpty(val) || val.Split('_').Length < 2)
                throw new ArgumentException(ExceptionInfoHelper.GetExceptionInfoWithParameter("牙齿编号为空", "ComputerToothNumber"));

            var result = val.Split('_')[1];
            int number = -1;

            if(!int.TryParse(result, out number))
            {
                throw new FormatException(ExceptionInfoHelper.GetExceptionInfoWithParameter("牙齿编号转换失败", "ComputerToothNumber"));
            }

            return number;
        }

        /// <summary>
        /// 将算法计算出的牙齿变换应用到视图中的牙齿
        /// </summary>
        private void ApplyToothTransformations()
        {
            // Follows the same read-once protocol as GetCurtailmentRate, but the named property
            // must be a ToothTransformation[]. Any other type throws ArgumentException.
            string fieldChanges = IODataBuffer.Instance.ChangedPropertyNames;
            if (fieldChanges == null)
                throw new ArgumentNullException();
            IODataBuffer.Instance.ChangedPropertyNames = string.Empty;

            PropertyInfo property = typeof(IODataBuffer).GetProperty(fieldChanges);
            if (property.PropertyType != typeof(ToothTransformation[]))
                throw new ArgumentException();
            ToothTransformation[] toothTransList = property.GetValue(IODataBuffer.Instance) as ToothTransformation[];
            property.SetValue(IODataBuffer.Instance, null);

            if (toothTransList == null)
                return;

            // Array index i maps to tooth number i+1, reversing the -1 used when inputs are
            // written. For example, index 25 moves the block whose Num is "26". Null entries leave
            // that tooth where it is.
            for (int i = 0; i < toothTransList.Length; i++)
            {
                if (toothTransList[i] == null)
                    continue;

                int tbrNumber = i + 1;
                // SingleOrDefault throws if two tooth blocks share the number. If no block has it,
                // an ArgumentNullException is thrown.
                ToothBlockReference tbr = this.ActiveViewportLayout.Entities
                    .Where(x => x is ToothBlockReference)
                    .SingleOrDefault(x => (x as ToothBlockReference).Num == tbrNumber.ToString()) as ToothBlockReference;

                if (tbr == null)
                    throw new ArgumentNullException();

                // After the block is moved, it is passed to DesignDataBuffer's update call, which
                // refreshes the stored tooth data that later algorithm calls may read.
                tbr.TransformBy(toothTransList[i].TransValue);
                DesignDataBuffer.Instance.UpdateSepecifiedToothDataForIODataBuffer(tbr);
            }

            // The viewport is redrawn once, after all transforms are applied.
            ActiveViewportLayout.Invalidate();
        }

        /// <summary>
        /// 刷新碰撞检测
        /// </summary>
        public void RefreshCollisionDetection()
        {
            try
            {
                List<ToothBase> upperList = new List<ToothBase>();
                List<ToothBase> lowerList = new List<ToothBase>();
                ToothBlockReference tbr;

                #region 分类数据

                // Blocks with Num "0" or IsExelcymosis set are skipped. The rest are sorted by
                // Location, and blocks that are neither Upper nor Lower are ignored.
                for (int i = 0; i < this.ActiveViewportLayout.Entities.Count; i++)
                {
                    tbr = this.ActiveViewportLayout.Entities[i] as ToothBlockReference;
                    #region 分类数据

                    if (tbr != null)
                    {
                        if (tbr.Num == "0" || tbr.IsExelcymosis)
                            continue;

                        if (tbr.Location == DentalUpperLowerKind.Upper)
                        {
                            upperList.Add(tbr.EntityRefed);
                        }
                        else if (tbr.Location == DentalUpperLowerKind.Lower)
                        {
                            lowerList.Add(tbr.EntityRefed);
                        }
                    }
                    #endregion
                }
                #endregion

                // The redraw is queued on the main window's dispatcher, so it runs after this
                // method returns.
                cyleLio.Common.Helper.GetMainWindow().Dispatcher.BeginInvoke(new Action(() =>
                {
                    ActiveViewportLayout.Invalidate();
                }));
            }
            catch (Exception ex)
            {
                // Logs the failure, then rethrows the same exception object to the caller.
                LogHeplper.WriteCritical();
                throw ex;
            }

        }

        /// <summary>
        /// 显示碰撞检测
        /// </summary>
        public virtual void RefreshOcclusalContacts()
        {

        }
        #endregion

        #region 逻辑
        #region SetProjectionStyle 设置相机投影模式

        /// <summary>
        /// 设置相机投影模式
        /// </summary>
        internal void SetProjectionStyle()
        {
            // Without a plan, ZoomFactor keeps its previous value.
            if (null == Plan)
            {
                return;
            }

            projectionType projectionMode = ActiveViewportLayout.Camera.ProjectionMode;
            double tr = 0;
            if (projectionMode == projectionType.Perspective)
            {
                // In perspective mode, the factor shrinks with the distance from the camera to the
                // teeth position. For example, a distance of 72 gives 216 / 72 = 3.
                tr = new Vector3D(ActiveViewportLayout.Camera.Location, DentalAlgorithms.GetPosition(Plan.Denture.Teeth.ToArray())).Length;
                ZoomFactor = 216 / tr;
            }
            else if (projectionMode == projectionType.Orthographic)
            {
                // In orthographic mode, the camera's own zoom factor is scaled. For example, 18 /
                // 6 gives 3. Any other projection mode leaves ZoomFactor unchanged.
                ZoomFactor = ActiveViewportLayout.Camera.ZoomFactor / 6;
            }
        }
        #endregion

        #region AdjustZoom 调整缩放系数

        /// <summary>
        /// 调整缩放系数
        /// </summary>
        /// <param name="val">要调整的值,正值放大,负值缩小</param>
        internal void AdjustZoom(double val)
        {
            // The step is truncated to an integer, so a magnitude below 1 passes 0. The viewport
            // is redrawn even when val is 0.
            if (val > 0)
            {
                ActiveViewportLayout.ZoomIn((int)val);
            }
            else if (val < 0)
            {
                ActiveViewportLayout.ZoomOut((int)(-val));
            }
            ActiveViewportLayout.Invalidate();

        }
        #endregion

        #region ZoomIn 放大

        /// <summary>
        /// 放大
        /// </summary>
        public void ZoomIn()
        {
            // The step size grows with the current zoom. For example, a ZoomFactor of 2.35 gives a
            // step of 23. ZoomFactor is then recomputed from the camera rather than adjusted here.
            if (ZoomFactor >= 30)
                return;
            AdjustZoom(((int)(ZoomFactor * 10)));
            SetProjectionStyle();
        }
        #endregion

        #region ZoomOut 缩小

        public void ZoomOut()
        {
            // Mirrors ZoomIn with a lower limit of 0.76. For example, a ZoomFactor of 1.0 calls
            // AdjustZoom(-10), which becomes ZoomOut(10).
            if (ZoomFactor <= 0.76)
                return;

            AdjustZoom(-(int)(ZoomFactor * 10));

            SetProjectionStyle();
        }
        #endregion
        #endregion

        #region 功能方法
        #region zoomControl_MouseWheel 配合ZoomControl缩放视图
        /// <summary>
        /// 配合ZoomControl缩放视图
        /// </summary>
        private void ZoomControl_MouseWheel(object sender, MouseWheelEventArgs mw)
        {
            try
            {
                DentureControl control = (DentureControl)sender;
                // Only the sign of the wheel delta matters, scaled to ±32. A delta of 0 counts as
                // zooming out.
                int delta = Math.Sign(mw.Delta) * 32;

                if (control.Zoom.ReverseMouseWheel)
                {
                    delta = -delta;
                }
                bool isZoomIn;
                isZoomIn = delta > 0;

                // Inside the limits the event is left unhandled so the control zooms normally. At
                // a ZoomFactor of 30 or above for zoom-in, or 0.76 or below for zoom-out, it is
                // marked handled, which blocks the wheel.
                if (isZoomIn)
                {
                    if (ZoomFactor < 30)
                        return;

                }

                else
                {
                    if (ZoomFactor > 0.76)
                        return;

                }

                mw.Handled = true;
            }
            catch (Exception ex)
            {
                LogHeplper.WriteCritical();
                cyleLio.Common.Helper.Log(ex.StackTrace, ex.Message);
                throw ex;
            }
        }
        #endregion

        #region 相机移动时记录缩放系数
        /// <summary>
        /// 相机移动时记录缩放系数并刷新投影模式
        /// </summary>
        private void ActiveViewportLayout_CameraMove(object sender, devDept.Eyeshot.ViewportLayout.CameraMoveEventArgs e)
        {
            try
            {
                // The camera's zoom factor is recorded only while the grid is on. Otherwise it is
                // set to NaN.
                if (IsGridOn)
                {

                    savedCameraZoomFactor = ActiveViewportLayout.Camera.ZoomFactor;
                }
                else
                {

                    savedCameraZoomFactor = double.NaN;
                }
                // ZoomFactor is recomputed after every camera move. Web failures go to their own
                // handler, and other exceptions are handled here rather than rethrown.
                SetProjectionStyle();
            }
            catch (System.Net.WebException webEx)
            {
                LogHeplper.WriteCritical();
                cyleLio.Common.Helper.WebExceptionHandle(webEx);
            }
            catch (Exception ex)
            {
                LogHeplper.WriteCritical();
                cyleLio.Common.Helper.ExceptionHandle(ex);
            }
        }
        #endregion
        #endregion
    }
}
