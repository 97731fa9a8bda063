/*
 * Base model for a card held by a player, pairing a card template with a level and an owner.
 * Template facts are exposed directly, with mana cost and ability resolved at the stored level.
 * Playability queries are forwarded to the game service's current options. CreateInstance picks
 * the concrete subclass from the template's card type, and the highlight flag is view state that
 * callers set and read.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.CardVisualization;
using Pelsara.Mirage.UI.Visualizers;
namespace Pelsara.Mirage.Client.Cards
{
	public abstract class Card : ClientModel<Card>, ITriggerable, ILocalizationKey, ICardName, IVisualizableAsCard
	{
		protected ServiceReference<ICardConfigManager> cardConfigManager;

		protected int level;
		protected Player owner;
		private CardTemplate cardTemplate;
        private ServiceReference<IGameService> gameService;
        private bool isHighlightActive;

		public Card(string id, CardTemplate cardTemplate, Player owner, int level) : base(id)
		{
            // The template is kept privately here; subclasses keep their own typed copy for
            // type-specific values.
            this.cardTemplate = cardTemplate;
			this.level = level;
			this.owner = owner;
		}

		public int Level
		{
			get
			{
				return level;
			}
		}

		public Player Owner
		{
			get
			{
				return owner;
			}
		}

        public string CardId
        {
            get
            {
                return cardTemplate.Id;
            }
        }

		public string LocalizationKey
		{
			get
			{
				return cardTemplate.LocalizationKey;
			}
		}

        public CardVisualsDataItem Visuals
        {
            get
            {
                return cardTemplate.Visuals;
            }
        }

		public string TemplateID
		{
			get
			{
				return cardTemplate.Id;
			}
		}

		public string CardName
		{
			get
			{
				return cardTemplate.CardName;
			}
		}

		public int ManaCost
		{
			get
			{
                return cardTemplate.GetManaCost(level);
			}
		}

		public Rarity Rarity
		{
			get
			{
				return cardTemplate.Rarity;
			}
		}

		public Kingdom Kingdom
		{
			get
			{
				return cardTemplate.Kingdom;
			}
		}

		public Ability Ability
		{
			get
			{
				return cardTemplate.GetAbility(level);
			}
		}

        public abstract CardType CardType { get; }

		public static Card CreateInstance(string id, CardTemplate template, Player owner, int level)
		{
			// An unlisted card type returns null. A template whose class does not match its
			// CardType reaches the subclass constructor as null through the as-cast.
			switch (template.CardType)
			{
				case CardType.Unit:
					return new UnitCard(id, template as UnitCardTemplate, owner, level);
				case CardType.Hero:
					return new HeroCard(id, template as HeroCardTemplate, owner, level);
				case CardType.Spell:
                    return new SpellCard(id, template as SpellCardTemplate, owner, level);
                case CardType.Building:
					return new BuildingCard(id, template as BuildingCardTemplate, owner, level);
				default:
					return null;
			}
		}

        public bool NeedsTarget()
        {
            PlayOptions playOptions = gameService.Reference.Options.GetPlayOptions(this);
            // Having no play options for this card counts as needing a target; otherwise a target
            // is needed when at least one target is listed.
            return playOptions == null || playOptions.Targets.Count > 0;
        }
	
        public bool CanBePlayedAt(Client.Board.Tile target)
        {
            return gameService.Reference.Options.CanPlayCardAt(this, target);
        }

		public Ability GetAbility(int level)
		{
			return cardTemplate.GetAbility(level);
		}

        public void SetHighlightActive(bool activate)
        {
            isHighlightActive = activate;
        }

        public bool IsHighlightActive()
        {
            return isHighlightActive;
        }

        public bool IsCardPlayable()
        {
            // Returns false when the game service currently has no options; NeedsTarget and
            // CanBePlayedAt expect options to be present.
            return gameService.Reference.Options != null ? gameService.Reference.Options.CanPlayCard(this) : false;
        }

        string IVisualizableAsCard.Id
        {
            get
            {
                return Id;
            }
        }
    }
}
