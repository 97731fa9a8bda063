// Stand-in for the Unity engine (UnityEngine.Sprite): a blank placeholder image with its rectangle.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Rect rect { get; set; }
	}
}
