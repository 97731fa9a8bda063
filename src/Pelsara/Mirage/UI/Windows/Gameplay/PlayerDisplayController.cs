/*
 * Base class for per-player match displays. It subscribes to game initialized and terminated
 * events when the window initializes and unsubscribes on destroy. On initialization it caches the
 * result queue and the player matching the serialized playerType, which is the local player unless
 * set otherwise. Subclasses override the two hooks and use IsPlayerMe and IsPlayerNotMe as result
 * filters.
 */
namespace Pelsara.Mirage.UI.Windows.Gameplay
{
    using System;
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Framework.UserInterface;
    using Pelsara.Mirage.Client;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.Configs.Players;
    using UnityEngine;

    /// <summary>
    /// Base for the displays of one player's state during a match
    /// </summary>
    public abstract class PlayerDisplayController : MonoBehaviour, IOnWindowInitialized
    {
        [SerializeField]
        private PlayerType playerType = PlayerType.LocalPlayer;

        protected ServiceReference<IGameService> gameService;

        protected Player player;

        protected GameResultQueue resultQueue;

        public void OnWindowInitialized(Window window)
        {
            this.gameService.Reference.OnGameInitializedEvent += this.OnGameInitialized;
            this.gameService.Reference.OnGameTerminatedEvent += this.OnGameTerminated;
        }

        private void OnDestroy()
        {
            this.gameService.Reference.OnGameInitializedEvent -= this.OnGameInitialized;
            this.gameService.Reference.OnGameTerminatedEvent -= this.OnGameTerminated;
        }

        /// <summary>
        /// Overrides must call this before using player or resultQueue, which stay null until it
        /// runs.
        /// </summary>
        protected virtual void OnGameInitialized()
        {
            this.resultQueue = this.gameService.Reference.GameResultQueue;
            this.player = this.gameService.Reference.GetPlayer(this.playerType);
        }

        protected virtual void OnGameTerminated()
        {
        }

        protected Boolean IsPlayerMe(IPlayerResult gameResult)
        {
            return gameResult.Player == this.player;
        }

        protected Boolean IsPlayerNotMe(IPlayerResult gameResult)
        {
            return gameResult.Player != this.player;
        }
    }
}
