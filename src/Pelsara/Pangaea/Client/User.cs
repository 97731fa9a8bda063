/*
 * User and session token returned by Pangaea; ToString gives the user id.
 */
namespace Pelsara.Pangaea.Client
{
	public class User
	{
		public string userId;
		public string token;

		public override string ToString()
		{
			return userId;
		}
	}
}
