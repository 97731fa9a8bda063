/*
 * Names the key of its string data store in a method that Unity runs automatically on runtime
 * load.
 */
using UnityEngine;

namespace Pelsara.Mirage.Data
{
	public class SeenCardsData : DataStorage<string>
	{
		[RuntimeInitializeOnLoadMethod]
		private static void Initialize()
		{
			SeenCardsData.Initialize("MIRAGE_SEEN_CARDS_DATA");
		}
	}
}
