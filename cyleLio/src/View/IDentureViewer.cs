/*
 * Contract for a denture viewer that reports through IsEditable whether editing is permitted.
 */
using devDept.Geometry;

namespace cyleLio.View
{
    public interface IDentureViewer
    {
        bool IsEditable { get; }
    }
}
