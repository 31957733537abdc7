/*
 * Provides a drag handle that turns an attachment target's FreeAngleCutGingivaSide about an axis.
 * ManipulatorCreator builds an arc-shaped gizmo once, in the constructor. Enable aligns the gizmo
 * to the target's local frame and adds it to the viewport. A left press on this handle fixes a
 * drag plane through Location, normal to RotateAxis. Each mouse move then adds the angle between
 * the previous and current plane points to the target value within a ±π/4 limit, and spins the
 * gizmo by the same rotation; releasing the button ends the drag.
 */
using devDept.Eyeshot;
using System;
using System.Windows.Input;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.Windows;
using devDept.Graphics;
using cyleLio.Model;
using System.Runtime.CompilerServices;
using System.Drawing;
using cyleLio.Core.Model;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;

namespace cyleLio.Manipulation
{
    public class OverturnManipulator : AttachmentManipulatorBase
    {
        /// <summary>
        /// Axis that drags turn about: it is the drag plane's normal and the axis passed to
        /// GetAngle and Rotation, and UpdateLocalAxis transforms it in place.
        /// </summary>
        private Vector3D rotateAxis;

        public Vector3D RotateAxis
        {
            get { return rotateAxis; }
            set 
            {
                // Change notification is raised only when a different value is assigned.
                if (rotateAxis != value)
                {
                    rotateAxis = value;
                    OnPropertyChanged(nameof(RotateAxis));
                }
            }
        }

        /// <summary>
        /// Colour of the two radial spokes built in ManipulatorCreator.
        /// </summary>
        private Color freeAngleColor = Color.PaleGreen;


        public OverturnManipulator(ViewportLayout viewportLayout) : base(viewportLayout)
        {
            Name = "AttachmentOverturn";
            // These sizes must be set before ManipulatorCreator runs below, since it reads them:
            // arc radius 1, tube radius 0.02, outer tube radius 0.02 × 3 = 0.06.
            arcRadius = 1;
            minorRadius = 0.02;
            expandParam = 3;
            ManipulatorObject = ManipulatorCreator();
        }

        public override void Enable()
        {
            base.Enable();
            Transformation absoluteTrans;
            absoluteTrans = new Transformation();
            // Maps world X, Y and Z onto -LocalAxisY, LocalAxisZ and LocalAxisX at
            // Target.LocalOriginal; the gizmo was built centred toward Z with its arc
            // perpendicular to X, so it ends up centred along LocalAxisX, turning about the
            // LocalAxisY line.
            absoluteTrans.Rotation(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ, Target.LocalOriginal, -1 * Target.LocalAxisY, Target.LocalAxisZ, Target.LocalAxisX);
            TransformBy(absoluteTrans);
            ViewportLayout.Entities.Add(ManipulatorObject);
        }
        protected override void ViewportLayout_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string selectCornerName = string.Empty;
            // base.OnMouseDown reports whether a manipulator was hit and which block name was
            // picked; only a hit on this handle's own Name starts a drag.
            if (!base.OnMouseDown(e, out selectCornerName))
            {
                return;
            }

            if (selectCornerName != Name)
            {
                return;
            }

            // The plane passes through the pivot with RotateAxis as normal, so each cursor
            // position is projected into the plane of rotation; a non-null _plane later marks that
            // a drag started here.
            _plane = new Plane(Location, RotateAxis);
            ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _plane, out _lastPoint);
            // Capturing the mouse keeps move and release events arriving while the cursor is
            // outside the viewport.
            ViewportLayout.CaptureMouse();
            AttachmentManipulatorMouseDownEvent();
        }

        protected override void ViewportLayout_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            // No drag is active until a press on this handle sets _lastPoint.
            if (_lastPoint == null)
                return;

            ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), this._plane, out Point3D newPoint);
            if (newPoint == null)
                return;

            // The angle is measured from the previous plane point, not from the press point, so
            // each move contributes only its increment.
            double angle = GetAngle(RotateAxis, Location, _lastPoint, newPoint);
            if (angle == 0)
                return;

            Delta = angle;

            // The limit is checked per direction: at 0.79 (past π/4 ≈ 0.785) a positive step
            // returns early, while a -0.10 step is still taken and gives 0.69.
            if (Delta >= 0)
            {
                if (Target.FreeAngleCutGingivaSide >= Math.PI / 4)
                    return;
            }
            else
            {
                if (Target.FreeAngleCutGingivaSide <= -1 * Math.PI / 4)
                    return;
            }

            Target.FreeAngleCutGingivaSide += Delta;

            // The gizmo turns by the same angle about the same axis through Location, so it
            // follows the target value step by step; RelativeTransformation keeps just this step
            // and AbsoluteTransformation the gizmo's accumulated one.
            Transformation rotation = new Rotation(angle, RotateAxis, Location);
            ManipulatorObject.TransformBy(rotation);

            this.RelativeTransformation = rotation;
            this.AbsoluteTransformation = this.ManipulatorObject.Transformation;
            // Storing the new point makes the next move measure from here; otherwise each move
            // would count the earlier motion again.
            this._lastPoint = newPoint;
            ViewportLayout.Invalidate();
        }

        protected override void ViewportLayout_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // _plane is set only by a press on this handle, so the mouse-up event fires only for
            // drags that began here.
            if (_plane != null)
            {
                AttachmentManipulatorMouseUpEvent();
                _plane = null;
            }

            // Clearing _lastPoint makes MouseMove return early until the next press.
            _lastPoint = null;

            base.OnMouseUp(e);
        }

        public override void UpdateLocalAxis(Transformation transformation)
        {
            // Both are transformed in place; RotateAxis is changed through its getter, so no
            // change notification is raised.
            Location.TransformBy(transformation);
            RotateAxis.TransformBy(transformation);
        }

        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            // The handle is a π/4 arc of radius arcRadius in the XY plane, starting on +X.
            double startAngle = 0;
            double angle = Math.PI / 4;

            Arc torus1 = new Arc(Point3D.Origin, arcRadius, startAngle, angle);

            // A circle of radius minorRadius in the ZX plane at (arcRadius, 0, 0) swept along the
            // arc gives a tube of radius 0.02.
            Circle torusBase = new Circle(Plane.ZX, minorRadius);
            torusBase.Translate(new Vector3D(arcRadius, 0, 0));
            Mesh meshElbow =
                torusBase
                .SweepAsMesh<DepthZeroMesh>(torus1, 0.001,
                sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            meshElbow.Rotate(startAngle, Vector3D.AxisZ);

            // The cone, built along Z, is turned to point along +X, then along -Y, and moved to
            // the arc start, so its tip points backward along the arc.
            Mesh coneCap1 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * coneRadiusRatio, 0, minorRadius * coneHeightRatio, 40);
            coneCap1.Rotate(Math.PI / 2, Vector3D.AxisY);
            coneCap1.Rotate(startAngle - Math.PI / 2, Vector3D.AxisZ);
            coneCap1.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));

            // Pointed along +Y at the arc start and then carried π/4 about Z, this cone sits at
            // the arc end, pointing forward along the arc.
            Mesh coneCap2 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * coneRadiusRatio, 0, minorRadius * coneHeightRatio, 40);
            coneCap2.Rotate(Math.PI / 2, Vector3D.AxisY);
            coneCap2.Rotate(Math.PI / 2, Vector3D.AxisZ);
            coneCap2.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));
            coneCap2.Rotate(angle, Vector3D.AxisZ);

            meshElbow.MergeWith(coneCap1, true, true);
            meshElbow.MergeWith(coneCap2, true, true);

            // A second tube, three times thicker, repeats the same shape with its own cones and
            // takes its colour from its parent.
            Circle torusExpand1 = new Circle(Plane.ZX, minorRadius * expandParam);
            torusExpand1.Translate(new Vector3D(arcRadius, 0, 0));
            Mesh meshExpand =
                torusExpand1
                .SweepAsMesh<DepthZeroMesh>(torus1, 0.001,
                sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            meshExpand.Rotate(startAngle, Vector3D.AxisZ);

            Mesh coneCapCrossLine1 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * coneRadiusRatio, 0, minorRadius * expandParam * coneHeightRatio, 40);
            coneCapCrossLine1.Rotate(Math.PI / 2, Vector3D.AxisY);
            coneCapCrossLine1.Rotate(startAngle - Math.PI / 2, Vector3D.AxisZ);
            coneCapCrossLine1.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));

            Mesh coneCapCrossLine2 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * coneRadiusRatio, 0, minorRadius * expandParam * coneHeightRatio, 40);
            coneCapCrossLine2.Rotate(Math.PI / 2, Vector3D.AxisY);
            coneCapCrossLine2.Rotate(Math.PI / 2, Vector3D.AxisZ);
            coneCapCrossLine2.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));
            coneCapCrossLine2.Rotate(angle, Vector3D.AxisZ);

            meshExpand.MergeWith(coneCapCrossLine1, true, true);
            meshExpand.MergeWith(coneCapCrossLine2, true, true);
            meshExpand.ColorMethod = colorMethodType.byParent;

            // Two thin spokes run from the origin to the arc's start and end; the second is a copy
            // of the first turned by the arc angle.
            Circle circleBase1 = new Circle(Plane.YZ, 0.006);
            Line torus1StartLine = new Line(Point3D.Origin, new Point3D(arcRadius, 0, 0));
            Mesh meshBase1 =
                circleBase1
                .SweepAsMesh<DepthZeroMesh>(torus1StartLine, 0.005,
                sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);

            var base1 = meshBase1.Clone() as Mesh;
            base1.Rotate(angle, Vector3D.AxisZ);

            meshBase1.MergeWith(base1, true, true);
            meshBase1.ColorMethod = colorMethodType.byLayer;
            meshBase1.Color = freeAngleColor;

            // Each part gets the same two turns: -π/8 about Z centres the arc on +X, then -π/2
            // about Y carries +X to +Z, leaving the arc perpendicular to X.
            meshElbow.Rotate(-(angle / 2), Vector3D.AxisZ);
            meshElbow.Rotate(-Math.PI / 2, Vector3D.AxisY);

            meshExpand.Rotate(-(angle / 2), Vector3D.AxisZ);
            meshExpand.Rotate(-Math.PI / 2, Vector3D.AxisY);

            meshBase1.Rotate(-(angle / 2), Vector3D.AxisZ);
            meshBase1.Rotate(-Math.PI / 2, Vector3D.AxisY);

            // The three meshes become one block reference named after this handle.
            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, new Entity[] { meshElbow, meshExpand, meshBase1 });
        }
    }
}
