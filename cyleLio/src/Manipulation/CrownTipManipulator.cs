using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Core.Model;
using cyleLio.Model;
using System;
using System.Drawing;
using System.Windows.Input;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;

namespace cyleLio.Manipulation
{
    public class CrownTipManipulator : ManipulatorBase
    {
        /// <summary>
        /// Radius of the arc that both tubes follow, and the length of the two spokes from the
        /// origin.
        /// </summary>
        private double _largeRadius;
        /// <summary>
        /// Tube radius of the thin arc; its end cones scale from it, with base radius 3x and height
        /// 9x, so 0.3 and 0.9.
        /// </summary>
        private double _smallRadius;
        /// <summary>
        /// Multiplier for the thicker copy: tube radius 0.1 * 3 = 0.3, with cones of base 0.9 and
        /// height 2.7.
        /// </summary>
        private double _sm;
        private Color _crownTipColor;
        private Vector3D _rotateAxis;
        private Vector3D _directionAxis;
        private Plane _parallelPlane;
        private Mesh _largeCone;
        private Mesh _smallCone;
        private Mesh _bigSphere;
        private Mesh _smallSphere;
        /// <summary>
        /// Last cursor point projected onto _editPlane; it is null until a drag starts on the
        /// manipulator, and MouseMove ignores moves while it is null.
        /// </summary>
        private Point3D lastPosition;
        private Plane _editPlane;
        /// <summary>
        /// Degrees turned so far in the current drag, kept within plus or minus
        /// Helper.RotateMaxAbsValue and reset to 0 at mouse up.
        /// </summary>
        private double _degree;

        public Vector3D RotateAxis
        {
            get => _rotateAxis;
            // Raises the change notification only when the value really differs; the two
            // properties below behave the same way.
            set
            {
                if (_rotateAxis != value)
                {
                    _rotateAxis = value;
                    OnPropertyChanged(nameof(RotateAxis));
                }
            }
        }
        public Vector3D DirectionAxis
        {
            get => _directionAxis;
            set
            {
                if (_directionAxis != value)
                {
                    _directionAxis = value;
                    OnPropertyChanged(nameof(DirectionAxis));
                }
            }
        }
        public Plane ParallelPlane
        {
            get => _parallelPlane;
            set
            {
                if (_parallelPlane != value)
                {
                    _parallelPlane = value;
                    OnPropertyChanged(nameof(ParallelPlane));
                }
            }
        }

        public CrownTipManipulator(ViewportLayout viewportLayout) : base(viewportLayout)
        {
            Name = "CrownTip";
            _largeRadius = 25;
            _smallRadius = 0.1;
            _sm = 3;
            _crownTipColor = Color.Magenta;
            ManipulatorObject = ManipulatorCreator();
        }

        public override void Enable()
        {
            base.Enable();
            Transformation tran = new Transformation();
            // Maps the mesh's local frame (Y, -X, Z at the origin) onto the target's buccal,
            // distal and extrusion axes at CutEdgeCenterPoint, so the arc is drawn at the cut
            // edge.
            tran.Rotation(Point3D.Origin, Vector3D.AxisY, -1 * Vector3D.AxisX, Vector3D.AxisZ, Target.CutEdgeCenterPoint,
                Target.BuccalVectorAxisX, Target.DistalVectorAxisY, Target.ExtrusionVectorAxisZ);
            ManipulatorObject.TransformBy(tran);
            // The pivot is the root resistance center, not the point where the arc is drawn, so
            // drags turn the gizmo about the root along the distal axis.
            Location = Target.RootResistanceCenter;
            RotateAxis = Target.DistalVectorAxisY;
            ViewportLayout.Entities.Add(ManipulatorObject);

            ViewportLayout.PreviewMouseLeftButtonDown += ViewportLayout_PreviewMouseLeftButtonDown;
            ViewportLayout.PreviewMouseMove += ViewportLayout_MouseMove;
            ViewportLayout.PreviewMouseLeftButtonUp += ViewportLayout_PreviewMouseLeftButtonUp;
        }

        private void ViewportLayout_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // A hit counts only if the entity under the cursor is a manipulator block; clicks
            // elsewhere pass through to the viewport.
            var hitIndex = ViewportLayout.GetEntityUnderMouseCursor(devDept.Graphics.RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), true);
            if (hitIndex == -1)
            {
                return;
            }

            if (!(ViewportLayout.Entities[hitIndex] is ManipulatorBlockReference))
                return;

            // The drag works in the plane normal to the rotation axis through the pivot, so cursor
            // positions in it differ only by an angle about that axis.
            _editPlane = new Plane(Location, RotateAxis);

            ViewportLayout.ScreenToPlane(devDept.Graphics.RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)),
           _editPlane, out lastPosition);

            // Capturing the mouse keeps move and up events coming while the cursor is outside the
            // viewport; Handled stops the viewport's own handling of this click.
            ViewportLayout.CaptureMouse();
            e.Handled = true;
        }
        private void ViewportLayout_MouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            // lastPosition is set only by a mouse down that hit the manipulator, so a press that
            // started elsewhere does nothing here.
            if (lastPosition == null)
                return;

            Point3D gripPosition = default;
            ViewportLayout.ScreenToPlane(devDept.Graphics.RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _editPlane, out gripPosition);
            if (gripPosition == null)
                return;

            // Signed turn from the previous point to the current one, about RotateAxis as seen
            // from Location.
            double delta = Vector3DAngleInPlaneOrientatedBy(RotateAxis, Location, lastPosition, gripPosition);
            if (delta == 0)
                return;

            // Inside the range any step is applied; MoveManipulator then trims a step that would
            // pass the limit.
            if (_degree < cyleLio.Common.Helper.RotateMaxAbsValue && _degree > -cyleLio.Common.Helper.RotateMaxAbsValue)
                MoveManipulator(delta);
            // at a limit, only allow moving back towards the range
            else if (_degree >= cyleLio.Common.Helper.RotateMaxAbsValue && delta < 0)
                MoveManipulator(delta);
            else if (_degree <= -cyleLio.Common.Helper.RotateMaxAbsValue && delta > 0)
                MoveManipulator(delta);

            // Updated even when the step was blocked, so the next step is measured from the
            // current cursor and blocked movement does not build up.
            lastPosition = gripPosition;
        }

        public void MoveManipulator(double delta)
        {
            // Marks the target as changed; each step adds to _degree before it is checked against
            // the limit.
            IsModify = true;
            // convert rad to °
            var deg = delta / Math.PI * 180;

            _degree += deg;
            if (_degree <= cyleLio.Common.Helper.RotateMaxAbsValue && _degree >= -cyleLio.Common.Helper.RotateMaxAbsValue)
            {
                ManipulatorPositionChange(delta);
                return;
            }

            int sign = delta > 0 ? 1 : -1;
            // Trims the step so it ends at the limit. With a limit of 30, _degree 28 and a step of
            // +5: _degree becomes 33, deg = (5 + 30 - 33) * 1 = 2, and _degree is set to 30. For
            // -28 and -5 the trimmed step is -2.
            deg = (Math.Abs(deg) + cyleLio.Common.Helper.RotateMaxAbsValue - Math.Abs(_degree)) * sign;
            delta = deg * Math.PI / 180;
            ManipulatorPositionChange(delta);
            _degree = cyleLio.Common.Helper.RotateMaxAbsValue * sign;
        }

        private void ViewportLayout_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // OnLeftButtonMouseUp runs only after a drag that started on the manipulator; the
            // resets always run, so each drag has its own limit.
            if (_editPlane != null && lastPosition != null)
                OnLeftButtonMouseUp();
            _editPlane = null;
            lastPosition = null;
            _degree = 0;
            ViewportLayout.ReleaseMouseCapture();
        }

        /// <summary>
        /// 以 anchor 为起点的两个单位向量的叉积在平面法向上的投影（带方向的夹角正弦）
        /// </summary>
        double Vector3DAngleInPlaneOrientatedBy(Vector3D planeNormal, Point3D anchor, Point3D start, Point3D end)
        {
            Vector3D vStart, vEnd;
            vStart = new Vector3D(anchor, start);
            vEnd = new Vector3D(anchor, end);

            vStart.Normalize();
            vEnd.Normalize();

            // With RotateRotateAxis as planeNormal, this is the sine of the turn from start to end
            // when that axis is a unit vector; MoveManipulator treats it as radians.
            return Vector3D.Dot(Vector3D.Cross(vStart, vEnd), planeNormal);
        }
        public override void Bury()
        {
            base.Bury();
            ViewportLayout.Entities.Remove(_largeCone);
            ViewportLayout.Entities.Remove(_smallCone);
            ViewportLayout.Entities.Remove(_bigSphere);
            ViewportLayout.Entities.Remove(_smallSphere);
            // Unsubscribing keeps a buried manipulator from reacting to later mouse input.
            ViewportLayout.PreviewMouseLeftButtonDown -= ViewportLayout_PreviewMouseLeftButtonDown;
            ViewportLayout.PreviewMouseMove -= ViewportLayout_MouseMove;
            ViewportLayout.PreviewMouseLeftButtonUp -= ViewportLayout_PreviewMouseLeftButtonUp;
        }
        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            // Both tubes follow a 30 degree arc of radius _largeRadius in the XY plane, with a
            // cone at each end.
            double startAngle = 0;
            double endAngle = Math.PI / 6;
            var arc = new Arc(Point3D.Origin, _largeRadius, startAngle, endAngle);

            // A small circle in the ZX plane moved to the arc's start point is swept along the arc
            // to make the tube.
            var largeCircle = new Circle(Plane.ZX, _smallRadius);
            largeCircle.Translate(new Vector3D(_largeRadius, 0, 0));
            var largeArrow = largeCircle.SweepAsMesh<DepthZeroMesh>(arc, 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            largeArrow.Rotate(startAngle, Vector3D.AxisZ);

            // Each cone is turned onto the Y axis and then about Z so its axis follows the arc's
            // tangent at the start point.
            var startCone = Mesh.CreateCone<DepthZeroMesh>(_smallRadius * 3, 0, _smallRadius * 9, 40);
            startCone.Rotate(Math.PI / 2, Vector3D.AxisY);
            startCone.Rotate(startAngle - Math.PI / 2, Vector3D.AxisZ);
            startCone.Translate(new Vector3D(Point3D.Origin, new Point3D(_largeRadius, 0, 0)));

            // The end cone is first built at the start point and then turned 30 degrees about Z,
            // which carries it to the arc's other end.
            var endCone = Mesh.CreateCone<DepthZeroMesh>(_smallRadius * 3, 0, _smallRadius * 9, 40);
            endCone.Rotate(Math.PI / 2, Vector3D.AxisY);
            endCone.Rotate(Math.PI / 2, Vector3D.AxisZ);
            endCone.Translate(new Vector3D(Point3D.Origin, new Point3D(_largeRadius, 0, 0)));
            endCone.Rotate(Math.PI / 6, Vector3D.AxisZ);

            largeArrow.MergeWith(startCone, true, true);
            largeArrow.MergeWith(endCone, true, true);

            // Same shape again at _sm times the size, merged into one mesh that takes its color
            // from its parent.
            var circle = new Circle(Plane.ZX, _smallRadius * _sm);
            circle.Translate(new Vector3D(_largeRadius, 0, 0));
            var smallArrow = circle.SweepAsMesh<DepthZeroMesh>(arc, 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            smallArrow.Rotate(startAngle, Vector3D.AxisZ);

            var smallStartCone = Mesh.CreateCone<DepthZeroMesh>(_smallRadius * _sm * 3, 0, _smallRadius * _sm * 9, 40);
            smallStartCone.Rotate(Math.PI / 2, Vector3D.AxisY);
            smallStartCone.Rotate(startAngle - Math.PI / 2, Vector3D.AxisZ);
            smallStartCone.Translate(new Vector3D(Point3D.Origin, new Point3D(_largeRadius, 0, 0)));

            var smallEndCone = Mesh.CreateCone<DepthZeroMesh>(_smallRadius * _sm * 3, 0, _smallRadius * _sm * 9, 40);
            smallEndCone.Rotate(Math.PI / 2, Vector3D.AxisY);
            smallEndCone.Rotate(Math.PI / 2, Vector3D.AxisZ);
            smallEndCone.Translate(new Vector3D(Point3D.Origin, new Point3D(_largeRadius, 0, 0)));
            smallEndCone.Rotate(Math.PI / 6, Vector3D.AxisZ);

            smallArrow.MergeWith(smallStartCone, true, true);
            smallArrow.MergeWith(smallEndCone, true, true);
            smallArrow.ColorMethod = colorMethodType.byParent;

            // Two thin spokes run from the origin to the arc's two ends, closing the sector
            // outline in _crownTipColor.
            var _b = new Circle(Plane.YZ, 0.03);
            var edge2 = new Line(Point3D.Origin, new Point3D(_largeRadius, 0, 0));
            // gap
            var _gap = _b.SweepAsMesh<DepthZeroMesh>(edge2, 0.005, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
            var gapEnd = _gap.Clone() as Mesh;
            gapEnd.Rotate(Math.PI / 6, Vector3D.AxisZ);
            _gap.MergeWith(gapEnd, true, true);
            _gap.ColorMethod = colorMethodType.byLayer;
            _gap.Color = _crownTipColor;

            // All three parts get the same two turns in the same order, about Z and then about Y,
            // so they stay aligned before Enable places them.
            largeArrow.Rotate(-0.2617993877991494, Vector3D.AxisZ);
            largeArrow.Rotate(Math.PI / 2, Vector3D.AxisY);
            smallArrow.Rotate(-0.2617993877991494, Vector3D.AxisZ);
            smallArrow.Rotate(Math.PI / 2, Vector3D.AxisY);
            _gap.Rotate(-0.2617993877991494, Vector3D.AxisZ);
            _gap.Rotate(Math.PI / 2, Vector3D.AxisY);

            // The three meshes form one block reference, so a single TransformBy moves the whole
            // gizmo.
            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, new Entity[] { largeArrow, smallArrow, _gap });
        }
        public void ManipulatorPositionChange(double delta)
        {
            // Delta holds the step in degrees, while the rotation below takes radians.
            Delta = delta / Math.PI * 180;
            Transformation t = new Rotation(delta, RotateAxis, Location);
            ManipulatorObject.TransformBy(t);
            // RelativeTransformation holds only this step, while AbsoluteTransformation holds the
            // object's total transformation after it.
            RelativeTransformation = t;

            AbsoluteTransformation = ManipulatorObject.Transformation;
            ViewportLayout.Invalidate();
        }
    }
}
