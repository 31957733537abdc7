/*
 * Turns metadata tokens into runtime type and field handles, using the module handle of the
 * assembly that defines TokenResolver. The static constructor sets moduleHandle before any static
 * member runs, so both resolve methods can be called at any time. EmbeddedAssemblyResolver uses
 * ResolveTypeHandle to locate the assembly that holds its resources.
 */
using System;

namespace TokenResolution {
	partial class TokenResolver {
		internal static ModuleHandle moduleHandle;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.RuntimeTypeHandle ResolveTypeHandle(int token) {
			// The token must name a type definition, reference or specification in this module;
			// other tokens make the runtime throw.
			return moduleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.RuntimeFieldHandle ResolveFieldHandle(int token) {
			return moduleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public TokenResolver() {
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static TokenResolver() {
			// GetModules always returns at least the manifest module, so index 0 exists.
			moduleHandle = GetModuleHandle(((object[])GetModules(GetTypeFromHandle(typeof(TokenResolver).TypeHandle).Assembly))[0]);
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
		internal static Type GetTypeFromHandle(RuntimeTypeHandle a) {
			return Type.GetTypeFromHandle(a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetModules(object a) {
			return ((System.Reflection.Assembly)a).GetModules();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static ModuleHandle GetModuleHandle(object a) {
			return ((System.Reflection.Module)a).ModuleHandle;
		}
	}
}
