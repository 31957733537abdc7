/*
 * Lists four values: Axis, then xAxis, yAxis and zAxis, in that order.
 */
namespace cyleLio.Core.Common
{
    public enum AxisEntityDataName
    {
        Axis,
        xAxis,
        yAxis,
        zAxis
    }
}
