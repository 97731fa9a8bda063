// Stand-in for the Unity engine (UnityEngine.UI.Selectable): interactable state; a CanvasGroup above can turn it off.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public Selectable()
		{
			interactable = true;
		}

		public bool interactable { get; set; }

		public Graphic targetGraphic { get; set; }

		public virtual bool IsInteractable()
		{
			if (!interactable)
			{
				return false;
			}
			for (Transform parent = transform; parent != null; parent = parent.parent)
			{
				CanvasGroup group = parent.GetComponent<CanvasGroup>();
				if (group != null && group.enabled)
				{
					if (!group.interactable)
					{
						return false;
					}
					if (group.ignoreParentGroups)
					{
						break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Both pointer handlers are empty here, unlike Unity, where a press selects the object and
		/// shows the pressed state.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
		}
	}
}
