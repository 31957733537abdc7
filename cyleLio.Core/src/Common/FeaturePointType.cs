/*
 * Enumerates kinds of feature point; Defualt is zero, so an unset field of this type reads as
 * Defualt.
 */
namespace cyleLio.Core.Common
{
    public enum FeaturePointType
    {
        Defualt,
        FacialAxisPoint,
        MesialPoint,
        DistalPoint,
        CutEdgeCenterPoint,
        GingivaEdgeCenterPoint,
        RootResistanceCenterPoint,
        MolarMesialCuspPoint,
        MolarDistalCuspPoint,
        MesialEdgePoint,
        DistalEdgePoint,
        ArchFitPoint,
        ArchCenterPoint
    }
}
