/*
 * Nine members numbered implicitly 0 to 8; None is 7, so the default is TranslationExtruOrIntru.
 */
namespace cyleLio.Core
{
	public enum ToothManipulatorType
	{
		TranslationExtruOrIntru,
		TranslationBuccalOrLingual,
		TranslationMesialOrDistal,
		RotationTransverse,
		RotationCrownAngulation,
		RotationRootTorque,
		RotationCrownTip,
		None,

		ComplexMovement,
	}
}
