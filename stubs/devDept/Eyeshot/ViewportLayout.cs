// Stand-in for Eyeshot (devDept.Eyeshot), a commercial CAD control that no registry serves.
// A plain WPF control that keeps the scene (entities, blocks, layers, materials, camera) and
// maps screen pixels to world points through its camera. It draws nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    public class ViewportLayout : System.Windows.Controls.Control
    {
        protected RenderContextBase renderContext = new RenderContextBase();

        public ViewportLayout()
        {
            Entities = new EntityList { OwnerBlocks = Blocks, OwnerLayers = Layers };
            Viewports = new List<Viewport> { new Viewport(this) };
            for (int i = 0; i < 8; i++) _lights[i] = new LightSettings { Active = i < 4 };
            Loaded += OnFirstLoaded;
        }

        /// <summary>Raised once, when the control is first loaded and its scene is ready.</summary>
        public event EventHandler InitializeScene;

        private void OnFirstLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Loaded -= OnFirstLoaded;
            InitializeScene?.Invoke(this, EventArgs.Empty);
        }

        private readonly LightSettings[] _lights = new LightSettings[8];
        private Camera _camera = new Camera();

        public EntityList Entities { get; private set; }
        public BlockDictionary Blocks { get; } = new BlockDictionary();
        public LayerKeyedCollection Layers { get; } = new LayerKeyedCollection();
        public MaterialKeyedCollection Materials { get; } = new MaterialKeyedCollection();
        public IList<Viewport> Viewports { get; private set; }
        public Camera Camera { get { return _camera; } set { _camera = value ?? new Camera(); } }
        public actionType ActionMode { get; set; } = actionType.None;
        public bool AnimateCamera { get; set; }
        public RotateSettings Rotate { get; set; } = new RotateSettings();
        public ZoomSettings Zoom { get; set; } = new ZoomSettings();
        public RenderContextBase RenderContext => renderContext;

        public LightSettings Light1 => _lights[0];
        public LightSettings Light2 => _lights[1];
        public LightSettings Light3 => _lights[2];
        public LightSettings Light4 => _lights[3];
        public LightSettings Light5 => _lights[4];
        public LightSettings Light6 => _lights[5];
        public LightSettings Light7 => _lights[6];
        public LightSettings Light8 => _lights[7];

        public class CameraMoveEventArgs : EventArgs
        {
        }

        public delegate void CameraMoveEventHandler(object sender, CameraMoveEventArgs e);

        /// <summary>
        /// Here it is raised only by SetView, ZoomIn and ZoomOut, not by ZoomFit alone or by mouse
        /// navigation, which the stub lacks; Eyeshot raises it after the user moves the camera too.
        /// </summary>
        public event CameraMoveEventHandler CameraMoveEnd;

        protected virtual void OnCameraMoved()
        {
            CameraMoveEnd?.Invoke(this, new CameraMoveEventArgs());
        }

        /// <summary>Marks the scene for redraw; the stand-in has nothing to redraw.</summary>
        public void Invalidate() { }
        public void Refresh() { }
        /// <summary>Regenerates one entity after its data changed.</summary>
        public void RefreshEntity(Entity entity) { entity?.Regen(0.1); }
        /// <summary>
        /// Empty here, so the camera's clipping planes never change; in Eyeshot this call
        /// recomputes the near and far planes to fit the scene.
        /// </summary>
        public void AdjustNearAndFarPlanes() { }
        /// <summary>
        /// The serial number is ignored; Eyeshot uses it to unlock the licensed control.
        /// </summary>
        public void Unlock(string serialNumber) { }

        /// <summary>
        /// Nothing in this stub calls DrawOverlay, so overrides never run; Eyeshot calls it during
        /// each redraw so overrides can draw on top of the scene.
        /// </summary>
        protected virtual void DrawOverlay(DrawSceneParams data) { }
        /// <summary>Screen text in an overlay pass; the stand-in draws nothing.</summary>
        public void DrawText(int x, int y, string text, Font textFont, Color textColor, ContentAlignment textAlign) { }

        #region View

        public void SetView(viewType type) { SetView(type, false, false); }

        /// <summary>
        /// The animate flag is ignored and the camera jumps to the new view at once; Eyeshot
        /// animates the change when the flag is true.
        /// </summary>
        public void SetView(viewType type, bool zoomFit, bool animate)
        {
            Vector3D dir, up;
            ViewDirection(type, out dir, out up);
            _camera.SetDirection(dir, up);
            if (zoomFit) ZoomFit();
            OnCameraMoved();
        }

        /// <summary>Sets the view; the margin (in pixels) widens the fitted field.</summary>
        public void SetView(viewType type, bool zoomFit, bool animate, double margin, bool flag)
        {
            SetView(type, false, animate);
            if (zoomFit) ZoomFit(margin);
        }

        private static readonly Dictionary<string, double[]> Faces = new Dictionary<string, double[]>
        {
            { "Top", new double[] { 0, 0, -1, 0, 1, 0 } }, { "Bottom", new double[] { 0, 0, 1, 0, -1, 0 } },
            { "Front", new double[] { 0, 1, 0, 0, 0, 1 } }, { "Rear", new double[] { 0, -1, 0, 0, 0, 1 } },
            { "Back", new double[] { 0, -1, 0, 0, 0, 1 } }, { "Left", new double[] { 1, 0, 0, 0, 0, 1 } },
            { "Right", new double[] { -1, 0, 0, 0, 0, 1 } }
        };

        /// <summary>Direction the camera looks and its up vector for a standard view; vcAFaceB views look from between faces A and B.</summary>
        private static void ViewDirection(viewType type, out Vector3D dir, out Vector3D up)
        {
            string name = type.ToString();
            double[] f;
            if (Faces.TryGetValue(name, out f))
            {
                dir = new Vector3D(f[0], f[1], f[2]); up = new Vector3D(f[3], f[4], f[5]);
                return;
            }
            int i = name.IndexOf("Face", StringComparison.Ordinal);
            var a = Faces[name.Substring(2, i - 2)];
            var b = Faces[name.Substring(i + 4)];
            dir = new Vector3D(a[0] + b[0], a[1] + b[1], a[2] + b[2]);
            up = new Vector3D(a[3], a[4], a[5]);
        }

        public void ZoomFit() { ZoomFit(0); }

        /// <summary>Centres the camera on the visible entities and fits them (plus a margin in pixels) into the viewport.</summary>
        public void ZoomFit(double margin)
        {
            Point3D min, max;
            if (!Entity.BoxOf(VisiblePoints(), null, out min, out max)) return;
            _camera.Target = (min + max) / 2;
            double size = Math.Max(min.DistanceTo(max), 1e-6);
            _camera.FieldHeight = size * (1 + Math.Max(0, margin) / Math.Max(ViewHeight, 1));
            _camera.Distance = size * 2;
            _camera.ZoomFactor = 1;
        }

        public void ZoomIn(int amount) { _camera.ZoomFactor *= 1 + amount / 100.0; OnCameraMoved(); }
        public void ZoomOut(int amount) { _camera.ZoomFactor /= 1 + amount / 100.0; OnCameraMoved(); }

        #endregion

        #region Screen and world

        internal double ViewWidth => Math.Max(1, double.IsNaN(ActualWidth) ? 1 : ActualWidth);
        internal double ViewHeight => Math.Max(1, double.IsNaN(ActualHeight) ? 1 : ActualHeight);
        private double WorldPerPixel => _camera.FieldHeight / Math.Max(_camera.ZoomFactor, 1e-12) / ViewHeight;

        /// <summary>The line of sight through a screen pixel (y measured from the top).</summary>
        internal Segment3D ScreenToRay(System.Drawing.Point screen)
        {
            var c = _camera;
            var r = c.RightVector; var u = c.UpVector; var d = c.Direction;
            double s = WorldPerPixel;
            double cx = (screen.X - ViewWidth / 2) * s, cy = (ViewHeight / 2 - screen.Y) * s;
            var onTarget = new Point3D(c.Target.X + r.X * cx + u.X * cy, c.Target.Y + r.Y * cx + u.Y * cy, c.Target.Z + r.Z * cx + u.Z * cy);
            var from = c.ProjectionMode == projectionType.Perspective
                ? c.Location
                : new Point3D(onTarget.X - d.X * c.Distance, onTarget.Y - d.Y * c.Distance, onTarget.Z - d.Z * c.Distance);
            return new Segment3D(from, onTarget);
        }

        /// <summary>Where the line of sight through the pixel meets the plane.</summary>
        public bool ScreenToPlane(System.Drawing.Point screen, Plane plane, out Point3D point)
        {
            var ray = ScreenToRay(screen);
            return Utility.LinePlaneIntersection(ray.P0, ray.P1, plane.Equation, out point);
        }

        /// <summary>Screen position of a world point: x from the left, y from the bottom, z the depth along the view.</summary>
        public Point3D WorldToScreen(Point3D p)
        {
            var c = _camera;
            var r = c.RightVector; var u = c.UpVector; var d = c.Direction;
            var v = p - c.Target;
            if (c.ProjectionMode == projectionType.Perspective)
            {
                var l = c.Location;
                var lp = p - l;
                double depth = lp.X * d.X + lp.Y * d.Y + lp.Z * d.Z;
                if (depth > 1e-12)
                {
                    double k = c.Distance / depth;
                    v = new Point3D(l.X + lp.X * k, l.Y + lp.Y * k, l.Z + lp.Z * k) - c.Target;
                }
            }
            double s = WorldPerPixel;
            double x = ViewWidth / 2 + (v.X * r.X + v.Y * r.Y + v.Z * r.Z) / s;
            double y = ViewHeight / 2 + (v.X * u.X + v.Y * u.Y + v.Z * u.Z) / s;
            double z = (v.X * d.X + v.Y * d.Y + v.Z * d.Z + c.Distance) / (c.Distance * 101);
            return new Point3D(x, y, z);
        }

        /// <summary>Nearest point of a visible mesh under the pixel, or null.</summary>
        public Point3D ScreenToWorld(System.Drawing.Point screen)
        {
            // Only mesh triangles, including those reached through block references, can be hit
            // here, so a pixel over lines, points or other entity types gives null; Eyeshot
            // returns the point on whatever entity is drawn there.
            int index; Point3D hit;
            return Pick(screen, out index, out hit) ? hit : null;
        }

        /// <summary>Index in Entities of the nearest visible, selectable entity under the pixel, or -1.</summary>
        public int GetEntityUnderMouseCursor(System.Drawing.Point screen, bool firstOnly = true)
        {
            int index; Point3D hit;
            return Pick(screen, out index, out hit) ? index : -1;
        }

        /// <summary>Indices of visible entities whose screen box meets the rectangle (y from the top).</summary>
        public int[] GetAllVisibleEntities(Rectangle selectionBox, bool firstOnly = false)
        {
            var result = new List<int>();
            for (int i = 0; i < Entities.Count; i++)
            {
                var e = Entities[i];
                if (!IsVisible(e)) continue;
                Point3D min, max;
                if (!Entity.BoxOf(ScenePoints(e, null), null, out min, out max)) continue;
                double x0 = double.MaxValue, y0 = double.MaxValue, x1 = double.MinValue, y1 = double.MinValue;
                foreach (var corner in new[] { min.X, max.X }.SelectMany(x => new[] { min.Y, max.Y }.SelectMany(y => new[] { min.Z, max.Z }.Select(z => new Point3D(x, y, z)))))
                {
                    var sp = WorldToScreen(corner);
                    double sy = ViewHeight - sp.Y;
                    x0 = Math.Min(x0, sp.X); x1 = Math.Max(x1, sp.X); y0 = Math.Min(y0, sy); y1 = Math.Max(y1, sy);
                }
                if (x1 >= selectionBox.Left && x0 <= selectionBox.Right && y1 >= selectionBox.Top && y0 <= selectionBox.Bottom)
                    result.Add(i);
            }
            return result.ToArray();
        }

        private bool IsVisible(Entity e)
        {
            if (e == null || !e.Visible) return false;
            var layer = e.LayerName != null ? Layers[e.LayerName] : (e.LayerIndex >= 0 && e.LayerIndex < Layers.Count ? Layers[e.LayerIndex] : null);
            return layer == null || layer.Visible;
        }

        private bool Pick(System.Drawing.Point screen, out int index, out Point3D hit)
        {
            index = -1; hit = null;
            var ray = ScreenToRay(screen);
            var sight = new Segment3D(ray.P0, ray.PointAt(1000));
            double best = double.MaxValue;
            for (int i = 0; i < Entities.Count; i++)
            {
                var e = Entities[i];
                if (!IsVisible(e) || !e.Selectable) continue;
                foreach (var tri in SceneTriangles(e, null))
                {
                    Point3D p;
                    if (!sight.IntersectWith(tri[0], tri[1], tri[2], out p)) continue;
                    double d = ray.P0.DistanceTo(p);
                    if (d < best) { best = d; index = i; hit = p; }
                }
            }
            return index >= 0;
        }

        /// <summary>World triangles of an entity, through block references.</summary>
        private IEnumerable<Point3D[]> SceneTriangles(Entity e, Transformation t)
        {
            var br = e as BlockReference;
            if (br != null)
            {
                Block b;
                if (br.BlockName == null || !Blocks.TryGetValue(br.BlockName, out b)) yield break;
                var bt = t == null ? br.Transformation : t * br.Transformation;
                foreach (var child in b.Entities)
                    if (child != null && child.Visible)
                        foreach (var tri in SceneTriangles(child, bt)) yield return tri;
                yield break;
            }
            var m = e as Mesh;
            if (m == null || m.Vertices == null || m.Triangles == null) yield break;
            foreach (var tr in m.Triangles)
            {
                var a = m.Vertices[tr.V1]; var b2 = m.Vertices[tr.V2]; var c = m.Vertices[tr.V3];
                yield return t == null ? new[] { a, b2, c } : new[] { t * a, t * b2, t * c };
            }
        }

        private IEnumerable<Point3D> ScenePoints(Entity e, Transformation t)
        {
            var br = e as BlockReference;
            if (br != null)
            {
                Block b;
                if (br.BlockName == null || !Blocks.TryGetValue(br.BlockName, out b)) yield break;
                var bt = t == null ? br.Transformation : t * br.Transformation;
                foreach (var child in b.Entities)
                    if (child != null)
                        foreach (var p in ScenePoints(child, bt)) yield return p;
                yield break;
            }
            foreach (var p in e.GetBoxPoints()) yield return t == null ? p : t * p;
        }

        /// <summary>World triangles of every visible mesh, through block references.</summary>
        internal IEnumerable<Point3D[]> VisibleTriangles()
        {
            return Entities.Where(IsVisible).SelectMany(e => SceneTriangles(e, null));
        }

        private IEnumerable<Point3D> VisiblePoints()
        {
            return Entities.Where(IsVisible).SelectMany(e => ScenePoints(e, null));
        }

        #endregion

        /// <summary>A blank (white) bitmap of the control's size times scale: the stand-in renders nothing.</summary>
        public Bitmap RenderToBitmap(double scale, bool transparentBackground = false)
        {
            int w = Math.Max(1, (int)(ViewWidth * scale)), h = Math.Max(1, (int)(ViewHeight * scale));
            var bmp = new Bitmap(w, h);
            using (var g = System.Drawing.Graphics.FromImage(bmp))
                g.Clear(transparentBackground ? Color.Transparent : Color.White);
            return bmp;
        }

        /// <summary>Runs the work unit at once (synchronously).</summary>
        public void DoWork(WorkUnit workUnit)
        {
            workUnit.DoWork();
        }
    }

    /// <summary>A viewport of the layout; maps points through the layout's camera.</summary>
    public class Viewport
    {
        private readonly ViewportLayout _owner;

        public Viewport(ViewportLayout owner) { _owner = owner; }

        public double Width => _owner.ViewWidth;
        public double Height => _owner.ViewHeight;

        public Rectangle GetViewFrame() { return new Rectangle(0, 0, (int)Width, (int)Height); }

        /// <summary>World point to window coordinates (y from the bottom) and depth.</summary>
        public void Project(int height, double x, double y, double z, out double px, out double py, out double pz)
        {
            var p = _owner.WorldToScreen(new Point3D(x, y, z));
            px = p.X; py = p.Y; pz = p.Z;
        }

        /// <summary>Window coordinates (y from the bottom) and depth back to world points.</summary>
        public Point3D[] UnProject(Point3D[] screenPoints, int height)
        {
            var result = new Point3D[screenPoints.Length];
            for (int i = 0; i < screenPoints.Length; i++)
            {
                var sp = screenPoints[i];
                var ray = _owner.ScreenToRay(new System.Drawing.Point((int)Math.Round(sp.X), (int)Math.Round(height - sp.Y)));
                var c = _owner.Camera;
                double along = sp.Z * c.Distance * 101 - c.Distance;
                result[i] = ray.P1 + c.Direction * along;
            }
            return result;
        }
    }
}
