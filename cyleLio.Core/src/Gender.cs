/*
 * Two values numbered from zero, so Male is the default value.
 */
namespace cyleLio.Core
{
	public enum Gender
	{
		Male,
		Female,
	}
}
