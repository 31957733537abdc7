using System.Linq;
using cymeTo.Core.ExtException;
using cymeTo.StaticGingiva;
using devDept.Eyeshot.Entities;
using Xunit;

namespace cyleLio.Tests.StaticGingiva
{
    public class GingivalHelperTests
    {
        [Fact]
        public void AssignTeethOrdersTheOpenRimIntoOneLoop()
        {
            var helper = new GingivalHelper();

            helper.AssignTeeth(Jaw.Crown(0), "05");

            var loop = helper.boundaries.Single();
            Assert.Equal(Jaw.RimCount, loop.Count);
            // Every rim vertex once, each next to the one before it (and the last next to the first).
            Assert.All(loop, p => Assert.True(p.Z > -0.51));
            Assert.Equal(Jaw.RimCount, loop.Select(p => p.Point).Distinct().Count());
            for (int i = 0; i < loop.Count; i++)
            {
                Assert.True(loop[i].DistanceTo(loop[(i + 1) % loop.Count]) < 0.8);
            }
        }

        [Fact]
        public void BadTeethRaiseKnownExceptionsNamingTheTooth()
        {
            var helper = new GingivalHelper();

            var missing = Assert.Throws<KnownException>(() => helper.AssignTeeth(null, "05"));
            Assert.Equal(KnownExceptionType.DataError, missing.ExceptionType);
            Assert.Equal("1.4", missing.ToothNum);

            // Without its apex cap the crown is a tube with two rims, which no single loop covers.
            Mesh crown = Jaw.Crown(1);
            int apex = crown.Vertices.Length - 1;
            var tube = new Mesh(crown.Vertices, crown.Triangles.Where(t => t.V1 != apex && t.V2 != apex && t.V3 != apex).ToArray());
            var unsorted = Assert.Throws<KnownException>(() => helper.AssignTeeth(tube, "06"));
            Assert.Equal(KnownExceptionType.BoundSortError, unsorted.ExceptionType);
            Assert.Equal("1.3", unsorted.ToothNum);
            Assert.Empty(helper.boundaries);
        }
    }
}
