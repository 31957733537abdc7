/*
 * Enumerates manipulation modes; None is zero, so an unset field reads as None.
 */
namespace cyleLio.Core.Common
{
    public enum ManipulationMode
    {
        None,
        Tooth,
        Arch,
        Attach,
        IPR,
        JawPlane,
        Curve,
        CustomBitPlane
    }
}
