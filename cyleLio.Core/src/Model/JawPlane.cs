/*
 * Represents a translucent, selectable quad on a given plane that lazily builds one merged
 * triangle mesh of itself and takes that mesh's centroid as its position. Reading Position reads
 * PlaneMesh, which merges the meshes returned by GetPolygonMeshes into a single mesh with shared
 * vertices, and both results are cached. Property setters raise PropertyChanged. Visible also
 * fires VisibleChanged, and IsLocked swaps the material name while locked and restores it when
 * unlocked. DistanceTo measures from the stored plane.
 */
using System.ComponentModel;
using devDept.Geometry;
using cyleLio.Core.ComponentModel;
using cyleLio.Model;
using devDept.Eyeshot.Entities;
using System.Collections.Generic;
using System;
using cymeTo.Algorithm3D;
using System.Drawing;

namespace cyleLio.Core.Model
{
    public class JawPlane : Quad, INotifyPropertyChanged
    {
        #region Private Properties

        /// <summary>
        /// Empty until ID is first read, then holds a new GUID string that stays the same for this
        /// instance.
        /// </summary>
        private string id = string.Empty;

        private Point3D position;
        private Mesh planeMesh;

        private bool isLocked;
        private string _materialNameTemp = string.Empty;

        private Vector3D rotateAxis;

        #endregion

        #region Public Properties

        public string ID
        {
            get
            {
                if (string.IsNullOrEmpty(id)) { id = Guid.NewGuid().ToString(); }
                return id;
            }
        }

        public Point3D Position
        {
            get 
            {
                // A null or origin position counts as unset and is recomputed from the mesh
                // centroid, so setting Position to the origin makes the next read return the
                // centroid.
                if (position == null || position == Point3D.Origin) { position = GetPosition(); }
                return position;
            }
            set 
            {
                if (position != value)
                {
                    position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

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

        public Mesh PlaneMesh
        {
            get 
            {
                if(planeMesh == null) { planeMesh = GetPlaneMesh(); }
                return planeMesh; 
            }
            set 
            {
                // Assignment only takes effect while no mesh is cached; once the getter has built
                // one or a value was set, later assignments are ignored and raise no event.
                if (planeMesh == null)
                {
                    planeMesh = value;
                    OnPropertyChanged("PlaneMesh");
                }
            }
        }

        public bool IsLocked
        {
            get { return isLocked; }
            set
            {
                if (isLocked != value)
                {
                    isLocked = value;
                    // Runs before PropertyChanged, so listeners see the material already swapped;
                    // the change check keeps a second lock from overwriting the saved material
                    // name.
                    OnLockedStatusChanged(value);
                    OnPropertyChanged("IsLocked");
                }
            }
        }


        /// <summary>
        /// Hides the base Visible with new, so VisibleChanged and the notification fire only when
        /// set through a JawPlane reference, not through a base-type reference.
        /// </summary>
        public new bool Visible
        {
            get { return base.Visible; }
            set
            {
                if (base.Visible != value)
                {
                    base.Visible = value;
                    OnVisibleChanged(value);
                    OnPropertyChanged("Visible");
                }
            }
        }

        private Plane _plane;
        public Plane _Plane
        {
            get { return _plane; }
            // Replacing the plane changes what DistanceTo measures, but it does not touch the quad
            // geometry given to the base constructor or the cached mesh and position.
            set
            {
                if (_plane != value)
                {
                    _plane = value;
                    OnPropertyChanged("_Plane");
                }
            }
        }

        /// <summary>
        /// The four 2D corner points exactly as passed to the constructor, exposed read-only.
        /// </summary>
        private Point2D p1;
        public Point2D P1 { get { return p1; } }

        private Point2D p2;
        public Point2D P2 { get { return p2; } }

        private Point2D p3;
        public Point2D P3 { get { return p3; } }

        private Point2D p4;
        public Point2D P4 { get { return p4; } }

        #endregion

        public JawPlane(Plane plane, Point2D v1, Point2D v2, Point2D v3, Point2D v4)
            : base(plane, v1, v2, v3, v4)
        {
            this.ColorMethod = colorMethodType.byEntity;
            // Alpha 51 of 255 makes the colour translucent, and byEntity makes the renderer use
            // this entity's own colour.
            this.Color = Color.FromArgb(51, Color.FromArgb(255, 0, 191, 212));
            this.Selectable = true;

            _plane = plane;
            p1 = v1;
            p2 = v2;
            p3 = v3;
            p4 = v4;
        }

        private Point3D GetPosition()
        {
            return BasicAlgorithms.GetCentroid(PlaneMesh);
        }

        private Mesh GetPlaneMesh()
        {
            return MergeMesh(GetPolygonMeshes());
        }

        /// <summary>
        /// Combines meshes into one by merging vertices that compare equal and dropping repeated
        /// index triangles, with vertex indices in order of first appearance. Two quads of 4
        /// vertices that share an edge (2 vertices) give 6 vertices, and each source triangle is
        /// remapped to those new indices.
        /// </summary>
        private Mesh MergeMesh(params Mesh[] meshes)
        {
            try
            {

                #region handleExceptions

                // No meshes yields null, and a single mesh is returned as the same instance
                // without rebuilding.
                if (meshes.Length == 0)
                {
                    return null;
                }

                if (meshes.Length == 1)
                {
                    return meshes[0];
                }

                #endregion

                // Create the array of vertices
                var vertices = new Dictionary<Point3D, int>();

                for (int k = 0; k < meshes.Length; k++)
                {
                    for (int i = 0; i < meshes[k].Vertices.Length; i++)
                    {
                        if (!vertices.ContainsKey(meshes[k].Vertices[i]))
                            vertices.Add(meshes[k].Vertices[i], vertices.Count);
                    }
                }

                Point3D[] vertexArray = new Point3D[vertices.Count];

                foreach (Point3D v in vertices.Keys)
                {
                    // Dictionary values run densely from 0 to Count-1, so each key fills its own
                    // slot, and each point is copied into a new Point3D.
                    vertexArray[vertices[v]] = new Point3D(v.X, v.Y, v.Z);
                }

                // Create the array of triangles
                var triangles = new Dictionary<IndexTriangle, int>();
                for (int k = 0; k < meshes.Length; k++)
                {
                    for (int i = 0; i < meshes[k].Triangles.Length; i++)
                    {
                        var t = meshes[k].Triangles[i];
                        // Corners are looked up by their coordinates, so corners from different
                        // meshes at the same point share one index.
                        var v = new IndexTriangle(vertices[meshes[k].Vertices[t.V1]], vertices[meshes[k].Vertices[t.V2]], vertices[meshes[k].Vertices[t.V3]]);
                        // Triangles that are equal under IndexTriangle's equality are kept once,
                        // in first-seen order.
                        if (!triangles.ContainsKey(v))
                            triangles.Add(v, triangles.Count);
                    }
                }

                IndexTriangle[] triangleArray = new IndexTriangle[triangles.Count];
                foreach (IndexTriangle t in triangles.Keys)
                {
                    triangleArray[triangles[t]] = t;
                }

                // Create mesh
                var mesh = new Mesh(new List<Point3D>(vertexArray), new List<IndexTriangle>(triangleArray));

                return mesh;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        // Events

        public event VisibleChangedEventHandler VisibleChanged;
           

        private void OnVisibleChanged(bool visibleState)
        {
            if (this.VisibleChanged != null)
            {
                this.VisibleChanged(this, new VisibleChangedEventArgs(visibleState));
            }
        }



        /// <summary>
        /// When no plane is stored, the result is NaN instead of an exception.
        /// </summary>
        public double DistanceTo(Point3D point)
        {
            if (_plane == null)
            {
                return double.NaN;
            }

            return _plane.DistanceTo(point);


        }

        /// <summary>
        /// Also resets ColorMethod to byEntity, so the new colour shows even if the colour method
        /// had been changed.
        /// </summary>
        public void SetPlaneColor(Color color)
        {
            Color = color;
            ColorMethod = colorMethodType.byEntity;
        }

        /// <summary>
        /// Locking stores the current material name and switches to the Bracket_Normal material,
        /// and unlocking restores the stored name.
        /// </summary>
        private void OnLockedStatusChanged(bool locked)
        {
            if (locked)
            {
                _materialNameTemp = MaterialName;
                MaterialName = "Bracket_Normal";
                return;
            }
            MaterialName = _materialNameTemp;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyChanged)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChanged));
            }
        }

        #endregion
    }
}
