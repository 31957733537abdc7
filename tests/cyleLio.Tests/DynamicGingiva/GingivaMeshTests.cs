/*
 * Builds gingiva meshes around the Arch fixture's teeth with GingivaMesh. The tests check that the
 * gum's open border runs exactly along the crown rims and that its base lies on the bottom plane.
 * They also check that smoothing keeps the gum within the plain gum's extent, that hollowing
 * leaves the caller's teeth untouched and skips null gaps, and that moving a clone leaves the
 * original mesh and plane in place.
 */
using System.Linq;
using devDept.Geometry;
using cymeTo.DynamicGingiva.CloseTeeth;
using Xunit;

namespace cyleLio.Tests.DynamicGingiva
{
    public class GingivaMeshTests
    {
        [Fact]
        public void GingivaMesh_IsClosedExceptWhereTheTeethSit()
        {
            var teeth = Arch.Teeth();

            // As cyleLio's GingivaWorkerManager builds one step's gum.
            var gingiva = new GingivaMesh(teeth, null, null, null, 0d);

            var rims = teeth.SelectMany(t => t.Vertices.Take(Arch.Rim)).ToList();
            // The border must have as many vertices as all rims together, each within 1e-6 of a
            // rim vertex, so the gum is open only where crowns sit.
            var border = Algorithm3D.Meshes.OpenBorder(gingiva.Mesh.Vertices, gingiva.Mesh.Triangles);
            Assert.Equal(rims.Count, border.Count);
            Assert.All(border, p => Assert.InRange(rims.Min(r => r.DistanceTo(p)), 0, 1e-6));
            // The base lies on the bottom plane, above the gum line (the crowns hang below it).
            Assert.InRange(gingiva.Mesh.Vertices.Max(p => p.Z), gingiva.BottomPlane.Origin.Z - 1e-6, gingiva.BottomPlane.Origin.Z + 1e-6);
        }

        [Fact]
        public void GingivaMesh_SmoothedOverTwoRings_StaysWhereTheOneRingGumIs()
        {
            var plain = new GingivaMesh(Arch.Teeth(), null, null, null, 0d);
            var param = new CreateGingivaParam { SmoothCircleNum = 2 };

            var gingiva = new GingivaMesh(Arch.Teeth(), null, param, null, 0d);

            // Smoothing averages neighbours, so the gum cannot grow past the one-ring gum's extent.
            var v = plain.Mesh.Vertices;
            // Each smoothed vertex must stay within 1 of the plain mesh's bounding box on every
            // axis.
            Assert.All(gingiva.Mesh.Vertices, p =>
            {
                Assert.InRange(p.X, v.Min(q => q.X) - 1, v.Max(q => q.X) + 1);
                Assert.InRange(p.Y, v.Min(q => q.Y) - 1, v.Max(q => q.Y) + 1);
                Assert.InRange(p.Z, v.Min(q => q.Z) - 1, v.Max(q => q.Z) + 1);
            });
        }

        // Hollowing builds its inner wall from shrunken copies of the teeth, not from the caller's own teeth.
        [Fact]
        public void Hollowed_LeavesTheCallersTeethAndSkipsAGap()
        {
            var teeth = Arch.Teeth();
            // The vertex array references are kept, so the test can check they are the same
            // objects afterwards.
            var vertices = teeth.Select(t => t.Vertices).ToList();
            var param = new CreateGingivaParam { IsPunch = true, PunchThickness = 0.5 };

            new GingivaMesh(teeth, null, param, null, 0d);

            for (int i = 0; i < teeth.Count; i++)
            {
                // The tooth keeps its own vertex array, and no bound points are written onto it.
                Assert.Same(vertices[i], teeth[i].Vertices);
                Assert.Null(teeth[i].BoundPoints);
            }

            // A null tooth is a gap, skipped as GingivaInfor skips it.
            teeth.Insert(2, null);
            // A null tooth at index 2 must still give a mesh.
            Assert.NotNull(new GingivaMesh(teeth, null, param, null, 0d).Mesh);
        }

        [Fact]
        public void TransformBy_MovesTheCloneOnly()
        {
            var gingiva = new GingivaMesh(Arch.Teeth(), null, null, null, 0d);
            // Deep copies of the points, so that moving points in place cannot change the saved
            // values.
            var before = gingiva.Mesh.Vertices.Select(p => (Point3D)p.Clone()).ToArray();
            var baseOrigin = (Point3D)gingiva.BottomPlane.Origin.Clone();

            var copy = gingiva.Clone();
            copy.TransformBy(new Translation(1, 2, 3));

            Assert.Equal(before, gingiva.Mesh.Vertices);
            Assert.Equal(baseOrigin, gingiva.BottomPlane.Origin);
            Assert.Equal(before.Length, copy.Mesh.Vertices.Length);
            for (int i = 0; i < before.Length; i++)
                Assert.InRange(copy.Mesh.Vertices[i].DistanceTo(before[i] + new Vector3D(1, 2, 3)), 0, 1e-9);
            Assert.InRange(copy.BottomPlane.Origin.DistanceTo(baseOrigin + new Vector3D(1, 2, 3)), 0, 1e-9);
            // The clone has as many gum line points as the original.
            Assert.Equal(gingiva.GetGingivaLinePoints().Count, copy.GetGingivaLinePoints().Count);
        }
    }
}
