// Stand-in for Eyeshot (devDept.Eyeshot.Entities), a commercial CAD control that no registry serves.
// Entities keep their real data and transform it; the draw virtuals draw nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
    public enum colorMethodType { byLayer, byEntity, byParent, byObject }
    public enum regenType { RegenAndCompile, CompileOnly }
    public enum sweepMethodType { RotationMinimizing, RotationMinimizingFrames, BiRail }

    /// <summary>What every entity is; the parts only name it (no member is called through it).</summary>
    public interface IEntity
    {
    }

    public abstract class Entity : IEntity, ICloneable
    {
        protected EntityGraphicsData drawData = new EntityGraphicsData();
        private Point3D _boxMin, _boxMax;

        protected Entity() { }

        protected Entity(Entity another)
        {
            if (another != null) CopyCommonPropertiesFrom(another);
        }

        public Color Color { get; set; } = Color.Black;
        public colorMethodType ColorMethod { get; set; } = colorMethodType.byLayer;
        public float LineWeight { get; set; } = 1f;
        public colorMethodType LineWeightMethod { get; set; } = colorMethodType.byLayer;
        public float[] LineTypePattern { get; set; }
        public colorMethodType LineTypeMethod { get; set; } = colorMethodType.byLayer;
        public virtual bool Visible { get; set; } = true;
        public virtual bool Selected { get; set; }
        public bool Selectable { get; set; } = true;
        public int LayerIndex { get; set; }
        public string LayerName { get; set; }
        public int GroupIndex { get; set; } = -1;
        public object EntityData { get; set; }
        public List<KeyValuePair<short, object>> XData { get; set; }
        public string MaterialName { get; set; }
        /// <summary>The points that describe the entity (mesh vertices, polyline points; a curve's tessellation after Regen).</summary>
        public Point3D[] Vertices { get; set; }
        public regenType RegenMode { get; set; } = regenType.RegenAndCompile;

        /// <summary>Lower corner of the axis-aligned bounding box, from the entity's current geometry.</summary>
        public Point3D BoxMin { get { UpdateBox(); return _boxMin; } protected set { _boxMin = value; } }
        public Point3D BoxMax { get { UpdateBox(); return _boxMax; } protected set { _boxMax = value; } }

        /// <summary>
        /// Runs on every read of BoxMin or BoxMax, so the box follows the current geometry without
        /// a Regen call, and an entity with no points reports the origin for both corners; in
        /// Eyeshot the box is computed during regeneration instead.
        /// </summary>
        private void UpdateBox()
        {
            Point3D min, max;
            if (ComputeBoundingBox(new TraversalParams(), out min, out max) && min != null && max != null)
            {
                _boxMin = min;
                _boxMax = max;
            }
            if (_boxMin == null) { _boxMin = Point3D.Origin; _boxMax = Point3D.Origin; }
        }

        /// <summary>Box over the points that describe the entity; false when there are none.</summary>
        protected virtual bool ComputeBoundingBox(TraversalParams data, out Point3D boxMin, out Point3D boxMax)
        {
            return BoxOf(GetBoxPoints(), data?.Transformation, out boxMin, out boxMax);
        }

        /// <summary>Points whose box bounds the entity.</summary>
        internal virtual IEnumerable<Point3D> GetBoxPoints() { return Vertices ?? new Point3D[0]; }

        internal static bool BoxOf(IEnumerable<Point3D> points, Transformation t, out Point3D boxMin, out Point3D boxMax)
        {
            boxMin = null; boxMax = null;
            if (points == null) return false;
            double x0 = double.MaxValue, y0 = double.MaxValue, z0 = double.MaxValue;
            double x1 = double.MinValue, y1 = double.MinValue, z1 = double.MinValue;
            bool any = false;
            foreach (var q in points)
            {
                if (q == null) continue;
                var p = t == null ? q : t * q;
                any = true;
                if (p.X < x0) x0 = p.X; if (p.Y < y0) y0 = p.Y; if (p.Z < z0) z0 = p.Z;
                if (p.X > x1) x1 = p.X; if (p.Y > y1) y1 = p.Y; if (p.Z > z1) z1 = p.Z;
            }
            if (!any) return false;
            boxMin = new Point3D(x0, y0, z0);
            boxMax = new Point3D(x1, y1, z1);
            return true;
        }

        public void CopyCommonPropertiesFrom(Entity another)
        {
            Color = another.Color;
            ColorMethod = another.ColorMethod;
            LineWeight = another.LineWeight;
            LineWeightMethod = another.LineWeightMethod;
            LineTypePattern = another.LineTypePattern == null ? null : (float[])another.LineTypePattern.Clone();
            LineTypeMethod = another.LineTypeMethod;
            Visible = another.Visible;
            Selectable = another.Selectable;
            LayerIndex = another.LayerIndex;
            LayerName = another.LayerName;
            GroupIndex = another.GroupIndex;
            EntityData = another.EntityData;
            XData = another.XData == null ? null : new List<KeyValuePair<short, object>>(another.XData);
            MaterialName = another.MaterialName;
        }

        /// <summary>A memberwise copy with its own draw data and its own copies of the vertices.</summary>
        public virtual object Clone()
        {
            var e = (Entity)MemberwiseClone();
            e.drawData = new EntityGraphicsData();
            e.Vertices = Vertices?.Select(p => (Point3D)p.Clone()).ToArray();
            return e;
        }

        /// <summary>Moves the points that describe the entity.</summary>
        public virtual void TransformBy(Transformation transform)
        {
            foreach (var p in Vertices) p.TransformBy(transform);
        }

        public virtual void Translate(double dx, double dy, double dz = 0)
        {
            TransformBy(new Translation(dx, dy, dz));
        }

        public virtual void Translate(Vector3D delta)
        {
            Translate(delta.X, delta.Y, delta.Z);
        }

        public virtual void Rotate(double angleInRadians, Vector3D axis)
        {
            TransformBy(new Rotation(angleInRadians, axis));
        }

        public virtual void Rotate(double angleInRadians, Vector3D axis, Point3D center)
        {
            TransformBy(new Rotation(angleInRadians, axis, center));
        }

        public virtual void Scale(Point3D fixedPoint, double factor)
        {
            Scale(fixedPoint, factor, factor, factor);
        }

        public virtual void Scale(Point3D fixedPoint, double sx, double sy, double sz)
        {
            var t = new Transformation();
            t.Scale(fixedPoint, sx, sy, sz);
            TransformBy(t);
        }

        /// <summary>Rebuilds derived data (normals, tessellation); entities here keep it current, so nothing is pending.</summary>
        public virtual void Regen(double chordalErr) { RegenMode = regenType.CompileOnly; }
        /// <summary>
        /// Only marks the draw data valid and builds no graphics buffers, whereas Eyeshot's Compile
        /// prepares the entity's data for rendering.
        /// </summary>
        public virtual void Compile(CompileParams data) { drawData.SetValid(true); }

        // Drawing: the stand-in has no renderer, so these draw nothing.
        protected virtual void Draw(DrawParams data) { }
        protected virtual void DrawSelected(DrawParams data) { }
        protected virtual void DrawForSelection(DrawParams data) { }
        protected virtual void DrawWireframe(DrawParams data) { }
        protected virtual void DrawEdges(DrawParams data) { }
        protected virtual void DrawIsocurves(DrawParams data) { }
        protected virtual void DrawSilhouettes(DrawSilhouettesParams data) { }
        protected virtual void DrawForShadow(RenderParams data) { }
        protected virtual void Render(RenderParams data) { }
        protected virtual void SetShader(DrawParams data) { }

        protected virtual void ComputeOffsetOnCameraAxes(OffsetOnCameraAxesParams data) { }
        /// <summary>
        /// These tests always return false here, so no entity is ever picked by frustum, box or
        /// polygon selection; Eyeshot's entities test their actual geometry against the frustum or
        /// screen polygon.
        /// </summary>
        protected virtual bool InsideOrCrossingFrustum(FrustumParams data) { return false; }
        protected virtual bool InsideOrCrossingScreenPolygon(ScreenPolygonParams data) { return false; }
        protected virtual bool AllVerticesInFrustum(FrustumParams data) { return false; }
        protected virtual bool AllVerticesInScreenPolygon(ScreenPolygonParams data) { return false; }
        protected virtual bool ThroughTriangle(FrustumParams data) { return false; }
        protected virtual bool ThroughTriangleScreenPolygon(ScreenPolygonParams data) { return false; }

        /// <summary>True when one of the selection edges crosses the triangle.</summary>
        public static bool FrustumEdgesTriangleIntersection(IList<Segment3D> edges, Point3D p1, Point3D p2, Point3D p3)
        {
            if (edges == null) return false;
            foreach (var e in edges)
                if (e != null && e.IntersectWith(p1, p2, p3, out _))
                    return true;
            return false;
        }

        /// <summary>True when the projected triangle and the selection polygon overlap.</summary>
        public static bool ThroughTriangleScreenPolygon(Point3D p1, Point3D p2, Point3D p3, ScreenPolygonParams data)
        {
            return UtilityEx.InsideOrCrossingScreenPolygon(p1, p2, p3, data);
        }

        public override string ToString() { return GetType().Name; }
    }
}
