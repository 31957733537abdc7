/*
 * Computes centroids for point sets and closed triangle meshes. GetCentroid(Mesh) splits the mesh
 * into tetrahedra that share the mesh's first vertex, then averages each tetrahedron's vertex
 * centroid weighted by its signed volume. The array overload with weights computes the same kind
 * of weighted average from separate point and weight arrays.
 */
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace cymeTo.Algorithm3D
{
    /// <summary>
    /// 三维领域的算法
    /// </summary>
    public static class BasicAlgorithms
    {
        #region 几何
        #region 计算几何体的重心
        /// <summary>
        /// 计算四面体的体积
        /// </summary>
        /// <param name="p0">四面体的顶点</param>
        /// <param name="p1">四面体的顶点</param>
        /// <param name="p2">四面体的顶点</param>
        /// <param name="p3">四面体的顶点</param>
        /// <returns>四面体的体积</returns>
        public static double CalcTetrahedronVolume(Point3D p0, Point3D p1, Point3D p2, Point3D p3)
        {
            // This is the signed volume: one sixth of the triple product of the three edges from
            // p0, and its sign follows the vertex order, so swapping any two of p1, p2, p3 negates
            // it. Example: p0 at the origin and p1, p2, p3 at the unit axes give 1/6.
            return Vector3D.Dot(Vector3D.Cross(new Vector3D(p0, p1), new Vector3D(p0, p2)), new Vector3D(p0, p3)) / 6.0;
        }

        /// <summary>
        /// 计算四面体的重心
        /// </summary>
        /// <param name="p0">四面体的顶点</param>
        /// <param name="p1">四面体的顶点</param>
        /// <param name="p2">四面体的顶点</param>
        /// <param name="p3">四面体的顶点</param>
        /// <returns>四面体的重心</returns>
        public static Point3D GetTetrahedronCentroid(Point3D p0, Point3D p1, Point3D p2, Point3D p3)
        {
            // The plain vertex average, which for a solid tetrahedron of uniform density is its
            // center of mass.
            return (p0 + p1 + p2 + p3) / 4.0;
        }

        /// <summary>
        /// 计算点集的形状中心
        /// </summary>
        /// <param name="points">点集</param>
        /// <returns>点集的形状中心</returns>
        /// <remarks>
        /// 有例外
        /// </remarks>
        public static Point3D GetCentroid(this Point3D[] points)
        {
            // This is the unweighted mean of each coordinate; Enumerable.Average throws
            // InvalidOperationException for an empty array.
            return new Point3D
            (
                points.Average(p => p.X),
                points.Average(p => p.Y),
                points.Average(p => p.Z)
            );
        }

        /// <summary>
        /// 计算点集的形状中心
        /// </summary>
        /// <param name="points">点集</param>
        /// <param name="weights">权重</param>
        /// <param name="length">点数量</param>
        /// <returns>加权点集的形状中心</returns>
        public static Point3D GetCentroid(this Point3D[] points, double[] weights, int length)
        {
            // Only the first length entries of both arrays are read, so each must hold at least
            // that many. Example: points (0,0,0) and (2,0,0) with weights 1 and 3 give (6,0,0)/4 =
            // (1.5,0,0).
            Point3D ws = Point3D.Origin;
            double sum = 0.0;
            for (int i = 0; i < length; ++i)
            {
                ws += points[i] * weights[i];
                sum += weights[i];
            }
            return ws / sum;
        }

        /// <summary>
        /// 计算三角网格体形体几何中心
        /// </summary>
        /// <param name="mesh">任意的三角网格体</param>
        /// <returns>三角网格体的几何中心</returns>
        /// <remarks>
        /// 1. 将三角网格体离散为许多四面体，以每个三角形的三个顶点与网格的第一个顶点构成一个四面体；
        /// 2. 计算四面体的体积和重心；
        /// 3. 取体积为权重，以四面体的重心为点集，求点集的形状中心，即加权点集的形状中心。
        /// </remarks>
        public static Point3D GetCentroid(this Mesh mesh)
        {
            // The mesh needs at least one vertex. For a closed, consistently oriented mesh the
            // signed volumes of parts lying outside the solid cancel, so the sum is the enclosed
            // volume wherever the shared apex lies.
            Point3D v0 = mesh.Vertices[0];
            Point3D ws = Point3D.Origin;
            double sum = 0.0;
            for (int i = 0; i < mesh.Triangles.Length; ++i)
            {
                // Here weight holds the tetrahedron's centroid and centroid holds its signed
                // volume, so the accumulation below adds volume times centroid and sums the
                // volumes.
                var weight = GetTetrahedronCentroid(v0, mesh.Vertices[mesh.Triangles[i].V1], mesh.Vertices[mesh.Triangles[i].V2], mesh.Vertices[mesh.Triangles[i].V3]);
                var centroid = CalcTetrahedronVolume(v0, mesh.Vertices[mesh.Triangles[i].V1], mesh.Vertices[mesh.Triangles[i].V2], mesh.Vertices[mesh.Triangles[i].V3]);
                ws += weight * centroid;
                sum += centroid;
            }
            // Dividing the volume-weighted sum by the total volume gives the solid's center; a
            // mesh with no triangles leaves sum at zero.
            return ws / sum;
        }
        #endregion
        #endregion
    }
}
