/*
 * Resolves assembly requests that the runtime cannot satisfy by itself. It first reuses an
 * assembly already loaded in the AppDomain whose simple name matches. Failing that, it reads a
 * manifest resource whose name is derived from that simple name. Register attaches
 * OnAssemblyResolve to the current AppDomain once. The handler holds a lock on loadedAssemblies
 * for its whole run, so lookup, extraction and caching never overlap between threads. Resource
 * bytes are loaded from memory first and, if the image is rejected, written under the temp folder
 * and loaded from that file. Most steps go through one-line wrappers that take and return object.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace AssemblyLoading {
	partial class EmbeddedAssemblyResolver {
		/// <summary>
		/// Cache from trimmed full requested name to the Assembly loaded from a resource. It is
		/// also the lock object for OnAssemblyResolve. A missing key reads as null.
		/// </summary>
		static object loadedAssemblies = new Hashtable();

		/// <summary>
		/// Paths this process has already tried to write; only key presence matters, since every
		/// value stored is null.
		/// </summary>
		static object extractedFiles = new Hashtable();
		/// <summary>
		/// Set by Register so later calls do not attach the handler a second time.
		/// </summary>
		static bool registered = false;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCurrentDomain() {
			return System.AppDomain.CurrentDomain;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddAssemblyResolve(object a, object b) {
			((AppDomain)a).AssemblyResolve += (ResolveEventHandler)b;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetRequestedName(object a) {
			return ((ResolveEventArgs)a).Name;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object TrimString(object a) {
			return ((string)a).Trim();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetTableValue(object a, object b) {
			return ((Hashtable)a)[b];
		}

		/// <summary>
		/// Delegates to GetSimpleName, which cuts a full assembly name at its first comma.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ToSimpleName(object a) {
			return GetSimpleName(a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAssemblies(object a) {
			return ((AppDomain)a).GetAssemblies();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAssemblyName(object a) {
			return ((Assembly)a).GetName();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNameOf(object a) {
			return ((AssemblyName)a).Name;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ToUpper(object a) {
			return ((string)a).ToUpper();
		}

		/// <summary>
		/// Uses the string == operator, which is ordinal and case-sensitive, so callers upper-case
		/// both sides first to get a case-insensitive match.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringEquals(object a, object b) {
			return (string)a == (string)b;
		}

		/// <summary>
		/// Sets a process-wide static flag on RSACryptoServiceProvider that selects machine-level
		/// key containers instead of user-level ones.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetUseMachineKeyStore(bool a) {
			System.Security.Cryptography.RSACryptoServiceProvider.UseMachineKeyStore = a;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetUnicodeEncoding() {
			return System.Text.Encoding.Unicode;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBytes(object a, object b) {
			return ((System.Text.Encoding)a).GetBytes((string)b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetString(int a) {
			return b9YHCTK85IKoJpLjyj.X81rrb8acXynQBcdwt.MLtfBL1f6D(a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object HashBytes(object a) {
			return b9YHCTK85IKoJpLjyj.X81rrb8acXynQBcdwt.zw0fb9WSfF(a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ToBase64(object a) {
			return System.Convert.ToBase64String((byte[])a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object Concat(object a, object b) {
			return string.Concat((string)a, (string)b);
		}

		/// <summary>
		/// Goes through TokenResolver, whose module handle belongs to this assembly.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static RuntimeTypeHandle ResolveTypeHandle(int token) {
			return TokenResolution.TokenResolver.ResolveTypeHandle(token);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Type GetTypeFromHandle(System.RuntimeTypeHandle a) {
			return System.Type.GetTypeFromHandle(a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetResourceStream(object a, object b) {
			return ((System.Reflection.Assembly)a).GetManifestResourceStream((string)b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBaseStream(object a) {
			return ((System.IO.BinaryReader)a).BaseStream;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetPosition(object a, long b) {
			((System.IO.Stream)a).Position = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static long GetLength(object a) {
			return ((System.IO.Stream)a).Length;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int ReadBytes(object a, object b, int c, int d) {
			return ((System.IO.BinaryReader)a).Read((byte[])b, c, d);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseReader(object a) {
			((System.IO.BinaryReader)a).Close();
		}

		/// <summary>
		/// Loads the image from a byte array, so the resulting assembly has no file location.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object LoadFromBytes(object a) {
			return System.Reflection.Assembly.Load((byte[])a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetTempPath() {
			return System.IO.Path.GetTempPath();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CombinePath(object a, object b) {
			return System.IO.Path.Combine((string)a, (string)b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool FileExists(object a) {
			return System.IO.File.Exists((string)a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool TableContainsKey(object a, object b) {
			return ((Hashtable)a).ContainsKey(b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetTableValue(object a, object b, object c) {
			((Hashtable)a)[b] = c;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDirectoryName(object a) {
			return System.IO.Path.GetDirectoryName((string)a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool DirectoryExists(object a) {
			return System.IO.Directory.Exists((string)a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateDirectory(object a) {
			return System.IO.Directory.CreateDirectory((string)a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void WriteBytes(object a, object b, int c, int d) {
			((System.IO.Stream)a).Write((byte[])b, c, d);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseStream(object a) {
			((System.IO.Stream)a).Close();
		}

		/// <summary>
		/// Loads from the exact path given, and the assembly keeps that file as its location.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object LoadFromFile(object a) {
			return System.Reflection.Assembly.LoadFile((string)a);
		}

		/// <summary>
		/// Hashtable.Add throws ArgumentException on an existing key, unlike SetTableValue, which
		/// overwrites.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddToTable(object a, object b, object c) {
			((Hashtable)a).Add(b, c);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ExitMonitor(object a) {
			System.Threading.Monitor.Exit(a);
		}

		/// <summary>
		/// Returns -1 when the character is absent.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int IndexOfChar(object a, char b) {
			return ((string)a).IndexOf(b);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object Substring(object a, int b, int c) {
			return ((string)a).Substring(b, c);
		}

		/// <summary>
		/// Called from both EntryPoint's static constructor and Main; the flag turns the second
		/// call into a no-op, so the handler fires once per failed resolve.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void Register() {
			if (!registered) {
				registered = true;
				AppDomain domain = (AppDomain) GetCurrentDomain();
				AddAssemblyResolve(domain, new ResolveEventHandler(OnAssemblyResolve));
			}
		}

		/// <summary>
		/// Handles AssemblyResolve. The order is the cache, then assemblies already loaded in the
		/// domain, then an embedded resource. It returns null when nothing matches or when a step
		/// throws, and the runtime then reports the load failure as usual.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static Assembly OnAssemblyResolve(object sender, object args) {
			lock (loadedAssemblies) {
				// Trimming makes names that differ only by surrounding spaces share one cache key.
				string requestedName = (string) TrimString(GetRequestedName(args));
				var cached = GetTableValue(loadedAssemblies, requestedName);
				if (cached == null) {
					try {
						var simpleName = (string) ToSimpleName(requestedName);
						Assembly[] assemblies = (Assembly[]) GetAssemblies(GetCurrentDomain());
						foreach (Assembly assembly in assemblies) {
							if (StringEquals(ToUpper(GetNameOf(GetAssemblyName(assembly))), ToUpper(simpleName)))
								return assembly;
						}
					} catch {
					}
				}
				// Still null here, so this branch is reached only when neither the cache nor the
				// domain scan produced an assembly.
				if (cached == null) {
					try {
						SetUseMachineKeyStore(true);
						var name = (string) ToSimpleName(requestedName);
						// Encoding.Unicode gives UTF-16 little-endian bytes, two per character of
						// the simple name.
						var nameBytes = (byte[]) GetBytes(GetUnicodeEncoding(), name);
						// The resource name joins a fixed prefix with the Base64 text of a hash of
						// the name bytes. The same simple name therefore always maps to the same
						// resource name.
						var resourceName = (string) Concat(
							GetString(92708),
							ToBase64(
								HashBytes(nameBytes)));
						// The resources are read from the assembly that defines the type this
						// token resolves to.
						var stream = (System.IO.Stream) GetResourceStream(GetTypeFromHandle(ResolveTypeHandle(33555040)).Assembly, resourceName);
						// No resource of that name means the assembly is not embedded, so the
						// method falls through and returns null.
						if (stream != null) {
							try {
								System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
								// Rewinds to the start so the buffer below receives the whole
								// resource.
								SetPosition(GetBaseStream(reader), 0);
								// The buffer is sized from the full stream length; an empty
								// resource gives a zero-length array.
								byte[] data = new byte[GetLength(stream)];
								ReadBytes(reader, data, 0, data.Length);
								// Closing the reader also closes the underlying resource stream.
								CloseReader(reader);
								bool loadFromFile = false;
								Assembly loaded = null;
								try {
									 // FileLoadException and BadImageFormatException switch to
									 // loading from a file. Any other exception reaches the catch
									 // below, and the method returns null.
									 loaded = (Assembly) LoadFromBytes(data);
								} catch (System.IO.FileLoadException) {
									 loadFromFile = true;
								} catch (BadImageFormatException) {
									 loadFromFile = true;
								}
								if (loadFromFile) {
									// The folder is named after the resource name under the user's
									// temp path. Each resource gets its own folder, and the file
									// inside it is named after the simple name.
									var folder = (string) CombinePath(GetTempPath(), resourceName);
									var filePath = (string) CombinePath(folder,
										Concat(name,
											GetString(92740)));
									// Writes when the file is missing or this process has not yet
									// written it. A file left by an earlier run is therefore
									// rewritten once per process.
									if (!FileExists(filePath) || !TableContainsKey(extractedFiles, filePath)) {
										try {
											// The path is recorded before writing, so later
											// requests in the same process skip the write even if
											// this one fails.
											SetTableValue(extractedFiles, filePath, null);
											// GetDirectoryName is used rather than folder, so any
											// subfolder the combined path implies is created too.
											if (!DirectoryExists(GetDirectoryName(filePath))) {
												CreateDirectory(GetDirectoryName(filePath));
											}
											// FileMode.Create truncates an existing file before
											// the bytes are written.
											System.IO.FileStream output = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
											WriteBytes(output, data, 0, data.Length);
											CloseStream(output);
										} catch {
										}
									}
									loaded = (Assembly) LoadFromFile(filePath);
									// Add cannot hit a duplicate key here. This point is reached
									// only while the lock is held and after the lookup for
									// requestedName returned null.
									AddToTable(loadedAssemblies, requestedName, loaded);
								} else {
									AddToTable(loadedAssemblies, requestedName, loaded);
								}
								return loaded;
							} catch (System.Exception) {
							}
						}
						return null;
					} catch (System.Exception) {
						return null;
					}
				}
				// Cache hit: returns the assembly stored by an earlier request with the same
				// trimmed name.
				return (Assembly) cached;
			}
		}

		/// <summary>
		/// Trims and keeps the text before the first comma. " Foo, Version=1.0 " gives "Foo";
		/// without a comma the whole trimmed string is returned, and empty input stays empty.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetSimpleName(object a) {
			string result = (string) TrimString(a);
			int commaIndex = IndexOfChar(result, ',');
			if (commaIndex >= 0) {
				result = (string) Substring(result, 0, commaIndex);
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public EmbeddedAssemblyResolver() {
		}
	}
}
