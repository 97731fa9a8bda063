/*
 * Turns pointer events on its object into two events, onClick and onPointerDown, and tracks
 * whether the pointer is over the object and pressed. A listener added to onPointerDown while the
 * pointer is already pressed over the object is invoked at once, so it sees a press that began
 * before it subscribed. Both tracking flags are cleared whenever the component is enabled or
 * disabled.
 */
using System;
using UnityEngine.EventSystems;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
	public class ContinueInput : UnityEngine.MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler
	{
		private bool pointerIsOver;
		private bool pointerIsDown;

		public event Action onClick
		{
			add { this.onClickHandler += value; }
			remove { this.onClickHandler -= value; }
		}

		public event Action onPointerDown
		{
			add
			{
				if (pointerIsDown && pointerIsOver) value.Dispatch();
				this.onPointerDownHandler += value;
			}
			remove
			{
				this.onPointerDownHandler -= value;
			}
		}
		
		/// <summary>
		/// Unity also calls a method with this name when the component is reset in the editor.
		/// </summary>
		private void Reset()
		{
			this.pointerIsOver = false;
			this.pointerIsDown = false;
		}

		private void OnDisable()
		{
			Reset();
		}

		private void OnEnable()
		{
			Reset();
		}

		private event Action onClickHandler;
		private event Action onPointerDownHandler;
		
		public void OnPointerClick(PointerEventData eventData)
		{
			this.onClickHandler.Dispatch();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// The flag is set before dispatch, so both current listeners and later subscribers see
			// the press.
			pointerIsDown = true;
			this.onPointerDownHandler.Dispatch();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			pointerIsDown = false;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			pointerIsOver = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			pointerIsOver = false;
		}
	}
}
