/*
 * Fades the child Image and Text in over timeTween, holds them for timeVisible and fades them out,
 * while a separate timer calls splash.StartGame after timeDisplayed; a pointer press continues at
 * once instead of waiting.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Multiplayer.Socket.Services;
using Pelsara.Mirage.UI.Windows;
using Pelsara.Primus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Attention : MonoBehaviour, IPointerDownHandler, IEventSystemHandler
{
	[SerializeField]
	private SplashWindow splash;

	[SerializeField]
	private float timeVisible = 3.8f;

	[SerializeField]
	private float timeTween = 0.8f;

	[SerializeField]
	private float timeDisplayed = 5.4f;

	private void Awake()
	{
		Image img = GetComponentInChildren<Image>();
		// A zero-length fade sets alpha to zero immediately so the fade-in starts from invisible;
		// the defaults give 0.8 + 3.8 + 0.8 = 5.4 seconds, the same as timeDisplayed.
		img.DOFade(0f, 0f);
		img.DOFade(1f, timeTween).OnComplete(delegate
		{
			Routine.WaitForSeconds(timeVisible, delegate
			{
				img.DOFade(0f, timeTween);
			});
		});
		Text txt = GetComponentInChildren<Text>();
		txt.DOFade(0f, 0f);
		txt.DOFade(1f, timeTween).OnComplete(delegate
		{
			Routine.WaitForSeconds(timeVisible, delegate
			{
				txt.DOFade(0f, timeTween);
			});
		});
		Routine.WaitForSeconds(timeDisplayed, delegate
		{
			Continue();
		});
	}

	private void Continue()
	{
		splash.StartGame();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Clears every DOTween tween, not only the two fades started here, before handing off.
		DG.Tweening.DOTween.Clear(true);
		Continue();
	}
}
