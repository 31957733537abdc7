/*
 * Gives a drag handle that moves a target tooth along one of its local axes. Enable places a
 * double-headed arrow block at the target, turns it onto the chosen axis and hooks the viewport's
 * preview mouse events. Mouse down on the handle records a plane normal to Direction and a plane
 * facing the camera. Each mouse move projects the cursor onto the camera-facing plane, measures
 * the change in signed distance from the normal plane, clamps it and hands it to MoveManipulator,
 * which bounds the total offset before ManipulatorPositionChange applies it. Mouse up reports the
 * drag and resets the state, and Bury unhooks the events.
 */
using devDept.Eyeshot;
using System;
using System.Windows.Input;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Linq;
using cyleLio.Core.Model;
using devDept.Graphics;
using cymeTo.Core.Extensions;
using cyleLio.Common;
using cyleLio.Model;
using cyleLio;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;
namespace cyleLio.Manipulation
{
    /// <summary>
    /// 平移组件类
    /// </summary>
    public class TranslateManipulator : ManipulatorBase
    {
        /// <summary>
        /// Set by Enable and read by ManipulatorPositionChange, which runs the IPR space check only
        /// for the mesial/distal type.
        /// </summary>
        ManipulatorType _manipulatorType;
        Vector3D _direction;
        double _minorRadius;
        double _expandParam;
        double _length;
        /// <summary>
        /// Set only in the mesial/distal case of Enable; together with a non-null _curve it makes
        /// each step follow the curve.
        /// </summary>
        bool _followCurve;
        Curve _curve;
        /// <summary>
        /// The cursor point on _dragPlane from the previous event. Null between drags, and mouse
        /// moves are ignored while it is null.
        /// </summary>
        Point3D _lastPoint;
        /// <summary>
        /// Passes through Location with Direction as its normal, so DistanceTo gives a point's
        /// signed position along the drag axis.
        /// </summary>
        Plane _plane;
        /// <summary>
        /// Faces the camera, so the cursor can always be projected onto it whatever the view angle.
        /// </summary>
        Plane _dragPlane;
        /// <summary>
        /// Travel accumulated since mouse down, kept within plus or minus
        /// Helper.TranslationMaxValue and reset to zero on mouse up.
        /// </summary>
        double _offset;

        /// <summary>
        /// 平移的方向
        /// </summary>
        public Vector3D Direction
        {
            get
            {
                // Defaults to the X axis, so the arrow built in the constructor, before Enable
                // assigns a tooth axis, lies along X.
                if (_direction == null)
                {
                    _direction = Vector3D.AxisX;
                }
                return _direction;
            }
            set
            {
                if (_direction != value)
                {
                    _direction = value;
                    OnPropertyChanged(GetString(90122));
                }
            }
        }

        /// <summary>
        /// The minor radius of the arrow. This affects the size and appearance.
        /// </summary>
        public double MinorRadius
        {
            get
            {
                return _minorRadius;
            }
            set
            {
                if (_minorRadius != value)
                {
                    _minorRadius = value;
                    OnPropertyChanged(GetString(89840));
                }
            }
        }

        public double ExpandParam
        {
            get
            {
                return _expandParam;
            }
            set
            {
                if (_expandParam != value)
                {
                    _expandParam = value;
                    OnPropertyChanged(GetString(89944));
                }
            }
        }

        public double Length
        {
            get
            {
                return _length;
            }
            set
            {
                if (_length != value)
                {
                    _length = value;
                    OnPropertyChanged(GetString(90144));
                }
            }
        }

        /// <summary>
        /// The size properties are set before ManipulatorCreator because it reads them to build the
        /// arrow meshes.
        /// </summary>
        public TranslateManipulator(ViewportLayout viewportLayout) : base(viewportLayout)
        {
            Name = "Translation";
            MinorRadius = 0.1;
            ExpandParam = 3;
            Length = 10;
            ManipulatorObject = ManipulatorCreator();
        }

        /// <summary>
        /// Enable a manipulator
        /// </summary>
        public override void Enable(ManipulatorType manipulatorType, ToothBlockReference tooth, Curve curve = null)
        {
            _manipulatorType = manipulatorType;
            // The curve is not passed to the base class; only the mesial/distal case keeps it
            // here.
            base.Enable(manipulatorType, tooth, null);
            Transformation worldRelativeLocal = new Transformation();
            switch (manipulatorType)
            {
                case ManipulatorType.TranslationExtruOrIntru:
                    // Maps a local frame onto the tooth frame at Target.Position. The arrow, built
                    // along X, is the third local axis here, so it ends up along the extrusion
                    // axis.
                    worldRelativeLocal.Rotation(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisY, Vector3D.AxisX, Target.Position, Target.BuccalVectorAxisX, Target.DistalVectorAxisY, Target.ExtrusionVectorAxisZ);
                    Direction = Target.ExtrusionVectorAxisZ;
                    break;
                case ManipulatorType.TranslationBuccalOrLingual:
                    worldRelativeLocal.Rotation(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ, Target.Position, Target.BuccalVectorAxisX, Target.DistalVectorAxisY, Target.ExtrusionVectorAxisZ);
                    Direction = Target.BuccalVectorAxisX;
                    break;
                case ManipulatorType.TranslationMesialOrDistal:
                    // Here local -X maps to the distal axis, so the double-headed arrow lies along
                    // the distal axis.
                    worldRelativeLocal.Rotation(Point3D.Origin, Vector3D.AxisY, -1 * Vector3D.AxisX, Vector3D.AxisZ, Target.Position, Target.BuccalVectorAxisX, Target.DistalVectorAxisY, Target.ExtrusionVectorAxisZ);
                    Direction = Target.DistalVectorAxisY;
                    _curve = curve;
                    _followCurve = true;
                    break;
                default:
                    // Any other type throws before the handle is added or the handlers are
                    // attached.
                    throw new Exception(GetString(90186));
            }
            ManipulatorObject.TransformBy(worldRelativeLocal);
            ViewportLayout.Entities.Add(ManipulatorObject);
            // These handlers stay attached until Bury removes them.
            ViewportLayout.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnViewportMouseDown);
            ViewportLayout.PreviewMouseMove += new MouseEventHandler(OnViewportMouseMove);
            ViewportLayout.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(OnViewportMouseUp);
        }

        public override void Bury()
        {
            // Removing a new delegate works because delegates compare equal by target and method.
            ViewportLayout.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(OnViewportMouseDown);
            ViewportLayout.PreviewMouseMove -= new MouseEventHandler(OnViewportMouseMove);
            ViewportLayout.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(OnViewportMouseUp);
            base.Bury();
        }

        private void OnViewportMouseDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            int index = ViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), true);
            // Returns when nothing is under the cursor or the hit is not the handle block. In that
            // case no drag state is set and the mouse is not captured.
            if (index == -1)
            {
                return;
            }
            if (!(ViewportLayout.Entities[index] is ManipulatorBlockReference))
            {
                return;
            }
            _plane = new Plane(Location, Direction);
            // The starting cursor point goes into _lastPoint so the first move has a reference.
            _dragPlane = new Plane(Location, ViewportLayout.Camera.FarPlane.AxisZ);
            ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _dragPlane, out _lastPoint);
            ViewportLayout.CaptureMouse();
            e.Handled = true;
        }

        private void OnViewportMouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            if (_lastPoint == null)
            {
                return;
            }
            Point3D mousePoint;
            ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _dragPlane, out mousePoint);
            if (mousePoint == null)
            {
                return;
            }
            // This is the change in position along the axis. Example: from 2.00 to 2.25 gives
            // 0.25, which is clamped to 0.1, so one event never moves more than 0.1 units.
            double delta = _plane.DistanceTo(mousePoint) - _plane.DistanceTo(_lastPoint);
            if (delta > 0.1)
            {
                delta = 0.1;
            }
            if (delta < -0.1)
            {
                delta = -0.1;
            }
            // Inside the bounds any step is applied. At or beyond a bound, only steps back toward
            // zero are applied.
            if (_offset < Helper.TranslationMaxValue && _offset > -Helper.TranslationMaxValue)
            {
                MoveManipulator(delta);
            }
            else if (_offset >= Helper.TranslationMaxValue && delta < 0.0)
            {
                MoveManipulator(delta);
            }
            else if (_offset <= -Helper.TranslationMaxValue && delta > 0.0)
            {
                MoveManipulator(delta);
            }
            // The point is updated even when the step was refused, so the next delta is measured
            // from here.
            _lastPoint = mousePoint;
        }

        /// <summary>
        /// Move the Manipulator to the mouse position.
        /// </summary>
        /// <param name="delta">The real distance that mouse moved.</param>
        public void MoveManipulator(double delta)
        {
            // When a step would cross the bound, only the part up to the bound is applied. Example
            // with a bound of 5: offset 4.95 plus delta 0.1 gives 5.05. The applied step becomes
            // (0.1 + 5 - 5.05) = 0.05, and the offset is pinned at 5.
            IsModify = true;
            _offset += delta;
            if (_offset <= Helper.TranslationMaxValue && _offset >= -Helper.TranslationMaxValue)
            {
                ManipulatorPositionChange(delta);
                return;
            }
            int sign = delta > 0.0 ? 1 : -1;
            delta = (Math.Abs(delta) + Helper.TranslationMaxValue - Math.Abs(_offset)) * sign;
            ManipulatorPositionChange(delta);
            _offset = Helper.TranslationMaxValue * sign;
        }

        private void OnViewportMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Both are set only after a mouse down on the handle, so a release without a drag
            // reports nothing.
            if (_plane != null && _lastPoint != null)
            {
                OnLeftButtonMouseUp();
            }
            _offset = 0.0;
            _plane = null;
            _lastPoint = null;
            ViewportLayout.ReleaseMouseCapture();
        }

        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            // A thin arrow with shaft radius MinorRadius, length Length and a head three times as
            // wide and nine times as long. A copy is turned half a turn about a perpendicular and
            // merged in, giving heads at both ends.
            Mesh mesh = Mesh.CreateArrow<DepthZeroMesh>(Point3D.Origin, Direction, MinorRadius, Length, MinorRadius * 3.0, MinorRadius * 9.0, 40, Mesh.natureType.Smooth, Mesh.edgeStyleType.None);
            Mesh src = (Mesh)mesh.Clone();
            src.Rotate(Math.PI, Direction.FindAnyPerpendicular(), Point3D.Origin);
            mesh.MergeWith(src, true, true);
            // A second double-headed arrow of the same length, ExpandParam times thicker. With the
            // defaults its shaft radius is 0.3 against 0.1. It takes its colour from the parent
            // block.
            Mesh mesh3 = Mesh.CreateArrow<DepthZeroMesh>(Point3D.Origin, Direction, MinorRadius * ExpandParam, Length, MinorRadius * 3.0 * ExpandParam, MinorRadius * 9.0 * ExpandParam, 40, Mesh.natureType.Smooth, Mesh.edgeStyleType.None);
            Mesh mesh2 = mesh3.Clone() as Mesh;
            mesh2.Rotate(Math.PI, Direction.FindAnyPerpendicular(), Point3D.Origin);
            mesh3.MergeWith(mesh2, true, true);
            mesh3.ColorMethod = colorMethodType.byParent;
            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, new Entity[] { mesh, mesh3 });
        }

        /// <summary>
        /// 平移移动件位置
        /// </summary>
        public void ManipulatorPositionChange(double delta)
        {
            // Delta is stored before the IPR check, so a refused step still updates Delta.
            Delta = delta;
            // For mesial/distal moves, the whole step is refused when the IPR space in the
            // direction of travel is at or below -0.5.
            if (_manipulatorType == ManipulatorType.TranslationMesialOrDistal && GetIprSpace(delta) <= -0.5)
            {
                return;
            }
            Transformation transformation = new Translation(Direction * Delta);
            if (_followCurve && _curve != null)
            {
                // The facial axis point is cloned so the tooth's own point stays unchanged.
                Point3D facialPoint = Target.EntityRefed.FacialAxisPoint.Clone() as Point3D;
                double paramm;
                _curve.ClosestPointTo(facialPoint, out paramm);
                Point3D start = _curve.PointAt(paramm);
                facialPoint.TransformBy(transformation);
                _curve.Project(facialPoint, out paramm);
                Point3D end = _curve.PointAt(paramm);
                // The straight step is replaced by the chord between the curve points nearest the
                // point before and after the step, so the tooth moves along the curve.
                transformation = new Translation(new Vector3D(start, end));
            }
            ManipulatorObject.TransformBy(transformation);
            // The relative transformation holds only this step. The absolute one is the block's
            // accumulated transformation.
            RelativeTransformation = transformation;
            AbsoluteTransformation = ManipulatorObject.Transformation;
            ViewportLayout.Invalidate();
        }

        /// <summary>
        /// 平移组件获取IPR间隙
        /// </summary>
        private double GetIprSpace(double delta)
        {
            // Example: tooth 10 is upper and inside 9 to 24, so a positive delta checks site 9 and
            // a negative delta checks site 10. Tooth 3 is outside that range, so a positive delta
            // checks site 3.
            int value = Convert.ToInt32(Target.EntityRefed.Num);
            // Tooth numbers 1 to 16 are upper (isUpper) and 17 and above lower;
            // together with the 9 to 24 range, the direction sign picks which neighbouring IPR
            // site index lies in the direction of travel.
            bool isUpper = value <= 16;
            int iprNum;
            if (value >= 9 && value <= 24)
            {
                if (delta > 0.0)
                {
                    iprNum = isUpper ? (value - 1) : value;
                }
                else
                {
                    iprNum = isUpper ? value : (value - 1);
                }
            }
            else
            {
                if (delta > 0.0)
                {
                    iprNum = isUpper ? value : (value - 1);
                }
                else
                {
                    iprNum = isUpper ? (value - 1) : value;
                }
            }
            // SingleOrDefault throws if several sites share the number.
            IPRSiteInfo iPRSiteInfo = Helper.GetMainWindow().VM.DentureViewerVM.IPRSpaceManager.IPRSiteInfos.Where(t => Convert.ToInt32(t.Number) == iprNum).SingleOrDefault();
            if (iPRSiteInfo == null)
            {
                // A missing site returns 0, which passes the -0.5 check, so the move is allowed.
                return 0.0;
            }
            return iPRSiteInfo.TrueValue;
        }

        /// <summary>
        /// Turns the numeric ids used above into the property-change names and the exception
        /// message.
        /// </summary>
        private static string GetString(int id)
        {
            return (string)b9YHCTK85IKoJpLjyj.X81rrb8acXynQBcdwt.MLtfBL1f6D(id);
        }
    }
}
