// Stand-in for the Unity engine (UnityEngine.UI layout: LayoutGroup, GridLayoutGroup, LayoutElement, LayoutRebuilder): state only, no layout maths.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
	}

	public class LayoutElement : UIBehaviour
	{
		public LayoutElement()
		{
			preferredWidth = -1f;
		}

		public float preferredWidth { get; set; }
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}
	}
}
