/*
 * Plays a pop-in of the notification and its exclamation mark each time the object is enabled,
 * then a repeating pulse on the exclamation mark. Both sequences are built once in Start with
 * auto-kill off so they can be restarted. The open sequence starts the loop when it completes.
 * OnDisable completes and stops both so the scales settle at their end values.
 */
using DG.Tweening;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
	public class NotificationAnimation : MonoBehaviour
	{
		private Sequence openSequence;
		private Sequence loopSequence;

		[SerializeField]
		private Transform exclamation;

		private void Start()
		{
			openSequence = DOTween.Sequence();
			openSequence.SetAutoKill(false);
			// Zero-length tweens at time 0 snap both transforms to zero, so each restart begins
			// from hidden.
			openSequence.Insert(0, transform.DOScale(Vector3.zero, 0));
			openSequence.Insert(0, exclamation.DOScale(Vector3.zero, 0));
			openSequence.Insert(0.1f, transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
			openSequence.Insert(0.35f, exclamation.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
			openSequence.OnComplete(OnOpenComplete);

			loopSequence = DOTween.Sequence();
			loopSequence.SetAutoKill(false);
			loopSequence.SetLoops(-1);
			loopSequence.Insert(0, exclamation.DOScale(Vector3.one, 0));
			// Each cycle grows to 1.2 over 0.75 s starting at 0.5 s and shrinks back over 1.15 s
			// starting at 1.5 s. The appended 0.5 s pause makes one cycle 3.15 s long.
			loopSequence.Insert(0.5f, exclamation.DOScale(Vector3.one * 1.2f, 0.75f).SetEase(Ease.InOutSine));

			loopSequence.Insert(1.5f, exclamation.DOScale(Vector3.one, 1.15f).SetEase(Ease.InOutSine));

			loopSequence.AppendInterval(0.5f);
		}

	    public void OnDisable()
	    {
			// The loop is completed first and then paused, so it stops at its final scale instead
			// of mid-pulse.
			loopSequence.Complete();
			loopSequence.Pause();
			openSequence.Complete();
	    }

	    public void OnEnable()
	    {
			openSequence.Restart(true);
	    }

		private void OnOpenComplete()
		{
			loopSequence.Restart(true);
		}
	}
}
