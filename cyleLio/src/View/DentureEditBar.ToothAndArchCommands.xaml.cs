/*
 * Handles the tooth-edit and arch-reshape commands of the denture edit bar, turning each press
 * into one signed step for the manipulator held in DentureEditorVM.manipulate, or into
 * AdjustArcWidth calls. Tooth handlers pick the step's sign from the selected tooth's jaw and
 * side, convert rotation steps from degrees to radians, cast manipulate to the matching
 * manipulator type and call ManipulatorPositionChange. Their CanExecute partners enable a tooth
 * command only when there is a view model and a selected tooth, while arch commands need only the
 * view model. Arch handlers show the wait tip, clear a click flag and undo before adjusting. A
 * numeric entry path writes a value into the shared IODataBuffer before invoking a method by
 * identity.
 */
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cyleLio.Manipulation;
using cymeTo.MethodAlgorithm;
using Helper = cyleLio.Common.Helper;
using CrownTipManipulator = cyleLio.Manipulation.CrownTipManipulator;
using RootTorqueManipulator = cyleLio.Manipulation.RootTorqueManipulator;

namespace cyleLio.View
{
    /// <summary>
    /// DentureEditBar.xaml 的交互逻辑
    /// </summary>
    public partial class DentureEditBar : UserControl
    {
        #region 平移
        /// <summary>
        /// Mirrors the step by jaw and side: upper-left moves by -TranslationMinValue, upper-right
        /// by +, lower-left by + and lower-right by -. A tooth whose Location is neither Upper nor
        /// Lower keeps the factor of 0, so the manipulator is called with a zero step. The value
        /// goes through in translation units with no degree conversion, unlike the rotation
        /// handlers.
        /// </summary>
        private void PositiveTranslatedEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (DentureEditorVM.SelectedTooth != null)
                {
                    // The as cast yields null when the active manipulator is not a
                    // TranslateManipulator; the call at the end then throws
                    // NullReferenceException, which the general catch reports through
                    // ExceptionHandle.
                    var translateManipulator = DentureEditorVM.manipulate as TranslateManipulator;
                    double direction_factor = 0;
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Upper)
                    {
                        // Side is only tested as Left versus anything else, so any side value
                        // other than Left takes the second branch of the conditional.
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (-Helper.TranslationMinValue) : Helper.TranslationMinValue;
                    }
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Lower)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? Helper.TranslationMinValue : (-Helper.TranslationMinValue);
                    }
                    translateManipulator.ManipulatorPositionChange(direction_factor);
                }
            }
            catch (System.Net.WebException webex)
            {
                // Each catch hides the wait tip first and then hands the error to the matching
                // Helper handler; WebException must come before Exception for the network-specific
                // handler to be reachable.
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception exc)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.ExceptionHandle(exc);
            }
        }
        /// <summary>
        /// WPF asks this on command requery; the Executed handler reads DentureEditorVM without a
        /// null check, so this gate is what keeps the command disabled with no view model or no
        /// selected tooth.
        /// </summary>
        private void PositiveTranslatedCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
        /// <summary>
        /// Unlike PositiveTranslatedEvent, applies +TranslationMinValue whatever the jaw or side,
        /// so for an upper-left tooth these two commands move it in opposite directions.
        /// </summary>
        private void PlainPositiveTranslatedEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (DentureEditorVM.SelectedTooth != null)
                {
                    var translateManipulator = DentureEditorVM.manipulate as TranslateManipulator;
                    translateManipulator.ManipulatorPositionChange(Helper.TranslationMinValue);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception exc)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.ExceptionHandle(exc);
            }
        }
        /// <summary>
        /// Steps by -TranslationMinValue with no jaw or side mirroring, so it is the exact reverse
        /// of PlainPositiveTranslatedEvent but not always of PositiveTranslatedEvent: for a
        /// lower-right tooth both give a negative step.
        /// </summary>
        private void NegativeTranslatedEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (DentureEditorVM.SelectedTooth != null)
                {
                    var translateManipulator = DentureEditorVM.manipulate as TranslateManipulator;
                    translateManipulator.ManipulatorPositionChange(-Helper.TranslationMinValue);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception exc)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.ExceptionHandle(exc);
            }
        }
        /// <summary>
        /// Same gate as the other tooth commands: a view model and a selected tooth.
        /// </summary>
        private void NegativeTranslatedCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
        #endregion
        #region 自转
        /// <summary>
        /// Sign table: upper-left +RotateMinAbsValue, upper-right -, lower-left -, lower-right +.
        /// NegativeRotatedEvent negates each entry, so the two commands step in opposite directions
        /// for every jaw and side.
        /// </summary>
        private void PositiveRotatedEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (DentureEditorVM.SelectedTooth != null)
                {
                    double direction_factor = 0;
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Upper)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (Helper.RotateMinAbsValue) : (-Helper.RotateMinAbsValue);
                    }
                    else if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Lower)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (-Helper.RotateMinAbsValue) : (Helper.RotateMinAbsValue);
                    }
                    // A manipulator that is not a RotateManipulator makes this null, and the call
                    // below then throws into the general catch.
                    var roataeManipulator = DentureEditorVM.manipulate as RotateManipulator;
                    // RotateMinAbsValue is used as degrees and converted to radians here; a step
                    // of 1 becomes 1 × π / 180 ≈ 0.01745. A factor left at 0 by an unmatched
                    // Location stays 0.
                    direction_factor = direction_factor * Math.PI / 180;
                    roataeManipulator.ManipulatorPositionChange(direction_factor);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception exc)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.ExceptionHandle(exc);
            }
        }
        private void PositiveRotatedCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
        /// <summary>
        /// Each jaw and side case takes the negation of PositiveRotatedEvent's sign: upper-left -,
        /// upper-right +, lower-left +, lower-right -.
        /// </summary>
        private void NegativeRotatedEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (DentureEditorVM.SelectedTooth != null)
                {
                    double direction_factor = 0;
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Upper)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (-Helper.RotateMinAbsValue) : (Helper.RotateMinAbsValue);
                    }
                    else if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Lower)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (Helper.RotateMinAbsValue) : (-Helper.RotateMinAbsValue);
                    }
                    var roataeManipulator = DentureEditorVM.manipulate as RotateManipulator;
                    direction_factor = direction_factor * Math.PI / 180;
                    roataeManipulator.ManipulatorPositionChange(direction_factor);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception exc)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.ExceptionHandle(exc);
            }
        }
        /// <summary>
        /// Same tooth-selection gate as the positive rotate command.
        /// </summary>
        private void NegativeRotatedCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
        #endregion
        #region 转冠
        /// <summary>
        /// Sign depends on jaw only, not on side: upper +RotateMinAbsValue, lower -. Left and right
        /// teeth in the same jaw therefore get the same signed angle.
        /// </summary>
        private void PositiveAngulateEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (DentureEditorVM.SelectedTooth != null)
                {
                    double direction_factor = 0;
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Upper)
                    {
                        direction_factor = Helper.RotateMinAbsValue;
                    }
                    else if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Lower)
                    {
                        direction_factor = (-Helper.RotateMinAbsValue);
                    }
                    // Null when the active manipulator is not an AngulateManipulator; the call
                    // below then throws into the general catch.
                    var angulateManipulator = DentureEditorVM.manipulate as AngulateManipulator;
                    // Degrees to radians, as in the rotate handlers; a tooth with neither Upper
                    // nor Lower Location passes 0.
                    direction_factor = direction_factor * Math.PI / 180;
                    angulateManipulator.ManipulatorPositionChange(direction_factor);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception exc)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.ExceptionHandle(exc);
            }
        }
        private void PositiveAngulateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
        /// <summary>
        /// Opposite of PositiveAngulateEvent: upper -RotateMinAbsValue, lower +, again ignoring
        /// side.
        /// </summary>
        private void NegativeAngulateEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (DentureEditorVM.SelectedTooth != null)
                {
                    double direction_factor = 0;
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Upper)
                    {
                        direction_factor = (-Helper.RotateMinAbsValue);
                    }
                    else if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Lower)
                    {
                        direction_factor = Helper.RotateMinAbsValue;
                    }
                    var angulateManipulator = DentureEditorVM.manipulate as AngulateManipulator;
                    direction_factor = direction_factor * Math.PI / 180;
                    angulateManipulator.ManipulatorPositionChange(direction_factor);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception exc)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.ExceptionHandle(exc);
            }
        }
        private void NegativeAngulateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
        #endregion
        #region 转根
        /// <summary>
        /// Sign table: upper-left -, upper-right +, lower-left +, lower-right -, the reverse of the
        /// rotate handler's table. Two separate ifs stand where the rotate handlers use else-if;
        /// since Location holds one value, at most one of them assigns.
        /// </summary>
        private void PositiveCrownTipEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (DentureEditorVM.SelectedTooth != null)
                {
                    // The cast comes before the sign is worked out, but a manipulator of another
                    // type only fails at the ManipulatorPositionChange call, still inside the try.
                    var crowntipManipulator = DentureEditorVM.manipulate as CrownTipManipulator;
                    double direction_factor = 0;
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Upper)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (-Helper.RotateMinAbsValue) : Helper.RotateMinAbsValue;
                    }
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Lower)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (Helper.RotateMinAbsValue) : (-Helper.RotateMinAbsValue);
                    }
                    // Converts the degree step to radians before handing it to the crown-tip
                    // manipulator.
                    direction_factor = direction_factor * Math.PI / 180;
                    crowntipManipulator.ManipulatorPositionChange(direction_factor);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception exc)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.ExceptionHandle(exc);
            }
        }
        private void PositiveCrownTipCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
        /// <summary>
        /// Negation of PositiveCrownTipEvent for each case: upper-left +, upper-right -, lower-left
        /// -, lower-right +.
        /// </summary>
        private void NegativeCrownTipEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (DentureEditorVM.SelectedTooth != null)
                {
                    var crowntipManipulator = DentureEditorVM.manipulate as CrownTipManipulator;
                    double direction_factor = 0;
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Upper)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (Helper.RotateMinAbsValue) : (-Helper.RotateMinAbsValue);
                    }
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Lower)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (-Helper.RotateMinAbsValue) : (Helper.RotateMinAbsValue);
                    }
                    direction_factor = direction_factor * Math.PI / 180;
                    crowntipManipulator.ManipulatorPositionChange(direction_factor);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception exc)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.ExceptionHandle(exc);
            }
        }
        private void NegativeCrownTipCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
        #endregion
        #region 转扭
        /// <summary>
        /// Same sign table as PositiveRotatedEvent (upper-left +, upper-right -, lower-left -,
        /// lower-right +); only the manipulator type cast differs.
        /// </summary>
        private void PositiveRootTorqueEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (DentureEditorVM.SelectedTooth != null)
                {
                    var roottorqueManipulator = DentureEditorVM.manipulate as RootTorqueManipulator;
                    double direction_factor = 0;
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Upper)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (Helper.RotateMinAbsValue) : (-Helper.RotateMinAbsValue);
                    }
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Lower)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (-Helper.RotateMinAbsValue) : (Helper.RotateMinAbsValue);
                    }
                    // Degrees to radians, as in the other rotation-style handlers.
                    direction_factor = direction_factor * Math.PI / 180;
                    roottorqueManipulator.ManipulatorPositionChange(direction_factor);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception exc)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.ExceptionHandle(exc);
            }
        }
        private void PositiveRootTorqueCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
        /// <summary>
        /// Negation of PositiveRootTorqueEvent for each case: upper-left -, upper-right +,
        /// lower-left +, lower-right -.
        /// </summary>
        private void NegativeRootTorqueEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (DentureEditorVM.SelectedTooth != null)
                {
                    var roottorqueManipulator = DentureEditorVM.manipulate as RootTorqueManipulator;
                    double direction_factor = 0;
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Upper)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (-Helper.RotateMinAbsValue) : (Helper.RotateMinAbsValue);
                    }
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Lower)
                    {
                        direction_factor = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (Helper.RotateMinAbsValue) : (-Helper.RotateMinAbsValue);
                    }
                    direction_factor = direction_factor * Math.PI / 180;
                    roottorqueManipulator.ManipulatorPositionChange(direction_factor);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception exc)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.ExceptionHandle(exc);
            }
        }
        private void NegativeRootTorqueCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
        #endregion
        #region 牙弓一键整形
        /// <summary>
        /// Reshapes the arch for the jaw or jaws chosen by the radio buttons. The last argument of
        /// AdjustArcWidth selects the jaw: true for upper, false for lower. The first argument is
        /// true (expand) and the second false (width) here.
        /// </summary>
        private void ArchExpandWidthEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The wait tip is shown before the undo and the adjustment; either catch block
                // hides it again before the error is handled.
                Helper.ShowWaitTip(Visibility.Visible);
                // This handler resets the height-expand flag, while ArchExpandHeightEvent resets
                // the width-expand flag.
                ArchExpandHeightIsOnceClick = false;
                // Runs before any AdjustArcWidth call and whichever radio button is checked, so
                // even when no mode is checked the undo still happens.
                DentureEditorVM.UndoArchOperation();
                // The upper test and the lower/both chain are separate statements: with Upper
                // checked the first call runs and the chain is still evaluated afterwards; with
                // Both checked only the chain's second branch runs.
                if (rbtnArchModeUpper.IsChecked == true)
                {
                    DentureEditorVM.AdjustArcWidth(true, false, true);
                }
                if (rbtnArchModeLower.IsChecked == true)
                {
                    DentureEditorVM.AdjustArcWidth(true, false, false);
                }
                else if (rbtnArchModeBoth.IsChecked == true)
                {
                    // For Both, the upper jaw is adjusted before the lower one.
                    DentureEditorVM.AdjustArcWidth(true, false, true);
                    DentureEditorVM.AdjustArcWidth(true, false, false);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (Exception webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                // Unlike the tooth handlers, this catch logs the stack trace and message through
                // Helper.Log and throws the exception again instead of calling ExceptionHandle, so
                // the error propagates out of the command handler.
                Helper.Log(webex.StackTrace, webex.Message);
                throw webex;
            }
        }
        /// <summary>
        /// Arch commands need only a view model, not a selected tooth, because they act on whole
        /// jaws.
        /// </summary>
        private void ArchExpandWidthCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null;
        }
        /// <summary>
        /// Same flow as ArchExpandWidthEvent, with false as the first argument and true as the
        /// second argument to AdjustArcWidth.
        /// </summary>
        private void ArchContractHeightEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Helper.ShowWaitTip(Visibility.Visible);
                // Resets ArchContractHeightIsOnceClick before the undo, as each arch handler
                // resets one such flag.
                ArchContractHeightIsOnceClick = false;
                DentureEditorVM.UndoArchOperation();
                if (rbtnArchModeUpper.IsChecked == true)
                {
                    // Arguments (false, true, jaw), with the same jaw dispatch as
                    // ArchExpandWidthEvent.
                    DentureEditorVM.AdjustArcWidth(false, true, true);
                }
                if (rbtnArchModeLower.IsChecked == true)
                {
                    DentureEditorVM.AdjustArcWidth(false, true, false);
                }
                else if (rbtnArchModeBoth.IsChecked == true)
                {
                    DentureEditorVM.AdjustArcWidth(false, true, true);
                    DentureEditorVM.AdjustArcWidth(false, true, false);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (Exception webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                // As in ArchExpandWidthEvent, the error is logged and thrown again rather than
                // passed to ExceptionHandle.
                Helper.Log(webex.StackTrace, webex.Message);
                throw webex;
            }
        }
        /// <summary>
        /// Same view-model-only gate as the other arch commands.
        /// </summary>
        private void ArchContractHeightCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null;
        }
        /// <summary>
        /// Passes true for both the first and second arguments (expand the depth), for every jaw
        /// mode. Errors are handled without rethrowing.
        /// </summary>
        private void ArchExpandHeightEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Helper.ShowWaitTip(Visibility.Visible);
                // Resets ArchExpandWidthIsOnceClick, the flag named for the width-expand command,
                // not ArchExpandHeightIsOnceClick.
                ArchExpandWidthIsOnceClick = false;
                DentureEditorVM.UndoArchOperation();
                if (rbtnArchModeUpper.IsChecked == true)
                {
                    DentureEditorVM.AdjustArcWidth(true, true, true);
                }
                if (rbtnArchModeLower.IsChecked == true)
                {
                    DentureEditorVM.AdjustArcWidth(true, true, false);
                }
                else if (rbtnArchModeBoth.IsChecked == true)
                {
                    DentureEditorVM.AdjustArcWidth(true, true, true);
                    DentureEditorVM.AdjustArcWidth(true, true, false);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                // Here a general error goes to ExceptionHandle and is not thrown again.
                Helper.ExceptionHandle(webex);
            }
        }
        private void ArchExpandHeightCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null;
        }
        /// <summary>
        /// Passes false for both the first and second arguments. Across the four arch handlers each
        /// combination appears once: (true, false) expand width, (false, true) contract height,
        /// (true, true) expand height, (false, false) contract width.
        /// </summary>
        private void ArchContractWidthEvent(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Helper.ShowWaitTip(Visibility.Visible);
                // Resets ArchContractWidthIsOnceClick before undoing and adjusting.
                ArchContractWidthIsOnceClick = false;
                DentureEditorVM.UndoArchOperation();
                if (rbtnArchModeUpper.IsChecked == true)
                {
                    DentureEditorVM.AdjustArcWidth(false, false, true);
                }
                if (rbtnArchModeLower.IsChecked == true)
                {
                    DentureEditorVM.AdjustArcWidth(false, false, false);
                }
                else if (rbtnArchModeBoth.IsChecked == true)
                {
                    DentureEditorVM.AdjustArcWidth(false, false, true);
                    DentureEditorVM.AdjustArcWidth(false, false, false);
                }
            }
            catch (System.Net.WebException webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                Helper.WebExceptionHandle(webex);
            }
            catch (System.Exception webex)
            {
                Helper.ShowWaitTip(Visibility.Hidden);
                // As in ArchExpandHeightEvent, general errors are reported without being thrown
                // again.
                Helper.ExceptionHandle(webex);
            }
        }
        private void ArchContractWidthCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DentureEditorVM != null;
        }
        #endregion

        /// <summary>
        /// Order matters: the value is written to the shared input buffer before the identity
        /// method is invoked, so the invoked method sees this value as the only entry in
        /// InputDoubleList. AfterNumericUpDownValueChanged runs last. With no try/catch here, an
        /// exception from the invoke skips that final step and propagates to the caller.
        /// </summary>
        private void NumericUpDownValueChanged(string identity, double value)
        {
            SetInputValue(value);
            InvokeIdentityMethod(identity);
            AfterNumericUpDownValueChanged();
        }

        private void SetInputValue(double value)
        {
            // Clear followed by Add leaves exactly one element, so a value from an earlier change
            // never remains in this singleton list shared with other callers.
            IODataBuffer.Instance.InputDoubleList.Clear();
            IODataBuffer.Instance.InputDoubleList.Add(value);
        }

        private void InvokeIdentityMethod(string identity)
        {
            // The identity string selects what MethodInvoker.Instance invokes; the second argument
            // is passed through unchanged.
            MethodInvoker.Instance.InvokeMethod(identity, 1);
        }
    }
}
