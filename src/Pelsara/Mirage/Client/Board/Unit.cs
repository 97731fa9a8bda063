/*
 * Represents a unit on the board, built the same way as Hero but with a unit card template. Card
 * facts are read from the template at the stored level, and live state comes from the base
 * classes' result listeners. A UnitSpawned listener records the tile the unit appeared on.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.UI.CardVisualization;
using System.Collections.Generic;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Configs.Units;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Client.Board
{
	public class Unit : TileObject<Unit>, IVisualizableAsBuildingCard
	{
		private int level;
		private UnitCardTemplate cardTemplate;

		public Unit(string id, string templateId, int level, Player controller, Tile tile, int strength = -1, StatusEffect statusEffect = StatusEffect.None) : base(id, templateId, tile)
		{
			// Unit-typed template behind every card property below; the as-cast yields null for a
			// template that is not a unit template.
			this.cardTemplate = ServiceLocator.Instance.GetService<ICardConfigManager>(true).GetCardTemplate(templateId) as UnitCardTemplate;
			var gameResultQueue = gameService.Reference.GameResultQueue;			
			// Only UnitSpawned results naming this unit update its last tile.
			gameResultQueue.AddResultListener<UnitSpawned>(new InstantResultHandler<UnitSpawned>(this.OnUnitSpawned), new ResultValidator<UnitSpawned>(this.IsTileObjectMe));
			this.level = level;
			this.controller = controller;
            // Default strength -1 pulls the template value for this level. For example, a level 3
            // unit created with -1 starts at the template's level 3 strength, while an explicit 0
            // is kept and leaves the unit not alive.
            this.strength = strength < 0 ? cardTemplate.GetStrength(level) : strength;
            this.statusEffect = statusEffect;
			this.lastTile = tile;
		}

		public override TileObjectType Type
		{
			get
			{
				return TileObjectType.Unit;
			}
		}

		public string CardName
		{
			get
			{
				return cardTemplate.CardName;
			}
		}

		public int Level
		{
			get
			{
				return level;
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

		public CardType CardType
		{
			get
			{
				return cardTemplate.CardType;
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

		public int ManaCost
		{
			get
			{
				return cardTemplate.GetManaCost(level);
			}
		}

		public int Movement
		{
			get
			{
				return cardTemplate.GetMovement(level);
			}
		}

		public List<UnitType> UnitTypes
		{
			get
			{
				return cardTemplate.UnitTypes;
			}
		}

		public Ability Ability
		{
			get
			{
				return cardTemplate.GetAbility(level);
			}
		}

		private void OnUnitSpawned(UnitSpawned gameResult)
		{
			lastTile = gameResult.Tile;
		}


		int IVisualizableAsBuildingCard.Strength
		{
			get
			{
				// Uses the live board strength, so the visualizer shows changes made by strength
				// results.
				return Strength;
			}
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
