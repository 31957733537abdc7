/*
 * Lets the user drag an attached target back and forth along one axis in the viewport. The
 * constructor builds a double-headed arrow block, and Enable moves it into the target's local
 * frame before adding it to the viewport. A press on this manipulator stores a plane through
 * Location normal to Direction, plus a start point. Each later move turns the change in signed
 * distance to that plane into a translation along Direction, limited by the target's MoveRange.
 * Release fires the end event and clears that drag state.
 */
using System.Windows.Input;
using System.Windows;
using cyleLio.Model;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using cyleLio.Core.Model;
using cymeTo.Core.Extensions;
using System;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;

namespace cyleLio.Manipulation
{
    public class ExtrualManipulator : AttachmentManipulatorBase
    {
        public double Length { get; }
        public Vector3D Direction { get; protected set; }

        public ExtrualManipulator(ViewportLayout viewportLayout) : base(viewportLayout)
        {
            Name = "AttachmentExtrual";
            // The mesh builder reads these sizes and the direction, so they must be set before
            // ManipulatorObject is created.
            minorRadius = 0.02;
            expandParam = 3;
            Length = 1;
            Direction = Vector3D.AxisZ;
            ManipulatorObject = ManipulatorCreator();
        }

        public override void Enable()
        {
            base.Enable();
            Transformation transformation = new Transformation();
            // Maps a frame at the world origin onto the target's local origin and axes, so the
            // arrow built along world Z follows the target.
            transformation.Rotation(Point3D.Origin, Vector3D.AxisY, Vector3D.AxisX, Vector3D.AxisZ
                , Target.LocalOriginal, Target.LocalAxisX, Target.LocalAxisY, Target.LocalAxisZ);
            TransformBy(transformation);
            ViewportLayout.Entities.Add(ManipulatorObject);
        }

        protected override void ViewportLayout_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string entityName = string.Empty;
            if (base.OnMouseDown(e, out entityName))
            {
                // Presses on other entities return here, leaving _plane null, so the matching
                // mouse-up raises no event.
                if(Name != entityName)
                    return;

                // Signed distance to this plane measures travel along Direction.
                _plane = new Plane(Location, Direction);
                ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)),
                    ViewportLayout.Camera.NearPlane, out _lastPoint);
                ViewportLayout.CaptureMouse();
                AttachmentManipulatorMouseDownEvent();
            }
        }

        protected override void ViewportLayout_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            if (_lastPoint == null)
                return;

            Point3D currentPoint;
            ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)),
                ViewportLayout.Camera.NearPlane, out currentPoint);
            if (currentPoint == null)
                return;

            // Example: last point 0.1 from the plane and current point 0.25 gives Delta 0.15, so
            // the arrow moves 0.15 along Direction.
            Delta = (_plane.DistanceTo(currentPoint)) - (_plane.DistanceTo(_lastPoint));
            // Steps that push further past ±0.3 are dropped, while steps back toward zero still
            // apply. One step can overshoot, e.g. 0.25 plus 0.15 reaches 0.4.
            if (Delta >= 0 && Target.MoveRange >= 0.3)
                return;
            if (Delta < 0 && Target.MoveRange <= -0.3)
                return;

            Target.MoveRange += Delta;

            Transformation translate = new Translation(Direction * Delta);
            TransformBy(translate);

            // RelativeTransformation holds only this step; AbsoluteTransformation holds the total
            // applied to the arrow.
            RelativeTransformation = translate;
            AbsoluteTransformation = ManipulatorObject.Transformation;
            ViewportLayout.Invalidate();

            // Skipped steps leave _lastPoint unchanged, so the next Delta is measured from the
            // last applied point.
            _lastPoint = currentPoint;
        }


        protected override void ViewportLayout_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_plane != null)
                AttachmentManipulatorMouseUpEvent();

            _plane = null;
            _lastPoint = null;

            base.OnMouseUp(e);
        }

        public override void UpdateLocalAxis(Transformation transformation)
        {
            // Moves the drag axis and its origin in place along with the manipulator.
            Location.TransformBy(transformation);
            Direction.TransformBy(transformation);
        }

        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            Mesh pivotMesh;
            Mesh stick;

            Mesh pivotMesh2;
            Mesh stick2;

            pivotMesh = Mesh.CreateArrow<DepthZeroMesh>(Point3D.Origin, Direction, MinorRadius, Length,
                        MinorRadius * coneRadiusRatio, MinorRadius * coneHeightRatio,
                        40, Mesh.natureType.Smooth, Mesh.edgeStyleType.None);

            pivotMesh2 = (Mesh)pivotMesh.Clone();
            // A half-turn about a perpendicular axis mirrors the arrow, and merging gives a head
            // at both ends.
            pivotMesh2.Rotate(Math.PI, Direction.FindAnyPerpendicular(), Point3D.Origin);

            pivotMesh.MergeWith(pivotMesh2, true, true);

            // A second double arrow, ExpandParam times wider, is passed to the block builder with
            // the first.
            stick = Mesh.CreateArrow<DepthZeroMesh>(Point3D.Origin, Direction, MinorRadius * ExpandParam, Length,
                                        MinorRadius * coneRadiusRatio * ExpandParam, MinorRadius * coneHeightRatio * ExpandParam,
                                        40, Mesh.natureType.Smooth, Mesh.edgeStyleType.None);

            stick2 = stick.Clone() as Mesh;
            stick2.Rotate(Math.PI, Direction.FindAnyPerpendicular(), Point3D.Origin);

            stick.MergeWith(stick2, true, true);
            // Takes its color from the parent block.
            stick.ColorMethod = colorMethodType.byParent;

            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, pivotMesh, stick);

        }
    }
}
