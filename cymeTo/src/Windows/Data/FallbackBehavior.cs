namespace cymeTo.Windows.Data
{
	/// <summary>
	/// This enums defines what kind of behavior a converter should 
	/// exhibit if there is no converter for a given type.
	/// </summary>
	public enum FallbackBehavior
	{
		/// <summary>
		/// UnsetValue makes a binding fall back to its FallbackValue or the property's default.
		/// </summary>
		ReturnUnsetValue,
		/// <summary>
		/// The unconverted input is passed through as it is.
		/// </summary>
		ReturnOriginalValue
	}
}
