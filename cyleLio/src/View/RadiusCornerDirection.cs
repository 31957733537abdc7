/*
 * Side choices for a rounded rectangle, numbered from zero: Left 0, Right 1, Top 2, Bottom 3.
 */
namespace cyleLio.View
{
    /// <summary>
    /// 圆角矩形类型
    /// </summary>
    public enum RadiusCornerDirection
    {
        Left = 0,
        Right
        , Top
        , Bottom
    }
}
