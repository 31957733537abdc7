/*
 * Handles two jobs for the denture edit bar. A right-click on an attachment in the 3D viewport
 * opens a context menu bound to that attachment, and editor value changes are passed to the active
 * tooth manipulator, with angles converted from degrees to radians, before the gum is updated. It
 * also draws an upper margin curve or a lower slope curve. Both curves share one cached cut plane,
 * and each has its own cached point dictionary, which stay in use until ClearArchData resets them.
 * Drawing a curve first removes any arch block references from the layout.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;
using cyleLio.Common;
using cyleLio.Properties;
using cyleLio.Core.Model;
using cyleLio.Manipulation;
using cyleLio.Manipulation.Arch;
using cyleLio.Model;
using cyleLio.Model.Attachments;
using telnoVel.Model.Attachments.Traditional.Standard.Circle;
using cyleLio.View;
using cyleLio.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cyleLio.Model.Attachments.Traditional.Standard.Rectangle;
using ToothManipulatorType = cyleLio.Common.ToothManipulatorType;
using ArchBlockReference = cyleLio.Core.Model.ArchBlockReference;
using CrownTipManipulator = cyleLio.Manipulation.CrownTipManipulator;
using RootTorqueManipulator = cyleLio.Manipulation.RootTorqueManipulator;

namespace cyleLio.View
{
    public partial class DentureEditBar : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnViewportMouseClick(object a, MouseButtonEventArgs b)
        {
            // Only the right button opens the menu. Any other button returns before any hit test
            // is done.
            if (b.ChangedButton != MouseButton.Right)
                return;

            // The click position is converted for the render context and hit-tested; -1 means no
            // entity is under the cursor.
            int entityIndex = this.DentureEditorVM.ActiveViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(b.GetPosition(this.DentureEditorVM.ActiveViewportLayout)), true);
            if (entityIndex == -1)
                return;

            // The as cast gives null for entities that are not attachments. The two type tests are
            // simply false in that case, so the null check can safely come after them.
            AttachmentBaseBlockRef attachmentBaseBlockRef = this.DentureEditorVM.ActiveViewportLayout.Entities[entityIndex] as AttachmentBaseBlockRef;
            bool isRectangle = attachmentBaseBlockRef is RectangleAttachmentBlockRef;
            bool isEllipse = attachmentBaseBlockRef is EllipseAttachmentBlockRef;
            if (attachmentBaseBlockRef == null)
                return;

            // The menu opens only while 3D controls are on, even when an attachment was hit.
            if (!this.DentureEditorVM.Is3DControlsOn)
                return;

            // The rectangle and ellipse branches do the same thing. Every item is made visible,
            // and the item with the fixed header gets the attachment as its context. Other
            // attachment kinds go to the last branch, which hides that item.
            if (isRectangle)
            {
                ContextMenu contextMenu = base.FindResource("DentureMoveContextMenu") as ContextMenu;
                if (contextMenu == null)
                    return;

                contextMenu.IsOpen = true;
                contextMenu.DataContext = attachmentBaseBlockRef;
                foreach (MenuItem menuItem in contextMenu.Items)
                {
                    menuItem.Visibility = Visibility.Visible;
                    // Items are matched by header text, so changing the header in the menu
                    // resource means no item matches here.
                    if (menuItem.Header.ToString() != "离体牙位")
                        continue;

                    menuItem.DataContext = attachmentBaseBlockRef;
                    // This handler stops the item's context from being replaced by anything other
                    // than an attachment.
                    menuItem.DataContextChanged += new DependencyPropertyChangedEventHandler(this.OnMenuItemDataContextChanged);
                }
                return;
            }
            if (isEllipse)
            {
                ContextMenu contextMenu2 = base.FindResource("DentureMoveContextMenu") as ContextMenu;
                if (contextMenu2 == null)
                    return;

                contextMenu2.IsOpen = true;
                contextMenu2.DataContext = attachmentBaseBlockRef;
                foreach (MenuItem menuItem2 in contextMenu2.Items)
                {
                    menuItem2.Visibility = Visibility.Visible;
                    if (menuItem2.Header.ToString() != "离体牙位")
                        continue;

                    menuItem2.DataContext = attachmentBaseBlockRef;
                    menuItem2.DataContextChanged += new DependencyPropertyChangedEventHandler(this.OnMenuItemDataContextChanged);
                }
                return;
            }

            ContextMenu contextMenu6 = base.FindResource("DentureMoveContextMenu") as ContextMenu;
            if (contextMenu6 == null)
                return;

            contextMenu6.IsOpen = true;
            contextMenu6.DataContext = attachmentBaseBlockRef;
            foreach (MenuItem menuItem3 in contextMenu6.Items)
            {
                menuItem3.Visibility = Visibility.Visible;
                if (menuItem3.Header.ToString() != "离体牙位")
                    continue;

                // For attachments that are neither rectangle nor ellipse, the item is collapsed
                // but is still bound and wired like the others.
                menuItem3.Visibility = Visibility.Collapsed;
                menuItem3.DataContext = attachmentBaseBlockRef;
                menuItem3.DataContextChanged += new DependencyPropertyChangedEventHandler(this.OnMenuItemDataContextChanged);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMenuItemDataContextChanged(object a, DependencyPropertyChangedEventArgs b)
        {
            // Only a new context that is an AttachmentBaseBlockRef (or a subclass) is kept; any
            // other value is replaced by the old context, so the menu item stays
            // bound to the attachment it was opened for.
            if (b.NewValue is AttachmentBaseBlockRef)
                return;

            (a as MenuItem).DataContext = b.OldValue;
        }

        /// <summary>
        /// The value goes through unchanged as a distance. The active manipulator must be a
        /// TranslateManipulator, otherwise the cast gives null and the call throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTranslateValueChanged(double a)
        {
            (this.DentureEditorVM.manipulate as TranslateManipulator).ManipulatorPositionChange(a);
            // The gum is updated after every change, so each slider step also refreshes the
            // gingiva.
            this.DentureEditorVM.UpdateGingivaByToothPositionChanged(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRotateValueChanged(double a)
        {
            RotateManipulator rotateManipulator = this.DentureEditorVM.manipulate as RotateManipulator;
            // Converts degrees to radians, for example 90 becomes 90 × π / 180 ≈ 1.5708.
            a = a * 3.141592653589793 / 180.0;
            rotateManipulator.ManipulatorPositionChange(a);
            this.DentureEditorVM.UpdateGingivaByToothPositionChanged(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAngulateValueChanged(double a)
        {
            AngulateManipulator angulateManipulator = this.DentureEditorVM.manipulate as AngulateManipulator;
            // Same degree-to-radian conversion as rotation, for example 45 becomes about 0.7854.
            a = a * 3.141592653589793 / 180.0;
            angulateManipulator.ManipulatorPositionChange(a);
            this.DentureEditorVM.UpdateGingivaByToothPositionChanged(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTorqueTipValueChanged(double a)
        {
            // The angle is converted once, before the mode chooses which manipulator receives it.
            a = a * 3.141592653589793 / 180.0;
            // Each mode moves the manipulator the editor creates for it. If the mode matches
            // neither, no manipulator moves, but the gum is still updated.
            if (this.DentureEditorVM.ToothManipulatingMode == ToothManipulatorType.RotationRootTorque)
            {
                (this.DentureEditorVM.manipulate as RootTorqueManipulator).ManipulatorPositionChange(a);
            }
            else if (this.DentureEditorVM.ToothManipulatingMode == ToothManipulatorType.RotationCrownTip)
            {
                (this.DentureEditorVM.manipulate as CrownTipManipulator).ManipulatorPositionChange(a);
            }
            this.DentureEditorVM.UpdateGingivaByToothPositionChanged(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMarginCurve(bool a)
        {
            try
            {
                // A false argument does nothing here, so it neither hides nor removes a curve that
                // is already shown.
                if (a)
                {
                    // Only intraoral teeth of the upper jaw are used, sorted by the position
                    // number string, so the curve points follow that string order.
                    List<ToothBlockReference> list = (from d in this.DentureEditorVM.GetToothList()
                                                      where !d.IsExternal && d.EntityRefed.Location == Core.DentalUpperLowerKind.Upper
                                                      orderby d.Num
                                                      select d).ToList<ToothBlockReference>();
                    // The cut plane is built lazily and shared with ShowSlopeCurve. Whichever
                    // curve is shown first after ClearArchData sets the plane, from its own jaw's
                    // teeth, and the other curve reuses it.
                    if (this.cutMesh == null)
                    {
                        this.cutMesh = this.GetPlaneByToothPoint(list);
                    }
                    // If no plane could be built from the teeth, nothing is drawn and the existing
                    // layout is left untouched.
                    if (this.cutMesh == null)
                    {
                        return;
                    }
                    ViewportLayout activeViewportLayout = DentureEditorVM.ActiveViewportLayout;
                    // The points are cached, so later tooth moves do not change the curve until
                    // ClearArchData clears the cache.
                    if (this._dicNumToPoint_upper == null)
                    {
                        this._dicNumToPoint_upper = this.GetCurvePoints(list, this.cutMesh);
                    }
                    Curve curve = CreateCurve(_dicNumToPoint_upper);
                    ClearAll();
                    // The layer name comes from the string resources and becomes the name of the
                    // arch block reference.
                    string @string = Rs.GetStringValue("PointInfo_Layer_Margin");
                    // The curve is kept in a field so it can be dropped later by ClearArchData.
                    this.upperCurve = curve;
                    this.AddCurveLayer(curve, @string, activeViewportLayout);
                    CreateArch(true, curve, list, activeViewportLayout);

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowSlopeCurve(bool a)
        {
            try
            {
                if (a)
                {
                    // The lower jaw's teeth. Unlike the margin curve, this list is not sorted and
                    // keeps the order that GetToothList returns.
                    List<ToothBlockReference> list = (from d in this.DentureEditorVM.GetToothList()
                                                      where !d.IsExternal && d.EntityRefed.Location == Core.DentalUpperLowerKind.Lower
                                                      select d).ToList<ToothBlockReference>();
                    if (this.cutMesh == null)
                    {
                        // This list holds the same lower-jaw teeth as the list above; it is used
                        // only to build the plane when none is cached yet.
                        List<ToothBlockReference> lowerTeeth = (from d in this.DentureEditorVM.GetToothList()
                                                           where !d.IsExternal && d.EntityRefed.Location == Core.DentalUpperLowerKind.Lower
                                                           select d).ToList<ToothBlockReference>();
                        this.cutMesh = this.GetPlaneByToothPoint(lowerTeeth);
                    }
                    if (this.cutMesh == null)
                    {
                        return;
                    }
                    ViewportLayout activeViewportLayout = DentureEditorVM.ActiveViewportLayout;
                    if (this._dicNumToPoint_lower == null)
                    {
                        // Lower-jaw points have their own cache, separate from the upper jaw's,
                        // but they are cut with the shared plane.
                        this._dicNumToPoint_lower = this.GetCurvePoints(list, this.cutMesh);
                    }
                    
                    Curve curve = CreateCurve(this._dicNumToPoint_lower);
                    ClearAll();
                    string @string = Rs.GetStringValue("PointInfo_Layer_Slope");
                    this.lowerCurve = curve;
                    this.AddCurveLayer(curve, @string, activeViewportLayout);
                    // false marks the lower jaw, where the margin curve passes true.
                    CreateArch(false, curve, list, activeViewportLayout);

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearArchData()
        {
            // Resets every cached value, so the next margin or slope display rebuilds the plane
            // and points from the current tooth positions.
            this.cutMesh = null;
            this._dicNumToPoint_upper = null;
            this._dicNumToPoint_lower = null;
            this.upperCurve = null;
            this.lowerCurve = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddCurveLayer(Curve a, string b, ViewportLayout c)
        {
            try
            {
                // Removes every arch block reference first, so showing one curve replaces the
                // other instead of stacking them.
                RemoveArchBlockReferences(c);//layout设置
                // The curve is wrapped in a DepthZeroCurve and placed in a new block reference
                // named after the layer.
                ArchBlockReference archBlockReference2 = CreateArchBlockReference(c, b, new List<Entity>
                {
                    new DepthZeroCurve(a)
                }, null);

                c.Entities.Add(archBlockReference2);
                // Invalidate forces a redraw, so the new block appears at once.
                c.Invalidate();
            }
            catch(Exception e)
            {
                throw e;
            }


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveArchBlockReferences(ViewportLayout a = null)
        {
            ViewportLayout layout = a;
            // With no layout given, the editor's active layout is used.
            if (layout == null)
            {
                layout = this.DentureEditorVM.ActiveViewportLayout;
            }
            // The matches are copied to a list first, so the entity collection is not changed
            // while it is being enumerated.
            var list = layout.Entities.OfType<ArchBlockReference>().ToList();

            list.ForEach(aar => layout.Entities.Remove(aar));
        }
    }
}
