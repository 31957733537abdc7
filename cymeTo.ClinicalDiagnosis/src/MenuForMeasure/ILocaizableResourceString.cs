/*
 * Declares a lookup that takes one string and returns one string.
 */
namespace MenuForMeasure
{
    public interface ILocaizableResourceString
    {
        string GetLocalizableResourceString(string str);
    }
}
