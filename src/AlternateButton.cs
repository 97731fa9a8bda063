/*
 * Relays pointer down and up from this object to the button inside the referenced BuyButton
 * sub-prefab, and fires that button's click listeners on every pointer release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AlternateButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
	[SerializeField]
    private Pelsara.Mirage.UI.Widgets.Buttons.BuyButtonSubPrefab buttonPrefab;

    public void OnPointerUp(PointerEventData eventData)
    {
        buttonPrefab.Instance.Button.OnPointerUp(eventData);
        buttonPrefab.Instance.Button.onClick.Invoke();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        buttonPrefab.Instance.Button.OnPointerDown(eventData);
    }
}
