/*
 * Reads the login for the current environment and can erase the stored one.
 */
namespace Pelsara.Pangaea.Client.Authentication
{
	public interface ICredentialsStore
	{
		LoginCredentials GetLoginCredentialsForGame(PangaeaSettings settings);

		void RemoveStoredCredentials();
	}
}
