namespace cyleLio.Core
{
	/// <summary>
	/// None (0) is the default: the side is not known.
	/// </summary>
	public enum DentalLeftRightKind
	{
		None = 0,
		Left = 1,
		Right = 2,
	}
}
