/*
 * Plays a random clip from onDragSound each time the DragSelector on the same object selects a new
 * slot. The subscription is made in Awake, and RequireComponent guarantees the selector is
 * present.
 */
using Pelsara.Framework.Audio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(DragSelector))]
public class DragSelectorPlayAudio : MonoBehaviour {

    
	private DragSelector dragSelector;
    [SerializeField]
    private AudioGroup onDragSound;

    // Use this for initialization
    void Awake () {
		dragSelector = GetComponent<DragSelector>();
		dragSelector.OnSelectItemEvent += PlayAudio;
	}
	
	private void PlayAudio (int i)
    {
		// With no audio group assigned, selections stay silent.
		if (onDragSound != null)
        {
            onDragSound.PlayRandom();
        }
    }
}
