/*
 * Gives the credential store used for logins, always a new PlayerPrefs-backed one.
 */
namespace Pelsara.Pangaea.Client.Authentication
{
	public static class CredentialStoreFactory
	{
		public static ICredentialsStore GetStore()
		{
			return new PlayerPrefsCredentialsStore();
		}
	}
}
