// Stand-in for the Unity engine (UnityEngine.UI layout: LayoutGroup, GridLayoutGroup, HorizontalLayoutGroup, LayoutElement, LayoutRebuilder): state
// only; the one layout maths is ForceRebuildLayoutImmediate of a HorizontalLayoutGroup, which sets its active children in a row of equal cells over
// its width, each at its cell's centre (as Unity's with child force expand width, centred).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
	}

	public class HorizontalLayoutGroup : LayoutGroup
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
			if (layoutRoot.GetComponent<HorizontalLayoutGroup>() == null)
			{
				return;
			}
			List<Transform> children = layoutRoot.Cast<Transform>().Where(child => child.gameObject.activeSelf).ToList();
			float cellWidth = layoutRoot.rect.width / children.Count;
			for (int i = 0; i < children.Count; i++)
			{
				Vector3 position = children[i].localPosition;
				children[i].localPosition = new Vector3(layoutRoot.rect.xMin + (i + 0.5f) * cellWidth, position.y, position.z);
			}
		}
	}
}
