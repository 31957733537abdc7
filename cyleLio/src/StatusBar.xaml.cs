/*
 * Status-bar control of the denture editor. It reads and changes the selected tooth through the
 * view model held in its VM property. Double-clicks open a value dialog and write one tooth
 * property directly. The add and reduce buttons send a fixed step to the active manipulator.
 * Pressing Return in a value box sends the difference between the typed target and the tooth's
 * current value. The editing handlers all reach the tooth through VM.DentureEditorVM and act only
 * in the manipulating modes they handle, and the private change helpers cast
 * VM.DentureEditorVM.manipulate to the manipulator type matching that mode, with angles converted
 * from degrees to radians on the way.
 */
using cyleLio.Common;
using cyleLio.Manipulation;
using cyleLio.View;
using cyleLio.ViewModel;
using cyleLio.Core.Extensions;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using cyleLio.Core.Model;
using cyleLio.Core;
using ToothManipulatorType = cyleLio.Common.ToothManipulatorType;
using CrownTipManipulator = cyleLio.Manipulation.CrownTipManipulator;
using RootTorqueManipulator = cyleLio.Manipulation.RootTorqueManipulator;
namespace cyleLio
{
    #region 编辑底部状态栏
    public partial class StatusBar : UserControl
    {
        public StatusBar()
        {
            // Loads the XAML and wires the event handlers named there; it must run before any
            // element of the control is touched.
            InitializeComponent();
        }

        /// <summary>
        /// VM is a dependency property so it can be bound from XAML. Its default is null, and the
        /// editing handlers dereference VM and VM.DentureEditorVM without a check, so it must be
        /// set before the user interacts with the bar.
        /// </summary>
        public static readonly DependencyProperty VMProperty = DependencyProperty.Register("VM", typeof(StatusBarViewModel), typeof(StatusBar), new PropertyMetadata(null, OnVMPropertyChanged));

        public StatusBarViewModel VM
        {
            get { return (StatusBarViewModel)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        private static void OnVMPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            StatusBar sb = (StatusBar)sender;
        }

        /// <summary>
        /// 显示某个数值的对话框
        /// </summary>
        private void EditorDentureRef_StatusBarDoubleClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Edits the buccal/lingual translation as a raw number. The dialog opens modal with
            // the current value, and only an OK result (ShowDialog returning true) writes back;
            // Cancel or closing gives false or null, which GetValueOrDefault turns into false, so
            // nothing changes. The value is assigned to the tooth property directly, not through
            // the manipulator, so the jaw and side sign used by the buttons does not apply here.
            try
            {
                // With no selected tooth, the property read on the next line throws, and the
                // general catch below reports it through Helper.ExceptionHandle.
                ToothBase tooth = VM.DentureEditorVM.SelectedTooth;
                var oldValue = tooth.TranslationBuccalLingual;

                EditValueDialog dlg = new EditValueDialog();
                // Ties the dialog to the window holding this control, so it stays above that
                // window while it is modal.
                dlg.Owner = Window.GetWindow(this);
                dlg.Value = oldValue;
                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    var newValue = dlg.Value;
                    tooth.TranslationBuccalLingual = newValue;

                    // 刷新牙齿的位置
                    VM.DentureEditorVM.ActiveViewportLayout.RefreshEntity(VM.DentureEditorVM.SelectedToothRef);
                    // Invalidate follows the refresh, so the redraw uses the entity as refreshed
                    // from the new value.
                    VM.DentureEditorVM.ActiveViewportLayout.Invalidate();
                }
            }
            catch (System.Net.WebException we)
            {
                // WebException is caught before the general Exception, as C# requires the more
                // specific catch first, so network failures reach their own handler. With a
                // debugger attached, execution stops here for inspection before the handler runs.
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(we);
            }
            catch (Exception ex)
            {
                // Any other failure, including a missing selection or view model, is passed to
                // Helper.ExceptionHandle instead of escaping the event handler.
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// 显示某个数值的对话框
        /// </summary>
        private void EditorDentureRef_StatusBarDoubleClicked1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same dialog flow as the buccal/lingual editor, applied to mesial/distal translation;
            // the value is written directly with no jaw or side sign.
            try
            {
                ToothBase tooth = VM.DentureEditorVM.SelectedTooth;
                var oldValue = tooth.TranslationMesialDistal;

                EditValueDialog dlg = new EditValueDialog();
                dlg.Owner = Window.GetWindow(this);
                dlg.Value = oldValue;
                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    var newValue = dlg.Value;
                    tooth.TranslationMesialDistal = newValue;

                    // 刷新牙齿的位置
                    VM.DentureEditorVM.ActiveViewportLayout.RefreshEntity(VM.DentureEditorVM.SelectedToothRef);
                    VM.DentureEditorVM.ActiveViewportLayout.Invalidate();
                }
            }
            catch (System.Net.WebException we)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(we);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void EditorDentureRef_StatusBarDoubleClicked2(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same dialog flow for intrusion/extrusion, again written straight to the tooth and
            // followed by the entity refresh and redraw.
            try
            {
                ToothBase tooth = VM.DentureEditorVM.SelectedTooth;
                var oldValue =  tooth.IntrusionExtrusion;

                EditValueDialog dlg = new EditValueDialog();
                dlg.Owner = Window.GetWindow(this);
                dlg.Value = oldValue;
                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    var newValue = dlg.Value;
                    tooth.IntrusionExtrusion = newValue;

                    // 刷新牙齿的位置
                    VM.DentureEditorVM.ActiveViewportLayout.RefreshEntity(VM.DentureEditorVM.SelectedToothRef);
                    VM.DentureEditorVM.ActiveViewportLayout.Invalidate();
                }
            }
            catch (System.Net.WebException we)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(we);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        private void EditorDentureRef_StatusBarDoubleClicked3(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                ToothBase tooth = VM.DentureEditorVM.SelectedTooth;
                var oldValue = tooth.AngulationMesialDistal;
                // The angle is held in radians but shown in degrees: a stored 0.1 rad appears in
                // the dialog as about 5.73.
                oldValue = oldValue * 180 / Math.PI;

                EditValueDialog dlg = new EditValueDialog();
                dlg.Owner = Window.GetWindow(this);
                dlg.Value = oldValue;
                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    var newValue = dlg.Value;
                    // Converts the typed degrees back to radians before storing: typing 10 stores
                    // about 0.1745.
                    tooth.AngulationMesialDistal = newValue * Math.PI / 180;

                    // 刷新牙齿的位置
                    VM.DentureEditorVM.ActiveViewportLayout.RefreshEntity(VM.DentureEditorVM.SelectedToothRef);
                    VM.DentureEditorVM.ActiveViewportLayout.Invalidate();
                }
            }
            catch (System.Net.WebException we)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(we);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }
        private void EditorDentureRef_StatusBarDoubleClicked4(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {


        }

        private void EditorDentureRef_StatusBarDoubleClicked5(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                ToothBase tooth = VM.DentureEditorVM.SelectedTooth;
                var oldValue = tooth.RotationMesialDistal;
                // Rotation uses the same radian-to-degree round trip as angulation, so the dialog
                // always shows degrees and the tooth always holds radians.
                oldValue = oldValue * 180 / Math.PI;

                EditValueDialog dlg = new EditValueDialog();
                dlg.Owner = Window.GetWindow(this);
                dlg.Value = oldValue;
                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    var newValue = dlg.Value;
                    tooth.RotationMesialDistal = newValue * Math.PI / 180;

                    // 刷新牙齿的位置
                    VM.DentureEditorVM.ActiveViewportLayout.RefreshEntity(VM.DentureEditorVM.SelectedToothRef);
                    VM.DentureEditorVM.ActiveViewportLayout.Invalidate();
                }
            }
            catch (System.Net.WebException we)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.WebExceptionHandle(we);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Helper.ExceptionHandle(ex);
            }
        }

        /// <summary>
        /// Re-runs the refresh and redraw pair used after dialog edits, for the selected tooth's
        /// entity, without changing any value.
        /// </summary>
        private void Viewport_MouseUp()
        {
            VM.DentureEditorVM.ActiveViewportLayout.RefreshEntity(VM.DentureEditorVM.SelectedToothRef);
            VM.DentureEditorVM.ActiveViewportLayout.Invalidate();

        }

        /// <summary>
        /// In mesial/distal mode, Add sends -TranslationMinValue and Reduce sends
        /// +TranslationMinValue, with no jaw or side sign. In any other mode the click does
        /// nothing.
        /// </summary>
        private void TranslationMesialDistalAdd_Click(object sender, RoutedEventArgs e)
        {
            switch (VM.DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.TranslationMesialOrDistal:
                    // The null check comes before the helper call, so a click with nothing
                    // selected leaves the manipulator untouched.
                    if (VM.DentureEditorVM.SelectedTooth == null)
                    {
                        return;
                    }
                    SelectedToothPositionChange(-Helper.TranslationMinValue);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Mirror of the Add button: the same step with the opposite sign, only in mesial/distal
        /// mode.
        /// </summary>
        private void TranslationMesialDistalReduce_Click(object sender, RoutedEventArgs e)
        {
            switch (VM.DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.TranslationMesialOrDistal:
                    if (VM.DentureEditorVM.SelectedTooth == null)
                    {
                        return;
                    }
                    SelectedToothPositionChange(Helper.TranslationMinValue);
                    break;
                default:
                    break;
            }

        }

        private void IntrusionExtrusionAdd_Click(object sender, RoutedEventArgs e)
        {

            // In extrusion/intrusion mode, Add sends +TranslationMinValue and Reduce the negative,
            // with no jaw or side sign; other modes ignore the click.
            switch (VM.DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.TranslationExtruOrIntru:
                    if (VM.DentureEditorVM.SelectedTooth == null)
                    {
                        return;
                    }
                    SelectedToothPositionChange(Helper.TranslationMinValue);
                    break;
                default:
                    break;
            }
        }

        private void IntrusionExtrusionReduce_Click(object sender, RoutedEventArgs e)
        {

            // Opposite step to the Add button, under the same mode and selection checks.
            switch (VM.DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.TranslationExtruOrIntru:
                    if (VM.DentureEditorVM.SelectedTooth == null)
                    {
                        return;
                    }
                    SelectedToothPositionChange(-Helper.TranslationMinValue);
                    break;
                default:
                    break;
            }


        }

        /// <summary>
        /// Acts in buccal/lingual mode only. The step goes to the translate manipulator, not
        /// straight to TranslationBuccalLingual.
        /// </summary>
        private void TranslationBuccalLingualReduce_Click(object sender, RoutedEventArgs e)
        {

            ToothBase t;

            double step;
            switch (VM.DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.TranslationBuccalOrLingual:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        // A null tooth ends the case with break rather than return; nothing
                        // follows the switch, so the effect is the same.
                        break;
                    }
                    step = 0.0;
                    // The sign depends on jaw and side, so the same button moves mirrored
                    // quadrants in opposite model directions. Upper left gives +step, upper right
                    // -step, lower left -step, lower right +step. If Location is neither Upper nor
                    // Lower, step stays 0.0 and a zero step is still sent.
                    if(t.Location == DentalUpperLowerKind.Upper)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = Helper.TranslationMinValue;
                        }
                        else
                        {
                            step = -Helper.TranslationMinValue;
                        }
                    }

                    if (t.Location == DentalUpperLowerKind.Lower)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = -Helper.TranslationMinValue;
                        }
                        else
                        {
                            step = Helper.TranslationMinValue;
                        }
                    }
                    SelectedToothPositionChange(step);
                    break;
                default: 
                    break;
            }
            
        }

        /// <summary>
        /// Mirror of the Reduce button, with each quadrant given the opposite sign: upper left
        /// -step, upper right +step, lower left +step, lower right -step. A Location other than
        /// Upper or Lower still sends 0.0.
        /// </summary>
        private void TranslationBuccalLingualAdd_Click(object sender, RoutedEventArgs e)
        {
            ToothBase t;
            double step;
            switch (VM.DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.TranslationBuccalOrLingual:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }
                    step = 0.0;
                    if(t.Location == DentalUpperLowerKind.Upper)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = -Helper.TranslationMinValue;
                        }
                        else
                        {
                            step = Helper.TranslationMinValue;
                        }
                    }

                    if (t.Location == DentalUpperLowerKind.Lower)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = Helper.TranslationMinValue;
                        }
                        else
                        {
                            step = -Helper.TranslationMinValue;
                        }
                    }
                    SelectedToothPositionChange(step);
                    break;
                default:
                    break;
            }


        }

        /// <summary>
        /// Rotation about the tooth axis steps by RotateMinAbsValue in degrees, and the helper
        /// converts it to radians. The signs follow the buccal/lingual Reduce pattern: upper left
        /// +, upper right -, lower left -, lower right +, and 0.0 for any other Location.
        /// </summary>
        private void RotationMesialDistalReduce_Click(object sender, RoutedEventArgs e)
        {
            ToothBase t;
            double step;
            switch (VM.DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.RotationTransverse:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }
                    step = 0.0;
                    if(t.Location == DentalUpperLowerKind.Upper)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = Helper.RotateMinAbsValue;
                        }
                        else
                        {
                            step = -Helper.RotateMinAbsValue;
                        }
                    }

                    if (t.Location == DentalUpperLowerKind.Lower)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = -Helper.RotateMinAbsValue;
                        }
                        else
                        {
                            step = Helper.RotateMinAbsValue;
                        }
                    }
                    SelectedToothRotationTransveseChange(step);
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Reverses every sign of the rotation Reduce button: upper left -, upper right +, lower
        /// left +, lower right -.
        /// </summary>
        private void RotationMesialDistalAdd_Click(object sender, RoutedEventArgs e)
        {
            ToothBase t;
            double step;
            switch (VM.DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.RotationTransverse:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }
                    step = 0.0;
                    if(t.Location == DentalUpperLowerKind.Upper)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        { 
                            step = -Helper.RotateMinAbsValue;
                        }
                        else
                        {
                            step = Helper.RotateMinAbsValue;
                        }
                    }

                    if (t.Location == DentalUpperLowerKind.Lower)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = Helper.RotateMinAbsValue;
                        }
                        else
                        {
                            step = -Helper.RotateMinAbsValue;
                        }
                    }

                    SelectedToothRotationTransveseChange(step);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Angulation depends only on the jaw: upper teeth get +RotateMinAbsValue and lower teeth
        /// -RotateMinAbsValue, and Side is never read. A Location other than Upper or Lower sends a
        /// zero step.
        /// </summary>
        private void AngulationMesialDistalReduce_Click(object sender, RoutedEventArgs e)
        {
            ToothBase t;
            double step;
            switch (VM.DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.RotationCrownAngulation:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }
                    step = 0.0;
                    if(t.Location == DentalUpperLowerKind.Upper)
                    {
                        step = Helper.RotateMinAbsValue;
                    }

                    if (t.Location == DentalUpperLowerKind.Lower)
                    {
                        step = -Helper.RotateMinAbsValue;
                    }

                    SelectedToothNDegreeAngleChange(step);
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Opposite of angulation Reduce: upper teeth get -RotateMinAbsValue and lower teeth
        /// +RotateMinAbsValue.
        /// </summary>
        private void AngulationMesialDistalAdd_Click1(object sender, RoutedEventArgs e)
        {
            ToothBase t;
            double step;
            switch (VM.DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.RotationCrownAngulation:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }


                    step = 0.0;
                    if(t.Location == DentalUpperLowerKind.Upper)
                    {
                        step = -Helper.RotateMinAbsValue;
                    }

                    if (t.Location == DentalUpperLowerKind.Lower)
                    {
                        step = Helper.RotateMinAbsValue;
                    }

                    SelectedToothNDegreeAngleChange(step);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// One button pair serves both crown tip and root torque, and each reaches its own
        /// manipulator through SelectedToothTranslationBuccalLingualChange. Crown tip uses upper
        /// left +, upper right -, lower left -, lower right +.
        /// </summary>
        private void InclinationBuccalLingualReduce_Click(object sender, RoutedEventArgs e)
        {
            ToothBase t;
            double step;
            switch (VM.DentureEditorVM.ToothManipulatingMode)
            {

                case ToothManipulatorType.RotationCrownTip:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }

                    step = 0.0;
                   if(t.Location == DentalUpperLowerKind.Upper)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = Helper.RotateMinAbsValue;
                        }
                        else
                        {
                            step = -Helper.RotateMinAbsValue;
                        }
                    }

                    if (t.Location == DentalUpperLowerKind.Lower)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = -Helper.RotateMinAbsValue;
                        }
                        else
                        {
                            step = Helper.RotateMinAbsValue;
                        }
                    }

                    SelectedToothTranslationBuccalLingualChange(step);
                    break;
                // Root torque flips every crown-tip sign, so for a given quadrant this button
                // turns tip and torque in opposite model directions.
                case ToothManipulatorType.RotationRootTorque:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }

                    step = 0.0;
                    if(t.Location == DentalUpperLowerKind.Upper)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = -Helper.RotateMinAbsValue;
                        }
                        else
                        {
                            step = Helper.RotateMinAbsValue;
                        }
                    }

                    if (t.Location == DentalUpperLowerKind.Lower)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = Helper.RotateMinAbsValue;
                        }
                        else
                        {
                            step = -Helper.RotateMinAbsValue;
                        }
                    }

                    SelectedToothTranslationBuccalLingualChange(step);
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Reverses the Reduce button for both modes. Crown tip is upper left -, upper right +,
        /// lower left +, lower right -; root torque is upper left +, upper right -, lower left -,
        /// lower right +.
        /// </summary>
        private void InclinationBuccalLingualAdd_Click(object sender, RoutedEventArgs e)
        {
            ToothBase t;
            double step;
            switch (VM.DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.RotationCrownTip:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }


                    step = 0.0;
                    if(t.Location == DentalUpperLowerKind.Upper)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = -Helper.RotateMinAbsValue;
                        }
                        else
                        {
                            step = Helper.RotateMinAbsValue;
                        }
                    }

                    if (t.Location == DentalUpperLowerKind.Lower)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = Helper.RotateMinAbsValue;
                        }
                        else
                        {
                            step = -Helper.RotateMinAbsValue;
                        }
                    }

                    SelectedToothTranslationBuccalLingualChange(step);
                    break;
                case ToothManipulatorType.RotationRootTorque:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }

                    step = 0.0;
                    
                    if(t.Location == DentalUpperLowerKind.Upper)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = Helper.RotateMinAbsValue;
                        }
                        else
                        {
                            step = -Helper.RotateMinAbsValue;
                        }
                    }

                    if (t.Location == DentalUpperLowerKind.Lower)
                    {
                        if (t.Side == DentalLeftRightKind.Left)
                        {
                            step = -Helper.RotateMinAbsValue;
                        }
                        else
                        {
                            step = Helper.RotateMinAbsValue;
                        }
                    }

                    SelectedToothTranslationBuccalLingualChange(step);
                    break;
                default:
                    break;
            }
            
        }
        #region "组件响应入口"
        /// <summary>
        /// Passes the offset unchanged to the current manipulator, which must be a
        /// TranslateManipulator; with any other type the as-cast gives null and the call throws
        /// NullReferenceException. The manipulator is read from manipulate, not chosen by mode
        /// here, so callers check ToothManipulatingMode first.
        /// </summary>
        private void SelectedToothPositionChange(double offset)
        {
            (VM.DentureEditorVM.manipulate as TranslateManipulator).ManipulatorPositionChange(offset);
        }
        // 简单地矫治某个牙齿的角度偏中移:绕Y轴旋转，改变旋转偏移角
        private void SelectedToothRotationTransveseChange(double angle)
        {
            // The step arrives in degrees and leaves in radians: 1 degree becomes about 0.01745.
            // If manipulate holds another type, m is null and the call throws.
            var m = (VM.DentureEditorVM.manipulate as RotateManipulator);
            angle = angle * Math.PI / 180;

            m.ManipulatorPositionChange(angle);
        }
        // 简单地矫治某个牙齿的轴倾斜度:绕X轴旋转，改变冠根倾角
        private void SelectedToothNDegreeAngleChange(double angle)
        {
            // Same degree-to-radian conversion as the rotation helper, for the angulation
            // manipulator; a different manipulator type makes angulateAxis null and the call
            // throws.
            var angulateAxis = (VM.DentureEditorVM.manipulate as AngulateManipulator);
            angle = angle * Math.PI / 180;

            angulateAxis.ManipulatorPositionChange(angle);
        }
        // 简单地矫治某个牙齿的近远中倾角: 绕Z轴旋转
        private void SelectedToothTranslationBuccalLingualChange(double angle)
        {
            // Converts once before choosing the manipulator. In any mode other than root torque or
            // crown tip, the converted angle is dropped and nothing moves.
            angle = angle * Math.PI / 180;

            switch(VM.DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.RotationRootTorque:
                    (VM.DentureEditorVM.manipulate as RootTorqueManipulator).ManipulatorPositionChange(angle);
                    break;
                case ToothManipulatorType.RotationCrownTip:
                    (VM.DentureEditorVM.manipulate as CrownTipManipulator).ManipulatorPositionChange(angle);
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Filters each typed chunk before it reaches the box; setting Handled to true discards it.
        /// The pattern accepts an optional sign, digits and at most one dot within the chunk, so
        /// "5" or "-" pass and "a" is blocked. A lone "." is let through whether or not the box
        /// already holds a dot, because the text already in the box is never matched.
        /// </summary>
        private void onlyNum_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // A new Regex is built on each keystroke. Its "*" quantifiers let an empty chunk match
            // as well.
            Regex re = new Regex("^[-+]?[0-9]*\\.?[0-9]*$");
            if (((TextBox)sender).Text.Contains("."))
            {
                e.Handled = !re.IsMatch(e.Text);
                return;
            }

            if (e.Text.Equals("."))
            {
                return;
            }
            e.Handled = !re.IsMatch(e.Text);
        }

        /// <summary>
        /// 按下回车键以后，检查数据是否合法，是否需要更新.
        /// </summary>
        private void ValueTextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Acts only on the Return key, with a non-empty box whose text parses; everything else
            // returns without change. The typed number is a target value, not a step: each case
            // subtracts the tooth's current value and sends only the difference, and skips the
            // call when the current value already equals the target exactly.
            TextBox tb = sender as TextBox;
            if(e.Key != System.Windows.Input.Key.Return)
            {
                return;
            }

            if(tb == null)
            {
                return;
            }

            if(string.IsNullOrEmpty(tb.Text))
            {
                return;
            }

            // The text is read in the current culture's number format. The regex filter only checks
            // each typed chunk, not the whole text, so text that is not a number (a lone sign,
            // several dots) is ignored like an empty box.
            double offset;
            if(!Double.TryParse(tb.Text, out offset))
            {
                return;
            }

            // Tag scales the typed number. A null Tag or "0" converts to 0 and is replaced by 1,
            // and a Tag of -1 turns a typed 2.5 into -2.5. A Tag text that is not an integer makes
            // Convert.ToInt32 throw, and nothing here catches it.
            int multiplier = Convert.ToInt32(tb.Tag);
            if(multiplier == 0)
            {
                multiplier = 1;
            }
            offset *= multiplier;

            ToothBase t = null;
            double step;

            // The mode is read once and used both for the switch and, in the tip/torque case, to
            // pick which angle to compare.
            ToothManipulatorType m = VM.DentureEditorVM.ToothManipulatingMode;

            switch(m)
            {
                case ToothManipulatorType.TranslationExtruOrIntru:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }
                    if(t.IntrusionExtrusion == offset)
                    {
                        break;
                    }

                    // Example: current IntrusionExtrusion 1.0 and target 1.5 send +0.5 to the
                    // translate manipulator, with no jaw or side sign.
                    SelectedToothPositionChange(offset - t.IntrusionExtrusion);
                    break;
                case ToothManipulatorType.TranslationBuccalOrLingual:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }
                    if(t.TranslationBuccalLingual == offset)
                    {
                        break;
                    }

                    // The change handler turns a manipulator step into a value change with the
                    // jaw and side sign, so the step carries the same sign here, as in the edit
                    // bar's typed box: upper right and lower left are negated.
                    step = offset - t.TranslationBuccalLingual;
                    // Example: an upper right tooth with current 1.0 and target 0.4 gives step
                    // -0.6, which is negated to +0.6 before it is sent.
                    if((t.Location == DentalUpperLowerKind.Upper && t.Side == DentalLeftRightKind.Right) || (t.Location == DentalUpperLowerKind.Lower && t.Side == DentalLeftRightKind.Left))
                    {
                        step = -step;
                    }
                    SelectedToothPositionChange(step);
                    break;
                case ToothManipulatorType.TranslationMesialOrDistal:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }
                    if(t.TranslationMesialDistal == offset)
                    {
                        break;
                    }

                    // Mesial/distal also sends the plain difference: current 0.2 and target -0.3
                    // send -0.5.
                    SelectedToothPositionChange(offset - t.TranslationMesialDistal);
                    break;
                case ToothManipulatorType.RotationTransverse:
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }
                    if(t.RotationMesialDistal == offset)
                    {
                        break;
                    }

                    // The stored angle and the typed target are both degrees. The delta goes to a
                    // helper that multiplies by PI/180, and takes the same jaw and side sign as
                    // buccal/lingual.
                    step = offset - t.RotationMesialDistal;
                    // Example: a lower left tooth with current 4 and target 6 gives step 2,
                    // negated to -2, which the helper turns into about -0.0349 rad.
                    if((t.Location == DentalUpperLowerKind.Upper && t.Side == DentalLeftRightKind.Right) || (t.Location == DentalUpperLowerKind.Lower && t.Side == DentalLeftRightKind.Left))
                    {
                        step = -step;
                    }
                    SelectedToothRotationTransveseChange(step);
                    break;
                case ToothManipulatorType.RotationCrownAngulation :
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }
                    // Example for the call below: current 3 and target 5 pass 3 - 5 = -2, which
                    // the helper turns into about -0.0349 rad.
                    if(t.AngulationMesialDistal == offset)
                    {
                        break;
                    }

                    // As in the rotation case, the helper converts this delta from degrees to
                    // radians before the manipulator sees it. The change handler negates every
                    // angulation step, so the delta is negated here.
                    SelectedToothNDegreeAngleChange(t.AngulationMesialDistal - offset);
                    break;
                case ToothManipulatorType.RotationCrownTip :
                case ToothManipulatorType.RotationRootTorque :
                    t = VM.DentureEditorVM.SelectedTooth;
                    if(t == null)
                    {
                        break;
                    }
                    // Tip is measured from the crown-tip angle and torque from the root-torque
                    // angle, the values each one sets.
                    double current = m == ToothManipulatorType.RotationCrownTip ? t.OverturnCrownTipAngle : t.OverturnRootTorqueAngle;
                    // Exact equality on doubles is the only skip; any other difference, however
                    // small, is sent.
                    if(current == offset)
                    {
                        break;
                    }

                    // Torque steps are negated for upper left and lower right, as its change
                    // handler does.
                    step = offset - current;
                    if(m == ToothManipulatorType.RotationRootTorque && ((t.Location == DentalUpperLowerKind.Upper && t.Side == DentalLeftRightKind.Left) || (t.Location == DentalUpperLowerKind.Lower && t.Side == DentalLeftRightKind.Right)))
                    {
                        step = -step;
                    }
                    // Both modes share this helper, which picks the root torque or crown tip
                    // manipulator from the same mode. Example for torque on an upper left tooth:
                    // current 2 and target 5 give step 3, negated to -3 and converted to about
                    // -0.0524 rad.
                    SelectedToothTranslationBuccalLingualChange(step);
                    break;
            }
        }


    }
    #endregion
}
