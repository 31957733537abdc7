/*
 * A WPF tool bar that switches a denture editor between tooth, attachment, IPR and arch editing,
 * and steps the selected tooth through keyboard commands. Each mode is a bool dependency property
 * whose change callback sets DentureEditorVM.EditingCategory on true, and on false ends tooth
 * manipulation, buries the attachment manipulator or takes down the arch contour manipulators.
 * Showing the bar hooks mouse handlers and attachment control points on the view model's active
 * viewport layout, and hiding it removes them. The command handlers nudge the selected tooth
 * through the view model's TranslateManipulator. Almost every path reads DentureEditorVM, so it
 * must be set before a mode flag changes or the bar becomes visible, or the change has no effect.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Manipulation;
using cyleLio.Manipulation.Arch;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using cyleLio.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using static cyleLio.Common.Helper;
using Arch = cymeTo.Algorithm3D.Model.Arch;
using ArchControlPointManipulator = cyleLio.Manipulation.Arch.ArchControlPointManipulator;


namespace cyleLio.View
{
    /// <summary>
    /// DentureEditBar.xaml 的交互逻辑
    /// </summary>
    public partial class DentureEditBar : UserControl
    {

        #region DenpendencyProperty

        #region 牙齿

        /// <summary>
        /// The view model that every callback and command reads; the mode callbacks return or do
        /// nothing while it is null.
        /// </summary>
        public static readonly DependencyProperty DentureEditorVMProperty = DependencyProperty.Register(nameof(DentureEditorVM), typeof(DentureEditorViewModel), typeof(DentureEditBar));

        public DentureEditorViewModel DentureEditorVM
        {
            get { return (DentureEditorViewModel)GetValue(DentureEditorVMProperty); }
            set { SetValue(DentureEditorVMProperty, value); }
        }

        /// <summary>
        /// A change callback runs only when the value changes, so with the default false, setting
        /// it to false again does nothing; only a real true/false flip switches tooth mode.
        /// </summary>
        public static readonly DependencyProperty IsToothAnimationProperty = DependencyProperty.Register("IsToothAnimation", typeof(bool), typeof(DentureEditBar),
            new PropertyMetadata(new PropertyChangedCallback(OnToothClickCallBack)));

        public bool IsToothAnimation
        {
            get { return (bool)GetValue(IsToothAnimationProperty); }
            set { SetValue(IsToothAnimationProperty, value); }
        }

        #endregion

        #region 附件

        /// <summary>
        /// Turning this on selects attachment editing in the view model; turning it off buries the
        /// current manipulator.
        /// </summary>
        public static readonly DependencyProperty IsAttachAnimationProperty = DependencyProperty.Register("IsAttachAnimation", typeof(bool), typeof(DentureEditBar),
            new PropertyMetadata(new PropertyChangedCallback(OnAttachClickCallBack)));

        public bool IsAttachAnimation
        {
            get { return (bool)GetValue(IsAttachAnimationProperty); }
            set { SetValue(IsAttachAnimationProperty, value); }
        }

        #endregion

        #region IPR

        /// <summary>
        /// Only turning this on has an effect (IPR editing category); turning it off runs no code
        /// here.
        /// </summary>
        public static readonly DependencyProperty IsIPRAnimationProperty = DependencyProperty.Register("IsIPRAnimation", typeof(bool), typeof(DentureEditBar),
            new PropertyMetadata(new PropertyChangedCallback(OnIPRClickCallBack)));

        public bool IsIPRAnimation
        {
            get { return (bool)GetValue(IsIPRAnimationProperty); }
            set { SetValue(IsIPRAnimationProperty, value); }
        }

        #endregion

        #region Arch

        /// <summary>
        /// Turning this on enters arch editing and draws the contour of whichever jaw is selected;
        /// turning it off takes down the upper contour manipulator and lowers into the gingival
        /// line.
        /// </summary>
        public static readonly DependencyProperty IsArchAnimationProperty = DependencyProperty.Register("IsArchAnimation", typeof(bool), typeof(DentureEditBar),
            new PropertyMetadata(new PropertyChangedCallback(OnArchClickCallBack)));

        public bool IsArchAnimation
        {
            get { return (bool)GetValue(IsArchAnimationProperty); }
            set { SetValue(IsArchAnimationProperty, value); }
        }

        #endregion

        /// <summary>
        /// These four flags have no change callback, so setting them runs no code here; they are
        /// read only through IsOnceClick.
        /// </summary>
        public static readonly DependencyProperty ArchExpandWidthIsOnceClickProperty = DependencyProperty.Register("ArchExpandWidthIsOnceClick", typeof(bool), typeof(DentureEditBar));
        public static readonly DependencyProperty ArchExpandHeightIsOnceClickProperty = DependencyProperty.Register("ArchExpandHeightIsOnceClick", typeof(bool), typeof(DentureEditBar));
        public static readonly DependencyProperty ArchContractWidthIsOnceClickProperty = DependencyProperty.Register("ArchContractWidthIsOnceClick", typeof(bool), typeof(DentureEditBar));
        public static readonly DependencyProperty ArchContractHeightIsOnceClickProperty = DependencyProperty.Register("ArchContractHeightIsOnceClick", typeof(bool), typeof(DentureEditBar));
        public bool ArchExpandWidthIsOnceClick
        {
            get { return (bool)GetValue(ArchExpandWidthIsOnceClickProperty); }
            set { SetValue(ArchExpandWidthIsOnceClickProperty, value); }
        }

        public bool ArchExpandHeightIsOnceClick
        {
            get { return (bool)GetValue(ArchExpandHeightIsOnceClickProperty); }
            set { SetValue(ArchExpandHeightIsOnceClickProperty, value); }
        }

        public bool ArchContractWidthIsOnceClick
        {
            get { return (bool)GetValue(ArchContractWidthIsOnceClickProperty); }
            set { SetValue(ArchContractWidthIsOnceClickProperty, value); }
        }

        public bool ArchContractHeightIsOnceClick
        {
            get { return (bool)GetValue(ArchContractHeightIsOnceClickProperty); }
            set { SetValue(ArchContractHeightIsOnceClickProperty, value); }
        }

        /// <summary>
        /// True only when all four once-click flags are true; with their default false it stays
        /// false until every one is set. The getter reads the four flags directly rather than
        /// IsOnceClickProperty.
        /// </summary>
        public bool IsOnceClick
        {
            get { return ArchExpandWidthIsOnceClick && ArchExpandHeightIsOnceClick && ArchContractWidthIsOnceClick && ArchContractHeightIsOnceClick; }
        }

        public static readonly DependencyProperty IsOnceClickProperty = DependencyProperty.Register("IsOnceClick", typeof(bool), typeof(DentureEditBar));

        /// <summary>
        /// IsUpperArch and IsLowerArch each pass their new value straight to the matching contour
        /// draw method, so turning one off also reaches that method with false.
        /// </summary>
        public static readonly DependencyProperty IsUpperArchProperty = DependencyProperty.Register("IsUpperArch", typeof(bool), typeof(DentureEditBar),
            new PropertyMetadata(new PropertyChangedCallback(IsUpperArchCallBack)));

        public static readonly DependencyProperty IsLowerArchProperty = DependencyProperty.Register("IsLowerArch", typeof(bool), typeof(DentureEditBar),
            new PropertyMetadata(new PropertyChangedCallback(IsLowerArchCallBack)));

        public bool IsUpperArch
        {
            get { return (bool)GetValue(IsUpperArchProperty); }
            set { SetValue(IsUpperArchProperty, value); }
        }

        public bool IsLowerArch
        {
            get { return (bool)GetValue(IsLowerArchProperty); }
            set { SetValue(IsLowerArchProperty, value); }
        }

        #endregion

        #region private

        #region 附件编辑

        private List<Point3D> _attachWorkPlaneMeshVertices;
        private List<Point3D> _attachWorkPlanePointList;
        private Curve _firstContourCurve;
        private Curve _secondContourCurve;
        /// <summary>
        /// Matches a whole string that is an optionally negative integer or decimal with digits on
        /// both sides of the point: "-3" and "2.5" match, while "2.", ".5" and "+1" do not.
        /// </summary>
        private Regex _negDecimalRegex;

        #endregion

        #endregion

        #region Control Point优化

        Plane cutMesh;
        List<ArchControlPointManipulator> CPMList;
        ArchControlPointManipulator activateCPM;
        bool isDefault = false;

        #endregion

        #region 附件of物体

        /// <summary>
        /// 当前选中的附件 
        /// </summary>

        private AttachmentBaseBlockRef curAttachmentBlockRef;

        /// <summary>
        /// 当前导航的类型
        /// </summary>
        private NavigationMode _currentNavigationMode;

        private AttachmentObj _curAttach_Obj;
        private ToothBlockReference _cur_tooth;

        #endregion

        public DentureEditBar()
        {
            // The regex is built before InitializeComponent, so it already exists when
            // XAML-created handlers first run.
            _negDecimalRegex = new Regex(
                "(^-?\\d+$)|(^-?\\d+(\\.\\d+)?$)");
            InitializeComponent();
            // All viewport wiring is driven by visibility changes, not by loading, so a bar that
            // is never shown never hooks the viewport.
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(DentureEditBar_IsVisibleChanged);
        }

        private void DentureEditBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the new IsVisible value; the same branch both adds and removes handlers,
            // keeping the subscriptions paired with visibility.
            bool isVisible = (bool)e.NewValue;
            if (isVisible)
            {
                if (DentureEditorVM != null)
                {
                    // While the bar is shown, the viewport's mouse handlers pick, drag and open
                    // the menu of attachments and hook the arch control points; hiding the bar
                    // detaches them again.
                    DentureEditorVM.ActiveViewportLayout.MouseDown += new MouseButtonEventHandler(AttachmentsCuttingPlaneHightLight_MouseDown);
                    DentureEditorVM.ActiveViewportLayout.MouseUp += new MouseButtonEventHandler(TeethCopyLayout_MouseUp);
                    DentureEditorVM.ActiveViewportLayout.MouseMove += new MouseEventHandler(ActiveViewportLayout_MouseMove);
                    DentureEditorVM.ActiveViewportLayout.MouseMove += new MouseEventHandler(ActiveViewportLayout_MouseMoveAttachment);

                    IEnumerable<AttachmentBaseBlockRef> attachments = DentureEditorVM.GetExistedAttachments(DentureEditorVM.ActiveViewportLayout);
                    // Each attachment already in the viewport gets its control point attached, so
                    // the attachments can be dragged while the bar is visible.
                    attachments.ToList().ForEach(item => item.AttachControlPoint());
                }

            }
            else
            {
                if (DentureEditorVM != null)
                {
                    // Removal works with a fresh delegate because delegates compare by target and
                    // method; removing a handler that was never added, for example when the view
                    // model was set only after showing, is a no-op.
                    DentureEditorVM.ActiveViewportLayout.MouseDown -= new MouseButtonEventHandler(AttachmentsCuttingPlaneHightLight_MouseDown);
                    DentureEditorVM.ActiveViewportLayout.MouseUp -= new MouseButtonEventHandler(TeethCopyLayout_MouseUp);
                    DentureEditorVM.ActiveViewportLayout.MouseMove -= new MouseEventHandler(ActiveViewportLayout_MouseMove);
                    DentureEditorVM.ActiveViewportLayout.MouseMove -= new MouseEventHandler(ActiveViewportLayout_MouseMoveAttachment);

                    IEnumerable<AttachmentBaseBlockRef> attachments = DentureEditorVM.GetExistedAttachments(DentureEditorVM.ActiveViewportLayout);
                    attachments.ToList().ForEach(item => item.RemoveControlPoint());
                }


            }
            // Runs even when DentureEditorVM is null, so the visible-state update never depends on
            // the viewport hooks.
            UpdateVisibleState(isVisible);
        }

        private static void OnEmptyCallBack(object d, DependencyPropertyChangedEventArgs e)
        {
            // Only casts the sender to DentureEditBar and discards the result; it changes no
            // state, but throws if the sender is another type.
            _ = (DentureEditBar)d;
        }

        private static void OnToothClickCallBack(object d, DependencyPropertyChangedEventArgs e)
        {


            // The owning control arrives as a DependencyObject and is cast back, since the
            // callback is static and shared by all instances.
            DentureEditBar _this = (DentureEditBar)d;
            try
            {
                if (_this.DentureEditorVM == null)
                {
                    return;
                }
                // True means the tooth mode was just turned on; false ends the tooth manipulation
                // in progress.
                bool toothModeOn = (bool)e.NewValue;
                if (toothModeOn)
                {

                    _this.DentureEditorVM.EditingCategory = EditingCategory.Tooth;

                }
                else
                {

                    _this.DentureEditorVM.EndManipulatingTooth();

                }
            }
            catch (WebException webException)
            {
                // WebException is caught before the general Exception clause, because the language
                // requires a more derived exception type to come first.
                WebExceptionHandle(webException);
            }
            catch (Exception exception)
            {
                ExceptionHandle(exception);
            }
        }

        private static void OnAttachClickCallBack(object d, DependencyPropertyChangedEventArgs e)
        {
            DentureEditBar _this = (DentureEditBar)d;
            try
            {
                if (_this.DentureEditorVM != null)
                {
                    bool attachModeOn = (bool)e.NewValue;
                    // Entering attachment mode sets the category first and then IsAttachmentOn;
                    // here NewValue is always true, so IsAttachmentOn is set to true.
                    if (true == attachModeOn)
                    {

                        _this.DentureEditorVM.EditingCategory = EditingCategory.AttachAndCuts;

                        _this.DentureEditorVM.IsAttachmentOn = (bool)e.NewValue;
                    }
                    else
                    {
                        // On leaving attachment mode only the manipulator is buried;
                        // IsAttachmentOn is not reset in this callback.
                        _this.DentureEditorVM.BuryManipulator();
                    }
                }
            }
            catch (Exception exp)
            {
                // The message and stack trace are logged, then the exception is rethrown so it
                // reaches the code that set the property.
                Log(exp.Message, exp.StackTrace);
                throw exp;
            }

        }


        private static void OnIPRClickCallBack(object d, DependencyPropertyChangedEventArgs e)
        {
            DentureEditBar _this = (DentureEditBar)d;
            try
            {
                if (_this.DentureEditorVM != null)
                {

                    bool iprModeOn = (bool)e.NewValue;
                    if (iprModeOn)
                    {

                        _this.DentureEditorVM.EditingCategory = EditingCategory.IPR;

                    }
                }
            }
            catch (Exception exp)
            {
                Log(exp.Message, exp.StackTrace);
                throw exp;
            }
        }

        private static void OnArchClickCallBack(object d, DependencyPropertyChangedEventArgs e)
        {
            DentureEditBar _this = (DentureEditBar)d;
            try
            {
                if (_this.DentureEditorVM != null)
                {

                    bool archModeOn = (bool)e.NewValue;
                    if (archModeOn)
                    {
                        _this.DentureEditorVM.EditingCategory = EditingCategory.Arch;
                        // Upper takes priority over lower. If neither jaw is selected, setting
                        // IsUpperArch to true changes it from false, which fires
                        // IsUpperArchCallBack and draws the upper contour, so upper is the default
                        // jaw.
                        if (_this.IsUpperArch)
                        {

                            _this.UpperContourDrawManipulator(_this.IsUpperArch);

                        }
                        else if (_this.IsLowerArch)
                        {

                            _this.LowerContourDrawManipulator(_this.IsLowerArch);

                        }
                        else
                        {

                            _this.IsUpperArch = true;

                        }
                    }
                    else
                    {

                        // Leaving arch mode clears the upper contour manipulator and calls
                        // LowerIntoGingivalLine, whichever jaw was selected.
                        _this.UpperContourBuryManipulator(null);
                        _this.LowerIntoGingivalLine();

                    }
                }


            }
            catch (Exception exp)
            {
                Log(exp.Message, exp.StackTrace);
                throw exp;
            }
        }

        private static void IsUpperArchCallBack(object d, DependencyPropertyChangedEventArgs e)
        {
            DentureEditBar _this = d as DentureEditBar;
            // Uses the new value as is, so the contour drawing is called for both turning on and
            // turning off.
            _this.UpperContourDrawManipulator((bool)e.NewValue);
        }

        private static void IsLowerArchCallBack(object d, DependencyPropertyChangedEventArgs e)
        {
            DentureEditBar _this = d as DentureEditBar;
            _this.LowerContourDrawManipulator((bool)e.NewValue);
        }

        private void DecreaseKey(object sender, CanExecuteRoutedEventArgs e)
        {
            // The decrease command is enabled only while a view model exists and it has a selected
            // tooth.
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
        private void DecreaseKey_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The tooth is moved by -TranslationMinValue through the current manipulator. If
                // that manipulator is not a TranslateManipulator, the cast gives null and the
                // resulting exception goes to ExceptionHandle.
                if (DentureEditorVM.SelectedTooth != null)
                {

                    ((DentureEditorVM.manipulate as TranslateManipulator)).ManipulatorPositionChange(-TranslationMinValue);


                }
            }
            catch (WebException webException)
            {
                WebExceptionHandle(webException);
            }
            catch (Exception exception)
            {
                ExceptionHandle(exception);
            }
        }



        private void IncreaseKey_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same enabling rule as the decrease command.
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }

        /// <summary>
        /// 幅度增加
        /// </summary>
        private void IncreaseKey_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Mirror of the decrease command with a positive step of TranslationMinValue; the
                // same null-cast failure goes to ExceptionHandle.
                if (DentureEditorVM.SelectedTooth != null)
                {
                    ((DentureEditorVM.manipulate as TranslateManipulator)).ManipulatorPositionChange(TranslationMinValue);
                }
            }
            catch (WebException webException)
            {
                WebExceptionHandle(webException);
            }
            catch (Exception exception)
            {
                ExceptionHandle(exception);
            }
        }




        private void SideKey_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The side command also needs a view model with a selected tooth.
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
        private void SideKey_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {

                if (DentureEditorVM.SelectedTooth != null)
                {

                    // The manipulator is read once before the direction is chosen; a null cast
                    // result only fails at the call below.
                    TranslateManipulator translateManipulator = DentureEditorVM.manipulate as TranslateManipulator;
                    double stepDistance = 0;
                    // Picks the step direction from the tooth's jaw and side. Upper left and lower
                    // right move by +TranslationMinValue, upper right and lower left by
                    // -TranslationMinValue. If the location is neither Upper nor Lower, stepDistance stays
                    // 0 and the manipulator is still called with a zero step.
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Upper)
                    {
                        stepDistance = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? TranslationMinValue : (-TranslationMinValue);
                    }
                    if (DentureEditorVM.SelectedTooth.Location == DentalUpperLowerKind.Lower)
                    {
                        stepDistance = (DentureEditorVM.SelectedTooth.Side == DentalLeftRightKind.Left) ? (-TranslationMinValue) : TranslationMinValue;
                    }
                    // The signed step is applied once per command, so each key press moves the
                    // tooth by at most one TranslationMinValue.
                    translateManipulator.ManipulatorPositionChange(stepDistance);
                }
            }
            catch (WebException webException)
            {
                WebExceptionHandle(webException);
            }
            catch (Exception exception)
            {
                ExceptionHandle(exception);
            }
        }

        private void ToothSelected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enables the tooth-selected command under the same rule as the step commands: a view
            // model with a selected tooth.
            e.CanExecute = DentureEditorVM != null && DentureEditorVM.SelectedTooth != null;
        }
    }
}
