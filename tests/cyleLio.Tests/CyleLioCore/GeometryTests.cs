/*
 * Checks how teeth are moved and measured. A treatment step moves each tooth by the info in its
 * slot: the first 16 infos serve the upper arch and the rest the lower, so index 17 moves lower
 * tooth "18". Other tests cover Tooth.TransformBy on vectors and on a centroid that is worked out
 * lazily, the cloning of a gingiva base plane, and ToothManager's sliding of a tooth along an arch
 * by its neighbouring gaps. The IPR tests pair neighbouring teeth within one jaw and measure the
 * gap between two cubes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cyleLio.Core.Model;
using cyleLio.Core.Utilities;
using cymeTo.MethodAlgorithm;
using Xunit;
using Tooth = cyleLio.Core.Model.Tooth;

namespace cyleLio.Tests.CyleLioCore
{
    public class GeometryTests : CoreTestBase
    {
        [Fact]
        public void Step_MovesTeethOfBothArchesByTheirSlotInfo()
        {
            var step = StepWith32Infos();
            step.TreatInfos[1].Translation = new Vector3D(1, 0, 0);    // upper slot 1: tooth "02"
            step.TreatInfos[17].Translation = new Vector3D(0, 0, -2);  // lower slot 1: tooth "18"
            step.TreatInfos[0].Rotation = new Vector3D(0, 0, 0.3);     // turns tooth "01" about its own position

            var dent = SmallDenture();
            // A translation of (1,0,0) moves (2,0,0) to (3,0,0).
            Assert.Equal(new Point3D(3, 0, 0), step.GetTransformationForTooth(dent, "02") * new Point3D(2, 0, 0));
            Assert.Equal(new Point3D(2, 0, -5), step.GetTransformationForTooth(dent, "18") * new Point3D(2, 0, -3));
            // A rotation about the tooth's own position leaves that position fixed, so the centre
            // comes back within 1e-9.
            Point3D center = step.GetTransformationForTooth(dent, "01") * new Point3D(0.5, 0.5, 0.5);
            Assert.True(center.DistanceTo(new Point3D(0.5, 0.5, 0.5)) < 1e-9);
            // The lower arch's first slot is empty in SmallDenture, so there is no tooth "17" to
            // move and the call throws.
            Assert.ThrowsAny<Exception>(() => step.GetTransformationForTooth(dent, "17"));

            // Tooth 02 goes from x 2.5 to 3.5. Tooth 18 goes from z -2.5 to -4.5. Tooth 01 only
            // turns about its centre, so its position stays.
            Dent moved = step.GetStepDenture(dent);

            Assert.Equal(new Point3D(3.5, 0.5, 0.5), moved.UpperMandible.Teeth[1].Position);
            Assert.Equal(new Point3D(2.5, 0.5, -4.5), moved.LowerMandible.Teeth[1].Position);
            Assert.True(moved.UpperMandible.Teeth[0].Position.DistanceTo(new Point3D(0.5, 0.5, 0.5)) < 1e-9);
        }

        [Fact]
        public void Tooth_TransformBy_TurnsEachFacialVectorOnce()
        {
            var tooth = CubeTooth("03", 0);
            tooth.FacialAxisVector = new Vector3D(1, 0, 0);
            tooth.FacialNormalVector = new Vector3D(0, 1, 0);

            // A quarter turn about Z takes (1,0,0) to (0,1,0) and (0,1,0) to (-1,0,0). Turning
            // either vector twice would give (-1,0,0) and (0,-1,0) instead.
            tooth.TransformBy(new Rotation(Math.PI / 2, Vector3D.AxisZ));

            Assert.True(tooth.FacialAxisVector.DistanceTo(new Vector3D(0, 1, 0)) < 1e-9);
            Assert.True(tooth.FacialNormalVector.DistanceTo(new Vector3D(-1, 0, 0)) < 1e-9);
        }

        [Fact]
        public void Tooth_TransformBy_MovesACentreNotYetWorkedOutOnlyOnce()
        {
            var box = Algorithm3D.Meshes.Box(0, 0, 0, 1, 1, 1);
            // No position or centroid is set, so both must be worked out from the box's vertices.
            var tooth = new Tooth { Num = "03", Vertices = box.Vertices, Triangles = box.Triangles };

            tooth.TransformBy(new Translation(1, 0, 0));

            // The unit box's centre (0.5,0.5,0.5) moved by 1 in x gives 1.5. A centre moved both
            // before and after being worked out would land at 2.5.
            Assert.True(tooth.Centroid.DistanceTo(new Point3D(1.5, 0.5, 0.5)) < 1e-9);
            Assert.True(tooth.Position.DistanceTo(new Point3D(1.5, 0.5, 0.5)) < 1e-9);
        }

        [Fact]
        public void Gingiva_Clone_MovesOnlyItsOwnBasePlane()
        {
            var gingiva = new Gingiva { BasePlane = new Plane(new Point3D(0, 0, 1), Vector3D.AxisZ) };
            // The copy must hold its own BasePlane, or moving it would also move the original.
            var copy = (Gingiva)gingiva.Clone();

            copy.TransformBy(new Translation(1, 0, 0));

            Assert.Equal(new Point3D(0, 0, 1), gingiva.BasePlane.Origin);
            Assert.Equal(new Point3D(1, 0, 1), copy.BasePlane.Origin);
        }

        [Fact]
        public void ToothManager_MovesAlongTheArchByTheGapRules()
        {
            // A straight degree-1 curve along x, so the distance along the arch equals x.
            var arch = new Curve(1, new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 0) });
            // The cube spans x 4.5 to 5.5, so the point (5,0,0) follows the tooth's motion along
            // the arch.
            var mesh = CubeTooth("03", 4.5, -0.5, -0.5);
            var tooth = new cymeTo.MethodAlgorithm.Tooth("03", mesh, mesh.Position, mesh.BuccalVector, mesh.DistalVector, mesh.ExtrusionVector, "Normal");
            var manager = ToothManager.Instance;

            // From x 4, a move of 3 reaches 7. Moves of 30 and -30 stop at the curve's ends, 10
            // and 0.
            Assert.Equal(7, manager.MoveOnCurve(arch, 3, new Point3D(4, 0, 0)).X, 6);
            Assert.Equal(10, manager.MoveOnCurve(arch, 30, new Point3D(4, 0, 0)).X, 6);
            Assert.Equal(0, manager.MoveOnCurve(arch, -30, new Point3D(4, 0, 0)).X, 6);

            // Left gap widened 0.4 -> 0.7 with 0.45 on the right: the tooth gives up the right side's shortfall, 0.05.
            Assert.Equal(-0.05, (manager.NeighbourToothMove(tooth, null, 0.4, 0.45, 0.7, 0.45, arch) * new Point3D(5, 0, 0)).X - 5, 6);
            // Right gap already 0.5: nothing moves.
            Assert.Equal(5, (manager.NeighbourToothMove(tooth, null, 0.4, 0.5, 0.7, 0.5, arch) * new Point3D(5, 0, 0)).X, 6);
            // Left gap narrowed 0.2 -> 0.1 with 0.3 on the right: moves by the left share, 0.4 * 0.1.
            Assert.Equal(0.04, (manager.NeighbourToothMove(tooth, null, 0.2, 0.3, 0.1, 0.3, arch) * new Point3D(5, 0, 0)).X - 5, 6);
        }

        [Fact]
        public void ToothManager_SplitsWideningsAndFullNarrowingsWithoutJumps()
        {
            var arch = new Curve(1, new[] { new Point3D(0, 0, 0), new Point3D(10, 0, 0) });
            var mesh = CubeTooth("03", 4.5, -0.5, -0.5);
            var tooth = new cymeTo.MethodAlgorithm.Tooth("03", mesh, mesh.Position, mesh.BuccalVector, mesh.DistalVector, mesh.ExtrusionVector, "Normal");
            var manager = ToothManager.Instance;

            // Left gap widened 0.1 -> 0.3 with 0.3 on the right: the right side's shortfall 0.2 of 0.6, times 0.2.
            Assert.Equal(-0.2 / 0.6 * 0.2, (manager.NeighbourToothMove(tooth, null, 0.1, 0.3, 0.3, 0.3, arch) * new Point3D(5, 0, 0)).X - 5, 6);
            // Left gap narrowed by 0.5 with 0.28 on the right: 0.3 closes both gaps (0.02 for the tooth), half the other 0.2 follows.
            Assert.Equal(0.12, (manager.NeighbourToothMove(tooth, null, 0.02, 0.28, -0.48, 0.28, arch) * new Point3D(5, 0, 0)).X - 5, 6);
        }

        [Fact]
        public void IPRSites_LeaveOutSockets()
        {
            // The list mixes teeth and sockets wrapped as Vacuoles, including a socket for "05"
            // next to the real "05". Only the real teeth 03 and 05 form a site.
            var teeth = new List<ToothBase> { CubeTooth("03", 0), new Vacuoles(CubeTooth("04", 2)), CubeTooth("05", 4), new Vacuoles(CubeTooth("05", 4)), new Vacuoles(CubeTooth("06", 6)) };

            var sites = IPRSpaceManager.Instance.GenerationIprSiteInfos(teeth);

            Assert.Equal(new[] { "03-05" }, sites.Select(s => s.ToothOne.Num + "-" + s.ToothTwo.Num));
        }

        [Fact]
        public void IPRSites_PairNeighboursWithinEachJaw()
        {
            // 06 pairs with 16 although numbers are skipped between them. 16 and 17 get no site,
            // because they belong to different jaws.
            var teeth = new List<ToothBase> { CubeTooth("03", 0), CubeTooth("04", 2), CubeTooth("06", 4), CubeTooth("16", 6), CubeTooth("17", 8) };

            var sites = IPRSpaceManager.Instance.GenerationIprSiteInfos(teeth);

            Assert.Equal(new[] { "03-04", "04-06", "06-16" }, sites.Select(s => s.ToothOne.Num + "-" + s.ToothTwo.Num));
        }

        [Fact]
        public void IPRSpace_OfTwoTeethWithAGap_IsTheGap()
        {
            // The space calculation reads its planes from the shared IODataBuffer singleton, so
            // two XY planes are set first. They stay on the singleton after this test.
            IODataBuffer.Instance.PlaneList = new List<Plane> { Plane.XY, Plane.XY };
            var manager = IPRSpaceManager.Instance;

            // Cubes at x 0..1 and 1.5..2.5: 0.5 mm of space; at 0..1 and 0.8..1.8: 0.2 mm overlap.
            Assert.Equal(0.5, manager.GetSingleIPRSpaceValue("03", "04", CubeTooth("03", 0), CubeTooth("04", 1.5)), 6);
            // The second cube starts at 0.8, inside the first, which ends at 1. An overlap comes
            // back as a negative space.
            Assert.Equal(-0.2, manager.GetSingleIPRSpaceValue("03", "04", CubeTooth("03", 0), CubeTooth("04", 0.8)), 6);
        }

        [Fact]
        public void Diastema_RejectsMissingTeethAndDirection()
        {
            var manager = IPRSpaceManager.Instance;
            var mesh = CubeTooth("03", 0);
            var tooth = new cymeTo.MethodAlgorithm.Tooth("03", mesh, mesh.Position, mesh.BuccalVector, mesh.DistalVector, mesh.ExtrusionVector, "Normal");

            // A missing tooth and a zero direction both raise ArgumentException.
            Assert.Throws<ArgumentException>(() => manager.GetDiastema(null, tooth, Vector3D.AxisX));
            Assert.Throws<ArgumentException>(() => manager.GetDiastema(tooth, tooth, new Vector3D(0, 0, 0)));
        }
    }
}
