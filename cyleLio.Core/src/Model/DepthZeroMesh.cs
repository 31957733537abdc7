/*
 * Mesh entities that draw in front of the rest of the scene. DepthZeroMesh writes depth only into
 * the nearest 0.001 of the range, then moves later drawing into 0.001 to 1 so the two bands never
 * overlap. ZoomInvariantMesh also scales the model-view around its box centre, so its size on
 * screen stays roughly fixed as the view zooms. It pushes the matrices before drawing and pops
 * them afterwards.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace cyleLio.Core.Model
{
    public class DepthZeroMesh : DrawingDefinableMesh
    {
        #region Add Constructor

        public DepthZeroMesh()
        { }

        public DepthZeroMesh(Mesh copy)
            : base(copy)
        { }

        #endregion

        private const float depthRange = 0.001F;

        protected override void PreDraw(DrawParams data)
        {
            data.RenderContext.SetViewport(data.Viewport.GetViewFrame(), 0, depthRange);
        }

        protected override void PostDraw(DrawParams data)
        {
            data.RenderContext.SetViewport(data.Viewport.GetViewFrame(), depthRange, 1);
        }
    }

    public class ZoomInvariantMesh : DepthZeroMesh
    {
        #region Add Constructor

        public ZoomInvariantMesh()
        { }

        public ZoomInvariantMesh(Mesh copy)
            : base(copy)
        { }

        #endregion

        private Point3D objectRealPosition;

        protected override void PreDraw(DrawParams data)
        {
            data.RenderContext.PushMatrices();
            // The scale is the world length of one pixel at the mesh's depth, times 50. For
            // example, if a pixel spans 0.02 world units the scale is 1, and zooming out until a
            // pixel spans 0.04 gives 2.
            float scale = (float)ComputePreciseScreenToWorld(data) * 50;
            // Translate, scale, translate back scales about objectRealPosition rather than the
            // origin. That field must already be refreshed by the call on the line above.
            data.RenderContext.MultMatrixModelView(new Translation(objectRealPosition.X, objectRealPosition.Y, objectRealPosition.Z) *
            new Scale(scale,scale,scale)*
                new Translation(-objectRealPosition.X, -objectRealPosition.Y, -objectRealPosition.Z));
            base.PreDraw(data);
        }

        protected override void PostDraw(DrawParams data)
        {
            data.RenderContext.PopMatrices();
            base.PostDraw(data);
        }

        private double ComputePreciseScreenToWorld(DrawParams data)
        {
            // Side effect: PreDraw relies on this assignment before it builds its matrix.
            objectRealPosition = (BoxMin + BoxMax) / 2;
            var viewPort = data.Viewport;
            double px;
            double py;
            double pz;
            viewPort.Project((int)data.Viewport.Height, objectRealPosition.X, objectRealPosition.Y,
                objectRealPosition.Z, out px, out py, out pz);
            // Unprojecting two screen points one pixel apart, both at the centre's depth pz, gives
            // the world distance that one pixel covers there.
            Point3D[] unprojectedPoints = viewPort.UnProject(new Point3D[2]
            {
                new Point3D(0.0, 0.0, pz),
                new Point3D(1.0, 0.0, pz)
            }, (int)data.Viewport.Height);
            return Point3D.Distance(unprojectedPoints[0], unprojectedPoints[1]);
        }
    }
}
