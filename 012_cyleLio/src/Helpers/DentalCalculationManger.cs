namespace cyleLio.Helpers
{
    public partial class DentalCalculationManger
    {
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DentalCalculationManger() {
            // InitializeRuntime comes first, ahead of TaIPwJC1A3iZQ7l4Ywd, so the shared static
            // step has run before this manager's instance setup.
            InitializeRuntime();
            TaIPwJC1A3iZQ7l4Ywd(this);
        }

        /// <summary>
        /// Instance hook of the obfuscator's runtime (plain stand-in, see Protection/ObfuscatorRuntime.cs); does nothing.
        /// </summary>
        static void TaIPwJC1A3iZQ7l4Ywd(object instance)
        {
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime() {
            v5UvE2TJBmGOOJd4gD.wLtxAhqBtl7LS8aeSP.ujLpXPMzq94Mx();
        }
    }
}
