/*
 * Lists six tooth movement modes, each tagged with an EnumLocalization key for its display text; a
 * key can differ from its member name, so the two must be edited separately.
 */
using cyleLio.Core.Attributes;

namespace cyleLio.Common
{
    public enum ToothMode
    {
        [EnumLocalization("Enum_ToothMode_Intrusion")]
        IntrusionExtrustion,

        [EnumLocalization("Enum_ToothMode_Lingual")]
        LingualBuccal,

        [EnumLocalization("Enum_ToothMode_MesialDistal")]
        MesialDistal,
        
        [EnumLocalization("Enum_ToothMode_RotationMesial")]
        RotationMesial,
        
        [EnumLocalization("Enum_ToothMode_AngulationMesial")]
        AngulationMesial,
        
        [EnumLocalization("Enum_ToothMode_InclinationBuccal")]
        InclinationBuccal
    }
}
