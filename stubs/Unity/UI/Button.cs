// Stand-in for the Unity engine (UnityEngine.UI.Button): a click invokes onClick while active and interactable.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Button : Selectable, IPointerClickHandler
	{
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent clickedEvent = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return clickedEvent; }
			set { clickedEvent = value; }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			clickedEvent.Invoke();
		}
	}
}
