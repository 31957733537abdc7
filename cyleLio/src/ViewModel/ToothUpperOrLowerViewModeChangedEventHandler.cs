/*
 * Handler that passes the new DentalUpperLowerKind directly instead of an event argument object.
 */
using cyleLio.Core;

namespace cyleLio.ViewModel
{
    public delegate void ToothUpperOrLowerViewModeChangedEventHandler(object sender, DentalUpperLowerKind dentalShowingMode);
}
