/*
 * Copies a mesh into a new Mesh built from newly allocated vertex and triangle arrays, so changes
 * to the copy's arrays leave the source's arrays untouched. DeepClone calls VerticesClone for the
 * points and TrianglesClone for the index triangles, and both helpers can also be called directly
 * on arrays.
 */
using devDept.Eyeshot.Entities;

using devDept.Geometry;

using cymeTo.Core.Extensions;



namespace cyleLio.Extensions

{
    /// <summary>

    /// 网格扩展

    /// </summary>

    public static class MeshExtension

    {

        /// <summary>

        /// 深度克隆

        /// </summary>

        /// <param name="mesh">网格</param>

        /// <returns>一个新的Mesh</returns>

        public static Mesh DeepClone(this Mesh mesh)

        {

            // A null mesh throws here, because an extension method adds no null check of its own;
            // empty vertex or triangle arrays give empty arrays in the copy.
            var vertices = VerticesClone(mesh.Vertices);

            var triangles = TrianglesClone(mesh.Triangles);

            return new Mesh(vertices, triangles);

        }



        /// <summary>

        /// 获取新的网格的顶点

        /// </summary>

        /// <param name="oldVertices">老网格的所有顶点</param>

        /// <returns>新网格的顶点</returns>

        public static Point3D[] VerticesClone(this Point3D[] oldVertices)

        {

            // The copy keeps the input's length and order, so every triangle index still points at
            // the matching vertex in the new array.
            var newVertices = new Point3D[oldVertices.Length];

            for (var i = 0; i < oldVertices.Length; i++)

            {

                var oldVertex = oldVertices[i].DeepClone();

                newVertices[i] = oldVertex;

            }

            return newVertices;

        }



        /// <summary>

        /// 获取新的网格的三角形集合

        /// </summary>

        /// <param name="oldTriangles">老网格的三角形集合</param>

        /// <returns>新网格的三角形集合</returns>

        public static IndexTriangle[] TrianglesClone(this IndexTriangle[] oldTriangles)

        {

            var newTriangles = new IndexTriangle[oldTriangles.Length];

            for (var i = 0; i < oldTriangles.Length; i++)

            {

                var oldTriangle = oldTriangles[i];

                // Only the three vertex indices are passed to the new triangle, in their original
                // order, so the winding is kept.
                var newTriangle = new IndexTriangle(oldTriangle.V1, oldTriangle.V2, oldTriangle.V3);

                newTriangles[i] = newTriangle;

            }

            return newTriangles;

        }

    }

}
