/*
 * Handler signature that receives StepChangedEventArgs when the step changes.
 */
namespace cyleLio.ViewModel
{
    public delegate void StepChangedEventHandler(object sender, StepChangedEventArgs args);
}
