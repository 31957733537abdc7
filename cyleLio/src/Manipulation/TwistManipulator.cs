/*
 * Builds a quarter-circle twist gizmo for an Eyeshot viewport and turns it about RotateAxis as the
 * user drags, feeding each step into Target.FreeAngleMesialDistalSide. Enable places the gizmo in
 * the target's local frame and adds it to the scene. A mouse down on this manipulator sets _plane
 * and _lastPoint, each mouse move measures the signed angle between the last and current cursor
 * points on that plane, and mouse up clears both. The three handlers share _plane and _lastPoint,
 * so moves only act between a matching down and up.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Core.Model;
using cyleLio.Model;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;

namespace cyleLio.Manipulation
{
    #region TwistManipulator
    public class TwistManipulator :AttachmentManipulatorBase
    {
        #region Localvar
        private Vector3D lRotateAxis;
        /// <summary>
        /// Color given to the two spokes in ManipulatorCreator.
        /// </summary>
        private Color lastColor = Color.PaleGreen;
        public Vector3D RotateAxis
        {
            get { return lRotateAxis; }
            set
            {
                // Raises the RotateAxis property-changed notification only when the new value
                // differs by !=.
                if (lRotateAxis != value)
                {
                    lRotateAxis = value;
                    OnPropertyChanged("RotateAxis");
                }
            }
        }
        #endregion
        public TwistManipulator(ViewportLayout viewportLayout) : base(viewportLayout)
        {
            Name = "AttachmentTwist";
            // With these defaults the tube radius is 0.02 and the outer shell radius is 0.02 * 3 =
            // 0.06; they must be set before ManipulatorCreator runs, because the geometry reads
            // them.
            arcRadius = 1;
            minorRadius = 0.02;
            expandParam = 3;
            ManipulatorObject = ManipulatorCreator();
        }

        #region Method
        public override void Enable()
        {
            base.Enable();

            // Maps the world frame onto the target's frame: the origin goes to LocalOriginal, X to
            // -LocalAxisY, Y to LocalAxisZ and Z to LocalAxisX.
            Transformation atransformation = new Transformation();
            atransformation.Rotation(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ,
            Target.LocalOriginal, -1 * Target.LocalAxisY, Target.LocalAxisZ, Target.LocalAxisX);                                                

            TransformBy(atransformation);
            // Added only after the transform, so the gizmo is never in the scene at its
            // world-origin pose.
            ViewportLayout.Entities.Add(ManipulatorObject);
        }


        protected override void ViewportLayout_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string name=string.Empty;
            // Ignores the press unless the base reports a hit, and the hit carries this
            // manipulator's Name.
            if(!base.OnMouseDown(e, out name))
                return;
            if (Name != name)
            {
                return;
            }
            // The drag plane passes through Location with RotateAxis as its normal, so cursor
            // points land in the plane of rotation.
            _plane = new Plane(Location, this.RotateAxis);
            ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _plane, out _lastPoint);
            // Capturing keeps move and up events coming while the cursor leaves the viewport.
            ViewportLayout.CaptureMouse();
            AttachmentManipulatorMouseDownEvent(); 
        }

        protected override void ViewportLayout_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if(e.LeftButton!=MouseButtonState.Pressed)
            {
                return;
            }
            // _lastPoint is null when no drag began on this manipulator or after mouse up.
            if (_lastPoint == null)
            {
                return;
            }

            Point3D xPoint;
           ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)),_plane,out xPoint);
            double angle=0;
            Transformation relativeTransformation;
           // If the cursor cannot be projected onto the plane, angle stays 0 and the move is
           // dropped below.
           if ( xPoint!= null)
            {
                angle = GetAngle(RotateAxis, Location, _lastPoint, xPoint);
            }
            if(angle==0)
            {
                return;
            }
            Delta = angle;

            // The limit is checked before adding, so it can be overshot by one step. For example,
            // from 0.78 a Delta of 0.02 gives 0.80, past π/4 ≈ 0.785. After that, further positive
            // steps are refused but negative steps still pass.
            if (Delta < 0)
            {
                if (Target.FreeAngleMesialDistalSide <= -Math.PI*0.25)
                {
                    return;
                }
            }
            else if (Delta >= 0)
            {
                if (Target.FreeAngleMesialDistalSide >=Math.PI*0.25)
                {
                    return;
                }
            }
            // Returns above skip the _lastPoint update, so a blocked drag keeps measuring from the
            // point where it stopped.
            Target.FreeAngleMesialDistalSide += Delta;

            // An incremental rotation about RotateAxis through Location. RelativeTransformation
            // holds this step, while AbsoluteTransformation holds the gizmo's accumulated
            // transformation.
            relativeTransformation = new Rotation(angle, RotateAxis, Location);
            ManipulatorObject.TransformBy(relativeTransformation);
            RelativeTransformation = relativeTransformation;          
            AbsoluteTransformation = ManipulatorObject.Transformation;
            _lastPoint = xPoint;
            ViewportLayout.Invalidate();
        }

        protected override void ViewportLayout_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // _plane is only set by a matching mouse down, so the up event is raised only for a
            // drag that began here.
            if (_plane != null)
            {
                AttachmentManipulatorMouseUpEvent(); 
            }
            _plane = null;
            _lastPoint = null;    
            base.OnMouseUp(e);
        }
        #endregion
        #region TransformationMethod
        public override void UpdateLocalAxis(Transformation transformation)
        {
            // Transforms the objects returned by the getters without using the RotateAxis setter,
            // so no change notification is raised.
            RotateAxis.TransformBy(transformation);
            Location.TransformBy(transformation);

        }
        #endregion

        #region ManipulatorCreator
        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            double localAngle;
            Arc arcTorsion;
            Mesh manipulatorComponent0;
            Mesh manipulatorComponent1;
            Mesh manipulatorComponent2;
            Mesh outerShell = null;
            Mesh outerStartCone = null;
            Mesh outerEndCone = null;
            Mesh secondStick = null;
            Mesh sticks = null;
            localAngle = 0;

            // Arc of radius arcRadius about the origin in the XY plane, from 0 to π/4; the tube,
            // shell and spokes all follow it.
            arcTorsion = new Arc(Point3D.Origin, arcRadius, localAngle, Math.PI * 0.25);

            // The section circle sits in the ZX plane at the arc's start point (arcRadius, 0, 0),
            // so sweeping it along the arc gives a tube.
            Circle componentSection = new Circle(Plane.ZX, minorRadius);
            componentSection.Translate(new Vector3D(arcRadius, 0, 0));
            manipulatorComponent0 = componentSection.SweepAsMesh<DepthZeroMesh>(arcTorsion, 0.001, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            // localAngle is 0 here, so this rotation leaves the mesh unchanged.
            manipulatorComponent0.Rotate(localAngle, Vector3D.AxisZ);

            manipulatorComponent1 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * coneRadiusRatio, 0, minorRadius * coneHeightRatio, 40);
            // The cone is turned from the Z axis to the X axis, then about Z to point along -Y.
            // That is outward along the tangent at the arc's start.
            manipulatorComponent1.Rotate(Math.PI * 0.5, Vector3D.AxisY);
            manipulatorComponent1.Rotate(localAngle - Math.PI * 0.5, Vector3D.AxisZ);
            manipulatorComponent1.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));

            manipulatorComponent2 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * coneRadiusRatio, 0, minorRadius * coneHeightRatio, 40);
            manipulatorComponent2.Rotate(Math.PI * 0.5, Vector3D.AxisY);
            // This cone points along +Y at the start, then the π/4 turn carries it to the arc's
            // end, pointing forward along the tangent.
            manipulatorComponent2.Rotate(Math.PI * 0.5, Vector3D.AxisZ);
            manipulatorComponent2.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));
            manipulatorComponent2.Rotate(Math.PI * 0.25, Vector3D.AxisZ);

            // Merges the tube and both arrowheads into the single mesh used as the visible handle.
            manipulatorComponent0.MergeWith(manipulatorComponent1, true, true);
            manipulatorComponent0.MergeWith(manipulatorComponent2, true, true);

            // Builds the same tube-and-cones shape again, scaled by expandParam, and colors it
            // from its parent.
            Circle outSection = new Circle(Plane.ZX, minorRadius * expandParam);
            outSection.Translate(new Vector3D(arcRadius, 0, 0));
            outerShell = outSection.SweepAsMesh<DepthZeroMesh>(arcTorsion, 0.001, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            outerShell.Rotate(localAngle, Vector3D.AxisZ);

            outerStartCone = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * coneRadiusRatio, 0, minorRadius * expandParam * coneHeightRatio, 40);
            outerStartCone.Rotate(Math.PI * 0.5, Vector3D.AxisY);
            outerStartCone.Rotate(localAngle - Math.PI * 0.5, Vector3D.AxisZ);
            outerStartCone.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));

            outerEndCone = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * coneRadiusRatio, 0, minorRadius * expandParam * coneHeightRatio, 40);
            outerEndCone.Rotate(Math.PI * 0.5, Vector3D.AxisY);
            outerEndCone.Rotate(Math.PI * 0.5, Vector3D.AxisZ);
            outerEndCone.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));
            outerEndCone.Rotate(Math.PI * 0.25, Vector3D.AxisZ);

            outerShell.MergeWith(outerStartCone, true, true);
            outerShell.MergeWith(outerEndCone, true, true);
            outerShell.ColorMethod = colorMethodType.byParent;

            // A thin rod from the centre to the arc's start; its clone turned by π/4 reaches the
            // arc's end.
            sticks = new Circle(Plane.YZ, 0.006).SweepAsMesh<DepthZeroMesh>(new Line(Point3D.Origin, new Point3D(arcRadius, 0, 0)), 0.005, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            secondStick=(Mesh)sticks.Clone();
            secondStick.Rotate(Math.PI * 0.25, Vector3D.AxisZ);
            sticks.MergeWith(secondStick, true, true);
            sticks.ColorMethod = colorMethodType.byLayer;
            sticks.Color = lastColor;

            // Every part gets the same three rotations so they stay aligned. -π/8 about Z centres
            // the arc on +X. -π/2 about Y moves that midpoint to +Z. π/2 about Z then leaves the
            // arc in the ZX plane with its axis along Y.
            manipulatorComponent0.Rotate(-(Math.PI * 0.25) * 0.5, Vector3D.AxisZ);
            manipulatorComponent0.Rotate(-Math.PI * 0.5, Vector3D.AxisY);
            outerShell.Rotate(-(Math.PI * 0.25) * 0.5, Vector3D.AxisZ);
            outerShell.Rotate(-Math.PI * 0.5, Vector3D.AxisY);
            sticks.Rotate(-(Math.PI * 0.25) * 0.5, Vector3D.AxisZ);
            sticks.Rotate(-Math.PI * 0.5, Vector3D.AxisY);

            manipulatorComponent0.Rotate(Math.PI * 0.5, Vector3D.AxisZ);
            sticks.Rotate(Math.PI * 0.5, Vector3D.AxisZ);
            outerShell.Rotate(Math.PI * 0.5, Vector3D.AxisZ);

            // The three meshes become one block reference under Name.
            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, new Entity[] { manipulatorComponent0, outerShell, sticks });
        }

        #endregion
    }
    #endregion
}
