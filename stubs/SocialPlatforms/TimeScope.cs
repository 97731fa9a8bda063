// Stand-in for the Unity engine (UnityEngine.SocialPlatforms.TimeScope).
namespace UnityEngine.SocialPlatforms
{
	public enum TimeScope
	{
		AllTime
	}
}
