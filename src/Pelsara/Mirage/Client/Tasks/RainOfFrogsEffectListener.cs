/*
 * Plays rain of frogs. A global effect at the origin lasts the whole sequence, then each affected
 * tile gets a falling toad after its own random delay. An impact effect follows on each tile,
 * offset by that same delay. Toads use a separate effect and face the other way when the result's
 * player is the remote player. The finish callback runs after fixed waits, while per-tile routines
 * may still be in their delays.
 */
using System.Collections;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class RainOfFrogsEffectListener : GenericEffectListener
    {
        /// <summary>
        /// This is the upper bound of each tile's random fall delay, and the impacts reuse the same
        /// delay so each impact follows its own toad.
        /// </summary>
        [SerializeField] float toadFallMaxDelay;
        /// <summary>
        /// Extra lifetime each toad keeps after the impact phase before its effect ends.
        /// </summary>
        [SerializeField] float toadFadeDelay;
        ServiceReference<VisualsManager> visualsManager;
        ServiceReference <AbilityEffectsService> abilityEffectsService;
        [SerializeField] float effectToToadTime = 1f;
        [SerializeField] float toadToImpactTime = 1f;
        [SerializeField] float impactToFinishTime = 1f;
        public override bool ShowTrigger {
            get {
                return true;
            }
        }

        public override void OnResultActivated (GenericAbilityEffectResult gameResult, System.Action onFinished)
        {
            Routine.Start (ShowEffect (gameResult, onFinished));
        }

        IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, System.Action onFinished)
        {
            // The global effect covers all three phases, 3 s with defaults.
            var duration = effectToToadTime + toadToImpactTime + impactToFinishTime;
            SpawnEffectAtPosition(Vector3.zero, VisualEffectsPoolType.RainOfFrogs, 0.1f, 0f, duration);
            yield return new WaitForSeconds (effectToToadTime);
            Vector3[] targetPositions = new Vector3[gameResult.AffectedTiles.Length];
            // Delays are stored so that each impact later lags by the same amount as its toad.
            float[] delays = new float[gameResult.AffectedTiles.Length];
            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                targetPositions [i] = visualsManager.Reference.GetTileVisuals (gameResult.AffectedTiles [i]).transform.position;
                delays [i] = Random.Range (0f, toadFallMaxDelay);
                // The toad's variant and facing depend on whether the result's player is the
                // remote player.
                Routine.Start(ShowToadEffect(targetPositions[i], delays[i], gameResult.Player.GetPlayerType() == PlayerType.RemotePlayer));
            }

            yield return new WaitForSeconds (toadToImpactTime);

            for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
            {
                Routine.Start(ShowImpactEffect(targetPositions[i], delays[i]));
            }

            yield return new WaitForSeconds (impactToFinishTime);

            onFinished ();
        }

        IEnumerator ShowToadEffect(Vector3 position, float delay, bool isRemotePlayer)
        {
            yield return new WaitForSeconds (delay);
            var effect = VisualEffectsPoolType.RainOfFrogsToad;
            if(isRemotePlayer)
            {
                effect = VisualEffectsPoolType.RainOfFrogsToadRemote;
            }
            var direction = Vector3.forward;
            if(isRemotePlayer)
            {
                direction = -Vector3.forward;
            }
            // Toad lifetime shrinks by its own delay so all toads end together: with defaults and
            // a 0.3 s delay, 1 + 1 - 0.3 = 1.7 s plus toadFadeDelay. A point one unit along the
            // facing direction is passed as well, which is behind the tile for the remote player.
            SpawnEffectAtPosition(position, effect, 0f, 0f, impactToFinishTime + toadToImpactTime - delay + toadFadeDelay, true, position+direction);
        }

        IEnumerator ShowImpactEffect(Vector3 position, float delay)
        {
            yield return new WaitForSeconds (delay);
            // Each impact uses the generic spawn shape for a fixed 1 s.
            SpawnEffectAtPosition(position, VisualEffectsPoolType.GenericSpawnShape, 0f, 0f, 1f);
        }
    }
}
