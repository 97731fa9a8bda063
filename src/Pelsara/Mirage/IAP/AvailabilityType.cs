/*
 * Product availability kinds: Default, with value 0, and Timed.
 */
namespace Pelsara.Mirage.IAP
{
	public enum AvailabilityType
	{
		Default,
		Timed
	}
}
