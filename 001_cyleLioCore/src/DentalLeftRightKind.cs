namespace cyleLio.Core
{
	/// <summary>
	/// There is no zero member, so default(DentalLeftRightKind) is unnamed.
	/// </summary>
	public enum DentalLeftRightKind
	{
		Left = 1,
		Right = 2,
	}
}
