// Stand-in for the Unity engine (UnityEngine.TextMesh): keeps its text; the device's screen command prints it.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public TextMesh()
		{
			color = Color.white;
			characterSize = 1f;
		}

		public string text { get; set; }

		public Color color { get; set; }

		public float characterSize { get; set; }
	}
}
