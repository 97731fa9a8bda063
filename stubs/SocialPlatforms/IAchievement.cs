// Stand-in for the Unity engine (UnityEngine.SocialPlatforms.IAchievement): an achievement of the social platform; nothing reads one through this interface.
namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
	}
}
