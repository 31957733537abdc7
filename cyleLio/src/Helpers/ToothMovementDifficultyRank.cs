/*
 * Two-level difficulty grade; Moderate is 0, so a default value reads as Moderate.
 */
namespace cyleLio.Helpers
{
    public enum ToothMovementDifficultyRank
    {
        Moderate,
        Severe
    }
}
