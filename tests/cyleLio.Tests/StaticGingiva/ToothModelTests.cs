/*
 * Tests that ToothModel splits each crown's gingival rim into a cheek-side front run and a
 * tongue-side back run, joins them with contact-face bounds, expands and bridges the runs, and
 * refuses to split a tooth whose neighbours lie on one side. SplitArch builds the shared starting
 * state with InitialTooth on the crowns from Jaw.Crowns() followed by GetSplitBoundary, and the
 * expansion test calls ExpandBoundary only after that. FromArchCenter gives a point's distance
 * from the Z axis, so comparing it with Jaw.ArchRadius tells the outer side from the inner side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cymeTo.Core.ExtException;
using cymeTo.StaticGingiva;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace cyleLio.Tests.StaticGingiva
{
    public class ToothModelTests
    {
        static ToothModel SplitArch()
        {
            var model = new ToothModel();
            model.InitialTooth(Jaw.Crowns().Values.ToList());
            model.GetSplitBoundary();
            return model;
        }

        /// <summary>
        /// Only X and Y count, so height is ignored; for example, the point (3, 4, 9) gives 5.
        /// </summary>
        static double FromArchCenter(NormalPoint p) => Math.Sqrt(p.X * p.X + p.Y * p.Y);

        [Fact]
        public void RimsSplitIntoCheekAndTongueChainsJoinedByTheContactFaces()
        {
            ToothModel model = SplitArch();

            Assert.True(model.isZAxisPositive);
            int n = Jaw.Keys.Length;
            Assert.Equal(n, model.FrontGingivalBound.Count);
            Assert.Equal(n, model.BackGingivalBound.Count);
            // The first and last teeth have a neighbour on one side only, so the radius and face
            // checks cover the teeth in between.
            for (int i = 1; i < n - 1; i++)
            {
                // Between two neighbours a rim keeps only its cheek run (front) and tongue run (back).
                Assert.All(model.FrontGingivalBound[i], p => Assert.True(FromArchCenter(p) > Jaw.ArchRadius));
                Assert.All(model.BackGingivalBound[i], p => Assert.True(FromArchCenter(p) < Jaw.ArchRadius));
                // The face towards the tooth before runs from the front chain to the back chain.
                List<NormalPoint> right = model.RightSideFaceBound[i];
                // Assert.Same checks identity, so the face bound must hold the very NormalPoint
                // objects that start each chain.
                Assert.Same(model.FrontGingivalBound[i][0], right[0]);
                Assert.Same(model.BackGingivalBound[i][0], right[right.Count - 1]);
            }
            // Every tooth, the two ends included, must have its front run farther out on average
            // than its back run.
            for (int i = 0; i < n; i++)
            {
                Assert.True(model.FrontGingivalBound[i].Average(FromArchCenter) > model.BackGingivalBound[i].Average(FromArchCenter));
            }
            // Each front run starts at the end nearer the tooth before it.
            for (int i = 1; i < n; i++)
            {
                // Measuring from the previous tooth's last front point checks that all front runs
                // follow one direction along the arch.
                NormalPoint end = model.FrontGingivalBound[i - 1].Last();
                Assert.True(model.FrontGingivalBound[i][0].DistanceTo(end) < model.FrontGingivalBound[i].Last().DistanceTo(end));
            }
        }

        [Fact]
        public void ExpandedRimsStayBesideTheRimAndAreBridgedByStrips()
        {
            ToothModel model = SplitArch();

            model.ExpandBoundary();

            // Eight bridge meshes are expected for each tooth.
            Assert.Equal(Jaw.Keys.Length * 8, model.BridgeMesh.Count);
            for (int i = 0; i < Jaw.Keys.Length; i++)
            {
                List<NormalPoint> front = model.FrontGingivalBound[i], expanded = model.ExFrontGingivaBound[i];
                Assert.Equal(front.Count, expanded.Count);
                for (int k = 0; k < front.Count; k++)
                {
                    // Expanded points pair with rim points by index, and each must stay within
                    // 0.3; the message names the tooth, the point and the distance.
                    Assert.True(front[k].DistanceTo(expanded[k]) < 0.3, $"tooth {i} point {k}: {front[k].DistanceTo(expanded[k])}");
                }
            }
        }

        [Fact]
        public void AToothTouchedOnOneSideOnlyCannotBeSplit()
        {
            // The middle tooth of the list has both neighbours on the same side.
            var t = new Vector3D(1, 0, 0);
            var model = new ToothModel();
            // The outer crowns sit at x = -7.4 with y = 3 and y = -5, so both lie on the
            // negative-x side of the crown at the origin.
            model.InitialTooth(new List<Mesh> { Jaw.Crown(new Point3D(-7.4, 3, 0), t), Jaw.Crown(new Point3D(0, 0, 0), t), Jaw.Crown(new Point3D(-7.4, -5, 0), t) });

            var e = Assert.Throws<KnownException>(() => model.GetSplitBoundary());
            Assert.Equal(KnownExceptionType.GingivalBoundry, e.ExceptionType);
        }
    }
}
