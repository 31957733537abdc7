/*
 * Codes for a resize edge or corner, numbered from 1, so the value zero matches no direction.
 */
namespace cyleLio.View.DialogViews
{
    //调整大小标示
    public enum ResizeDirection
    {
        Left = 1,
        Right = 2,
        Top = 3,
        TopLeft = 4,
        TopRight = 5,
        Bottom = 6,
        BottomLeft = 7,
        BottomRight = 8,
    }
}
