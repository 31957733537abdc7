/*
 * Checks GingivaInfor, which collects gum boundary records and a bottom plane from an arch of
 * teeth. Arch.Teeth supplies five crowns whose first Arch.Rim vertices form each crown's rim. The
 * tests check that the boundary is one closed loop touching both sides of every rim. They also
 * check that the bottom plane keeps the gingiva depth from front teeth that have no bound points,
 * that null teeth are skipped, and how CreateCurvePoints spaces and bows points between two ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using cymeTo.DynamicGingiva.CloseTeeth;
using Xunit;

namespace cyleLio.Tests.DynamicGingiva
{
    public class GingivaInforTests
    {
        [Fact]
        public void GetGingivaBounds_GoesOnceRoundTheArchAlongBothSidesOfEveryTooth()
        {
            var teeth = Arch.Teeth();
            // As cyleLio's DentureViewerViewModel computes the teeth's bound points.
            var infor = new GingivaInfor(teeth, 2.0, 0.4, 0, 3.0, 3.0, false, 0, null, 0);

            var loop = infor.GetGingivaBounds();

            // Both overloads must return loops of the same length.
            Assert.Equal(infor.GetGingivaBounds(false).Count, loop.Count);
            for (int i = 0; i < loop.Count; i++)
                Assert.InRange(loop[i].DistanceTo(loop[(i + 1) % loop.Count]), 0, 1.0);
            foreach (var tooth in teeth)
            {
                // The loop points that coincide, within 1e-6, with this tooth's rim vertices.
                var onRim = loop.Where(p => tooth.Vertices.Take(Arch.Rim).Any(r => r.DistanceTo(p) < 1e-6)).ToList();
                // Rim points on the tongue side (arc radius below 20) and on the cheek side.
                Assert.Contains(onRim, p => Math.Sqrt(p.X * p.X + p.Y * p.Y) < 18);
                Assert.Contains(onRim, p => Math.Sqrt(p.X * p.X + p.Y * p.Y) > 22);
            }
        }

        [Fact]
        public void FrontPairWithoutBoundPoints_BottomPlaneStaysTheGingivaDepthFromTheirRims()
        {
            var teeth = Arch.Teeth();
            // The last two crowns as the front pair 08/09 (cut edge at the apex), without bound points
            // as cyleLio opens a case that has no gingiva file.
            foreach (int i in new[] { 3, 4 })
            {
                // Indexes 3 and 4 give the numbers "08" and "09".
                teeth[i].Num = (5 + i).ToString("00");
                teeth[i].CutEdgeCenterPoint = teeth[i].Vertices.Last();
            }

            var infor = new GingivaInfor(teeth, 2.0, 0.4, 0, 3.0, 3.0, false, 0, null, 0);

            foreach (var tooth in teeth.Skip(3))
                Assert.All(tooth.Vertices.Take(Arch.Rim), p => Assert.InRange(p.DistanceTo(infor.BottomPlane), 2.0 - 1e-6, 10));

            // A null tooth is a gap: the base plane is the one the other teeth give.
            teeth.Insert(1, null);
            var withGap = new GingivaInfor(teeth, 2.0, 0.4, 0, 3.0, 3.0, false, 0, null, 0);

            // Five records for six entries, because the null gap gets no record.
            Assert.Equal(5, withGap.BoundInfors.Count);
            Assert.InRange(withGap.BottomPlane.Origin.DistanceTo(infor.BottomPlane.Origin), 0, 1e-9);
            Assert.InRange(Vector3D.AngleBetween(withGap.BottomPlane.AxisZ, infor.BottomPlane.AxisZ), 0, 1e-9);
        }

        [Fact]
        public void SpecialTeethWithAPonticInTheArch_BuildsEveryToothRecord()
        {
            var teeth = Arch.Teeth();
            // A pontic numbered "P" stands in the middle of the arch, with index 4 given as a
            // special tooth with the value 0.5.
            teeth[2].Num = "P";

            var infor = new GingivaInfor(teeth, 2.0, 0.4, 0, 3.0, 3.0, false, 0, new List<int> { 4 }, 0.5);

            Assert.Equal(5, infor.BoundInfors.Count);
        }

        [Fact]
        public void CreateCurvePoints_BowsOutAlongTheGivenVectorOrRunsStraight()
        {
            Point3D a = new Point3D(0, 0, 0), b = new Point3D(4, 0, 0);

            // Five points from a to b. With 2 as the last argument, the middle point lies 1 off
            // the chord along (0,1,0).
            var bowed = GingivaInfor.CreateCurvePoints(a, b, 5, new Vector3D(0, 1, 0), 2);
            var straight = GingivaInfor.CreateCurvePoints(a, b, 5, null, 0);

            Assert.Equal(5, bowed.Count);
            Assert.Equal(a, bowed[0]);
            Assert.Equal(b, bowed[4]);
            Assert.InRange(bowed[2].DistanceTo(new Point3D(2, 1, 0)), 0, 1e-9);
            // Without a vector, the points are evenly spaced at x 0, 1, 2, 3 and 4.
            Assert.Equal(new[] { a, new Point3D(1, 0, 0), new Point3D(2, 0, 0), new Point3D(3, 0, 0), b }, straight);
            // With only two points requested, just the ends are returned and nothing bows.
            Assert.Equal(new[] { a, b }, GingivaInfor.CreateCurvePoints(a, b, 2, new Vector3D(0, 1, 0), 2));
        }
    }
}
