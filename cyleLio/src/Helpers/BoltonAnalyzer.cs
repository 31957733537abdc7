/*
 * Building a BoltonAnalyzer runs one step. Its constructor calls InitializeRuntime, which calls
 * v5UvE2TJBmGOOJd4gD.wLtxAhqBtl7LS8aeSP.ujLpXPMzq94Mx before the instance is returned.
 */
namespace cyleLio.Helpers
{
    /// <summary>
    /// 博尔顿指数分析器
    /// </summary>
    public partial class BoltonAnalyzer
    {
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BoltonAnalyzer() {
            InitializeRuntime();
        }

        /// <summary>
        /// This method is static, so the same call can also run without an instance.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime() {
            v5UvE2TJBmGOOJd4gD.wLtxAhqBtl7LS8aeSP.ujLpXPMzq94Mx();
        }
    }
}
