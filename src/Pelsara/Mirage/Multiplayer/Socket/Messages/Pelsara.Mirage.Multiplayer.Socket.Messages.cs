/*
 * Defines the socket messages exchanged with the game server. Send classes derive from
 * BaseSocketMessage, return a fixed MessageTypeID and fill the inherited data JSON object with
 * named fields in their constructors; those without a constructor leave data as the base provides
 * it. Receive classes are plain public-field holders read by the listeners. Match actions derive
 * from SendMatchMessage, which adds a fresh echo id, and ReceiveMatchMessage carries an echo back
 * so MatchResultListener can tie a reply to its request.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.External;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using Pelsara.Primus;
using Pelsara.Primus.Messages;
using Primus;
using System;
using System.Collections.Generic;

namespace Pelsara.Mirage.Multiplayer.Socket.Messages
{
	/// <summary>
	/// Reports a watched ad by its id under the key ad.
	/// </summary>
	public class MessageSendAdWatched : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 220;
			}
		}

		public MessageSendAdWatched(string adId)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("ad", adId);
			data = jSONObject;
		}
	}
	/// <summary>
	/// Sent as a plain message, not a SendMatchMessage, so no echo id accompanies the match id.
	/// </summary>
	public class MessageSendGameplayCheat : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 1076;
			}
		}

		public MessageSendGameplayCheat(string cheat, string matchId)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("cheat", cheat);
			jSONObject.AddField("matchId", matchId);
			data = jSONObject;
		}
	}
	/// <summary>
	/// Carries an empty JSON object, so the type id alone identifies the request.
	/// </summary>
	public class MessageSendGetCards : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 1071;
			}
		}

		public MessageSendGetCards()
		{
			data = new JSONObject();
		}
	}
	/// <summary>
	/// Also an empty payload; only the type id tells it apart from MessageSendGetCards.
	/// </summary>
	public class MessageSendGetResources : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 1072;
			}
		}

		public MessageSendGetResources()
		{
			data = new JSONObject();
		}
	}
	public class MessageSendGetReward : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 1070;
			}
		}

		public MessageSendGetReward(string rewardId)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("rewardId", rewardId);
			data = jSONObject;
		}
	}
	public class MessageSendGrantDecks : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 1075;
			}
		}

		public MessageSendGrantDecks()
		{
			data = new JSONObject();
		}
	}
	/// <summary>
	/// The quest id is sent under the key index, not questId.
	/// </summary>
	public class MessageSendQuestProgress : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 1078;
			}
		}

		public MessageSendQuestProgress(int questId)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("index", questId);
			data = jSONObject;
		}
	}
	public class MessageSendResetUser : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 1077;
			}
		}

		public MessageSendResetUser()
		{
			data = new JSONObject();
		}
	}
	/// <summary>
	/// Sends only the match id, without the echo that match actions carry.
	/// </summary>
	public class MessageSendWinGame : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 1073;
			}
		}

		public MessageSendWinGame(string matchId)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("matchId", matchId);
			data = jSONObject;
		}
	}
	/// <summary>
	/// Reply to a deck creation; DeckCreateListener forwards only this id.
	/// </summary>
	public class MessageReceiveDeckCreate
	{
		public string deckId;
	}
	public class MessageSendDeckCreate : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 41;
			}
		}

		/// <summary>
		/// The kingdom enum goes out as its integer value and the card ids as a JSON list; no
		/// deckId is sent, and the id comes back in MessageReceiveDeckCreate.
		/// </summary>
		public MessageSendDeckCreate(DeckTemplate deck)
		{
			data = new JSONObject();
			data.AddField("name", deck.Name);
			data.AddField("kingdom", (int)deck.Kingdom);
			data.AddList("cards", deck.CardIds);
		}
	}
	public class MessageSendDeckDelete : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 43;
			}
		}

		public MessageSendDeckDelete(string deckId)
		{
			data = new JSONObject();
			data.AddField("deckId", deckId);
		}
	}
	public class MessageSendDeckUpdate : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 42;
			}
		}

		/// <summary>
		/// Same fields as creation plus deckId, which identifies the deck being updated.
		/// </summary>
		public MessageSendDeckUpdate(DeckTemplate deck)
		{
			data = new JSONObject();
			data.AddField("deckId", deck.DeckId);
			data.AddField("name", deck.Name);
			data.AddField("kingdom", (int)deck.Kingdom);
			data.AddList("cards", deck.CardIds);
		}
	}
	/// <summary>
	/// resources starts as an empty dictionary rather than null; CardFusedListener reads card,
	/// level and resources.
	/// </summary>
	public class MessageReceiveCardFused
	{
		public int[] level;

		public CollectionData card;

		public Dictionary<string, RewardData> resources = new Dictionary<string, RewardData>();
	}
	/// <summary>
	/// Like the fused reply but with a cards dictionary and no single card; both dictionaries start
	/// empty.
	/// </summary>
	public class MessageReceiveCardUnlocked
	{
		public int[] level;

		public Dictionary<string, RewardData> resources = new Dictionary<string, RewardData>();

		public Dictionary<string, RewardData> cards = new Dictionary<string, RewardData>();
	}
	public class MessageSendFuseCard : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 70;
			}
		}

		/// <summary>
		/// The template id parameter is sent under the key cardId; MessageSendUnlockCard uses the
		/// same payload shape with a different type id.
		/// </summary>
		public MessageSendFuseCard(string templateId)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("cardId", templateId);
			data = jSONObject;
		}
	}
	public class MessageSendUnlockCard : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 71;
			}
		}

		public MessageSendUnlockCard(string templateId)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("cardId", templateId);
			data = jSONObject;
		}
	}
	/// <summary>
	/// MatchTimerListener reads a turnEndsAt of zero as no deadline, and MatchResultListener treats
	/// any non-null matchResults as a finished match.
	/// </summary>
	public class MessageReceiveMatchResult : ReceiveMatchMessage
	{
		public ulong turnEndsAt;

		public OptionsData options;

		public GameResultListData gameResults;

		public MatchResultsData matchResults;
	}
	/// <summary>
	/// MatchResumeListener reads matchState and options, and expects matchState.players to contain
	/// an active player for its TurnStarted entry.
	/// </summary>
	public class MessageReceiveMatchResume : ReceiveMatchMessage
	{
		public string matchId;

		public OptionsData options;

		public MatchStateData matchState;

		public ulong turnEndsAt;
	}
	public class MessageReceiveMatchStart : ReceiveMatchMessage
	{
		[Obsolete("This state is deprecated. Please use matchState instead")]
		public OldMatchStateData state;

		public MatchStateData matchState;

		public OptionsData options;

		public GameResultListData gameResults;

		public ulong turnEndsAt;
	}
	public class MessageSendEndTurn : SendMatchMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 81;
			}
		}

		/// <summary>
		/// data already exists here because the SendMatchMessage base constructor runs first and
		/// creates it with the echo field, so this only adds matchId.
		/// </summary>
		public MessageSendEndTurn(string matchId)
		{
			data.AddField("matchId", matchId);
		}
	}
	public class MessageSendMatchForfeit : SendMatchMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 82;
			}
		}

		public MessageSendMatchForfeit(string matchId)
		{
			data.AddField("matchId", matchId);
		}
	}
	public class MessageSendMatchResume : SendMatchMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 85;
			}
		}

		public MessageSendMatchResume(string matchId)
		{
			data.AddField("matchId", matchId);
		}
	}
	public class MessageSendPlayCard : SendMatchMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 83;
			}
		}

		/// <summary>
		/// Sends the card and target positions as integer indexes alongside the match id.
		/// </summary>
		public MessageSendPlayCard(string matchId, int cardIndex, int targetIndex)
		{
			data.AddField("matchId", matchId);
			data.AddField("cardIndex", cardIndex);
			data.AddField("targetIndex", targetIndex);
		}
	}
	public class MessageSendRecycleCard : SendMatchMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 84;
			}
		}

		public MessageSendRecycleCard(string matchId, int cardIndex)
		{
			data.AddField("matchId", matchId);
			data.AddField("cardIndex", cardIndex);
		}
	}
	public class ReceiveMatchMessage
	{
		public string echo;
	}
	/// <summary>
	/// Each instance gets a new GUID as RequestId and sends it as echo, so two sends of the same
	/// action can be told apart by their replies.
	/// </summary>
	public abstract class SendMatchMessage : BaseSocketMessage
	{
		private string requestId;

		public string RequestId => requestId;

		public SendMatchMessage()
		{
			requestId = Guid.NewGuid().ToString();
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("echo", requestId);
			data = jSONObject;
		}
	}
	/// <summary>
	/// Carries no fields; the message type itself is the whole reply.
	/// </summary>
	public class MessageReceiveMatchmakingCancelled
	{
	}
	public class MessageReceiveMatchmakingStarted
	{
	}
	/// <summary>
	/// Has no constructor, so no payload fields are set here.
	/// </summary>
	public class MessageSendMatchmakingCancel : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 51;
			}
		}
	}
	public class MessageSendMatchmakingStart : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 50;
			}
		}

		public MessageSendMatchmakingStart(string selectedDeckId, string gameMode)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("deckId", selectedDeckId);
			jSONObject.AddField("mode", gameMode);
			data = jSONObject;
		}
	}
	/// <summary>
	/// Quest lists here are jagged string arrays, the same shape as UserStartupData.quests.
	/// </summary>
	public class MessageReceiveQuestCancel
	{
		public string[][] quests;
	}
	public class MessageReceiveQuestComplete
	{
		public string[][] quests;

		public ReceivedRewardsData rewards;
	}
	public class MessageReceiveQuestGet
	{
		public int[] quests;
	}
	public class MessageRecieveQuestRefresh
	{
		public string[][] quests;

		public TimerConfigData timers;
	}
	public class MessageSendQuestCancel : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 112;
			}
		}

		/// <summary>
		/// Quests are addressed by their index, not by an id.
		/// </summary>
		public MessageSendQuestCancel(int questIndex)
		{
			data = new JSONObject();
			data.AddField("questIndex", questIndex);
		}
	}
	public class MessageSendQuestComplete : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 110;
			}
		}

		public MessageSendQuestComplete(int questIndex)
		{
			data = new JSONObject();
			data.AddField("questIndex", questIndex);
		}
	}
	public class MessageSendQuestGet : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 114;
			}
		}
	}
	public class MessageSendQuestRefresh : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 116;
			}
		}
	}
	public class MessageReceiveStorePurchase
	{
		public string[][] quests;

		public ReceivedRewardsData rewards;
	}
	public class MessageReceiveUserProducts : UserProductData
	{
	}
	public class MessageSendShopBuy : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 100;
			}
		}

		public MessageSendShopBuy(string packageID)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("packageId", packageID);
			data = jSONObject;
		}
	}
	public class MessageSendShopBuyCard : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 101;
			}
		}

		public MessageSendShopBuyCard(int offerIndex)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("offerIndex", offerIndex);
			data = jSONObject;
		}
	}
	public class MessageSendStorePurchase : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 105;
			}
		}

		/// <summary>
		/// The receipt is serialized to a JSON string and parsed back into a JSONObject, so its
		/// whole structure becomes the payload rather than hand-picked fields.
		/// </summary>
		public MessageSendStorePurchase(Pelsara.Mirage.IAP.ReceiptData receipt)
		{
			data = JSONObject.Create(JsonWrapperExt.ToJson(receipt, false));
		}
	}
	public class MessageSendUserProductsRequest : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 108;
			}
		}
	}
	public class MessageSendSingleplayerStart : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 55;
			}
		}

		public MessageSendSingleplayerStart(string selectedDeckId, string stageId)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("deckId", selectedDeckId);
			jSONObject.AddField("stageId", stageId);
			data = jSONObject;
		}
	}
	public class PendingRewardData
	{
		public string context;

		public ReceivedRewardsData rewards;
	}
	public class MessageReceivePlayerGameInfo
	{
		public PendingRewardData rewards;
	}
	public class MessageReceiveServerTime
	{
		public string time;
	}
	/// <summary>
	/// The hash in this reply is the value the client can send back in
	/// MessageSendStartupDataRequest.
	/// </summary>
	public class MessageReceiveStartupData
	{
		public string hash;

		public string[] maintenance;

		public string version;

		public Dictionary<string, LocalizationData> localization;

		public ConfigData config;

		public UserStartupData user;

		public TimerConfigData timers;

		public string activeMatchId;
	}
	public class MessageSendPlayerGameInfoRequest : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 45;
			}
		}
	}
	public class MessageSendServerTimeRequest : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 20;
			}
		}
	}
	public class MessageSendStartupDataRequest : BaseSocketMessage
	{
		public override int MessageTypeID
		{
			get
			{
				return 40;
			}
		}

		/// <summary>
		/// Sends the hash of the config the client already holds.
		/// </summary>
		public MessageSendStartupDataRequest(string configHash)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("hash", configHash);
			data = jSONObject;
		}
	}
}
