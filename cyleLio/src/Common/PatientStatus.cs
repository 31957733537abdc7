/*
 * Patient workflow states, numbered from None at 0 to PatientApprove at 14 in declaration order.
 * Inserting or reordering members changes their numbers.
 */
namespace cyleLio.Common
{
    public enum PatientStatus
    {
        None,
        ApproveOcclus,
        SubmitOcclus,
        ApproveOcclusAgain,
        SubmitLastStep,
        ApproveLastStep,
        SubmitLastStepAgain,
        ApproveLastStepAgain,
        SubmitPlan,
        ApprovePlan,
        SubmitPlanAgain,
        ApprovePlanAgain,
        SubmitAnimation,
        ApproveAnimation,
        PatientApprove
    }
}
