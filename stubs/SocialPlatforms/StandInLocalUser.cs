// Stand-in for the Unity engine (the local user of a social platform): the device's player, signed in as on a phone with an account,
// with no service behind it; its id is derived from the device (its player data folder), so a new folder is a new user.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.SocialPlatforms
{
	internal sealed class StandInLocalUser : ILocalUser
	{
		private string signedInID;

		public bool authenticated
		{
			get { return signedInID == id; }
		}

		public string id
		{
			get { return "player-" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath))).Substring(0, 16).ToLowerInvariant(); }
		}

		public void Authenticate(Action<bool> callback)
		{
			signedInID = id;
			Debug.Log("Social platform: local user " + id + " signed in");
			callback(true);
		}
	}
}
