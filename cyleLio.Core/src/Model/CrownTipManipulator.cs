/*
 * Provides a draggable arc-shaped handle that rotates a tooth about an axis through its root
 * resistance center. The constructor builds the geometry once as a named block. Enable moves the
 * handle into the tooth's frame, picks the rotation axis and hooks the viewport's left-button and
 * mouse-move events; Bury unhooks them. A drag starts only when the base hit test finds a
 * manipulator under the cursor. Each mouse move projects the cursor onto a plane normal to
 * RotateAxis, turns the change between successive points into an angle, rotates the handle by it
 * and publishes the step through Delta, RelativeTransformation and AbsoluteTransformation.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using System.Drawing;
using devDept.Graphics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core.Extensions;

namespace cyleLio.Core.Model
{
   public class CrownTipManipulator : ToothManipulatorBase
    {
        /// <summary>
        /// Axis that drags rotate about, through Location; Enable sets it and each mouse-down uses
        /// it as the normal of the drag plane.
        /// </summary>
        private Vector3D rotateAxis;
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

        /// <summary>
        /// Radius of the arc handle in model units; the arc's midpoint ends up this far from the
        /// rotation center along the tooth's extrusion vector.
        /// </summary>
        private double arcRadius = 25;
        /// <summary>
        /// Tube radius of the visible arc; the cones at its ends use 3 and 9 times this value for
        /// their base radius and height.
        /// </summary>
        private double minorRadius = 0.1;

        /// <summary>
        /// Scale applied to the tube and cone sizes of the enlarged copy of the arc, which makes
        /// the handle easier to hit under the cursor.
        /// </summary>
        private double expandParam = 3;

        private Color spokeColor = Color.Magenta;
        /// <summary>
        /// Last projected cursor point of the current drag, or null when no drag is in progress;
        /// the mouse-move and mouse-up handlers test it for that.
        /// </summary>
        private Point3D _lastPoint;
        /// <summary>
        /// Plane of the current drag, rebuilt on every mouse-down and cleared on mouse-up.
        /// </summary>
        private Plane _plane;
        private Vector3D directionAxis = Vector3D.AxisZ;
        private Plane parallelPlane = Plane.YZ;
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
        /// 平行平面
        /// </summary>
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

        public CrownTipManipulator(ViewportLayout viewportLayout)
            : this(viewportLayout, Color.FromArgb(120, Color.YellowGreen), Color.YellowGreen)
        {
        }


        /// <summary>
        /// Members are assigned in this order because ManipulatorCreator needs ViewportLayout for
        /// its block dictionary, Name as the block key and RenderColor as the block reference's
        /// color.
        /// </summary>
        public CrownTipManipulator(ViewportLayout viewportLayout, Color renderColor, Color hoverColor, string name = "RootTorque")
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
            Transformation transformation = new Transformation();
            // Maps the world frame at the origin, with axes Y, -X and Z, onto the tooth frame at
            // the root resistance center, with buccal, distal and extrusion axes. The arc built in
            // ManipulatorCreator lies in the world YZ plane with normal along -X, so it ends up in
            // a plane whose normal is the distal vector.
            transformation.Rotation(new Point3D(0, 0, 0), Vector3D.AxisY, -1.0 * Vector3D.AxisX, Vector3D.AxisZ,
                Target.RootResistanceCenter, Target.BuccalVector, Target.DistalVector, Target.ExtrusionVector);  
            ManipulatorObject.TransformBy(transformation);
            Location = Target.RootResistanceCenter;
            Vector3D vector = AdjustTargetDistalVector();
            // Teeth whose Num converts to 16 or less rotate about the negated adjusted distal
            // vector; all other teeth use it as it is.
            RotateAxis = Target.Num.ToInt32() <= 16 ? -1.0 * vector : vector;
            // The handle is added to the scene before the mouse handlers are hooked, so the first
            // hit test can already find it.
            ViewportLayout.Entities.Add(ManipulatorObject);
            ViewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove += ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;
        }

        /// <summary>
        /// Removes the geometry through the base, then unhooks the handlers that Enable added.
        /// Enable and Bury must be paired, because each Enable adds the handlers once more.
        /// </summary>
        public override void Bury()
        {
            base.Bury();
            ViewportLayout.MouseLeftButtonDown -= ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove -= ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp -= ViewportLayout_MouseLeftButtonUp;
        }

        void ViewportLayout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!OnMouseDown(e))
                    return;
                // The plane passes through the rotation center and is perpendicular to the
                // rotation axis, so every projected cursor point lies in the plane of rotation.
                _plane = new Plane(Location, RotateAxis);
                
                ViewportLayout.ScreenToPlane(e.GetPosition(ViewportLayout).ConvertPoint(), _plane, out  _lastPoint);
                // Capturing the mouse keeps move and up events arriving while the cursor is
                // outside the viewport; OnMouseUp releases the capture.
                ViewportLayout.CaptureMouse();
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        void ViewportLayout_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                OnMouseMove(e);
                // The base hover handling runs first; it returns at once while any button is
                // pressed, so hover colors don't change during a drag.
                if (e.LeftButton != MouseButtonState.Pressed || _lastPoint == null)
                    return;
                Point3D currentPoint;
                ViewportLayout.ScreenToPlane(e.GetPosition(ViewportLayout).ConvertPoint(), _plane, out  currentPoint);

                if (currentPoint != null)
                {
                    var ang = GetAngle(RotateAxis, Location, _lastPoint, currentPoint);
                    // A zero step publishes nothing and keeps _lastPoint, so the next step is
                    // measured from the same point.
                    if (ang == 0)
                        return;
                    // Converts radians to degrees; for example, a step of 0.0175 rad gives a Delta
                    // of about 1.0.
                    Delta = ang / Math.PI *180;
                    // Delta is set before RelativeTransformation because that setter raises
                    // TransformationChanged with the stored delta, so listeners get the delta of
                    // this step.
                    IsModify = true;
                    Transformation trans = new Rotation(ang, RotateAxis, Location);
                    ManipulatorObject.TransformBy(trans);
                    // RelativeTransformation holds only this step's rotation, while
                    // AbsoluteTransformation takes the handle's accumulated transformation.
                    RelativeTransformation = trans;
                    AbsoluteTransformation = ManipulatorObject.Transformation;
                    ViewportLayout.Invalidate();
                    // Advancing the reference point makes each later angle incremental rather than
                    // measured from the mouse-down point.
                    _lastPoint = currentPoint;
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        void ViewportLayout_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The finished-drag event is raised only when a drag actually began on a
                // manipulator, that is, when mouse-down set both the plane and a point.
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
        /// Returns the dot product of the cross product of the two unit directions from the center
        /// with the axis. Both points lie in a plane normal to the axis, so for a unit axis this is
        /// the sine of the signed angle from p0 to p1, which is close to the angle for small steps:
        /// a 0.1 rad move gives about 0.0998. The sign follows the right-hand rule about the axis.
        /// </summary>
        private double GetAngle(Vector3D axis, Point3D position, Point3D p0, Point3D p1)
        {
            var vec1 = new Vector3D(position, p0);
            var vec2 = new Vector3D(position, p1);
            vec1.Normalize();
            vec2.Normalize();
            return Vector3D.Dot(Vector3D.Cross(vec1, vec2), axis);
        }


        /// <summary>
        /// Builds a 30-degree arc of radius arcRadius in the XY plane, a tube swept along it and
        /// cones at both ends. A fatter copy of the same shape and two thin spokes from the center
        /// to the arc ends are added as well. The whole shape is then turned so that it sits
        /// symmetrically about +Z in the YZ plane.
        /// </summary>
        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            double startAngle = 0;
            double totalAngle = Math.PI / 6;

            Arc arc = new Arc(Point3D.Origin, arcRadius, startAngle, totalAngle);
            Circle circle = new Circle(Plane.ZX, minorRadius);
            circle.Translate(new Vector3D(arcRadius, 0, 0));
            // Sweeps the small circle, placed at the arc's start point, along the arc to form the
            // visible tube.
            Mesh arrow = circle.SweepAsMesh<DepthZeroMesh>(arc, 0.01);
            arrow.Rotate(startAngle, Vector3D.AxisZ);

            Mesh cone = Mesh.CreateCone<DepthZeroMesh>(minorRadius * 3, 0, minorRadius * 9, 40);
            cone.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone.Rotate(startAngle - Math.PI / 2, Vector3D.AxisZ);
            cone.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));

            Mesh cone1 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * 3, 0, minorRadius * 9, 40);
            cone1.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone1.Rotate(Math.PI / 2, Vector3D.AxisZ);
            cone1.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));
            // The second cone is built like the first at the arc's start and then carried round by
            // the full 30 degrees to the arc's end.
            cone1.Rotate(Math.PI / 6, Vector3D.AxisZ);

            arrow.MergeWith(cone, true, true);
            arrow.MergeWith(cone1, true, true);

        // 碰撞区域
        Circle arc1 = new Circle(Plane.ZX, minorRadius * expandParam);
           // The same tube and end cones are built again with expandParam times the radii, so a
           // tube of 0.3 instead of 0.1, to form the enlarged hit area.
           arc1.Translate(new Vector3D(arcRadius, 0, 0));
           Mesh arrow1 = arc1.SweepAsMesh<DepthZeroMesh>(arc, 0.01);
            arrow1.Rotate(startAngle, Vector3D.AxisZ);

            Mesh cone2 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * 3, 0, minorRadius * expandParam * 9, 40);
            cone2.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone2.Rotate(startAngle - Math.PI / 2, Vector3D.AxisZ);
            cone2.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));

            Mesh cone3 = Mesh.CreateCone<DepthZeroMesh>(minorRadius * expandParam * 3, 0, minorRadius * expandParam * 9, 40);
            cone3.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone3.Rotate(Math.PI / 2, Vector3D.AxisZ);
            cone3.Translate(new Vector3D(Point3D.Origin, new Point3D(arcRadius, 0, 0)));
            cone3.Rotate(Math.PI / 6, Vector3D.AxisZ);

            arrow1.MergeWith(cone2, true, true);
            arrow1.MergeWith(cone3, true, true);
            arrow1.ColorMethod = colorMethodType.byEntity;

            Circle c = new Circle(Plane.YZ, 0.03);
            Line l = new Line(Point3D.Origin, new Point3D(arcRadius, 0, 0));
            Mesh t = c.SweepAsMesh<DepthZeroMesh>(l, 0.005);
            //定位杆
            Mesh mesh = t.Clone() as Mesh;
            
            // A copy of the spoke is turned by the arc's 30 degrees, so the two spokes meet the
            // arc's two ends.
            mesh.Rotate(Math.PI / 6, Vector3D.AxisZ);
            t.MergeWith(mesh, true, true);
            t.ColorMethod = colorMethodType.byObject;
            t.Color = spokeColor;

            // Turning by -15 degrees about Z centers the 0-to-30-degree arc on the +X axis;
            // turning by -90 degrees about Y then carries +X to +Z and the arc's normal from +Z to
            // -X.
            arrow.Rotate(-Math.PI / 12, Vector3D.AxisZ);
            arrow.Rotate(-Math.PI / 2, Vector3D.AxisY);

            arrow1.Rotate(-Math.PI / 12, Vector3D.AxisZ);
            arrow1.Rotate(-Math.PI / 2, Vector3D.AxisY);
            
            // 定位杆
            t.Rotate(-Math.PI / 12, Vector3D.AxisZ);
            t.Rotate(-Math.PI / 2, Vector3D.AxisY);

            // All three meshes go into one block, so any part of the handle, including the
            // enlarged copy, hits as the same block reference.
            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, new Entity[] { arrow, arrow1, t });
        }
    }
}
