/*
 * Rotates a target about its buccal X axis when the user drags a ring-shaped handle in the
 * viewport. Enable maps the handle from its own frame onto the target's frame, adds it to the
 * viewport entities and hooks the preview mouse events. A left press on a manipulator block starts
 * a drag on a plane through Location whose normal is RotateAxis. Each move projects the cursor
 * onto that plane, turns the change into a signed angle, and lets MoveManipulator clamp the
 * running total for the drag. ManipulatorPositionChange then rotates the handle and records Delta
 * and the transformations. Mouse up resets the drag state, and Bury unhooks the handlers.
 */
using cyleLio.Core;
using cyleLio.Core.Model;
using cyleLio.Model;
using cyleLio.Common;

using System;

using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Drawing;
using System.Windows.Input;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using devDept.Eyeshot;
using devDept.Graphics;
using ManipulatorBlockReference = cyleLio.Core.Model.ManipulatorBlockReference;

namespace cyleLio.Manipulation
{
	public class AngulateManipulator : ManipulatorBase
	{
		#region Defined Property

		/// <summary>
		/// Ring radius in model units; it sets the arc radius and where the arrowheads and cross
		/// arms end.
		/// </summary>
		private double m_Radius;
		/// <summary>
		/// Tube radius of the thin ring; the thick ring uses this times m_ScaleFactor, so 0.1 * 3 =
		/// 0.3.
		/// </summary>
		private double m_TubeRadius;
		private double m_ScaleFactor;
		private Color m_Color;
		/// <summary>
		/// Last cursor point projected on _mousePlane; null means no drag started on the
		/// manipulator.
		/// </summary>
		private Point3D _mouseOldPosition;
		/// <summary>
		/// Drag plane, built on mouse down through Location with RotateAxis as its normal.
		/// </summary>
		private Plane _mousePlane;
		/// <summary>
		/// Degrees turned so far in the current drag; reset to 0 on mouse up.
		/// </summary>
		private double _rotateAngle;
		
		/// <summary>
		/// Rotation axis and drag-plane normal; Enable sets it to the target's buccal X vector.
		/// </summary>
		private Vector3D m_RotateAxis;
		/// <summary>
		/// Rotate Axis
		/// </summary>
		public Vector3D RotateAxis
		{
			get { return m_RotateAxis; }
			set
			{
				if (m_RotateAxis != value)
				{
					m_RotateAxis = value;
					this.OnPropertyChanged("RotateAxis");
				}
			}
		}

		private Vector3D m_DirectionAxis;
		/// <summary>
		/// 方向向量
		/// </summary>
		public Vector3D DirectionAxis
		{
			get { return m_DirectionAxis; }
			set
			{
				if (m_DirectionAxis != value)
				{
					m_DirectionAxis = value;
					this.OnPropertyChanged("DirectionAxis");
				}
			}
		}

		private Plane m_ParallelPlane;
		/// <summary>
		/// Parallel Plane
		/// </summary>
		public Plane ParallelPlane
		{
			get { return m_ParallelPlane; }
			set
			{
				if (m_ParallelPlane != value)
				{
					m_ParallelPlane = value;
					this.OnPropertyChanged("ParallelPlane");
				}
			}
		}


		public AngulateManipulator(ViewportLayout viewportLayout) : base(viewportLayout)
		{
			Name = "Angulation";
			m_Radius = 8;
			m_TubeRadius = 0.1;
			m_ScaleFactor = 3;
			m_Color = Color.Red;
			// Must run after the size and colour fields are set, because ManipulatorCreator reads
			// them.
			ManipulatorObject = ManipulatorCreator();
		}

		public override void Enable()
		{
			Transformation transformation;

			base.Enable();

			transformation = new devDept.Geometry.Transformation();

			// Maps the handle's local frame (axes Y, -X, Z at the origin) onto the target's
			// position and its buccal, distal and extrusion vectors, so local +Y follows the
			// buccal axis.
			transformation.Rotation(Point3D.Origin,
										Vector3D.AxisY,
										-1.0 * Vector3D.AxisX,
										Vector3D.AxisZ,
										this.Target.Position,
										this.Target.BuccalVectorAxisX,
										this.Target.DistalVectorAxisY,
										this.Target.ExtrusionVectorAxisZ);

			this.ManipulatorObject.TransformBy(transformation);

			// Location is the pivot of every rotation and the origin of the drag plane.
			this.Location = this.Target.Position;

			this.RotateAxis = this.Target.BuccalVectorAxisX;

			this.ViewportLayout.Entities.Add(this.ManipulatorObject);

			this.ViewportLayout.PreviewMouseLeftButtonDown += OnAngulateManipulatorPreviewMouseLeftButtonDown;
			this.ViewportLayout.PreviewMouseMove += OnAngulateManipulatorPreviewMouseMove;
			this.ViewportLayout.PreviewMouseLeftButtonUp += OnAngulateManipulatorPreviewMouseUp;
		}

		private void OnAngulateManipulatorPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			int index;

			base.OnMouseDown(e);

			// Picks the entity under the cursor; -1 means nothing was hit.
			index = this.ViewportLayout.GetEntityUnderMouseCursor(RenderContextUtility.ConvertPoint(e.GetPosition(this.ViewportLayout)), true);

			// Returning without setting Handled leaves the click to the viewport's other handlers.
			if (index == -1) return;

			if (!(ViewportLayout.Entities[index] is ManipulatorBlockReference))
			{ return; }

			this._mousePlane = new Plane(this.Location, this.RotateAxis);

			// The projected point becomes the start of the drag; later moves are measured against
			// it.
			this.ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(this.ViewportLayout)), this._mousePlane, out _mouseOldPosition);

			// Capture keeps move and up events coming to this viewport while the cursor is outside
			// it.
			this.ViewportLayout.CaptureMouse();

			e.Handled = true;
		}

		private void OnAngulateManipulatorPreviewMouseMove(object sender, MouseEventArgs e)
		{
			Point3D mousePosition;
			double dAngle;

			base.OnMouseMove(e);

			// Moves only count while the left button is held down during a drag begun on the
			// handle.
			if (e.LeftButton != MouseButtonState.Pressed) return;
			if (_mouseOldPosition == null) return;

			this.ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(this.ViewportLayout)),
											  this._mousePlane,
											  out mousePosition);

			if (mousePosition == null) return;

			// Signed step in radians for this move; positive means counterclockwise about
			// RotateAxis.
			dAngle = GetMouseMoveDirectionAngle(this.RotateAxis,
												this.Location,
												_mouseOldPosition,
												mousePosition);

			if (dAngle == 0) return;

			// Within the limit any step applies; at +limit only negative steps apply, and at
			// -limit only positive ones.
			if (this._rotateAngle < Helper.RotateMaxAbsValue && this._rotateAngle > -Helper.RotateMaxAbsValue)
			{ this.MoveManipulator(dAngle); }
			else if (this._rotateAngle >= Helper.RotateMaxAbsValue)
			{
				if (dAngle < 0)
				{ this.MoveManipulator(dAngle); }
			}
			else if (this._rotateAngle <= -Helper.RotateMaxAbsValue)
			{
				if (dAngle > 0)
				{ this.MoveManipulator(dAngle); }
			}

			// Updated even when a step was refused, so movement past the limit is dropped rather
			// than stored.
			_mouseOldPosition = mousePosition;
		}

		/// <summary>
		/// Applies a step in radians while keeping the drag total, in degrees, within
		/// ±Helper.RotateMaxAbsValue.
		/// </summary>
		public void MoveManipulator(double delta)
		{
			double OldAngle;
			int Sign;

			this.IsModify = true;

			OldAngle = delta / Math.PI * 180;

			this._rotateAngle += OldAngle;

			// The step fits inside the limit, so the full step is applied.
			if (this._rotateAngle <= Helper.RotateMaxAbsValue && this._rotateAngle >= -Helper.RotateMaxAbsValue)
			{
				this.ManipulatorPositionChange(delta);
				return;
			}

			if (delta > 0) Sign = 1;
			else Sign = -1;

			// Shortens the step to what is left before the limit. With a limit of 30, a total of
			// 28 and a step of 5, the total becomes 33, so the step is (5 + 30 - 33) * 1 = 2
			// degrees.
			OldAngle = (Math.Abs(OldAngle) + Helper.RotateMaxAbsValue - Math.Abs(this._rotateAngle)) * Sign;

			delta = OldAngle * Math.PI / 180;

			this.ManipulatorPositionChange(delta);

			// Pins the total exactly at the limit, so the move handler sees it as reached.
			this._rotateAngle = Helper.RotateMaxAbsValue * Sign;

			return;
		}

		private void OnAngulateManipulatorPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			// OnLeftButtonMouseUp runs only when the release ends a drag that started on the
			// handle.
			if (this._mousePlane != null)
			{
				if (_mouseOldPosition != null)
				{
					this.OnLeftButtonMouseUp();
				}
			}

			this._mousePlane = null;

			_mouseOldPosition = null;

			// The total restarts at zero, so the limit holds per drag and not across drags.
			this._rotateAngle = 0.0;

			// Released on every left-button up, whether a drag was running or not.
			this.ViewportLayout.ReleaseMouseCapture();

			return;
		}

		public override void Bury()
		{
			base.Bury();

			// Removes the handlers that Enable added; if they stayed, the viewport would go on
			// routing mouse events to this object.
			this.ViewportLayout.PreviewMouseLeftButtonDown -= OnAngulateManipulatorPreviewMouseLeftButtonDown;

			this.ViewportLayout.PreviewMouseMove -= OnAngulateManipulatorPreviewMouseMove;

			this.ViewportLayout.PreviewMouseLeftButtonUp -= OnAngulateManipulatorPreviewMouseUp;

			return;
		}

		#endregion Defined Property

		#region Defined class

		#region Core function

		/// <summary>
		/// Normalizes both radius vectors from the pivot, so the cross product's length is the sine
		/// of the angle between them. The dot with the axis gives its sign. A 2 degree move returns
		/// sin 2° ≈ 0.0349, which is close to the angle in radians for small moves.
		/// </summary>
		private double GetMouseMoveDirectionAngle(Vector3D RotateAxis, Point3D PointToRotateAround, Point3D OldMousePosition, Point3D NewMousePosition)
		{
			Vector3D DirectionVector;

			Vector3D MouseMoveDirectionVector;

			DirectionVector = new Vector3D(PointToRotateAround, OldMousePosition);

			DirectionVector.Normalize();

			MouseMoveDirectionVector = new Vector3D(PointToRotateAround, NewMousePosition);

			MouseMoveDirectionVector.Normalize();

			return Vector3D.Dot(Vector3D.Cross(DirectionVector, MouseMoveDirectionVector), RotateAxis);
		}

		#endregion Core function

		#region manipulator object generate

		protected override ManipulatorBlockReference ManipulatorCreator()
		{
			double fBuccalAngle = 0.0;
			double fDistalAngle = Math.PI * 0.5;
			Color arrowColor = Color.OrangeRed;

			//Arc1
			Arc OutArc;

			// Quarter arc from 0 to 90 degrees in the XY plane; the ring tubes are swept along it.
			OutArc = new Arc(Point3D.Origin,
							this.m_Radius,
							fBuccalAngle,
							fDistalAngle);

			Circle circle1 = new Circle(devDept.Geometry.Plane.ZX, m_TubeRadius);
			// Moves the cross-section circle to the start of the arc at (m_Radius, 0, 0) so the
			// sweep follows the arc.
			circle1.Translate(new Vector3D(this.m_Radius, 0, 0));

			Mesh R1Mesh = circle1.SweepAsMesh<DepthZeroMesh>(OutArc, 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);

			R1Mesh.Rotate(fBuccalAngle, Vector3D.AxisZ);

			// Cone with base radius 0.3, height 0.9 and 40 slices, turned to lie along the arc's
			// tangent at its start point.
			Mesh Arrow1 = Mesh.CreateCone<DepthZeroMesh>(this.m_TubeRadius * 3, 0.0, this.m_TubeRadius * 9, 40);
			Arrow1.Rotate(Math.PI * 0.5, Vector3D.AxisY);
			Arrow1.Rotate(-Math.PI * 0.5, Vector3D.AxisZ);
			Arrow1.Translate(new Vector3D(Point3D.Origin, new Point3D(this.m_Radius, 0, 0)));

			Mesh Arrow2 = Mesh.CreateCone<DepthZeroMesh>(this.m_TubeRadius * 3, 0.0, this.m_TubeRadius * 9, 40);
			Arrow2.Rotate(Math.PI * 0.5, Vector3D.AxisY);
			Arrow2.Rotate(Math.PI, Vector3D.AxisZ);
			Arrow2.Translate(new Vector3D(Point3D.Origin, new Point3D(0, this.m_Radius, 0)));

			Mesh R2Mesh = R1Mesh.Clone() as Mesh;
			// A copy turned by 180 degrees forms the opposite quarter, so each ring is two facing
			// arcs with an arrowhead at each of the four ends.
			R2Mesh.Rotate(Math.PI, Vector3D.AxisZ);

			Mesh Arrow3 = Arrow1.Clone() as Mesh;
			Arrow3.Rotate(Math.PI, Vector3D.AxisZ);

			Mesh Arrow4 = Arrow2.Clone() as Mesh;
			Arrow4.Rotate(Math.PI, Vector3D.AxisZ);

			R1Mesh.MergeWith(R2Mesh, true, true);
			R1Mesh.MergeWith(Arrow1, true, true);
			R1Mesh.MergeWith(Arrow2, true, true);
			R1Mesh.MergeWith(Arrow3, true, true);
			R1Mesh.MergeWith(Arrow4, true, true);

			// Builds a second, thicker ring with the same layout, scaled up by m_ScaleFactor.
			Circle circle2 = new Circle(devDept.Geometry.Plane.ZX, m_TubeRadius * m_ScaleFactor);
			circle2.Translate(new Vector3D(this.m_Radius, 0, 0));

			Mesh R3Mesh = circle2.SweepAsMesh<DepthZeroMesh>(OutArc, 0.01, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);

			R3Mesh.Rotate(fBuccalAngle, Vector3D.AxisZ);

			Mesh Arrow5 = Mesh.CreateCone<DepthZeroMesh>(this.m_TubeRadius * this.m_ScaleFactor * 3, 0.0, this.m_TubeRadius * this.m_ScaleFactor * 9, 40);
			Arrow5.Rotate(Math.PI * 0.5, Vector3D.AxisY);
			Arrow5.Rotate(-Math.PI * 0.5, Vector3D.AxisZ);
			Arrow5.Translate(new Vector3D(Point3D.Origin, new Point3D(this.m_Radius, 0, 0)));

			Mesh Arrow6 = Mesh.CreateCone<DepthZeroMesh>(this.m_TubeRadius * this.m_ScaleFactor * 3, 0.0, this.m_TubeRadius * this.m_ScaleFactor * 9, 40);
			Arrow6.Rotate(Math.PI * 0.5, Vector3D.AxisY);
			Arrow6.Rotate(Math.PI, Vector3D.AxisZ);
			Arrow6.Translate(new Vector3D(Point3D.Origin, new Point3D(0, this.m_Radius, 0)));

			Mesh R4Mesh = R3Mesh.Clone() as Mesh;
			R4Mesh.Rotate(Math.PI, Vector3D.AxisZ);

			Mesh Arrow7 = Arrow5.Clone() as Mesh;
			Arrow7.Rotate(Math.PI, Vector3D.AxisZ);

			Mesh Arrow8 = Arrow6.Clone() as Mesh;
			Arrow8.Rotate(Math.PI, Vector3D.AxisZ);

			R3Mesh.MergeWith(R4Mesh, true, true);
			R3Mesh.MergeWith(Arrow5, true, true);
			R3Mesh.MergeWith(Arrow6, true, true);
			R3Mesh.MergeWith(Arrow7, true, true);
			R3Mesh.MergeWith(Arrow8, true, true);

			R3Mesh.ColorMethod = colorMethodType.byParent;

			//Buccal Active
			Circle BuccalActiveCircle = new Circle(Plane.YZ, 0.03);
			// Thin rods of radius 0.03 from the centre along X and Y; with their 180 degree copies
			// they form a cross across the full diameter.
			Circle DistalActiveCircle = new Circle(Plane.ZX, 0.03);

			Line XLine = new Line(Point3D.Origin, new Point3D(this.m_Radius, 0, 0));
			Line YLine = new Line(Point3D.Origin, new Point3D(0, this.m_Radius, 0));

			Mesh BuccalActiveMesh = BuccalActiveCircle.SweepAsMesh<DepthZeroMesh>(XLine, 0.005, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);
			Mesh DistalActiveMesh = DistalActiveCircle.SweepAsMesh<DepthZeroMesh>(YLine, 0.005, sweepMethodType.RotationMinimizingFrames, Mesh.natureType.Smooth);

			Mesh BuccalActiveMesh2 = BuccalActiveMesh.Clone() as Mesh;
			BuccalActiveMesh2.Rotate(Math.PI, Vector3D.AxisZ);

			Mesh DistalActiveMesh2 = DistalActiveMesh.Clone() as Mesh;
			DistalActiveMesh2.Rotate(Math.PI, Vector3D.AxisZ);

			BuccalActiveMesh.MergeWith(DistalActiveMesh, true, true);
			BuccalActiveMesh.MergeWith(BuccalActiveMesh2, true, true);
			BuccalActiveMesh.MergeWith(DistalActiveMesh2, true, true);

			BuccalActiveMesh.ColorMethod = colorMethodType.byLayer;
			BuccalActiveMesh.Color = arrowColor;

			// Turns the ring from the XY plane into the XZ plane, so after Enable its plane is
			// perpendicular to the buccal rotation axis.
			R1Mesh.Rotate(Math.PI * 0.5, Vector3D.AxisX);
			R3Mesh.Rotate(Math.PI * 0.5, Vector3D.AxisX);
			BuccalActiveMesh.Rotate(Math.PI * 0.5, Vector3D.AxisX);

			// Turns all the parts 45 degrees about the ring's normal, keeping them in the same
			// plane.
			R1Mesh.Rotate(Math.PI * 0.25, Vector3D.AxisY);
			R3Mesh.Rotate(Math.PI * 0.25, Vector3D.AxisY);
			BuccalActiveMesh.Rotate(Math.PI * 0.25, Vector3D.AxisY);

			return this.BuildManipulatorBlockReference(this.Name,
													   this.ViewportLayout.Blocks,
													   new Entity[] { R1Mesh, R3Mesh, BuccalActiveMesh }
													   );
		}

		#endregion manipulator object generate

		#region Manipulator Move

		/// <summary>
		/// Rotates the handle by delta radians about RotateAxis through Location. Delta keeps that
		/// step in degrees. RelativeTransformation holds only this step, while
		/// AbsoluteTransformation takes the handle's accumulated transformation.
		/// </summary>
		public void ManipulatorPositionChange(double delta)
		{
			Transformation matNew;

			Delta = delta * 180 / Math.PI;

			matNew = new Rotation(delta, this.RotateAxis, Location);

			this.ManipulatorObject.TransformBy(matNew);

			this.RelativeTransformation = matNew;

			this.AbsoluteTransformation = this.ManipulatorObject.Transformation;

			// Redraws the viewport so the rotated handle is shown.
			this.ViewportLayout.Invalidate();
		}

		#endregion Manipulator Move

		#endregion Defined class
	}
}
