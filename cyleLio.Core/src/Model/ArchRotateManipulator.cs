/*
 * Lets the user turn a target arch about the arch's own z axis by dragging a ring-shaped handle in
 * an Eyeshot viewport. The constructor builds the handle mesh once, around world Z at the origin.
 * Enable moves the handle onto the arch's local frame, adds it to the viewport and hooks the three
 * left-button mouse handlers, and Bury unhooks them. Mouse down fixes an anchor point on a plane
 * through Location. Each move then turns the handle by the signed step from GetAngle and adds that
 * step to TotalValue. Mouse up reports the summed turn once, if it is not zero.
 */
using System;
using System.Drawing;
using System.Windows.Input;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core.Extensions;
using cymeTo.MethodAlgorithm;
using Point = System.Windows.Point;
using Transformation = devDept.Geometry.Transformation;
using Entity = devDept.Eyeshot.Entities.Entity;
using Arc = devDept.Eyeshot.Entities.Arc;
using cymeTo.Core;
using devDept.Graphics;
namespace cyleLio.Core.Model
{
    public class ArchRotateManipulator : ArchManipulatorBase
    {
        #region Fields

        /// <summary>
        /// Tube radius of the handle ring, and the base for the arrowhead sizes; the default
        /// constructor passes 0.1.
        /// </summary>
        private double minorRadius = 0.07;
        /// <summary>
        /// Factor applied to minorRadius for the second, enlarged mesh; the default constructor
        /// passes 3, so that tube has radius 0.3.
        /// </summary>
        private double expandParam = 1.5;
        /// <summary>
        /// Radius of the ring and length of each axis rod, in model units; it has no setter, so
        /// every handle built here spans 8 units from its centre.
        /// </summary>
        private double arcRadius = 8;
        private Vector3D direction;
        private Vector3D rotateAxis;
        private LocalAxis localAxis;

        /// <summary>
        /// Cursor point at the last handled move; it is null outside a drag, and MouseMove checks
        /// for that before turning anything.
        /// </summary>
        private Point3D _lastPoint;
        /// <summary>
        /// Plane through Location that the cursor is projected onto during a drag; it is set on
        /// mouse down and cleared on mouse up.
        /// </summary>
        private Plane _plane;

        #endregion

        #region Properties
        /// <summary>
        /// The setter stores a value and raises PropertyChanged only when the value differs;
        /// ManipulatorCreator reads the field, so the constructor assigns it before building the
        /// mesh.
        /// </summary>
        public double MinorRadius
        {
            get { return minorRadius; }
            set
            {
                if (minorRadius != value)
                {
                    minorRadius = value;
                    OnPropertyChanged("MinorRadius");
                }
            }
        }

        public double ExpandParam
        {
            get { return expandParam; }
            set
            {
                if (expandParam != value)
                {
                    expandParam = value;
                    OnPropertyChanged("ExpandParam");
                }
            }
        }

        /// <summary>
        /// Normal of the drag plane; it falls back to world Z on first read when no value has been
        /// set.
        /// </summary>
        public Vector3D Direction
        {
            get
            {
                if (direction == null)
                {
                    direction = Vector3D.AxisZ;
                }

                return direction;
            }
            set
            {
                if (direction != value)
                {
                    direction = value;
                    OnPropertyChanged("Direction");
                }
            }
        }

        /// <summary>
        /// Axis the drag turns about; it falls back to world X until Enable replaces it with the
        /// arch's z axis.
        /// </summary>
        public Vector3D RotateAxis
        {
            get
            {
                if (rotateAxis == null)
                {
                    rotateAxis = Vector3D.AxisX;
                }

                return rotateAxis;
            }
            set
            {
                if (rotateAxis != value)
                {
                    rotateAxis = value;
                    OnPropertyChanged("RotateAxis");
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Uses tube radius 0.1 and enlargement 3, with a half-transparent yellow-green render
        /// colour and a solid yellow-green hover colour.
        /// </summary>
        public ArchRotateManipulator(ViewportLayout viewportlayout)
            : this(viewportlayout, 10, 0.1, 3, Color.FromArgb(120, Color.YellowGreen), Color.YellowGreen)
        { }

        /// <summary>
        /// The sizes are set before ManipulatorCreator runs, because the handle mesh is built from
        /// them at the end; both transformations start as identity, so nothing has moved before a
        /// drag.
        /// </summary>
        public ArchRotateManipulator(ViewportLayout viewportlayout, double length, double radius, double expandParam, Color renderColor, Color hoverColor, string name = "JawPlaneInclineEx")
        {
            ViewportLayout = viewportlayout;
            Name = name;
            RenderColor = renderColor;
            HoverColor = hoverColor;

            MinorRadius = radius;
            ExpandParam = expandParam;

            RelativeTransformation = new Identity();
            AbsoluteTransformation = new Identity();

            //Creates a 3D model for the manipulator.
            ManipulatorObject = ManipulatorCreator();
        }

        #endregion

        #region public Methods
        /// <summary>
        /// Target must already be set, since its arch axis is read here.
        /// </summary>
        public override void Enable()
        {
            base.Enable();

            // Maps the frame at the origin whose axes are world Y, -X and Z onto the arch frame,
            // so the handle built around world Z ends up centred on the arch origin and circling
            // the arch's z axis.
            Transformation tran = new Transformation();
            tran.Rotation(Point3D.Origin, Vector3D.AxisY, new Vector3D(-1.0, 0, 0), Vector3D.AxisZ, Target.Arch.Axis.O, Target.Arch.Axis.xAxis, Target.Arch.Axis.yAxis, Target.Arch.Axis.zAxis);
            ManipulatorObject.TransformBy(tran);

            RotateAxis = Target.Arch.Axis.zAxis;
            localAxis = Target.Arch.Axis.Clone() as LocalAxis;


            ViewportLayout.Entities.Add(ManipulatorObject);

            ViewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove += ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;
        }

        /// <summary>
        /// Same steps as Enable(), but the name goes to the base and the viewport is redrawn at the
        /// end so the newly placed handle shows at once.
        /// </summary>
        public override void Enable(string name)
        {
            base.Enable(name);

            Transformation tran = new Transformation();
            tran.Rotation(Point3D.Origin, Vector3D.AxisY, new Vector3D(-1.0, 0, 0), Vector3D.AxisZ, Target.Arch.Axis.O, Target.Arch.Axis.xAxis, Target.Arch.Axis.yAxis, Target.Arch.Axis.zAxis);
            ManipulatorObject.TransformBy(tran);

            RotateAxis = Target.Arch.Axis.zAxis;
            localAxis = Target.Arch.Axis.Clone() as LocalAxis;


            ViewportLayout.Entities.Add(ManipulatorObject);

            ViewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove += ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;

            ViewportLayout.Invalidate();
        }
        /// <summary>
        /// The handlers are unhooked before the base clean-up, so these handlers receive no mouse
        /// events afterwards.
        /// </summary>
        public override void Bury()
        {
            ViewportLayout.MouseLeftButtonDown -= ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove -= ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp -= ViewportLayout_MouseLeftButtonUp;

            base.Bury();
        }

        #endregion

        #region protected Methods
        /// <summary>
        /// Builds everything in the XY plane around the origin: two opposite quarter-circle tubes
        /// with cones at their ends, an enlarged copy of the same shape, and a cross of four thin
        /// rods.
        /// </summary>
        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            double startAngle = 0;
            double endAngle = Math.PI / 2;
            Color RotateColor = Color.OrangeRed;

            // The quarter arc runs from (8,0,0) to (0,8,0); the ZX circle moved to the arc's start
            // is swept along it to make the tube.
            Arc arc = new Arc(Point3D.Origin, arcRadius, startAngle, endAngle);
            Circle circle = new Circle(Plane.ZX, minorRadius);
            circle.Translate(new Vector3D(arcRadius, 0, 0));
            Mesh revolve = circle.SweepAsMesh<DepthZeroMesh>(arc, 0.01);

            // startAngle is 0, so this turn leaves the tube where it is.
            revolve.Rotate(startAngle, Vector3D.AxisZ);

            // Cone with base radius 3·minorRadius and height 9·minorRadius (0.3 and 0.9 with the
            // default radius 0.1), built along Z; the two turns lay it along -Y, and the
            // translation puts it at the arc's start.
            Mesh cone1 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * 3.0, 0.0, minorRadius * 9, 40);
            cone1.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone1.Rotate(-Math.PI / 2, Vector3D.AxisZ);
            cone1.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));

            // Second cone, placed at the arc's end, (0,8,0).
            Mesh cone2 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * 3.0, 0.0, minorRadius * 9, 40);
            cone2.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone2.Rotate(Math.PI / 2, Vector3D.AxisZ);
            cone2.Translate(new Vector3D(Point3D.Origin, new Point3D(0, arcRadius, 0)));

            // A half turn about Z copies the tube and both cones into the opposite quarter, from
            // 180° to 270°.
            Mesh revolve2 = revolve.Clone() as Mesh;
            revolve2.Rotate(Math.PI, Vector3D.AxisZ);

            Mesh cone21 = cone1.Clone() as Mesh;
            cone21.Rotate(Math.PI, Vector3D.AxisZ);

            Mesh cone22 = cone2.Clone() as Mesh;
            cone22.Rotate(Math.PI, Vector3D.AxisZ);

            revolve.MergeWith(revolve2, true, true);
            revolve.MergeWith(cone1, true, true);
            revolve.MergeWith(cone2, true, true);
            revolve.MergeWith(cone21, true, true);
            revolve.MergeWith(cone22, true, true);

            // Same construction with every radius scaled by expandParam; with the defaults 0.1 and
            // 3, the tube radius is 0.3 and each cone is 0.9 in radius and 2.7 long.
            Circle circleExpand = new Circle(Plane.ZX, minorRadius * expandParam);
            circleExpand.Translate(new Vector3D(arcRadius, 0, 0));
            Mesh revolveExpand = circleExpand.SweepAsMesh<DepthZeroMesh>(arc, 0.01);

            revolveExpand.Rotate(startAngle, Vector3D.AxisZ);

            Mesh cone1Expand = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * 3.0, 0.0, minorRadius * expandParam * 9, 40);
            cone1Expand.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone1Expand.Rotate(-Math.PI / 2, Vector3D.AxisZ);
            cone1Expand.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));

            Mesh cone2Expand = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * 3.0, 0.0, minorRadius * expandParam * 9, 40);
            cone2Expand.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone2Expand.Rotate(Math.PI, Vector3D.AxisZ);
            cone2Expand.Translate(new Vector3D(Point3D.Origin, new Point3D(0, arcRadius, 0)));

            Mesh revolve2Expand = revolveExpand.Clone() as Mesh;
            revolve2Expand.Rotate(Math.PI, Vector3D.AxisZ);

            Mesh cone21Expand = cone1Expand.Clone() as Mesh;
            cone21Expand.Rotate(Math.PI, Vector3D.AxisZ);

            Mesh cone22Expand = cone2Expand.Clone() as Mesh;
            cone22Expand.Rotate(Math.PI, Vector3D.AxisZ);

            revolveExpand.MergeWith(revolve2Expand, true, true);
            revolveExpand.MergeWith(cone1Expand, true, true);
            revolveExpand.MergeWith(cone2Expand, true, true);
            revolveExpand.MergeWith(cone21Expand, true, true);
            revolveExpand.MergeWith(cone22Expand, true, true);

            // This mesh takes its colour from the block reference that holds it.
            revolveExpand.ColorMethod = colorMethodType.byParent;

            // Rods of radius 0.03 are swept from the origin along +X and +Y out to the ring
            // radius; their half-turn copies point along -X and -Y, which gives a cross through
            // the centre.
            Circle axiscircle1 = new Circle(Plane.YZ, 0.03);
            Circle axiscircle2 = new Circle(Plane.ZX, 0.03);
            Line axisLine1 = new Line(Point3D.Origin, new Point3D(arcRadius, 0, 0));
            Line axisLine2 = new Line(Point3D.Origin, new Point3D(0, arcRadius, 0));
            Mesh axisRevolve1 = axiscircle1.SweepAsMesh<DepthZeroMesh>(axisLine1, 0.005);
            Mesh axisRevolve2 = axiscircle2.SweepAsMesh<DepthZeroMesh>(axisLine2, 0.005);

            Mesh axisRevolve21 = axisRevolve1.Clone() as Mesh;
            axisRevolve21.Rotate(Math.PI, Vector3D.AxisZ);
            Mesh axisRevolve22 = axisRevolve2.Clone() as Mesh;
            axisRevolve22.Rotate(Math.PI, Vector3D.AxisZ);

            axisRevolve1.MergeWith(axisRevolve2, true, true);
            axisRevolve1.MergeWith(axisRevolve21, true, true);
            axisRevolve1.MergeWith(axisRevolve22, true, true);
            axisRevolve1.ColorMethod = colorMethodType.byLayer;
            axisRevolve1.Color = RotateColor;

            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, revolve, revolveExpand, axisRevolve1); ;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// A drag starts only if OnMouseDown accepts the press; otherwise no anchor is set, and
        /// later moves do nothing because _lastPoint stays null.
        /// </summary>
        private void ViewportLayout_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (!OnMouseDown(e)) return;

                _plane = new Plane(Location, Direction);
                Point3D p;
                // The cursor is projected onto _plane, and that projected point is the drag anchor.
                ViewportLayout.ScreenToPlane(e.GetPosition(ViewportLayout).ConvertPoint(), _plane, out p);
                _lastPoint = p;
                StartPoint = _lastPoint;

                // TotalValue restarts at zero so that mouse up reports only this drag's turn;
                // capturing the mouse keeps moves and the release coming here even when the cursor
                // is outside the viewport.
                TotalValue = 0;
                ViewportLayout.CaptureMouse();
            }
            catch (Exception ex)
            {
                // Pauses an attached debugger at the failure, then rethrows to the caller.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }
        private void ViewportLayout_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // OnMouseMove runs on every move, before the button check, so it also sees moves
                // made without a drag.
                OnMouseMove(e);

                if (e.LeftButton != MouseButtonState.Pressed || _lastPoint == null) return;

                Point3D p1;
                ViewportLayout.ScreenToPlane(e.GetPosition(ViewportLayout).ConvertPoint(), _plane, out p1);

                if (p1 != null)
                {
                    double angle = GetAngle(RotateAxis, Location, _lastPoint, p1);
                    // The step is exactly zero when the new point lies on the same ray from
                    // Location as the last one; returning early keeps the anchor and skips the
                    // redraw.
                    if (angle == 0)
                    {
                        return;
                    }

                    Delta = angle;

                    // Each step turns the handle about RotateAxis through Location;
                    // RelativeTransformation holds only this step, while AbsoluteTransformation
                    // takes the handle's accumulated transformation.
                    Transformation transformation = new Rotation(angle, RotateAxis, Location);
                    TotalValue += angle;

                    ManipulatorObject.TransformBy(transformation);

                    RelativeTransformation = transformation;
                    AbsoluteTransformation = ManipulatorObject.Transformation;

                    ViewportLayout.Invalidate();

                    // Moving the anchor makes the next step relative to this point, so the steps
                    // add up instead of repeating.
                    _lastPoint = p1;
                }
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }
        private void ViewportLayout_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // EndPoint is copied before _lastPoint is cleared; a release without a drag leaves
                // it null, and in that case nothing is reported.
                EndPoint = _lastPoint;

                _plane = null;
                _lastPoint = null;

                if (TotalValue != 0 && EndPoint != null)
                {
                    // One rotation by the summed angle stands for all the steps; for example,
                    // steps of 0.02, 0.03 and -0.01 give a single 0.04 turn about RotateAxis
                    // through Location.
                    OnTransformationChangedCompleted(new Rotation(TotalValue, RotateAxis, Location), StartPoint, EndPoint);
                }

                OnMouseUp(e);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }
        /// <summary>
        /// Returns the signed sine of the turn from p0 to p1 as seen from position, weighted by how
        /// closely the normal of that turn lines up with axis; the value is positive for
        /// counter-clockwise turns. Example: with position at the origin, p0 (1,0,0), p1 (0,1,0)
        /// and axis Z, the cross product is (0,0,1) and the result is 1, while the angle itself is
        /// about 1.571. For the small steps between mouse moves, the sine and the angle are nearly
        /// equal.
        /// </summary>
        private double GetAngle(Vector3D axis, Point3D position, Point3D p0, Point3D p1)
        {
            var v0 = new Vector3D(position, p0);
            var v1 = new Vector3D(position, p1);

            v0.Normalize();
            v1.Normalize();

            var direction = Vector3D.Cross(v0, v1);
            return Vector3D.Dot(direction, axis);
        }
        #endregion

    }
}
