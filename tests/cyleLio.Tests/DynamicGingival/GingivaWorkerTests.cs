using cymeTo.DynamicGingival.GenerateGingiva;
using Xunit;

namespace cyleLio.Tests.DynamicGingival
{
    // The per-jaw surface gingiva worker cyleLio's GingivaWorkerManager drives (its surfaces are GingivaSurface,
    // which needs the WPF assemblies to load; the tooth widths for the gum texture do not).
    public class GingivaWorkerTests
    {
        [Fact]
        public void Lengths_AreEachToothsMesialDistalWidth()
        {
            var lengths = new GingivaWorker(false).GetLengths(Arch.Crowns(), Arch.Axes(), null);

            Assert.Equal(Arch.Count, lengths.Count);
            Assert.All(lengths, l => Assert.Equal(6, l, 6));
        }
    }
}
