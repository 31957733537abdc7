namespace cymeTo.ClinicalDiagnosis.Windows.Data
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    using devDept.Eyeshot.Entities;
    using devDept.Geometry;
    using cyleLio.Core.Attributes;
    using cyleLio.Core.Model;
    using System.Diagnostics;
    using Point = System.Windows.Point;

    public class ClinicalOverbitesCheck
    {
        /// <summary>
        /// These static fields are shared by every converter instance and every viewport. Once set,
        /// they stay until some code assigns null, and LoadDatas does not refresh them for a
        /// different viewport.
        /// </summary>
        public static Point3D LowerIncisorEdgePoint_23;

        public static Point3D LowerIncisorEdgePoint_26;

        public static Point3D LowerIncisorFacialPoint_23;

        public static Point3D LowerIncisorFacialPoint_26;

        /// <summary>
        /// Searches for a tooth only while one of its two points is null, so a tooth found earlier
        /// is not searched again. Returns false if either tooth has no entity. Tooth 23's points
        /// stay cached even when tooth 26 is then missing.
        /// </summary>
        public static bool LoadDatas(devDept.Eyeshot.ViewportLayout viewportLayout)
        {            
            if (ClinicalOverbitesCheck.LowerIncisorEdgePoint_23 == null || ClinicalOverbitesCheck.LowerIncisorFacialPoint_23 == null)
            {
                // SingleOrDefault throws InvalidOperationException if more than one entity carries
                // the same number.
                var point23 = viewportLayout.Entities.SingleOrDefault(item => { return (item is ToothBaseBlockReference) && (item as ToothBaseBlockReference).Num == "23"; });
                if (point23 == null)
                {
                    return false;
                }

                ToothBaseBlockReference point23ToothBaseBlockReference = point23 as ToothBaseBlockReference;
                ClinicalOverbitesCheck.LowerIncisorEdgePoint_23 = point23ToothBaseBlockReference.CutEdgeCenterPoint;
                ClinicalOverbitesCheck.LowerIncisorFacialPoint_23 = point23ToothBaseBlockReference.FacialAxisPoint;
            }

            if (ClinicalOverbitesCheck.LowerIncisorEdgePoint_26 == null || ClinicalOverbitesCheck.LowerIncisorFacialPoint_26 == null)
            {
                var point26 = viewportLayout.Entities.SingleOrDefault(item => { return (item is ToothBaseBlockReference) && (item as ToothBaseBlockReference).Num == "26"; });
                if (point26 == null)
                {
                    return false;
                }

                ToothBaseBlockReference point26ToothBaseBlockReference = point26 as ToothBaseBlockReference;
                ClinicalOverbitesCheck.LowerIncisorEdgePoint_26 = point26ToothBaseBlockReference.CutEdgeCenterPoint;
                ClinicalOverbitesCheck.LowerIncisorFacialPoint_26 = point26ToothBaseBlockReference.FacialAxisPoint;
            }

            return true;
        }
    }

    public class WorldPointToScreenMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only values[0] is read. Because any change in a MultiBinding value re-runs Convert,
            // the other bound values only cause recalculation.
            if(values.Length >= 2 && values[0] is devDept.Eyeshot.ViewportLayout && parameter !=null)
            {
                var viewportLayout = (devDept.Eyeshot.ViewportLayout)values[0];

                // The cast throws for a non-string parameter. A string that matches none of the
                // four names leaves result null.
                var param = (string)parameter;
                if (!ClinicalOverbitesCheck.LoadDatas(viewportLayout))
                {
                    return Binding.DoNothing;
                }

                Point3D result = null;
                var height = viewportLayout.ActualHeight;
                var width = viewportLayout.ActualWidth;

                if (param == "Line1StartPoint")
                {
                    result = viewportLayout.WorldToScreen(ClinicalOverbitesCheck.LowerIncisorEdgePoint_26);
                }
                if (param == "Line1EndPoint")
                {
                    result = viewportLayout.WorldToScreen(ClinicalOverbitesCheck.LowerIncisorEdgePoint_23);
                }
                if (param == "Line2StartPoint")
                {
                    // Mirrors the cut edge through the facial point along Z: Z = 2·facial.Z −
                    // edge.Z. With facial Z 5 and edge Z 8 the point gets Z 2, keeping the facial
                    // point's X and Y.
                    var point26 = new Point3D(
                        ClinicalOverbitesCheck.LowerIncisorFacialPoint_26.X,
                        ClinicalOverbitesCheck.LowerIncisorFacialPoint_26.Y,
                        ClinicalOverbitesCheck.LowerIncisorFacialPoint_26.Z + (ClinicalOverbitesCheck.LowerIncisorFacialPoint_26.Z - ClinicalOverbitesCheck.LowerIncisorEdgePoint_26.Z));
                    result = viewportLayout.WorldToScreen(point26);
                }

                if (param == "Line2EndPoint")
                {
                    // The Z here starts from tooth 23's facial point, mirroring its own cut edge
                    // the same way as tooth 26 above.
                    var point23 = new Point3D(
                        ClinicalOverbitesCheck.LowerIncisorFacialPoint_23.X,
                        ClinicalOverbitesCheck.LowerIncisorFacialPoint_23.Y,
                        ClinicalOverbitesCheck.LowerIncisorFacialPoint_23.Z + (ClinicalOverbitesCheck.LowerIncisorFacialPoint_23.Z - ClinicalOverbitesCheck.LowerIncisorEdgePoint_23.Z));
                    result = viewportLayout.WorldToScreen(point23);
                }
                
                if (result == null)
                {
                    if (Debugger.IsAttached) Debugger.Break();
                }

                // Example: height 400, DPI 1.5 and a projected point (300, 150) give x = 200 and y
                // = (600 − 150) / 1.5 = 300.
                var x = result.X / SystemSetting.CurrentSystemDPI; // 因为结果为Eyehsot的坐标系统，它不受UI的DPI限制，所有需要除以DPI得到UI尺寸
                var y = (height * SystemSetting.CurrentSystemDPI - result.Y) / SystemSetting.CurrentSystemDPI; // Eyeshot的原点在左下角，与UI坐标系相反，通过用整体高度减去当前值转换为UI坐标系

                return new Point(x, y);
            }

            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the forward direction is supported; screen points are never mapped back to
            // world points.
            throw new NotImplementedException();
        }
    }
}
