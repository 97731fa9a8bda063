/*
 * Card collection panel typed to CollectionCardVisualizer, adding no members of its own.
 */
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.Visualizers;
using TMPro;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	public class CollectionPanel : CardCollectionPanel<CollectionCardVisualizer>
	{
		
	}
}
