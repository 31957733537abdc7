/*
 * Mesh entity whose drawing passes (normal, selected, selection, wireframe, render, silhouette and
 * overlay) are each wrapped between a subclass-defined PreDraw and PostDraw. A subclass can use
 * that pair to set and restore drawing state around the base drawing. Edges and isocurves are not
 * drawn at all. Cloning rebuilds the runtime type and copies display attributes and geometry.
 */
using System;
using System.Linq;
using System.Drawing;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;

namespace cyleLio.Core.Model
{
	public abstract class DrawingDefinableMesh : Mesh, IDrawableInOverlay
	{
		protected DrawingDefinableMesh()
		{
		}

		public DrawingDefinableMesh(Mesh copy) : base(copy)
		{
		}

		protected override void DrawSelected(DrawParams data)
		{
			this.PreDraw(data);
			base.DrawSelected(data);
			this.PostDraw(data);
		}

		protected override void DrawForSelection(DrawParams data)
		{
			this.PreDraw(data);
			base.DrawForSelection(data);
			this.PostDraw(data);
		}

		protected override void Draw(DrawParams data)
		{
			this.PreDraw(data);
			base.Draw(data);
			this.PostDraw(data);
		}

		protected override void DrawWireframe(DrawParams data)
		{
			this.PreDraw(data);
			base.DrawWireframe(data);
			this.PostDraw(data);
		}

		protected override void Render(RenderParams data)
		{
			this.PreDraw(data);
			base.Render(data);
			this.PostDraw(data);
		}

		/// <summary>
		/// Left empty, so no edges are drawn and PreDraw/PostDraw are not called for this pass;
		/// DrawIsocurves below works the same way.
		/// </summary>
		protected override void DrawEdges(DrawParams data)
		{
		}

		protected override void DrawIsocurves(DrawParams data)
		{
		}

		protected override void DrawSilhouettes(DrawSilhouettesParams data)
		{
			this.PreDraw(data);
			base.DrawSilhouettes(data);
			this.PostDraw(data);
		}

		protected abstract void PreDraw(DrawParams data);

		protected abstract void PostDraw(DrawParams data);

		/// <summary>
		/// Overlay drawing goes through Draw, so it gets the same PreDraw/PostDraw wrapping.
		/// </summary>
		public void DrawInOverlay(DrawParams data)
		{
			Draw(data);
		}

		public override object Clone()
		{
			// Activator.CreateInstance needs a public parameterless constructor on the runtime
			// type, so each concrete subclass must declare one; the protected one here is not
			// enough.
			var result = (DrawingDefinableMesh)Activator.CreateInstance(this.GetType());
			result.ColorMethod = ColorMethod;
			result.Color = Color;
			result.MaterialName = MaterialName;
			result.LineWeight = LineWeight;
			result.Visible = Visible;
			result.LineTypePattern = LineTypePattern;
			result.LineTypeMethod = LineTypeMethod;
			// EntityData that is not ICloneable is not copied; the clone keeps whatever its
			// constructor set.
			if (EntityData is ICloneable)
				result.EntityData = ((ICloneable)EntityData).Clone();

			// Vertices and triangles are copied one by one, so edits to the clone's geometry do
			// not touch this mesh.
			result.Vertices = Vertices.Select(p => (Point3D)p.Clone()).ToArray();
			result.Triangles = Triangles.Select(t => (IndexTriangle)t.Clone())
			                            .ToArray();
			if (TextureCoords != null)
				result.TextureCoords = TextureCoords.Select(tc => new PointF(tc.X, tc.Y))
				                                    .ToArray();
			return result;
		}
	}
}
