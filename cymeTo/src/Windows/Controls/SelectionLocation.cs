namespace cymeTo.Windows.Controls
{
	/// <summary>
	/// This indicates that where a control is with respect to
	/// a single selected control in a collection of controls.
	/// </summary>
	public enum SelectionLocation
	{
		Before,
		/// <summary>
		/// Only one control in the collection is in this state at a time.
		/// </summary>
		Selected,
		After
	}
}
