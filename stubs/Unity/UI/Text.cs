// Stand-in for the Unity engine (UnityEngine.UI.Text): keeps its text; the device's screen command prints it.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		public Text()
		{
			text = string.Empty;
		}

		public virtual string text { get; set; }
	}
}
