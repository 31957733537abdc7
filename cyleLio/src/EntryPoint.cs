/// <summary>
/// Startup class. Its static constructor registers the embedded assembly resolver before Main runs,
/// so dependencies can resolve as soon as Program is touched. Main calls Register again, which does
/// nothing the second time, then passes args to cyleLio.Program.Main. STAThread runs the main
/// thread in a single-threaded apartment. ReturnsTrue and ReturnsFalse return constants.
/// </summary>
internal sealed class EntryPoint {
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	[System.STAThread]
	private static void Main(string[] args) {
		AssemblyLoading.EmbeddedAssemblyResolver.Register();
		cyleLio.Program.Main(args);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	static EntryPoint() {
		RegisterResolver();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	internal static bool ReturnsTrue() {
		return true;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	internal static bool ReturnsFalse() {
		return false;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	internal static void RegisterResolver() {
		AssemblyLoading.EmbeddedAssemblyResolver.Register();
	}
}
