/*
 * Draws and drives a rotation handle: a swept tube arc with a cone arrowhead at each end and two
 * spokes from the centre, built around the Z axis and then turned onto Axis and moved to Position.
 * Dragging projects the cursor onto a plane through Position with normal Axis. The angle turned
 * since the previous accepted cursor point becomes Delta, which SubmitDelta adds into
 * InclineAngle. CreateGeometry draws the arc centred on InclineAngle plus Delta. OnMouseDown must
 * run before OnMouseMove, since it sets the drag plane and the first reference point.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using cyleLio.Core.Model;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System.Drawing;

namespace cyleLio.Manipulation
{
    public class InclineManipulator : ToothManipulatorBase
    {
        private Vector3D axis;
        private double radius;
        private double minorRadius;
        private double betweenAngle;
        private double inclineAngle;
        private System.Drawing.Color spokeColor;
        /// <summary>
        /// Last cursor point projected onto the drag plane; each nonzero angle is measured from it.
        /// </summary>
        private Point3D lastPoint;
        /// <summary>
        /// Fixed at mouse down, so a whole drag is measured in one plane even if Axis or Position
        /// change mid-drag.
        /// </summary>
        private Plane initialPlane;

        public Vector3D Axis {
            get {
                return axis;
            }
            set {
                if (axis != value) {
                    axis = value;
                    OnPropertyChanged("Axis");
                }
            }
        }
        public double Radius {
            get {
                return radius;
            }
            set {
                if (radius != value) {
                    radius = value;
                    OnPropertyChanged("Radius");
                }
            }
        }
        public double MinorRadius {
            get {
                return minorRadius;
            }
            set {
                if (minorRadius != value) {
                    minorRadius = value;
                    OnPropertyChanged("MinorRadius");
                }
            }
        }
        public double BetweenAngle {
            get {
                return betweenAngle;
            }
            set {
                if (betweenAngle != value) {
                    betweenAngle = value;
                    OnPropertyChanged("BetweenAngle");
                }
            }
        }
        public double InclineAngle {
            get {
                return inclineAngle;
            }
            set {
                if (inclineAngle != value) {
                    inclineAngle = value;
                    OnPropertyChanged("InclineAngle");
                }
            }
        }
        public System.Drawing.Color SpokeColor {
            get {
                return spokeColor;
            }
            set {
                if (spokeColor != value) {
                    spokeColor = value;
                    OnPropertyChanged("SpokeColor");
                }
            }
        }
        protected override void CreateGeometry() {
            double startAngle, endAngle;
            // The arc is centred on middleAngle and spans BetweenAngle. For example, BetweenAngle
            // π/2 with InclineAngle and Delta at 0 gives a start of -π/4 and an end of π/4.
            double middleAngle = InclineAngle + Delta;
            startAngle = -BetweenAngle / 2 + middleAngle;
            endAngle = BetweenAngle / 2 + middleAngle;
            Arc toucher = new Arc(Point3D.Origin, Radius, startAngle, endAngle);
            // The tube section is a circle in the ZX plane moved out to x = Radius, then swept
            // along the arc; the surface is then rotated by startAngle about Z.
            Circle section = new Circle(Plane.ZX, MinorRadius);
            section.Translate(new Vector3D(Radius, 0, 0));
            Surface tore = section.SweepAsSurface(toucher, 0.01, sweepMethodType.RotationMinimizingFrames)[0];
            tore.Rotate(startAngle, Vector3D.AxisZ);
            Point3D pointAtStart = new Point3D(Radius * Math.Cos(startAngle), Radius * Math.Sin(startAngle), 0);
            // Cone with base radius 3·MinorRadius, tip radius 0 and height 9·MinorRadius; turning
            // it π/2 about Y lays it along X before it is aimed.
            Mesh startCone = Mesh.CreateCone<DepthZeroMesh>(MinorRadius * 3, 0, MinorRadius * 9, 40);
            startCone.Rotate(Math.PI / 2, Vector3D.AxisY);
            // The start cone turns by startAngle − π/2 and the end cone by endAngle + π/2, so the
            // two arrowheads point opposite ways along the arc.
            startCone.Rotate(startAngle - Math.PI / 2, Vector3D.AxisZ);
            startCone.Translate(new Vector3D(Point3D.Origin, pointAtStart));
            Point3D pointAtEnd = new Point3D(Radius * Math.Cos(endAngle), Radius * Math.Sin(endAngle), 0);
            Mesh endCone = Mesh.CreateCone<DepthZeroMesh>(MinorRadius * 3, 0, MinorRadius * 9, 40);
            endCone.Rotate(Math.PI / 2, Vector3D.AxisY);
            endCone.Rotate(Math.PI / 2 + endAngle, Vector3D.AxisZ);
            endCone.Translate(new Vector3D(Point3D.Origin, pointAtEnd));
            Line lineOfStart, lineOfEnd;
            lineOfStart = new Line(Point3D.Origin, pointAtStart) { Color = SpokeColor, ColorMethod = colorMethodType.byEntity };
            lineOfEnd = new Line(Point3D.Origin, pointAtEnd) { Color = SpokeColor, ColorMethod = colorMethodType.byEntity };
            // Every part is rotated about the origin before it is translated to Position; in the
            // other order the rotation would also swing Position.
            RotateGeometrySpecial(tore);
            RotateGeometrySpecial(startCone);
            RotateGeometrySpecial(endCone);
            RotateGeometrySpecial(lineOfStart);
            RotateGeometrySpecial(lineOfEnd);
            tore.Translate(new Vector3D(Point3D.Origin, Position));
            startCone.Translate(new Vector3D(Point3D.Origin, Position));
            endCone.Translate(new Vector3D(Point3D.Origin, Position));
            lineOfStart.Translate(new Vector3D(Point3D.Origin, Position));
            lineOfEnd.Translate(new Vector3D(Point3D.Origin, Position));
            Block blk = new Block();
            blk.Entities.AddRange(new Entity[] { tore, startCone, endCone, lineOfStart, lineOfEnd });
            // The block is always registered under the same name and drawn through one reference
            // with an identity transform.
            ViewportLayout.Blocks.Add("DinamicManipulatorBlk", blk);
            ViewportLayout.Entities.Add(new BlockReference(new Identity(), "DinamicManipulatorBlk"));
        }
        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            initialPlane = new Plane(Position, Axis);
            ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), initialPlane, out lastPoint);
        }

        /// <summary>
        /// Moves within 50 ms of the last accepted one are dropped without updating lastPoint, so
        /// the next accepted move still covers the skipped motion.
        /// </summary>
        private DateTime lastTick;
        protected override void OnMouseMove(MouseEventArgs e) {
            if (_isManipulating) {
                if ((DateTime.Now - lastTick).TotalMilliseconds > 50) {
                    lastTick = DateTime.Now;
                    double deltaTheta;
                    Point3D p;
                    ViewportLayout.ScreenToPlane(RenderContextUtility.ConvertPoint(e.GetPosition(ViewportLayout)), initialPlane, out p);
                    deltaTheta = Angle(Axis, Position, lastPoint, p);
                    if (deltaTheta != 0) {
                        // Delta holds only this step's angle, not the whole drag; SubmitDelta
                        // folds it into InclineAngle.
                        Delta = deltaTheta;
                        lastPoint = p;
                        SubmitDelta();
                    }
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
        }

        protected override void SubmitDelta() {
            InclineAngle += Delta;
            base.SubmitDelta();
        }

        /// <summary>
        /// Returns the angle from o→p1 to o→p2, turning counterclockwise about axisOfRot, in [0,
        /// 2π). A small clockwise move therefore gives a value just below 2π, which is the same
        /// direction as a small negative angle.
        /// </summary>
        private double Angle(Vector3D axisOfRot, Point3D o, Point3D p1, Point3D p2) {
            Vector3D op1 = new Vector3D(o, p1);
            Vector3D op2 = new Vector3D(o, p2);
            op1.Normalize();
            op2.Normalize();
            bool counterclockwise = Vector3D.Dot(Vector3D.Cross(op1, op2), axisOfRot) >= 0;
            // Two unit vectors θ apart have a chord of length 2·sin(θ/2), so θ = 2·asin(chord/2).
            // This branch covers angles under 90°.
            if (Vector3D.Dot(op1, op2) > 0) {
                Vector3D op1op2 = op1 - op2;
                return counterclockwise ? 2 * Math.Asin(op1op2.Length / 2) : 2 * Math.PI - 2 * Math.Asin(op1op2.Length / 2);
            }
            else {
                // For 90° and above, the chord is taken from −op1 to op2, giving φ = π − θ. For
                // example, perpendicular vectors give a chord of √2 and φ = π/2, so the
                // counterclockwise result is π/2.
                Vector3D op1op2 = new Vector3D(-op1.X, -op1.Y, -op1.Z) - op2;
                return counterclockwise ? Math.PI - 2 * Math.Asin(op1op2.Length / 2) : Math.PI + 2 * Math.Asin(op1op2.Length / 2);
            }
        }

        private void RotateGeometrySpecial(Entity entityRotated) {
            // Turns the Z-built geometry so its Z axis lies along Axis, rotating about Z × Axis.
            // The zero-angle check skips the rotation when Axis already points along Z.
            double angle = Vector3D.AngleBetween(Vector3D.AxisZ, Axis);
            if (angle != 0)
                entityRotated.Rotate(angle, Vector3D.Cross(Vector3D.AxisZ, Axis));
        }
    }
}
