/*
 * Declares the handler signature taking a sender and ToothModifiedEventArgs.
 */
namespace cyleLio.Core.Model
{
    public delegate void ToothModifiedEventHandler(object sender, ToothModifiedEventArgs args);
}
