/*
 * Flag enum for choosing arches; Both is 0x3, Upper | Lower, so either bit can be tested. Each
 * member carries a localization key.
 */
using cyleLio.Core.Attributes;
using System;

namespace cyleLio.Common
{
	[Flags]
	public enum ArchExpandConstractMode
	{
		[EnumLocalization("Enum_ArchExpandConstractMode_Upper")]
		Upper = 0x1,
		[EnumLocalization("Enum_ArchExpandConstractMode_Lower")]
		Lower = 0x2,
		[EnumLocalization("Enum_ArchExpandConstractMode_Both")]
		Both = 0x3
	}
}
