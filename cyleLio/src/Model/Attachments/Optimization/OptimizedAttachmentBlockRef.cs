/*
 * Base class for optimized attachments that sit on one tooth. The constructors pass no entity to
 * the base class, so a subclass is built first and AssociatedWithOriginalMesh later wraps a mesh
 * in a Block registered under BlockName. UnformAttachmentMethod builds a frame at the tooth's
 * facial axis point and returns the transformation from the attachment's own frame to that frame.
 * ProjectPointToMeshVertex snaps a point cast along a direction to the nearest vertex of a hit
 * triangle. Subclasses supply AttachedConditionsJudgment to decide whether a tooth qualifies.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.MeshAlgorithm;
using System;
using System.Collections.Generic;
using System.Drawing;
using cyleLio.Common;
using cymeTo.MethodAlgorithm;
using Block = devDept.Eyeshot.Block;
using ViewportLayout = devDept.Eyeshot.ViewportLayout;
using ComputableMesh = cymeTo.MeshAlgorithm.ComputableMesh;

namespace cyleLio.Model.Attachments.Optimization
{
	public abstract partial class OptimizedAttachmentBlockRef : AttachmentBaseBlockRef
	{
		private AttachedPriority _AttachedPriority;

		/// <summary>
		/// Chains with a null transformation and block name, so both are left for later assignment.
		/// </summary>
		public OptimizedAttachmentBlockRef()  : this(null, null)
		{
		}

		/// <summary>
		/// The mesh is attached later by AssociatedWithOriginalMesh.
		/// </summary>
		protected OptimizedAttachmentBlockRef(Transformation t, string blockName) : base(null, t, blockName)
		{
		}

		/// <summary>
		/// Attachment for the given tooth; its number becomes TargetNum.
		/// </summary>
		protected OptimizedAttachmentBlockRef(Transformation t, string blockName, string targetNum) : this(t, blockName)
		{
			TargetNum = targetNum;
		}

		/// <summary>
		/// Ignores the tooth and returns ThreeMillimeter unless a subclass overrides it.
		/// </summary>
		public virtual AttachmentSizeType GetAttachmentSizeType(ToothBlockReference targetTooth = null)
		{
			return AttachmentSizeType.ThreeMillimeter;
		}

		public virtual void AssociatedWithOriginalMesh(Entity originalMesh, ViewportLayout viewportlayout)
		{
			// byParent makes the mesh take its colour from the block reference that shows it.
			originalMesh.ColorMethod = colorMethodType.byParent;
			Block block = new Block();
			block.Entities.Add(originalMesh);
			// The block is keyed by this reference's BlockName, so the constructor must have set a
			// block name before this runs.
			viewportlayout.Blocks.Add(BlockName, block);
			EntityReferd = originalMesh;
		}

		public AttachedPriority AttachedPriority
		{
			get
			{
				return _AttachedPriority;
			}
			set
			{
				_AttachedPriority = value;
				// No equality check is made, so every assignment raises the change notification,
				// even when the value is the same.
				base.OnPropertyChanged("AttachedPriority");
			}
		}

		public override AttachmentType Type
		{
			get
			{
				return AttachmentType.OptimizationBulge;
			}
		}

		/// <summary>
		/// Builds the target frame from four parts: the facial axis point is the origin, the vertex
		/// normal there is X, the tooth's extrusion Z projected onto the facial plane is Z, and Z ×
		/// X is Y. tooth.EntityRefed must be a Mesh, or the cast throws.
		/// </summary>
		protected static Transformation UnformAttachmentMethod(ToothBlockReference tooth, Axis accessoryAxis)
		{
            try
            {
                ComputableMesh cmesh = new ComputableMesh((Mesh)tooth.EntityRefed);
                Axis targetAxis;
                // 放置到标准坐标系下
                {
                    Point3D facPoint = tooth.FacialAxisPoint;
                    // The normal comes from the mesh vertex that PointIndex picks for the facial
                    // point, not from the exact point.
                    Vector3D facNormal = ComputableMesh.PointNormal(ComputableMesh.PointIndex(tooth.FacialAxisPoint, cmesh), cmesh);
                    Plane plane = new Plane(facPoint, facNormal);
                    // Projecting onto the plane keeps Z perpendicular to the normal, so the three
                    // axes stay orthogonal.
                    Vector3D axisZ = AttachmentBaseBlockRef.ProjectToPlane(tooth.ExtrusionVectorAxisZ, tooth.Position, plane, true);
                    Vector3D axisY = Vector3D.Cross(axisZ, facNormal);
                    targetAxis = new Axis(facPoint, facNormal, axisY, axisZ);
                }
                return Axis.AxisTransformation(accessoryAxis, targetAxis);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Checks every candidate triangle for a hit by the line through point and point + proVec.
        /// The first hit found in dictionary order wins, and it is not necessarily the one closest
        /// to point. Returns false, leaving closeVertex at the default Point3D, when no triangle is
        /// hit.
        /// </summary>
        protected static bool ProjectPointToMeshVertex(Point3D point, ComputableMesh cmesh, Point3D center, Vector3D proVec, out Point3D closeVertex)
		{
			double minDistance;
			Point3D[] vertices;
			Point3D vertex;
            try
            {
                closeVertex = new Point3D();
                Dictionary<Triangle, Plane> dictionary = new Dictionary<Triangle, Plane>();
                Point3D hitPoint;
                foreach (IndexTriangle indexTriangle in cmesh.Triangles)
                {
                    // Only the triangle's first vertex is tested, and it must lie on the proVec
                    // side of center, so triangles facing away are skipped.
                    if (Vector3D.Dot(proVec, new Vector3D(center, cmesh.Vertices[indexTriangle.V1])) >= 0.0)
                    {
                        Triangle triangle = new Triangle(cmesh.Vertices[indexTriangle.V1], cmesh.Vertices[indexTriangle.V2], cmesh.Vertices[indexTriangle.V3]);
                        if (!dictionary.ContainsKey(triangle))
                        {
                            Plane plane = new Plane(cmesh.Vertices[indexTriangle.V1], cmesh.Vertices[indexTriangle.V2], cmesh.Vertices[indexTriangle.V3]);
                            dictionary.Add(triangle, plane);
                        }
                    }
                }
                hitPoint = new Point3D();
                foreach (Triangle triangle2 in dictionary.Keys)
                {
                    if (!devDept.Geometry.Utility.LinePlaneIntersection(point, point + proVec, dictionary[triangle2].Equation, out hitPoint))
                    {
                        continue;
                    }
                    if (!AttachmentBaseBlockRef.IsPointInsideTriangle(triangle2, hitPoint))
                    {
                        continue;
                    }
                    // The minimum is reset for each triangle, so closeVertex is always one of the
                    // hit triangle's own three vertices.
                    minDistance = double.MaxValue;
                    vertices = triangle2.Vertices;
                    for (int j = 0; j < vertices.Length; j++)
                    {
                        vertex = vertices[j];
                        if (vertex.DistanceTo(hitPoint) < minDistance)
                        {
                            minDistance = vertex.DistanceTo(hitPoint);
                            closeVertex = vertex;
                        }
                    }
                    return true;
                }
                return false;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Draws a square of side 2 × size in the plane, centred on its origin; with the default
        /// size of 5 that is a 10 × 10 quad. It does nothing when the viewport or plane is null.
        /// </summary>
        protected static void ShowPlane(Plane pln, ViewportLayout eyeshot, Color color, double size = 5.0)
		{
            try
            {
                if (eyeshot != null && pln != null)
                {
                    Quad entity = new Quad(pln.Origin + pln.AxisX * size + pln.AxisY * size, pln.Origin + pln.AxisX * size - pln.AxisY * size, pln.Origin - pln.AxisX * size - pln.AxisY * size, pln.Origin - pln.AxisX * size + pln.AxisY * size);
                    eyeshot.Entities.Add(entity, 0, color);
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public abstract bool AttachedConditionsJudgment(ToothBlockReference tooth);
    }
}
