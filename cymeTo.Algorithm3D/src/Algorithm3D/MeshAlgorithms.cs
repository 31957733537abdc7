/*
 * Tests whether the straight segment p0–p1 crosses any triangle of a mesh, building the segment
 * for each triangle and stopping at the first hit. A mesh with no triangles gives false.
 */
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace cymeTo.Algorithm3D
{
    public static class MeshAlgorithms
    {
        #region 判断两个顶点之间是否存在三角网格相交
        public static bool IsIntersect(this Mesh m, Point3D p0, Point3D p1)
        {
            foreach (var triangle in m.Triangles)
            {
                Point3D point;
                if (new Segment3D(p0, p1).IntersectWith(m.Vertices[triangle.V1], m.Vertices[triangle.V2], m.Vertices[triangle.V3], out point))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
