/*
 * Turns an ability-activation payload into tiles, amounts and values that the effect listeners
 * play back. Both constructors end in the array-based ParseAbilityEffectData; the dictionary-based
 * payload is converted to the array form first. Parsing adds one entry to each of five parallel
 * lists per payload element, so index r means the same element in every list. Callers pick the
 * element by setting AbilityIterator, and each per-element property reads at that index. An index
 * past the end gives an empty array, 0 or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Enums;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.UI.CardVisualization;

namespace Pelsara.Mirage.Client.Results
{
    /// <summary>
    /// Payload shape that keys amounts by tile ID; it is converted into GenericAbilityEffectData
    /// entries before parsing.
    /// </summary>
    public class OldGenericAbilityEffectData
    {
        public string[] sourceTileIds;
        public Dictionary<string, int> affectedTileData;         // Tile ID -> Amount
        public int genericAmount;
        public string genericValue;
    }

    /// <summary>
    /// Payload shape that carries affected tiles as an ordered array, so the same tile ID may
    /// appear more than once.
    /// </summary>
    public class GenericAbilityEffectData
    {
        public string[] sourceTileIds;
        /// <summary>
        /// Each entry pairs a tile ID with its amount; after parsing, entry i lines up with
        /// AffectedTiles[i].
        /// </summary>
        public TileEffectData[] affectedTileData;
        public int genericAmount;
        public string genericValue;
    }


    public class TileEffectData
    {
        public string tileId;
        public int amount;
    }

    /// <summary>
    /// Card with an effect that works on tiles were the effect is triggered by clicking on an active tile
    /// Example: Heal on tiles around, deal damage on tiles around
    /// </summary>
    [GameResultTypeForSerializedType("AbilityActivatedResult")]
    public class GenericAbilityEffectResult : GameResult, IAbilityEffectResult
    {
        // Private variables
        private int abilityIterator;

        /// <summary>
        /// Name of the first ability effect type listed in the card's visuals data.
        /// </summary>
        private string abilityEffectType;
        private AbilityTriggerType abilityTriggerType;
        private Player player;

        /// <summary>
        /// The five lists below always grow together, one entry per payload element.
        /// </summary>
        private List<Tile[]> sourceTiles = new List<Tile[]>();
        private List<Tile[]> affectedTiles = new List<Tile[]>();
        private List<TileEffectData[]> affectedTileData = new List<TileEffectData[]>();
        private List<int> genericAmount = new List<int>();
        private List<string> genericValue = new List<string>();

        // Constructor
        public GenericAbilityEffectResult(
            string cardId,
            int triggerType,
            string playerId,
            GenericAbilityEffectData[] abilityEffectData)
        {
            ParseAbilityEffectData(cardId, triggerType, playerId, abilityEffectData);
        }

        public GenericAbilityEffectResult(
            string cardId,
            int triggerType,
            string playerId,
            OldGenericAbilityEffectData[] abilityEffectData)
        {
            ParseAbilityEffectData(cardId, triggerType, playerId, abilityEffectData);
        }

        // Properties
        public int AbilityIterator
        {
            get => abilityIterator;
            set => abilityIterator = value;
        }

        public string AbilityEffectType => abilityEffectType;
        public AbilityTriggerType AbilityTriggerType => abilityTriggerType;
        public Player Player => player;

        /// <summary>
        /// Listeners test Length &lt;= 0 and finish at once, so an out-of-range iterator yields a
        /// harmless empty array.
        /// </summary>
        public Tile[] SourceTiles => abilityIterator < sourceTiles.Count ? sourceTiles[abilityIterator] : new Tile[0];
        /// <summary>
        /// First source tile of the current element, or null when it has none.
        /// </summary>
        public Tile SourceTile => SourceTiles.Length > 0 ? SourceTiles[0] : null;

        public Tile[] AffectedTiles => abilityIterator < affectedTiles.Count
            ? affectedTiles[abilityIterator]
            : new Tile[0];
        public Tile AffectedTile => AffectedTiles.Length > 0 ? AffectedTiles[0] : null;

        public TileEffectData[] AffectedTileData => abilityIterator < affectedTileData.Count
            ? affectedTileData[abilityIterator]
            : new TileEffectData[0];

        /// <summary>
        /// Amount of the first affected entry, or 0 when there are no affected entries.
        /// </summary>
        public int AffectedTileDataAmount => AffectedTileData.Length > 0 ? AffectedTileData[0].amount : 0;
        public int GenericAmount => abilityIterator < genericAmount.Count ? genericAmount[abilityIterator] : 0;

        public string GenericValue => abilityIterator < genericValue.Count ? genericValue[abilityIterator] : null;



        // Private methods
        private void ParseAbilityEffectData(string cardId, int triggerType, string playerId,
            OldGenericAbilityEffectData[] abilityEffectData)
        {
            // Each dictionary entry becomes one TileEffectData, in the dictionary's enumeration
            // order; for example {"a":3,"b":5} gives [{a,3},{b,5}]. A null dictionary stays null
            // and is turned into empty arrays by the parse step.
            ParseAbilityEffectData(cardId, triggerType, playerId, abilityEffectData.Select(data => new GenericAbilityEffectData
            {
                sourceTileIds = data.sourceTileIds,
                affectedTileData = data.affectedTileData?.Select(kvp => new TileEffectData
                {
                    tileId = kvp.Key,
                    amount = kvp.Value
                }).ToArray(),
                genericAmount = data.genericAmount,
                genericValue = data.genericValue
            }).ToArray());
        }

        private void ParseAbilityEffectData(string cardId, int triggerType, string playerId,
            GenericAbilityEffectData[] abilityEffectData)
        {
            // The card ID is used as the name of a CardVisualsDataItem enum item.
            var cardVisualsData = Enum<CardVisualsDataItem>.GetEnumItemByName(cardId);
            abilityEffectType = cardVisualsData.AbilityEffectTypes.FirstOrDefault().name;

            // The raw integer is cast straight to the enum.
            abilityTriggerType = (AbilityTriggerType) triggerType;
            player = ClientModel<Player>.FromId(playerId);
            for (var r = 0; r < abilityEffectData.Length; r++)
            {
                // Source tiles keep the order of their IDs in the payload.
                var sourceTileResult = abilityEffectData[r].sourceTileIds.Select(tileId => ClientModel<Tile>.FromId(tileId)).ToArray();
                sourceTiles.Add(sourceTileResult);

                // A null list still adds empty arrays, so the parallel lists keep the same length.
                if (abilityEffectData[r].affectedTileData != null)
                {
                    var displaySpawnTileResult = abilityEffectData[r].affectedTileData.Select(data => ClientModel<Tile>.FromId(data.tileId)).ToArray();
                    affectedTiles.Add(displaySpawnTileResult);
                    // The payload's array is stored by reference, not copied.
                    affectedTileData.Add(abilityEffectData[r].affectedTileData);
                }
                else
                {
                    affectedTiles.Add(new Tile[0]);
                    affectedTileData.Add(new TileEffectData[0]);
                }

                // The amount and the value are stored as given, with no checks.
                var spawnAmount = abilityEffectData[r].genericAmount;
                genericAmount.Add(spawnAmount);

                var value = abilityEffectData[r].genericValue;
                genericValue.Add(value);
            }
        }
    }

}
