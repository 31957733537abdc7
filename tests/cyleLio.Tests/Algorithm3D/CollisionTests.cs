using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using cymeTo.Algorithm3D.Functional;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace cyleLio.Tests.Algorithm3D
{
    public class CollisionTests
    {
        // The facing side of a tooth whose body centre lies at X = centre.
        private static BoundingMesh Face(double x, double centre, string num)
        {
            var m = Meshes.Plate(x, 9, 2);
            return new BoundingMesh(m.Vertices, m.Triangles, new Point3D(centre, 1, 1), 1.5, num);
        }

        // Vertices of the two meshes that fall in one 0.2 cell collide; the depth is measured across the fitted contact plane.
        [Fact]
        public void IsMeshCollision_FindsTouchingMeshesOnly()
        {
            double depth;
            List<Point3D> points;
            // Tooth 11's face (X = 0.55) has gone 0.05 past tooth 12's face (X = 0.5).
            Assert.True(CollisionDetectionAlgorithm.IsMeshCollision(Face(0.55, 0, "11"), Face(0.5, 1.05, "12"), out depth, out points));
            Assert.Equal(81, points.Count);
            Assert.Equal(0.05, System.Math.Abs(depth), 6);

            // Bounding spheres overlap, but no cell is shared.
            Assert.False(CollisionDetectionAlgorithm.IsMeshCollision(Face(0.5, 0, "11"), Face(0.75, 1.25, "12"), out depth, out points));
            Assert.Equal(-1, depth);
            // Bounding spheres apart.
            Assert.False(CollisionDetectionAlgorithm.IsMeshCollision(Face(0.5, 0, "11"), Face(5, 5.5, "12"), out depth, out points));
            Assert.Empty(points);
        }

        [Fact]
        public void ToothCollisionDetection_MarksTheMovedToothsContacts()
        {
            var moved = Face(0.55, 0, "11");
            PointCloud cloud;
            CollisionDetectionAlgorithm.ToothCollisionDetection(moved, new List<BoundingMesh> { Face(0.5, 1.05, "12"), Face(5, 5.5, "13") }, out cloud);
            Assert.Equal(81, cloud.Vertices.Length);
            Assert.Equal("CollisionDetection_11", cloud.EntityData);

            // The contact faces of both teeth, keyed to their tooth numbers.
            Dictionary<Mesh, string> faces;
            CollisionDetectionAlgorithm.ToothCollisionDetection(Face(0.55, 0, "1"), new List<BoundingMesh> { Face(0.5, 1.05, "12") }, out faces);
            Assert.Equal(new[] { "01", "12" }, new List<string>(faces.Values).ToArray());
            foreach (var face in faces.Keys)
                Assert.NotEmpty(face.Triangles);
        }

        [Fact]
        public void CreateCollisionFace_NeedsThreeContactPoints()
        {
            var a = Face(0.55, 0, "11");
            var b = Face(0.5, 1.05, "12");
            Assert.Null(Area.CreateCollisionFace(new List<Point3D> { new Point3D(0.5, 0, 0), new Point3D(0.5, 1, 0) }, a, b, 5, Color.Black));
            var faces = Area.CreateCollisionFace(new List<Point3D>(b.OriginalMesh.Vertices), a, b, 5, Color.Black);
            Assert.Equal(2, faces.Length);
            Assert.NotEmpty(faces[0].Item2);
        }

        // Contact points may repeat (meshes carry duplicate vertices); the zone search must still end.
        [Fact]
        public async Task CreateCollisionFace_EndsWithRepeatedContactPoints()
        {
            var a = Face(0.55, 0, "11");
            var b = Face(0.5, 1.05, "12");
            var points = new List<Point3D>(b.OriginalMesh.Vertices) { new Point3D(0.5, 0, 0) };
            var run = Task.Run(() => Area.CreateCollisionFace(points, a, b, 5, Color.Black));
            Assert.Same(run, await Task.WhenAny(run, Task.Delay(10000)));
            Assert.Equal(2, run.Result.Length);
        }
    }
}
