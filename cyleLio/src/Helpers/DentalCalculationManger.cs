/*
 * Constructing a DentalCalculationManger does one thing: it calls InitializeRuntime, which
 * forwards to v5UvE2TJBmGOOJd4gD.wLtxAhqBtl7LS8aeSP.ujLpXPMzq94Mx.
 */
namespace cyleLio.Helpers
{
    public partial class DentalCalculationManger
    {
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DentalCalculationManger() {
            InitializeRuntime();
        }

        /// <summary>
        /// NoInlining keeps the JIT from folding this call into the constructor, so it stays a
        /// separate method call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime() {
            v5UvE2TJBmGOOJd4gD.wLtxAhqBtl7LS8aeSP.ujLpXPMzq94Mx();
        }
    }
}
