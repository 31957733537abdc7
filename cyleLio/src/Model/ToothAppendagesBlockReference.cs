/*
 * Defines a tooth-appendage block reference that raises PropertyChanged only when its label text,
 * color, transformation, visibility or NeedShowing flag actually changes, plus a static builder
 * for a label lying on the tooth surface. CreateText turns the given axes into a consistent tooth
 * frame and finds the mesh vertex nearest the FA point. It fits a plane to that vertex's
 * neighbourhood, turns the plane about its normal using the direction from ComputeIntersection,
 * and offsets it before placing a centered Text on it. Failures inside CreateText are caught, so a
 * failure before the Text is created yields null.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using cyleLio.Core;
using cymeTo.MeshAlgorithm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;

namespace cyleLio.Model {
    public class ToothAppendagesBlockReference : BlockReference, INotifyPropertyChanged {
        /// <summary>
        /// Appendage of the tooth numbered targetToothNum, placed like the tooth.
        /// </summary>
        public ToothAppendagesBlockReference(string targetToothNum, Transformation t, string blockName) : base(t, blockName) {
            // TargetToothNum has no setter, so the tooth number is fixed once constructed.
            this.targetToothNum = targetToothNum;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private Text textReferd;
        public Text TextReferd {
            get { return textReferd; }
            set {
                // Assigning the current value again raises no PropertyChanged; the same guard is
                // used by every notifying setter here.
                if (value == this.textReferd)
                    return;
                this.textReferd = value;
                OnPropertyChanged("TextReferd");
            }
        }
        private string targetToothNum;
        public string TargetToothNum {
            get { return targetToothNum; }
        }

        /// <summary>
        /// Until set, the color is the default Color value, Color.Empty.
        /// </summary>
        private Color renderColor;
        public Color RenderColor {
            get { return renderColor; }
            set {
                if (renderColor == value)
                    return;
                renderColor = value;

                OnPropertyChanged("RenderColor");
            }
        }

        /// <summary>
        /// This hides the base property, so access through a BlockReference reference bypasses both
        /// the lazy Identity and the notification; through this type the getter never returns null.
        /// </summary>
        public new Transformation Transformation {
            get { if (base.Transformation == null) base.Transformation = new Identity(); return base.Transformation; }
            set {
                if (base.Transformation == value)
                    return;
                base.Transformation = value;
                OnPropertyChanged("Transformation");
            }
        }

        /// <summary>
        /// Also hides the base member: setting Visible through a BlockReference reference changes
        /// visibility without raising PropertyChanged.
        /// </summary>
        public bool Visible {
            get { return base.Visible; }
            set {
                if (base.Visible == value)
                    return;
                base.Visible = value;
                OnPropertyChanged("Visible");
            }
        }

        private bool needShowing = false;
        public bool NeedShowing {
            get { return needShowing; }
            set {
                if (needShowing == value)
                    return;
                needShowing = value;
                OnPropertyChanged("NeedShowing");
            }
        }

        public void MakeVisible(object sender, DentalUpperLowerKind location) {
        }
        /// <summary>
        /// Projects p1 and p2 along the plane's normal onto the plane and returns the unit vector
        /// between the projections; e.g. plane through the origin with normal (1,0,0), p1 (2,0,0),
        /// p2 (3,1,0) gives (0,1,0). Arguments that are not Point3D/Plane fail the casts.
        /// </summary>
        private static Vector3D ComputeIntersection(object p1, object p2, object plane) {
            try {
                Point3D orgin1;
                Utility.LinePlaneIntersection((Point3D)p1, (Point3D)p1 + ((Plane)plane).AxisZ, ((Plane)plane).Equation, out orgin1);
                Point3D orgin2;
                Utility.LinePlaneIntersection((Point3D)p2, (Point3D)p2 + ((Plane)plane).AxisZ, ((Plane)plane).Equation, out orgin2);
                Vector3D result = new Vector3D(orgin1, orgin2);
                result.Normalize();
                return result;
            } catch (Exception e) {
                throw e;
            }
        }


        /// <summary>
        /// Plain holder of an origin and three axes; it does not keep them orthogonal itself.
        /// </summary>
        public struct TeethAxis {
            Point3D originalPoint;
            public Point3D OriginalPoint {
                get { return originalPoint; }
                set { originalPoint = value; }
            }
            Vector3D axisX;
            public Vector3D AxisX {
                get => axisX;
                set => axisX = value;
            }
            Vector3D axisY;
            public Vector3D AxisY {
                get => axisY;
                set => axisY = value;
            }
            Vector3D axisZ;
            public Vector3D AxisZ {
                get => axisZ;
                set => axisZ = value;
            }
        }
        public static devDept.Eyeshot.Entities.Text CreateText(string inputText, Point3D faPoint, Point3D originalPoint, Vector3D buccalVector, Vector3D distalVector, Vector3D extrusionVector,
            devDept.Geometry.Point3D[] vertices, IndexTriangle[] triangles, double fontSize, double offset) {

            Text res = null;
            try {
                var axis = new TeethAxis() { AxisY = distalVector, OriginalPoint = originalPoint, AxisX = buccalVector, AxisZ = extrusionVector };

                // Orient the frame: Z is flipped to point toward world +Z, and X toward the FA
                // point as seen from the tooth origin.
                if (Vector3D.Dot(axis.AxisZ, Vector3D.AxisZ) < 0)
                    axis.AxisZ *= -1;
                if (Vector3D.Dot(axis.AxisX, new Vector3D(axis.OriginalPoint, faPoint)) < 0)
                    axis.AxisX *= -1;
                // Y is recomputed as Z × X, so the distalVector argument only serves as a
                // placeholder and the frame stays right-handed after the flips.
                axis.AxisY = Vector3D.Cross(axis.AxisZ, axis.AxisX);
                var faIndex = -1;
                var faddMesh = new devDept.Eyeshot.Entities.Mesh(vertices, triangles);
                var computFA = new ComputableMesh(faddMesh);
                var _minDistance = double.MaxValue;
                // Linear scan for the closest vertex; on equal distances the first one found is
                // kept.
                for (int j = 0; j < computFA.Vertices.Length; j++) {
                    if (faPoint.DistanceTo(computFA.Vertices[j]) < _minDistance) {
                        faIndex = j;
                        _minDistance = faPoint.DistanceTo(computFA.Vertices[j]);
                    }
                }
                // An FA point more than 2 units from every vertex aborts via the catch below, so
                // the method returns null.
                if (_minDistance > 2)
                    throw new Exception();
                var results = ComputableMesh.NeighbourhoodPoints(faIndex, 10, computFA);
                List<Point3D> points = new List<Point3D>();
                foreach (var i in results) {
                    points.Add(computFA.Vertices[i]);
                }
                // The fitted plane keeps its orientation but is re-anchored at the FA point
                // itself.
                var palnee = Utility.FitPlane(points);
                palnee.Origin = faPoint;


                // Make the surface normal agree with the buccal X axis so the label faces outward.
                if (Vector3D.Dot(axis.AxisX, palnee.AxisZ) < 0)
                    palnee = new Plane(palnee.Origin, -1 * palnee.AxisZ);
                var bccalPlane = new Plane(axis.OriginalPoint, axis.AxisX);//牙齿外侧平面
                // The fitted plane's Y direction, projected onto the buccal plane, is compared
                // with Z; rotating by that angle about the normal, in the sense chosen by the side
                // of Y it lies on, lines the label up with the tooth's extrusion direction.
                Vector3D normal = ComputeIntersection(palnee.Origin, palnee.Origin + palnee.AxisY, bccalPlane);
                var angle = Math.Acos(Vector3D.Dot(normal, axis.AxisZ));
                if (Vector3D.Dot(normal, axis.AxisY) >= 0)
                    palnee.Rotate(angle, palnee.AxisZ, palnee.Origin);
                else
                    palnee.Rotate(angle, -1 * palnee.AxisZ, palnee.Origin);
                var newPlane = (Plane)palnee.Clone();
                // Lift the label off the surface along its normal by offset, outward when offset
                // is positive.
                newPlane.Translate(newPlane.AxisZ * offset);

                res = new Text(new devDept.Geometry.Point3D(0, 0, 0), inputText.ToString(),
                    fontSize,
                    Text.alignmentType.MiddleCenter);
                res.Plane = newPlane;
            } catch (Exception) {
                if (Debugger.IsAttached)
                    if (Debugger.IsAttached) Debugger.Break();
            }
            return res;
        }
    }

}
