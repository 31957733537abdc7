/*
 * Provides a draggable yellow-green handle for one arch control point that moves only along its
 * Direction. Enable places the handle at a point and adds it to the viewport. After
 * RegisteredEvent hooks the preview mouse events, a left-button press on a manipulator block
 * starts a drag, and each move turns the pointer's travel into a distance along Direction and
 * translates the handle. Release fires the base mouse-up callback and clears the drag state, and
 * Bury detaches the mouse handlers after the base teardown.
 */
using devDept.Eyeshot;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Core.Model;
using cyleLio.Model;
using Plane = devDept.Geometry.Plane;
using Point = System.Windows.Point;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;

namespace cyleLio.Manipulation.Arch
{
    public class ArchControlPointManipulator : ManipulatorBase
    {
        private Vector3D _direction;
        private double _minorRadius;
        private double _expandParam;
        private double _length;
        public int Index { get; set; }
        public Vector3D Direction
        {
            get
            {
                // A null direction falls back to the X axis, so reading Direction before Enable
                // still returns a usable vector.
                if (_direction == null)
                    _direction = Vector3D.AxisX;
                return _direction;
            }
            set
            {
                if (_direction != value)
                {
                    _direction = value;
                    OnPropertyChanged("Direction");
                }
            }
        }
        public double MinorRadius
        {
            get { return _minorRadius; }
            set
            {
                if (_minorRadius != value)
                {
                    _minorRadius = value;
                    OnPropertyChanged("MinorRadius");
                }
            }
        }
        public double ExpandParam
        {
            get { return _expandParam; }
            set
            {
                if (_expandParam == value) return;
                _expandParam = value;
                OnPropertyChanged("ExpandParam");
            }
        }
        public double Length
        {
            get { return _length; }
            set
            {
                if (_length == value) return;
                _length = value;
                OnPropertyChanged("Length");
            }
        }
        /// <summary>
        /// Name must be set before ManipulatorCreator runs, because it is used as both the block
        /// name and the entity data; the handle block is created here, and Enable only moves and
        /// adds it.
        /// </summary>
        public ArchControlPointManipulator(ViewportLayout viewportLayout) : base(viewportLayout)
        {
            Name = "archPoint" + Id;
            RenderColor = System.Drawing.Color.FromArgb(70, System.Drawing.Color.YellowGreen);
            Length = 10;
            MinorRadius = 0.1;
            ExpandParam = 3;
            ManipulatorObject = ManipulatorCreator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Enable(Point3D location, Vector3D direction, int index)
        {
            Location = location;
            Direction = direction;
            Index = index;
            // The handle's joints are built around the origin, so a pure translation by the
            // location's coordinates places the handle on the control point.
            var transForm = new Transformation();
            transForm.Translation(Location.X, Location.Y, Location.Z);
            ManipulatorObject.TransformBy(transForm);
            ViewportLayout.Entities.Add(ManipulatorObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Bury()
        {
            base.Bury();
            UnRegisteredEvent();
        }
        private Point3D _downPoint;
        private Plane _applyPlane;
        private Plane _dragPlane;
        private double _resideLength;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MouseDownEventHandler(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            var entityHandle = ViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), true);
            // -1 means nothing is under the cursor; presses that miss, or hit other entity types,
            // return with e.Handled still false and reach other handlers.
            if (entityHandle == -1) return;
            if (!(ViewportLayout.Entities[entityHandle] is ManipulatorBlockReference))
                return;
            // The plane's normal is Direction, so distances to it measure position along the one
            // axis the handle may move on.
            _applyPlane = new Plane(Location, Direction);
            // Mouse points are projected on a plane through the handle parallel to the camera far
            // plane; down and move events must use the same depth, or deltas mix depths.
            _dragPlane = new Plane(Location, ViewportLayout.Camera.FarPlane.AxisZ);
            ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _dragPlane, out _downPoint);
            // Capturing the mouse keeps move and up events arriving even if the pointer leaves the
            // viewport mid-drag.
            ViewportLayout.CaptureMouse();
            e.Handled = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MouseMoveEventHandler(object sender, MouseEventArgs e)
        {
            Point3D mouseMovePnt;
            base.OnMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            // _downPoint is null until a press hits a manipulator and again after release, so
            // moving with the button held but no drag started does nothing.
            if (_downPoint == null)
                return;
            ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _dragPlane, out mouseMovePnt);
            if (mouseMovePnt == null)
                return;
            // Only travel along Direction counts: with Direction along Z and the handle at z=0, a
            // down point at z=2 and a move point at z=2.5 give a delta of 0.5, while sideways
            // motion within the drag plane gives 0.
            var delta = _applyPlane.DistanceTo(mouseMovePnt) - _applyPlane.DistanceTo(_downPoint);
            MoveManipulator(delta);
            // Storing the new point makes each delta incremental, matching the relative
            // translation applied on every move.
            _downPoint = mouseMovePnt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MoveManipulator(double delta)
        {
            IsModify = true;
            ManipulatorPositionChange(delta);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MouseUpEventHandler(object sender, MouseButtonEventArgs e)
        {
            // The mouse-up callback fires only when a drag was actually started by a press on a
            // manipulator.
            if (_applyPlane != null && _downPoint != null)
                OnLeftButtonMouseUp();
            _resideLength = 0;
            _applyPlane = null;
            _downPoint = null;
            ViewportLayout.ReleaseMouseCapture();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisteredEvent()
        {
            // Removing before adding leaves each handler attached once, even when this is called
            // repeatedly.
            ViewportLayout.PreviewMouseLeftButtonDown -= MouseDownEventHandler;
            ViewportLayout.PreviewMouseMove -= MouseMoveEventHandler;
            ViewportLayout.PreviewMouseLeftButtonUp -= MouseUpEventHandler;
            ViewportLayout.PreviewMouseLeftButtonDown += MouseDownEventHandler;
            ViewportLayout.PreviewMouseMove += MouseMoveEventHandler;
            ViewportLayout.PreviewMouseLeftButtonUp += MouseUpEventHandler;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnRegisteredEvent()
        {
            ViewportLayout.PreviewMouseLeftButtonDown -= MouseDownEventHandler;
            ViewportLayout.PreviewMouseLeftButtonUp -= MouseUpEventHandler;
            ViewportLayout.PreviewMouseMove -= MouseMoveEventHandler;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            // Both joints are centred at the origin; the sphere takes its color from its parent
            // block reference.
            var cylinder = new Joint(Point3D.Origin, 0.3, 1);
            var sphere = new Joint(Point3D.Origin, 0.8, 3) { ColorMethod = colorMethodType.byParent };
            var manipulator = BuildManipulatorBlockReference(this.Name, ViewportLayout.Blocks, new Entity[] { new DepthZeroJoint(cylinder), new DepthZeroJoint(sphere) });
            manipulator.EntityData = this.Name;
            return manipulator;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ManipulatorPositionChange(double delta)
        {
            Transformation relativeTransform;
            Delta = delta;
            relativeTransform = new Translation(Direction * Delta);
            ManipulatorObject.TransformBy(relativeTransform);
            // Location moves with the handle, so the next mouse-down builds its planes at the
            // handle's current position.
            Location.TransformBy(relativeTransform);
            // RelativeTransformation holds only this step, while AbsoluteTransformation takes the
            // block's accumulated transformation.
            RelativeTransformation = relativeTransform;
            AbsoluteTransformation = ManipulatorObject.Transformation;
            ViewportLayout.Invalidate();
        }

    }
}
