using System;
using cymeTo.Algorithm3D;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace cyleLio.Tests.Algorithm3D
{
    public class DentalAlgorithmsTests
    {
        // A tooth's position is the centroid of its volume, not the mean of its vertices.
        [Fact]
        public void GetPosition_IsTheVolumeCentroid()
        {
            // Box [0,2]^3 whose top face is fanned around an extra centre vertex.
            var box = Meshes.Box(0, 0, 0, 2, 2, 2);
            var v = new Point3D[9];
            Array.Copy(box.Vertices, v, 8);
            v[8] = new Point3D(1, 1, 2);
            var t = new IndexTriangle[14];
            Array.Copy(box.Triangles, 0, t, 0, 2);
            Array.Copy(box.Triangles, 4, t, 2, 8);
            t[10] = new IndexTriangle(4, 5, 8); t[11] = new IndexTriangle(5, 7, 8);
            t[12] = new IndexTriangle(7, 6, 8); t[13] = new IndexTriangle(6, 4, 8);
            var tooth = new Mesh(v, t);
            var teeth = new Mesh[32];
            teeth[3] = tooth;

            AssertPoint(new Point3D(1, 1, 1), teeth.GetPosition(3));
            Assert.Null(teeth.GetPosition(4));
            Assert.NotEqual(1.0, tooth.Vertices.GetCentroid().Z, 6);
        }

        [Fact]
        public void ToothMoves_TranslateAndRotateOnlyTheIndexedTooth()
        {
            var teeth = new Mesh[32];
            teeth[0] = Meshes.Box(0, 0, 0, 2, 2, 2);
            teeth[1] = Meshes.Box(5, 0, 0, 7, 2, 2);

            teeth.ToothIntrudeExtrude(0, new Vector3D(1, 0, 0));
            teeth.ToothTranslateBuccalLingual(0, new Vector3D(0, 2, 0));
            teeth.ToothTranslateMesialDistal(0, new Vector3D(0, 0, 3));
            AssertPoint(new Point3D(2, 3, 4), teeth.GetPosition(0));
            AssertPoint(new Point3D(6, 1, 1), teeth.GetPosition(1));
            Assert.Equal(1, teeth.CalcExtrusionVector(0).Length, 9);

            // Each rotation turns the tooth about the given axis through the given centre.
            teeth.ToothRotateMesialDistal(0, Math.PI / 2, Vector3D.AxisZ, Point3D.Origin);
            AssertPoint(new Point3D(-3, 2, 4), teeth.GetPosition(0));
            teeth.ToothAngulationMesialDistal(0, Math.PI, Vector3D.AxisX, new Point3D(0, 2, 0));
            AssertPoint(new Point3D(-3, 2, -4), teeth.GetPosition(0));
            teeth.ToothInclinationBuccalLingual(0, Math.PI / 2, Vector3D.AxisY, new Point3D(-3, 0, 0));
            AssertPoint(new Point3D(-7, 2, 0), teeth.GetPosition(0));
        }

        // The space is measured along the line between the two centres.
        [Fact]
        public void SpaceAmount_IsTheGapAlongTheCentreLine()
        {
            var t1 = Meshes.Box(0, 0, 0, 2, 2, 2);
            var t2 = Meshes.Box(3, 0, 0, 5, 2, 2);
            Assert.Equal(1, t1.CalculateSpaceAmount(t2), 9);
            Assert.Equal(-0.5, t1.CalculateSpaceAmount(Meshes.Box(1.5, 0, 0, 3.5, 2, 2)), 9);
            Assert.True(double.IsNaN(t1.CalculateSpaceAmount(null)));

            // With transformations the teeth are moved (as copies) first.
            Assert.Equal(3, t1.CalculateSpaceAmount(t2, new Identity(), new Translation(2, 0, 0)), 9);
            AssertPoint(new Point3D(4, 1, 1), t2.Vertices.GetCentroid());

            var teeth = new[] { t1, t2, Meshes.Box(6, 0, 0, 8, 2, 2) };
            var amounts = teeth.CalculateSpaceAmounts(new Transformation[] { new Identity(), new Identity(), null }, 3);
            Assert.Equal(1, amounts[0], 9);
            Assert.True(double.IsNaN(amounts[1]));
            // The batch too moves copies: the caller's array keeps its teeth where they were.
            Assert.Equal(3, teeth.CalculateSpaceAmounts(new Transformation[] { new Identity(), new Translation(2, 0, 0), null }, 3)[0], 9);
            AssertPoint(new Point3D(4, 1, 1), teeth[1].Vertices.GetCentroid());
        }

        // Normalize turns the teeth's common frame (occlusal normal, right-to-left) onto the world axes.
        [Fact]
        public void Normalize_TurnsTheCommonAxesOntoTheWorldAxes()
        {
            // Arch in the YZ plane: upper jaw at X = 1, lower at X = -1, right side at +Y.
            var teeth = new Mesh[32];
            for (int i = 0; i < 32; i++)
            {
                int k = i % 16;
                int j = k < 8 ? 7 - k : k - 8;
                double x = i < 16 ? 1 : -1;
                double y = (k < 8 ? 1 : -1) * (2 + 3 * j);
                double z = -0.3 * j * j;
                teeth[i] = Meshes.Box(x - 0.5, y - 0.5, z - 0.5, x + 0.5, y + 0.5, z + 0.5);
            }
            teeth[4] = teeth[11] = teeth[20] = teeth[27] = null;
            Vector3D ax, ay, az;
            teeth.GetAxis(out ax, out ay, out az);
            AssertPoint(Vector3D.AxisX, ax);
            AssertPoint(Vector3D.AxisZ, ay);
            AssertPoint(new Vector3D(0, -1, 0), az);

            teeth.Normalize();
            teeth.GetAxis(out ax, out ay, out az);
            AssertPoint(Vector3D.AxisX, ax);
            AssertPoint(Vector3D.AxisY, ay);
            AssertPoint(Vector3D.AxisZ, az);
            AssertPoint(new Point3D(1, -14.7, -23), teeth.GetPosition(0));

            // Turned off every world axis, the arch is turned back the same way.
            foreach (var tooth in teeth)
            {
                tooth?.Rotate(0.7, new Vector3D(1, 2, 3));
            }
            teeth.Normalize();
            teeth.GetAxis(out ax, out ay, out az);
            AssertPoint(Vector3D.AxisX, ax);
            AssertPoint(Vector3D.AxisY, ay);
            AssertPoint(Vector3D.AxisZ, az);
        }

        internal static void AssertPoint(Point3D expected, Point3D actual, double tolerance = 1e-6)
        {
            Assert.NotNull(actual);
            Assert.Equal(expected.X, actual.X, tolerance);
            Assert.Equal(expected.Y, actual.Y, tolerance);
            Assert.Equal(expected.Z, actual.Z, tolerance);
        }
    }
}
