/*
 * Draws a triangle mesh that is kept in flat arrays: three floats per vertex, three vertex indices
 * per triangle, plus normals and byte colours. The inherited Mesh is given empty Triangles and
 * Vertices. Compile builds or refreshes a vertex buffer from the four arrays, and every drawing
 * pass then works from that compiled buffer. The bounding box, camera offset, frustum and
 * screen-polygon tests read MyVertices and MyTriangles directly, so after either array is edited,
 * Compile has to run again before the drawing matches what those tests see. TransformBy rewrites
 * MyVertices in place.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cymeTo.MeshAlgorithm
{
    public class VBOMesh : Mesh
    {
        int verticesSize = 0;
        int normalsSize = 0;
        int colorsSize = 0;
        int indicesSize = 0;
        public VBOMesh() : base(natureType.Smooth)
        {
            // The base Mesh collections stay empty because the geometry lives only in the My*
            // arrays.
            this.Triangles = new IndexTriangle[] { };
            this.Vertices = new Point3D[] { };
        }

        /// <summary>
        /// Flat coordinate list in which vertex k occupies entries 3k, 3k+1 and 3k+2. The length
        /// must be a multiple of three, or the three-at-a-time loops below read past the end.
        /// </summary>
        public float[] MyVertices { get; set; }
        public float[] MyNormals { get; set; }
        public byte[] MyColors { get; set; }
        /// <summary>
        /// Three vertex indices per triangle, each counted in vertices rather than floats; for
        /// example, index 5 reads floats 15, 16 and 17 of MyVertices.
        /// </summary>
        public Int32[] MyTriangles { get; set; }

        public override void Compile(CompileParams data)
        {


            // On the first compile drawData is not yet valid, so the buffer is created from the
            // four arrays with DrawIndexedTriangles as its draw callback. Later compiles update
            // the existing buffer with the arrays' current contents instead of creating a new one.
            if (!drawData.IsValid())
            {
                data.RenderContext.CompileVBO(drawData, DrawIndexedTriangles,
                    new VBOParams()
                    {
                        indices = MyTriangles,
                        vertices = MyVertices,
                        normals = MyNormals,
                        colors = MyColors,
                        primitiveMode = primitiveType.Triangles
                    }

                 , true);
            }
            else
            {
                data.RenderContext.UpdateVBO(drawData, DrawIndexedTriangles,
                    new VBOParams()
                    {
                        indices = MyTriangles,
                        vertices = MyVertices,
                        normals = MyNormals,
                        colors = MyColors,
                        primitiveMode = primitiveType.Triangles
                    });
            }
        }

        public override void TransformBy(Transformation transform)
        {
            // Unpacks each xyz triple into a Point3D, transforms the points, then writes them back
            // in the same order, so vertex k stays at entries 3k to 3k+2. The results are narrowed
            // to float on the way back.
            var ps = new List<Point3D>();
            for (int i = 0; i < MyVertices.Length;)
            {
                var p = new Point3D();
                p.X = MyVertices[i++];
                p.Y = MyVertices[i++];
                p.Z = MyVertices[i++];

                ps.Add(p);
            }

            // The write-back loop reads these same point objects, so the transform takes effect
            // only through TransformBy changing each point itself.
            ps.ForEach(item => item.TransformBy(transform));

            var j = 0;
            foreach (var p in ps)
            {
                MyVertices[j++] = (float)p.X;
                MyVertices[j++] = (float)p.Y;
                MyVertices[j++] = (float)p.Z;
            }
        }

        /// <summary>
        /// Draw callback handed to the render context in Compile; it casts the params object it
        /// receives back to VBOParams.
        /// </summary>
        void DrawIndexedTriangles(RenderContextBase renderContext, object myParams)
        {
            renderContext.DrawIndexedTriangles((VBOParams)myParams);
        }

        /// <summary>
        /// The isocurve, wireframe, shadow and selection passes all route to DrawSelected, so each
        /// one draws the same compiled triangle buffer.
        /// </summary>
        protected override void DrawIsocurves(DrawParams data)
        {
            DrawSelected(data);
        }

        protected override void DrawWireframe(DrawParams drawParams)
        {
            DrawSelected(drawParams);
        }

        protected override void Draw(DrawParams data)
        {
            // The shaded pass goes through Render with a null argument instead of taking the
            // DrawSelected path used by the other passes.
            Render(null);
        }

        /// <summary>
        /// When the mesh is not selected, the multicolor flag is forced on only for the base shader
        /// setup and then put back, so the shared ShaderParams keep the caller's setting
        /// afterwards. When the mesh is selected, no shader is set here.
        /// </summary>
        protected override void SetShader(DrawParams data)
        {
            if (!Selected)
            {
                var multicolor = data.ShaderParams.Multicolor;
                data.ShaderParams.Multicolor = true;

                base.SetShader(data);

                data.ShaderParams.Multicolor = multicolor;
            }
        }

        protected override void DrawForShadow(RenderParams data)
        {
            DrawSelected(data);
        }

        protected override void DrawForSelection(DrawParams data)
        {
            DrawSelected(data);
        }

        protected override void DrawSelected(DrawParams drawParams)
        {
            // Depends on the drawData that Compile fills.
            drawParams.RenderContext.DrawSelected(drawData, primitiveType.Triangles);
        }

        protected override bool ComputeBoundingBox(TraversalParams data, out Point3D boxMin, out Point3D boxMax)
        {
            // Min starts at the largest point and max at the smallest, so the first vertex
            // replaces both. For vertices (1,2,3) and (-1,5,0) the result is min (-1,2,0) and max
            // (1,5,3). With an empty MyVertices the inverted extremes come back unchanged, and the
            // method still returns true.
            Point3D boxMin2 = Point3D.MaxValue;
            Point3D boxMax2 = Point3D.MinValue;

            var tempPoint = new Point3D();

            // A null or identity transformation skips the per-vertex multiply. Otherwise each
            // vertex is transformed before it extends the box, which gives the box in the
            // transformed space.
            if (data.Transformation == null || data.Transformation.IsIdentity())
            {
                for (int i = 0; i < MyVertices.Length;)
                {
                    tempPoint.X = MyVertices[i++];
                    tempPoint.Y = MyVertices[i++];
                    tempPoint.Z = MyVertices[i++];

                    if (boxMin2.X > tempPoint.X) boxMin2.X = tempPoint.X;
                    if (boxMin2.Y > tempPoint.Y) boxMin2.Y = tempPoint.Y;
                    if (boxMin2.Z > tempPoint.Z) boxMin2.Z = tempPoint.Z;

                    if (boxMax2.X < tempPoint.X) boxMax2.X = tempPoint.X;
                    if (boxMax2.Y < tempPoint.Y) boxMax2.Y = tempPoint.Y;
                    if (boxMax2.Z < tempPoint.Z) boxMax2.Z = tempPoint.Z;
                }
            }
            else
            {
                for (int i = 0; i < MyVertices.Length;)
                {
                    tempPoint.X = MyVertices[i++];
                    tempPoint.Y = MyVertices[i++];
                    tempPoint.Z = MyVertices[i++];

                    tempPoint = data.Transformation * tempPoint;

                    if (boxMin2.X > tempPoint.X) boxMin2.X = tempPoint.X;
                    if (boxMin2.Y > tempPoint.Y) boxMin2.Y = tempPoint.Y;
                    if (boxMin2.Z > tempPoint.Z) boxMin2.Z = tempPoint.Z;

                    if (boxMax2.X < tempPoint.X) boxMax2.X = tempPoint.X;
                    if (boxMax2.Y < tempPoint.Y) boxMax2.Y = tempPoint.Y;
                    if (boxMax2.Z < tempPoint.Z) boxMax2.Z = tempPoint.Z;
                }
            }

            boxMin = boxMin2;
            boxMax = boxMax2;

            return true;
        }

        protected override void ComputeOffsetOnCameraAxes(OffsetOnCameraAxesParams data)
        {
            var tempPoint = new Point3D();
            // Passes every vertex, after data.Transformation, to Camera.ComputeOffsetOnCameraAxes,
            // using the same m1, m2, MinQ and MaxQ for every call.
            for (int i = 0; i < MyVertices.Length;)
            {
                tempPoint.X = MyVertices[i++];
                tempPoint.Y = MyVertices[i++];
                tempPoint.Z = MyVertices[i++];

                Camera.ComputeOffsetOnCameraAxes(data.Transformation * tempPoint, data.m1, data.m2, data.MinQ, data.MaxQ);
            }
        }

        /// <summary>
        /// Left empty, so this mesh draws no silhouette edges.
        /// </summary>
        protected override void DrawSilhouettes(DrawSilhouettesParams drawSilhouettesParams)
        {
        }

        protected override bool InsideOrCrossingFrustum(FrustumParams data)
        {
            Point3D pt1 = new Point3D();
            Point3D pt2 = new Point3D();
            Point3D pt3 = new Point3D();

            // Returns true at the first triangle that lies inside or crosses the frustum, so a
            // single hit is enough; with no triangles the method returns false. The same three
            // point objects are refilled for each triangle.
            if (data.Transformation == null || data.Transformation.IsIdentity())
            {
                for (int i = 0; i < MyTriangles.Length;)
                {
                    GetTriangleVertices(ref i, pt1, pt2, pt3);

                    // Calls same function of class Utility.
                    if (Utility.InsideOrCrossingFrustum(pt1, pt2, pt3, data.Frustum))
                    {
                        return (true);
                    }
                }
            }
            else
            {
                for (int i = 0; i < MyTriangles.Length;)
                {
                    GetTriangleVertices(ref i, pt1, pt2, pt3);

                    // Calls same function of class Utility.
                    if (Utility.InsideOrCrossingFrustum(data.Transformation * pt1, data.Transformation * pt2, data.Transformation * pt3, data.Frustum))
                    {
                        return (true);
                    }
                }
            }

            return (false);
        }
        /// <summary>
        /// Reads the triangle that starts at triangleIndex and advances the index by three for the
        /// caller's loop. It writes the three vertex coordinates into the passed point objects; for
        /// example, triangle indices (2,0,7) read floats 6-8, 0-2 and 21-23.
        /// </summary>
        private void GetTriangleVertices(ref int triangleIndex, Point3D pt1, Point3D pt2, Point3D pt3)
        {
            var p1 = MyTriangles[triangleIndex++] * 3;
            var p2 = MyTriangles[triangleIndex++] * 3;
            var p3 = MyTriangles[triangleIndex++] * 3;

            pt1.X = MyVertices[p1++];
            pt1.Y = MyVertices[p1++];
            pt1.Z = MyVertices[p1++];

            pt2.X = MyVertices[p2++];
            pt2.Y = MyVertices[p2++];
            pt2.Z = MyVertices[p2++];

            pt3.X = MyVertices[p3++];
            pt3.Y = MyVertices[p3++];
            pt3.Z = MyVertices[p3++];

        }

        protected override bool InsideOrCrossingScreenPolygon(ScreenPolygonParams data)
        {
            Point3D pt1 = new Point3D();
            Point3D pt2 = new Point3D();
            Point3D pt3 = new Point3D();

            // Uses the same first-hit rule as the frustum test, but checks each triangle against
            // the screen polygon in data.
            if (data.Transformation == null || data.Transformation.IsIdentity())
            {
                for (int i = 0; i < MyTriangles.Length;)
                {
                    GetTriangleVertices(ref i, pt1, pt2, pt3);

                    // Calls same function of class UtilityEx.
                    if (UtilityEx.InsideOrCrossingScreenPolygon(pt1, pt2, pt3, data))
                    {
                        return (true);
                    }
                }
            }
            else
            {
                for (int i = 0; i < MyTriangles.Length;)
                {
                    GetTriangleVertices(ref i, pt1, pt2, pt3);

                    // Calls same function of class UtilityEx.
                    if (UtilityEx.InsideOrCrossingScreenPolygon(data.Transformation * pt1, data.Transformation * pt2, data.Transformation * pt3, data))
                    {
                        return (true);
                    }
                }
            }

            return (false);
        }

        protected override bool AllVerticesInFrustum(FrustumParams data)
        {
            Point3D pt = new Point3D();

            // Uses the opposite rule: returns false at the first vertex outside the frustum, and
            // true only when every vertex is inside, which includes the case of no vertices at
            // all.
            if (data.Transformation == null || data.Transformation.IsIdentity())
            {
                for (int i = 0; i < MyVertices.Length;)
                {
                    pt.X = MyVertices[i++];
                    pt.Y = MyVertices[i++];
                    pt.Z = MyVertices[i++];

                    if (!Camera.IsInFrustum(pt, data.Frustum))
                    {
                        return false;
                    }
                }
            }
            else
            {
                for (int i = 0; i < MyVertices.Length;)
                {
                    pt.X = MyVertices[i++];
                    pt.Y = MyVertices[i++];
                    pt.Z = MyVertices[i++];

                    if (!Camera.IsInFrustum(data.Transformation * pt, data.Frustum))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        protected override bool AllVerticesInScreenPolygon(ScreenPolygonParams data)
        {
            // The viewport is given as x, y, width and height starting at the origin, in the form
            // VertexInScreenPolygon takes.
            int[] viewportInt = new int[] { 0, 0, data.ViewportSize.Width, data.ViewportSize.Height };

            Point3D pt = new Point3D();

            if (data.Transformation == null || data.Transformation.IsIdentity())
            {
                for (int i = 0; i < MyVertices.Length;)
                {
                    pt.X = MyVertices[i++];
                    pt.Y = MyVertices[i++];
                    pt.Z = MyVertices[i++];

                    if (!UtilityEx.VertexInScreenPolygon(pt, data.ScreenPolygon, data.Min, data.Max, data.ModelViewProj, viewportInt))
                    {
                        return false;
                    }
                }
            }
            else
            {
                for (int i = 0; i < MyVertices.Length;)
                {
                    pt.X = MyVertices[i++];
                    pt.Y = MyVertices[i++];
                    pt.Z = MyVertices[i++];

                    pt = data.Transformation * pt;

                    if (!UtilityEx.VertexInScreenPolygon(pt, data.ScreenPolygon, data.Min, data.Max, data.ModelViewProj, viewportInt))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        protected override bool ThroughTriangle(FrustumParams data)
        {
            Point3D pt1 = new Point3D();
            Point3D pt2 = new Point3D();
            Point3D pt3 = new Point3D();

            // Returns true at the first triangle that the selection frustum's edges intersect.
            // Here only a null transformation skips the multiply.
            if (data.Transformation == null)
            {
                for (int i = 0; i < MyTriangles.Length;)
                {
                    GetTriangleVertices(ref i, pt1, pt2, pt3);

                    if (Entity.FrustumEdgesTriangleIntersection(data.SelectionEdges, pt1, pt2, pt3))
                    {
                        return true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < MyTriangles.Length;)
                {
                    GetTriangleVertices(ref i, pt1, pt2, pt3);

                    if (Entity.FrustumEdgesTriangleIntersection(data.SelectionEdges, data.Transformation * pt1, data.Transformation * pt2, data.Transformation * pt3))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override bool ThroughTriangleScreenPolygon(ScreenPolygonParams data)
        {
            Point3D pt1 = new Point3D();
            Point3D pt2 = new Point3D();
            Point3D pt3 = new Point3D();

            // Same first-hit scan as ThroughTriangle, but each triangle is tested against the
            // screen polygon instead of the frustum edges.
            if (data.Transformation == null)
            {
                for (int i = 0; i < MyTriangles.Length;)
                {
                    GetTriangleVertices(ref i, pt1, pt2, pt3);

                    if (Entity.ThroughTriangleScreenPolygon(pt1, pt2, pt3, data))
                    {
                        return true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < MyTriangles.Length;)
                {
                    GetTriangleVertices(ref i, pt1, pt2, pt3);

                    if (Entity.ThroughTriangleScreenPolygon(data.Transformation * pt1, data.Transformation * pt2, data.Transformation * pt3, data))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
