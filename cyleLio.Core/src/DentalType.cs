/*
 * Three types; Anterior is zero, so it is the default value.
 */
namespace cyleLio.Core
{
	public enum DentalType
	{
		Anterior = 0,
		Maxillary = 1,
		Mandibulary = 2
	}
}
