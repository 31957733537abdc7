/*
 * Approval kinds; None is 0, the default of an unset field.
 */
namespace cyleLio.Common
{
	public enum ApproveType
	{
		None,
		Occlus,
		LastStep,
		Plan,
		AnimationPlan,
		PatientPlan
	}
}
