/*
 * Priority levels listed from Level4 down to Level1, so Level4 has the value 0.
 */
namespace cyleLio.Model.Attachments.Optimization
{
    public enum AttachedPriority
    {
        Level4,
        Level3,
        Level2,
        Level1
    }
}
