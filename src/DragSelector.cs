/*
 * Turns presses and drags over this RectTransform into an index among numberOfItems equal-width
 * slots. It raises select and deselect events as the slot under the pointer changes. A short press
 * without any drag raises a click event, and upward movement past pickingDistance raises a pick
 * event. OnPointerDown resets the state and starts a 0.2 second timer that clears clickPossible,
 * and OnDrag or OnPointerUp stop that timer. After a pick, the selection stays frozen until the
 * next press. IsTouchAllowed filters every pointer callback, and SetNumberOfItems must have been
 * called for slot indices and popup placement to mean anything.
 */
using Pelsara.Framework.Routines;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragSelector : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
	public event Action<int> OnClickItemEvent;
	public event Action<int> OnSelectItemEvent;
	public event Action<int> OnDeselectItemEvent;
	public event Action<PointerEventData, int> OnItemPickedEvent;

	[SerializeField]
	private float popupDistanceFromBorder = 500;
	[SerializeField]
	private float pickingDistance = 100;

	[SerializeField]
	private RectTransform selectedPopupAnchor;
	public RectTransform SelectedPopupAnchor { get { return selectedPopupAnchor; } }

	[SerializeField]
	private bool allowMultiTouch = true;
	[SerializeField]
	private List<int> allowedTouchIndices;

	/// <summary>
	/// Once true, UpdateSelection returns at once and release or focus loss no longer raises a
	/// deselect.
	/// </summary>
	private bool picked = false;
	/// <summary>
	/// -1 means no allowed pointer is held. Otherwise it holds the pointer id that IsTouchAllowed
	/// compares against when multi-touch is off.
	/// </summary>
	private int activeTouch = -1;
	private RectTransform rectTransform;
	private int selectedItem = -1;
	private int numberOfItems = 0;
	private bool clickPossible = false;
	private Routine clickTimeoutRoutine;

	private void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
	}

	public void SetNumberOfItems(int number)
	{
		numberOfItems = number;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!IsTouchAllowed(eventData.pointerId))
			return;

		picked = false;
		activeTouch = eventData.pointerId;
		selectedItem = -1;
		UpdateSelection(eventData);
		clickPossible = true;
		// A release within 0.2 seconds with no drag in between counts as a click. When the timer
		// runs out first, no click is raised.
		clickTimeoutRoutine = Routine.WaitForSeconds(0.2f, () => clickPossible = false);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!IsTouchAllowed(eventData.pointerId))
			return;

		activeTouch = -1;
		if (!picked)
		{
			DeselectItem();
		}

		if (clickPossible)
		{
			// On a plain tap this receives the slot chosen at press time, or -1 if the press point
			// could not be mapped into the rect.
			if (OnClickItemEvent != null)
				OnClickItemEvent(selectedItem);

			clickPossible = false;
			if (clickTimeoutRoutine != null)
				clickTimeoutRoutine.Stop();
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (!IsTouchAllowed(eventData.pointerId))
			return;

		UpdateSelection(eventData);

		if (clickPossible)
		{
			clickPossible = false;
			if (clickTimeoutRoutine != null)
				clickTimeoutRoutine.Stop();
		}
	}

	private void UpdateSelection(PointerEventData eventData)
	{
		if (picked)
		{
			return;
		}

		// Screen y grows upward, so this measures upward travel from the press point. For example,
		// a press at y 300 that is now at y 420 has moved 120, which is more than 100, so the item
		// is picked and selection stops.
		if (eventData.position.y - eventData.pressPosition.y > pickingDistance)
		{
			picked = true;
			PickItem(eventData);
			return;
		}

		Vector2 positionNormalized, position;
		int newSelectedItem = selectedItem;
		bool notifyNewSelection = false;

		bool success = GetPointerPositionInRect(rectTransform, eventData, out positionNormalized, out position);

		// The slot only changes when the pointer is still or moving mostly sideways or downward. A
		// delta of (12, 1) passes because 1 < 2, while a delta of (3, 5) fails because 5 is not
		// below 0.5.
		if (eventData.delta.sqrMagnitude < float.Epsilon ||
		    eventData.delta.y < Mathf.Abs(eventData.delta.x / 6))
		{
			if (success)
			{
				// A normalized x of 0.62 with 4 items gives floor(2.48) = 2.
				newSelectedItem = Mathf.FloorToInt(positionNormalized.x * numberOfItems);
			}
				
			notifyNewSelection = newSelectedItem != selectedItem;
			if (notifyNewSelection)
			{
				// The deselect runs before selectedItem is overwritten, so its event receives the
				// previous index.
				DeselectItem();
				selectedItem = newSelectedItem;
			}
		}

		// The popup is centered on the slot in local space. With slot 2 of 4, pivot 0.5 and width
		// 800, x = (0.625 - 0.5) * 800 = 100. It is then kept popupDistanceFromBorder inside each
		// edge, and y stays at the pointer's local y.
		position.x = ((newSelectedItem + 0.5f) / numberOfItems - rectTransform.pivot.x) * rectTransform.sizeDelta.x;
		position.x = Mathf.Clamp(position.x, rectTransform.rect.xMin + popupDistanceFromBorder, rectTransform.rect.xMax - popupDistanceFromBorder);
		selectedPopupAnchor.anchoredPosition = position;

		// The select event fires after the anchor has moved, so listeners see the popup already in
		// place.
		if (notifyNewSelection)
		{
			SelectItem(newSelectedItem);
		}
	}

	private void SelectItem(int newSelectedItem)
	{
		if (OnSelectItemEvent != null)
			OnSelectItemEvent(newSelectedItem);
	}

	private void DeselectItem()
	{
		if (OnDeselectItemEvent != null)
			OnDeselectItemEvent(selectedItem);
	}

	private void PickItem(PointerEventData eventData)
	{
		if (OnItemPickedEvent != null)
			OnItemPickedEvent(eventData, selectedItem);
	}

	/// <summary>
	/// Maps the screen point into the rect and normalizes it as local / size + pivot, so 0 is the
	/// left edge and 1 the right. With pivot 0.5, width 800 and local x -200, the result is 0.25.
	/// When the mapping fails, the normalized value stays zero.
	/// </summary>
	private bool GetPointerPositionInRect(RectTransform rectTransform, PointerEventData eventData, out Vector2 positionNormalized, out Vector2 position)
	{
		var success = RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out position);
		positionNormalized = new Vector2();
		if (success)
		{
			positionNormalized.x = position.x / rectTransform.sizeDelta.x + rectTransform.pivot.x;
			positionNormalized.y = position.y / rectTransform.sizeDelta.y + rectTransform.pivot.y;
		}

		return success;
	}

	/// <summary>
	/// With multi-touch off, only the pointer that began the current press passes while one is
	/// held. A non-empty allowedTouchIndices accepts only the ids it lists, and an empty list
	/// accepts all.
	/// </summary>
	private bool IsTouchAllowed(int index)
	{
		if (!allowMultiTouch && activeTouch != -1 &&
			index != activeTouch)
		{
			return false;
		}

		if (allowedTouchIndices.Count > 0 &&
			!allowedTouchIndices.Contains(index))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The focus argument is not checked, so this deselects on both gaining and losing focus unless
	/// an item has been picked.
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		if(!picked)
		{
			DeselectItem();
		}

	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if(!picked)
		{
			DeselectItem();
		}
	}


}
