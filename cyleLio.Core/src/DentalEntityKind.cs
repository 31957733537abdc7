/*
 * Five entity kinds numbered implicitly from zero, so Tooth is the default.
 */
namespace cyleLio.Core
{
	public enum DentalEntityKind
	{
		Tooth,
		Attachment,
		Cutting,
		IPR,
		Number,
	}
}
