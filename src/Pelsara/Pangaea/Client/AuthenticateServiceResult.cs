/*
 * Result of AuthenticateService: a service id and a user id, printed as "id: user".
 */
namespace Pelsara.Pangaea.Client
{
	public class AuthenticateServiceResult
	{
		public string serviceId;
		public string serviceUserId;

		public override string ToString()
		{
			return serviceId + ": " + serviceUserId;
		}
	}
}
