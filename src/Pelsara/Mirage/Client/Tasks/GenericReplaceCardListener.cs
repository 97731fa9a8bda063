/*
 * Animates a card-replacement ability result. OnResultActivated finishes at once when GenericValue
 * is null or empty; otherwise Discard picks a sequence by player type. A remote player gets only a
 * short source-tile effect. The local player gets the tile effect, the bin extract view shown, the
 * first card listed in GenericValue animated into the bin, and then the bin hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Windows.Gameplay;
using Pelsara.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
	public class GenericReplaceCardListener : GenericEffectListener
	{
		/// <summary>
		/// Supplies the BinController whose show and hide calls and card anchor drive the local
		/// discard animation.
		/// </summary>
		private ServiceReference<PlayerCardVisualsController> playerCardVisuals;

		[SerializeField] private float abilityToShowTime = 0.5f;
		[SerializeField] private float showToDiscardTime = 0.5f;
		[SerializeField] private float discardToDrawTime = 0.5f;
		[SerializeField] private float drawToHideTime = 0.5f;

		public override bool ShowTrigger
		{
			get { return true; }
		}

		public override void OnResultActivated(GenericAbilityEffectResult gameResult, System.Action onFinished)
		{
			// GenericValue holds comma-separated card ids, and there is nothing to show without
			// it.
			if (string.IsNullOrEmpty(gameResult.GenericValue))
			{
				onFinished.Invoke();
				return;
			}

			Routine.Start(Discard(gameResult, onFinished));
		}

		private IEnumerator Discard(GenericAbilityEffectResult gameResult, System.Action onFinished)
		{
			if (gameResult.Player.GetPlayerType() == PlayerType.RemotePlayer)
			{
				yield return ShowRemotePlayerEffect(gameResult, onFinished);
			}
			else
			{
				yield return ShowLocalPlayerEffect(gameResult, onFinished);
			}
		}

		private IEnumerator ShowLocalPlayerEffect(GenericAbilityEffectResult gameResult, System.Action onFinished)
		{
			// Only the first id is used, as the card to discard; any later ids are ignored here.
			string[] cards = gameResult.GenericValue.Split(',');

			var discardCard = ClientModel<Card>.FromId(cards[0]);

			var discardCardVisuals = visualsService.Reference.GetPersistentCardVisuals((IVisualizableAsCard)discardCard, CardVisuals.Size.Small);

			// The tile effect spans every wait except the tween. With the defaults that is 0.5 +
			// 0.5 + 0.5 = 1.5 seconds; discardToDrawTime is not included.
			float duration = abilityToShowTime + showToDiscardTime + drawToHideTime;
			var animDuration = duration;
			SpawnEffectAtTile(gameResult.SourceTile, VisualEffectsPoolType.GenericCardEffect, 0.1f, 0.0f, animDuration);

			yield return new WaitForSeconds(abilityToShowTime);

			playerCardVisuals.Reference.BinController.ShowExtractCard();

			yield return new WaitForSeconds(showToDiscardTime);

			// Waits for the DOTween tween that moves the card to the bin anchor at 70% scale over
			// discardToDrawTime.
			yield return discardCardVisuals
				.AnimateTo(discardToDrawTime, playerCardVisuals.Reference.BinController.CardAnchor, scale: Vector3.one * 0.7f)
				.WaitForCompletion();

			// onFinished fires before the bin is hidden, so the caller can move on while the hide
			// still follows drawToHideTime later.
			onFinished.Invoke();

			yield return new WaitForSeconds(drawToHideTime);

			playerCardVisuals.Reference.BinController.HideExtractCard();
		}

		private IEnumerator ShowRemotePlayerEffect(GenericAbilityEffectResult gameResult, System.Action onFinished)
		{
			float duration = abilityToShowTime;
			var animDuration = duration;
			SpawnEffectAtTile(gameResult.SourceTile, VisualEffectsPoolType.GenericCardEffect, 0.1f, 0.0f, animDuration);

			// Remote players see only the tile effect; finishing waits 0.3 seconds past its
			// length, which is 0.8 seconds with the defaults.
			yield return new WaitForSeconds(abilityToShowTime + 0.3f);

			onFinished.Invoke();
		}
	}
}
