/*
 * Acts as a lazily created shared instance that raises a display-mode change event, and supplies
 * static helpers that pick the teeth and feature points used to build occlusal curves. Callers
 * first choose teeth, for the Wilson curves through the upper or lower selection methods, then
 * pass each tooth with a curve type to the feature-point method. That method dispatches by curve
 * type and, for Spee and compensation curves, also by tooth type. Unhandled curve or tooth types
 * yield null, and the selection methods yield an empty list when no pair is found, so callers must
 * check both.
 */
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Extensions;
using cyleLio.Core.Model;
using cymeTo.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace cyleLio.ViewModel
{
    public class DentalCurveManager : ViewModelBase
    {
        public delegate void DentalShowingModeChangedEventHandler(object sender, DentalShowingModeEventArgs args);

        /// <summary>
        /// 牙齿模式变更事件
        /// </summary>
        public event DentalShowingModeChangedEventHandler DentalShowingModeChanged;

        /// <summary>
        /// 牙齿模式变更
        /// </summary>
        /// <param name="dentalShowingMode"></param>
        private void OnDentalShowingModeChanged(DentalShowingMode dentalShowingMode)
        {
            if(DentalShowingModeChanged != null)
            {
                // Wraps the mode in a new args object on each raise; handlers receive this manager
                // as sender.
                DentalShowingModeChanged(this, new DentalShowingModeEventArgs(dentalShowingMode));
            }
        }

        private static DentalCurveManager _instance;
        public static DentalCurveManager Instance
        {
            get
            {
                // Created on first access and reused afterwards; nothing else here assigns
                // _instance.
                if (_instance == null)
                {
                    _instance = new DentalCurveManager();
                }

                return _instance;
            }
        }

        public class DentalShowingModeEventArgs : EventArgs
        {
            /// <summary>
            /// 牙齿显示模式
            /// </summary>
            private DentalShowingMode _dentalShowingMode;

            /// <summary>
            /// 当前牙齿显示模式
            /// </summary>
            public DentalShowingMode CurrentDentalShowingMode
            {
                get { return _dentalShowingMode; }
                set { _dentalShowingMode = value; }
            }

            public DentalShowingModeEventArgs(DentalShowingMode dentalShowingMode)
            {
                CurrentDentalShowingMode = dentalShowingMode;
            }
        }

        /// <summary>
        /// 根据曲线类型获取特征点
        /// </summary>
        /// <returns></returns>
        public static List<Point3D> GetFearurePointWithToothForCurve(CurveTypes curveType, ToothBaseBlockReference tooth)
        {
            // Spee and compensation share one path keyed on tooth type, and both Wilson variants
            // share another; arch and axis types have no feature points here and fall through to
            // null.
            switch (curveType)
            {
                case CurveTypes.SpeeCurve://后牙的牙尖点
                case CurveTypes.CompensationCurve://后牙的牙尖点
                    return GetFearurePointToothForSpeeCurveAndCompensationCurve(tooth);

                case CurveTypes.WilsonCurveUpper:
                case CurveTypes.WilsonCurveLower://牙体对侧中垂线(任一咬合点)
                    // Wilson points are a DeepClone of the cut-edge centre, whatever the tooth
                    // type, whereas the Spee path returns the tooth's properties as they are.
                    return GetFearurePointToothForWilson(tooth);

                case CurveTypes.OriginalArchCurveUpper:
                case CurveTypes.RealTimeArchCurveUpper:
                case CurveTypes.RealTimeArchCurveLower:
                    break;
                case CurveTypes.DentalVerticalCenterAxis:
                    break;
                case CurveTypes.DentalHorizontalCenterAxis:
                    break;
                default:
                break;
            }
            return null;
        }

        /// <summary>
        /// 获取Speed和Compensation曲线要使用的牙齿以及特征点
        /// </summary>
        /// <param name="tooth"></param>
        /// <returns></returns>
        private static List<Point3D> GetFearurePointToothForSpeeCurveAndCompensationCurve(object tooth)
        {
            // The argument is typed object but cast directly, so it must be a
            // ToothBaseBlockReference or the cast throws.
            ToothType toothType=((ToothBaseBlockReference)tooth).Type;
            switch (toothType)
            {
                case ToothType.CentralIncisor:
                case ToothType.LiteralIncisor:
                case ToothType.Canine:
                case ToothType.FirstPremolar:
                case ToothType.SecondPremolar://前牙的切割边中点() 
                    // Front teeth and premolars contribute a single point, the cut-edge centre.
                    return new List<Point3D> { ((ToothBaseBlockReference)tooth).CutEdgeCenterPoint };
                case ToothType.FirstMolar:
                case ToothType.SecondMolar://后牙的两个特征点
                    // Molars contribute two points, mesial cusp first, then distal.
                    return new List<Point3D> { ((ToothBaseBlockReference)tooth).MalorMesialCuspPoint, ((ToothBaseBlockReference)tooth).MalorDistalCuspPoint };
                case ToothType.WisdomTooth:
                    // Wisdom teeth, like any type not listed, return null and so add no points.
                    return null;
            }
            return null;
        }

        /// <summary>
        /// 获取WilsonCurveUpper和WilsonCurveLower曲线要使用的牙齿以及特征点
        /// </summary>
        /// <param name="tooth"></param>
        /// <returns></returns>
        private static List<Point3D> GetFearurePointToothForWilson(object tooth)
        {
            //Wilson曲线
            return new List<Point3D> { ((ToothBaseBlockReference)tooth).CutEdgeCenterPoint.DeepClone() };
        }

        /// <summary>
        /// 获取Wilson曲线要使用的牙齿
        /// </summary>
        /// <param name="toothList"></param>
        /// <returns></returns>
        public static IList<ToothBaseBlockReference> GetToothForWilsonCurveUpper(IList<ToothBaseBlockReference> toothList)
        {
            // Keeps only teeth whose Num converts to 16 or below; the lower-arch method takes the
            // rest.
            IList<ToothBaseBlockReference> newToothList = toothList.Where(item => item.Num.ToInt32() <= 16).ToList();
            ToothType toothType = ToothType.SecondMolar;
            IList<ToothBaseBlockReference> lastTooth = new List<ToothBaseBlockReference>();
            //检查从右第二磨牙开始，如果有2个牙齿则返回牙齿信息
            do
            {
                // Requires exactly two teeth of the current type. For example, with one second
                // molar the count is 1 and the next type is tried; three matches also move the
                // search on.
                if (newToothList.Count(item => item.Type == toothType) == 2)
                {
                    break;
                }
                // Moves to the next type by shifting the flag value right one bit; the loop ends
                // once the value shares no bit with Molar, which bounds the search to molar types.
                toothType = (ToothType)((int)toothType >> 1);
            } while ((toothType & ToothType.Molar) != 0);
            //检测如果是最后一个牙则返回一个牙
            if ((toothType & ToothType.Molar) != 0)
            {
                // Only a break can leave a molar value here, because exhausting the loop leaves a
                // non-molar one. The result therefore holds exactly the two matched teeth, or
                // stays empty.
                lastTooth = newToothList.Where(item => item.Type == toothType).ToList();
            }
            return lastTooth;
        }

        /// <summary>
        /// 获取Wilson曲线要使用的牙齿
        /// </summary>
        /// <param name="toothList"></param>
        /// <returns></returns>
        public static IList<ToothBaseBlockReference> GetToothForWilsonCurveLower(IList<ToothBaseBlockReference> toothList)
        {
            // Mirrors the upper selection but keeps teeth whose Num converts above 16; the search
            // and result rules are the same.
            IList<ToothBaseBlockReference> newToothList = toothList.Where(item => item.Num.ToInt32() > 16).ToList();
            ToothType toothType = ToothType.SecondMolar;
            IList<ToothBaseBlockReference> lastTooth = new List<ToothBaseBlockReference>();
            //检查从右第二磨牙开始，如果有2个牙齿则返回牙齿信息
            toothType = ToothType.SecondMolar;
            do
            {
                // Exactly two of one type are needed here as well.
                if (newToothList.Count(item => item.Type == toothType) == 2)
                {
                    break;
                }
                toothType = (ToothType)((int)toothType >> 1);
            } while ((toothType & ToothType.Molar) != 0);
            //检测如果是最后一个牙则返回一个牙
            if ((toothType & ToothType.Molar) != 0)
            {
                // Reached only after a break, so this returns the two matched teeth; otherwise the
                // empty list is returned.
                lastTooth = newToothList.Where(item => item.Type == toothType).ToList();
            }
            return lastTooth;
        }
    }
}
