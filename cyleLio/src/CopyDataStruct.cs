/*
 * Sequential layout for native interop; lpData marshals as a null-terminated ANSI string pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace cyleLio
{
	[StructLayout(LayoutKind.Sequential)]
	public struct CopyDataStruct
	{
		public nint dwData;
		public int cbData;
		[MarshalAs(UnmanagedType.LPStr)]
		public string lpData;
	}
}
