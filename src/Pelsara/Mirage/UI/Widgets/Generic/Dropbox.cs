/*
 * Lets a UI area react to dragged objects that carry a T component, raising enter and exit events
 * as a drag passes over and a drop event on release. draggedObject remembers the object that
 * entered while dragging. If the pointer leaves after a drag ends with no OnDrop received,
 * OnPointerExit replays a drop with that object. Every event is raised only when pointerDrag has a
 * T.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
	/// <summary>
	/// Used to allow containers to be droppable.
	/// </summary>
	public class Dropbox<T> : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler where T : MonoBehaviour
	{
		public delegate void PointerDelegate(PointerEventData eventData, T targetObject);

		public event PointerDelegate OnDropEvent;
		public event PointerDelegate OnItemDragEnter;
		public event PointerDelegate OnItemDragExit;

		/// <summary>
		/// Set on drag enter and cleared on drop or on a dragging exit. Non-null means a dragged
		/// object entered and has neither left nor been dropped.
		/// </summary>
		private GameObject draggedObject;

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (eventData.dragging)
			{
				draggedObject = eventData.pointerDrag;
				DispatchOnItemDragEnter(eventData);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			// The drag ended over this area without a drop callback. The flags are restored so the
			// drop handlers see a normal drop, then they are reset.
			if (!eventData.dragging && draggedObject != null)
			{
				eventData.dragging = true;
				eventData.pointerDrag = draggedObject;
				OnDrop(eventData);
				eventData.pointerDrag = null;
				eventData.dragging = false;
			}

			// After that replay, dragging is false again, so no exit event follows the replayed
			// drop.
			if (eventData.dragging)
			{
				draggedObject = null;
				DispatchOnItemDragExit(eventData);
			}
		}

		public void OnDrop(PointerEventData eventData)
		{
			DispatchOnDropEvent(eventData);
			draggedObject = null;
		}

		private void DispatchOnDropEvent(PointerEventData eventData)
		{
			// This expects a non-null pointerDrag, because a component is read from it.
			T result = eventData.pointerDrag.GetComponent<T>();
			if (result != null && OnDropEvent != null)
			{
				// A drop from an object that never entered here first raises the enter event, so
				// listeners always get enter before drop.
				if (eventData.pointerDrag != draggedObject)
				{
					OnPointerEnter(eventData);
				}

				OnDropEvent(eventData, result);
			}
		}

		private void DispatchOnItemDragEnter(PointerEventData eventData)
		{
			T result = eventData.pointerDrag.GetComponent<T>();
			if (result != null && OnItemDragEnter != null)
			{
				OnItemDragEnter(eventData, result);
			}
		}

		private void DispatchOnItemDragExit(PointerEventData eventData)
		{
			T result = eventData.pointerDrag.GetComponent<T>();
			if (result != null && OnItemDragExit != null)
			{
				OnItemDragExit(eventData, result);
			}
		}
	}
}
