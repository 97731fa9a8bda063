/*
 * Plays the assigned damage particle whenever a TileObjectDamaged result arrives for this task's
 * tile object. The listener is registered on initialize and removed on reset.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public sealed class PlayDamageAnimationTask : TileObjectResultTask
    {
        [SerializeField]
        private ParticleSystem damageParticle;

        private ServiceReference<VisualsManager> visualsManager;
        private ServiceReference<IGameService> gameService;

        protected override void OnInitialize()
        {
            GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
            // IsResultForMe limits the handler to damage dealt to this task's own tile object.
            resultQueue.AddResultListener<TileObjectDamaged>(OnTileObjectDamaged, IsResultForMe);
        }

        public override void OnReset()
        {
            GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
            resultQueue.RemoveResultListener<TileObjectDamaged>(OnTileObjectDamaged, IsResultForMe);
        }

        /// <summary>
        /// This handler takes no finish callback, unlike the other tasks' handlers.
        /// </summary>
        private void OnTileObjectDamaged(TileObjectDamaged gameResult)
        {
            // The particle is optional; when none is assigned, damage has no particle effect here.
            if (damageParticle != null)
            {
                damageParticle.Play();
            }
        }
    }
}
