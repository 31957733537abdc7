/*
 * Three kinds numbered implicitly from zero, so Gingiva is the default.
 */
namespace cyleLio.Core
{
	public enum DentalOtherEntityKind
	{
		Gingiva,
		Superimposed,
		OcclusalContacts
	}
}
