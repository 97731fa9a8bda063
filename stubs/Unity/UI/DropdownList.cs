// Stand-in for the Unity engine's dropdown list (what a tapped Dropdown or TMP_Dropdown shows): a "Dropdown List" child with one button "Item N" per option; tapping one picks it.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	internal static class DropdownList
	{
		private const string ListName = "Dropdown List";

		internal static void Toggle(Selectable owner, List<string> options, Action<int> choose)
		{
			Transform open = owner.transform.Find(ListName);
			if (open != null)
			{
				Object.Destroy(open.gameObject);
				return;
			}
			GameObject list = new GameObject(ListName, typeof(RectTransform));
			list.transform.SetParent(owner.transform, false);
			for (int i = 0; i < options.Count; i++)
			{
				int index = i;
				GameObject item = new GameObject("Item " + i, typeof(RectTransform));
				item.transform.SetParent(list.transform, false);
				item.AddComponent<Text>().text = options[i];
				item.AddComponent<Button>().onClick.AddListener(delegate
				{
					Object.Destroy(list);
					choose(index);
				});
			}
		}
	}
}
