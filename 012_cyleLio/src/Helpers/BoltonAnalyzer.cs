namespace cyleLio.Helpers
{
    /// <summary>
    /// 博尔顿指数分析器
    /// </summary>
    public partial class BoltonAnalyzer
    {
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BoltonAnalyzer() {
            // Runs InitializeRuntime before APIbV3CaxRGnvv9y3cU, so the shared static step is
            // always in place before the new analyzer is touched.
            InitializeRuntime();
            APIbV3CaxRGnvv9y3cU(this);
        }

        /// <summary>
        /// Instance hook of the obfuscator's runtime (plain stand-in, see Protection/ObfuscatorRuntime.cs); does nothing.
        /// </summary>
        static void APIbV3CaxRGnvv9y3cU(object instance)
        {
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime() {
            v5UvE2TJBmGOOJd4gD.wLtxAhqBtl7LS8aeSP.ujLpXPMzq94Mx();
        }
    }
}
