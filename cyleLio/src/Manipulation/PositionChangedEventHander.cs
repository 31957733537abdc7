/*
 * Handler signature for position changes; its identifier is spelled Positon, and references must
 * match that spelling.
 */
namespace cyleLio.Manipulation
{
    public delegate void PositonChangedEventHander(object sender, PositionChangedEventArgs e);
}
