/*
 * Builds a double-headed arrow handle that slides a tooth handle along one of the tooth's three
 * axes, chosen by ToothManipulatorType. The constructor builds the arrow once along local X.
 * Enable rotates that frame onto the tooth so local X lies on the chosen axis line, records the
 * matching Direction, adds the handle and subscribes the mouse handlers. On a left press a drag
 * plane and a measuring plane are fixed through Location. Each move projects the cursor onto the
 * drag plane and turns its change in distance from the measuring plane into a translation along
 * Direction, published through Delta and the transformation properties. Release reports the end of
 * the drag, and Bury detaches the handlers before the base clean-up.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Input;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cymeTo.Core.Extensions;

namespace cyleLio.Core.Model
{
    public class TranslationManipulator : ToothManipulatorBase
    {
        private ToothManipulatorType manipulatorType;
        /// <summary>
        /// Stays null until set, and the getter then supplies AxisX, which is what
        /// ManipulatorCreator sees during construction.
        /// </summary>
        private Vector3D direction;
        /// <summary>
        /// Non-null only between a handled press and the release.
        /// </summary>
        private Point3D _lastPoint;
        private Plane _plane;
        private Plane _dragPlane;

        public double Length
        {
            get { return length; }
            set
            {
                if (length != value)
                {
                    length = value;
                    OnPropertyChanged(nameof(Length));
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
                    OnPropertyChanged(nameof(MinorRadius));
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
                    OnPropertyChanged(nameof(ExpandParam));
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
                    OnPropertyChanged(nameof(ManipulatorType));
                }
            }
        }

        public Vector3D Direction
        {
            get
            {
                if (direction == null)
                    direction = Vector3D.AxisX;

                return direction;
            }
            set
            {
                if (direction != value)
                {
                    direction = value;
                    OnPropertyChanged(nameof(Direction));
                }
            }
        }

        /// <summary>
        /// Default arrow: length 10, shaft radius 0.1, enlargement factor 3, translucent
        /// yellow-green with solid yellow-green on hover.
        /// </summary>
        public TranslationManipulator(ViewportLayout viewportLayout)
            : this(viewportLayout, 10, 0.1, 3, Color.FromArgb(120, Color.YellowGreen), Color.YellowGreen)
        {
        }

        /// <summary>
        /// These initializers run before the constructor body, which then overwrites all three.
        /// </summary>
        private double length = 5;
        private double minorRadius = 0.07;
        private double expandParam = 1.5;

        /// <summary>
        /// Sizes are set before ManipulatorCreator reads them; Direction is still unset here, so
        /// the arrow is built along X.
        /// </summary>
        public TranslationManipulator(ViewportLayout viewportLayout, double length, double radius, double expandParam, Color renderColor, Color hoverColor, string name = "Translation")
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

            ManipulatorObject = ManipulatorCreator();
        }

        public override void Enable(ToothManipulatorType manipulatorType)
        {
            base.Enable(manipulatorType);

            // Without a Target the handle is buried at once, and nothing is added or subscribed.
            if (Target == null)
            {
                this.Bury();
                return;
            }

            var trans = new Transformation();
            // Each case sends local X, the arrow's axis, onto the movement axis: extrusion for
            // ExtruOrIntru, buccal for BuccalOrLingual and the reversed distal vector for
            // MesialOrDistal, where the sign does not show on a double-headed arrow.
            switch (manipulatorType)
            {
                case ToothManipulatorType.TranslationExtruOrIntru:
                    trans.Rotation(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisY, Vector3D.AxisX,
                        Target.Position, Target.BuccalVector, Target.DistalVector, Target.ExtrusionVector);
                    Direction = Target.ExtrusionVector;
                    break;
                case ToothManipulatorType.TranslationBuccalOrLingual:
                    trans.Rotation(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ, Target.Position, Target.BuccalVector, Target.DistalVector, Target.ExtrusionVector);
                    // The buccal direction is flipped for teeth 1–8 and 17–24, as
                    // AdjustTargetBuccalVector does.
                    Direction = AdjustTargetBuccalVector();
                    break;
                case ToothManipulatorType.TranslationMesialOrDistal:
                    trans.Rotation(Point3D.Origin, Vector3D.AxisY, -1 * Vector3D.AxisX, Vector3D.AxisZ, Target.Position, Target.BuccalVector, Target.DistalVector, Target.ExtrusionVector);
                    Direction = Target.DistalVector;
                    break;
                default:
                    // An unknown type throws before anything is transformed, added or subscribed.
                    throw new Exception("ManipulatorType Error");
            }
            ManipulatorType = manipulatorType;
            ManipulatorObject.TransformBy(trans);
            ViewportLayout.Entities.Add(ManipulatorObject);

            // Handlers are added here and removed in Bury; enabling twice without Bury would run
            // each handler twice per event.
            ViewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove += ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;
        }

        public override void Bury()
        {
            ViewportLayout.MouseLeftButtonDown -= ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove -= ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp -= ViewportLayout_MouseLeftButtonUp;
            base.Bury();
        }

        private void ViewportLayout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a press the base accepts starts a drag.
                if (!base.OnMouseDown(e))
                    return;

                // Measuring plane through Location with normal Direction; a point's distance to it
                // is its position along Direction.
                _plane = new Plane(Location, Direction);
                // Points are taken on a plane through Location parallel to the camera's far plane;
                // _plane only measures them.
                _dragPlane = new Plane(Location, ViewportLayout.Camera.FarPlane.AxisZ);
                ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _dragPlane, out _lastPoint);

                // Capturing the mouse keeps move and up events arriving while the cursor is
                // outside the viewport.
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
                base.OnMouseMove(e);

                if (e.LeftButton == MouseButtonState.Pressed && _lastPoint != null)
                {
                    Point3D p;

                    ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _dragPlane, out p);
                    if (p != null)
                    {
                        // Change of position along Direction since the last point: distances 1.0
                        // then 1.4 give Delta 0.4 and a shift of 0.4 × Direction. _plane stays
                        // where the press put it, so every step is measured from the same
                        // reference.
                        Delta = _plane.DistanceTo(p) - _plane.DistanceTo(_lastPoint);
                        var trans = new Translation(Direction * Delta);
                        IsModify = true;
                        ManipulatorObject.TransformBy(trans);
                        // RelativeTransformation holds this step alone; AbsoluteTransformation
                        // holds the handle's accumulated transformation.
                        RelativeTransformation = trans;
                        AbsoluteTransformation = ManipulatorObject.Transformation;

                        ViewportLayout.Invalidate();

                        // Advancing _lastPoint keeps each step incremental.
                        _lastPoint = p;
                    }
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
                // The end-of-drag callback fires only for a drag that a handled press began.
                if (_plane != null && _lastPoint != null)
                {
                    OnLeftButtonMouseUp();
                }

                _plane = null;
                _lastPoint = null;
                base.OnMouseUp(e);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }

        /// <summary>
        /// Builds an arrow along Direction (AxisX during construction) with shaft radius
        /// MinorRadius, shaft length Length and a head sized from 3 and 9 times MinorRadius. It
        /// then merges a copy turned 180° about a perpendicular through the origin, putting heads
        /// at both ends.
        /// </summary>
        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            var cylinder = Mesh.CreateArrow<DepthZeroMesh>(Point3D.Origin, Direction, MinorRadius, Length, MinorRadius * 3,
                MinorRadius * 9, 40, Mesh.natureType.Smooth, Mesh.edgeStyleType.None);

            var cylinder2 = (Mesh)cylinder.Clone();
            cylinder2.Rotate(Math.PI, Vector3DExtensions.FindAnyPerpendicular(Direction), Point3D.Origin);

            cylinder.MergeWith(cylinder2, true, true);

            // The same double arrow scaled by ExpandParam around the visible one; it takes its
            // color from the block reference.
            var extendCylinder = Mesh.CreateArrow<DepthZeroMesh>(Point3D.Origin, Direction, MinorRadius * ExpandParam, Length, MinorRadius * 3 * ExpandParam,
                MinorRadius * 9 * ExpandParam, 40, Mesh.natureType.Smooth, Mesh.edgeStyleType.None);
            var extendCylinder2 = (Mesh)extendCylinder.Clone();
            extendCylinder2.Rotate(Math.PI, Vector3DExtensions.FindAnyPerpendicular(Direction), Point3D.Origin);


            extendCylinder.MergeWith(extendCylinder2, true, true);
            extendCylinder.ColorMethod = colorMethodType.byParent;

            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, cylinder, extendCylinder);
        }
    }
}
