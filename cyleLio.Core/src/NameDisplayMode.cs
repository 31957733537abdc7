/*
 * Two members, each carrying an EnumLocalization key; FirstLast is zero and the default.
 */
using cyleLio.Core.Attributes;

namespace cyleLio.Core
{
	public enum NameDisplayMode
	{
		[EnumLocalization("Enum_NameDisplayMode_FirstLast")]
		FirstLast = 0,
		[EnumLocalization("Enum_NameDisplayMode_LastFirst")]
		LastFirst = 1,
	}
}
