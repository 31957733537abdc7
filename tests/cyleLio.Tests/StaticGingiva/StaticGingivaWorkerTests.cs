/*
 * Builds a gum over the synthetic Jaw arch, in the call order a caller must follow. InitTooth sets
 * up the worker's teeth. A ToothModel is then built from them and handed back to the worker. After
 * that, the gum is generated and its boundaries are calculated. Finally one tooth is moved, and
 * the test checks which gum vertices follow it.
 */
using System.Collections.Generic;
using System.Linq;
using cymeTo.StaticGingiva;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Xunit;

namespace cyleLio.Tests.StaticGingiva
{
    public class StaticGingivaWorkerTests
    {
        [Fact]
        public void GingivaIsBuiltOnTheToothRimsAndFollowsAMovedTooth()
        {
            var worker = new StaticGingivaWorker();
            worker.InitTooth(Jaw.Crowns(), Jaw.GumIntersections());
            Assert.Equal(Jaw.Keys, worker.newToothPre.Keys.ToArray());
            Assert.Equal(Jaw.Keys, worker.sideMesh.Keys.ToArray()); // every tooth got its interdental patch

            var toothModel = new ToothModel();
            toothModel.InitialTooth(worker.newToothPre.Values.ToList());
            toothModel.GetSplitBoundary();
            worker.ToothModel = toothModel;
            worker.GingivaGeneration();
            worker.CalculateBoundariesForToothAndGingiva();

            Mesh gum = worker.GetNormalMesh();
            Assert.True(gum.Triangles.Length > 0);
            Assert.Equal(Jaw.Keys.Length, toothModel.bounds.Count);
            for (int k = 0; k < Jaw.Keys.Length; k++)
            {
                // The gum is stitched to the rim of each repaired tooth: most rim points are gum vertices.
                int rim = new cymeTo.MeshAlgorithm.ComputableMesh(worker.RepairedTooth[k]).GetBoundaryPoints().Count;
                // Integer division makes the threshold a whole number: for a rim of 40 points it
                // is 26, so at least 27 rim points must be gum vertices.
                Assert.True(toothModel.bounds[k].Count > rim * 2 / 3, $"tooth {k}: {toothModel.bounds[k].Count} of {rim}");
            }

            int moved = 2;
            // The positions are copied into new points so that this snapshot keeps the values from
            // before the move.
            var before = worker.GetComputableMesh().Vertices.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray();
            worker.GingivaFollowUpdated(moved, new Translation(0, 0, 1));
            var after = worker.GetComputableMesh().Vertices;

            // The moved tooth's rim vertices rise by the full 1 mm, while the rim of tooth 0, far
            // from the move, stays put.
            foreach (int v in toothModel.bounds[moved])
                Assert.Equal(before[v].Z + 1, after[v].Z, 6);
            foreach (int v in toothModel.bounds[0])
                Assert.Equal(before[v].Z, after[v].Z, 6);
            // Some vertex listed in needChangePoints for the moved tooth moves by less than the
            // full 1 mm, but by more than nothing.
            Assert.Contains(toothModel.needChangePoints[moved].Keys, v => after[v].Z > before[v].Z + 1e-6 && after[v].Z < before[v].Z + 1);
            int w = toothModel.bounds[moved][0];
            // MyVertices stores x, y, z in a flat array, so index 3 * w + 2 holds the Z of vertex
            // w.
            Assert.Equal(after[w].Z, worker.GingivaMesh.MyVertices[3 * w + 2], 4); // the drawn buffer follows
        }
    }
}
