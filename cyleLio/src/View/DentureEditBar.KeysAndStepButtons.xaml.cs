/*
 * Turns input on the denture edit bar into incremental adjustments of the selected tooth. Pressing
 * Enter in a value box treats the typed number as an absolute target, and each plus/minus button
 * nudges by a fixed step. Every path reads the selected tooth and the manipulating mode from
 * DentureEditorVM, and acts only when the mode matches the control used. Typed targets become a
 * delta against the tooth's stored value, while buttons use Helper.TranslationMinValue or
 * Helper.RotateMinAbsValue. Signs are then adjusted per jaw and side before the delta is handed to
 * OnTranslateValueChanged, OnRotateValueChanged, OnAngulateValueChanged or
 * OnTorqueTipValueChanged.
 */
using cyleLio.Common;
using cyleLio.Properties;
using cyleLio.Core.Model;
using cyleLio.Core;
using cyleLio.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Canvas = System.Windows.Controls.Canvas;
using Point = System.Windows.Point;
using ToothManipulatorType = cyleLio.Common.ToothManipulatorType;
using Helper = cyleLio.Common.Helper;

namespace cyleLio.View
{
    /// <summary>
    /// Interaction logic for DentureEditBar.xaml
    /// </summary>
    public partial class DentureEditBar : UserControl
    {
        //回车键
        private void MouthEditBar_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //回车键
            if (e.Key == Key.Enter)
            {
                // Several value boxes can share this handler, so the sender is cast rather than
                // assumed, and a sender that is not a TextBox is ignored.
                TextBox txtBox = sender as TextBox;
                if (txtBox == null)
                    return;
                if (string.IsNullOrEmpty(txtBox.Text))
                    return;

                double value;
                // Empty text has already returned above, so only non-numeric input reaches the
                // prompt, and the tooth is left unchanged.
                if (!double.TryParse(txtBox.Text,out value))
                {
                    Helper.MessageBox("请设置数值");
                    return;
                }
                // The box's Tag acts as a sign multiplier; a null Tag converts to 0 and is treated
                // as 1, while a Tag that is not an integer makes Convert.ToInt32 throw. Example:
                // typing 2 into a box tagged -1 gives a target of -2.
                int lr = Convert.ToInt32(txtBox.Tag);
                if (lr == 0)
                    lr = 1;

                value = value * lr;
                // The tooth is read once before the switch, and each case returns when nothing is
                // selected; modes not listed in the switch ignore the Enter key.
                var toothBase = DentureEditorVM.SelectedTooth;
                switch ( DentureEditorVM.ToothManipulatingMode)
                {
                    case ToothManipulatorType.TranslationMesialOrDistal: //近远中移动
                        if (toothBase == null)
                            return;
                        // An exact match with the stored value returns early, so no zero delta is
                        // sent for an unchanged target.
                        if (toothBase.TranslationMesialDistal == value)
                            return;
                        // The stored value is subtracted from the target; with 1.5 stored, typing
                        // 2 sends 0.5 and typing 1 sends -0.5, unmodified by quadrant.
                        double deltaValue = value - toothBase.TranslationMesialDistal;
                        OnTranslateValueChanged(deltaValue);
                        break;
                    case ToothManipulatorType.TranslationBuccalOrLingual://颊脑向
                        if (toothBase == null)
                            return;
                        if (toothBase.TranslationBuccalLingual == value)
                            return;
                        deltaValue = value - toothBase.TranslationBuccalLingual;
                        // The delta is negated for upper-right and lower-left teeth, the same
                        // quadrants where BtnBuccalLingualAdd_Click uses a negative step.
                        if (toothBase.Location == DentalUpperLowerKind.Upper && toothBase.Side == DentalLeftRightKind.Right)
                            deltaValue *= -1;
                        if (toothBase.Location == DentalUpperLowerKind.Lower && toothBase.Side == DentalLeftRightKind.Left)
                            deltaValue *= -1;
                        OnTranslateValueChanged(deltaValue);
                        break;
                    case ToothManipulatorType.TranslationExtruOrIntru:
                        if (toothBase == null)
                            return;
                        if (toothBase.IntrusionExtrusion == value)
                            return;
                        deltaValue = value - toothBase.IntrusionExtrusion;
                        OnTranslateValueChanged(deltaValue);
                        break;
                    case ToothManipulatorType.RotationRootTorque:
                        if (toothBase == null)
                            return;
                        if (toothBase.OverturnRootTorqueAngle == value)
                            return;
                        deltaValue =  value - toothBase.OverturnRootTorqueAngle;
                        // Root torque is negated for upper-left and lower-right teeth, the
                        // opposite pair from the buccal-lingual and transverse cases.
                        if (toothBase.Location == DentalUpperLowerKind.Upper && toothBase.Side == DentalLeftRightKind.Left)
                            deltaValue *= -1;
                        if (toothBase.Location == DentalUpperLowerKind.Lower && toothBase.Side == DentalLeftRightKind.Right)
                            deltaValue *= -1;
                        OnTorqueTipValueChanged(deltaValue);
                        break;
                    case ToothManipulatorType.RotationTransverse:
                        if (toothBase == null)
                            return;
                        if (toothBase.RotationMesialDistal == value)
                            return;
                        deltaValue = value- toothBase.RotationMesialDistal;
                        // Transverse rotation flips the same quadrants as buccal-lingual
                        // translation, matching the signs used by the transverse buttons.
                        if (toothBase.Location == DentalUpperLowerKind.Upper && toothBase.Side == DentalLeftRightKind.Right)
                            deltaValue *= -1;
                        if (toothBase.Location == DentalUpperLowerKind.Lower && toothBase.Side == DentalLeftRightKind.Left)
                            deltaValue *= -1;
                        OnRotateValueChanged(deltaValue);
                        break;
                    case ToothManipulatorType.RotationCrownAngulation:
                        if (toothBase == null)
                            return;
                        if (toothBase.AngulationMesialDistal == value)
                            return;
                         deltaValue = value - toothBase.AngulationMesialDistal ;
                        // Angulation is negated for every tooth regardless of quadrant; with 3
                        // stored, typing 5 sends -2.
                        deltaValue *= -1;
                        OnAngulateValueChanged(deltaValue);
                        break;
                    case ToothManipulatorType.RotationCrownTip:
                        if (toothBase == null)
                            return;
                        if (toothBase.OverturnCrownTipAngle == value)
                            return;
                        deltaValue = value - toothBase.OverturnCrownTipAngle;
                        // Crown tip is always negated, unlike root torque, even though both go
                        // through OnTorqueTipValueChanged.
                        deltaValue *= -1;
                        OnTorqueTipValueChanged(deltaValue);
                        break;
                }
            }
        }

        //伸长/压低 加
        private void BtnExtrusionAdd_Click(object sender, RoutedEventArgs e)
        {
            if (DentureEditorVM.SelectedTooth == null)
                return;
            // The mode guard makes the button do nothing unless extrusion/intrusion is the active
            // mode. The fixed step is passed without any quadrant adjustment, like the typed
            // extrusion path.
            if (DentureEditorVM.ToothManipulatingMode != ToothManipulatorType.TranslationExtruOrIntru)
                return;
            OnTranslateValueChanged(Helper.TranslationMinValue);
        }

        //伸长/压低 减
        private void BtnExtrusionSubtract_Click(object sender, RoutedEventArgs e)
        {
            if (DentureEditorVM.SelectedTooth == null)
                return;
            if (DentureEditorVM.ToothManipulatingMode != ToothManipulatorType.TranslationExtruOrIntru)
                return;
            // The same step as the add button, negated.
            OnTranslateValueChanged(-Helper.TranslationMinValue);
        }

        //颊舌向 加
        private void BtnBuccalLingualAdd_Click(object sender, RoutedEventArgs e)
        {
            var toothBase = DentureEditorVM.SelectedTooth;
            if (toothBase == null)
                return;
            if (DentureEditorVM.ToothManipulatingMode != ToothManipulatorType.TranslationBuccalOrLingual)
                return;

            // The delta starts at 0, so a tooth whose Location is neither Upper nor Lower still
            // triggers OnTranslateValueChanged, with a zero delta.
            double deltaValue = 0;
            if (toothBase.Location == DentalUpperLowerKind.Upper) //上颌
                deltaValue = toothBase.Side == DentalLeftRightKind.Left ? Helper.TranslationMinValue : -Helper.TranslationMinValue;
            if (toothBase.Location == DentalUpperLowerKind.Lower) //下颌
                deltaValue = toothBase.Side == DentalLeftRightKind.Left ? -Helper.TranslationMinValue : Helper.TranslationMinValue;
            OnTranslateValueChanged(deltaValue);
        }

        //颊舌向 减
        private void BtnBuccalLingualSubtract_Click(object sender, RoutedEventArgs e)
        {
            var toothBase = DentureEditorVM.SelectedTooth;
            if (toothBase == null)
                return;
            if (DentureEditorVM.ToothManipulatingMode != ToothManipulatorType.TranslationBuccalOrLingual)
                return;

            double deltaValue = 0;
            // Each quadrant gets the exact opposite of the step that BtnBuccalLingualAdd_Click
            // gives it.
            if (toothBase.Location == DentalUpperLowerKind.Upper) //上颌
                deltaValue = toothBase.Side == DentalLeftRightKind.Left ? -Helper.TranslationMinValue : Helper.TranslationMinValue;
            if (toothBase.Location == DentalUpperLowerKind.Lower) //下颌
                deltaValue = toothBase.Side == DentalLeftRightKind.Left ? Helper.TranslationMinValue : -Helper.TranslationMinValue;
            OnTranslateValueChanged(deltaValue);
        }

        //近远中移动 加
        private void BtnMesialDistalAdd_Click(object sender, RoutedEventArgs e)
        {
            if (DentureEditorVM.SelectedTooth == null)
                return;
            if (DentureEditorVM.ToothManipulatingMode != ToothManipulatorType.TranslationMesialOrDistal)
                return;
            // Mesial-distal steps are not adjusted for jaw or side, consistent with the typed
            // mesial-distal path, which also applies no flip.
            OnTranslateValueChanged(Helper.TranslationMinValue);
        }

        //近远中移动 减
        private void BtnMesialDistalSubtract_Click(object sender, RoutedEventArgs e)
        {
            if (DentureEditorVM.SelectedTooth == null)
                return;
            if (DentureEditorVM.ToothManipulatingMode != ToothManipulatorType.TranslationMesialOrDistal)
                return;
            // The negated step, again without quadrant adjustment.
            OnTranslateValueChanged(-Helper.TranslationMinValue);
        }

        //扭转 加
        private void BtnTransverseAdd_Click(object sender, RoutedEventArgs e)
        {
            var toothBase = DentureEditorVM.SelectedTooth;
            if (toothBase == null)
                return;
            if (DentureEditorVM.ToothManipulatingMode != ToothManipulatorType.RotationTransverse)
                return;

            double deltaValue = 0;
            // The rotation step follows the same quadrant pattern as the buccal-lingual add
            // button: positive for upper-left and lower-right, negative otherwise.
            if (toothBase.Location == DentalUpperLowerKind.Upper) //上颌
                deltaValue = toothBase.Side == DentalLeftRightKind.Left ? Helper.RotateMinAbsValue : -Helper.RotateMinAbsValue;
            if (toothBase.Location == DentalUpperLowerKind.Lower) //下颌
                deltaValue = toothBase.Side == DentalLeftRightKind.Left ? -Helper.RotateMinAbsValue : Helper.RotateMinAbsValue;
            OnRotateValueChanged(deltaValue);
        }

        //扭转 减
        private void BtnTransverseSubtract_Click(object sender, RoutedEventArgs e)
        {
            var toothBase = DentureEditorVM.SelectedTooth;
            if (toothBase == null)
                return;
            if (DentureEditorVM.ToothManipulatingMode != ToothManipulatorType.RotationTransverse)
                return;

            double deltaValue = 0;
            // Each quadrant gets the opposite sign to BtnTransverseAdd_Click, so add followed by
            // subtract sends deltas that cancel.
            if (toothBase.Location == DentalUpperLowerKind.Upper) //上颌
                deltaValue = toothBase.Side == DentalLeftRightKind.Left ? -Helper.RotateMinAbsValue : Helper.RotateMinAbsValue;
            if (toothBase.Location == DentalUpperLowerKind.Lower) //下颌
                deltaValue = toothBase.Side == DentalLeftRightKind.Left ? Helper.RotateMinAbsValue : -Helper.RotateMinAbsValue;
            OnRotateValueChanged(deltaValue);
        }

        //冠轴倾 减
        private void BtnAngulationSubtract_Click(object sender, RoutedEventArgs e)
        {
            var toothBase = DentureEditorVM.SelectedTooth;
            if (toothBase == null)
                return;
            if (DentureEditorVM.ToothManipulatingMode != ToothManipulatorType.RotationCrownAngulation)
                return;

            double deltaValue = 0;
            // Both jaws get the same negative step, so jaw never changes the result, and only a
            // Location outside Upper and Lower leaves the delta at 0. The fixed negative sign
            // parallels the typed angulation path, which negates every delta.
            if (toothBase.Location == DentalUpperLowerKind.Upper) //上颌
                deltaValue = -Helper.RotateMinAbsValue;
            if (toothBase.Location == DentalUpperLowerKind.Lower) //下颌
                deltaValue = -Helper.RotateMinAbsValue;
            OnAngulateValueChanged(deltaValue);
        }
    }
}
