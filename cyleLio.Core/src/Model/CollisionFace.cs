/*
 * Copies a mesh's vertices and triangles through clone helpers and labels the copy with a tooth
 * number.
 */
using devDept.Eyeshot.Entities;
using cyleLio.Extensions;

namespace cyleLio.Core.Model
{
    /// <summary>
    /// 邻接面
    /// </summary>
    public class CollisionFace : Mesh
    {
        public string ToothNum { get; set; }
        public CollisionFace(Mesh mesh, string num) {
            Vertices = mesh.Vertices.VerticesClone();
            Triangles = mesh.Triangles.TrianglesClone();
            this.ToothNum = num;
            
            
        }
        /// <summary>
        /// Runs the copying constructor first, then colors the mesh by layer and assigns the given
        /// material name.
        /// </summary>
        public CollisionFace(Mesh mesh, string num, string materialName) : this(mesh, num) {
            ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
            MaterialName = materialName;
        }

    }
}
