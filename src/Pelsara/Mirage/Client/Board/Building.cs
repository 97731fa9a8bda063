/*
 * A building placed on a board tile. Card data comes from the BuildingCardTemplate looked up by
 * template id, and ability, mana cost and default strength depend on the building's level. The
 * last tile it occupied is updated from BuildingSpawned results that concern this instance.
 * Explicit interface members let card visualizers treat it as a building card.
 */
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI;
using Pelsara.Mirage.UI.CardVisualization;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.Client.Board
{
	public class Building : TileObject<Building>, IVisualizableAsBuildingCard
	{
		private int level;
		private BuildingCardTemplate cardTemplate;

		public override TileObjectType Type
		{
			get { return TileObjectType.Building; }
		}
		public string CardName { get { return cardTemplate.CardName; } }
		public int Level { get { return level; } }
		public string CardId { get { return cardTemplate.Id; } }

		public string LocalizationKey { get { return cardTemplate.LocalizationKey; } }

		public CardVisualsDataItem Visuals
		{
			get { return cardTemplate.Visuals; }
		}

		public CardType CardType
		{
			get { return cardTemplate.CardType; }
		}

		public Rarity Rarity
		{
			get { return cardTemplate.Rarity; }
		}

		public Kingdom Kingdom
		{
			get { return cardTemplate.Kingdom; }
		}

		/// <summary>
		/// Ability and ManaCost are read from the template for the current level on every access.
		/// </summary>
		public Ability Ability
		{
			get { return cardTemplate.GetAbility(level); }
		}

		public int ManaCost
		{
			get { return cardTemplate.GetManaCost(level); }
		}

		public Building(string id, string templateId, int level, Player controller, Tile tile, int strength = -1, StatusEffect statusEffect = StatusEffect.None): base(id, templateId, tile)
		{
			ICardConfigManager configManager = Framework.Core.ServiceLocator.ServiceLocator.Instance.GetService<ICardConfigManager>(true);
			// If the template is not a BuildingCardTemplate, the as cast yields null, and every
			// template-backed member below throws.
			cardTemplate = configManager.GetCardTemplate(templateId) as BuildingCardTemplate;

			// RESULT HANDLERS
			GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
			// The handler is filtered by IsTileObjectMe, so only spawn results for this building
			// update lastTile.
			resultQueue.AddResultListener<Results.BuildingSpawned>(OnBuildingSpawned, IsTileObjectMe);

			this.level = level;
			this.controller = controller;
			// A negative strength, the default being -1, means the template's strength for this
			// level is used. For example, level 2 with -1 takes GetStrength(2), while a value of 0
			// or more is used as given.
			this.strength = strength < 0 ? cardTemplate.GetStrength(level) : strength;
			this.statusEffect = statusEffect;
			this.lastTile = tile;
		}

		private void OnBuildingSpawned(Results.BuildingSpawned gameResult)
		{
			lastTile = gameResult.Tile;
		}

		/// <summary>
		/// Explicit interface members forward to the inherited Strength and Id.
		/// </summary>
		int IVisualizableAsBuildingCard.Strength
		{
			get
			{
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
