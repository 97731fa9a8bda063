/*
 * Animates a Boosting Elixer result in timed stages centred on the first affected tile. The stages
 * are: an elixir effect there, chains from it to each other affected tile, a heal effect on every
 * affected tile, heal popups, and finally onFinished. Tile positions are cached in positions as
 * they are first needed and reused by the later stages. Each stage waits on its own serialized
 * delay, so with the defaults of 1 second each the callback fires about 4 seconds after
 * activation.
 */
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
	public class BoostingElixerEffectListener : GenericEffectListener
	{
        [SerializeField]
        private float effectToChainTime = 1f;
        [SerializeField]
        private float chainsDuration = 1f;
        [SerializeField]
        private float chainsToHealTime = 1f;
        [SerializeField]
        private float healToPopupTime = 1f;
        [SerializeField]
        private float popupToFinishTime = 1f;

        public override bool ShowTrigger => true;

        override public void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			Routine.Start(ShowEffect(gameResult, onFinished));
		}

		private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			Vector3[] positions = new Vector3[gameResult.AffectedTiles.Length];
			// The first affected tile is the chain hub. Its position is filled here and the rest
			// in the chain loop, before any later loop reads them.
			positions[0] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[0]).transform.position;
			SpawnEffectAtPosition(positions[0], VisualEffectsPoolType.BoostingElixer, 0.1f, 0f, 2.5f);

			yield return new WaitForSeconds(effectToChainTime);
			// The loop starts at 1 because tile 0 is the hub. With three tiles, chains run from
			// tile 0 to tile 1 and from tile 0 to tile 2.
			for (int i = 1; i < gameResult.AffectedTiles.Length; i++)
			{
				positions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
				float duration = chainsDuration;
				SpawnChains(positions[0], positions[i], VisualEffectsPoolType.KindredsGraceChain, 0.2f, 0.2f, 0f, duration);
			}

			yield return new WaitForSeconds(chainsToHealTime);
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				SpawnEffectAtPosition(positions[i], VisualEffectsPoolType.HealEffectAffected, 0.1f);
			}

			yield return new WaitForSeconds(healToPopupTime);
			for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
			{
				ShowIconPopup(EffectIconPoolType.Heal,positions[i], gameResult.AffectedTileData[i].amount);
			}

			yield return new WaitForSeconds(popupToFinishTime);
			onFinished();
		}

    }
}
