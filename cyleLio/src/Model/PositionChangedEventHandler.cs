/*
 * Handler signature in the model namespace for position changes, taking PositionChangedEventArgs.
 */
namespace cyleLio.Model
{
    public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);
}
