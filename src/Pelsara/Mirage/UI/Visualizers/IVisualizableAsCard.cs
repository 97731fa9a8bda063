/*
 * Read-only data a visualizer needs to draw a card: ids, name, localization key, level, mana cost,
 * rarity, kingdom, type, visual data and ability.
 */
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.CardVisualization;

namespace Pelsara.Mirage.UI.Visualizers
{
	public interface IVisualizableAsCard
	{
		string Id { get; }
		string CardId { get; }
		string CardName { get; }
		string LocalizationKey { get; }
		int Level { get; }
		int ManaCost { get; }
		Rarity Rarity { get; }
		Kingdom Kingdom { get; }
		CardType CardType { get; }
		CardVisualsDataItem Visuals { get; }
		Ability Ability { get; }
	}
}
