// Stand-in for Blend's drawing shapes (not served by any registry): the unit of an Arc's thickness.
namespace Microsoft.Expression.Media
{
    public enum UnitType
    {
        Pixel
    }
}
