/*
 * Error codes a request can fail with; a failed response body that names one of them is parsed
 * into it.
 */
namespace Pelsara.Pangaea.Client.Requests
{
	public enum ErrorCode
	{
		UNKNOWN,
		AUTH_FAILED,
		OBSOLETE_BUILD
	}
}
