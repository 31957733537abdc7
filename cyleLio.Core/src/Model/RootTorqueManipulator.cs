/*
 * Builds and drives a rotation gizmo for a tooth: a 30-degree arrowed arc, a thicker copy of it
 * and two spokes, assembled once at construction into a block reference. Enable places the gizmo
 * in the tooth's frame, chooses the axis a drag turns around, adds it to the viewport and
 * subscribes three mouse handlers, which Bury removes. Button down fixes a drag plane through
 * Location normal to RotateAxis. Each move projects the cursor onto that plane, turns the gizmo by
 * the angle swept since the previous point, and publishes it through Delta and the two
 * transformations. Button up ends the drag and clears that shared state.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cymeTo.Core.Extensions;
using Color = System.Drawing.Color;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = devDept.Geometry.Vector3D;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace cyleLio.Core.Model
{
    public class RootTorqueManipulator : ToothManipulatorBase
    {
        /// <summary>
        /// Radius of the arc and length of each spoke.
        /// </summary>
        private double arcRadius = 25;
        /// <summary>
        /// Tube radius of the visible arc; its arrowhead cones are 3 times this wide and 9 times
        /// this long, so 0.3 by 0.9.
        /// </summary>
        private double minorRadius = .1;
        /// <summary>
        /// Scale of the second, thicker copy: with 3 its tube radius is 0.3 and its cones are 0.9
        /// wide by 2.7 long.
        /// </summary>
        private double expandParam = 3;
        private Color spokeColor = Color.Magenta;
        private Vector3D rotateAxis;
        private Vector3D directionAxis = Vector3D.AxisZ;
        private Point3D center = null;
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

        /// <summary>
        /// Cursor point on the drag plane at the previous step; while it is null, MouseMove does no
        /// rotation.
        /// </summary>
        private Point3D _lastPoint;
        private Plane parallelPlane = Plane.YZ;
        /// <summary>
        /// Fixed at button down, so one drag stays in one plane.
        /// </summary>
        private Plane _plane;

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

        public RootTorqueManipulator(ViewportLayout viewportLayout, devDept.Geometry.Point3D center = null) : this(viewportLayout, Color.FromArgb(120, Color.YellowGreen), Color.YellowGreen, center, "CrownTip")
        {
        }

        public RootTorqueManipulator(ViewportLayout viewportLayout, Color renderColor, Color hoverColor, devDept.Geometry.Point3D center = null, string name = "CrownTip")
        {
            ViewportLayout = viewportLayout;
            Name = name;
            RenderColor = renderColor;
            HoverColor = hoverColor;
            RelativeTransformation = new devDept.Geometry.Identity();
            AbsoluteTransformation = new devDept.Geometry.Identity();
            if (center != null)
            {
                this.center = center;
            }
            // Must follow the assignments above, because the creator reads Name and
            // ViewportLayout.Blocks.
            ManipulatorObject = ManipulatorCreator();
        }

        public override void Enable()
        {
            base.Enable();

            devDept.Geometry.Transformation t = new devDept.Geometry.Transformation();
            // The listed tooth numbers are placed at the cut edge centre point; all others are
            // placed at the tooth position.
            if (Target.Num.Equals("06") || Target.Num.Equals("07") || Target.Num.Equals("08") || Target.Num.Equals("09") || Target.Num.Equals("10")
                || Target.Num.Equals("11") || Target.Num.Equals("22") || Target.Num.Equals("23") || Target.Num.Equals("24") || Target.Num.Equals("25") || Target.Num.Equals("26") || Target.Num.Equals("27"))
            {
                // Maps the local frame onto the tooth: origin to the chosen point, local Y to
                // BuccalVector, local -X to DistalVector, and Z to ExtrusionVector.
                t.Rotation(Point3D.Origin, Vector3D.AxisY, -1 * Vector3D.AxisX, Vector3D.AxisZ, Target.CutEdgeCenterPoint, Target.BuccalVector, Target.DistalVector, Target.ExtrusionVector);
            }
            else
            {
                t.Rotation(Point3D.Origin, Vector3D.AxisY, -1 * Vector3D.AxisX, Vector3D.AxisZ, Target.Position, Target.BuccalVector, Target.DistalVector, Target.ExtrusionVector);
            }
            ManipulatorObject.TransformBy(t);
            // The pivot is Target.Position even when the gizmo is drawn at the cut edge centre.
            Location = Target.Position;
            var l = AdjustTargetDistalVector();
            // Numbers up to 16 keep the adjusted vector and higher ones negate it, so "11" turns
            // around l and "22" around -l, which reverses the sign of every drag angle.
            RotateAxis = Target.Num.ToInt32() <= 16 ? l : -1 * l;
            ViewportLayout.Entities.Add(ManipulatorObject);
            ViewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove += ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;

        }

        private void ViewportLayout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A drag starts only when OnMouseDown returns true.
                if (!OnMouseDown(e)) return;
                _plane = new Plane(Location, RotateAxis);
                // If projection yields null, MouseMove ignores the drag.
                ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _plane, out _lastPoint);

                ViewportLayout.CaptureMouse();

            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        private void ViewportLayout_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                OnMouseMove(e);
                if (e.LeftButton != MouseButtonState.Pressed || _lastPoint == null) return;
                Point3D newPoint;
                ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _plane, out newPoint);
                if (newPoint != null)
                {
                    // The angle is measured from the previous point, not from where the drag
                    // started.
                    var angle = GetAngle(RotateAxis, Location, _lastPoint, newPoint);
                    if (angle == 0) return;
                    // Converts to degrees: 0.0998 rad gives about 5.72.
                    Delta = angle / Math.PI * 180;
                    IsModify = true;
                    // The same step rotation moves the gizmo and becomes RelativeTransformation,
                    // while AbsoluteTransformation takes the gizmo's accumulated transformation.
                    Transformation newTransform = new Rotation(angle, RotateAxis, Location);
                    ManipulatorObject.TransformBy(newTransform);
                    RelativeTransformation = newTransform;
                    AbsoluteTransformation = ManipulatorObject.Transformation;
                    ViewportLayout.Invalidate();
                    _lastPoint = newPoint;
                }
                
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        private void ViewportLayout_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a drag that actually started reports completion.
                if (_plane != null && _lastPoint != null)
                {
                    OnLeftButtonMouseUp();
                }
                _plane = null;
                _lastPoint = null;
                OnMouseUp(e);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Returns the triple product of the two unit directions with axis, which is the sine of
        /// the signed angle when axis has unit length; for small steps this is close to the angle
        /// in radians. Example: v10 = (1,0,0), v11 = (cos 0.1, sin 0.1, 0) and axis Z give a cross
        /// product of (0,0,0.0998), so the result is 0.0998, and moving the other way gives
        /// -0.0998.
        /// </summary>
        private double GetAngle(Vector3D axis, Point3D position, Point3D p0, Point3D p1)
        {
            var v10 = new Vector3D(position, p0);
            var v11 = new Vector3D(position, p1);
            v10.Normalize();
            v11.Normalize();
            return Vector3D.Dot(Vector3D.Cross(v10, v11), axis);
        }

        public override void Bury()
        {
            base.Bury();
            ViewportLayout.MouseLeftButtonDown -= ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove -= ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp -= ViewportLayout_MouseLeftButtonUp;
        }

        protected override ManipulatorBlockReference ManipulatorCreator()
        {

            double startAgl = 0;
            double endAgl = Math.PI / 6;
            var arc = new Arc(Point3D.Origin, arcRadius, startAgl, endAgl);
            // The tube comes from sweeping a circle centred on the arc start (25,0,0) along the
            // arc.
            var minorCircle = new Circle(Plane.ZX, minorRadius);
            minorCircle.Translate(new Vector3D(arcRadius, 0, 0));
            var mesh = minorCircle.SweepAsMesh<DepthZeroMesh>(arc, 0.01);
            mesh.Rotate(startAgl, Vector3D.AxisZ);

            // Start arrowhead: the cone is turned to lie along X, then -90 degrees about Z so its
            // tip points along -Y, away from the arc, and is moved to the arc start.
            var cone1 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * 3, 0, minorRadius * 9, 40);
            cone1.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone1.Rotate(startAgl - Math.PI / 2, Vector3D.AxisZ);
            cone1.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));

            // End arrowhead: it points along +Y at the start point and is then swung 30 degrees
            // with the arc, so it points out of the arc's end along its tangent.
            var cone2 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * 3, 0, minorRadius * 9, 40);
            cone2.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone2.Rotate(Math.PI / 2, Vector3D.AxisZ);
            cone2.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));
            cone2.Rotate(endAgl, Vector3D.AxisZ);

            mesh.MergeWith(cone1, true, true);
            mesh.MergeWith(cone2, true, true);


            // Repeats the arc, tube and arrowheads, scaled by expandParam.
            var minorCircle2 = new Circle(Plane.ZX, minorRadius * expandParam);
            minorCircle2.Translate(new Vector3D(arcRadius, 0, 0));
            var rotateTorqueMesh = minorCircle2.SweepAsMesh<DepthZeroMesh>(arc, 0.01);
            rotateTorqueMesh.Rotate(startAgl, Vector3D.AxisZ);

            var rotateTorqueMesh_cone1 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * 3, 0, minorRadius * expandParam * 9, 40);
            rotateTorqueMesh_cone1.Rotate(Math.PI / 2, Vector3D.AxisY);
            rotateTorqueMesh_cone1.Rotate(startAgl - Math.PI / 2, Vector3D.AxisZ);
            rotateTorqueMesh_cone1.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));

            var rotateTorqueMesh_cone2 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * 3, 0, minorRadius * expandParam * 9, 40);
            rotateTorqueMesh_cone2.Rotate(Math.PI / 2, Vector3D.AxisY);
            rotateTorqueMesh_cone2.Rotate(Math.PI / 2, Vector3D.AxisZ);
            rotateTorqueMesh_cone2.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));
            rotateTorqueMesh_cone2.Rotate(endAgl, Vector3D.AxisZ);

            rotateTorqueMesh.MergeWith(rotateTorqueMesh_cone1, true, true);
            rotateTorqueMesh.MergeWith(rotateTorqueMesh_cone2, true, true);

            rotateTorqueMesh.ColorMethod = colorMethodType.byParent;

            // Two thin spokes, from the origin to each end of the arc.
            var seg = new Circle(Plane.YZ, .03);
            var line = new Line(Point3D.Origin, new Point3D(arcRadius, 0, 0));
            var spoke = seg.SweepAsMesh<DepthZeroMesh>(line, 0.005);
            var spoke1 = spoke.Clone() as Mesh;
            spoke1.Rotate(endAgl, Vector3D.AxisZ);
            spoke.MergeWith(spoke1, true, true);
            spoke.ColorMethod = colorMethodType.byLayer;
            spoke.Color = spokeColor;

            // Turning -15 degrees about Z centres the arc on X, spanning -15 to +15 degrees.
            // Turning 90 degrees about Y then puts its midpoint at (0,0,-25) and the arc in the
            // local YZ plane, around local X, which Enable maps to the negated distal vector.
            mesh.Rotate(-Math.PI / 12, Vector3D.AxisZ);
            mesh.Rotate(Math.PI / 2, Vector3D.AxisY);
            rotateTorqueMesh.Rotate(-Math.PI / 12, Vector3D.AxisZ);
            rotateTorqueMesh.Rotate(Math.PI / 2, Vector3D.AxisY);
            spoke.Rotate(-Math.PI / 12, Vector3D.AxisZ);
            spoke.Rotate(Math.PI / 2, Vector3D.AxisY);

            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, mesh, rotateTorqueMesh, spoke);
        }
    }
}
