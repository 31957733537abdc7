/*
 * Holds one version record as five private fields, each exposed through a get/set property that
 * stores and returns the value unchanged. Every new instance runs InitializeRuntime from its
 * constructor.
 */
using System.Runtime.CompilerServices;

namespace cyleLio.Common
{
	public partial class VersionCheck
	{
		/// <summary>
		/// Nothing in the constructor assigns these fields, so the id and soft_type start at 0 and
		/// the three strings start as null until set.
		/// </summary>
		private int _id;

		private string _versionNum;

		private string _address;

		private string _content;

		private int _softType;

		public int id
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _id;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_id = value;
			}
		}

		public string version_num
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _versionNum;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_versionNum = value;
			}
		}

		public string address
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _address;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_address = value;
			}
		}

		public string content
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _content;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_content = value;
			}
		}

		public int soft_type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _softType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Any int is accepted, since the setter checks no range.
				_softType = value;
			}
		}

		/// <summary>
		/// Every construction calls InitializeRuntime, so creating many records repeats the runtime
		/// call each time.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public VersionCheck()
		{
			InitializeRuntime();
		}

		/// <summary>
		/// Being internal and static, this can also be called elsewhere in the assembly without
		/// creating a record.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			v5UvE2TJBmGOOJd4gD.wLtxAhqBtl7LS8aeSP.ujLpXPMzq94Mx();
		}
	}
}
