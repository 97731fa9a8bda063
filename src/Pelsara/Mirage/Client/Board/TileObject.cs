/*
 * Provides the shared state of anything that can stand on a tile: controller, card template,
 * strength, status-effect flags and the last tile it occupied. The non-generic base holds the
 * fields and read-only accessors. The generic layer registers listeners on the game result queue,
 * so each object updates itself from results that name it, and adds typed lookups over the model
 * registry. Subclasses set controller, strength and status in their own constructors, after this
 * constructor has registered its listeners.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Cards;
using System.Collections.Generic;
using System.Linq;

namespace Pelsara.Mirage.Client.Board
{
    public abstract class TileObject : ClientModel<TileObject>, ITriggerable
    {
        /// <summary>
        /// Protected so subclass constructors fill these in and the result handlers in the generic
        /// layer can change them.
        /// </summary>
        protected Player controller;
        protected CardTemplate cardTemplate;
        protected int strength;
        protected StatusEffect statusEffect;
        protected Tile lastTile;

        public TileObject(string id) : base(id)
        {

        }

        public abstract TileObjectType Type { get; }

        public Player Controller
        {
            get
            {
                return controller;
            }
        }

        public CardTemplate CardTemplate
        {
            get
            {
                return cardTemplate;
            }
        }

        public int Strength
        {
            get
            {
                return strength;
            }
        }

        public bool IsAlive
        {
            get
            {
                // Zero strength counts as dead; OnStrengthChanged never stores below zero, so a
                // lethal hit reads as exactly 0.
                return strength > 0;
            }
        }

        public StatusEffect StatusEffect
        {
            get
            {
                return statusEffect;
            }
        }

        public Tile LastTile
        {
            get
            {
                return lastTile;
            }
        }

        public bool HasStatusEffect(StatusEffect statusEffect)
        {
            // True only if every flag in the argument is set. With Frozen and Poisoned stored,
            // asking for Frozen or for Frozen|Poisoned gives true, and asking for a flag not
            // stored gives false.
            return (this.statusEffect & statusEffect) == statusEffect;
        }
    }

    public abstract class TileObject<T> : TileObject where T : ClientModel
    {
        protected ServiceReference<IGameService> gameService;

        public TileObject(string id, string templateId, Tile tile) : base(id)
        {
            // A null or empty template id skips the lookup and leaves cardTemplate null.
            if (!string.IsNullOrEmpty(templateId))
            {
                var cardDataManager = ServiceLocator.Instance.GetService<ICardConfigManager>(true);
                cardTemplate = cardDataManager.GetCardTemplate(templateId);
            }

            lastTile = tile;

            var gameResultQueue = gameService.Reference.GameResultQueue;
            // Each listener is filtered by IsTileObjectMe, so one queue serves every object and
            // only the object named in a result reacts.
            gameResultQueue.AddResultListener<TileObjectStrengthChanged>(new InstantResultHandler<TileObjectStrengthChanged>(this.OnStrengthChanged), new ResultValidator<TileObjectStrengthChanged>(this.IsTileObjectMe));
            gameResultQueue.AddResultListener<TileObjectPushed>(new InstantResultHandler<TileObjectPushed>(this.OnTileObjectPushed), new ResultValidator<TileObjectPushed>(this.IsTileObjectMe));
            gameResultQueue.AddResultListener<TileObjectAdvanced>(new InstantResultHandler<TileObjectAdvanced>(this.OnTileObjectAdvanced), new ResultValidator<TileObjectAdvanced>(this.IsTileObjectMe));
            gameResultQueue.AddResultListener<TileObjectConverted>(new InstantResultHandler<TileObjectConverted>(this.OnTileObjectConverted), new ResultValidator<TileObjectConverted>(this.IsTileObjectMe));
            gameResultQueue.AddResultListener<TileObjectFroze>(new InstantResultHandler<TileObjectFroze>(this.OnTileObjectFroze), new ResultValidator<TileObjectFroze>(this.IsTileObjectMe));
            gameResultQueue.AddResultListener<TileObjectDefroze>(new InstantResultHandler<TileObjectDefroze>(this.OnTileObjectDefroze), new ResultValidator<TileObjectDefroze>(this.IsTileObjectMe));
            gameResultQueue.AddResultListener<TileObjectPoisoned>(new InstantResultHandler<TileObjectPoisoned>(this.OnTileObjectPoisoned), new ResultValidator<TileObjectPoisoned>(this.IsTileObjectMe));
        }

        public static List<T> GetAll()
        {
            // Builds a new list on each call by filtering every registered model down to T.
            return ClientModel.GetAll().OfType<T>().ToList<T>();
        }

        public static T FromId(string id)
        {
            return ClientModel.FromId(id) as T;
        }

        public static bool TryGetFromId(string id, out T result)
        {
            ClientModel resultClientModel;
            bool returnValue = ClientModel.TryGetFromId(id, out resultClientModel);
            // The return value reports only that the id exists; an id belonging to another model
            // type gives true with a null result.
            result = resultClientModel as T;
            return returnValue;
        }

        private void OnStrengthChanged(TileObjectStrengthChanged gameResult)
        {
            // Negative strengths from the result are clamped, so -3 is stored as 0.
            strength = UnityEngine.Mathf.Max(0, gameResult.Strength);
        }

        private void OnTileObjectPushed(TileObjectPushed gameResult)
        {
            lastTile = gameResult.Tile;
        }

        private void OnTileObjectAdvanced(TileObjectAdvanced gameResult)
        {
            lastTile = gameResult.Tile;
        }

        private void OnTileObjectConverted(TileObjectConverted gameResult)
        {
            controller = gameResult.NewController;
        }

        private void OnTileObjectFroze(TileObjectFroze gameResult)
        {
            statusEffect |= StatusEffect.Frozen;
        }

        private void OnTileObjectDefroze(TileObjectDefroze gameResult)
        {
            // Clears only the Frozen bit; Poisoned and any other flags stay.
            statusEffect &= ~StatusEffect.Frozen;
        }

        private void OnTileObjectPoisoned(TileObjectPoisoned gameResult)
        {
            statusEffect |= StatusEffect.Poisoned;
        }

        protected bool IsTileObjectMe(ITileObjectResult gameResult)
        {
            return gameResult.TileObject == this;
        }
    }
}
