/*
 * How a request failed to get a usable answer.
 */
namespace Pelsara.Pangaea.Client.Requests
{
	public enum StatusCode
	{
		UNKNOWN,
		UNRESOLVED_HOST,
		SERVICE_UNAVAILABLE,
		REFUSED_CONNECTION
	}
}
