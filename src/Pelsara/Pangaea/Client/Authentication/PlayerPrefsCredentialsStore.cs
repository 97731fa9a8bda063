/*
 * The keys are the current environment's CredentialsStorageKey plus _USER_ID and _PASSWORD, so
 * each environment keeps its own login. An empty stored user id means there is no login yet, and a
 * new user id and password are saved at once. RemoveStoredCredentials deletes the pair for
 * whichever environment was read last, so a read must come first.
 */
using System;
using UnityEngine;

namespace Pelsara.Pangaea.Client.Authentication
{
	/// <summary>
	/// Keeps the device's login of each environment in PlayerPrefs, making one up on first use.
	/// </summary>
	public class PlayerPrefsCredentialsStore : ICredentialsStore
	{
		private string storageKey;

		public LoginCredentials GetLoginCredentialsForGame(PangaeaSettings settings)
		{
			storageKey = settings.GetCurrentEnvironment().CredentialsStorageKey;

			LoginCredentials credentials = new LoginCredentials();
			credentials.userId = PlayerPrefs.GetString(storageKey + "_USER_ID", string.Empty);
			credentials.password = PlayerPrefs.GetString(storageKey + "_PASSWORD", string.Empty);

			if (string.IsNullOrEmpty(credentials.userId))
			{
				credentials.userId = Guid.NewGuid().ToString();
				// The password is a second GUID in N format: 32 hex digits with no hyphens.
				credentials.password = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(storageKey + "_USER_ID", credentials.userId);
				PlayerPrefs.SetString(storageKey + "_PASSWORD", credentials.password);
				PlayerPrefs.Save();
			}

			return credentials;
		}

		public void RemoveStoredCredentials()
		{
			PlayerPrefs.DeleteKey(storageKey + "_USER_ID");
			PlayerPrefs.DeleteKey(storageKey + "_PASSWORD");
			PlayerPrefs.Save();
		}
	}
}
