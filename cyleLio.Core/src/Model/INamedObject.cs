/*
 * Declares a Name property that implementers must make both readable and writable.
 */
namespace cyleLio.Core.Model
{
    public interface INamedObject
    {
        string Name { get; set; }
    }
}
