using System.Collections.Generic;
using cymeTo.Algorithm3D.Model;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace cyleLio.Tests.Algorithm3D
{
    public class ArchTests
    {
        // The same parabola y = 0.1 x^2 written as each arch model.
        public static IEnumerable<object[]> Parabolas()
        {
            yield return new object[] { new ArchSimulate(0, 0.1) };
            yield return new object[] { new ArchBata(10, -2.5, 1, new Point3D(0, 2.5, 0), Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ) };
            yield return new object[] { new ArchDraw(new List<Point3D> { new Point3D(-5, 2.5, 0), new Point3D(0, -2.5, 0), new Point3D(5, 2.5, 0) }) };
        }

        [Theory]
        [MemberData(nameof(Parabolas))]
        public void Arch_PointAt_ClosestPointTo_Length(Arch arch)
        {
            Assert.True(arch.IsSuccess);
            DentalAlgorithmsTests.AssertPoint(new Point3D(3, 0.9, 0), arch.PointAt(3), 0.01);
            DentalAlgorithmsTests.AssertPoint(new Point3D(1.86935, 0.34945, 0), arch.ClosestPointTo(new Point3D(2, 0, 0)), 1e-2);
            Assert.Equal(11.4779, arch.Length(arch.PointAt(-5), arch.PointAt(5)), 0.02);
            Assert.Equal(arch.Type, arch.Clone().Type);
        }

        // Two points fix y = A x^4 + B x^2 in the arch's own frame.
        [Fact]
        public void ArchSimulate_FitsThroughTwoPoints()
        {
            var arch = new ArchSimulate(new Point3D(11, 1, 0), new Point3D(12, 8, 0), new Point3D(10, 0, 0), Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
            Assert.Equal(1.0 / 3, arch.A, 9);
            Assert.Equal(2.0 / 3, arch.B, 9);
            DentalAlgorithmsTests.AssertPoint(new Point3D(9, 1, 0), arch.PointAt(-1), 1e-9);
            Assert.Equal(3.01889, arch.Length(arch.PointAt(-1), arch.PointAt(1)), 0.005);
        }

        // The arch drawn from the first and last tooth: through p1, with p2's half-width at p2's height.
        [Fact]
        public void BuildArchSimulate_PassesThroughFirstPointWithLastPointsWidth()
        {
            var axis = new cymeTo.MethodAlgorithm.LocalAxis(new Point3D(0, 0, 1), Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
            var arch = (ArchSimulate)UtilArch.BuildArchSimulate(new Point3D(10, 10, 1), new Point3D(-5, 2, 1), axis);
            Assert.Equal(10, arch.CalcY(10), 6);
            Assert.Equal(5, arch.CalcX(2), 6);
            Assert.Equal(0.5 / 1875, arch.A, 6);

            Curve curve = UtilArch.GetArchCurve(arch, 50, 0.1, false);
            Assert.Equal(50, curve.StartPoint.Y, 1);
            Assert.Equal(-curve.StartPoint.X, curve.EndPoint.X, 6);
            Assert.Equal(1, curve.PointAt(0.5).Z, 9);
        }

        // Two points mirrored in x, or one on the axis, cannot fix A and B.
        [Fact]
        public void ArchSimulate_RejectsPointsThatCannotFixTheCurve()
        {
            Assert.False(new ArchSimulate(new Point3D(2, 1, 0), new Point3D(-2, 1, 0)).IsSuccess);
            Assert.False(new ArchSimulate(new Point3D(0, 0, 0), new Point3D(2, 1, 0)).IsSuccess);
        }

        // D is the depth at x = 0: the deepest point's local Y; an extended arch is deeper and wider by the distance.
        [Fact]
        public void ArchBata_DepthIsTheDeepestPoint_AndExtendingMovesTheCurveOut()
        {
            // y = -2.5 (1 - (x/5)^2): p4 is twice the curve point at x = 3.
            var arch = new ArchBata(new Point3D(-5, 0, 0), new Point3D(5, 0, 0), new Point3D(0, -2.5, 0), new Point3D(6, -3.2, 0));
            Assert.Equal(-2.5, arch.CalcY(0), 9);
            Assert.Equal(-1.6, arch.CalcY(3), 6);

            var axis = new cymeTo.MethodAlgorithm.LocalAxis(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
            var wider = (ArchBata)UtilArch.ExtendToothArch(new ArchBata(10, 2.5, 1.5), axis, 1);
            Assert.Equal(12, wider.W, 9);
            Assert.Equal(3.5, wider.CalcY(0), 9);
            Assert.InRange(wider.CalcY(3), 2.3, 2.6);
        }

        // Moving a drawn arch moves its lookups with it.
        [Fact]
        public void ArchDraw_TransformBy_MovesThePointLookups()
        {
            var arch = new ArchDraw(new List<Point3D> { new Point3D(-5, 2.5, 0), new Point3D(0, -2.5, 0), new Point3D(5, 2.5, 0) });
            arch.TransformBy(new Translation(10, 0, 0));
            DentalAlgorithmsTests.AssertPoint(new Point3D(13, 0.9, 0), arch.PointAt(3), 0.01);
            Assert.Equal(0.9, arch.CalcY(3), 2);
        }

        // The reshaped arch keeps the point and has the asked length, for arches opening either way.
        [Fact]
        public void ModifyArch_ReshapesThroughThePointToTheLength()
        {
            foreach (var sign in new[] { 1, -1 })
            {
                var p = new Point3D(5, 2.5 * sign, 0);
                var q = new Point3D(-5, 2.5 * sign, 0);
                Arch arch = UtilArch.ModifyArch(new ArchSimulate(0, 0.1 * sign), p, 12);
                Assert.InRange(arch.ClosestPointTo(p).DistanceTo(p), 0, 0.01);
                Assert.Equal(12, arch.Length(arch.ClosestPointTo(p), arch.ClosestPointTo(q)), 1);
            }
        }

        [Fact]
        public void StandardArch_BuildsSixArchesAndFitsOneToAPlane()
        {
            var drawn = new StandardArch(ArchType.power);
            Assert.IsType<ArchDraw>(drawn.NormalLowerArch);
            var formula = new StandardArch(ArchType.ArchSimulate);
            Assert.IsType<ArchSimulate>(formula.BigUpperArch);
            foreach (var pair in new[] { (drawn.SmallUpperArch, drawn.SmallUpperCurve), (formula.BigLowerArch, formula.BigLowerCurve) })
            {
                Point3D mid = pair.Item2.PointAt(0.5);
                Assert.True(pair.Item1.ClosestPointTo(mid).DistanceTo(mid) < 0.05);
            }

            Point3D before = formula.NormalUpperCurve.StartPoint;
            Point3D other = formula.SmallUpperCurve.StartPoint;
            formula.FitPlane(new Plane(new Point3D(0, 0, 5), Vector3D.AxisX, Vector3D.AxisY), true, ArchSize.medium);
            DentalAlgorithmsTests.AssertPoint(before + new Vector3D(0, 0, 5), formula.NormalUpperCurve.StartPoint);
            DentalAlgorithmsTests.AssertPoint(other, formula.SmallUpperCurve.StartPoint);
        }

        // A tooth is put on the arch and slid along it until its near side touches the midline (local X = 0).
        [Fact]
        public void ToothFitArch_PutsTheToothOnTheArchAgainstTheMidline()
        {
            var arch = new ArchSimulate(0, 0.1);
            var p = new Point3D(3, 2, 0);
            Transformation onArch = UtilArch.ToothFitArch(arch, Vector3D.AxisZ, p, true);
            Point3D q = onArch * p;
            Assert.Equal(0.1 * q.X * q.X, q.Y, 3);

            var tooth = Meshes.Box(2, 1, -1, 4, 3, 1);
            Transformation fit = UtilArch.ToothFitArch(arch, Vector3D.AxisZ, p, tooth, true);
            tooth.TransformBy(fit);
            double minX = double.MaxValue;
            foreach (var v in tooth.Vertices)
                minX = System.Math.Min(minX, v.X);
            Assert.InRange(minX, 0, 0.001);
        }
    }
}
