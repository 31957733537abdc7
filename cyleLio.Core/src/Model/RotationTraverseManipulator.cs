/*
 * Builds a ring-shaped drag handle for turning about a tooth's extrusion axis. The constructor
 * builds the ring mesh once in local coordinates. Enable maps that local frame onto the selected
 * tooth's buccal, distal and extrusion directions, picks the rotation axis sign from the tooth's
 * quadrant, adds the handle to the viewport and subscribes the three mouse handlers. A left press
 * fixes a plane through Location normal to RotateAxis, each move turns the cursor's sweep on that
 * plane into a small rotation of the handle published through Delta and the transformation
 * properties, and release reports the end of the drag. Bury detaches the handlers again.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cymeTo.Core.Extensions;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Input;

namespace cyleLio.Core.Model
{
    public class RotationTraverseManipulator : ToothManipulatorBase
    {
        private Vector3D rotateAxis;
        /// <summary>
        /// _plane and _lastPoint are set on a handled left press and cleared on release; while
        /// _lastPoint is non-null a drag is in progress, and each move measures its angle from
        /// _lastPoint.
        /// </summary>
        private Point3D _lastPoint;
        private Plane _plane;
        /// <summary>
        /// Running sum, in radians, of the step angles applied during drags.
        /// </summary>
        private double shift;

        /// <summary>
        /// Signed axis the drag turns about, set in Enable; GetAngle projects onto it, so its sign
        /// decides which way a given cursor sweep turns the handle.
        /// </summary>
        public Vector3D RotateAxis
        {
            get { return rotateAxis; }
            set
            {
                if (rotateAxis != value)
                {
                    rotateAxis = value;
                    OnPropertyChanged(nameof(RotateAxis));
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
                    OnPropertyChanged(nameof(DirectionAxis));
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
                    OnPropertyChanged(nameof(ParallelPlane));
                }
            }
        }

        /// <summary>
        /// Radius of the ring and length of its two spokes; neither constructor sets it, so
        /// ManipulatorCreator builds with the field value of 8.
        /// </summary>
        public Double ArcRadius
        {
            get { return arcRadius; }
            set
            {
                if (arcRadius != value)
                {
                    arcRadius = value;
                    OnPropertyChanged(nameof(ArcRadius));
                }
            }
        }

        /// <summary>
        /// Tube radius of the visible ring; its end cones get three times this as base radius.
        /// </summary>
        public Double MinorRadius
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

        /// <summary>
        /// Factor from the visible ring's tube to the thicker copy built around it: with
        /// MinorRadius 0.1 and the default constructor's 3, that tube has radius 0.3.
        /// </summary>
        public Double ExpandParam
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

        public Color SpokeColor
        {
            get { return spokeColor; }
            set
            {
                if (spokeColor != value)
                {
                    spokeColor = value;
                    OnPropertyChanged(nameof(SpokeColor));
                }
            }
        }

        /// <summary>
        /// Default handle: tube radius 0.1, enlargement factor 3, translucent yellow-green (alpha
        /// 120) as the render color and solid yellow-green on hover.
        /// </summary>
        public RotationTraverseManipulator(ViewportLayout viewportLayout)
            : this(viewportLayout, 0.15, 0.1, 3, Color.FromArgb(120, Color.YellowGreen), Color.YellowGreen)
        {

        }

        /// <summary>
        /// These initializers run before either constructor body despite their position, so the
        /// values are in place when ManipulatorCreator reads them.
        /// </summary>
        private Vector3D directionAxis = Vector3D.AxisX;
        private Plane parallelPlane = Plane.XY;
        private double arcRadius = 8;
        private double minorRadius = 0.1;
        private double expandParam = 1.5;
        private Color spokeColor = Color.Red;

        /// <summary>
        /// MinorRadius and ExpandParam are set before ManipulatorCreator reads them, so the mesh is
        /// built once with these sizes; both transformations stay identity until the first drag
        /// step.
        /// </summary>
        public RotationTraverseManipulator(ViewportLayout viewportLayout, double radius, double minorRadius, double expandParam, Color renderColor, Color hoverColor, string name = "RotationTraverse")
        {
            ViewportLayout = viewportLayout;
            Name = name;
            RenderColor = renderColor;
            HoverColor = hoverColor;
            MinorRadius = minorRadius;
            ExpandParam = expandParam;
            RelativeTransformation = new Identity();
            AbsoluteTransformation = new Identity();

            ManipulatorObject = ManipulatorCreator();
        }

        /// <summary>
        /// Requires base.Enable to have chosen a Target, because the lines below dereference it
        /// without a check.
        /// </summary>
        public override void Enable()
        {
            base.Enable();

            var trans = new Transformation();
            var moveFaceVec = (Vector3D)Target.BuccalVector.Clone();
            var contactFaceVec = (Vector3D)Target.DistalVector.Clone();
            // If the buccal vector points toward the facial axis point, or is perpendicular to the
            // line to it, both it and the distal vector are reversed, turning the handle to the
            // other side.
            if (Vector3D.Dot(Target.BuccalVector, new Vector3D(Target.Position, Target.FacialAxisPoint)) >= 0)
            {
                moveFaceVec *= -1;
                contactFaceVec *= -1;
            }

            // Maps local Y onto moveFaceVec, local -X onto contactFaceVec, local Z onto the
            // extrusion vector and the origin onto Position; the ring was built around local Z, so
            // it ends up around the extrusion axis.
            trans.Rotation(Point3D.Origin, Vector3D.AxisY, -1 * Vector3D.AxisX, Vector3D.AxisZ, Target.Position, moveFaceVec, contactFaceVec, Target.ExtrusionVector);

            ManipulatorObject.TransformBy(trans);
            this.Location = Target.Position;
            // The sign comes from the quadrant: tooth 5 gives quadrant 1 and (-1)^1 = -1, tooth 11
            // gives quadrant 2 and +1, so teeth in odd quadrants turn about the reversed extrusion
            // vector.
            this.RotateAxis = Math.Pow(-1, ToothNumToQurd(Target.Num)) * Target.ExtrusionVector;

            ViewportLayout.Entities.Add(ManipulatorObject);

            // Handlers are added on each Enable and removed in Bury; enabling twice without Bury
            // would run each handler twice per event.
            ViewportLayout.MouseLeftButtonDown += ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove += ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp += ViewportLayout_MouseLeftButtonUp;
        }

        public override void Bury()
        {
            base.Bury();

            ViewportLayout.MouseLeftButtonDown -= ViewportLayout_MouseLeftButtonDown;
            ViewportLayout.MouseMove -= ViewportLayout_MouseMove;
            ViewportLayout.MouseLeftButtonUp -= ViewportLayout_MouseLeftButtonUp;
        }
        
        private void ViewportLayout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a press the base accepts starts a drag.
                if (!base.OnMouseDown(e))
                    return;

                // Cursor points are projected onto the plane through Location perpendicular to
                // RotateAxis, the plane the ring turns in.
                _plane = new Plane(this.Location, RotateAxis);
                ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _plane, out _lastPoint);

                // Capturing the mouse keeps move and up events arriving while the cursor is
                // outside the viewport.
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
                base.OnMouseMove(e);

                if (e.LeftButton == MouseButtonState.Pressed && _lastPoint != null)
                {
                    Point3D p;

                    ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), _plane, out p);
                    if (p != null)
                    {
                        // For a 10° sweep with unit RotateAxis this is sin 10° ≈ 0.1736, used
                        // directly as radians.
                        double angle = GetAngle(RotateAxis, this.Location, _lastPoint, p);
                        // A zero step changes nothing and leaves _lastPoint where it was.
                        if (angle == 0)
                        {
                            return;
                        }

                        // Delta holds this step only, in degrees: 0.1736 rad gives about 9.95.
                        Delta = angle / Math.PI * 180;
                        IsModify = true;
                        // The pivot is Location, which the drag does not move.
                        var trans = new Rotation(angle, RotateAxis, this.Location);
                        ManipulatorObject.TransformBy(trans);
                        shift += angle;
                        // RelativeTransformation holds this step alone; AbsoluteTransformation
                        // holds the handle's accumulated transformation.
                        RelativeTransformation = trans;
                        AbsoluteTransformation = ManipulatorObject.Transformation;

                        ViewportLayout.Invalidate();

                        // Advancing _lastPoint keeps every angle incremental, so the steps add up
                        // to the cursor's total sweep.
                        _lastPoint = p;
                    }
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
                // The end-of-drag callback fires only after a handled press; a release without one
                // just clears state and passes on to the base.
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
        /// Builds around local Z at the origin a 270° tube ring with an outward cone at each end, a
        /// thicker copy scaled by ExpandParam, and two thin spokes from the centre to the ring's
        /// ends.
        /// </summary>
        protected override ManipulatorBlockReference ManipulatorCreator()
        {
            double arcStart = 0;
            double arcEnd = Math.PI * 1.5;
            double arcEnd2 = Math.PI * 0.75;
            // Counter-clockwise from angle 0 to 1.5π: it starts at (ArcRadius,0,0) and ends at
            // (0,-ArcRadius,0).
            var arc = new Arc(Point3D.Origin, ArcRadius, arcStart, arcEnd);

            // A ZX-plane circle has normal Y, the arc's tangent at its start, so moving it there
            // lets the sweep produce a round tube.
            var circle = new Circle(Plane.ZX, MinorRadius);
            circle.Translate(new Vector3D(ArcRadius, 0, 0));

            var sweepSurface = circle.SweepAsMesh<DepthZeroMesh>(arc, 0.01, sweepMethodType.BiRail,
                Mesh.natureType.Smooth);
            sweepSurface.Rotate(arcStart, Vector3D.AxisZ);


            var cone1 = Mesh.CreateCone<DepthZeroMesh>(MinorRadius * 3, 0, 0.9, 40);
            // Turning the cone's Z axis +90° about X points it along -Y, away from the arc at its
            // start; cone2, turned about Y, points along +X, away from the arc at its end.
            cone1.Rotate(Math.PI / 2, Vector3D.AxisX);
            cone1.Translate(new Vector3D(Point3D.Origin, new Point3D(ArcRadius, 0, 0)));

            var cone2 = Mesh.CreateCone<DepthZeroMesh>(MinorRadius * 3, 0, 0.9, 40);
            cone2.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone2.Translate(new Vector3D(Point3D.Origin, new Point3D(0, -ArcRadius, 0)));

            sweepSurface.MergeWith(cone1, true, true);
            sweepSurface.MergeWith(cone2, true, true);

            var extendCircle = new Circle(Plane.ZX, MinorRadius * ExpandParam);
            extendCircle.Translate(new Vector3D(ArcRadius, 0, 0));

            var extendSweepSurface = extendCircle.SweepAsMesh<DepthZeroMesh>(arc, 0.01, sweepMethodType.BiRail,
                Mesh.natureType.Smooth);
            extendSweepSurface.Rotate(arcStart, Vector3D.AxisZ);

            var cone3 = Mesh.CreateCone<DepthZeroMesh>(MinorRadius * ExpandParam * 3, 0, 0.9, 40);
            cone3.Rotate(Math.PI / 2, Vector3D.AxisX);
            cone3.Translate(new Vector3D(Point3D.Origin, new Point3D(ArcRadius, 0, 0)));

            var cone4 = Mesh.CreateCone<DepthZeroMesh>(MinorRadius * ExpandParam * 3, 0, 0.9, 40);
            cone4.Rotate(Math.PI / 2, Vector3D.AxisY);
            cone4.Translate(new Vector3D(Point3D.Origin, new Point3D(0, -ArcRadius, 0)));

            extendSweepSurface.MergeWith(cone3, true, true);
            extendSweepSurface.MergeWith(cone4, true, true);

            // Spokes are 0.03-radius tubes along the two radii to the arc ends, colored SpokeColor
            // rather than the handle colors.
            var circle0 = new Circle(Plane.YZ, 0.03);
            var circle1 = new Circle(Plane.ZX, 0.03);
            var line0 = new Line(Point3D.Origin, new Point3D(ArcRadius, 0, 0));
            var line1 = new Line(Point3D.Origin, new Point3D(0, -ArcRadius, 0));
            var curve0Surface = circle0.SweepAsMesh<DepthZeroMesh>(line0, 0.01, sweepMethodType.BiRail, Mesh.natureType.Smooth);
            var curve1Surface = circle1.SweepAsMesh<DepthZeroMesh>(line1, 0.01, sweepMethodType.BiRail, Mesh.natureType.Smooth);
            // The thicker copy takes its color from the block reference.
            extendSweepSurface.ColorMethod = colorMethodType.byParent;
            curve0Surface.ColorMethod = colorMethodType.byLayer;
            curve0Surface.Color = SpokeColor;
            curve1Surface.ColorMethod = colorMethodType.byLayer;
            curve1Surface.Color = SpokeColor;

            // Turning all four pieces by 135° together keeps them aligned; the ring then runs from
            // 135° round to 45°, which centres its 90° gap on local +Y, the axis Enable maps onto
            // moveFaceVec.
            sweepSurface.Rotate(arcEnd2, Vector3D.AxisZ);
            extendSweepSurface.Rotate(arcEnd2, Vector3D.AxisZ);
            curve0Surface.Rotate(arcEnd2, Vector3D.AxisZ);
            curve1Surface.Rotate(arcEnd2, Vector3D.AxisZ);
            return BuildManipulatorBlockReference(Name, ViewportLayout.Blocks, sweepSurface, extendSweepSurface, curve0Surface, curve1Surface);
        }

        /// <summary>
        /// Returns the signed sine of the turn from p0 to p1 around position: the cross product of
        /// the two unit directions is normal to the plane, and its dot with axis gives the sign.
        /// Example: directions (1,0,0) and (cos10°, sin10°, 0) with axis (0,0,1) give 0.1736, near
        /// the true 0.1745 rad; the value equals sin θ only when axis has unit length.
        /// </summary>
        private double GetAngle(Vector3D axis, Point3D position, Point3D p0, Point3D p1)
        {
            var faceVec0 = new Vector3D(position, p0);
            var faceVec1 = new Vector3D(position, p1);
            faceVec0.Normalize();
            faceVec1.Normalize();
            return Vector3D.Dot(Vector3D.Cross(faceVec0, faceVec1), axis);
        }

        /// <summary>
        /// Integer division sends 1–8 to 1, 9–16 to 2, 17–24 to 3 and 25–32 to 4; a number that
        /// fails to convert is rethrown.
        /// </summary>
        private int ToothNumToQurd(string num)
        {
            try
            {
                return (num.ToInt32() - 1) / 8 + 1;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw ex;
            }
        }
    }
}
