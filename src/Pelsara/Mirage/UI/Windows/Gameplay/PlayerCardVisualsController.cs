/*
 * Connects the local player's hand, card drag pointer and bin. When the window initializes it
 * hands each of them this controller, registers itself with the service locator and subscribes to
 * game initialization. Once the game is initialized it listens on the game result queue for
 * CardDrawn and CardReturned results owned by the local player, adds persistent visuals for each
 * such card to the hand and finishes the result task at once. RemoveCard gives visuals back to the
 * visuals manager. On destroy it unsubscribes and removes itself from the service locator.
 */
namespace Pelsara.Mirage.UI.Windows.Gameplay
{
    using System;
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Framework.UserInterface;
    using Pelsara.Mirage.Client;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.Graphics;
    using Pelsara.Mirage.UI.Visualizers;
    using UnityEngine;

    /// <summary>
    /// Service that ties together the local player's hand, card drag and bin
    /// </summary>
    public class PlayerCardVisualsController : MonoBehaviour, IOnWindowInitialized
    {
        [SerializeField]
        private HandVisualsController handVisualsController;

        [SerializeField]
        private CardDragPointer cardDragPointer;

        [SerializeField]
        private BinController binController;

        private ServiceReference<VisualsManager> visualsManager;
        private ServiceReference<IGameService> gameService;

        public HandVisualsController HandVisualsController
        {
            get { return this.handVisualsController; }
        }

        public CardDragPointer CardDragPointer
        {
            get { return this.cardDragPointer; }
        }

        public BinController BinController
        {
            get { return this.binController; }
        }

        /// <summary>
        /// Has to run before the game initializes, otherwise OnGameInitialized is missed and no
        /// result listeners are added.
        /// </summary>
        public void OnWindowInitialized(Window window)
        {
            this.handVisualsController.Controller = this;
            this.cardDragPointer.Controller = this;
            this.binController.Controller = this;
            this.gameService.Reference.OnGameInitializedEvent += this.OnGameInitialized;

            ServiceLocator.Instance.RegisterInstance(this);
        }

        private void OnGameInitialized()
        {
            var gameResultQueue = this.gameService.Reference.GameResultQueue;
            // The IsOwnedByMe predicate keeps the opponent's drawn and returned cards out of this
            // hand.
            gameResultQueue.AddResultListener<CardDrawn>(this.OnCardAdded, this.IsOwnedByMe);
            gameResultQueue.AddResultListener<CardReturned>(this.OnCardAdded, this.IsOwnedByMe);
        }

        private Boolean IsOwnedByMe(ICardResult gameResult)
        {
            return gameResult.Owner == this.gameService.Reference.LocalPlayer;
        }

        private void OnCardAdded(ICardResult gameResult, Action finishTask)
        {
            this.handVisualsController.AddNewCardFromDeck(this.visualsManager.Reference.GetPersistentCardVisuals(gameResult.Card));
            // Finished right after the hand is handed the card, so the result queue moves on
            // without waiting for anything the hand does with it.
            finishTask();
        }

        public void RemoveCard(CardVisuals visuals)
        {
            this.visualsManager.Reference.ReleaseCardVisuals(visuals);
        }

        private void OnDestroy()
        {
            this.gameService.Reference.OnGameInitializedEvent -= this.OnGameInitialized;
            ServiceLocator.Instance.Remove<PlayerCardVisualsController>();
        }
    }
}
