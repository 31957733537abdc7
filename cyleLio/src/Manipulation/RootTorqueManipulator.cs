/*
 * Shows a dragged rotation handle on a tooth and turns left-button drags into rotations about an
 * axis taken from the tooth's distal direction. The handle is two swept 30-degree arcs with
 * arrowheads and two radius rods, built once in local coordinates. Enable places the handle on the
 * tooth and hooks preview mouse events. Mouse down on a handle records a start point on a plane
 * normal to RotateAxis. Each move rotates by the signed angle between successive points, keeping
 * the running total within Helper.RotateMaxAbsValue degrees. Mouse up reports the drag and resets
 * the state.
 */
using System;
using System.Windows;
using System.Drawing;
using System.Windows.Input;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using cyleLio.Common;
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;

namespace cyleLio.Manipulation
{
	public class RootTorqueManipulator : ManipulatorBase
	{
		Vector3D _rotateAxis;
		Vector3D _directionAxis;
		Plane _moveRotatePlane;

		Mesh _disableManipulator;
		/// <summary>
		/// Last drag point projected onto _XYPlane, or null when no drag is in progress; it
		/// advances after every move, so each delta is incremental.
		/// </summary>
		Point3D _mouseMoveRotateStartPoint;
		/// <summary>
		/// Drag plane through Location with RotateAxis as its normal, built anew on each mouse
		/// down.
		/// </summary>
		Plane _XYPlane;

		/// <summary>
		/// _radius is the arc radius, _innerRadius the tube radius of the thin arc, and _angleRatio
		/// scales the thick arc's tube (0.1 × 3 = 0.3).
		/// </summary>
		double _radius;
		double _innerRadius;
		double _angleRatio;
		Color _colorContent;
		/// <summary>
		/// Running rotation of the current drag in degrees, reset to 0 on mouse up.
		/// </summary>
		double _currentDeltaValue;

		public Vector3D RotateAxis
		{
			get => _rotateAxis;
			set
			{
				// Change notification is raised only when the value really differs.
				if (_rotateAxis != value)
				{
					_rotateAxis = value;
					OnPropertyChanged("RotateAxis");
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
					OnPropertyChanged("DirectionAxis");
				}
			}
		}

		public Plane ParallelPlane
		{
			get => _moveRotatePlane;
			set
			{
				if (_moveRotatePlane != value)
				{
					_moveRotatePlane = value;
					OnPropertyChanged("ParallelPlane");
				}
			}
		}

        /// <summary>
        /// Builds the handle geometry here, so Enable only has to transform it into place.
        /// </summary>
        public RootTorqueManipulator(ViewportLayout viewportLayout) : base(viewportLayout)
        {
            Name = "RootTorque";
            _radius = 25;
            _innerRadius = 0.1;
            _angleRatio = 3;
            _colorContent = Color.Magenta;
            ManipulatorObject = ManipulatorCreator();
        }

        #region 初始化旋转器
        public override void Enable()
		{
			base.Enable();

			Transformation trans = new Transformation();
			// A bitwise flag test, so any Type that includes the Molar bit takes the first branch.
			if ((Target.Type & ToothType.Molar) != 0)
			{
				// Maps the local frame (AxisY, -AxisX, AxisZ at the origin) onto the tooth's
				// buccal, distal and extrusion axes, anchored at Position for molars and at
				// CutEdgeCenterPoint otherwise.
				trans.Rotation(Point3D.Origin, Vector3D.AxisY, -1 * Vector3D.AxisX, Vector3D.AxisZ, Target.Position,
						Target.BuccalVectorAxisX, Target.DistalVectorAxisY, Target.ExtrusionVectorAxisZ);
			}
			else
			{
				trans.Rotation(Point3D.Origin, Vector3D.AxisY, -1 * Vector3D.AxisX, Vector3D.AxisZ, Target.CutEdgeCenterPoint,
						Target.BuccalVectorAxisX, Target.DistalVectorAxisY, Target.ExtrusionVectorAxisZ);
			}

			ManipulatorObject.TransformBy(trans);

			// 调整宏观ROOT旋转器的位置为病灶牙的位置。
			Location = Target.Position;

			// 调整旋转轴，使得三维坐标系的对象的旋转有效，修正旋转器图形的方向。
			Vector3D distalVectorAxisY = AdjustTargetDistalVector();

			// Upper teeth rotate about the adjusted distal vector and lower teeth about its
			// negation.
			RotateAxis = Target.Location == DentalUpperLowerKind.Upper ? distalVectorAxisY : -1 * distalVectorAxisY;

            ViewportLayout.Entities.Add(ManipulatorObject);

			// Preview events let the handle see clicks before other handlers on the viewport.
			AddMouseLeftButtonDownHandler(ViewportLayout, new MouseButtonEventHandler(OnManipulatorMouseDown));
			AddMouseMoveHandler(ViewportLayout, new MouseEventHandler(OnManipulatorMouseMove));
			AddMouseLeftButtonUpHandler(ViewportLayout, new MouseButtonEventHandler(OnManipulatorMouseUp));
		}
		#endregion

        #region 移除旋转器及其鼠标事件
        public override void Bury()
		{
			base.Bury();

			ViewportLayout.Entities.Remove(_disableManipulator);

			// New delegate instances still detach the handlers, because delegates with the same
			// target and method compare equal.
			RemoveMouseLeftButtonDownHandler(ViewportLayout, new MouseButtonEventHandler(OnManipulatorMouseDown));
			RemoveMouseMoveHandler(ViewportLayout, new MouseEventHandler(OnManipulatorMouseMove));
			RemoveMouseLeftButtonUpHandler(ViewportLayout, new MouseButtonEventHandler(OnManipulatorMouseUp));
		}
		#endregion

		#region 旋转器鼠标事件
		void OnManipulatorMouseDown(object sender, MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);

			int idx =
				ViewportLayout.GetEntityUnderMouseCursor(GetMousePosition(e, ViewportLayout).ConvertPoint(), true);

			// -1 means no entity is under the cursor.
			if (idx == -1)
				return;

			Entity ent = ViewportLayout.Entities[idx];
			// A drag starts only when a ManipulatorBlockReference is hit.
			if (!(ent is ManipulatorBlockReference))
				return;

			_XYPlane = new Plane(Location, RotateAxis);

			ViewportLayout.ScreenToPlane(GetMousePosition(e, ViewportLayout).ConvertPoint(), _XYPlane, out _mouseMoveRotateStartPoint);

			CaptureMouse(ViewportLayout);

			// Marks the press handled so later handlers do not also act on it.
			SetHandled(e, true);
		}

		void OnManipulatorMouseMove(object sender, MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (GetLeftButtonState(e) != MouseButtonState.Pressed)
				return;

			// Null unless a drag was started on a handle.
			if (_mouseMoveRotateStartPoint == null)
				return;

			ViewportLayout.ScreenToPlane(GetMousePosition(e, ViewportLayout).ConvertPoint(), _XYPlane, out Point3D currentMousePoint);

			if (currentMousePoint == null)
				return;

			double delta = ComputeRotationDelta(RotateAxis, Location, _mouseMoveRotateStartPoint, currentMousePoint);

			// A zero delta returns before the start point moves, so the motion carries over to the
			// next event.
			if (delta == 0)
				return;

			// 判断最大最小显示值
			if (_currentDeltaValue < Common.Helper.RotateMaxAbsValue && _currentDeltaValue > -Common.Helper.RotateMaxAbsValue)
			{
				MoveManipulator(delta);
			}
			else if (_currentDeltaValue >= Common.Helper.RotateMaxAbsValue && delta < 0)
			{ // 最大值
				MoveManipulator(delta);
			}
			else if (_currentDeltaValue <= -Common.Helper.RotateMaxAbsValue && delta > 0)
			{// 最小值
				MoveManipulator(delta);
			}

			// The start point also advances when a delta was refused at the limit, so that motion
			// is dropped rather than stored.
			_mouseMoveRotateStartPoint = currentMousePoint;
		}

		/// <summary>
		/// Adds delta to the running total and rotates by it, cutting the step so the total stops
		/// exactly at the limit. Example with a limit of 30: a total of 28 and a step of 5 degrees
		/// gives 33, so (5+30)-33 = 2 degrees is applied and the total is set to 30.
		/// </summary>
		public void MoveManipulator(double delta)
		{
			IsModify = true;

			double deltaAngle = delta * 180 / Math.PI;  
			_currentDeltaValue += deltaAngle;

			if (_currentDeltaValue <= Common.Helper.RotateMaxAbsValue && _currentDeltaValue >= -Common.Helper.RotateMaxAbsValue)
			{
				ManipulatorPositionChange(delta);
				return;
			}

			int signValue;
			if (delta > 0)
				signValue = 1;
			else
				signValue = -1;

			// Reduces to the room left before the limit, signed like delta.
			deltaAngle = ((Math.Abs(deltaAngle) + Common.Helper.RotateMaxAbsValue) - Math.Abs(_currentDeltaValue)) * signValue;
			delta = deltaAngle * Math.PI / 180;
			ManipulatorPositionChange(delta);
			_currentDeltaValue = signValue * Common.Helper.RotateMaxAbsValue;  // 直接将角度值限制为最大值（负数取负，正数取正）。
		}

		void OnManipulatorMouseUp(object sender, MouseButtonEventArgs e)
		{
			// OnLeftButtonMouseUp runs only if a drag actually started.
			if (_XYPlane != null && _mouseMoveRotateStartPoint != null)
			{
				OnLeftButtonMouseUp();
			}

			_XYPlane = null;
			_mouseMoveRotateStartPoint = null;
			_currentDeltaValue = 0;
			ReleaseMouseCapture(ViewportLayout);
		}

		/// <summary>
		/// Normalises the vectors from the centre to the previous and current points. Their cross
		/// product dotted with the axis gives, for a unit axis, the sine of the signed angle, which
		/// is close to the angle in radians for small steps.
		/// </summary>
		double ComputeRotationDelta(Vector3D axis, Point3D movePoint1, Point3D movePoint2, Point3D currentMousePoint)
		{
			Vector3D vec1 = new Vector3D(movePoint1, movePoint2);
			Vector3D vec2 = new Vector3D(movePoint1, currentMousePoint);

			vec1.Normalize();
			vec2.Normalize();

			return Vector3D.Dot(Vector3D.Cross(vec1, vec2), axis);
		}

		protected override ManipulatorBlockReference ManipulatorCreator()
		{
			double startAngle = 0;
			double endAngle = 0.5235987755982988;
			// The sweep path is a 30-degree arc in the XY plane, from angle 0 to π/6.
			Arc arc = new Arc(Point3D.Origin, _radius, startAngle, endAngle);

			// 外侧弧形及两端的箭头
			Circle outerCircle = new Circle(Plane.ZX, _innerRadius);
			outerCircle.Translate(new Vector3D(_radius, 0, 0));
			Mesh outerArcMesh = outerCircle.SweepAsMesh<DepthZeroMesh>(arc, 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
			outerArcMesh.Rotate(startAngle, Vector3D.AxisZ);

			// Arrowhead with a base 3 times the tube radius and a height 9 times it.
			Mesh outerStartCone = Mesh.CreateCone<DepthZeroMesh>(_innerRadius * 3d, 0, _innerRadius * 9d, 40);
			// The two rotations turn the cone from +Z to -Y, so at the arc start it points
			// backward along the tangent.
			outerStartCone.Rotate(1.5707963267948966, Vector3D.AxisY);
			outerStartCone.Rotate(startAngle - 1.5707963267948966, Vector3D.AxisZ);
			outerStartCone.Translate(new Vector3D(Point3D.Origin, new Point3D(_radius, 0, 0)));

			Mesh outerEndCone = Mesh.CreateCone<DepthZeroMesh>(_innerRadius * 3d, 0, _innerRadius * 9d, 40);
			outerEndCone.Rotate(1.5707963267948966, Vector3D.AxisY);
			// Points along +Y, then the rotation by endAngle carries it to the arc end along the
			// tangent.
			outerEndCone.Rotate(1.5707963267948966, Vector3D.AxisZ);
			outerEndCone.Translate(new Vector3D(Point3D.Origin, new Point3D(_radius, 0, 0)));
			outerEndCone.Rotate(endAngle, Vector3D.AxisZ);

			outerArcMesh.MergeWith(outerStartCone, true, true);
			outerArcMesh.MergeWith(outerEndCone, true, true);

			// 内侧弧形及两端的箭头
			Circle innerCircle = new Circle(Plane.ZX, _innerRadius * _angleRatio);
			innerCircle.Translate(new Vector3D(_radius, 0, 0));
			Mesh innerArcMesh = innerCircle.SweepAsMesh<DepthZeroMesh>(arc, 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
			innerArcMesh.Rotate(startAngle, Vector3D.AxisZ);

			Mesh innerStartCone = Mesh.CreateCone<DepthZeroMesh>(_innerRadius * _angleRatio * 3d, 0, _innerRadius * _angleRatio * 9d, 40);
			innerStartCone.Rotate(1.5707963267948966, Vector3D.AxisY);
			innerStartCone.Rotate(startAngle - 1.5707963267948966, Vector3D.AxisZ);
			innerStartCone.Translate(new Vector3D(Point3D.Origin, new Point3D(_radius, 0, 0)));

			Mesh innerEndCone = Mesh.CreateCone<DepthZeroMesh>(_innerRadius * _angleRatio * 3d, 0, _innerRadius * _angleRatio * 9d, 40);
			innerEndCone.Rotate(1.5707963267948966, Vector3D.AxisY);
			innerEndCone.Rotate(1.5707963267948966, Vector3D.AxisZ);
			innerEndCone.Translate(new Vector3D(Point3D.Origin, new Point3D(_radius, 0, 0)));
			innerEndCone.Rotate(endAngle, Vector3D.AxisZ);

			innerArcMesh.MergeWith(innerStartCone, true, true);
			innerArcMesh.MergeWith(innerEndCone, true, true);
			innerArcMesh.ColorMethod = colorMethodType.byParent;

			// 弧形两端的半径连线
			Circle axisCircle = new Circle(Plane.YZ, 0.03);
			Line axisLine = new Line(Point3D.Origin, new Point3D(_radius, 0, 0));
			Mesh axisMesh = axisCircle.SweepAsMesh<DepthZeroMesh>(axisLine, 0.005, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);

			Mesh endAxisMesh = axisMesh.Clone() as Mesh;
			endAxisMesh.Rotate(endAngle, Vector3D.AxisZ);
			axisMesh.MergeWith(endAxisMesh, true, true);
			axisMesh.ColorMethod = colorMethodType.byLayer;
			axisMesh.Color = _colorContent;

			// Turning by -15 degrees centres the arc on local X; the -90-degree turn about Y then
			// carries it onto +Z, in the YZ plane.
			outerArcMesh.Rotate(-0.2617993877991494, Vector3D.AxisZ);
			outerArcMesh.Rotate(-1.5707963267948966, Vector3D.AxisY);

			innerArcMesh.Rotate(-0.2617993877991494, Vector3D.AxisZ);
			innerArcMesh.Rotate(-1.5707963267948966, Vector3D.AxisY);

			axisMesh.Rotate(-0.2617993877991494, Vector3D.AxisZ);
			axisMesh.Rotate(-1.5707963267948966, Vector3D.AxisY);

			// The three meshes become one block reference named after Name.
			return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, new Entity[]
			{
				outerArcMesh,
				innerArcMesh,
				axisMesh
			});
		}
		#endregion

		/// <summary>
		/// Delta holds the step in degrees. RelativeTransformation holds this step only, while
		/// AbsoluteTransformation holds the handle's whole accumulated transform.
		/// </summary>
		public void ManipulatorPositionChange(double delta)
		{
			Delta = delta * 180 / Math.PI;

			Rotation rotateTransformation = new Rotation(delta, RotateAxis, Location);

			ManipulatorObject.TransformBy(rotateTransformation);
			RelativeTransformation = rotateTransformation;
			AbsoluteTransformation = ManipulatorObject.Transformation;

			ViewportLayout.Invalidate();
		}

        #region 添加鼠标事件
        /// <summary>
        /// These helpers take object and cast it, so a non-UIElement argument throws
        /// InvalidCastException.
        /// </summary>
        static void AddMouseLeftButtonDownHandler(object element, object handler)
		{
			((UIElement)element).PreviewMouseLeftButtonDown += (MouseButtonEventHandler)handler;
		}

		static void AddMouseMoveHandler(object element, object handler)
		{
			((UIElement)element).PreviewMouseMove += (MouseEventHandler)handler;
		}

		static void AddMouseLeftButtonUpHandler(object element, object handler)
		{
			((UIElement)element).PreviewMouseLeftButtonUp += (MouseButtonEventHandler)handler;
		}
        #endregion

        #region 移除鼠标事件
        static void RemoveMouseLeftButtonDownHandler(object element, object handler)
		{
			((UIElement)element).PreviewMouseLeftButtonDown -= (MouseButtonEventHandler)handler;
		}

		static void RemoveMouseMoveHandler(object element, object handler)
		{
			((UIElement)element).PreviewMouseMove -= (MouseEventHandler)handler;
		}

		static void RemoveMouseLeftButtonUpHandler(object element, object handler)
		{
			((UIElement)element).PreviewMouseLeftButtonUp -= (MouseButtonEventHandler)handler;
		}
		#endregion

		/// <summary>
		/// The position is relative to relativeTo, the viewport in every call here.
		/// </summary>
		static System.Windows.Point GetMousePosition(object eventArgs, object relativeTo)
		{
			return ((MouseEventArgs)eventArgs).GetPosition((IInputElement)relativeTo);
		}

		static bool CaptureMouse(object element)
		{
			return ((UIElement)element).CaptureMouse();
		}

		static void SetHandled(object eventArgs, bool handled)
		{
			((RoutedEventArgs)eventArgs).Handled = handled;
		}

		static MouseButtonState GetLeftButtonState(object eventArgs)
		{
			return ((MouseEventArgs)eventArgs).LeftButton;
		}

		static void ReleaseMouseCapture(object element)
		{
			((UIElement)element).ReleaseMouseCapture();
		}
	}
}
