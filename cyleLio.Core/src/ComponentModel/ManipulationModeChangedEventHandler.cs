/*
 * Declares the handler signature taking a sender and ManipulationModeChangedEventArgs.
 */
namespace cyleLio.Core.ComponentModel
{
    public delegate void ManipulationModeChangedEventHandler(object sender,
        ManipulationModeChangedEventArgs e);
}
