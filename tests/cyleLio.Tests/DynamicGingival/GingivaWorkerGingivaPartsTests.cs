/*
 * Tests GingivaWorkerGingivaParts on an upper arch built by the Arch helper: GenerateGingiva makes
 * one numbered gum piece per gap between neighbouring teeth, and UpdateGingiva rebuilds only the
 * pieces near a moved tooth. The tests check piece numbers, how closely the gum meets each tooth's
 * rim, the slices shared between neighbouring pieces, and where the arch's end caps go. Several
 * tests call UpdateGingiva twice on one worker, so they also cover what the worker keeps between
 * calls.
 */
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using cymeTo.DynamicGingival.GenerateGingiva;
using cymeTo.DynamicGingival.Model;
using Xunit;

namespace cyleLio.Tests.DynamicGingival
{
    public class GingivaWorkerGingivaPartsTests
    {
        /// <summary>How far the tooth's gum line (its rim ring) lies from the nearest gum vertex, at worst.</summary>
        static double RimGap(Mesh tooth, IEnumerable<GingivaPart> gum)
        {
            var points = gum.SelectMany(g => g.Vertices).ToList();
            return Enumerable.Range(0, Arch.Rim).Max(j => points.Min(p => p.DistanceTo(tooth.Vertices[j])));
        }

        [Fact]
        public void GenerateGingiva_GivesOnePiecePerGapAlongTheGumLine()
        {
            var teeth = Arch.Crowns();
            var parts = new GingivaWorkerGingivaParts(true).GenerateGingiva(true, teeth, Arch.Axes());

            Assert.Equal(new[] { 0, 1, 2, 3 }, parts.Select(p => p.Num));
            Assert.All(parts, p => Assert.True(p.IsUpper));
            Assert.All(parts, p => Assert.NotEmpty(p.Triangles));
            // The inner teeth are met by the gum all round their rim.
            for (int i = 1; i < Arch.Count - 1; i++)
                Assert.InRange(RimGap(teeth[i], parts), 0, 0.6);
        }

        [Fact]
        public void UpdateGingiva_RebuildsThePiecesAroundTheMovedTooth()
        {
            var worker = new GingivaWorkerGingivaParts(true);
            var parts = worker.GenerateGingiva(true, Arch.Crowns(), Arch.Axes());
            // These crowns are built fresh and moved after the gum was generated. The old pieces
            // still follow the unmoved tooth, so the check below confirms there is a real gap to
            // close.
            var teeth = Arch.Crowns();
            var move = new Translation(0, 1, 0.5);
            teeth[2].TransformBy(move);
            Assert.True(RimGap(teeth[2], parts) > 0.6);

            // The tooth at index 2 is moved. The pieces returned as changed are rebuilt, and the
            // returned numbers match the rebuilt pieces' Num values in order.
            List<int> changed = worker.UpdateGingiva(teeth, Arch.Axes(), 2, move, parts.ToArray(), out List<GingivaPart> rebuilt);

            Assert.Equal(new[] { 1, 2, 3 }, changed);
            Assert.Equal(changed, rebuilt.Select(p => p.Num));
            Assert.All(rebuilt, p => Assert.True(p.IsUpper));
            // Piece 0 is not rebuilt, so the gum to measure against is the old piece 0 followed by
            // the rebuilt pieces.
            var gum = new List<GingivaPart> { parts[0] }.Concat(rebuilt).ToList();
            Assert.InRange(RimGap(teeth[2], gum), 0, 0.4);
            Assert.InRange(RimGap(teeth[1], gum), 0, 0.6);
            // The first rebuilt piece starts on the last slice of the untouched piece 0.
            Assert.True(rebuilt[0].Vertices.Count(v => parts[0].Vertices.Contains(v)) >= 20);
        }

        [Fact]
        public void UpdateGingiva_AfterAnUpdateThatAddedSlices_StartsOnTheLastSliceOfTheRebuiltPiece()
        {
            var worker = new GingivaWorkerGingivaParts(true);
            var parts = worker.GenerateGingiva(true, Arch.Crowns(), Arch.Axes());
            var teeth = Arch.Crowns();
            // The first tooth moves on along the arch, so its gap gets more slices.
            var move = new Rotation(-0.1, Vector3D.AxisZ);
            teeth[0].TransformBy(move);

            worker.UpdateGingiva(teeth, Arch.Axes(), 0, move, parts.ToArray(), out List<GingivaPart> first);
            // The original parts array is passed again. The overlap with first[0] can hold only if
            // the worker carries the piece from the first update into this one.
            worker.UpdateGingiva(teeth, Arch.Axes(), 2, move, parts.ToArray(), out List<GingivaPart> second);

            Assert.True(second[0].Vertices.Count(v => first[0].Vertices.Contains(v)) >= 20);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void UpdateGingiva_CapsOnlyTheEndsOfTheArch(int changeIndex)
        {
            var worker = new GingivaWorkerGingivaParts(true);
            var parts = worker.GenerateGingiva(true, Arch.Crowns(), Arch.Axes());
            var teeth = Arch.Crowns();
            var move = new Translation(0, 1, 0.5);
            teeth[changeIndex].TransformBy(move);

            worker.UpdateGingiva(teeth, Arch.Axes(), changeIndex, move, parts.ToArray(), out List<GingivaPart> rebuilt);

            // A strip between two slices has 29 * 2 + 2 = 60 triangles; an end cap adds 28 more.
            Assert.Equal(changeIndex <= 1 ? 28 : 0, rebuilt[0].Triangles.Length % 60);
            // For example, with changeIndex 1 the first rebuilt piece borders the start of the
            // arch, so its triangle count leaves 28 over 60. With changeIndex 2 it does not, so
            // the remainder is 0.
            Assert.Equal(changeIndex >= Arch.Count - 3 ? 28 : 0, rebuilt[rebuilt.Count - 1].Triangles.Length % 60);
        }

        [Fact]
        public void UpdateGingiva_WithTheToothUnmoved_SweepsTheSameSlicesAfterTheCarriedInOne()
        {
            var worker = new GingivaWorkerGingivaParts(true);
            var parts = worker.GenerateGingiva(true, Arch.Crowns(), Arch.Axes());
            // A zero translation leaves the teeth where they were when the gum was generated.
            var still = new Translation(0, 0, 0);

            worker.UpdateGingiva(Arch.Crowns(), Arch.Axes(), 2, still, parts.ToArray(), out List<GingivaPart> rebuilt);

            // Gap 1 starts on the slice carried in from gap 0, so gap 2 is rebuilt as it was first built.
            Assert.All(rebuilt[1].Vertices, v => Assert.Contains(parts[2].Vertices, p => p.DistanceTo(v) < 1e-6));
        }

        [Theory]
        [InlineData(3, new[] { 2, 3 })]
        [InlineData(4, new[] { 3 })]
        public void UpdateGingiva_NamesOnlyExistingGapsNearTheEnd(int changeIndex, int[] gaps)
        {
            var worker = new GingivaWorkerGingivaParts(true);
            var parts = worker.GenerateGingiva(true, Arch.Crowns(), Arch.Axes());
            var teeth = Arch.Crowns();
            var move = new Translation(0, 1, 0.5);
            teeth[changeIndex].TransformBy(move);

            // Moving tooth 3 changes gaps 2 and 3. Moving tooth 4 changes only gap 3, since no gap
            // lies beyond it.
            List<int> changed = worker.UpdateGingiva(teeth, Arch.Axes(), changeIndex, move, parts.ToArray(), out List<GingivaPart> rebuilt);

            Assert.Equal(gaps, changed);
            Assert.Equal(changed, rebuilt.Select(p => p.Num));
        }
    }
}
