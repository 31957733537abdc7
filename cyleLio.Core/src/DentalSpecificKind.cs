/*
 * Three kinds, with None as zero and therefore the default value.
 */
namespace cyleLio.Core
{
	public enum DentalSpecificKind
	{
		None = 0,
		Teen = 1,
		Pontic = 2,
	}
}
