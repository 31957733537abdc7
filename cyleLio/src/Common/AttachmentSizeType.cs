/*
 * Values follow declaration order: ThreeMillimeter is 0 and TwoMillimeter is 3.
 */
namespace cyleLio.Common
{
	public enum AttachmentSizeType
	{
		ThreeMillimeter,
		FourMillimeter,
		FiveMillimeter,
		TwoMillimeter
	}
}
