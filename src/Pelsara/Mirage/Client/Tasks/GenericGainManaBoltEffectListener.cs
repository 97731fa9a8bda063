/*
 * Shows mana being gained. After an optional building animation on the source tile, it launches
 * GenericAmount effect-and-bolt sequences, one every timeBetweenEffects, each flying from the
 * source tile to the acting player's mana display. Each sequence marks mana as pending on the
 * matching display and raises the mana value when its bolt's finish event fires. It also spawns a
 * gain effect at the display after boltDuration. ShowEffect calls onFinished lastBoltToFinish
 * after starting the last sequence, so sequences outlive the reported finish: with defaults each
 * takes 1.5 seconds, while onFinished comes 0.3 seconds after the last start.
 */
namespace Pelsara.Mirage.Client.Tasks
{
    using System;
    using System.Collections;
    using Board;
    using Client.Results;
    using Configs.Players;
    using Graphics.AbilityGraphics;
    using Pelsara.Pooling;
    using Mirage.Pooling;  
    using Framework.Audio;
    using Framework.Core.ServiceLocator;
    using Board;
    using UI.Windows.Gameplay;
    using UnityEngine;
    using Framework.Routines;

    public class GenericGainManaBoltEffectListener : GenericEffectListener
    {
        private ServiceReference<IGrid> grid;
        
        [SerializeField] private AudioContext manaSpellAudio;
        [SerializeField] private AudioGroup manaGainReleaseAudio;
        [SerializeField] private AudioContext manaGainTravelAudio;

        private Vector3[] offsets = new[]
        {
            Vector3.zero,
            new Vector3(0.2f, 0, 0.2f),
            new Vector3(-0.2f, 0, 0.2f)
        };

        [SerializeField] private float buildingAnimationToEffectTime = 0.5f;
        [SerializeField] private float timeBetweenEffects = 0.3f;
        [SerializeField] private float effectToBoltTime = 0.5f;
        [SerializeField] private float boltDuration = 1.0f;
        [SerializeField] private float lastBoltToFinish = 0.3f;

        public override bool ShowTrigger
        {
            get { return true; }
        }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Framework.Routines.Routine.Start(ShowEffect(gameResult, onFinished));
        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // SourceTile is read without a null check, so it must be set. The animation and its
            // delay apply only when a building stands on that tile.
            if (gameResult.SourceTile.Building != null)
            {
                TriggerBuildingAbilityAnimation(gameResult.SourceTile);
                yield return new WaitForSeconds(buildingAnimationToEffectTime);
            }

            int currentOffset = 0;
            
            for (int i = 0; i < gameResult.GenericAmount; i++)
            {
                // offsets.Length - 1 is 2, so currentOffset values 0, 1, 2, 3 pick entries 0, 1,
                // 0, 1, alternating between no offset and (0.2, 0, 0.2). Each sequence runs as its
                // own routine, so the sequences overlap.
                Framework.Routines.Routine.Start(ShowEffectToBolt(gameResult, offsets[currentOffset % (offsets.Length - 1)]));
                // With GenericAmount 3 and defaults, sequences start at 0, 0.3 and 0.6 seconds and
                // onFinished comes at 0.9. With GenericAmount 0 the loop is skipped and onFinished
                // follows at once.
                float waitTime = i == gameResult.GenericAmount - 1 ? lastBoltToFinish : timeBetweenEffects;
                yield return new WaitForSeconds(waitTime);

                currentOffset++;
            }

            onFinished();
        }

        private IEnumerator ShowEffectToBolt(GenericAbilityEffectResult gameResult, Vector3 offset)
        {
            Vector3 position = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
            
            PoolMember spawnedObject;
            SpawnEffectAtPosition(out spawnedObject, position + offset, VisualEffectsPoolType.GenericGainManaEffect);
            yield return new WaitForSeconds(effectToBoltTime);

            // The bolt starts from the anchor exposed by the spawned effect's PositionGetter, read
            // after effectToBoltTime, rather than from the tile position.
            Vector3 boltStartPosition = spawnedObject.GetComponent<PositionGetter>().ExposedPosition.position;
            
            PlayerType playerType = gameResult.Player.GetPlayerType();

            Vector3 playerPosition = GetWorldPositionFromUI(playerType);
            ManaDisplayController manaDisplayController = abilityService.Reference.LocalManaDisplayController;

            // The local display is the default; only the remote player switches to the remote one.
            if (playerType == PlayerType.RemotePlayer)
            {
                manaDisplayController = abilityService.Reference.RemoteManaDisplayController;
            }

            // Pending mana is added before the bolt flies. IncreaseManaValue is hooked to that
            // bolt's finish event, so each sequence makes one call to each.
            manaDisplayController.AddPendingMana();
            
            FireBolt(boltStartPosition, playerPosition, VisualEffectsPoolType.GenericGainManaBolt, 0.5f, 0.1f, 0f, boltDuration, 2f).OnFinishedEvent += manaDisplayController.IncreaseManaValue;

            // The gain effect is timed separately from the bolt's own finish event, using the same
            // boltDuration.
            Framework.Routines.Routine.WaitForSeconds(boltDuration, () =>
            {
                SpawnEffectAtPosition(playerPosition, VisualEffectsPoolType.GenericManaGain);
            });
        }
    }
}
