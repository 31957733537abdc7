/*
 * Three age groups; Adult is zero, so a default value reads as Adult.
 */
namespace cyleLio.Core
{
	public enum AgeGroup
	{
		Teen = 1,
		Adult = 0,
		Old = 2
	}
}
