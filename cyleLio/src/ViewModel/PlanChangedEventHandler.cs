/*
 * Handler signature that receives PlanChangedEventArgs when the plan changes.
 */
namespace cyleLio.ViewModel
{
    public delegate void PlanChangedEventHandler(object sender, PlanChangedEventArgs args);
}
