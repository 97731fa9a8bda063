/*
 * Credentials for an external service, with an access token.
 */
namespace Pelsara.Pangaea.Client.Authentication
{
	public class ServiceCredentials
	{
		public string serviceId;
		public string serviceUserId;

		public string ServiceAccessToken { get; set; }
	}
}
