namespace cymeTo.Windows.Controls
{
	/// <summary>
	/// Specifies which way a set of controls "flip" when contracting or expanding.
	/// </summary>
	public enum FlipDirection
	{
		/// <summary>
		/// This names the direction the flip travels in.
		/// </summary>
		LeftToRight,
		RightToLeft,
		TopToBottom,
		BottomToTop
	}
}
