/*
 * User id and password for a Pangaea login; the service credentials start as an empty object and
 * are never null.
 */
namespace Pelsara.Pangaea.Client.Authentication
{
	public class LoginCredentials
	{
		public string userId;
		public string password;
		public ServiceCredentials service = new ServiceCredentials();
	}
}
