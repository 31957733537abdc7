/*
 * Handles the rotate buttons of the denture edit bar. Each handler reads the tooth selected in
 * DentureEditorVM and returns without action when none is selected. It then turns the button into
 * a signed step of Common.Helper.RotateMinAbsValue. The first-axis Up button acts only in
 * RotationCrownAngulation mode and passes its step to OnAngulateValueChanged. The second- and
 * third-axis buttons pass their step to AdjustToothSpecial. No state is kept between clicks.
 */
namespace cyleLio.View
{
    /// <summary>
    /// DentureEditBar.xaml 的交互逻辑
    /// </summary>
    public partial class DentureEditBar : System.Windows.Controls.UserControl
    {
        private void BtnRotate1Up_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Core.Model.ToothBase tooth = null;
            double actuateValue = 0;
            tooth = this.DentureEditorVM.SelectedTooth;
            if (tooth == null)
                return;
            // Unlike the other handlers, this one ignores the click unless the manipulator is in
            // crown-angulation mode.
            if (this.DentureEditorVM.ToothManipulatingMode != Common.ToothManipulatorType.RotationCrownAngulation)
                return;
            // Both arches get the same positive step, and a tooth whose Location is neither Upper
            // nor Lower is still sent a step of 0.
            actuateValue = 0;
            if (tooth.Location == Core.DentalUpperLowerKind.Upper)
                actuateValue = Common.Helper.RotateMinAbsValue;
            if (tooth.Location == Core.DentalUpperLowerKind.Lower)
                actuateValue = Common.Helper.RotateMinAbsValue;
            this.OnAngulateValueChanged(actuateValue);
        }

        private void btnRotate2Left_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Core.Model.ToothBase tooth = null;
            double actuateValue = 0;
            tooth = this.DentureEditorVM.SelectedTooth;
            if (tooth == null)
                return;
            // The sign depends on arch and side, so mirrored teeth get opposite steps: upper-left
            // gives -step, upper-right +step, lower-left +step and lower-right -step. Any Side
            // other than Left takes the right-hand branch of the conditional.
            actuateValue = 0;
            if (tooth.Location == Core.DentalUpperLowerKind.Upper)
                actuateValue = tooth.Side == Core.DentalLeftRightKind.Left ? -Common.Helper.RotateMinAbsValue : Common.Helper.RotateMinAbsValue;
            if (tooth.Location == Core.DentalUpperLowerKind.Lower)
                actuateValue = tooth.Side == Core.DentalLeftRightKind.Left ? Common.Helper.RotateMinAbsValue : -Common.Helper.RotateMinAbsValue;
            this.AdjustToothSpecial(actuateValue);
        }

        private void btnRotate2Right_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Core.Model.ToothBase tooth = null;
            double actuateValue = 0;
            tooth = this.DentureEditorVM.SelectedTooth;
            if (tooth == null)
                return;
            // This is the exact mirror of the left button: upper-left gives +step, upper-right
            // -step, lower-left -step and lower-right +step.
            actuateValue = 0;
            if (tooth.Location == Core.DentalUpperLowerKind.Upper)
                actuateValue = tooth.Side == Core.DentalLeftRightKind.Left ? Common.Helper.RotateMinAbsValue : -Common.Helper.RotateMinAbsValue;
            if (tooth.Location == Core.DentalUpperLowerKind.Lower)
                actuateValue = tooth.Side == Core.DentalLeftRightKind.Left ? -Common.Helper.RotateMinAbsValue : Common.Helper.RotateMinAbsValue;
            this.AdjustToothSpecial(actuateValue);
        }

        private void btnRotate3Down_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Core.Model.ToothBase tooth = null;
            double actuateValue = 0;
            tooth = this.DentureEditorVM.SelectedTooth;
            if (tooth == null)
                return;
            // The third axis ignores side: Down is a negative step in both arches, and a Location
            // outside Upper and Lower leaves the step at 0.
            actuateValue = 0;
            if (tooth.Location == Core.DentalUpperLowerKind.Upper)
                actuateValue = -Common.Helper.RotateMinAbsValue;
            if (tooth.Location == Core.DentalUpperLowerKind.Lower)
                actuateValue = -Common.Helper.RotateMinAbsValue;
            this.AdjustToothSpecial(actuateValue);
        }

        private void btnRotate3Up_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Core.Model.ToothBase tooth = null;
            double actuateValue = 0;
            tooth = this.DentureEditorVM.SelectedTooth;
            if (tooth == null)
                return;
            // This is the positive counterpart of the Down button and is the same for both arches.
            actuateValue = 0;
            if (tooth.Location == Core.DentalUpperLowerKind.Upper)
                actuateValue = Common.Helper.RotateMinAbsValue;
            if (tooth.Location == Core.DentalUpperLowerKind.Lower)
                actuateValue = Common.Helper.RotateMinAbsValue;
            this.AdjustToothSpecial(actuateValue);
        }
    }
}
