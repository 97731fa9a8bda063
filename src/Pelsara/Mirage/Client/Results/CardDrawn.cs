/*
 * Game result for a card draw. It keeps the raw ids and level so the card can be resolved lazily,
 * reusing an existing card or building one from its template.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Cards;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("CardDrawnResult")]
    public class CardDrawn : GameResult, ICardResult
    {
        private Card card;
        private string playerId;
        private string templateId;
        private string cardId;
        private int level;

        public CardDrawn(string playerId, string templateId, string cardId, int level)
		{
			this.playerId = playerId;
			this.templateId = templateId;
			this.cardId = cardId;
			this.level = level;
			SetCard();
		}

        public Card Card
        {
            get
			{
				// A null card is not cached; each read tries SetCard again.
				if (card == null)
				{
					SetCard();
				}
				return card;
			}
        }

        public Player Owner
        {
            // Goes through Card rather than the field, so the lazy resolve runs before Owner is
            // read.
            get { return Card.Owner; }
        }

		private void SetCard()
		{
			// A card is only built from the config template and the owning player when no card
			// with this id already exists.
			if (!ClientModel<Card>.TryGetFromId(cardId, out card))
			{
				CardTemplate cardTemplate = ServiceLocator.Instance.GetService<ICardConfigManager>(true).GetCardTemplate(templateId);
				Player player = ClientModel<Player>.FromId(playerId);
				card = Card.CreateInstance(cardId, cardTemplate, player, level);
			}
		}
    }
}
