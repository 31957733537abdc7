/*
 * Both is 3, the sum of Upper 1 and Lower 2; no member is zero.
 */
namespace cyleLio.Core
{
	public enum DentalShowingMode
	{
		DentalShowingUpper = 1,
		DentalShowingLower = 2,
		DentalShowingBoth = 3,
	}
}
