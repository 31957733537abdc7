/*
 * Re-fits a set of teeth to an edited arch curve and matches teeth by number. gv.ahx builds a
 * local axis for each tooth from its referenced entity's position and buccal, distal and extrusion
 * vectors. It turns points into a new curve and gets one transformation per tooth from
 * ToothManager, mapping lastCurve to that curve. It applies those transformations, keeps the new
 * curve as lastCurve for the next call, then refreshes IPR spaces, calculation data and gingiva
 * and invalidates the layout. gw holds two pairs of tooth numbers and tests a tooth's Num against
 * either pair.
 */
using System;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Core.Utilities;
using cymeTo.MethodAlgorithm;

namespace cyleLio.View
{
    public partial class DentureEditBar : System.Windows.Controls.UserControl
    {
        private sealed partial class gv
        {
            internal void ahx()
            {
                // The axes are index-aligned with list, so the transformation at index i is later
                // applied to list[i].
                var localAxes = new LocalAxis[list.Count];
                for (int j = 0; j < list.Count; j++)
                {
                    var local = new LocalAxis(list[j].EntityRefed.Position, list[j].EntityRefed.BuccalVector, list[j].EntityRefed.DistalVector, list[j].EntityRefed.ExtrusionVector);
                    localAxes[j] = local;
                }

                Curve curve = ahv.CreateCurve(points);
                // transArr is read at every index of list, so it must hold at least list.Count
                // entries.
                Transformation[] transArr = ToothManager.Instance.ArchAdjustTeeth(lastCurve, curve, localAxes, ahv.WKkZ2hpwjW);
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].TransformBy(transArr[i]);
                }
                // Keeping this curve makes the next call map from the current arch rather than
                // re-applying the change from an older curve.
                lastCurve = curve;

                ahv.DentureEditorVM.IPRSpaceManager.GetAllIPRSpaceValueWithDentalKind(ahv.DentureEditorVM.IPRSpaceManager.IPRSiteInfos, isUpper ? DentalUpperLowerKind.Upper : DentalUpperLowerKind.Lower, false);

                // The two refreshes are independent: the first passes true when archWidthView
                // exists, the second passes false when overjetAndOverbiteView exists, and both run
                // if both views exist.
                if ((object)ahv.DentureEditorVM.archWidthView != null)
                {
                    ahv.DentureEditorVM.RefreshCalcData(2, true);
                }
                if ((object)ahv.DentureEditorVM.overjetAndOverbiteView != null)
                {
                    ahv.DentureEditorVM.RefreshCalcData(2, false);
                }
                // The gingiva is only updated here while tooth root display is off.
                if (!ahv.DentureEditorVM.IsToothRootOn)
                {
                    ahv.DentureEditorVM.UpdateGingivaByToothPositionChanged(true);
                }
                layout.Invalidate();
            }
        }

        private sealed class gw
        {
            public int c1;

            public int c2;

            public int m1;

            public int m2;

            internal bool ahy(ToothBase item)
            {
                // Convert.ToInt32 returns 0 for a null string and throws FormatException for
                // non-numeric text. For example, with c1 = 11 and c2 = 21, a Num of "21" gives
                // true.
                return Convert.ToInt32((string)item.Num) == c1 || Convert.ToInt32((string)item.Num) == c2;
            }

            internal bool ahz(ToothBase item)
            {
                // The result is true when Num equals m1 or m2.
                if (Convert.ToInt32((string)item.Num) != m1)
                {
                    return Convert.ToInt32((string)item.Num) == m2;
                }
                return true;
            }
        }
    }
}
