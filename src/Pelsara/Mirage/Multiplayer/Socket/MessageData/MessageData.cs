/*
 * Message payload types for match state, play options, rewards, shop and store items, plus
 * MessageDataUtility, which converts these payloads and the configuration types into client model
 * objects. A match snapshot flows through ParseMatchStateData, which creates the players with
 * their hands, then a board of tiles, and then places pieces that look up their controller and
 * tile by id through ClientModel. ParseOldMatchStateData handles the older two-player layout,
 * where each tile carries its own coordinates. The remaining parsers map game results, play
 * options, card templates, shop products and reward data, and the match parsers read shared
 * service references when they run.
 */
namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
    /// <summary>
    /// Its level, resources, cards, chests and trophies fields match the five parameters of
    /// MessageDataUtility.ParseRewardsData; the two dictionaries start empty.
    /// </summary>
    public class ReceivedRewardsData
    {
        public int[] level;
        public System.Collections.Generic.Dictionary<string, RewardData> resources = new System.Collections.Generic.Dictionary<string, RewardData>();
        public System.Collections.Generic.Dictionary<string, RewardData> cards = new System.Collections.Generic.Dictionary<string, RewardData>();
        public ChestRewardData chests;
        public TrophyRewardData trophies;
    }

    /// <summary>
    /// Older match layout with exactly one bottom and one top player and a board of positioned
    /// tiles, read by ParseOldMatchStateData.
    /// </summary>
    public class OldMatchStateData
    {
        public string matchId;
        public string boardConfigId;
        public OldBoardData board;
        public PlayerState bottomPlayer;
        public PlayerState topPlayer;
        public string activePlayerUserid;
    }

    /// <summary>
    /// ParseMatchStateData reads the board's width, height, flat tile list and pieces, and builds
    /// one Player per entry of players.
    /// </summary>
    public class MatchStateData
    {
        public string matchId;
        public string boardConfigId;
        public BoardData board;
        public System.Collections.Generic.List<PlayerData> players;
    }

    public class OptionsData
    {
        public System.Collections.Generic.List<PlayOption> playOptions = new System.Collections.Generic.List<PlayOption>();
        public System.Collections.Generic.List<string> recycleOptions = new System.Collections.Generic.List<string>();
    }

    /// <summary>
    /// In ParseMatchStateData, tId selects the card template, cId the controlling player and pId
    /// the tile the piece stands on, and each string in sts is parsed as a StatusEffect name.
    /// </summary>
    public class PieceData
    {
        public string id;
        public string tId;
        public string cId;
        public string pId;
        public int lvl;
        public int str;
        public string[] sts;
    }

    /// <summary>
    /// ParseOptionsData treats a null tiles list as no target tiles.
    /// </summary>
    public class PlayOption
    {
        public string cardId;
        public System.Collections.Generic.List<TargetOption> tiles;
    }

    public class PlayerState
    {
        public string uid;
        public string displayName;
        public System.Collections.Generic.List<CardState> cards;
        public int currentMana;
        public int maxMana;
        public int rank;
    }

    public class OldPlayerData
    {
        public System.Collections.Generic.Dictionary<string, int> deck;
        public int rank;
        public int trophies;
    }

    /// <summary>
    /// If more than one player sets isActive or isStarting, the last one in the list wins; if none
    /// sets it, the match receives null for that role.
    /// </summary>
    public class PlayerData
    {
        public string uid;
        public string displayName;

        public int rank;
        public int maxMana;
        public int currentMana;
        public bool isCpu;
        public bool isActive;
        public bool isStarting;

        public System.Collections.Generic.List<CardData> cards;
    }

    public class ShopItemData
    {
        public int[] level;
        public System.Collections.Generic.Dictionary<string, RewardData> resources = new System.Collections.Generic.Dictionary<string, RewardData>();
        public System.Collections.Generic.Dictionary<string, RewardData> cards = new System.Collections.Generic.Dictionary<string, RewardData>();
    }

    public class StoreItemData
    {
        public string[] products;
        public ReceivedRewardsData rewards;
    }

    public class TargetOption
    {
        public string tileId;
    }

    /// <summary>
    /// ParseOldMatchStateData reads only tileObjectId, controllerId and strength from this.
    /// </summary>
    public class TileObjectState
    {
        public int tileObjectType;
        public string tileObjectId;
        public string templateId;
        public string controllerId;
        public int level;
        public int strength;
    }

    public class TileState
    {
        public int x;
        public int y;
        public string tileId;
        public TileObjectState tileObject;
    }

    /// <summary>
    /// ParseRewardsData computes the change itself as current minus previous.
    /// </summary>
    public class TrophyRewardData
    {
        public int previous;
        public int dif;
        public int current;
    }
}

namespace Pelsara.Mirage.Multiplayer.Socket.Messages
{
    using Pelsara.Mirage.IAP;
    using Pelsara.Mirage.Multiplayer.Socket.MessageData;
    using System.Linq;
    using UnityEngine;
    using Pelsara.Mirage.Client;
    using Pelsara.Mirage.Configs.Cards;
    using Pelsara.Mirage.Configs;
    using Pelsara.Mirage.Client.Board;
    using Pelsara.Mirage.Configs.Decks;
    using Pelsara.Mirage.Configs.Units;
    using Pelsara.Framework.Enums;
    using Pelsara.Mirage.UI.CardVisualization;
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Mirage.Client.Cards;

    /// <summary>
    /// Static converters from message data to client objects. userDataService supplies the local
    /// user id to both match parsers, and cardConfigManager resolves card templates in
    /// ParseMatchStateData, so both services must be available before those parsers run.
    /// </summary>
    public static class MessageDataUtility
    {
        static ServiceReference<UserDataService> userDataService;
        static ServiceReference<ICardCollectionManager> cardCollectionManager;
        static ServiceReference<ICardConfigManager> cardConfigManager;

        /// <summary>
        /// Channel values from 0 to 255 are divided by 255 because UnityEngine.Color takes
        /// components from 0 to 1; a player whose uid equals the local user id gets localColor, and
        /// every other player gets remoteColor.
        /// </summary>
        static readonly UnityEngine.Color localColor = new UnityEngine.Color(57f / 255f, 118f / 255f, 205f / 255f);
        static readonly UnityEngine.Color remoteColor = new UnityEngine.Color(196f / 255f, 58f / 255f, 51f / 255f);


        /// <summary>
        /// Keys are lowercase and matched exactly, so a rarity sent as "Rare" is not found.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<string, Rarity> rarityMap = new System.Collections.Generic.Dictionary<string, Rarity>
        {
            { "common", Rarity.Common },
            { "rare", Rarity.Rare },
            { "epic", Rarity.Epic },
            { "legendary", Rarity.Legendary }
        };

        /// <summary>
        /// Builds a MatchState in three passes: players with their hands, then the tile grid, then
        /// pieces placed onto tiles. Pieces resolve their controller and tile by id through
        /// ClientModel after both have been created above.
        /// </summary>
        public static MatchState ParseMatchStateData(MatchStateData matchStateData)
        {
            string localPlayerId = userDataService.Reference.UserData.UserID;

            Player activePlayer = null;
            Player startingPlayer = null;

            System.Collections.Generic.List<Player> players = new System.Collections.Generic.List<Player>();
            for (int i = 0; i < matchStateData.players.Count; i++)
            {
                PlayerData player = matchStateData.players[i];
                Player playerAlpha = new Player(player.uid, player.displayName, player.currentMana, player.maxMana, player.rank, player.uid == localPlayerId ? localColor : remoteColor);
                players.Add(playerAlpha);

                // The conditional keeps the earlier pick when this player is not flagged.
                activePlayer = player.isActive ? playerAlpha : activePlayer;
                
                startingPlayer = player.isStarting ? playerAlpha : startingPlayer;

                for (int j = 0; j < player.cards.Count; j++)                                                        //Cards
                {
                    CardData card = player.cards[j];
                    CardTemplate cardTemplate = cardConfigManager.Reference.GetCardTemplate(card.tId);

                    Pelsara.Mirage.Client.Cards.Card cardInstance;

                    // A card already known by this id is reused from ClientModel; only an unknown
                    // id creates a new instance at the card's level.
                    if (!ClientModel<Pelsara.Mirage.Client.Cards.Card>.TryGetFromId(card.id, out cardInstance))
                    {
                        cardInstance = Pelsara.Mirage.Client.Cards.Card.CreateInstance(card.id, cardTemplate, playerAlpha, card.lvl);
                    }

                    playerAlpha.Hand.Add(cardInstance);
                }
            }

            GameBoard gameBoard = new GameBoard(matchStateData.board.width, matchStateData.board.height, matchStateData.boardConfigId);
            // Tiles arrive as a flat list of terrain strings in row-major order, so index i maps
            // to x = i % Width and y = i / Width. With width 5, i = 7 lands at (2, 1).
            for (int i = 0; i < matchStateData.board.tiles.Count; i++)                                                                  //Tiles
            {
                string terrain = matchStateData.board.tiles[i];
                Tile tile = new Tile(terrain, new IntVector2(i % gameBoard.Width, i / gameBoard.Width));
                gameBoard.AddTile(tile);
            }
            for (int i = 0; i < matchStateData.board.pieces.Count; i++)                                                                  //Pieces
            {
                PieceData pieceData = matchStateData.board.pieces[i];
                CardTemplate cardTemplate = cardConfigManager.Reference.GetCardTemplate(pieceData.tId);

                TileObject tileObject;

                // A tId with no card template becomes a Base, which takes only the id, strength
                // and controller.
                if (cardTemplate == null)
                {
                    tileObject = new Pelsara.Mirage.Client.Board.Base(pieceData.id, pieceData.str, ClientModel<Player>.FromId(pieceData.cId));
                }
                else
                {
                    StatusEffect statuses = StatusEffect.None;

                    // Every status name is OR-ed into one flags value, so a piece with two
                    // statuses carries both bits; if the list is empty, None remains.
                    System.Collections.Generic.List<StatusEffect> statusList = System.EnumExtensions<StatusEffect>.GetValues(pieceData.sts);
                    for (int j = 0; j < statusList.Count; j++)
                    {
                        statuses = statuses | statusList[j];
                    }

                    // Unit shares its case with default, so Spell or any unlisted type also
                    // becomes a Unit.
                    switch (cardTemplate.CardType)
                    {
                        case CardType.Unit:
                        default:
                            tileObject = new Unit(pieceData.id, pieceData.tId, pieceData.lvl, ClientModel<Player>.FromId(pieceData.cId), ClientModel<Tile>.FromId(pieceData.pId), pieceData.str, statuses);
                            break;
                        case CardType.Hero:
                            tileObject = new Hero(pieceData.id, pieceData.tId, pieceData.lvl, ClientModel<Player>.FromId(pieceData.cId), ClientModel<Tile>.FromId(pieceData.pId), pieceData.str, statuses);
                            break;
                        case CardType.Building:
                            tileObject = new Building(pieceData.id, pieceData.tId, pieceData.lvl, ClientModel<Player>.FromId(pieceData.cId), ClientModel<Tile>.FromId(pieceData.pId), pieceData.str, statuses);
                            break;
                    }
                }
                ClientModel<Tile>.FromId(pieceData.pId).PlaceTileObject(tileObject);
            }

            // The board config id is lowercased before being parsed as a BoardLayout name.
            Pelsara.Mirage.Client.Board.BoardLayout layout = System.EnumExtensions<Pelsara.Mirage.Client.Board.BoardLayout>.GetValue(matchStateData.boardConfigId.ToLower());
            MatchState matchState = new MatchState(matchStateData.matchId, layout, gameBoard, players, startingPlayer, activePlayer);

            return matchState;
        }

        /// <summary>
        /// Builds a MatchState from the older two-player format: bottom player first, then top, on
        /// a board whose tiles carry their own coordinates and an optional tile object.
        /// </summary>
        public static MatchState ParseOldMatchStateData(OldMatchStateData matchStateData)
        {
            string localPlayerId = userDataService.Reference.UserData.UserID;

            System.Collections.Generic.List<Player> players = new System.Collections.Generic.List<Player>();
            players.Add(new Player(matchStateData.bottomPlayer.uid, matchStateData.bottomPlayer.displayName, matchStateData.bottomPlayer.currentMana, matchStateData.bottomPlayer.maxMana, matchStateData.bottomPlayer.rank, matchStateData.bottomPlayer.uid == localPlayerId ? localColor : remoteColor));
            players.Add(new Player(matchStateData.topPlayer.uid, matchStateData.topPlayer.displayName, matchStateData.topPlayer.currentMana, matchStateData.topPlayer.maxMana, matchStateData.topPlayer.rank, matchStateData.topPlayer.uid == localPlayerId ? localColor : remoteColor));

            // If neither uid matches activePlayerUserid, the top player at index 1 is chosen.
            Player startingPlayer = (players[0].Id == matchStateData.activePlayerUserid) ? players[0] : players[1];
            Player localPlayer = startingPlayer;

            GameBoard gameBoard = new GameBoard(matchStateData.board.width, matchStateData.board.height, matchStateData.boardConfigId);
            for (int i = 0; i < matchStateData.board.tiles.Count; i++)
            {
                Tile tile = new Tile(matchStateData.board.tiles[i].tileId, new IntVector2(matchStateData.board.tiles[i].x, matchStateData.board.tiles[i].y));

                if (matchStateData.board.tiles[i].tileObject != null)
                {
                    Pelsara.Mirage.Client.Board.TileObject tileObject = null;
                    // A tile object already known by this id is reused; otherwise a Base is made
                    // from its id, strength and controller.
                    if (!ClientModel<Pelsara.Mirage.Client.Board.TileObject>.TryGetFromId(matchStateData.board.tiles[i].tileObject.tileObjectId, out tileObject))
                    {
                        string tileObjectId = matchStateData.board.tiles[i].tileObject.tileObjectId;
                        Player controller = ClientModel<Player>.FromId(matchStateData.board.tiles[i].tileObject.controllerId);
                        int strength = matchStateData.board.tiles[i].tileObject.strength;
                       
                        tileObject = new Pelsara.Mirage.Client.Board.Base(tileObjectId, strength, controller);
                    }

                    tile.PlaceTileObject(tileObject);
                }

                gameBoard.AddTile(tile);
            }

           Pelsara.Mirage.Client.Board.BoardLayout layout = System.EnumExtensions<Pelsara.Mirage.Client.Board.BoardLayout>.GetValue(matchStateData.boardConfigId.ToLower());
           MatchState matchState = new MatchState(matchStateData.matchId, layout, gameBoard, players, startingPlayer, localPlayer);

           return matchState;
        }

        public static System.Collections.Generic.List<GameResult> ParseGameResultData(GameResultListData gameResultData)
        {
            return CreateGameResults(gameResultData);
        }

        static System.Collections.Generic.List<GameResult> CreateGameResults(GameResultListData gameResultListData)
        {
            System.Collections.Generic.List<GameResult> results = new System.Collections.Generic.List<GameResult>();
            for (int i = 0; i < gameResultListData.gameResults.Count; i++)
            {
                results.Add(CreateGameResult(gameResultListData.gameResults[i]));
            }
            return results;
        }

        /// <summary>
        /// A result that is itself a GameResultListData is expanded recursively into a
        /// CompositeGameResult of its children, and any other result builds itself through
        /// CreateInstance. For example, a list holding one plain result and one nested list of two
        /// yields a plain result followed by a composite of two.
        /// </summary>
        static GameResult CreateGameResult(GameResultData gameResultData)
        {
            if (gameResultData is GameResultListData)
                return new CompositeGameResult(CreateGameResults((gameResultData as GameResultListData)));

            return gameResultData.CreateInstance();
        }

        /// <summary>
        /// Returns null for a null message. Otherwise each play option becomes a PlayOptions of its
        /// card id and target tile ids, and recycleOptions are passed to Options unchanged.
        /// </summary>
        public static Options ParseOptionsData(OptionsData optionsData)
        {
            if (optionsData == null)
                return null;

            System.Collections.Generic.List<Pelsara.Mirage.Client.PlayOptions> options = new System.Collections.Generic.List<Pelsara.Mirage.Client.PlayOptions>();
            for (int i = 0; i < optionsData.playOptions.Count; i++)
            {
                string cardOption = optionsData.playOptions[i].cardId;

                System.Collections.Generic.List<string> tileOptions = (optionsData.playOptions[i].tiles == null) ? new System.Collections.Generic.List<string>() : optionsData.playOptions[i].tiles.Select(t => t.tileId).ToList();

                options.Add(new Pelsara.Mirage.Client.PlayOptions(cardOption, tileOptions));
            }

            return new Pelsara.Mirage.Client.Options(options, optionsData.recycleOptions);
        }

        /// <summary>
        /// Picks visuals in three steps: by card id, then by "token-" plus the first subtype, then
        /// a fallback where Building gets NoBuildingCardData and every other type gets
        /// NoHeroCardData. The visuals item supplies the ability trigger type, so it must be
        /// settled before the levels are built.
        /// </summary>
        public static Pelsara.Mirage.Configs.Cards.CardTemplate ParseCardTemplateData(CardTemplateData cardTemplateData)
        {
            CardVisualsDataItem cardVisualsDataItem = Enum<CardVisualsDataItem>.GetEnumItemByName(cardTemplateData.cardId);
            if (cardVisualsDataItem == null && cardTemplateData.subTypes != null && !cardTemplateData.subTypes.IsEmpty())
            {
                cardVisualsDataItem = Enum<CardVisualsDataItem>.GetEnumItemByName("token-" + cardTemplateData.subTypes[0]);
            }
            if (cardVisualsDataItem == null)
            {
                switch (((CardType)cardTemplateData.cardType))
                {
                    case CardType.Hero:
                    case CardType.Spell:
                    default:
                        cardVisualsDataItem = CardVisualsDataItem.NoHeroCardData;
                        break;
                    case CardType.Building:
                        cardVisualsDataItem = CardVisualsDataItem.NoBuildingCardData;
                        break;
                }
            }

            bool collectible = cardTemplateData.collectible;
            string cardId = cardTemplateData.cardId;
            string name = cardTemplateData.name;
            int cost = cardTemplateData.manaCost;
            int movement = cardTemplateData.movement;
            System.Collections.Generic.List<UnitType> subTypes = System.EnumExtensions<UnitType>.GetValues(cardTemplateData.subTypes);
            // Throws KeyNotFoundException for a rarity string that rarityMap does not hold.
            Rarity rarity = rarityMap[cardTemplateData.cardRarity];
            Kingdom cardType = (Kingdom)cardTemplateData.kingdom;

            System.Collections.Generic.List<CardLevel> levels = new System.Collections.Generic.List<CardLevel>();
            // Builds levels 1 through 5 by reading the fields named level1 to level5 through
            // reflection. Each Ability gets the card id, its 1-based level number, the visuals'
            // trigger type and the level's ability text passed to JSONObject.Create.
            for (int i = 1; i <= 5; ++i)
            {
                CardLevelData levelData = (CardLevelData)typeof(CardTemplateData).GetField("level" + i).GetValue(cardTemplateData);
                Ability ability = new Ability(cardId, i, cardVisualsDataItem.AbilityTriggerType, global::Primus.JSONObject.Create(levelData.ability));

                CardLevel level = null;
                // Spell levels keep manaCostModifier, while the other three types keep strength; a
                // cardType outside these four adds a null entry to the list.
                switch (((CardType)cardTemplateData.cardType))
                {
                    case CardType.Unit:
                        level = new UnitLevel(ability, levelData.strength);
                        break;
                    case CardType.Hero:
                        level = new HeroLevel(ability, levelData.strength);
                        break;
                    case CardType.Spell:
                        level = new SpellLevel(ability, levelData.manaCostModifier);
                        break;
                    case CardType.Building:
                        level = new BuildingLevel(ability, levelData.strength);
                        break;
                }
                levels.Add(level);
            }

            // An unknown cardType returns null. Spell and building templates take no subtypes or
            // movement.
            CardTemplate cardTemplate = null;
            switch (((CardType)cardTemplateData.cardType))
            {
                case CardType.Unit:
                    cardTemplate = new UnitCardTemplate(cardId, collectible, name, rarity, cardType, subTypes, cost, movement, levels, cardVisualsDataItem, null);
                    break;
                case CardType.Hero:
                    cardTemplate = new HeroCardTemplate(cardId, collectible, name, rarity, cardType, subTypes, cost, movement, levels, cardVisualsDataItem);
                    break;
                case CardType.Spell:
                    cardTemplate = new SpellCardTemplate(cardId, collectible, name, rarity, cardType, cost, levels, cardVisualsDataItem);
                    break;
                case CardType.Building:
                    cardTemplate = new BuildingCardTemplate(cardId, collectible, name, rarity, cardType, cost, levels, cardVisualsDataItem);
                    break;
            }

            return cardTemplate;
        }


        /// <summary>
        /// Returns false with three empty arrays for a null message, and true otherwise. Offers
        /// keep their position: each CardOffer receives its index, and null entries stay null in
        /// the same slot.
        /// </summary>
        public static bool ParseShopProducts(UserProductData message, out CardOffer[] userProducts, out IProduct[] updatedTimedProducts, out string[] purchasedConsumableIds)
        {
            if (message == null)
            {
                purchasedConsumableIds = new string[0];
                updatedTimedProducts = new IProduct[0];
                userProducts = new CardOffer[0];
                return false;
            }
        
        
            userProducts = new CardOffer[message.offers.Length];
            for (int i = 0; i < message.offers.Length; i++)
            {
                if (message.offers[i] == null)
                {
                    userProducts[i] = null;
                }
                else
                {
                    userProducts[i] = new CardOffer(i, message.offers[i].cardId, message.offers[i].cost, message.offers[i].resource);
                }
        
            }
        
            // There is one slot per limited entry, filled in dictionary enumeration order; a type
            // other than ShopTransaction or StoreTransaction leaves its slot null.
            updatedTimedProducts = new IProduct[message.limited.Count];
            int j = 0;
            foreach (var key in message.limited.Keys)
            {
                ProductConfigData data = message.limited[key];
                IProduct product = null;
                switch (data.type)
                {
                    case TransactionType.ShopTransaction:
                        product = new ShopProduct( key, data);
                        break;
                    case TransactionType.StoreTransaction:
                        product = new StoreProduct(key, data);
                        break;
                }
                updatedTimedProducts[j++] = product;
            }
        
            // The consumed ids are copied into a new array rather than handing back the message's
            // own array.
            purchasedConsumableIds = new string[message.consumed.Length];
            for (int i = 0; i < message.consumed.Length; i++)
            {
                purchasedConsumableIds[i] = message.consumed[i];
            }
        
            return true;
        }

        /// <summary>
        /// A null input gives a null trophy or level update, or an empty collection, so the
        /// returned UserDataUpdate always has non-null dictionaries and a non-null chest list.
        /// </summary>
        public static UserDataUpdate ParseRewardsData(TrophyRewardData trophyRewardData, int[] levelData, System.Collections.Generic.Dictionary<string, RewardData> resourceRewardData, System.Collections.Generic.Dictionary<string, RewardData> cardRewardData, ChestRewardData chestRewardData)
        {
            DataUpdate trophyUpdate = null;
            if (trophyRewardData != null)
            {
                // The update holds the new total and the change: previous 120 and current 150 give
                // DataUpdate(150, 30, 0, false).
                trophyUpdate = new DataUpdate(trophyRewardData.current, trophyRewardData.current - trophyRewardData.previous, 0, false);
            }

            UserLevelData userLevelData = null;
            if (levelData != null)
            {
                userLevelData = new UserLevelData(levelData);
            }

            System.Collections.Generic.Dictionary<string, DataUpdate> resourceUpdates = new System.Collections.Generic.Dictionary<string, DataUpdate>();
            if (resourceRewardData != null)
            {
                foreach (var key in resourceRewardData.Keys)
                {
                    resourceUpdates[key] = new DataUpdate(resourceRewardData[key].current, resourceRewardData[key].received, resourceRewardData[key].spent, resourceRewardData[key].hasAdUpgrade);
                }
            }

            System.Collections.Generic.Dictionary<string, DataUpdate> cardUpdates = new System.Collections.Generic.Dictionary<string, DataUpdate>();
            if (cardRewardData != null)
            {
                foreach (var key in cardRewardData.Keys)
                {
                    cardUpdates[key] = new DataUpdate(cardRewardData[key].current, cardRewardData[key].received, cardRewardData[key].spent, cardRewardData[key].hasAdUpgrade);
                }
            }

            System.Collections.Generic.List<ChestData> chestUpdates = new System.Collections.Generic.List<ChestData>();
            if (chestRewardData != null)
            {
                // The length of visualIds sets the count. contents, and hasAdUpgrades when
                // present, are read at the same index, and a null hasAdUpgrades array means no
                // chest gets the ad upgrade.
                for (int i = 0; i < chestRewardData.visualIds.Length; i++)
                {
                    chestUpdates.Add(new ChestData(chestRewardData.visualIds[i], chestRewardData.contents[i], chestRewardData.hasAdUpgrades == null ? false : chestRewardData.hasAdUpgrades[i]));
                }
            }

            UserDataUpdate userDataUpdate = new UserDataUpdate(trophyUpdate, userLevelData, resourceUpdates, cardUpdates, chestUpdates);
            return userDataUpdate;
        }
    }
}
