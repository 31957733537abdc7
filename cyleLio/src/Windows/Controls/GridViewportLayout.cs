/*
 * Provides a viewport that, when its grid flag is on, switches the camera to perspective, turns on
 * five directional lights and paints a screen-space grid with a scale bar over the scene on each
 * overlay pass. Turning the flag off puts the camera back to orthographic. It also defines named
 * materials, places tiny boxes at ±50 on each axis so the scene extents never fall below that
 * cube, and cancels mouse-wheel zoom in perspective mode once camera distance or zoom factor
 * passes fixed limits. DrawTrigger flips on every overlay pass, so anything bound to it sees each
 * redraw as a change.
 */
namespace cyleLio.Windows.Controls
{
    using System;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Input;
    using devDept.Geometry;
    using devDept.Graphics;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Entities;
    using cyleLio.Common;
    using cyleLio.Core.Model;
    using Color = System.Drawing.Color;
    using FontFamily = System.Drawing.FontFamily;

    public class GridViewportLayout : DrawTriggerViewportLayout
    {
        /// <summary>
        /// Whether to show the grid or not. Default: false.
        /// </summary>
        public static readonly DependencyProperty ShowGridProperty = DependencyProperty.Register("ShowGrid", typeof(bool), typeof(GridViewportLayout), new PropertyMetadata(false, OnShowGridChanged));

        /// <summary>
        /// Registered without metadata, so the default is false and no callback runs when
        /// DrawOverlay flips it.
        /// </summary>
        public static readonly DependencyProperty DrawTriggerProperty = DependencyProperty.Register("DrawTrigger", typeof(bool), typeof(GridViewportLayout));

        /// <summary>
        /// Zoom factor seen on the last grid pass; the cached screen origin is recomputed only when
        /// this differs from the current zoom factor.
        /// </summary>
        private double lastZoomFactor;

        /// <summary>
        /// Screen position of the world origin, reused on passes where the zoom factor has not
        /// changed, so the grid does not shift when the camera pans at the same zoom.
        /// </summary>
        private Point3D lastScreenOrigin;

        /// <summary>
        /// Whether to show the grid or not. Default: false.
        /// </summary>
        public bool ShowGrid
        {
            get { return (bool)GetValue(ShowGridProperty); }
            set { SetValue(ShowGridProperty, value); }
        }

        /// <summary>
        /// Toggled every time the overlay is drawn. Default: false.
        /// </summary>
        public bool DrawTrigger
        {
            get { return (bool)GetValue(DrawTriggerProperty); }
            set
            {
                SetValue(DrawTriggerProperty, value);
            }
        }

        /// <summary>
        /// Light1 is white and points along +Y; Lights 2 to 5 share one warm color and point along
        /// (0.5,-1,0), (-0.5,-1,0), +X and -X. Lights 6 to 8 are switched off so only these five
        /// add to the shading.
        /// </summary>
        private void SetupLights()
        {
            SetLight(this.Light1, true, lightType.Directional, true, Color.White, new Vector3D(0, 1.0, 0), 1.0);
            SetLight(this.Light2, true, lightType.Directional, true, ColorTranslator.FromHtml("#F9F1E8"), new Vector3D(0.5, -1.0, 0), 1.0);
            SetLight(this.Light3, true, lightType.Directional, true, ColorTranslator.FromHtml("#F9F1E8"), new Vector3D(-0.5, -1.0, 0), 1.0);
            SetLight(this.Light4, true, lightType.Directional, true, ColorTranslator.FromHtml("#F9F1E8"), new Vector3D(1.0, 0, 0), 1.0);
            SetLight(this.Light5, true, lightType.Directional, true, ColorTranslator.FromHtml("#F9F1E8"), new Vector3D(-1.0, 0, 0), 1.0);

            this.Light6.Active = false;
            this.Light7.Active = false;
            this.Light8.Active = false;
        }

        /// <summary>
        /// Applies all six settings to the given light at once; constant attenuation is always
        /// passed as 1.0 by SetupLights.
        /// </summary>
        private void SetLight(LightSettings light, bool active, lightType type, bool stationary, Color color, Vector3D direction, double constantAttenuation)
        {
            light.Active = active;
            light.Type = type;
            light.Stationary = stationary;
            light.Color = color;
            light.Direction = direction;
            light.ConstantAttenuation = constantAttenuation;
        }

        /// <summary>
        /// Creates 6 small box meshes to expand the bounding box
        /// </summary>
        public void ExpandBoundingBox()
        {
            // Each box is 0.01 units wide and is moved 50 units along one axis, so together they
            // span -50 to 50 on X, Y and Z.
            int defaultBoundingboxSize = 50;
            Mesh cube = Mesh.CreateBox(.01, .01, .01);
            Mesh cube2 = Mesh.CreateBox(.01, .01, .01);
            Mesh cube3 = Mesh.CreateBox(.01, .01, .01);
            Mesh cube4 = Mesh.CreateBox(.01, .01, .01);
            Mesh cube5 = Mesh.CreateBox(.01, .01, .01);
            Mesh cube6 = Mesh.CreateBox(.01, .01, .01);

            cube4.Translate(0, -defaultBoundingboxSize, 0);
            cube5.Translate(0, 0, defaultBoundingboxSize);
            cube.Translate(defaultBoundingboxSize, 0, 0);
            cube3.Translate(0, defaultBoundingboxSize, 0);
            cube6.Translate(0, 0, -defaultBoundingboxSize);
            cube2.Translate(-defaultBoundingboxSize, 0, 0);

            Entities.AddRange(new[] { cube, cube2, cube3, cube4, cube5, cube6 });
        }


        #region Defaults

        /// <summary>
        /// Adds the default materials.
        /// </summary>
        private void InitializeMaterials()
        {
            AddRootMaterial();
            AddToothDefaultMaterial();
            AddToothSelectedMaterials();
            AddToothExceptSelectedMaterials();
            AddToothHoverNormalMaterials();
            AddToothHoverSelectedMaterials();
            AddAttachmentMaterials();
            AddLinearAttachmentMaterials();
            AddBracketMaterials();
            AddCollisionMaterial();
        }

        private void AddRootMaterial()
        {
            this.Materials.Add(Helper.RootDefault_Normal,
                new Material(Color.Black, Helper.DefaultToothRootColor, Color.Black, 0f, 0f, null, null));
        }
        private void AddToothDefaultMaterial()
        {
            this.Materials.Add(Helper.ToothDefault_Normal,
                new Material(Color.FromArgb(255, 220, 220, 220), Color.Black, Color.Black, 0f, 0f, null, null));
        }
        private void AddToothHoverNormalMaterials()
        {
            this.Materials.Add(Helper.ToothHover_Normal,
                new Material(Color.FromArgb(255, 100, 100, 100), Color.FromArgb(255, 161, 155, 133), Color.FromArgb(255, 30, 30, 30), 1f, 0f, null, null));
            this.Materials.Add(Helper.ToothHover_Alpha_Normal,
                new Material(Color.FromArgb(180, 100, 100, 100), Color.FromArgb(180, 161, 155, 133), Color.FromArgb(180, 30, 30, 30), 1f, 0f, null, null));
        }
        private void AddToothSelectedMaterials()
        {
            this.Materials.Add(Helper.ToothDefault_Selected,
                new Material(Color.FromArgb(255, 100, 100, 100), Color.FromArgb(255, 161, 161, 155), Color.FromArgb(255, 30, 30, 30), 1f, 0f, null, null));
            this.Materials.Add(Helper.ToothDefault_Alpha_Selected,
                new Material(Color.FromArgb(180, 100, 100, 100), Color.FromArgb(180, 161, 161, 155), Color.FromArgb(180, 30, 30, 30), 1f, 0f, null, null));
        }
        private void AddToothExceptSelectedMaterials()
        {
            this.Materials.Add(Helper.ToothDefault_ExceptSelected,
                new Material(Color.FromArgb(255, 120, 120, 120), Color.FromArgb(255, 120, 120, 120), Color.Black, 0.8f, 0.05f, null, null));
            this.Materials.Add(Helper.ToothDefault_Alpha_ExceptSelected,
                new Material(Color.FromArgb(180, 120, 120, 120), Color.FromArgb(180, 120, 120, 120), Color.Black, 0.8f, 0.05f, null, null));
        }
        /// <summary>
        /// These use the same colors as the normal hover materials, so a hovered part looks the
        /// same whether or not it is selected.
        /// </summary>
        private void AddToothHoverSelectedMaterials()
        {
            this.Materials.Add(Helper.ToothHover_Selected,
                new Material(Color.FromArgb(255, 100, 100, 100), Color.FromArgb(255, 161, 155, 133), Color.FromArgb(255, 30, 30, 30), 1f, 0f, null, null));
            this.Materials.Add(Helper.ToothHover_Alpha_Selected,
                new Material(Color.FromArgb(180, 100, 100, 100), Color.FromArgb(180, 161, 155, 133), Color.FromArgb(180, 30, 30, 30), 1f, 0f, null, null));
        }
        private void AddAttachmentMaterials()
        {
            this.Materials.Add(Helper.Attachment_Normal,
                new Material(Color.Black, Color.FromArgb(255, 0, 213, 140), Color.Black, 0.8f, 0.05f, null, null));
            this.Materials.Add(Helper.Attachment_Alpha_Normal,
                new Material(Color.FromArgb(180, 33, 216, 114), Color.FromArgb(180, 33, 216, 114), Color.Black, 0.8f, 0.05f, null, null));
        }
        private void AddLinearAttachmentMaterials()
        {
            this.Materials.Add(Helper.LinearAttachment_Normal,
                new Material(Color.FromArgb(255, 18, 182, 163), Color.FromArgb(255, 18, 182, 163), Color.Black, 0.8f, 0.05f, null, null));
            this.Materials.Add(Helper.LinearAttachment_Alpha_Normal,
                new Material(Color.FromArgb(180, 18, 182, 163), Color.FromArgb(180, 18, 182, 163), Color.Black, 0.8f, 0.05f, null, null));
        }
        private void AddBracketMaterials()
        {
            var bracketColor = Color.FromArgb(255, 102, 102, 102);
            this.Materials.Add(Helper.Bracket_Normal,
                new Material(bracketColor, bracketColor, Color.Black, 0.8f, 0.05f, null, null));
            // Keeps the RGB of bracketColor and only replaces its alpha with 180.
            var bracketColor2 = Color.FromArgb(180, bracketColor);
            this.Materials.Add(Helper.Bracket_Alpha_Normal,
                new Material(bracketColor2, bracketColor2, Color.Black, 0.8f, 0.05f, null, null));
        }
        private void AddCollisionMaterial()
        {
            // The blue is given alpha 120, so collision regions render partly transparent.
            this.Materials.Add(Helper.CollisionDetection_Normal,
                new Material(Color.FromArgb(120, 0, 9, 255), Color.Black, Color.Black, 0f, 0f, null, null));
        }
        #endregion

        private static void OnShowGridChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            // If d is not a GridViewportLayout the cast yields null and the method returns without
            // changing anything.
            var gridVPLayout = d as GridViewportLayout;

            bool isShowGrid = (bool)e.NewValue;

            // We need to set this before the if statement so when it gets here we can check if we need to set it to another projection.
            projectionType projType = isShowGrid ? projectionType.Perspective : projectionType.Orthographic;

            if (gridVPLayout == null)
                return;

            // Lights are set only when the grid is turned on; turning it off leaves the current
            // light settings in place.
            if (isShowGrid)
                gridVPLayout.SetupLights();

            // Only an actual change of projection adjusts the near and far planes and forces a
            // redraw, so setting the same value again costs nothing.
            if (gridVPLayout.Camera.ProjectionMode != projType)
            {
                gridVPLayout.Camera.ProjectionMode = projType;

                gridVPLayout.AdjustNearAndFarPlanes();

                gridVPLayout.Invalidate();
            }
        }

        /// <summary>
        /// Handles drawing the grid draw scene.
        /// </summary>
        /// <param name="myParams">Draw scene params.</param>
        protected override void DrawOverlay(DrawSceneParams myParams)
        {
            // Flipped before the grid check, so it changes on every overlay pass even when the
            // grid is hidden.
            DrawTrigger = !DrawTrigger;

            if (ShowGrid)
            {
                const int MAX = 100;

                // Converts the control size to the scale that WorldToScreen and the line calls
                // use, so the grid fills the whole viewport.
                double myH = this.ActualHeight * App.CurrentSystemDPI;
                double myW = this.ActualWidth * App.CurrentSystemDPI;

                // With depth testing off the grid is drawn over the model instead of being hidden
                // by it, and blending lets the low-alpha colors show the scene through the lines.
                renderContext.SetState(depthStencilStateType.DepthTestOff);
                renderContext.SetState(blendStateType.Blend);
                renderContext.SetColorWireframe(Color.FromArgb(102, 255, 255, 255), false);
                renderContext.SetState(rasterizerStateType.CCW_PolygonFill_NoCullFace_NoPolygonOffset);
                renderContext.SetState(blendStateType.Blend_Mask_RGB);

                Point3D cc = WorldToScreen(Point3D.Origin);

                double z = Camera.ZoomFactor;

                if (z != lastZoomFactor)
                {
                    lastZoomFactor = z;
                    lastScreenOrigin = cc;
                }
                else
                {
                    cc = lastScreenOrigin;
                }

                // v is the largest power of ten not above z/6, which keeps gridSize = z/v between
                // 6 and 60 pixels. Example: z = 45 gives z/6 = 7.5, v = 1, gridSize 45 and major
                // lines every 450; z = 600 gives z/6 = 100, v = 100, v2 = 0.01 and gridSize 6.
                double v = Math.Pow(10, Math.Floor(Math.Log10(z / 6)));
                double v2 = 1 / v;

                double gridSize = z * v2;
                double majorGridSize = 10 * gridSize;

                renderContext.SetLineSize(0.1f, false);
                renderContext.SetColorWireframe(Color.FromArgb(28, 0, 0, 0), false);

                // Starting at the origin's remainder keeps one line passing through the origin's
                // screen position; when that position is left of or above the viewport the
                // remainder is negative, so the first line starts off screen and the loop still
                // steps across.
                for (double x = cc.X % gridSize; x < myW; x += gridSize)
                    renderContext.DrawLine(new Point2D(x, 0), new Point2D(x, myH));

                for (double y = cc.Y % gridSize; y < myH; y += gridSize)
                    renderContext.DrawLine(new Point2D(0, y), new Point2D(myW, y));

                // Major lines fall on every tenth minor line, since both series start from the
                // same remainder.
                renderContext.SetLineSize(10f, false);
                renderContext.SetColorWireframe(Color.FromArgb(38, 0, 0, 0), false);

                for (double x = cc.X % majorGridSize; x < myW; x += majorGridSize)
                    renderContext.DrawLine(new Point2D(x, 0), new Point2D(x, myH));

                for (double y = cc.Y % majorGridSize; y < myH; y += majorGridSize)
                    renderContext.DrawLine(new Point2D(0, y), new Point2D(myW, y));

                // The scale bar starts two cells to the right of the first vertical grid line.
                double n = (cc.X % gridSize) + 2 * gridSize;
                double s = 0;

                // Finds the first whole number of cells reaching at least 75 pixels down. Since
                // gridSize is at least 6, i = 13 (78 pixels) always satisfies it; gridSize 45
                // stops at i = 2, giving s = 90.
                for (int i = 0; i < MAX; ++i)
                {
                    if (i * gridSize >= 75)
                    {
                        s = i * gridSize;
                        break;
                    }
                }

                double t = cc.Y % gridSize + s;

                renderContext.SetLineSize(1f, false);
                renderContext.SetColorWireframe(Color.Black, false);

                // Draws the scale bar as two ticks a quarter cell tall joined by a line exactly
                // one cell long, so the bar always marks one grid spacing.
                renderContext.DrawLine(new Point2D(n, t), new Point2D(n, t + gridSize / 4));
                renderContext.DrawLine(new Point2D(n + gridSize, t), new Point2D(n + gridSize, t + gridSize / 4));
                renderContext.DrawLine(new Point2D(n, t), new Point2D(n + gridSize, t));

                // The label shows v2, the grid multiplier, with two decimals, placed 4 pixels
                // right of the bar's left end and 12 pixels above it.
                DrawText((int)n + 4, (int)t - 12, string.Format("{0:0.00}x", v2), new Font(System.Drawing.FontFamily.GenericSerif, 8), Color.Black, ContentAlignment.BottomLeft);
            }

            base.DrawOverlay(myParams);
        }


        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public GridViewportLayout()
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
            // Uses PreviewMouseWheel so the check runs before the wheel reaches the viewport's own
            // handling and can stop it there.
            this.PreviewMouseWheel += OnPreviewMouseWheel;
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A negative wheel delta is treated as zooming out; marking the event handled is what
            // stops the zoom.
            if (ShouldBlockZoom(e.Delta < 0))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Applies only in perspective mode. Zooming out is refused when the camera is more than
        /// 1263 units from the origin or the zoom factor is below 1.33; zooming in is refused when
        /// it is closer than 38 or the zoom factor is above 235. Each limit blocks only one
        /// direction, so the user can always move back inside the range.
        /// </summary>
        private bool ShouldBlockZoom(bool zoomOut)
        {
            if (this.Camera.ProjectionMode != projectionType.Perspective)
                return false;

            double mySpd = GetCameraDistance();

            if (mySpd > 1263 && zoomOut)
                return true;

            if (mySpd < 38 && !zoomOut)
                return true;

            double zmFactor = this.Camera.ZoomFactor;

            if (zmFactor < 1.33 && zoomOut)
                return true;

            if (zmFactor > 235 && !zoomOut)
                return true;

            return false;
        }

        private double GetCameraDistance()
        {
            // Measures distance to the world origin, not to the model or the camera target.
            Vector3D vector = new Vector3D(this.Camera.Location, Point3D.Origin);
            return vector.Length;
        }

        public void ClearBox()
        {
            // Removes every entity, including the six boxes, so ExpandBoundingBox runs again to
            // restore the minimum extents.
            Entities.Clear();
            ExpandBoundingBox();
        }

    }
}
