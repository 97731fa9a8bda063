/*
 * Reasons with fixed numeric values; the default is 0.
 */
namespace Pelsara.Mirage.Models
{
	public enum ReasonType
	{
		Default = 0,
		Conceded = 1,
		Timeout = 2
	}
}
