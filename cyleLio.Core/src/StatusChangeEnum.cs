/*
 * Four members numbered implicitly from zero, with ToothNum the default value.
 */
namespace cyleLio.Core
{
	public enum StatusChangeEnum
	{
		ToothNum,
		Super,
		IPR,
		Arch,
	}
}
