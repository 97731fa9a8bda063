// Stand-in for the game server's socket: answers each request of the client from the one player's state.
using System;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Pelsara.Mirage.Exceptions;
using Pelsara.Mirage.Multiplayer.Socket.Messages;

namespace Mirage.GameServer
{
	public class SocketSession
	{
		// Frame types of the socket itself, as in PelsaraPrimusClient.
		private const int ERROR_MESSAGE_TYPE = 0;
		private const int PING_MESSAGE_TYPE = 1;
		private const int MAINTENANCE_ERROR_CODE = 503;
		private static readonly string[] QUEST_TYPES = { "DAILY", "HEROIC", "UNIQUE" };

		private readonly PlayerStore store;
		private readonly WebSocket socket;
		private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
		private CancellationTokenSource matchmaking;

		// The one player the server holds has one turn timer, set again after each message.
		private static Timer turnTimer;

		public static double MatchmakingSeconds { get; set; }

		public SocketSession(PlayerStore store, WebSocket socket)
		{
			this.store = store;
			this.socket = socket;
		}

		public async Task Run()
		{
			AnnounceMaintenance();
			byte[] buffer = new byte[8192];
			MemoryStream message = new MemoryStream();
			try
			{
				while (socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						break;
					}

					message.Write(buffer, 0, result.Count);
					if (result.EndOfMessage)
					{
						JObject frame = JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
						message.SetLength(0);
						lock (store.Sync)
						{
							Handle((int)frame["type"], frame["data"] as JObject ?? new JObject());
							store.Save();
							SetTurnTimer();
						}
					}
				}
			}
			catch (Exception e) when (e is WebSocketException || e is IOException)
			{
			}
		}

		public void Send(int type, JToken data)
		{
			string text = new JObject { ["type"] = type, ["data"] = data }.ToString(Newtonsoft.Json.Formatting.None);
			byte[] bytes = Encoding.UTF8.GetBytes(text);

			sendLock.Wait();
			try
			{
				socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
			}
			catch (Exception)
			{
			}
			finally
			{
				sendLock.Release();
			}
		}

		private void Send(SocketReceiveMessageType type, JToken data)
		{
			Send((int)type, data);
		}

		// When the config's maintenance window begins, a client still on is told so with the maintenance error.
		private void AnnounceMaintenance()
		{
			JArray maintenance = store.Config["maintenance"] as JArray;
			long wait = maintenance != null && maintenance.Count >= 2 ? (long)maintenance[0] - PlayerStore.Now : -1;
			if (wait > 0)
			{
				Task.Delay(TimeSpan.FromMilliseconds(wait)).ContinueWith(_ =>
				{
					if (socket.State == WebSocketState.Open)
					{
						SendError(MAINTENANCE_ERROR_CODE, "maintenance");
					}
				});
			}
		}

		private void SendError(int code, string message)
		{
			Send(ERROR_MESSAGE_TYPE, new JObject { ["code"] = code, ["message"] = message });
		}

		private void Handle(int type, JObject data)
		{
			JObject player = store.Player;
			switch (type)
			{
				case PING_MESSAGE_TYPE:
					Send(PING_MESSAGE_TYPE, data);
					break;

				case 20:
					Send(SocketReceiveMessageType.SERVER_TIME, new JObject { ["time"] = PlayerStore.Now.ToString() });
					break;

				case 40:
					if (store.Config["maintenance"] is JArray maintenance && maintenance.Count >= 2 && (long)maintenance[0] <= PlayerStore.Now && PlayerStore.Now < (long)maintenance[1])
					{
						SendError(MAINTENANCE_ERROR_CODE, "maintenance");
						break;
					}
					Send(SocketReceiveMessageType.STARTUP_DATA, new JObject
					{
						["hash"] = store.ConfigHash,
						["version"] = (string)store.Config["version"],
						["maintenance"] = store.Config["maintenance"]?.DeepClone(),
						["localization"] = store.Localization(),
						["config"] = (string)data["hash"] == store.ConfigHash ? null : store.Config["game"].DeepClone(),
						["user"] = UserData(),
						["timers"] = store.Timers(),
						["activeMatchId"] = store.Match?.Id
					});
					break;

				case 41:
					string deckId = Guid.NewGuid().ToString("N");
					((JArray)player["decks"]).Add(new JObject { ["deckId"] = deckId, ["name"] = data["name"], ["kingdom"] = data["kingdom"], ["cards"] = data["cards"] });
					Send(SocketReceiveMessageType.DECK_CREATED, new JObject { ["deckId"] = deckId });
					break;

				case 42:
					JObject deck = FindDeck((string)data["deckId"]);
					if (deck != null)
					{
						deck["name"] = data["name"];
						deck["kingdom"] = data["kingdom"];
						deck["cards"] = data["cards"];
					}
					break;

				case 43:
					FindDeck((string)data["deckId"])?.Remove();
					break;

				case 45:
					Send(SocketReceiveMessageType.PLAYER_GAME_INFO, new JObject());
					break;

				case 50:
					Send(SocketReceiveMessageType.MATCHMAKING_START, new JObject());
					FindOpponent((string)data["deckId"]);
					break;

				case 51:
					matchmaking?.Cancel();
					Send(SocketReceiveMessageType.MATCHMAKING_CANCEL, new JObject());
					break;

				case 55:
					StartMatch((string)data["deckId"], (string)data["stageId"]);
					break;

				case 70:
					FuseCard((string)data["cardId"]);
					break;

				case 71:
					UnlockCard((string)data["cardId"]);
					break;

				case 81:
				case 82:
				case 83:
				case 84:
				case 1073:
				case 1076:
					PlayMatch(type, data);
					break;

				case 85:
					if (!IsCurrentMatch((string)data["matchId"]))
					{
						break;
					}
					Send(SocketReceiveMessageType.MATCH_RESUME, store.Match.Resume());
					break;

				case 100:
					BuyShopItem((string)data["packageId"]);
					break;

				case 101:
					BuyCardOffer((int)data["offerIndex"]);
					break;

				case 105:
					// A stand-in can't check a store receipt: it is refused, as an unchecked one must be.
					SendError((int)NetworkErrorType.MIRAGE_STORE_RECEIPT_INVALID, "receipt can't be verified");
					break;

				case 108:
					Send(SocketReceiveMessageType.SHOP_USER_PRODUCTS, player["offers"].DeepClone());
					break;

				case 110:
					CompleteQuest((int)data["questIndex"]);
					break;

				case 112:
					CancelQuest((int)data["questIndex"]);
					break;

				case 114:
					Send(SocketReceiveMessageType.QUEST_GET, new JObject { ["quests"] = QuestProgress() });
					break;

				case 116:
					Send(SocketReceiveMessageType.QUEST_REFRESH, new JObject { ["quests"] = player["quests"].DeepClone(), ["timers"] = store.Timers() });
					break;

				case 220:
					Send(SocketReceiveMessageType.AD_REWARD, store.GrantAdReward((string)data["ad"]));
					break;

				case 1070:
					Send(SocketReceiveMessageType.RECEIVE_REWARD, store.GrantRewards(store.Config["freeRewards"]?[(string)data["rewardId"]]));
					break;

				case 1071:
					Send(SocketReceiveMessageType.RECEIVE_CARDS, store.GrantRewards(new JObject { ["cards"] = new JArray(AllCardIds()) }));
					break;

				case 1072:
					Send(SocketReceiveMessageType.RECEIVE_RESOURCES, store.GrantRewards(store.Config["freeRewards"]?["resources"]));
					break;

				case 1075:
					break;

				case 1077:
					store.Reset();
					break;

				case 1078:
					AddQuestProgress((int)data["index"]);
					break;

				default:
					SendError((int)NetworkErrorType.MESSAGE_UNKNOWN, "unknown message type " + type);
					break;
			}
		}

		private JObject UserData()
		{
			JObject user = (JObject)store.Player.DeepClone();
			user.Remove("kongLinked");
			return user;
		}

		private JObject FindDeck(string deckId)
		{
			return ((JArray)store.Player["decks"]).Children<JObject>().FirstOrDefault(d => (string)d["deckId"] == deckId);
		}

		private string[] AllCardIds()
		{
			return ((JObject)store.Config["game"]["cards"]).Properties().SelectMany(p => p.Value.Select(t => (string)t["cardId"])).ToArray();
		}

		private bool IsCurrentMatch(string matchId)
		{
			if (store.Match != null && store.Match.Id == matchId)
			{
				return true;
			}

			SendError((int)NetworkErrorType.MIRAGE_GAMEPLAY_UNKNOWN_MATCH, "unknown match " + matchId);
			return false;
		}

		// The opponent is found after the settings' matchmaking seconds, unless the player cancels first.
		private void FindOpponent(string deckId)
		{
			if (MatchmakingSeconds <= 0)
			{
				StartMatch(deckId, null);
				return;
			}

			CancellationTokenSource search = matchmaking = new CancellationTokenSource();
			Task.Delay(TimeSpan.FromSeconds(MatchmakingSeconds)).ContinueWith(_ =>
			{
				lock (store.Sync)
				{
					if (!search.IsCancellationRequested && socket.State == WebSocketState.Open)
					{
						StartMatch(deckId, null);
						store.Save();
						SetTurnTimer();
					}
				}
			});
		}

		private void StartMatch(string deckId, string stageId)
		{
			JObject deck = FindDeck(deckId) ?? ((JArray)store.Player["decks"]).Children<JObject>().FirstOrDefault();
			string[] cards = deck == null ? AllCardIds() : deck["cards"].Select(c => (string)c).ToArray();

			store.Match = new Match(store, cards, stageId);
			Send(SocketReceiveMessageType.MATCH_START, store.Match.Start());
		}

		private void PlayMatch(int type, JObject data)
		{
			if (!IsCurrentMatch((string)data["matchId"]))
			{
				return;
			}

			Match match = store.Match;
			JObject result;
			switch (type)
			{
				case 81:
					result = match.EndTurn();
					break;
				case 82:
					result = match.Finish(false, "Conceded");
					break;
				case 83:
					result = match.PlayCard((int)data["cardIndex"], (int)data["targetIndex"]);
					break;
				case 84:
					result = match.RecycleCard((int)data["cardIndex"]);
					break;
				case 1073:
					result = match.Finish(true, "Default");
					break;
				default:
					result = match.Cheat((string)data["cheat"]);
					break;
			}

			result["echo"] = data["echo"];
			Send(SocketReceiveMessageType.MATCH_RESULT, result);

			if (!match.Finished && type == 81)
			{
				Send(SocketReceiveMessageType.MATCH_RESULT, match.OpponentTurn());
			}
			if (match.Finished)
			{
				store.Match = null;
			}
		}

		private void SetTurnTimer()
		{
			long endsAt = store.Match?.LocalTurnEndsAt ?? 0;
			turnTimer?.Dispose();
			turnTimer = endsAt == 0 ? null : new Timer(_ => EndTimedOutTurn(), null, Math.Max(0, endsAt - PlayerStore.Now), Timeout.Infinite);
		}

		// When the local turn's time runs out, the server ends it as at End turn and sends both results unasked.
		private void EndTimedOutTurn()
		{
			lock (store.Sync)
			{
				Match match = store.Match;
				JObject[] results = match?.EndTimedOutTurn();
				if (results == null)
				{
					return;
				}

				foreach (JObject result in results)
				{
					Send(SocketReceiveMessageType.MATCH_RESULT, result);
				}
				if (match.Finished)
				{
					store.Match = null;
				}
				store.Save();
				SetTurnTimer();
			}
		}

		private void FuseCard(string cardId)
		{
			JObject card = store.FindCard(cardId);
			int cost = (int?)store.Config["fuseCost"] ?? 0;
			JObject gold = card == null ? null : store.ChangeResource("soft", -cost * (int)card["level"]);
			if (gold == null)
			{
				SendError((int)NetworkErrorType.UNKNOWN, "can't fuse " + cardId);
				return;
			}

			card["level"] = (int)card["level"] + 1;
			card["exp"] = 0;
			JArray level = (JArray)store.Player["profile"]["level"];
			level[1] = (int)level[1] + (int)card["level"];

			Send(SocketReceiveMessageType.CARD_FUSED, new JObject
			{
				["card"] = card.DeepClone(),
				["level"] = level.DeepClone(),
				["resources"] = new JObject { ["soft"] = gold }
			});
		}

		private void UnlockCard(string cardId)
		{
			if (store.FindCardTemplate(cardId) == null)
			{
				SendError((int)NetworkErrorType.UNKNOWN, "unknown card " + cardId);
				return;
			}

			JObject rewards = store.GrantRewards(new JObject { ["cards"] = new JArray(cardId) });
			Send(SocketReceiveMessageType.CARD_UNLOCKED, rewards);
		}

		private void BuyShopItem(string packageId)
		{
			JObject product = store.Config["game"]["shop"]?[packageId] as JObject;
			if (product == null || (string)product["type"] != "ShopTransaction")
			{
				SendError((int)NetworkErrorType.MIRAGE_STORE_UNSUPPORTED_PRODUCT, "unknown product " + packageId);
				return;
			}

			JObject payment = store.ChangeResource((string)product["resource"], -(int)product["cost"]);
			if (payment == null)
			{
				SendError((int)NetworkErrorType.UNKNOWN, "not enough " + product["resource"]);
				return;
			}

			JObject rewards = store.GrantRewards(product["rewards"]);
			JObject resources = (JObject)rewards["resources"];
			resources[(string)product["resource"]] = resources[(string)product["resource"]] ?? payment;
			Send(SocketReceiveMessageType.SHOP_BUY, rewards);
		}

		private void BuyCardOffer(int offerIndex)
		{
			JArray offers = (JArray)store.Player["offers"]["offers"];
			JObject offer = offerIndex >= 0 && offerIndex < offers.Count ? offers[offerIndex] as JObject : null;
			JObject payment = offer == null ? null : store.ChangeResource((string)offer["resource"], -(int)offer["cost"]);
			if (payment == null)
			{
				SendError((int)NetworkErrorType.MIRAGE_PURCHASE_LIMIT, "can't buy offer " + offerIndex);
				return;
			}

			offers[offerIndex] = JValue.CreateNull();
			JObject rewards = store.GrantRewards(new JObject { ["cards"] = new JArray((string)offer["cardId"]) });
			rewards["resources"][(string)offer["resource"]] = payment;
			Send(SocketReceiveMessageType.SHOP_BUY_CARD, rewards);
		}

		private JArray QuestProgress()
		{
			return new JArray(((JArray)store.Player["quests"]).Select(q => int.Parse((string)q[3])));
		}

		private JArray Quest(int questIndex)
		{
			JArray quests = (JArray)store.Player["quests"];
			return questIndex >= 0 && questIndex < quests.Count ? (JArray)quests[questIndex] : null;
		}

		private void CompleteQuest(int questIndex)
		{
			JArray quest = Quest(questIndex);
			JObject config = quest == null ? null : store.Config["game"]["quests"]?[(string)quest[1]] as JObject;
			if (config == null || (bool)quest[2] || int.Parse((string)quest[3]) < (int)config["amount"])
			{
				SendError((int)NetworkErrorType.UNKNOWN, "quest " + questIndex + " can't be completed");
				return;
			}

			quest[2] = "true";
			Send(SocketReceiveMessageType.QUEST_COMPLETE, new JObject
			{
				["quests"] = store.Player["quests"].DeepClone(),
				["rewards"] = store.GrantRewards(config["rewards"])
			});
		}

		private void CancelQuest(int questIndex)
		{
			JArray quest = Quest(questIndex);
			if (quest == null || !bool.Parse((string)quest[4]))
			{
				SendError((int)NetworkErrorType.UNKNOWN, "quest " + questIndex + " can't be cancelled");
				return;
			}

			string[] used = ((JArray)store.Player["quests"]).Select(q => (string)q[1]).ToArray();
			JProperty next = ((JObject)store.Config["game"]["quests"]).Properties().FirstOrDefault(p => !used.Contains(p.Name));
			if (next != null)
			{
				quest.Replace(new JArray(Array.IndexOf(QUEST_TYPES, (string)next.Value["type"]).ToString(), next.Name, "false", "0", "true"));
			}

			Send(SocketReceiveMessageType.QUEST_CANCEL, new JObject { ["quests"] = store.Player["quests"].DeepClone() });
		}

		private void AddQuestProgress(int questIndex)
		{
			JArray quest = Quest(questIndex);
			if (quest != null)
			{
				quest[3] = (int.Parse((string)quest[3]) + 1).ToString();
			}

			Send(SocketReceiveMessageType.QUEST_GET, new JObject { ["quests"] = QuestProgress() });
		}
	}
}
