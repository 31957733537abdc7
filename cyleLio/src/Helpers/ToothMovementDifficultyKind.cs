/*
 * Six movement kinds a difficulty record can describe: intrusion/extrusion, two translations and
 * three angular movements.
 */
namespace cyleLio.Helpers
{
    public enum ToothMovementDifficultyKind
    {
        IntrusionExtrusion,
        TranslationBuccalLingual,
        TranslationMesialDistal,
        RotationMesialDistal,
        AngulationMesialDistal,
        InclinationBuccalLingual
    }
}
