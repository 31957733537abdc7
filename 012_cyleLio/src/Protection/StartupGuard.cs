namespace Protection {
	partial class StartupGuard {
		/// <summary>
		/// Set nowhere in the code shown, so it keeps its default of false.
		/// </summary>
		static bool initialized;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void Initialize() {
		}

		/// <summary>
		/// The constructor passes itself to a helper before any other instance work runs.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public StartupGuard() {
			vNHTwXX5Ar4L71ALvQDl(this);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static StartupGuard() {
		}
	}
}
