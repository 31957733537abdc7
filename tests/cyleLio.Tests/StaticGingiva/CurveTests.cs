using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using cymeTo.MeshAlgorithm;
using cymeTo.StaticGingiva;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace cyleLio.Tests.StaticGingiva
{
    public class CurveTests
    {
        [Fact]
        public void BsplinePassesThroughItsPointsAfterDroppingBackwardSteps()
        {
            var q = new List<Point3D>
            {
                new Point3D(0, 0, 0), new Point3D(1, 0.8, 0.1), new Point3D(2.5, 1.5, 0.2), new Point3D(4, 1.8, 0),
                new Point3D(3.5, 1.9, 0), // steps back in X: dropped
                new Point3D(6, 1.2, -0.1), new Point3D(7, 0.5, 0),
            };

            BsplineFitting.Bspline(q, 3, out List<double> U, out List<Point3D> P);

            Assert.Equal(6, q.Count);
            Assert.Equal(q.Count, P.Count);
            Assert.Equal(q.Count + 4, U.Count);
            // Chord-length parameters: each point is reached at its share of the polyline length.
            double total = 0, run = 0;
            for (int i = 1; i < q.Count; i++) total += q[i - 1].DistanceTo(q[i]);
            for (int i = 0; i < q.Count; i++)
            {
                if (i > 0) run += q[i - 1].DistanceTo(q[i]);
                Assert.True(BsplineFitting.Cu(run / total, U, P, 3).DistanceTo(q[i]) < 1e-9, $"point {i}");
            }
        }

        [Fact]
        public void JawBoundaryChainsTheToothLinesAndFillsTheGapsBetweenThem()
        {
            var first = new List<NormalPoint> { Np(0, 0), Np(1, 0), Np(2, 0) };
            var second = new List<NormalPoint> { Np(5, 0), Np(4, 0), Np(3, 0) }; // runs backwards

            var jaw = new LingualJawBoundary(new List<List<NormalPoint>> { first, second });

            Assert.Equal(new double[] { 3, 4, 5 }, second.Select(p => p.X));
            List<Point3D> junction = jaw.junctions.Single();
            // Halved until the steps are under 0.1: a gap of 1 gets 15 points 1/16 apart.
            Assert.Equal(Enumerable.Range(1, 15).Select(k => 2 + k / 16.0), junction.Select(p => p.X));
            Assert.Equal(first.Count + junction.Count + second.Count, jaw.originalPoints.Count);
            Assert.Same(second[0], jaw.originalPoints[first.Count + junction.Count]);
        }

        // A curve parameterised on [-1, 0] is sampled along its span and laid on the plate X = 0,
        // instead of stepping by zero for ever.
        [Fact]
        public async Task CurveLaidOnAMeshEndsWhenItsDomainEndsAtZero()
        {
            var curve = new Curve(2, new double[] { -1, -1, -1, 0, 0, 0 },
                new[] { new Point4D(2, 0.5, 1, 1), new Point4D(2, 2, 3, 1), new Point4D(2, 3.5, 1, 1) });
            var plate = new ComputableMesh(Algorithm3D.Meshes.Plate(0, 5, 4));
            MethodInfo project = typeof(GeometryAlgorithm).GetMethod("ProjectCurveToMesh", BindingFlags.NonPublic | BindingFlags.Static);
            var run = Task.Run(() => (Mesh)project.Invoke(null, new object[] { curve, new Vector3D(-1, 0, 0), plate, new Point3D(1, 2, 2), 0.01 }));
            Assert.Same(run, await Task.WhenAny(run, Task.Delay(10000)));
            Assert.NotEmpty(run.Result.Triangles);
            Assert.All(run.Result.Vertices, p => Assert.InRange(p.X, -0.11, 0.11));
        }

        // A closed curve, whose end point is its start point, is laid on the plate X = 0 all the way round.
        [Fact]
        public void ClosedCurveLaidOnAMeshGoesAllTheWayRound()
        {
            var loop = new Curve(2, new[] { new Point3D(2, 2, 0.5), new Point3D(2, 3.5, 0.5), new Point3D(2, 3.5, 3.5),
                new Point3D(2, 0.5, 3.5), new Point3D(2, 0.5, 0.5), new Point3D(2, 2, 0.5) });
            var plate = new ComputableMesh(Algorithm3D.Meshes.Plate(0, 5, 4));
            MethodInfo project = typeof(GeometryAlgorithm).GetMethod("ProjectCurveToMesh", BindingFlags.NonPublic | BindingFlags.Static);
            var tube = (Mesh)project.Invoke(null, new object[] { loop, new Vector3D(-1, 0, 0), plate, new Point3D(1, 2, 2), 0.01 });
            Assert.All(tube.Vertices, p => Assert.InRange(p.X, -0.11, 0.11));
            Assert.Contains(tube.Vertices, p => p.Y > 2.5 && p.Z > 2.5);
            Assert.Contains(tube.Vertices, p => p.Y < 1.5 && p.Z > 2.5);
        }

        // A point whose line runs past the plate gets no point, not the foot on a missed triangle's plane.
        [Fact]
        public void PointProjectedPastAMeshGetsNoPoint()
        {
            var plate = new ComputableMesh(Algorithm3D.Meshes.Plate(0, 5, 4));
            Assert.Equal(new Point3D(0, 1, 3), GeometryAlgorithm.ProjectPointToMeshInter(new Point3D(2, 1, 3), plate, new Point3D(1, 2, 2), new Vector3D(-1, 0, 0)));
            Assert.Null(GeometryAlgorithm.ProjectPointToMeshInter(new Point3D(2, 6, 2), plate, new Point3D(1, 2, 2), new Vector3D(-1, 0, 0)));
        }

        static NormalPoint Np(double x, double y) => new NormalPoint(new Point3D(x, y, 0), new Vector3D(0, 1, 0));

        [Fact]
        public void GetherRepairClosesTheRingOfTwoFacingRuns()
        {
            var run1 = Enumerable.Range(0, 9).Select(i => new Point3D(-2 + 0.5 * i, 1.1, 0)).ToList();
            var run2 = Enumerable.Range(0, 9).Select(i => new Point3D(-2 + 0.5 * i, -1.1, 0)).ToList();
            var center = new Point3D(0, 0, 3);

            Mesh patch = new ToothModel().GenMidGum(run1, run2, center);

            // The patch's open edges are exactly the joined ring: both runs and the points filled
            // in across the two gaps.
            var rim = new HashSet<Point3D>(Algorithm3D.Meshes.OpenBorder(patch.Vertices, patch.Triangles));
            Assert.Equal(9 + 9 + 4 + 4, rim.Count);
            Assert.True(run1.Concat(run2).All(rim.Contains));
            // Inner points sit at the ring's distance from the centre mirrored through the ring's
            // plane, give or take the 5% jitter of one edge length.
            var mirrored = new Point3D(0, 0, -3);
            double min = rim.Min(p => p.DistanceTo(mirrored)), max = rim.Max(p => p.DistanceTo(mirrored));
            Assert.All(patch.Vertices.Where(p => !rim.Contains(p)), p => Assert.InRange(p.DistanceTo(mirrored), min - 0.15, max + 0.15));
        }
    }
}
