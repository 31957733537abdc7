/*
 * Turns a tooth treatment record and a selector integer into one display string that lists the
 * nonzero movements. Convert uses values[1] to choose one of three groups of five ToothTreatInfo
 * properties: designed (0), actual (1) or difference (2). For each nonzero value it appends a
 * localized direction word, the rounded absolute magnitude and five spaces. RP removes "（mm）" from
 * translation labels, and rotation labels get "（°）" appended. ConvertBack is not supported, so
 * bindings that use this converter can only flow from the sources to the target.
 */
using devDept.Geometry;
using cyleLio.Core.Model;
using cyleLio.Properties;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

namespace cyleLio.View
{
    public class ToothTreatDataPresentMultiConverter : IMultiValueConverter
    {
        #region 成员方法
        /// <summary>
        /// 牙齿移动信息转换
        /// </summary>
        /// 参数values：
        /// values[0]为牙齿方案移动数据
        /// values[1]为显示数据的区分类型：0为方案设计值，1为实际移动值，2为差值
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must supply exactly two values. Any other count returns
            // Binding.DoNothing, which leaves the target showing whatever it already had.
            if (values.Length != 2)
            {
                return Binding.DoNothing;
            }

            // A source binding that has not resolved yet delivers UnsetValue. Returning DoNothing
            // here keeps the unboxing cast below from running on it.
            if (values[0] == DependencyProperty.UnsetValue || 
                values[1] == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }
            // values[1] must be a boxed int, because the unboxing cast accepts no other numeric
            // type. values[0] is expected to be a ToothTreatInfo.
            ToothTreatInfo treatInfo = values[0] as ToothTreatInfo;
            int pickType = (int)values[1];

            // The result stays empty when pickType is outside 0–2 or when all five selected values
            // are exactly zero.
            string result = string.Empty;


            if (pickType == 0)
            {
                // The sign of each value picks the direction word, and Math.Abs supplies the
                // magnitude. For example, -0.456 selects "Depressed" with "（mm）" stripped by RP.
                // Math.Round(0.456, 2) gives 0.46, so "label0.46     " is appended. ToString
                // formats with the thread's current culture, not the culture argument.
                if (treatInfo.TranslationExtrusionDeltaDesigned != 0)
                {
                    result += (treatInfo.TranslationExtrusionDeltaDesigned > 0 ? RP(Rs.GetStringValue("Extrusion"), "（mm）") : RP(Rs.GetStringValue("Depressed"), "（mm）")) + Math.Round(Math.Abs(treatInfo.TranslationExtrusionDeltaDesigned), 2).ToString() + "     ";
                }

                if (treatInfo.TranslationBuccalDeltaDesigned != 0)
                {
                    // A positive buccal value is labelled Lingual, and a negative one is labelled
                    // Buccal.
                    result += (treatInfo.TranslationBuccalDeltaDesigned > 0 ? RP(Rs.GetStringValue("Lingual"), "（mm）") : RP(Rs.GetStringValue("Buccal"), "（mm）")) + Math.Round(Math.Abs(treatInfo.TranslationBuccalDeltaDesigned), 2).ToString() + "     ";
                }

                if (treatInfo.TranslationMesialDeltaDesigned != 0)
                {
                    // Positive maps to Mesial and negative to Distal.
                    result += (treatInfo.TranslationMesialDeltaDesigned > 0 ? RP(Rs.GetStringValue("Mesial"), "（mm）") : RP(Rs.GetStringValue("Distal"), "（mm）")) + Math.Round(Math.Abs(treatInfo.TranslationMesialDeltaDesigned), 2).ToString() + "     ";
                }

                if (treatInfo.RotationTraverseAnleDesigned != 0)
                {
                    // Rotations skip RP and instead have "（°）" formatted after the localized word.
                    // Positive gives RootBucally and negative gives RootLingual.
                    result += (treatInfo.RotationTraverseAnleDesigned > 0 ? string.Format("{0}（°）", Rs.GetStringValue("RootBucally")) : string.Format("{0}（°）", Rs.GetStringValue("RootLingual"))) + Math.Round(Math.Abs(treatInfo.RotationTraverseAnleDesigned), 2).ToString() + "     ";
                }

                if (treatInfo.RotationCrownAxisAngleDesigned != 0)
                {
                    // Positive gives CrownMesial and negative gives CrownDistal.
                    result += (treatInfo.RotationCrownAxisAngleDesigned > 0 ? string.Format("{0}（°）", Rs.GetStringValue("CrownMesial")) : string.Format("{0}（°）", Rs.GetStringValue("CrownDistal"))) + Math.Round(Math.Abs(treatInfo.RotationCrownAxisAngleDesigned), 2).ToString() + "     ";
                }
            }
            else if (pickType == 1)
            {
                // These are the same five checks and labels, read from the actual movement
                // properties instead of the designed ones.
                if (treatInfo.TranslationExtrusionDelta != 0)
                {
                    result += (treatInfo.TranslationExtrusionDelta > 0 ? RP(Rs.GetStringValue("Extrusion"), "（mm）") : RP(Rs.GetStringValue("Depressed"), "（mm）")) + Math.Round(Math.Abs(treatInfo.TranslationExtrusionDelta), 2).ToString() + "     ";
                }

                if (treatInfo.TranslationBuccalDelta != 0)
                {
                    result += (treatInfo.TranslationBuccalDelta > 0 ? RP(Rs.GetStringValue("Lingual"), "（mm）") : RP(Rs.GetStringValue("Buccal"), "（mm）")) + Math.Round(Math.Abs(treatInfo.TranslationBuccalDelta), 2).ToString() + "     ";
                }

                if (treatInfo.TranslationMesialDelta != 0)
                {
                    result += (treatInfo.TranslationMesialDelta > 0 ? RP(Rs.GetStringValue("Mesial"), "（mm）") : RP(Rs.GetStringValue("Distal"), "（mm）")) + Math.Round(Math.Abs(treatInfo.TranslationMesialDelta), 2).ToString() + "     ";
                }

                if (treatInfo.RotationTraverseAngle != 0)
                {
                    result += (treatInfo.RotationTraverseAngle > 0 ? string.Format("{0}（°）", Rs.GetStringValue("RootBucally")) : string.Format("{0}（°）", Rs.GetStringValue("RootLingual"))) + Math.Round(Math.Abs(treatInfo.RotationTraverseAngle), 2).ToString() + "     ";
                }

                if (treatInfo.RotationCrownAxisAngle != 0)
                {
                    result += (treatInfo.RotationCrownAxisAngle > 0 ? string.Format("{0}（°）", Rs.GetStringValue("CrownMesial")) : string.Format("{0}（°）", Rs.GetStringValue("CrownDistal"))) + Math.Round(Math.Abs(treatInfo.RotationCrownAxisAngle), 2).ToString() + "     ";
                }
            }
            else if (pickType == 2)
            {
                // These are the same five checks and labels, read from the difference properties.
                if (treatInfo.TranslationExtrusionDiffer != 0)
                {
                    result += (treatInfo.TranslationExtrusionDiffer > 0 ? RP(Rs.GetStringValue("Extrusion"), "（mm）") : RP(Rs.GetStringValue("Depressed"), "（mm）")) + Math.Round(Math.Abs(treatInfo.TranslationExtrusionDiffer), 2).ToString() + "     ";
                }

                if (treatInfo.TranslationBuccalDiffer != 0)
                {
                    result += (treatInfo.TranslationBuccalDiffer > 0 ? RP(Rs.GetStringValue("Lingual"), "（mm）") : RP(Rs.GetStringValue("Buccal"), "（mm）")) + Math.Round(Math.Abs(treatInfo.TranslationBuccalDiffer), 2).ToString() + "     ";
                }

                if (treatInfo.TranslationMesialDiffer != 0)
                {
                    result += (treatInfo.TranslationMesialDiffer > 0 ? RP(Rs.GetStringValue("Mesial"), "（mm）") : RP(Rs.GetStringValue("Distal"), "（mm）")) + Math.Round(Math.Abs(treatInfo.TranslationMesialDiffer), 2).ToString() + "     ";
                }

                if (treatInfo.RotationTraverseAngleDiffer != 0)
                {
                    result += (treatInfo.RotationTraverseAngleDiffer > 0 ? string.Format("{0}（°）", Rs.GetStringValue("RootBucally")) : string.Format("{0}（°）", Rs.GetStringValue("RootLingual"))) + Math.Round(Math.Abs(treatInfo.RotationTraverseAngleDiffer), 2).ToString() + "     ";
                }

                if (treatInfo.RotationCrownAxisAngleDiffer != 0)
                {
                    result += (treatInfo.RotationCrownAxisAngleDiffer > 0 ? string.Format("{0}（°）", Rs.GetStringValue("CrownMesial")) : string.Format("{0}（°）", Rs.GetStringValue("CrownDistal"))) + Math.Round(Math.Abs(treatInfo.RotationCrownAxisAngleDiffer), 2).ToString() + "     ";
                }
            }
            // The five-space separator after the last entry is kept in the returned string.
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string RP(string a, string b = "（mm）")
        {
            // Every occurrence of b is removed from a. A label that does not contain b comes back
            // unchanged.
            return a.Replace(b, "");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Any binding that tries to push a target value back to its sources fails with this
            // exception.
            throw new NotSupportedException();
        }
        #endregion
    }
}
