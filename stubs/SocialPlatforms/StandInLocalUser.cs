// Stand-in for the Unity engine (the local user of a social platform): no platform here, so signing in always answers not authenticated.
using System;

namespace UnityEngine.SocialPlatforms
{
	internal sealed class StandInLocalUser : ILocalUser
	{
		public string id
		{
			get { return "0"; }
		}

		public void Authenticate(Action<bool> callback)
		{
			Debug.Log("Social platform: sign-in not available, not authenticated");
			callback(false);
		}
	}
}
