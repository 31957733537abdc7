/*
 * Shows a draggable rotation handle in an Eyeshot viewport and turns mouse drags into incremental
 * rotations about RotateAxis through Location. The constructor sets the size and color fields and
 * then builds the handle block. Enable aligns the block to the target's local frame and adds it to
 * the viewport. A left-button press on the block fixes a plane through Location normal to
 * RotateAxis. Each move projects the cursor onto that plane, rotates by the angle swept since the
 * last point, and records the step and the accumulated transform. Release clears the drag state.
 */
using devDept.Eyeshot;
using System;
using System.Windows.Input;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;
using EntityColor = devDept.Eyeshot.Entities.colorMethodType;
using cyleLio.Core.Model;
using cyleLio.Model;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;

namespace cyleLio.Manipulation
{
    public class RotationTraverseManipulator: AttachmentManipulatorBase
    {
        #region 绕转轴

        /// <summary>
        /// Axis the drag rotates about. It also serves as the normal of the drag plane built on
        /// mouse down, and it is carried along by every TransformBy.
        /// </summary>
        private Vector3D rotateAxis;

        /// <summary>
        /// 绕转轴
        /// </summary>
        public Vector3D RotateAxis
        {
            get { return rotateAxis; }
            set
            {
                if (rotateAxis != value)
                {
                    rotateAxis = value;
                    OnPropertyChanged(nameof(RotateAxis));
                }
            }
        }

        #endregion

        #region 绕转横轴

        private Vector3D directionHAxis;
        /// <summary>
        /// 绕转横轴
        /// </summary>
        public Vector3D DirectionHAxis
        {
            get { return directionHAxis; }
            set { directionHAxis = value; }
        }


        #endregion

        #region 绕转纵轴

        private Vector3D directionVAxis;

        /// <summary>
        /// 绕转纵轴
        /// </summary>
        public Vector3D DirectionVAxis
        {
            get { return directionVAxis; }
            set { directionVAxis = value; }
        }

        #endregion

        #region 颜色

        /// <summary>
        /// Color given to the two spokes. ManipulatorCreator reads it once, at build time.
        /// </summary>
        private Color spokeColor;

        /// <summary>
        /// 颜色
        /// </summary>
        public Color SpokeColor
        {
            get { return spokeColor; }
            set
            {
                if (spokeColor != value)
                {
                    spokeColor = value;
                    OnPropertyChanged(nameof(SpokeColor));
                }
            }
        }

        #endregion


 

        public RotationTraverseManipulator(ViewportLayout viewportLayout) : base(viewportLayout)
        {
            // Name, the radii and SpokeColor must all be set before ManipulatorCreator runs,
            // because it reads them to size, color and name the block. With these values the tube
            // has radius 0.02 on an arc of radius 1, and the outer hull has radius 0.06.
            Name = "AttachmentRotationTraverse";
            arcRadius = 1;
            minorRadius = 0.02;
            expandParam = 3;
            SpokeColor = Color.Red;
            ManipulatorObject = ManipulatorCreator();
        }

        public override void Enable()
        {
            base.Enable();
            // Maps the world frame (origin with X, Y and Z) onto the target's local frame. This
            // places the handle, its axes and Location at the target before the block is shown.
            Transformation m = new Transformation();
            m.Rotation(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ, Target.LocalOriginal,
              Target.LocalAxisX, Target.LocalAxisY, Target.LocalAxisZ);
            TransformBy(m);
            ViewportLayout.Entities.Add(ManipulatorObject);
        }
        protected override void ViewportLayout_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string entityName = string.Empty;
            if (!OnMouseDown(e, out entityName))
            {
                return;
            }

            // The drag starts only when the picked entity is this manipulator's own block.
            if (entityName != this.Name)
            {
                return;
            }

            // Cursor positions are projected onto this plane, so each point lies in the rotation
            // plane and can be measured as an angle around Location.
            _plane = new Plane(Location, this.RotateAxis);

            ViewportLayout.ScreenToPlane(devDept.Graphics.RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _plane, out _lastPoint);
            ViewportLayout.CaptureMouse();

            this.AttachmentManipulatorMouseDownEvent();
        }

        protected override void ViewportLayout_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            // _lastPoint is set only by a mouse down that hit this manipulator, so this skips
            // moves that did not start a drag here.
            if (_lastPoint == null)
            {
                return;
            }

            Point3D currentPoint;
            ViewportLayout.ScreenToPlane(devDept.Graphics.RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _plane, out currentPoint);
            if (currentPoint != null)
            {
                double delta = GetAngle(this.RotateAxis, Location, _lastPoint, currentPoint);
                // A zero step applies no transform and keeps _lastPoint, so a movement too small
                // to register is not lost.
                if (delta == 0)
                {
                    return;
                }
                else
                {
                    this.Delta = delta;
                }

                // Rotates by the step angle only, since _lastPoint is moved to currentPoint after
                // each step. For example, moves of 0.1 rad and then 0.05 rad give a total rotation
                // of 0.15 rad.
                Transformation transformation = new Rotation(Delta, this.RotateAxis, Location);
                TransformBy(transformation);
                // RelativeTransformation holds this single step. AbsoluteTransformation is the
                // block's accumulated transformation since creation.
                this.RelativeTransformation = transformation;
                this.AbsoluteTransformation = this.ManipulatorObject.Transformation; 
                ViewportLayout.Invalidate();
                _lastPoint = currentPoint;
            }
            
        }


        protected override void ViewportLayout_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // _plane is non-null only after a mouse down on this manipulator, so the up event
            // fires only when it pairs with a down event.
            if (_plane != null)
            {
                this.AttachmentManipulatorMouseUpEvent();
            }
            _plane = null;
            _lastPoint = null;
            base.OnMouseUp(e);
        }

        public override void TransformBy(Transformation transform)
        {
            ManipulatorObject.TransformBy(transform);
            // The axes and Location must get the same transformation as the mesh, or later drags
            // would use a stale axis and center.
            UpdateLocalAxis(transform);

        }

        public override void UpdateLocalAxis(Transformation transformation)
        {
            this.RotateAxis.TransformBy(transformation);
            this.DirectionHAxis.TransformBy(transformation);
            this.DirectionVAxis.TransformBy(transformation);
            this.Location.TransformBy(transformation);
        }

        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            double startAngle = 0;
            // The arc spans 0 to 3π/2, a three-quarter ring. It starts at (arcRadius,0,0) and ends
            // at (0,-arcRadius,0).
            double endAngle = Math.PI * 3 / 2;
            double tiltAngle = Math.PI * 5 / 4;

            Arc crossArc = new Arc(Point3D.Origin, arcRadius, startAngle, endAngle);

            // The circle lies in the ZX plane at the arc's start point. Sweeping it along the arc
            // gives a tube of radius minorRadius.
            Circle tubeSection = new Circle(Plane.ZX, minorRadius);
            tubeSection.Translate(new Vector3D(arcRadius, 0, 0));
            Mesh crossTube = tubeSection.SweepAsMesh<DepthZeroMesh>(crossArc, 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            crossTube.Rotate(startAngle, Vector3D.AxisZ);

            // Cone tip radius 0, 40 segments. It is rotated and moved onto the arc's start point.
            // coneVA, below, is placed at the arc's end point the same way.
            Mesh coneHA = Mesh.CreateCone<DepthZeroMesh>(minorRadius * coneRadiusRatio, 0, 0.1 * coneHeightRatio, 40);
            coneHA.Rotate(Math.PI / 2, Vector3D.AxisX);
            coneHA.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));

            Mesh coneVA = Mesh.CreateCone<DepthZeroMesh>(minorRadius * coneRadiusRatio, 0, 0.1 * coneHeightRatio, 40);
            coneVA.Rotate(Math.PI / 2, Vector3D.AxisY);
            coneVA.Translate(new Vector3D(Point3D.Origin, new Point3D(0, -arcRadius, 0)));

            crossTube.MergeWith(coneHA, true, true);
            crossTube.MergeWith(coneVA, true, true);

            // Same ring and end cones scaled up by expandParam, forming a thicker hull around the
            // thin tube.
            Circle expandSection = new Circle(Plane.ZX, minorRadius * expandParam);
            expandSection.Translate(new Vector3D(arcRadius, 0, 0));
            Mesh expandTube = expandSection.SweepAsMesh<DepthZeroMesh>(crossArc, 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            expandTube.Rotate(startAngle, Vector3D.AxisZ);

            Mesh expandConeHA = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * coneRadiusRatio, 0, 0.1 * coneHeightRatio, 40);
            expandConeHA.Rotate(Math.PI / 2, Vector3D.AxisX);
            expandConeHA.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));

            Mesh expandConeVA = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * coneRadiusRatio, 0, 0.1 * coneHeightRatio, 40);
            expandConeVA.Rotate(Math.PI / 2, Vector3D.AxisY);
            expandConeVA.Translate(new Vector3D(Point3D.Origin, new Point3D(0, -arcRadius, 0)));

            expandTube.MergeWith(expandConeHA, true, true);
            expandTube.MergeWith(expandConeVA, true, true);

            // Thin rods of radius 0.007 from the origin to each arc end.
            Mesh spokeHA = new Circle(Plane.YZ, 0.007).SweepAsMesh<DepthZeroMesh>(new Line(Point3D.Origin, new Point3D(arcRadius, 0, 0)), 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            Mesh spokeVA = new Circle(Plane.ZX, 0.007).SweepAsMesh<DepthZeroMesh>(new Line(Point3D.Origin, new Point3D(0, -arcRadius, 0)), 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);

            expandTube.ColorMethod = EntityColor.byParent;
            spokeHA.ColorMethod = EntityColor.byLayer;
            spokeHA.Color = SpokeColor;
            spokeVA.ColorMethod = EntityColor.byLayer;
            spokeVA.Color = SpokeColor;

            // Every part gets the same two rotations, in the same order: π/2 about Y, then 5π/4
            // about X. This keeps all the parts aligned with each other. Swapping the order would
            // give a different final pose.
            crossTube.Rotate(Math.PI / 2, Vector3D.AxisY);
            expandTube.Rotate(Math.PI / 2, Vector3D.AxisY);
            spokeHA.Rotate(Math.PI / 2, Vector3D.AxisY);
            spokeVA.Rotate(Math.PI / 2, Vector3D.AxisY);

            crossTube.Rotate(tiltAngle, Vector3D.AxisX);
            expandTube.Rotate(tiltAngle, Vector3D.AxisX);
            spokeHA.Rotate(tiltAngle, Vector3D.AxisX);
            spokeVA.Rotate(tiltAngle, Vector3D.AxisX);

            // All four meshes go into one block under this manipulator's Name, which is the name
            // the mouse-down check compares against.
            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, new Entity[] { crossTube, expandTube, spokeHA, spokeVA });


        }





    }
}
