/*
 * Both equals Upper 1 plus Lower 2; no member has the value zero.
 */
namespace cyleLio.Core
{
	public enum DentalUpperLowerKind
	{
		Upper = 1,
		Lower = 2,
		Both = 3,
	}
}
