/*
 * Contract that exposes a read-only DentalType for objects classified by dental type.
 */
using cyleLio.Core;

namespace cyleLio.Model
{
    public interface IDentalObject
    {
        DentalType DentalType
        {
            get;
        }
    }
}
