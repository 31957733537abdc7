/*
 * Viewport and entity helpers for drawing. DrawTriggerViewportLayout flips a bindable boolean on
 * each overlay pass, so every pass raises a dependency-property change and the DrawTriggerChanged
 * event for bindings or handlers to follow. DepthZeroCurve and DepthZeroJoint wrap each draw and
 * render override between PreDraw and PostDraw. PreDraw confines depth output to the nearest 0.001
 * of the range, and PostDraw moves later drawing into 0.001 to 1, so these entities show over
 * others.
 */
using System;
using System.Windows;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace cyleLio.Core.Model
{
    public class DrawTriggerViewportLayout : ViewportLayout
    {
        public delegate void DrawTriggerChangedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// The change callback is attached at registration. Because DrawOverlay always toggles the
        /// value, every set is a real change and the callback fires each time.
        /// </summary>
        public static DependencyProperty DrawTriggerProperty =
            DependencyProperty.Register("DrawTrigger", typeof(bool), typeof(DrawTriggerViewportLayout),
                new PropertyMetadata(new PropertyChangedCallback(OnDrawTriggerChanged)));

        private void OnDrawTriggerChanged()
        {
            if (DrawTriggerChanged != null) DrawTriggerChanged(this, new EventArgs());
        }

        public event DrawTriggerChangedEventHandler DrawTriggerChanged;

        /// <summary>
        /// WPF calls this static callback with the instance whose value changed, and it forwards to
        /// that instance's method that raises the event.
        /// </summary>
        private static void OnDrawTriggerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as DrawTriggerViewportLayout).OnDrawTriggerChanged();
        }

        public bool DrawTrigger
        {
            get { return (bool)GetValue(DrawTriggerProperty); }
            set { SetValue(DrawTriggerProperty, value); }
        }

        protected override void DrawOverlay(DrawSceneParams data)
        {
            // Toggling, rather than setting true, guarantees a value change on each pass. The
            // event is raised synchronously inside SetValue, before the base overlay is drawn.
            DrawTrigger = !DrawTrigger;
            base.DrawOverlay(data);
        }
    }

    public class DepthZeroCurve : Curve
    {
        private const float depthRange = 0.001F;

        public DepthZeroCurve(Curve copy) : base(copy)
        { }

        /// <summary>
        /// This uses the same depth split as DepthZeroMesh: the curve writes depth only in the 0 to
        /// 0.001 band.
        /// </summary>
        private void PreDraw(DrawParams data)
        {
            data.RenderContext.SetViewport(data.Viewport.GetViewFrame(), 0, depthRange);
        }

        private void PostDraw(DrawParams data)
        {
            data.RenderContext.SetViewport(data.Viewport.GetViewFrame(), depthRange, 1);
        }

        protected override void DrawSelected(DrawParams data)
        {
            // Every override brackets its base call the same way, so selection, silhouette and
            // render passes also leave later entities drawing in the 0.001 to 1 band.
            PreDraw(data);
            base.DrawSelected(data);
            PostDraw(data);
        }

        protected override void DrawForSelection(DrawParams data)
        {
            PreDraw(data);
            base.DrawForSelection(data);
            PostDraw(data);
        }

        protected override void Draw(DrawParams data)
        {
            PreDraw(data);
            base.Draw(data);
            PostDraw(data);
        }

        protected override void DrawSilhouettes(DrawSilhouettesParams data)
        {
            // DrawSilhouettesParams and RenderParams are passed where DrawParams is expected,
            // which compiles only because they derive from it.
            PreDraw(data);
            base.DrawSilhouettes(data);
            PostDraw(data);
        }

        protected override void Render(RenderParams data)
        {
            PreDraw(data);
            base.Render(data);
            PostDraw(data);
        }

        protected override void DrawWireframe(DrawParams data)
        {
            PreDraw(data);
            base.DrawWireframe(data);
            PostDraw(data);
        }
    }

    public class DepthZeroJoint : Joint
    {
        private const float depthRange = 0.001F;

        public DepthZeroJoint(Point3D center, double radius, uint subdivisionLevel) : base(center, radius, subdivisionLevel)
        { }

        public DepthZeroJoint(Joint copy) : base(copy)
        { }

        /// <summary>
        /// This has the same depth split and bracketing as DepthZeroCurve, applied to a Joint.
        /// </summary>
        private void PreDraw(DrawParams data)
        {
            data.RenderContext.SetViewport(data.Viewport.GetViewFrame(), 0, depthRange);
        }

        private void PostDraw(DrawParams data)
        {
            data.RenderContext.SetViewport(data.Viewport.GetViewFrame(), depthRange, 1);
        }

        protected override void DrawSelected(DrawParams data)
        {
            // The base draw runs between the depth narrowing and the reset, as in every override
            // below.
            PreDraw(data);
            base.DrawSelected(data);
            PostDraw(data);
        }

        protected override void DrawForSelection(DrawParams data)
        {
            PreDraw(data);
            base.DrawForSelection(data);
            PostDraw(data);
        }

        protected override void Draw(DrawParams data)
        {
            PreDraw(data);
            base.Draw(data);
            PostDraw(data);
        }

        protected override void DrawSilhouettes(DrawSilhouettesParams data)
        {
            PreDraw(data);
            base.DrawSilhouettes(data);
            PostDraw(data);
        }

        protected override void Render(RenderParams data)
        {
            PreDraw(data);
            base.Render(data);
            PostDraw(data);
        }

        protected override void DrawWireframe(DrawParams data)
        {
            PreDraw(data);
            base.DrawWireframe(data);
            PostDraw(data);
        }
    }
}
