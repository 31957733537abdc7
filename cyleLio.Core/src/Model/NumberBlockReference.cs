/*
 * Builds a tooth-number label that lies on the facial surface of a tooth mesh, and wraps it in a
 * block reference whose property changes can be observed. BuildNumberBlockReference passes a
 * tooth's axes, facial-axis point and mesh to CreateText. It stores the returned Text as the sole
 * entity of a new block and references that block with an identity transform. CreateText first
 * orients the axes. It then fits a plane to the mesh around the FA point, turns the plane so the
 * text's up direction follows the extrusion axis, and lifts it off the surface.
 */
#region Using

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MeshAlgorithm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

#endregion

namespace cyleLio.Core.Model {
    public class NumberBlockReference : BlockReference, INotifyPropertyChanged {
        private const double NUM_SIZE = 20;
        /// <summary>
        /// Local frame of a tooth: an origin plus three axes, which CreateText reorients before
        /// use.
        /// </summary>
        public struct TeethAxis {
            public Point3D OriginalPoint { get; set; }
            public Vector3D AxisX { get; set; }
            public Vector3D AxisY { get; set; }
            public Vector3D AxisZ { get; set; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the setters below call it only
        /// when the value actually changes.
        /// </summary>
        public void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private Text textReferd;
        public Text TextReferd {
            get { return textReferd; }
            set {
                if (textReferd != value) {
                    textReferd = value;
                    OnPropertyChanged("TextReferd");
                }
            }
        }

        private string targetToothNum;
        public string TargetToothNum {
            get { return targetToothNum; }
        }

        private System.Drawing.Color renderColor;
        public System.Drawing.Color RenderColor {
            get { return renderColor; }
            set {
                if (renderColor != value) {
                    renderColor = value;
                    OnPropertyChanged("RenderColor");
                }
            }
        }

        /// <summary>
        /// The getter replaces a null base transformation with identity, so readers of this
        /// property never get null.
        /// </summary>
        public new Transformation Transformation {
            get {
                if (base.Transformation == null) {
                    base.Transformation = new devDept.Geometry.Identity();
                }
                return base.Transformation;
            }
            set {
                if (base.Transformation != value) {
                    base.Transformation = value;
                    OnPropertyChanged("Transformation");
                }
            }
        }

        /// <summary>
        /// Declared with new, so the notification fires only when Visible is set through a
        /// NumberBlockReference-typed reference, not through a BlockReference variable.
        /// </summary>
        public new bool Visible {
            get { return base.Visible; }
            set {
                if (base.Visible != value) {
                    base.Visible = value;
                    OnPropertyChanged("Visible");
                }
            }
        }

        private bool needShowing;
        public bool NeedShowing {
            get { return needShowing; }
            set {
                if (needShowing != value) {
                    needShowing = value;
                    OnPropertyChanged("NeedShowing");
                }
            }
        }

        private const string NUMBER_BLOCK_NAME = "NUMBER_";

        private Transformation originalTransformation;
        public Transformation OriginalTranformation {
            get { return originalTransformation; }
        }

        public NumberBlockReference(string targetToothNum, Transformation t, string blockName) : base(t, blockName) {
            this.targetToothNum = targetToothNum;
            // Number labels can't be picked in the viewport.
            this.Selectable = false;
        }

        public static NumberBlockReference BuildNumberBlockReference(
            BlockDictionary blockDictionary,
            ToothBaseBlockReference tooth,
            double fontSize = 1,
            double offset = 0.2) {
            Text txt = CreateText(tooth.FDINum, tooth.FacialAxisPoint, tooth.Position, tooth.BuccalVectorAxisX, tooth.DistalVectorAxisY, tooth.ExtrusionVectorAxisZ, tooth.EntityRefed.Vertices, tooth.EntityRefed.Triangles, fontSize, offset);

            Block block = new Block();
            block.Entities.Add(txt);

            // Block key is the prefix plus tooth.Num, e.g. Num 11 gives "NUMBER_11".
            var key = string.Format("{0}{1}", NUMBER_BLOCK_NAME, tooth.Num);
            blockDictionary.Add(key, block);

            // Identity transform is enough because the text is already placed in world space by
            // its own plane.
            return new NumberBlockReference(tooth.FDINum, new Identity(), key) { ColorMethod = colorMethodType.byLayer, TextReferd = txt };
        }

        public static Text CreateText(string inputText, Point3D faPoint, Point3D originalPoint, Vector3D buccalVector, Vector3D distalVector, Vector3D extrusionVector, Point3D[] vertices, IndexTriangle[] triangles, double fontSize, double offset) {
            TeethAxis axis = new TeethAxis() { OriginalPoint = originalPoint, AxisX = buccalVector, AxisY = distalVector, AxisZ = extrusionVector };

            Mesh targetMesh = new Mesh(vertices, triangles);

            Text result = null;
            try {

                // Flip Z so it points toward world +Z.
                if (Vector3D.Dot(axis.AxisZ, Vector3D.AxisZ) < 0) {
                    axis.AxisZ *= -1;
                }
                // Flip X so it points from the tooth origin toward the FA point.
                if (Vector3D.Dot(axis.AxisX, new Vector3D(axis.OriginalPoint, faPoint)) < 0) {
                    axis.AxisX *= -1;
                }
                // Rebuild Y as Z × X so the three axes form a right-handed frame after the flips.
                axis.AxisY = Vector3D.Cross(axis.AxisZ, axis.AxisX);

                //Get Number Plane
                ComputableMesh computableMesh = new ComputableMesh(targetMesh);
                int facialPointIndex = -1;
                double distance = double.MaxValue;
                // Linear scan for the mesh vertex nearest the FA point.
                for (int i = 0; i < computableMesh.Vertices.Length; i++) {
                    if (faPoint.DistanceTo(computableMesh.Vertices[i]) < distance) {
                        facialPointIndex = i;
                        distance = faPoint.DistanceTo(computableMesh.Vertices[i]);
                    }
                }
                // A nearest vertex more than 2 units away means the FA point is off the mesh, and
                // creation fails with the tooth text in the message.
                if (distance > 2) throw new Exception("FA point away from mesh,please reselect(" + inputText + ")");
                // Fit the label plane to the vertices around the nearest vertex, then move its
                // origin onto the FA point.
                var indexes = ComputableMesh.NeighbourhoodPoints(facialPointIndex, 10, computableMesh);
                List<Point3D> points = new List<Point3D>();
                foreach (var pIndex in indexes) {
                    points.Add(computableMesh.Vertices[pIndex]);
                }
                Plane plane = Utility.FitPlane(points);
                plane.Origin = faPoint;

                // Turn the plane normal to the same side as AxisX, so the offset below moves the
                // text outward.
                if (Vector3D.Dot(axis.AxisX, plane.AxisZ) < 0) plane = new Plane(plane.Origin, -1 * plane.AxisZ);

                // Reference plane through the tooth origin whose normal is AxisX.
                Plane basePlane = new Plane(axis.OriginalPoint, axis.AxisX);

                // Project the plane's Y direction onto the reference plane, then measure its angle
                // to AxisZ. A dot product of 1 gives 0 radians, so no rotation happens.
                Vector3D pd = ProjectTo(plane.Origin, plane.Origin + (plane.AxisY), basePlane);
                double radians = Math.Acos(Vector3D.Dot(pd, axis.AxisZ));

                // The side of AxisY that pd lies on sets the rotation sense, so the rotation
                // brings the text's up direction onto AxisZ.
                if (Vector3D.Dot(pd, axis.AxisY) >= 0) plane.Rotate(radians, plane.AxisZ, plane.Origin);
                else plane.Rotate(radians, -1 * plane.AxisZ, plane.Origin);

                // The copy is raised along its normal by offset; the default of 0.2 lifts the text
                // 0.2 units off the surface.
                Plane offsetPlane = (Plane)plane.Clone();
                offsetPlane.Translate(offsetPlane.AxisZ * offset);

                // The point (0,0,0) with MiddleCenter alignment centres the text on the plane
                // origin, which is the FA point.
                result = new Text(new Point3D(0, 0, 0), inputText.ToString(), fontSize, Text.alignmentType.MiddleCenter);
                result.Plane = offsetPlane;
            } catch (Exception ex) {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Drops both points onto the plane along its normal and returns the unit direction from
        /// the projected start to the projected end.
        /// </summary>
        private static Vector3D ProjectTo(Point3D start, Point3D end, Plane plane) {
            try {
                Point3D pStart;
                Utility.LinePlaneIntersection(start, start + plane.AxisZ, plane.Equation, out pStart);
                Point3D pEnd;
                Utility.LinePlaneIntersection(end, end + plane.AxisZ, plane.Equation, out pEnd);

                Vector3D result = new Vector3D(pStart, pEnd);
                result.Normalize();

                return result;
            } catch (Exception ex) {
                throw ex;
            }
        }     
    }
}
