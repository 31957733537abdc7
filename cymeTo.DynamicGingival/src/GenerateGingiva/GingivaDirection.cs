/*
 * Names the two gingiva directions: vertical or tilted.
 */
namespace cymeTo.DynamicGingival.GenerateGingiva
{
    public enum GingivaDirection
    {
        Vertical,
        Tilt
    }
}
