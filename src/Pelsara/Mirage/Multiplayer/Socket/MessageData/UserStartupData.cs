/*
 * Holds the user part of the startup payload; the list, array and dictionary fields start empty
 * rather than null, while profile, offers and campaign start null.
 */
using System.Collections.Generic;

namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
	public class UserStartupData
	{
		public ProfileData profile;

		public int trophies;

		public int rank;

		public int highestRank;

		public UserProductData offers;

		public Dictionary<string, int> campaign;

		public List<CollectionData> cards = new List<CollectionData>();

		public List<DeckData> decks = new List<DeckData>();

		public string[][] quests = new string[0][];

		public Dictionary<string, int> resources = new Dictionary<string, int>();

		public TrialsUserData trials = new TrialsUserData();
	}
}
