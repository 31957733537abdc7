using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using cyleLio.Tests.CyleLioCore;
using cymeTo.Algorithm3D;
using devDept.Geometry;
using Xunit;
using OutsourceMesh = cymeTo.Outsource.MeshAlgorithm.ComputableMesh;
using ComputableMesh = cymeTo.MeshAlgorithm.ComputableMesh;

namespace cyleLio.Tests.Algorithm3D
{
    public class MeshToolsTests : CoreTestBase
    {
        [Fact]
        public void IsIntersect_IsTrueOnlyForSegmentsCrossingTheMesh()
        {
            var box = Meshes.Box(0, 0, 0, 1, 1, 1);
            Assert.True(box.IsIntersect(new Point3D(-1, 0.5, 0.5), new Point3D(0.5, 0.5, 0.5)));
            Assert.False(box.IsIntersect(new Point3D(-1, 0.5, 0.5), new Point3D(-0.1, 0.5, 0.5)));
            Assert.False(box.IsIntersect(new Point3D(-1, 2, 0.5), new Point3D(2, 2, 0.5)));
        }

        // The open rim of a mesh: the 16 outer vertices of a 5 x 5 grid, in a loop when sorted.
        [Fact]
        public void ComputableMesh_FindsTheBound()
        {
            var cm = new ComputableMesh(Meshes.Plate(0, 5, 4));
            Assert.Equal(16, cm.CalculateMeshBound.Length);
            int[] loop = cm.CalculateMeshSortBound;
            Assert.Equal(16, loop.Length);
            for (int i = 0; i < loop.Length; i++)
                Assert.Equal(1, cm.Vertices[loop[i]].DistanceTo(cm.Vertices[loop[(i + 1) % loop.Length]]), 9);
            Assert.Empty(new ComputableMesh(Meshes.Box(0, 0, 0, 1, 1, 1)).CalculateMeshBound);
        }

        // Filling round the middle vertex of a 5 x 5 grid: the plain vertices of the patch take the colour.
        [Fact]
        public void RepairContentTriangles_ColoursThePatchOfAPlainMesh()
        {
            var cm = new ComputableMesh(Meshes.Plate(0, 5, 4));
            var patch = cm.Triangles.Where(t => new[] { t.V1, t.V2, t.V3 }.All(v => v % 5 >= 1 && v % 5 <= 3 && v / 5 >= 1 && v / 5 <= 3)).ToList();
            Assert.Equal(8, patch.Count);
            Assert.True(ComputableMesh.RepairContentTriangles(cm, patch, out List<int> rim, 12, Color.Red));
            Assert.Equal(8, rim.Count);
            Assert.Equal(8, patch.Count);
            Assert.All(patch.SelectMany(t => new[] { t.V1, t.V2, t.V3 }), v => Assert.Equal(Color.Red.ToArgb(), ((PointRGB)cm.Vertices[v]).Color.ToArgb()));
        }

        [Fact]
        public void ComputableMesh_MergeMirrorAndDecimate()
        {
            // Two boxes sharing an edge: its two end points merge.
            var merged = ComputableMesh.MergeMesh(Meshes.Box(0, 0, 0, 1, 1, 1), Meshes.Box(1, 1, 0, 2, 2, 1));
            Assert.Equal(14, merged.Vertices.Length);
            Assert.Equal(24, merged.Triangles.Length);

            var box = new ComputableMesh(Meshes.Box(1, 0, 0, 2, 1, 1));
            var mirrored = ComputableMesh.Mirror(box, new Plane(Point3D.Origin, Vector3D.AxisX));
            DentalAlgorithmsTests.AssertPoint(new Point3D(-1.5, 0.5, 0.5), mirrored.Mesh.GetCentroid());
            // Mirroring keeps the triangles wound outwards: the signed volume stays positive.
            Assert.Equal(1, Volume(mirrored), 9);

            var plate = new ComputableMesh(Meshes.Plate(0, 11, 10));
            var fewer = ComputableMesh.DecimateModelData(plate, 5);
            Assert.InRange(fewer.Vertices.Length, 100, 120);
            Assert.Equal(40, fewer.CalculateMeshBound.Length);
        }

        // A mesh too small to thin out is returned smoothed instead of looping for ever.
        [Fact]
        public async Task MeshDecimation_EndsAndReturnsTheSmoothedMesh()
        {
            var plate = Meshes.Plate(0, 5, 4);
            plate.Vertices[12] = new Point3D(1, 2, 2);
            var run = Task.Run(() => ComputableMesh.MeshDecimation(new ComputableMesh(plate), 0.5));
            Assert.Same(run, await Task.WhenAny(run, Task.Delay(10000)));
            Assert.Equal(25, run.Result.Vertices.Length);
            Assert.InRange(run.Result.Vertices.Max(v => v.X), 0.1, 0.9);
        }

        [Fact]
        public void OutsourceMesh_LooseVerticesSmoothingAndOppositeNormals()
        {
            // A part can keep a vertex that no kept triangle uses: it gets a zero normal and still an axis.
            var plate = new OutsourceMesh(Meshes.Plate(0, 5, 4));
            var part = plate.ExportPart(Enumerable.Range(0, 25).Select(i => i == 0 || i == 1 || i == 5 || i == 24 ? 1.0 : 0.0).ToArray());
            Assert.Equal(0, part.NormalOfPoint[3].Length);
            Assert.NotNull(part.AxisOfPoint[3]);

            // Normals asked before smoothing are worked out again afterwards.
            var bumped = Meshes.Plate(0, 5, 4);
            bumped.Vertices[12] = new Point3D(1, 2, 2);
            var cm = new OutsourceMesh(bumped);
            Vector3D before = cm.NormalOfPoint[12];
            cm.Smooth(OutsourceMesh.AvgSA(), 1, true);
            Assert.NotEqual(before.X, cm.NormalOfPoint[12].X, 3);

            // Turning +Z onto -Z needs an axis at right angles to both.
            Vector3D axis;
            double angle;
            OutsourceMesh.RotateAngle(new Vector3D(0, 0, -1), Vector3D.AxisZ, out axis, out angle);
            Point3D z = new Point3D(0, 0, 1);
            z.TransformBy(new Rotation(angle, axis));
            DentalAlgorithmsTests.AssertPoint(new Point3D(0, 0, -1), z);
        }

        private static double Volume(ComputableMesh cm)
        {
            double v = 0;
            foreach (var t in cm.Triangles)
                v += BasicAlgorithms.CalcTetrahedronVolume(Point3D.Origin, cm.Vertices[t.V1], cm.Vertices[t.V2], cm.Vertices[t.V3]);
            return v;
        }

        // The text mesh file: counts, property names, vertices with their property values, triangles.
        [Fact]
        public void OutsourceMesh_SaveAndReadMesh_KeepGeometryAndProperties()
        {
            string path = Path.GetTempFileName();
            try
            {
                var cm = OutsourceMesh.MergeMesh(Meshes.Box(0, 0, 0, 1, 1, 1), Meshes.Box(1, 0, 0, 2, 1.5, 1));
                Assert.Equal(14, cm.Vertices.Length);
                cm.AddProperty("gum");
                cm.GetProtertyData("gum")[3] = 2.5;
                cm.Save(path, "gum");

                var back = OutsourceMesh.ReadMesh(path);
                Assert.Equal(cm.Vertices.Length, back.Vertices.Length);
                Assert.Equal(cm.Triangles.Length, back.Triangles.Length);
                Assert.Equal(cm.Vertices[5], back.Vertices[5]);
                Assert.Equal(cm.Triangles[7].V3, back.Triangles[7].V3);
                Assert.Equal(2.5, back.GetProtertyData("gum")[3]);
                Assert.Null(back.GetProtertyData("bone"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
