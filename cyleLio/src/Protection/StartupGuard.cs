/*
 * Partial class holding an initialized flag. Initialize has an empty body, so calling it does
 * nothing, and both constructors are empty too.
 */
namespace Protection {
	partial class StartupGuard {
		static bool initialized;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void Initialize() {
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public StartupGuard() {
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static StartupGuard() {
		}
	}
}
