// Stand-in for the Unity engine (UnityEngine.GUI, the immediate-mode GUI): nothing is drawn.
namespace UnityEngine
{
	public static class GUI
	{
		public static void Box(Rect position, string text)
		{
		}

		public static void Label(Rect position, string text)
		{
		}

		public static bool Button(Rect position, string text)
		{
			return false;
		}
	}
}
