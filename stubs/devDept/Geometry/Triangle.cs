// Stand-in for Eyeshot (devDept), a commercial CAD control and geometry kernel that no registry serves.
// Own code written from how the parts call it: a planar triangle entity holding its three corner points.
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public class Triangle : Entity
    {
        /// <summary>Vertices (the base entity's) holds the three corners, in order.</summary>
        public Triangle(Point3D p1, Point3D p2, Point3D p3)
        {
            Vertices = new[] { p1, p2, p3 };
        }

        protected Triangle(Triangle another) : base(another)
        {
            Vertices = new Point3D[another.Vertices.Length];
            for (int i = 0; i < Vertices.Length; i++)
                Vertices[i] = (Point3D)another.Vertices[i]?.Clone();
        }

        public override void TransformBy(Transformation transform)
        {
            // The corners are often shared with a mesh's vertex array: move copies, not the shared points.
            for (int i = 0; i < Vertices.Length; i++)
                Vertices[i] = transform * Vertices[i];
        }

        public override object Clone() => new Triangle(this);
    }
}
