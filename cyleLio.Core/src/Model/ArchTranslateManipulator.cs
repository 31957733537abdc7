/*
 * Lets the user slide a target arch along one of the arch's own axes by dragging a double-headed
 * arrow in an Eyeshot viewport. The constructor builds the arrow along world X. Enable picks the
 * buccal/lingual or the mesial/distal case, maps the arrow onto the matching arch axis and sets
 * Direction to that axis. It then adds the arrow to the viewport and hooks the mouse handlers, and
 * Bury unhooks them. During a drag, the cursor is projected onto a camera-facing plane, and only
 * its movement along Direction moves the arrow.
 */
using System;
using System.Drawing;
using System.Windows.Input;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.Core.Extensions;
using Point = System.Windows.Point;
using Transformation = devDept.Geometry.Transformation;
using devDept.Graphics;
namespace cyleLio.Core.Model
{
    /// <summary>
    /// 平移操作类
    /// </summary>
    public class ArchTranslateManipulator : ArchManipulatorBase
    {
        #region Fields
        /// <summary>
        /// Stem length of each half of the arrow; the default constructor passes 10.
        /// </summary>
        private double length = 5;
        private double minorRadius = 0.07;
        private double expandParam = 1.5;
        /// <summary>
        /// The kind of translation the arrow performs; Enable(string) switches on this field, so it
        /// must hold one of the two translation kinds by the time that method is called.
        /// </summary>
        private ToothManipulatorType manipulatorType;
        private Vector3D direction;

        /// <summary>
        /// Last projected cursor point of a drag; it is null outside a drag, and that stops
        /// MouseMove from moving anything.
        /// </summary>
        private Point3D _lastPoint;
        /// <summary>
        /// Plane through Location with normal Direction; it is used only to measure distance along
        /// Direction.
        /// </summary>
        private Plane _plane;
        /// <summary>
        /// Camera-facing plane through Location that the cursor is actually projected onto.
        /// </summary>
        private Plane _dragPlane;

        #endregion

        #region Properties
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
        /// 平移操作方向
        /// </summary>
        public Vector3D Direction
        {
            // Falls back to world X on first read; the constructor builds the arrow while
            // Direction still has this value.
            get
            {
                if (direction == null)
                {
                    direction = Vector3D.AxisX;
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

        #endregion

        #region Constructors
        /// <summary>
        /// Uses stem length 10, stem radius 0.1 and enlargement 3.
        /// </summary>
        public ArchTranslateManipulator(ViewportLayout viewportLayout)
            : this(viewportLayout, 10, 0.1, 3, Color.FromArgb(120, Color.YellowGreen), Color.YellowGreen)
        { }
        /// <summary>
        /// Length, radius and enlargement are set before ManipulatorCreator runs, because it reads
        /// them to size both arrows.
        /// </summary>
        public ArchTranslateManipulator(ViewportLayout viewportLayout, double length, double radius, double expandParam, Color renderColor, Color hoverColor, string name = "Translation")
        {
            ViewportLayout = viewportLayout;
            Name = name;
            RenderColor = renderColor;
            HoverColor = hoverColor;

            Length = length;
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
        /// The base is enabled first; with no Target, the manipulator buries itself at once and
        /// adds nothing to the viewport.
        /// </summary>
        public override void Enable(ToothManipulatorType manipulatorType)
        {
            base.Enable(manipulatorType);

            if (Target == null)
            {
                this.Bury();
                return;
            }

            Transformation tran = new Transformation();
            // The arrow was built along world X. Buccal/lingual maps the frame (X,Y,Z) at the
            // origin onto the arch frame, which sends X to the arch x axis; mesial/distal maps the
            // frame (Y,X,Z), so world X lands on the arch y axis. Direction is set to the same
            // arch axis so that drags follow the arrow; any other kind throws.
            switch (manipulatorType)
            {
                case(ToothManipulatorType.TranslationBuccalOrLingual):
                    tran.Rotation(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ, Target.Arch.Axis.O, Target.Arch.Axis.xAxis, Target.Arch.Axis.yAxis, Target.Arch.Axis.zAxis); 
                    Direction = Target.Arch.Axis.xAxis;
                    break;
                case (ToothManipulatorType.TranslationMesialOrDistal):
                    tran.Rotation(Point3D.Origin, Vector3D.AxisY, Vector3D.AxisX, Vector3D.AxisZ, Target.Arch.Axis.O, Target.Arch.Axis.xAxis, Target.Arch.Axis.yAxis, Target.Arch.Axis.zAxis);
                    Direction = Target.Arch.Axis.yAxis;
                    break;
                default:
                    throw new Exception("ManipulatorType Error");
            }

            // The kind is stored after the switch, so a kind that throws leaves the previous value
            // in place.
            ManipulatorType = manipulatorType;

            ManipulatorObject.TransformBy(tran);

            ViewportLayout.Entities.Add(ManipulatorObject);

            ViewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove += ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;
        }

        /// <summary>
        /// Uses the stored manipulatorType rather than an argument, then redraws so the arrow shows
        /// at once.
        /// </summary>
        public override void Enable(string name)
        {
            base.Enable(name);

            if (Target == null)
            {
                this.Bury();
                return;
            }

            Transformation tran = new Transformation();
            switch (manipulatorType)
            {
                case (ToothManipulatorType.TranslationBuccalOrLingual):
                    tran.Rotation(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ, Target.Arch.Axis.O, Target.Arch.Axis.xAxis, Target.Arch.Axis.yAxis, Target.Arch.Axis.zAxis); 
                    Direction = Target.Arch.Axis.xAxis;
                    break;
                case (ToothManipulatorType.TranslationMesialOrDistal):
                    tran.Rotation(Point3D.Origin, Vector3D.AxisY, Vector3D.AxisX, Vector3D.AxisZ, Target.Arch.Axis.O, Target.Arch.Axis.xAxis, Target.Arch.Axis.yAxis, Target.Arch.Axis.zAxis);
                    Direction = Target.Arch.Axis.yAxis;
                    break;
                default:
                    throw new Exception("ManipulatorType Error");
            }

            ManipulatorType = manipulatorType;

            ManipulatorObject.TransformBy(tran);

            ViewportLayout.Entities.Add(ManipulatorObject);

            ViewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove += ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;

            ViewportLayout.Invalidate();
        }
        /// <summary>
        /// The handlers are unhooked before the base clean-up.
        /// </summary>
        public override void Bury()
        {
            ViewportLayout.MouseLeftButtonDown -= ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove -= ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp -= ViewportLayout_MouseLeftButtonUp;

            base.Bury();
        }

        #endregion

        #region Event
        private void ViewportLayout_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // No anchor is set unless OnMouseDown accepts the press.
                if (!OnMouseDown(e)) return;

                _plane = new Plane(Location, Direction);
                Point3D p;
                // The cursor is projected onto a plane through Location parallel to the far plane. _plane only
                // measures how far apart the points are along Direction.
                _dragPlane = new Plane(Location, ViewportLayout.Camera.FarPlane.AxisZ);
                ViewportLayout.ScreenToPlane(e.GetPosition(ViewportLayout).ConvertPoint(), _dragPlane, out p);
                _lastPoint = p;
                // Capturing the mouse keeps moves and the release coming here even when the cursor
                // leaves the viewport.
                ViewportLayout.CaptureMouse();
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                throw ex;
            }
        }

        private void ViewportLayout_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // OnMouseMove runs for every move, before the drag check.
                OnMouseMove(e);

                if (e.LeftButton != MouseButtonState.Pressed || _lastPoint == null) return;

                Point3D p1;
                ViewportLayout.ScreenToPlane(e.GetPosition(ViewportLayout).ConvertPoint(), _dragPlane, out p1);

                if (p1 != null)
                {
                    // Example: with Location at the origin and Direction (1,0,0), a last point
                    // (2,3,0) and a new point (2.5,1,0) lie 2 and 2.5 from _plane. Delta is
                    // therefore 0.5, and the arrow moves by (0.5,0,0) while the drop in y is
                    // ignored.
                    Delta = _plane.DistanceTo(p1) - _plane.DistanceTo(_lastPoint);

                    Transformation transformation = new Translation(Direction * Delta);

                    ManipulatorObject.TransformBy(transformation);

                    // RelativeTransformation holds only this step and AbsoluteTransformation holds
                    // the arrow's accumulated transformation; no running total is kept here.
                    RelativeTransformation = transformation;
                    AbsoluteTransformation = ManipulatorObject.Transformation;

                    ViewportLayout.Invalidate();

                    // The next step is measured from this point, so the steps add up instead of
                    // repeating.
                    _lastPoint = p1;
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
                // Clearing _lastPoint ends the drag, because MouseMove returns while it is null;
                // _dragPlane is left as it is and replaced on the next press.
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

        #region Private Methods


        /// <summary>
        /// Builds a double-headed arrow through the origin along Direction, which is still world X
        /// when the constructor calls this method. With the default constructor, the stem radius is
        /// 0.1, each stem is 10 long, and each head is 0.3 in radius and 0.9 long. The enlarged
        /// copy scales the radii and head length by 3 but keeps the stem length.
        /// </summary>
        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            Mesh block = Mesh.CreateArrow<DepthZeroMesh>(Point3D.Origin, Direction, MinorRadius, Length, MinorRadius * 3, MinorRadius * 9, 40);
            Mesh tempBlock = (Mesh)block.Clone();
           // A half turn about an axis perpendicular to Direction through the origin flips the
           // copy to point the other way, so the merged mesh has a head at each end.
           tempBlock.Rotate(Math.PI, Direction.FindAnyPerpendicular(), Point3D.Origin);
            block.MergeWith(tempBlock, true, true);


            Mesh arrow = Mesh.CreateArrow<DepthZeroMesh>(Point3D.Origin, Direction, MinorRadius * ExpandParam, Length, MinorRadius * 3 * ExpandParam, MinorRadius * 9 * ExpandParam, 40);
            Mesh tempArrow = arrow.Clone() as Mesh;
            tempArrow.Rotate(Math.PI, Direction.FindAnyPerpendicular(), Point3D.Origin);
            arrow.MergeWith(tempArrow, true, true);
            // The enlarged arrow takes its colour from the block reference that holds it.
            arrow.ColorMethod = colorMethodType.byParent;    

            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, block, arrow); ;
        }



        #endregion
    }
}
