// Stand-in for Eyeshot (devDept.Eyeshot), a commercial CAD control that no registry serves.
// The drawing parameter classes are plain data: nothing renders them.
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    public class DrawParams
    {
        public DrawParams() { }
        public DrawParams(ViewportLayout viewportLayout, Viewport viewport) { RenderContext = viewportLayout?.RenderContext; Viewport = viewport; }

        public RenderContextBase RenderContext { get; set; }
        public Viewport Viewport { get; set; }
        public ShaderParams ShaderParams { get; set; } = new ShaderParams();
    }

    public class RenderParams : DrawParams
    {
    }

    public class DrawSilhouettesParams : DrawParams
    {
    }

    public class DrawSceneParams
    {
        public RenderContextBase RenderContext { get; set; }
        public Viewport Viewport { get; set; }
    }

    public class CompileParams
    {
        public CompileParams(ViewportLayout viewportLayout) { RenderContext = viewportLayout?.RenderContext; }

        public RenderContextBase RenderContext { get; set; }
    }

    public class TraversalParams
    {
        public Transformation Transformation { get; set; }
    }

    public class FrustumParams : TraversalParams
    {
        public Plane[] Frustum { get; set; }
        public Segment3D[] SelectionEdges { get; set; }
    }

    public class ScreenPolygonParams : TraversalParams
    {
        public IList<Point2D> ScreenPolygon { get; set; }
        public Point2D Min { get; set; }
        public Point2D Max { get; set; }
        public double[] ModelViewProj { get; set; }
        public Size ViewportSize { get; set; }
        public int[] Viewport => new[] { 0, 0, ViewportSize.Width, ViewportSize.Height };
    }

    public class OffsetOnCameraAxesParams : TraversalParams
    {
        public double[] m1 { get; set; }
        public double[] m2 { get; set; }
        public double[] MinQ { get; set; }
        public double[] MaxQ { get; set; }
    }
}
