namespace cyleLio.Core.Model
{
    /// <summary>
    /// Marks the objects a denture is made of (Dent, Arch and every DentalObjectBase).
    /// </summary>
    public interface IDentalObject
    {
    }
}
