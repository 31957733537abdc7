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
        public DrawParams(RenderContextBase renderContext, Viewport viewport) { RenderContext = renderContext; Viewport = viewport; }
        public DrawParams(ViewportLayout viewportLayout, Viewport viewport) { ViewportLayout = viewportLayout; RenderContext = viewportLayout?.RenderContext; Viewport = viewport; }

        public ViewportLayout ViewportLayout { get; set; }

        public RenderContextBase RenderContext { get; set; }
        public Viewport Viewport { get; set; }
        public ShaderParams ShaderParams { get; set; } = new ShaderParams();
        public bool Selected { get; set; }
        public bool Transparent { get; set; }
        public object Tag { get; set; }
    }

    public class RenderParams : DrawParams
    {
        public RenderParams() { }
        public RenderParams(RenderContextBase renderContext, Viewport viewport) : base(renderContext, viewport) { }
    }

    public class DrawSilhouettesParams : DrawParams
    {
        public DrawSilhouettesParams() { }
        public DrawSilhouettesParams(RenderContextBase renderContext, Viewport viewport) : base(renderContext, viewport) { }
    }

    public class DrawSceneParams
    {
        public DrawSceneParams() { }
        public DrawSceneParams(RenderContextBase renderContext, Viewport viewport) { RenderContext = renderContext; Viewport = viewport; }

        public RenderContextBase RenderContext { get; set; }
        public Viewport Viewport { get; set; }
    }

    public class CompileParams
    {
        public CompileParams() { }
        public CompileParams(ViewportLayout viewportLayout) { ViewportLayout = viewportLayout; RenderContext = viewportLayout?.RenderContext; }

        public ViewportLayout ViewportLayout { get; set; }
        public RenderContextBase RenderContext { get; set; }
    }

    public class TraversalParams
    {
        public TraversalParams() { }
        public TraversalParams(Transformation transformation) { Transformation = transformation; }
        public Transformation Transformation { get; set; }
    }

    public class FrustumParams : TraversalParams
    {
        public FrustumParams() { }
        public FrustumParams(Transformation transformation, Plane[] frustum) : base(transformation) { Frustum = frustum; }
        public Plane[] Frustum { get; set; }
        public Segment3D[] SelectionEdges { get; set; }
    }

    public class ScreenPolygonParams : TraversalParams
    {
        public ScreenPolygonParams() { }
        public IList<Point2D> ScreenPolygon { get; set; }
        public Point2D Min { get; set; }
        public Point2D Max { get; set; }
        public double[] ModelViewProj { get; set; }
        public Size ViewportSize { get; set; }
        public int[] Viewport => new[] { 0, 0, ViewportSize.Width, ViewportSize.Height };
    }

    public class OffsetOnCameraAxesParams : TraversalParams
    {
        public OffsetOnCameraAxesParams() { }
        public double[] m1 { get; set; }
        public double[] m2 { get; set; }
        public double[] MinQ { get; set; }
        public double[] MaxQ { get; set; }
    }
}
