namespace cymeTo.Windows.Controls
{
	/// <summary>
	/// This indicates where a control is in a stack of controls.
	/// </summary>
	public enum StackLocation
	{
		/// <summary>
		/// The first control of a stack that holds more than one.
		/// </summary>
		First,
        Middle,
		Last,
        /// <summary>
        /// The only control in a stack of one item.
        /// </summary>
        FirstAndLast
	}
}
