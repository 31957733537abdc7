/*
 * User roles; Guest comes first, so an unset value defaults to Guest.
 */
namespace cyleLio.Model
{
    public enum UserType
    {
        Guest,
        Doctor,
        Patient,
        System,
        Administrator
    }
}
