/*
 * Checks the geometry helpers directly: power-curve arc fitting, LocalAxis and Axis frame
 * conversions, string round trips and intersections in the Util classes, mesh slicing, and hole
 * patching. The class inherits CoreTestBase, which sets the invariant culture and restores the
 * thread culture on dispose. That keeps the test that switches to de-DE from leaking its culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using cyleLio.Tests.CyleLioCore;
using cymeTo.MethodAlgorithm;
using Xunit;

namespace cyleLio.Tests.MethodAlgorithm
{
    /// <summary>The geometry the measurement jobs rest on.</summary>
    public class GeometryTests : CoreTestBase
    {
        // y = D(1-(2x/W)^2)^E through (±5, 0), (±0.5, 4) and shoulders (±2.5, 3): W 10, D 4, E 1.
        [Fact]
        public void ArcFitting_RecoversWidthDepthAndExponent()
        {
            var arc = new Arc(new Point3D(), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), new Vector3D(0, 0, 1));
            Point3D[] p = { new Point3D(-5, 0, 0), new Point3D(-2.5, 3, 0), new Point3D(-0.5, 4, 0), new Point3D(0.5, 4, 0), new Point3D(2.5, 3, 0), new Point3D(5, 0, 0) };
            // The index arguments pick points out of p; all six points lie on the curve, so the
            // fit is exact.
            arc.Fitting(p, 0, 5, 2, 3, 1, 4, out double w, out double d, out double e);
            Assert.Equal(10, w, 9);
            Assert.Equal(4, d, 9);
            Assert.Equal(1, e, 9);
            // CalcY(2.5) = 4 * (1 - (2 * 2.5 / 10)^2) = 4 * 0.75 = 3.
            Assert.Equal(3, arc.CalcY(2.5), 9);
            Assert.Equal(2.5, arc.CalcX(-3), 9);
            Assert.Equal(0, arc.CalcX(5));
        }

        [Fact]
        public void LocalAxis_ConvertsBothWaysAndAlignsFrames()
        {
            // A frame at (1, 2, 3) whose x runs along world y and whose y runs along world -x.
            var axis = new LocalAxis(new Point3D(1, 2, 3), new Vector3D(0, 1, 0), new Vector3D(-1, 0, 0), new Vector3D(0, 0, 1));
            // (1, 5, 3) minus the origin is (0, 3, 0); its dot product with x is 3 and with y is
            // 0, giving local (3, 0, 0).
            Point3D local = axis.GlobalToLocal(new Point3D(1, 5, 3));
            Assert.Equal(0, local.DistanceTo(new Point3D(3, 0, 0)), 9);
            Assert.Equal(0, axis.LocalToGlobal(local).DistanceTo(new Point3D(1, 5, 3)), 9);

            var target = new LocalAxis(new Point3D(5, 0, 0), new Vector3D(0, 0, 1), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0));
            Transformation t = LocalAxis.AxisTransformation(axis, target);
            // The source frame's point (3, 0, 0) lands on the target frame's (3, 0, 0).
            Point3D moved = t * axis.LocalToGlobal(new Point3D(3, 0, 0));
            Assert.Equal(0, moved.DistanceTo(target.LocalToGlobal(new Point3D(3, 0, 0))), 9);

            var a = new Axis(new Point3D(1, 2, 3), new Vector3D(0, 1, 0), new Vector3D(-1, 0, 0), new Vector3D(0, 0, 1));
            var b = new Axis(new Point3D(5, 0, 0), new Vector3D(0, 0, 1), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0));
            // (1, 5, 3) is (3, 0, 0) in frame a. In frame b that is the origin (5, 0, 0) plus 3
            // along b's x axis (0, 0, 1), which gives (5, 0, 3).
            Point3D q = Axis.AxisTransformation(a, b) * new Point3D(1, 5, 3);
            Assert.Equal(0, q.DistanceTo(new Point3D(5, 0, 3)), 9);
        }

        // A frame turned a quarter turn about its own z axis converts with its turned axes.
        [Fact]
        public void LocalAxis_ConvertsWithTheMovedFrameAfterTransformBy()
        {
            var axis = new LocalAxis(new Point3D(1, 2, 3), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), new Vector3D(0, 0, 1));
            // A quarter turn about world z through the frame's origin turns x to (0, 1, 0), the
            // frame the previous test starts with.
            axis.TransformBy(new Rotation(Math.PI / 2, Vector3D.AxisZ, new Point3D(1, 2, 3)));
            // So (1, 5, 3) again reads as local (3, 0, 0); this fails if the frame keeps its old
            // axes.
            Assert.Equal(0, axis.GlobalToLocal(new Point3D(1, 5, 3)).DistanceTo(new Point3D(3, 0, 0)), 9);
            Assert.Equal(0, axis.LocalToGlobal(new Point3D(3, 0, 0)).DistanceTo(new Point3D(1, 5, 3)), 9);
        }

        // Written and read back on a machine whose decimal separator is a comma.
        [Fact]
        public void Util_PlaneRoundTripsUnderACommaDecimalCulture()
        {
            // CoreTestBase puts the thread culture back when xUnit disposes the test class.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            // One third has no short decimal form, so the exact check below needs every digit
            // printed.
            var plane = new Plane(new Point3D(1.0 / 3, -2.5, 0.25), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0));
            Plane back = UtilPlane.Parse(UtilPlane.ToString(plane));
            Assert.Equal(plane.Origin.X, back.Origin.X);
            Assert.Equal(0, back.Origin.DistanceTo(plane.Origin), 12);
            // A negative vector component also comes back unchanged.
            Assert.Equal(-4.5, UtilVector3D.Parse(UtilVector3D.ToString(new Vector3D(0.5, -4.5, 1))).Y);
        }

        [Fact]
        public void Util_ParsesWhatItPrintsAndIntersects()
        {
            var plane = new Plane(new Point3D(1.5, -2, 0.25), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0));
            Plane back = UtilPlane.Parse(UtilPlane.ToString(plane));
            Assert.Equal(0, back.Origin.DistanceTo(plane.Origin), 12);
            Assert.Equal(1, Vector3D.Dot(back.AxisZ, plane.AxisZ), 12);
            // Malformed strings parse to null instead of throwing; the point string has only two
            // coordinates.
            Assert.Null(UtilPlane.Parse("1,2,3;0,0,1"));
            Assert.Null(UtilPoint3D.Parse("1,2"));
            Assert.Equal(-4.5, UtilVector3D.Parse(UtilVector3D.ToString(new Vector3D(0, -4.5, 1))).Y);
            // The segment from (1, 1, -1) to (3, 1, 3) meets z = 0 a quarter of the way along, at
            // x = 1 + 0.25 * 2 = 1.5.
            Point3D hit = UtilPlane.Intersection(Plane.XY, new Segment3D(new Point3D(1, 1, -1), new Point3D(3, 1, 3)));
            Assert.Equal(0, hit.DistanceTo(new Point3D(1.5, 1, 0)), 9);
            // Opposite vectors count as parallel.
            Assert.True(UtilVector3D.IsParallel(new Vector3D(0, 0, 1), new Vector3D(0, 0, -1)));
            Assert.True(UtilVector3D.IsVertical(new Vector3D(3, 0, 0), new Vector3D(0, 2, 0)));
            // IsVertical tests perpendicularity: (3, 0, 1)·(0, 2, 1) = 1, which is not zero.
            Assert.False(UtilVector3D.IsVertical(new Vector3D(3, 0, 1), new Vector3D(0, 2, 1)));
        }

        // Open 5x5 plate in x = 0; a plane y = 1.5 cuts it along a line.
        [Fact]
        public void SlicePoints_LieOnTheCuttingPlane()
        {
            var cmesh = new ComputableMesh(Algorithm3D.Meshes.Plate(0, 5, 4));
            // The axes (0, 0, 1) and (1, 0, 0) give the normal (0, 1, 0), so the plane is y = 1.5.
            var plane = new Plane(new Point3D(0, 1.5, 0), new Vector3D(0, 0, 1), new Vector3D(1, 0, 0));
            List<Point3D> cut = ComputableMesh.CalcSlicePoints(cmesh, plane);
            // The walk starts at the border vertex nearest the plane; every later point is a crossing.
            Assert.Equal(0.5, Math.Abs(cut[0].DistanceTo(plane)), 9);
            Assert.True(cut.Count >= 4);
            Assert.All(cut.Skip(1), p => Assert.Equal(0, p.DistanceTo(plane), 9));
        }

        // A hole bounded by an 8-point ring is closed by a patch whose open border is that ring.
        [Fact]
        public void GetherRepair_ClosesTheHoleUpToItsBorder()
        {
            var ring = new List<Point3D>();
            for (int i = 0; i < 8; i++)
                ring.Add(new Point3D(3 * Math.Cos(i * Math.PI / 4), 3 * Math.Sin(i * Math.PI / 4), 0));
            // The apex sits 5 below the ring's centre.
            ComputableMesh patch = ComputableMesh.GetherRepair(ring, new Point3D(0, 0, -5));
            // UnsortedBound holds the indices of the patch's open-border vertices.
            var border = patch.UnsortedBound.Select(i => patch.Vertices[i]).ToList();
            Assert.Equal(8, border.Count);
            Assert.All(ring, p => Assert.Contains(border, q => q.DistanceTo(p) < 1e-9));
            // Two points cannot bound a hole, so the call gives null.
            Assert.Null(ComputableMesh.GetherRepair(ring.Take(2).ToList(), new Point3D()));
        }
    }
}
