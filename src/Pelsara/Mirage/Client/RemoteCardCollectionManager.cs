/*
 * Keeps the user's owned cards in a dictionary keyed by card id, filled once from the startup
 * data. Initialize then registers server callbacks for fusion, unlocks, received cards, shop
 * items, quest, general and match rewards. Each callback looks a card up, or creates it from its
 * template at level 1, then writes the new level or experience into it. Reads never create
 * entries.
 */
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Multiplayer;
using UnityEngine;

namespace Pelsara.Mirage.Client
{
	/// <summary>
	/// The cards the user owns, as the startup data lists them, kept up to date by the server's card updates.
	/// </summary>
	public class RemoteCardCollectionManager : ICardCollectionManager
	{
		/// <summary>
		/// Guards against a second Initialize, which would register every server callback again.
		/// </summary>
		private bool initialized;
		private Dictionary<string, CollectionCard> cardPerCardId = new Dictionary<string, CollectionCard>();

		private ServiceReference<MultiplayerService> multiplayerService;
		private ServiceReference<ICardConfigManager> cardConfigManager;

		public void Initialize(ServerStartupData startupData)
		{
			if (initialized)
			{
				Debug.LogWarning("The service was already initialized.");
				return;
			}
			for (int i = 0; i < startupData.UserCollection.Count; i++)
			{
				// Indexer assignment: a card id listed twice keeps the last entry instead of
				// throwing.
				cardPerCardId[startupData.UserCollection[i].CardId] = startupData.UserCollection[i];
			}

			MultiplayerService multiplayer = multiplayerService.Reference;
			multiplayer.GetListener<CardFusedListener>().AddCallback(OnCardFused);
			multiplayer.GetListener<CardUnlockedListener>().AddCallback(OnCardsChanged);
			multiplayer.GetListener<ReceiveCardsListener>().AddCallback(OnCardsChanged);
			multiplayer.GetListener<Shop.ReceiveCardItemListener>().AddCallback(OnCardsChanged);
			multiplayer.GetListener<Shop.ReceiveShopItemListener>().AddCallback(OnCardsChanged);
			multiplayer.GetListener<QuestRewardListener>().AddCallback(OnCardsChanged);
			multiplayer.GetListener<ReceiveRewardListener>().AddCallback(OnCardsChanged);
			multiplayer.GetListener<MatchRewardListener>().AddCallback(OnMatchReward);
			initialized = true;
		}

		public CollectionCard GetCard(string cardId)
		{
			CollectionCard card;
			cardPerCardId.TryGetValue(cardId, out card);
			return card;
		}

		public CollectionCard[] GetAllCards()
		{
			return cardPerCardId.Values.ToArray();
		}

		public bool Contains(string cardId)
		{
			return cardPerCardId.ContainsKey(cardId);
		}

		public int GetLevel(string cardId)
		{
			CollectionCard card = GetCard(cardId);
			// Cards the user does not own report level 0.
			return card == null ? 0 : card.Level;
		}

		private void OnCardFused(CardDataUpdate cardDataUpdate, UserDataUpdate userDataUpdate)
		{
			// A card not yet in the collection is created at level 1, and the fused level and
			// experience then overwrite it.
			CollectionCard card = GetOrAddCard(cardDataUpdate.CardId);
			if (card == null)
			{
				return;
			}
			card.Level = cardDataUpdate.NewLevel;
			card.CurrentExperience = cardDataUpdate.NewCurrentExperience;
		}

		private void OnMatchReward(MatchEndData matchEndData)
		{
			OnCardsChanged(matchEndData.UserDataUpdate);
		}

		private void OnCardsChanged(UserDataUpdate userDataUpdate)
		{
			// Each changed card gets its experience set to the change's Current value; ids with no
			// template are skipped.
			userDataUpdate.ForEachCardChange((cardId, cardChange) =>
			{
				CollectionCard card = GetOrAddCard(cardId);
				if (card != null)
				{
					card.CurrentExperience = cardChange.Current;
				}
			});
		}

		private CollectionCard GetOrAddCard(string cardId)
		{
			CollectionCard card = GetCard(cardId);
			if (card != null)
			{
				return card;
			}
			// The card id serves as the template id; without a template no card is made and null
			// is returned.
			CardTemplate template = cardConfigManager.Reference.GetCardTemplate(cardId);
			if (template == null)
			{
				return null;
			}
			card = template.GetCollectionCard(1);
			cardPerCardId[cardId] = card;
			return card;
		}
	}
}
