/*
 * Lists the two DateTime conversion modes a caller can choose.
 */
namespace cymeTo.Windows.Data
{
	public enum DateTimeConversionMode
	{
		/// <summary>
		/// As the zero value, this is the enum's default.
		/// </summary>
		DoConversion,
		SpecifyKindOnly
	}
}
