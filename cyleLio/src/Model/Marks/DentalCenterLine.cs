/*
 * Builds a thin, translucent square plate with four outline lines and manages how it is shown in
 * an Eyeshot viewport layout. GenerateDentalCenterLine makes the plate mesh and also fills the
 * static edge lines, so it has to run before the add, remove and visibility members have edges to
 * work on. Those edge fields are shared by every instance, and each new generation replaces them.
 * AddIntoViewportLayout and RemoveFromViewportLayout move the plate and its edges together, while
 * the Visible setter keeps the edges in step with the plate.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using cyleLio.Core;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

using cyleLio.Core.Extensions;
using cyleLio.Extensions;
using cyleLio.Core.Model;


using devDept.Graphics;

namespace cyleLio.Model.Marks
{
    public sealed class DentalCenterLine : Mesh, IIdObject, IDentalObject, IEntityCompileAsync
    {
        /// <summary>
        /// A fresh GUID string is made per instance and is never reassigned, so Id stays fixed for
        /// the object's lifetime.
        /// </summary>
        private string id = Guid.NewGuid().ToString();

        /// <summary>
        /// Static, so every instance shares the same four lines, and only the most recent
        /// GenerateDentalCenterLine call's lines are held.
        /// </summary>
        private static Line leftEdge;
        private static Line topEdge;
        private static Line rightEdge;
        private static Line bottomEdge;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DentalCenterLine GenerateDentalCenterLine()
        {
            // The square's side and its width are both 100, and the plate thickness is
            // 0.05.
            double side = 100.0;
            double width = 100.0;
            double thickness = 0.05;
            Mesh mesh = Mesh.CreateBox(width, thickness, side);
            // These three steps center the box on z, turn it a quarter turn (pi/2) about Z so its
            // thin side lies along x, then center it on y. The plate ends up spanning y and z from
            // -50 to 50 at x near 0, which is where the edge lines below are placed.
            mesh.TransformBy(new Translation(new Vector3D(0.0, 0.0, 0.0 - side / 2.0)));
            mesh.TransformBy(new Rotation(1.5707963267948966, Vector3D.AxisZ));
            mesh.TransformBy(new Translation(new Vector3D(0.0, 0.0 - width / 2.0, 0.0)));
            // Cloned arrays are handed over, so the new entity does not share vertex or triangle
            // storage with the temporary box.
            Point3D[] vertices = mesh.Vertices.VerticesClone();
            IndexTriangle[] triangles = mesh.Triangles.TrianglesClone();
            DentalCenterLine dentalCenterLine = new DentalCenterLine();
            dentalCenterLine.Triangles = triangles;
            dentalCenterLine.Vertices = vertices;
            dentalCenterLine.ColorMethod = colorMethodType.byEntity;
            // Alpha 51 of 255 makes the plate fill mostly see-through, while the edges below use
            // the same hue fully opaque.
            dentalCenterLine.Color = Color.FromArgb(51, Color.FromArgb(255, 0, 191, 212));
            leftEdge = new Line(new Point3D(0.0, 0.0 - side / 2.0, side / 2.0), new Point3D(0.0, 0.0 - side / 2.0, 0.0 - side / 2.0));
            topEdge = new Line(new Point3D(0.0, 0.0 - side / 2.0, side / 2.0), new Point3D(0.0, side / 2.0, side / 2.0));
            rightEdge = new Line(new Point3D(0.0, side / 2.0, side / 2.0), new Point3D(0.0, side / 2.0, 0.0 - side / 2.0));
            bottomEdge = new Line(new Point3D(0.0, side / 2.0, 0.0 - side / 2.0), new Point3D(0.0, 0.0 - side / 2.0, 0.0 - side / 2.0));
            leftEdge.Color = Color.FromArgb(255, Color.FromArgb(255, 0, 191, 212));
            leftEdge.ColorMethod = colorMethodType.byEntity;
            leftEdge.LineTypeMethod = colorMethodType.byEntity;
            topEdge.Color = Color.FromArgb(255, Color.FromArgb(255, 0, 191, 212));
            topEdge.ColorMethod = colorMethodType.byEntity;
            topEdge.LineTypeMethod = colorMethodType.byEntity;
            rightEdge.Color = Color.FromArgb(255, Color.FromArgb(255, 0, 191, 212));
            rightEdge.ColorMethod = colorMethodType.byEntity;
            rightEdge.LineTypeMethod = colorMethodType.byEntity;
            bottomEdge.Color = Color.FromArgb(255, Color.FromArgb(255, 0, 191, 212));
            bottomEdge.ColorMethod = colorMethodType.byEntity;
            bottomEdge.LineTypeMethod = colorMethodType.byEntity;
            leftEdge.LineWeight = 1f;
            topEdge.LineWeight = 1f;
            rightEdge.LineWeight = 1f;
            bottomEdge.LineWeight = 1f;
            // Edges start hidden and are only shown through the Visible setter.
            leftEdge.Visible = false;
            topEdge.Visible = false;
            rightEdge.Visible = false;
            bottomEdge.Visible = false;
            return dentalCenterLine;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddIntoViewportLayout(ViewportLayout viewportLayout)
        {
            viewportLayout.Entities.Add(this);
            // Null checks cover the case where no plate has been generated yet, since the edges
            // are only created by GenerateDentalCenterLine.
            if (leftEdge != null)
            {
                viewportLayout.Entities.Add(leftEdge);
            }
            if (topEdge != null)
            {
                viewportLayout.Entities.Add(topEdge);
            }
            if (rightEdge != null)
            {
                viewportLayout.Entities.Add(rightEdge);
            }
            if (bottomEdge != null)
            {
                viewportLayout.Entities.Add(bottomEdge);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveFromViewportLayout(ViewportLayout viewportLayout)
        {
            viewportLayout.Entities.Remove(this);
            viewportLayout.Entities.Remove(leftEdge);
            viewportLayout.Entities.Remove(topEdge);
            viewportLayout.Entities.Remove(rightEdge);
            viewportLayout.Entities.Remove(bottomEdge);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task ReCompileAsync(ViewportLayout viewportLayout)
        {
            return Task.Run(delegate
            {
                // Compile runs on a thread-pool thread, and Invalidate follows it so the repaint
                // happens only after the new data is built.
                Compile(new CompileParams(viewportLayout));
                viewportLayout.Invalidate();
            });
        }

        public DentalType DentalType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Fixed value, and no instance state affects it.
                return DentalType.Anterior;
            }
        }

        /// <summary>
        /// Declared with new, so code holding this object as a Mesh or Entity reaches the base
        /// property and skips the edge syncing.
        /// </summary>
        public new bool Visible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.Visible;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The edges are updated only when the value actually changes, so setting the same
                // value again leaves them as they are.
                if (base.Visible != value)
                {
                    base.Visible = value;
                    if (leftEdge != null)
                    {
                        leftEdge.Visible = value;
                    }
                    if (topEdge != null)
                    {
                        topEdge.Visible = value;
                    }
                    if (rightEdge != null)
                    {
                        rightEdge.Visible = value;
                    }
                    if (bottomEdge != null)
                    {
                        bottomEdge.Visible = value;
                    }
                }
            }
        }

        public string Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return id;
            }
        }
    }
}
