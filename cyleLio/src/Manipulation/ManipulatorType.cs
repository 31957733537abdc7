/*
 * Manipulator kinds: three translations, four rotations and a complex movement. None comes last,
 * so the default value is TranslationExtruOrIntru rather than None.
 */
namespace cyleLio.Manipulation
{
    public enum ManipulatorType
    {
        //平移
        TranslationExtruOrIntru,
        TranslationBuccalOrLingual,
        TranslationMesialOrDistal,
        //旋转
        RotationTransverse,
        RotationCrownAngulation,
        RotationRootTorque,
        RotationCrownTip,
        //复杂运动
        ComplexMovement,
        //没有
        None
    }
}
