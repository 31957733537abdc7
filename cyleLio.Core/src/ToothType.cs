/*
 * Each single-tooth member is its own bit from 1 to 128, so values combine with |; group members
 * OR these bits, Molar (120) also holds both premolar bits, and NULL is zero. ToothKind is an
 * obsolete plain list.
 */
using System;

namespace cyleLio.Core
{
	[Flags]
	public enum ToothType
	{
		CentralIncisor = 1 << 0,
		LiteralIncisor = 1 << 1,
		Canine = 1 << 2,
		FirstPremolar = 1 << 3,
		SecondPremolar = 1 << 4,
		FirstMolar = 1 << 5,
		SecondMolar = 1 << 6,
		WisdomTooth = 1 << 7,

		Molar = FirstPremolar | SecondPremolar | FirstMolar | SecondMolar,
		Incisor = CentralIncisor | LiteralIncisor,

		// Names the optimized attachments (cyleLio) use for their target teeth.
		NULL = 0,
		PreMolar = FirstPremolar | SecondPremolar,
		MandibularIncisor_lateral = LiteralIncisor,
		MandibularCanine = Canine,
		/// <summary>
		/// Incisor 3, Canine 4 and Molar 120 give 127: every bit except WisdomTooth.
		/// </summary>
		标准牙 = Incisor | Canine | Molar,
		/// <summary>
		/// Bits 1, 2, 4, 8 and 16 give 31.
		/// </summary>
		乳牙 = Incisor | Canine | FirstPremolar | SecondPremolar,
	}

	[Obsolete("Instead of using \"ToothType\"")]
	public enum ToothKind
	{
		Unknown,

		Molar,
		Premolar,         
		Canine,
		Incisor,
	}
}
