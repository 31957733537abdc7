/*
 * Holds a name as first and last parts and formats it in either order. Null parts are read as
 * empty and the joining space is trimmed, so a one-part name prints with no stray space.
 */
namespace cyleLio.Core
{
    /// <summary>
    /// A patient's name in two parts. A name given as one string is kept whole in FirstName.
    /// </summary>
    public class StructuredPersonName
    {
        public static readonly StructuredPersonName UnknownPersonName = new StructuredPersonName(string.Empty);

        public string FirstName { get; private set; }

        public string LastName { get; private set; }

        public StructuredPersonName(string name)
        {
            FirstName = name;
        }

        public StructuredPersonName(string firstName, string lastName)
        {
            FirstName = firstName;
            LastName = lastName;
        }

        public string ToString(NameDisplayMode mode)
        {
            string first = FirstName ?? string.Empty;
            string last = LastName ?? string.Empty;
            // With FirstName "A" and LastName null, LastFirst gives " A" before Trim and "A" after
            // it; UnknownPersonName formats to an empty string.
            return (mode == NameDisplayMode.LastFirst ? last + " " + first : first + " " + last).Trim();
        }

        public override string ToString()
        {
            return ToString(NameDisplayMode.FirstLast);
        }
    }
}
