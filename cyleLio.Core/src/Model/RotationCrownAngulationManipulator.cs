/*
 * Builds a ring-shaped gizmo and lets the user drag on it with the left mouse button to rotate it.
 * On enable, it aligns the gizmo to the target's buccal, distal and extrusion frame. On press, the
 * cursor is projected onto a plane through Location normal to RotateAxis. Each move projects the
 * cursor again, turns the step between the two points into a signed angle about RotateAxis,
 * rotates ManipulatorObject by it, and records that step in Delta and the two transformation
 * properties. Release calls OnLeftButtonMouseUp only if a drag was started, then clears the drag
 * state; Bury detaches the mouse handlers that Enable attached.
 */
using System;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Windows.Controls;
using System.Windows.Input;
using devDept.Graphics;
using System.Windows;

namespace cyleLio.Core.Model
{
    public class RotationCrownAngulationManipulator : ToothManipulatorBase
    {
        /// <summary>
        /// Previous cursor projection onto _plane; null means no drag is in progress, and the move
        /// handler then does nothing.
        /// </summary>
        private Point3D _lastPoint;
        /// <summary>
        /// Drag plane, fixed at press time, so changing RotateAxis mid-drag only takes effect on
        /// the next press.
        /// </summary>
        private Plane _plane;
        /// <summary>
        /// Setter raises change notification only when the value actually differs; Enable sets it
        /// to the negated buccal vector.
        /// </summary>
        public Vector3D RotateAxis
        {
            get { return rotateAxis; }
            set
            {
                if (rotateAxis != value)
                {
                    rotateAxis = value;
                    OnPropertyChanged("RotateAxis");
                }
            }
        }

        public Vector3D DirectionAxis
        {
            get { return directionAxis; }
            set
            {
                if (directionAxis != value)
                {
                    directionAxis = value;
                    OnPropertyChanged("DirectionAxis");
                }
            }
        }

        public Plane ParallelPlane
        {
            get { return parallelPlane; }
            set
            {
                if (parallelPlane != value)
                {
                    parallelPlane = value;
                    OnPropertyChanged("ParallelPlane");
                }
            }
        }
        /// <summary>
        /// Chains with a translucent (alpha 120) YellowGreen render colour and an opaque
        /// YellowGreen hover colour.
        /// </summary>
        public RotationCrownAngulationManipulator(ViewportLayout viewportLayout)
            : this(viewportLayout, System.Drawing.Color.FromArgb(120, System.Drawing.Color.YellowGreen), System.Drawing.Color.YellowGreen, "RotationCrownAngulation") { }

        private Vector3D rotateAxis = Vector3D.AxisY;
        private Vector3D directionAxis = Vector3D.AxisZ;
        private Plane parallelPlane = Plane.ZX;
        /// <summary>
        /// Radius of the handle ring; also the length of the spokes built in ManipulatorCreator.
        /// </summary>
        private double arcRadius = 8;
        private double minorRadius = 0.1;
        /// <summary>
        /// Scales the second, thicker mesh: with the defaults its tube radius is 0.1 * 3 = 0.3 and
        /// its cones are 0.9 wide by 2.7 long.
        /// </summary>
        private double expandParam = 3;
        private System.Drawing.Color spokeColor = System.Drawing.Color.Red;
        /// <summary>
        /// ManipulatorCreator must run last, because it reads Name, ViewportLayout.Blocks and the
        /// geometry fields; field initializers have already run at this point.
        /// </summary>
        public RotationCrownAngulationManipulator(ViewportLayout viewportLayout, System.Drawing.Color renderColor, System.Drawing.Color hoverColor, string name = "RotationCrownAngulation")
        {
            ViewportLayout = viewportLayout;
            Name = name;
            RenderColor = renderColor;
            HoverColor = hoverColor;
            RelativeTransformation = new Identity();
            AbsoluteTransformation = new Identity();
            ManipulatorObject = ManipulatorCreator();
        }

        public override void Enable()
        {
            base.Enable();

            Transformation trans = new Transformation();
            // Maps the local frame (origin; Y, -X, Z) onto (Target.Position; buccal, distal,
            // extrusion), so local +Y points buccal and local -X points distal.
            trans.Rotation(Point3D.Origin, Vector3D.AxisY, -1 * Vector3D.AxisX, Vector3D.AxisZ, Target.Position, Target.BuccalVector, Target.DistalVector, Target.ExtrusionVector);
            ManipulatorObject.TransformBy(trans);
            this.Location = Target.Position;
            // The handle lies in its local XZ plane, whose normal Y became the buccal vector, so
            // rotating about -buccal spins the handle within its own plane.
            RotateAxis = -1 * Target.BuccalVector;
            this.ViewportLayout.Entities.Add(ManipulatorObject);
            this.ViewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
            this.ViewportLayout.MouseMove += ViewportLayout_MouseMove;
            this.ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;
        }


        private void ViewportLayout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Returning here leaves _plane and _lastPoint null, so later moves and the release
                // do nothing.
                if (!base.OnMouseDown(e))
                    return;

                _plane = new Plane(this.Location, RotateAxis);
                Point3D _ = null;
                // Whatever ScreenToPlane outputs becomes the drag start; a null result keeps the
                // move handler idle.
                ViewportLayout.ScreenToPlane(e.GetPosition(ViewportLayout).ConvertPoint(), _plane, out _);
                _lastPoint = _;
                // Capturing keeps move and release events arriving even when the cursor leaves the
                // viewport mid-drag.
                ViewportLayout.CaptureMouse();
            }
            catch (Exception ex)
            {
                // Breaks into an attached debugger before rethrowing, so the failure surfaces
                // where it happened.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }
        private void ViewportLayout_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                base.OnMouseMove(e);
                if (e.LeftButton != MouseButtonState.Pressed || _lastPoint == null)
                    return;

                Point3D newPt = null;
                ViewportLayout.ScreenToPlane(e.GetPosition(ViewportLayout).ConvertPoint(), _plane, out newPt);
                if (newPt != null)
                {
                    var angle = GetAngle(RotateAxis, Location, _lastPoint, newPt);
                    // A zero step keeps the previous Delta and transformations unchanged.
                    if (angle == 0)
                        return;
                    
                    // Delta holds only this step, in degrees; for example, 0.01745 rad gives about
                    // 1°.
                    this.Delta = angle / Math.PI * 180;
                    this.IsModify = true;
                    Transformation rotation = new Rotation(angle, RotateAxis, Location);
                    ManipulatorObject.TransformBy(rotation);
                    // RelativeTransformation holds just the latest increment, while
                    // AbsoluteTransformation is read back from the object after TransformBy, so it
                    // includes every step so far.
                    RelativeTransformation = rotation;
                    AbsoluteTransformation = base.ManipulatorObject.Transformation;
                    // Advancing the start point keeps each angle incremental; without it, every
                    // move would reapply the whole angle since the press.
                    _lastPoint = newPt;
                }
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }

        private void ViewportLayout_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a press that reached the plane setup counts as a drag worth reporting.
                if (_plane != null && _lastPoint != null)
                {
                    this.OnLeftButtonMouseUp();
                }
                // Clearing both fields ends the drag so that stray moves are ignored.
                _plane = null;
                _lastPoint = null;
                base.OnMouseUp(e);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }

        public override void Bury()
        {
            base.Bury();

            // Unsubscribing mirrors Enable's three subscriptions, so a buried manipulator no
            // longer reacts to the mouse.
            this.ViewportLayout.MouseLeftButtonDown -= ViewportLayout_MouseLeftButtonDown;
            this.ViewportLayout.MouseMove -= ViewportLayout_MouseMove;
            this.ViewportLayout.MouseLeftButtonUp -= ViewportLayout_MouseLeftButtonUp;
        }

        /// <summary>
        /// Returns the dot product of the cross product of the two unit radial vectors with the
        /// axis. For points in a plane normal to a unit axis, this is the sine of the signed angle
        /// from p0 to p1. It is close to the angle in radians for small mouse steps; for example,
        /// v0 = X, v1 = Y and axis = Z give 1, against a true 1.571.
        /// </summary>
        private double GetAngle(Vector3D axis, Point3D position, Point3D p0, Point3D p1)
        {
            Vector3D v0 = new Vector3D(position, p0);
            Vector3D v1 = new Vector3D(position, p1);
            v0.Normalize();
            v1.Normalize();
            return Vector3D.Dot(Vector3D.Cross(v0, v1), axis);
        }
        /// <summary>
        /// Assembles three meshes. The first is a thin ring of two opposite quarter arcs with cone
        /// tips. The second is a thicker copy scaled by expandParam, coloured by its parent so it
        /// follows the block's colour. The third is an orange-red cross of spokes.
        /// </summary>
        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            const double start = 0;
            const double end = Math.PI /2;
            var mainColor = System.Drawing.Color.OrangeRed;
            var arc = new Arc(Point3D.Origin, arcRadius, start, end);

            // A circle of radius 0.1 placed at the arc's start (8,0,0) and swept along the arc
            // gives a tube.
            var pentagon = new Circle(Plane.ZX, minorRadius);
            pentagon.Translate(new Vector3D(arcRadius, 0, 0));
            var minorMesh = pentagon.SweepAsMesh<DepthZeroMesh>(arc, 0.01);
            // With start at 0, this rotation leaves the mesh unchanged.
            minorMesh.Rotate(start, Vector3D.AxisZ);

            // Base radius 0.3, tip radius 0, height 0.9. The rotations turn the cone's Z axis to
            // -Y, so at (8,0,0) it points along the tangent away from the arc; cone2 ends up
            // pointing -X at (0,8,0).
            var cone1 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * 3, 0, minorRadius * 9);
            cone1.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone1.Rotate(-Math.PI / 2, Vector3D.AxisZ);
            cone1.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));
            var cone2 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * 3, 0, minorRadius * 9);
            cone2.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone2.Rotate(Math.PI, Vector3D.AxisZ);
            cone2.Translate(new Vector3D(Point3D.Origin, new Point3D(0, arcRadius, 0)));
            // Half-turn copies about Z produce the opposite quarter arc and its two cones.
            var minorMeshMirror = minorMesh.Clone() as Mesh;
            minorMeshMirror.Rotate(Math.PI, Vector3D.AxisZ);
            var cone1Mirror = cone1.Clone() as Mesh;
            cone1Mirror.Rotate(Math.PI, Vector3D.AxisZ);
            var cone2Mirror = cone2.Clone() as Mesh;
            cone2Mirror.Rotate(Math.PI, Vector3D.AxisZ);

            minorMesh.MergeWith(minorMeshMirror);
            minorMesh.MergeWith(cone1);
            minorMesh.MergeWith(cone2);
            minorMesh.MergeWith(cone1Mirror);
            minorMesh.MergeWith(cone2Mirror);


            // Same construction as above with every radius and cone size multiplied by
            // expandParam.
            var pentagonExpand = new Circle(Plane.ZX, minorRadius * expandParam);
            pentagonExpand.Translate(new Vector3D(arcRadius, 0, 0));
            var expandMesh = pentagonExpand.SweepAsMesh<DepthZeroMesh>(arc, 0.01);
            expandMesh.Rotate(start, Vector3D.AxisZ);

            var cone1Expand = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * 3, 0, minorRadius * expandParam * 9);
            cone1Expand.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone1Expand.Rotate(-Math.PI / 2, Vector3D.AxisZ);
            cone1Expand.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));
            var cone2Expand = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * 3, 0, minorRadius * expandParam * 9);
            cone2Expand.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone2Expand.Rotate(Math.PI, Vector3D.AxisZ);
            cone2Expand.Translate(new Vector3D(Point3D.Origin, new Point3D(0, arcRadius, 0)));
            var expandMeshMirror = expandMesh.Clone() as Mesh;
            expandMeshMirror.Rotate(Math.PI, Vector3D.AxisZ);
            var cone1ExpandMirror = cone1Expand.Clone() as Mesh;
            cone1ExpandMirror.Rotate(Math.PI, Vector3D.AxisZ);
            var cone2ExpandMirror = cone2Expand.Clone() as Mesh;
            cone2ExpandMirror.Rotate(Math.PI, Vector3D.AxisZ);

            expandMesh.MergeWith(expandMeshMirror);
            expandMesh.MergeWith(cone1Expand);
            expandMesh.MergeWith(cone2Expand);
            expandMesh.MergeWith(cone1ExpandMirror);
            expandMesh.MergeWith(cone2ExpandMirror);

            expandMesh.ColorMethod = colorMethodType.byParent;
            // Tubes of radius 0.03 along +X and +Y out to arcRadius, mirrored to -X and -Y, form a
            // cross.
            var depthZeroFigure = new Circle(Plane.YZ, 0.03);
            var depthZeroFigure1 = new Circle(Plane.ZX, 0.03);
            var depthZeroLine = new Line(Point3D.Origin, new Point3D(this.arcRadius, 0, 0));
            var depthZeroLine1 = new Line(Point3D.Origin, new Point3D(0, this.arcRadius, 0));
            var depthZeroMesh = depthZeroFigure.SweepAsMesh<DepthZeroMesh>(depthZeroLine, 0.005);
            var depthZeroMesh1 = depthZeroFigure1.SweepAsMesh<DepthZeroMesh>(depthZeroLine1, 0.005);
            var depthZeroMesh1Mirror = depthZeroMesh.Clone() as Mesh;
            depthZeroMesh1Mirror.Rotate(Math.PI, Vector3D.AxisZ);
            var depthZeroMesh2Mirror = depthZeroMesh1.Clone() as Mesh;
            depthZeroMesh2Mirror.Rotate(Math.PI, Vector3D.AxisZ);
            depthZeroMesh.MergeWith(depthZeroMesh1);
            depthZeroMesh.MergeWith(depthZeroMesh1Mirror);
            depthZeroMesh.MergeWith(depthZeroMesh2Mirror);
            // Fixed colour, independent of the render and hover colours.
            depthZeroMesh.ColorMethod = colorMethodType.byEntity;
            depthZeroMesh.Color = mainColor;
            // The quarter-turn about X moves everything from the XY plane into XZ. The eighth-turn
            // about Y then centres each arc on local ±X, the line Enable maps onto the distal
            // vector, leaving the spokes at 45° to it.
            minorMesh.Rotate(Math.PI / 2, Vector3D.AxisX);
            expandMesh.Rotate(Math.PI / 2, Vector3D.AxisX);
            depthZeroMesh.Rotate(Math.PI / 2, Vector3D.AxisX);
            minorMesh.Rotate(Math.PI / 4, Vector3D.AxisY);
            expandMesh.Rotate(Math.PI / 4, Vector3D.AxisY);
            depthZeroMesh.Rotate(Math.PI / 4, Vector3D.AxisY);
            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, new Entity[] { minorMesh, expandMesh, depthZeroMesh});
        }
    }
}
