/*
 * Declares a read-only DentalType property for objects that report their dental type.
 */
namespace cyleLio.Core.Model
{
    public interface IDentalType
    {
        DentalType DentalType { get; }
    }
}
