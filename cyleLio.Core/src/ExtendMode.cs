/*
 * Two modes numbered from zero, so OneSide is the default value.
 */
namespace cyleLio.Core
{
	public enum ExtendMode
	{
		OneSide,
		BothSide,
	}
}
