using System;
using System.Windows;
using System.Windows.Input;
using devDept.Eyeshot;
using ToothManipulatorType = cyleLio.Common.ToothManipulatorType;
using ArchControlPointManipulator = cyleLio.Manipulation.Arch.ArchControlPointManipulator;

namespace cyleLio.View
{
    /// <summary>
    /// DentureEditBar: the members the other pieces call that were missing.
    /// </summary>
    public partial class DentureEditBar
    {
        /// <summary>
        /// True while an attachment is being dragged from the bar (DragDropHandle).
        /// </summary>
        private bool _isDragging;

        /// <summary>
        /// Takes an arch control point off the viewport when the arch is cleared (ClearAll).
        /// </summary>
        private Action<ArchControlPointManipulator> _deleteWhenPositionChanged = manipulator => manipulator.Bury();

        /// <summary>
        /// Hiding the bar switches every editing category off, which ends the tooth manipulation,
        /// buries the attachment manipulator and clears the arch contours.
        /// </summary>
        private void UpdateVisibleState(bool visible)
        {
            if (visible)
                return;
            IsToothAnimation = false;
            IsAttachAnimation = false;
            IsIPRAnimation = false;
            IsArchAnimation = false;
        }

        /// <summary>
        /// Viewport mouse-down while the bar is shown: a left press picks an attachment to drag,
        /// a right click opens the attachment menu.
        /// </summary>
        private void AttachmentsCuttingPlaneHightLight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                ViewportLayoutViewTab3D_PreviewMouseLeftButtonDown(sender, e);
            else
                OnViewportMouseClick(sender, e);
        }

        /// <summary>
        /// Viewport mouse-up while the bar is shown: gives the view model its navigation mode back.
        /// </summary>
        private void TeethCopyLayout_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                ViewportLayoutViewTab3D_MouseLeftButtonUp(sender, e);
        }

        /// <summary>
        /// After a drag failed: the attachment can be picked again and the viewport navigates and
        /// takes the mouse as before the drag.
        /// </summary>
        private void FixViewMode()
        {
            if (curAttachmentBlockRef != null)
                curAttachmentBlockRef.Selectable = true;
            DentureEditorVM.SetNavigationMode(_currentNavigationMode);
            DentureEditorVM.ActiveViewportLayout.ReleaseMouseCapture();
        }

        /// <summary>
        /// A movement was chosen on the tooth bar: the editor takes it as its manipulating mode and
        /// rebuilds the selected tooth's manipulator for it.
        /// </summary>
        private void ToothMode_Click(object sender, RoutedEventArgs e)
        {
            ToothManipulatingModeSet((ToothManipulatorType)((FrameworkElement)sender).Tag);
        }

        /// <summary>
        /// One step of whichever rotation the editor is in (tip/torque buttons).
        /// </summary>
        private void AdjustToothSpecial(double value)
        {
            switch (DentureEditorVM.ToothManipulatingMode)
            {
                case ToothManipulatorType.RotationTransverse:
                    OnRotateValueChanged(value);
                    break;
                case ToothManipulatorType.RotationCrownAngulation:
                    OnAngulateValueChanged(value);
                    break;
                case ToothManipulatorType.RotationRootTorque:
                case ToothManipulatorType.RotationCrownTip:
                    OnTorqueTipValueChanged(value);
                    break;
            }
        }

        /// <summary>
        /// A typed value changed a tooth: the gum follows the tooth, as after a button step.
        /// </summary>
        private void AfterNumericUpDownValueChanged()
        {
            DentureEditorVM.UpdateGingivaByToothPositionChanged(false);
        }

        /// <summary>
        /// Shows (upper margin curve with its control points) or clears the upper arch contour.
        /// </summary>
        private void UpperContourDrawManipulator(bool show)
        {
            if (show)
                ShowMarginCurve(true);
            else
                UpperContourBuryManipulator(null);
        }

        /// <summary>
        /// Shows (lower slope curve with its control points) or clears the lower arch contour.
        /// </summary>
        private void LowerContourDrawManipulator(bool show)
        {
            if (show)
                ShowSlopeCurve(true);
            else
                LowerIntoGingivalLine();
        }

        /// <summary>
        /// Takes the upper contour and its control points off the layout (the active one when null).
        /// </summary>
        private void UpperContourBuryManipulator(ViewportLayout layout)
        {
            ClearAll();
            ClearToothList(layout);
        }

        /// <summary>
        /// Takes the lower contour and its control points off the active layout.
        /// </summary>
        private void LowerIntoGingivalLine()
        {
            ClearArchAndArchControlPoint();
        }

        /// <summary>
        /// Removes the arch curves from the layout (the active one when null) and drops the cached
        /// plane, points and curves.
        /// </summary>
        private void ClearToothList(ViewportLayout layout)
        {
            if (DentureEditorVM == null)
                return;
            RemoveArchBlockReferences(layout);
            ClearArchData();
            (layout ?? DentureEditorVM.ActiveViewportLayout).Invalidate();
        }
    }
}
