/*
 * Checks two calls that close and smooth a gum patch. Triangulation.GetherRepair must still give a
 * valid patch when its rim run repeats a point, and ComputableMesh.SmoothBoundary must keep vertex
 * colours while it moves the rim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.DynamicGingiva;
using Xunit;

namespace cyleLio.Tests.DynamicGingiva
{
    public class RepairPatchTests
    {
        /// <summary>
        /// Eight points on a unit circle, 0.3 rad apart, so the run is an open arc.
        /// </summary>
        static List<Point3D> Arc() =>
            Enumerable.Range(0, 8).Select(i => new Point3D(Math.Cos(i * 0.3), Math.Sin(i * 0.3), 0)).ToList();

        [Fact]
        public void GetherRepair_BuildsThePatchWhenTheRunRepeatsAPoint()
        {
            var closed = Arc();
            closed.Add(new Point3D(closed[0].X, closed[0].Y, closed[0].Z)); // run closed on its first point
            var doubled = Arc();
            doubled.Insert(3, new Point3D(doubled[3].X, doubled[3].Y, doubled[3].Z)); // one rim point twice

            foreach (var run in new[] { closed, doubled })
            {
                // The copy is taken before the call, so the checks use the points as they were
                // passed in, whatever the call does to the list.
                var rim = run.ToList();
                ComputableMesh patch = Triangulation.GetherRepair(run, new Point3D(0, 0, 3));

                Assert.DoesNotContain(null, patch.Vertices);
                // Every rim point must come back as a patch vertex, and every triangle index must
                // fall inside the vertex array.
                Assert.All(rim, p => Assert.Contains(p, patch.Vertices));
                Assert.All(patch.Triangles, t => Assert.True(t.V1 < patch.Vertices.Length && t.V2 < patch.Vertices.Length && t.V3 < patch.Vertices.Length));
            }
        }

        [Fact]
        public void SmoothBoundary_KeepsTheRimVerticesColoured()
        {
            // A flat fan: centre 0 and a rim of 8 points.
            var pts = new List<Point3D> { new Point3D(0, 0, 0) };
            for (int i = 0; i < 8; i++) pts.Add(new Point3D(Math.Cos(i * Math.PI / 4), Math.Sin(i * Math.PI / 4), 0));
            // Fan triangles (0, i, i+1); (i + 1) % 8 joins the last rim point back to point 1.
            var tris = Enumerable.Range(0, 8).Select(i => new IndexTriangle(0, 1 + i, 1 + (i + 1) % 8)).ToArray();
            var cmesh = new ComputableMesh(new Mesh(pts.ToArray(), tris));
            ComputableMesh.ColorNode(cmesh.Vertices[1], 10, 20, 30);

            Dictionary<Point3D, Point3D> moved;
            ComputableMesh smoothed = ComputableMesh.SmoothBoundary(cmesh, new Dictionary<Point3D, int>(), out moved);

            // The colour set on vertex 1 survives smoothing: its green channel is still 20.
            Assert.Equal(20, Assert.IsType<PointRGB>(smoothed.Vertices[1]).G);
            // As TeethModel colours the cut tooth and the gum afterwards.
            Assert.All(smoothed.Vertices, p => ComputableMesh.ColorNode(p, System.Drawing.Color.Pink));
            // The points in the moved map are coloured points as well.
            Assert.All(moved.Values, p => Assert.IsType<PointRGB>(p));
            // Vertex 1 must have moved, so the colour check is not passing just because nothing
            // was touched.
            Assert.True(smoothed.Vertices[1].DistanceTo(pts[1]) > 1e-6); // the rim did move
        }
    }
}
