/*
 * Reacts to this object's destruction result by playing a death sound and returning the unit's
 * visuals. The listener is added on initialize and removed on reset with the same callback and
 * filter pair.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics;
using Pelsara.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class PlayDeathAnimationTask : TileObjectResultTask
    {
        ServiceReference<VisualsManager> visualsManager;
        ServiceReference<IGameService> gameService;
        [SerializeField] AudioContext deathAudio;
        ServiceReference<IAudioService> audioManager;

        protected override void OnInitialize()
        {
            GameResultQueue gameResultQueue = gameService.Reference.GameResultQueue;
            gameResultQueue.AddResultListener<TileObjectDestroyed>(OnTileObjectDestroyed, IsResultForMe);
        }
        public override void OnReset()
        {
            GameResultQueue gameResultQueue = gameService.Reference.GameResultQueue;
            gameResultQueue.RemoveResultListener<TileObjectDestroyed>(OnTileObjectDestroyed, IsResultForMe);
        }

        private void OnTileObjectDestroyed(TileObjectDestroyed gameResult)
        {
            deathAudio.Play(0);
            UnitVisuals unitVisuals = visualsManager.Reference.GetUnitVisuals(gameResult.Unit);
            // ReleaseVisuals raises the visuals' OnDeath event before handing them back to the
            // visuals manager.
            unitVisuals.ReleaseVisuals();
        }
    }
}
