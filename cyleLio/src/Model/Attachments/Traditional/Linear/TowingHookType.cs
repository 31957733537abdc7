/*
 * Side of a towing hook, where Left is 0 and Right is 1.
 */
namespace cyleLio.Model.Attachments.Traditional.Linear
{
    public enum TowingHookType
    {
        Left,
        Right
    }
}
