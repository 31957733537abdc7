/*
 * Provides a draggable handle, a red sphere with a two-headed arrow, that is placed on a target
 * arch and slides along the arch's x axis while the left mouse button is held. Enable aligns the
 * prebuilt handle mesh to the arch's axes at a given point, adds it to the viewport and hooks the
 * three mouse handlers; Bury and UnregisterEvents unhook them. A drag runs down, move, up: the
 * down handler fixes two planes and a start point, each move turns cursor travel into a
 * translation along Direction, and the up handler reports the end and clears the drag state.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cymeTo.Core.Extensions;
using cymeTo.Core.Model;
using System;
using System.Drawing;
using System.Windows.Input;


namespace cyleLio.Core.Model
{
    public class ArchControlPointManipulator : ArchManipulatorBase
    {
        ToothManipulatorType manipulatorType;
        /// <summary>
        /// These initial values are always replaced, because both constructors end up passing
        /// explicit length, radius and expand values.
        /// </summary>
        double length = 5;
        double minorRadius = 0.07;
        double expandParam = 1.5;
        Vector3D direction;
        Point3D controlPoint;
        public double Length
        {
            get { return length; }
            set
            {
                if (length != value)
                {
                    length = value;

                    OnPropertyChanged("Length");
                }
            }
        }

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


        public ToothManipulatorType ManipulatorType
        {
            get { return manipulatorType; }
            set
            {
                if (manipulatorType != value)
                {
                    manipulatorType = value;

                    OnPropertyChanged("ManipulatorType");
                }
            }
        }

        /// <summary>
        /// Movement direction
        /// </summary>
        public Vector3D Direction
        {
            // Falls back to the world Y axis while no direction has been set, which is the case
            // when the constructor builds the mesh, since the constructor never assigns Direction.
            get
            {
                if (direction==null)
                {
                    direction = Vector3D.AxisY;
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
        /// Plain storage with no change notification; Enable(string) reads it as the handle
        /// position, so it must be set before that call.
        /// </summary>
        public Point3D ControlPoint
        {
            get { return controlPoint; }
            set
            {
                controlPoint = value;

            }
        }

        #region "Construct"

        /// <summary>
        /// Default sizes are length 10, radius 0.1 and expand factor 3; the render colour is the
        /// hover colour at alpha 70 of 255, so the idle handle is drawn semi-transparent.
        /// </summary>
        public ArchControlPointManipulator(ViewportLayout viewportLayout) : this(viewportLayout,  10, 0.1, 3, Color.FromArgb(70, Color.YellowGreen), Color.YellowGreen,"archPoint") { }

        public ArchControlPointManipulator(ViewportLayout viewportLayout,double length,double radius,
            double expandParam, Color renderColor, Color hoverColor,string name= "archPoint")
        {
            ViewportLayout = viewportLayout;
            this.Name = name;
            RenderColor = renderColor;
            HoverColor = hoverColor;

            // Length, MinorRadius and ExpandParam must be set before ManipulatorCreator runs,
            // because it reads them to size the arrow; changing them later does not rebuild the
            // mesh.
            Length = length;
            MinorRadius = radius;
            ExpandParam = expandParam;

            // Both start as identity; MouseMove replaces them on each drag step.
            RelativeTransformation = new Identity();
            AbsoluteTransformation = new Identity();

            ManipulatorObject = ManipulatorCreator();
        }
        #endregion

        public override void Enable(Point3D point)
        {
            base.Enable(point);

            // With no target arch the handle is buried and its mouse handlers unhooked instead of
            // being shown.
            if (Target == null)
            {
                Bury();
                return;
            }
            Transformation trans = new Transformation();
            // Maps the world frame at the origin onto the arch frame at point, so the mesh built
            // along world axes ends up at point and turned to match the arch's axes.
            trans.Rotation(
                   Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ,
                   point, Target.Arch.Axis.xAxis, Target.Arch.Axis.yAxis, Target.Arch.Axis.zAxis);
            // Drags move along the arch's x axis; MouseMove translates by multiples of this
            // vector.
            Direction = Target.Arch.Axis.xAxis;

            ManipulatorType = manipulatorType;
            ManipulatorObject.TransformBy(trans);

            ViewportLayout.Entities.Add(ManipulatorObject);

            // Each += adds another subscription, so every call here must be balanced by Bury or
            // UnregisterEvents, or the handlers run more than once per event.
            ViewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove += ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;
        }

        public override void Enable(string name)
        {
            base.Enable(name);

            if (Target == null)
            {
                Bury();
                return;
            }
            Transformation trans = new Transformation();
            // Same alignment as the point overload, but the handle goes to ControlPoint, which the
            // caller sets beforehand.
            trans.Rotation(
                   Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ,
                   ControlPoint, Target.Arch.Axis.xAxis, Target.Arch.Axis.yAxis, Target.Arch.Axis.zAxis);
            Direction = Target.Arch.Axis.xAxis;
            ManipulatorType = manipulatorType;
            ManipulatorObject.TransformBy(trans);
            ViewportLayout.Entities.Add(ManipulatorObject);
            ViewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove += ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;
            // Redraws at once so the newly added handle appears without waiting for another
            // repaint.
            ViewportLayout.Invalidate();
        }

        public override void Bury()
        {
            // Handlers are unhooked first so no mouse event reaches the handle after base.Bury.
            ViewportLayout.MouseLeftButtonDown -= ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove -= ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp -= ViewportLayout_MouseLeftButtonUp;
            base.Bury();
        }

        public override void RegisterEvents()
        {
            ViewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove += ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;

            base.RegisterEvents();
        }

        public override void UnregisterEvents()
        {
            ViewportLayout.MouseLeftButtonDown -= ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove -= ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp -= ViewportLayout_MouseLeftButtonUp;

            base.UnregisterEvents();
        }

        /// <summary>
        /// Drag state: _plane and _lastPoint are set on button down and reset to null on button up,
        /// and a null _lastPoint tells MouseMove that no drag is in progress; _dragPlane keeps its
        /// last value.
        /// </summary>
        Point3D _lastPoint;
        Plane _plane;
        Plane _dragPlane;

        #region "Events handler"

        private void ViewportLayout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // When the base rejects the press, no drag state is set, so later moves are
                // ignored.
                if (!OnMouseDown(e))
                {
                    return;
                }

                var objectId = ManipulatorObject.BlockName;
                // Plane through the handle with Direction as its normal; distance from it measures
                // how far a point lies along Direction.
                _plane = new Plane(Location, Direction);

                // Projects the click onto a plane through the handle parallel to the camera far
                // plane; this is the reference point for the first move.
                _dragPlane = new Plane(Location, ViewportLayout.Camera.FarPlane.AxisZ);
                ViewportLayout.ScreenToPlane(e.GetPosition(ViewportLayout).ConvertPoint(), _dragPlane, out _lastPoint);
                // Capturing the mouse keeps move and up events coming to the viewport even when
                // the cursor leaves it mid-drag.
                ViewportLayout.CaptureMouse();
            }
            catch (Exception ex)
            {
                // Breaks into an attached debugger before rethrowing; without a debugger the
                // exception simply propagates to the caller.
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }

        private void ViewportLayout_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Runs on every move, pressed or not, before the drag check.
                OnMouseMove(e);

                if (e.LeftButton != MouseButtonState.Pressed || _lastPoint == null)
                {
                    return;
                }

                Point3D current;
                ViewportLayout.ScreenToPlane(e.GetPosition(ViewportLayout).ConvertPoint(), _dragPlane, out current);

                // A null projection skips this step and keeps _lastPoint, so the next move
                // measures from the last good point.
                if (current != null)
                {
                    // Only the part of the cursor's motion along Direction counts: the change in
                    // distance from _plane between the previous and current points. For example,
                    // moving from 2 to 3.5 units away on the same side gives Delta 1.5 and a shift
                    // of 1.5 times Direction.
                    Delta = _plane.DistanceTo(current) - _plane.DistanceTo(_lastPoint);
                    Transformation match = new Translation(Direction * Delta);
                    ManipulatorObject.TransformBy(match);
                    // RelativeTransformation holds just this step, while AbsoluteTransformation
                    // takes the block reference's accumulated transformation.
                    RelativeTransformation = match;
                    AbsoluteTransformation = ManipulatorObject.Transformation;
                    ViewportLayout.Invalidate();
                    // Advancing the reference point makes each step incremental; without it every
                    // move would re-apply the whole offset since the press.
                    _lastPoint = current;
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
                // The completion callback fires only when a drag actually began; a release after a
                // rejected press only resets state.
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
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }
        #endregion

        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            // The sphere keeps its own red colour through byEntity, while the arrow below uses
            // byParent and so follows the block reference's colour.
            Mesh interiorSphere = Mesh.CreateSphere(0.2, 15, 4);
            interiorSphere.Color = Color.Red;
            interiorSphere.ColorMethod = colorMethodType.byEntity;
            // Built along Direction, which here is still the world Y default. With the default
            // constructor (radius 0.1, expand 3, length 10) the stem has radius 0.3 and length 5,
            // and the head radius 0.9 and length 2.7.
            Mesh arrow = Mesh.CreateArrow<DepthZeroMesh>(Point3D.Origin, Direction,
                MinorRadius * ExpandParam, Length / 2, MinorRadius * 3 * ExpandParam, MinorRadius * 9 * ExpandParam, 40,
                Mesh.natureType.Plastic, Mesh.edgeStyleType.Sharp);

            // A copy turned half a turn about a perpendicular points the opposite way; merged with
            // the original it gives a two-headed arrow whose halves meet at the origin.
            Mesh arrowCopy = (Mesh)arrow.Clone();
            arrowCopy.Rotate(Math.PI, Direction.FindAnyPerpendicular(), Point3D.Origin);
            arrow.MergeWith(arrowCopy, true, true);

            // The merged arrow is then turned a quarter turn about a perpendicular of Direction,
            // so it no longer lies along Direction itself.
            arrow.Rotate(Math.PI / 2, Direction.FindAnyPerpendicular(), Point3D.Origin);
            arrow.ColorMethod = colorMethodType.byParent;
            return this.BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, interiorSphere, arrow);
        }
    }
}
