/*
 * Keeps the frozen-state visual on one tile object in step with freeze results. OnInitialize
 * subscribes to froze, defroze and destroyed results filtered by IsResultForMe, plus game end for
 * everyone. OnReset removes the same handlers and clears the visual, so the two must be paired. At
 * most one frozen effect is held at a time: a freeze replaces any current one, while defreeze,
 * destruction and game end play the end effect and then despawn it. The handlers pass onFinished
 * through, so the result queue waits for the start or end animation.
 */
namespace Pelsara.Mirage.Client.Tasks
{
    using System;
    using Framework.Audio;
    using Framework.Core.ServiceLocator;
    using Board;
    using Graphics;
    using Graphics.AbilityGraphics;
    using Client;
    using Mirage.Pooling;
    using Pelsara.Pooling;
    using UI.Windows.Gameplay;
    using Client.Results;
    using UnityEngine;
    using Promises;

    public class FrozenEffectListener : TileObjectResultTask
    {
        private ServiceReference<VisualsManager> visualsManager;
        private ServiceReference<IGameService> gameService;
        
        [SerializeField] private AudioContext defrozeAudio;
        
        /// <summary>
        /// The spawned frozen-state object, null whenever no frozen visual is shown.
        /// playFreezeEffect is its component and is cleared along with it.
        /// </summary>
        private PoolMember frozenEffect;
        private PlayFreezeEffect playFreezeEffect;

        protected override void OnInitialize()
        {
            GameResultQueue gameResultQueue = gameService.Reference.GameResultQueue;
            
            gameResultQueue.AddResultListener<TileObjectFroze>(OnTileObjectFroze, IsResultForMe);
            gameResultQueue.AddResultListener<TileObjectDefroze>(OnTileObjectDefroze, IsResultForMe);

            gameResultQueue.AddResultListener<TileObjectDestroyed>(OnTileObjectDestroyed, IsResultForMe);
            // GameEnded is registered without the IsResultForMe filter, and its handler takes no
            // callback. Every listener therefore reacts to game end without holding up the queue.
            gameResultQueue.AddResultListener<GameEnded>(OnGameEnded);
        }

        public override void OnReset()
        {
            var gameResultQueue = gameService.Reference.GameResultQueue;

            gameResultQueue.RemoveResultListener<TileObjectFroze>(OnTileObjectFroze, IsResultForMe);
            gameResultQueue.RemoveResultListener<TileObjectDefroze>(OnTileObjectDefroze, IsResultForMe);
            gameResultQueue.RemoveResultListener<TileObjectDestroyed>(OnTileObjectDestroyed, IsResultForMe);

            gameResultQueue.RemoveResultListener<GameEnded>(OnGameEnded);

            DespawnFrozenEffect();
        }

        private void OnTileObjectFroze(TileObjectFroze gameResult, Action onFinished)
        {
            DisplayFrozenEffect(onFinished);
        }

        public void DisplayFrozenEffect(Action onFinished)
        {
            // Clears any previous frozen effect first so a second freeze does not leave two
            // visuals. This also plays defrozeAudio if an effect was showing.
            DespawnFrozenEffect();

            Vector3 position = Vector3.zero;

            if (tileObject is Unit)
            {
                UnitVisuals unitVisuals = visualsManager.Reference.GetUnitVisuals(tileObject as Unit);
                
                // A dead unit gets no effect, and onFinished is called right away.
                if (!unitVisuals.Item.IsAlive)
                {
                    onFinished();
                    return;
                }

                position = unitVisuals.WorldPosition;
            }
            else if (tileObject is Hero)
            {
                HeroVisuals heroVisuals = visualsManager.Reference.GetHeroVisuals(tileObject as Hero);
                
                if (!heroVisuals.Item.IsAlive)
                {
                    onFinished();
                    return;
                }

                position = heroVisuals.WorldPosition;
            }

            // If tileObject is neither a Unit nor a Hero, position stays Vector3.zero and the
            // effect spawns at the world origin.
            frozenEffect = SimplePool.SpawnType(VisualEffectsPoolType.FrozenState, position);
            playFreezeEffect = frozenEffect.GetComponent<PlayFreezeEffect>();
            playFreezeEffect.TriggerStartEffect(onFinished);
        }

        private void OnTileObjectDestroyed(TileObjectDestroyed gameResult, Action onFinished)
        {
            // Destruction ends the frozen visual the same way a defreeze does, so the visual does
            // not outlast the object.
            PlayDefreezeEffect().Done(onFinished);
        }

        private void OnTileObjectDefroze(TileObjectDefroze gameResult, Action onFinished)
        {
            PlayDefreezeEffect().Done(onFinished);
        }

        private void OnGameEnded(GameEnded gameresult)
        {
            // The returned promise is ignored here; the end effect still plays and then despawns.
            PlayDefreezeEffect();
        }

        private IPromise PlayDefreezeEffect()
        {
            Promise promise = new Promise();
            
            // Safety net
            if (playFreezeEffect == null)
            {
                // With no end effect to play, the promise resolves at once, so handlers chained
                // with Done still finish.
                DespawnFrozenEffect();
                promise.Resolve();
            }
            else
            {
                playFreezeEffect.TriggerEndEffect(() =>
                {
                    DespawnFrozenEffect();
                    promise.Resolve();
                });
            }
            
            return promise;
        }


        private void DespawnFrozenEffect()
        {
            if (frozenEffect == null)
            {
                return;
            }

            // Because of the early return, defrozeAudio plays only when an effect was showing,
            // including when a new freeze replaces an old one.
            if (defrozeAudio != null)
            {
                defrozeAudio.Play();
            }

            frozenEffect.Despawn();
            // Clearing both references makes later despawn or defreeze calls take the early-return
            // or resolve-at-once paths.
            frozenEffect = null;
            playFreezeEffect = null;
        }
    }
}
