/*
 * Template for building cards: strength is read from the per-level config, and collection cards
 * are created as building cards at a chosen level.
 */
using System;
using System.Collections.Generic;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.CardVisualization;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Configs.Cards {
	public class BuildingCardTemplate : CardTemplate, IVisualizableAsBuildingCard {

		public override CardType CardType => CardType.Building;
		public int Strength => GetStrength(Level);
		
		public BuildingCardTemplate(string id, bool collectible, string name, Rarity rarity, Kingdom kingdom, int manaCost, List<CardLevel> levelConfig, CardVisualsDataItem cardVisualsDataItem)
		    : base(id, collectible, name, rarity, kingdom, manaCost, levelConfig, cardVisualsDataItem, null) {
		}
		
		public int GetStrength(int level) {
			// Levels are 1-based, so level 1 reads levelConfig[0]. Level 0 or a level above the
			// config count returns -1.
			int index = level - 1;
			if (index < 0 || index >= levelConfig.Count) {
				return -1;
			}
			return (levelConfig[index] as BuildingLevel).Strength;
		}

		public override CollectionCard GetCollectionCard(int level) {
			return new CollectionBuildingCard(this, level);
		}
	}
}
