// Stand-in for the Unity engine (UnityEngine.SocialPlatforms.ILocalUser): the player signed in to the social platform.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }

		bool authenticated { get; }

		void Authenticate(Action<bool> callback);
	}
}
