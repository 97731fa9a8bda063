using System;
using System.Collections;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    /// <summary>
    /// Ability trigger = Heal
    /// Animation = Area appears on the tile around the source tile and affects effects affected tiles effects. Duration is set as a fixed delay time.
    /// Amount = The Affected amount is shown as a popup on the affected tiles
    /// </summary>
    public class GenericAreaHealListener : GenericEffectListener
	{
		[SerializeField] private float areaToImpactTime = 0.4f;
		[SerializeField] private float impactToPopupTime = 0.3f;
		[SerializeField] private float popupToFinishTime = 0.2f;



		// Properties
		public override bool ShowTrigger => true;



		// Public methods
		public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			if (gameResult.AffectedTiles.Length <= 0)
			{
				onFinished();
				return;
			}
			Routine.Start(ShowEffect(gameResult, onFinished));
		}



		// Private methods
		private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
		{
			// The area position comes from GetStartPosition, not directly from the source tile's
			// visuals.
			Vector3 startPosition = GetStartPosition(gameResult);

			// Start area effect
			SpawnEffectAtPosition(startPosition, VisualEffectsPoolType.GenericHealArea);

			yield return new WaitForSeconds(areaToImpactTime);

			for (var i = 0; i < gameResult.AffectedTiles.Length; ++i)
			{
				SpawnEffectAtTile(gameResult.AffectedTiles[i], VisualEffectsPoolType.HealEffectAffected);
			}

			yield return new WaitForSeconds(impactToPopupTime);

			for (var i = 0; i < gameResult.AffectedTiles.Length; ++i)
			{
				// Positions are looked up again after the wait, not cached. AffectedTileData must
				// line up index for index with AffectedTiles.
				var targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
				var amount = gameResult.AffectedTileData[i].amount;
				ShowIconPopup(EffectIconPoolType.Heal, targetPosition, amount);
			}

			// With the defaults onFinished comes 0.4 + 0.3 + 0.2 = 0.9 seconds after the start.
			yield return new WaitForSeconds(popupToFinishTime);
			onFinished();
		}
	}
}
