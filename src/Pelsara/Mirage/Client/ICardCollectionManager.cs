/*
 * Contract for the user's owned cards: set up from the server's startup data, then read by card
 * id, as a full list or as a level.
 */
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Multiplayer;

namespace Pelsara.Mirage.Client
{
	public interface ICardCollectionManager
	{
		void Initialize(ServerStartupData startupData);
		CollectionCard GetCard(string cardId);
		CollectionCard[] GetAllCards();
		bool Contains(string cardId);
		int GetLevel(string cardId);
	}
}
