/*
 * Each member is a separate bit from 1 to 64, so values combine; none is zero.
 */
using System;

namespace cyleLio.Core
{
	[Flags]
	public enum OrderType
	{
		NormalAligner = 1,
		AdditionalAligner = 1 << 1,
		AlternativeAligner = 1 << 2,
		GuaranteedAligner = 1 << 3,
		AttachmentTemplate = 1 << 4,
		Retainer = 1 << 5,
		BracketAligner = 1 << 6
	}
}
