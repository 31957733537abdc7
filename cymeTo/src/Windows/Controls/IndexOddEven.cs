namespace cymeTo.Windows.Controls
{
	/// <summary>
	/// This indicates that where a control is with respect to
	/// holding an odd or even value in a collection of controls.
	/// </summary>
	public enum IndexOddEven
	{
		/// <summary>
		/// This is decided by the control's index in the collection.
		/// </summary>
		Odd,
		Even	
	}
}
