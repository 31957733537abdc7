// Stand-in for Eyeshot (devDept.Graphics), a commercial CAD control that no registry serves.
// The renderer is not rebuilt: the render context holds no device and every drawing call does nothing.
using System;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Graphics
{
    public enum blendStateType { Blend, Blend_Mask_RGB }
    public enum depthStencilStateType { DepthTestOff }
    public enum rasterizerStateType { CCW_PolygonFill_NoCullFace_NoPolygonOffset }
    public enum primitiveType { Triangles }

    /// <summary>Graphics data of one entity (buffer ids); nothing is uploaded, so it is valid once compiled.</summary>
    public class EntityGraphicsData
    {
        private bool _valid;
        public bool IsValid() { return _valid; }
        public void SetValid(bool valid) { _valid = valid; }
    }

    public class VBOParams
    {
        public int[] indices;
        public float[] vertices;
        public float[] normals;
        public byte[] colors;
        public primitiveType primitiveMode;
    }

    public class ShaderParams
    {
        public bool Multicolor { get; set; }
    }

    public delegate void DrawCallback(RenderContextBase renderContext, object myParams);

    /// <summary>A render context with no device: state setters and draw calls do nothing.</summary>
    public class RenderContextBase
    {
        public virtual void SetViewport(Rectangle viewFrame, float minDepth, float maxDepth) { }
        public virtual void PushMatrices() { }
        public virtual void PopMatrices() { }
        public virtual void MultMatrixModelView(Transformation transformation) { }
        public virtual void SetMatrices(double[] projection, double[] modelView) { }
        public virtual void CompileVBO(EntityGraphicsData data, DrawCallback callback, object myParams, bool dynamic) { data?.SetValid(true); }
        public virtual void UpdateVBO(EntityGraphicsData data, DrawCallback callback, object myParams) { data?.SetValid(true); }
        public virtual void DrawIndexedTriangles(VBOParams myParams) { }
        public virtual void DrawSelected(EntityGraphicsData data, primitiveType primitive) { }
        public virtual void SetState(blendStateType state) { }
        public virtual void SetState(depthStencilStateType state) { }
        public virtual void SetState(rasterizerStateType state) { }
        public virtual void SetColorWireframe(Color color, bool premultiply = true) { }
        public virtual void SetLineSize(float size, bool applyDpi = true, float lineWidth = 0) { }
        public virtual void DrawLine(Point2D p1, Point2D p2) { }
    }

    public static class RenderContextUtility
    {
        /// <summary>WPF point (device-independent units) to a drawing point, rounded to whole pixels.</summary>
        public static System.Drawing.Point ConvertPoint(this System.Windows.Point p)
        {
            return new System.Drawing.Point((int)Math.Round(p.X), (int)Math.Round(p.Y));
        }
    }
}
