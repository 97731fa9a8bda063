// Stand-in for the game server's match: no rules engine, each move answered with a short, fixed-shape list of results.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelsara.Mirage.Campaign;

namespace Mirage.GameServer
{
	[JsonObject(MemberSerialization.Fields)]
	public class Match
	{
		private const string CPU_ID = "cpu";
		private const int WIDTH = 4;
		private const int HEIGHT = 5;
		private const int HAND_SIZE = 4;
		private const int BASE_STRENGTH = 10;

		[JsonIgnore]
		private readonly PlayerStore store;
		private readonly string[] deck;
		private readonly string stageId;
		private readonly List<JObject> hand = new List<JObject>();
		private readonly List<JObject> pieces = new List<JObject>();
		private List<JObject> playOptions = new List<JObject>();
		private List<string> recycleOptions = new List<string>();

		private int nextId;
		private int nextCard;
		private bool recycled;
		private int mana = 3;
		private int maxMana = 3;
		private string activePlayerId;
		private long turnEndsAt;

		public string Id { get; private set; }
		public bool Finished { get; private set; }

		/// <summary>When the local player's turn runs out, or 0 while it isn't theirs.</summary>
		public long LocalTurnEndsAt => Finished || activePlayerId != LocalId ? 0 : turnEndsAt;

		private string LocalId => store.Uid;

		public Match(PlayerStore store, string[] deck, string stageId)
		{
			this.store = store;
			this.deck = deck;
			this.stageId = stageId;
			Id = Guid.NewGuid().ToString("N");
			activePlayerId = LocalId;

			pieces.Add(new JObject { ["id"] = "base-" + CPU_ID, ["tId"] = "base", ["cId"] = CPU_ID, ["pId"] = TileId(1), ["lvl"] = 1, ["str"] = BASE_STRENGTH, ["sts"] = new JArray() });
			pieces.Add(new JObject { ["id"] = "base-" + LocalId, ["tId"] = "base", ["cId"] = LocalId, ["pId"] = TileId(WIDTH * (HEIGHT - 1) + 1), ["lvl"] = 1, ["str"] = BASE_STRENGTH, ["sts"] = new JArray() });
			while (hand.Count < HAND_SIZE && deck.Length > 0)
			{
				hand.Add(NewCard());
			}
		}

		public JObject Start()
		{
			turnEndsAt = PlayerStore.Now + store.TurnSeconds * 1000L;
			return new JObject
			{
				["matchState"] = MatchState(),
				["options"] = Options(),
				["gameResults"] = Results(Result("GameStartedResult"), Result("TurnStartedResult", "playerId", LocalId)),
				["turnEndsAt"] = turnEndsAt
			};
		}

		public JObject Resume()
		{
			return new JObject
			{
				["matchId"] = Id,
				["options"] = Options(),
				["matchState"] = MatchState(),
				["turnEndsAt"] = turnEndsAt
			};
		}

		public JObject PlayCard(int cardIndex, int targetIndex)
		{
			JObject option = cardIndex >= 0 && cardIndex < playOptions.Count ? playOptions[cardIndex] : null;
			JObject card = option == null ? null : hand.Find(c => (string)c["id"] == (string)option["cardId"]);
			if (card == null)
			{
				return Reply(new JArray());
			}

			JArray targets = (JArray)option["tiles"];
			string tileId = targetIndex >= 0 && targetIndex < targets.Count ? (string)targets[targetIndex]["tileId"] : null;

			JArray results = new JArray();
			hand.Remove(card);
			mana -= (int)card["mc"];
			results.Add(Result("CardPlayedResult", "cardId", card["id"], "tileId", tileId));
			results.Add(Result("ManaChangedResult", "playerId", LocalId, "newValue", mana));
			Draw(results);

			string cardType = CardType((string)card["tId"]);
			if (tileId != null && cardType != "spells")
			{
				string pieceId = "p" + (nextId++);
				JObject piece = new JObject { ["id"] = pieceId, ["tId"] = card["tId"], ["cId"] = LocalId, ["pId"] = tileId, ["lvl"] = card["lvl"], ["str"] = card["str"], ["sts"] = new JArray() };
				pieces.Add(piece);
				string spawnResult = cardType == "heroes" ? "HeroSpawnedResult" : cardType == "buildings" ? "BuildingSpawnedResult" : "UnitSpawnedResult";
				string idName = cardType == "heroes" ? "heroId" : cardType == "buildings" ? "buildingId" : "unitId";
				results.Add(Result(spawnResult, idName, pieceId, "templateId", card["tId"], "level", card["lvl"], "playerId", LocalId, "tileId", tileId));

				AddPlayResults(results, piece, tileId);
				if (Array.IndexOf(TileIds(), tileId) < WIDTH)
				{
					AttackBase(piece, results);
				}
			}

			return Finished ? Finish(results, true, "Default") : Reply(results);
		}

		public JObject RecycleCard(int cardIndex)
		{
			string cardId = cardIndex >= 0 && cardIndex < recycleOptions.Count ? recycleOptions[cardIndex] : null;
			JObject card = hand.Find(c => (string)c["id"] == cardId);
			if (card == null)
			{
				return Reply(new JArray());
			}

			JArray results = new JArray();
			hand.Remove(card);
			results.Add(Result("CardRecycledResult", "cardId", cardId));
			Draw(results);
			recycled = true;
			return Reply(results);
		}

		private void Draw(JArray results)
		{
			JObject drawn = NewCard();
			hand.Add(drawn);
			results.Add(Result("CardDrawnResult", "playerId", LocalId, "templateId", drawn["tId"], "cardId", drawn["id"], "level", drawn["lvl"]));
		}

		public JObject EndTurn()
		{
			activePlayerId = CPU_ID;
			turnEndsAt = PlayerStore.Now + store.TurnSeconds * 1000L;
			return Reply(new JArray(Result("TurnEndedResult", "playerId", LocalId), Result("TurnStartedResult", "playerId", CPU_ID)));
		}

		/// <summary>A local turn whose time has run out ends as at End turn, with the CPU's turn after it: their two results, or null while the turn has time left.</summary>
		public JObject[] EndTimedOutTurn()
		{
			return LocalTurnEndsAt == 0 || LocalTurnEndsAt > PlayerStore.Now ? null : new[] { EndTurn(), OpponentTurn() };
		}

		/// <summary>The CPU passes; at the start of the player's turn each of the player's units moves one row forward, or attacks the enemy base from the front row.</summary>
		public JObject OpponentTurn()
		{
			activePlayerId = LocalId;
			recycled = false;
			maxMana++;
			mana = maxMana;
			turnEndsAt = PlayerStore.Now + store.TurnSeconds * 1000L;

			JArray results = new JArray(
				Result("TurnEndedResult", "playerId", CPU_ID),
				Result("TurnStartedResult", "playerId", LocalId),
				Result("MaxManaChangedResult", "playerId", LocalId, "newValue", maxMana),
				Result("ManaChangedResult", "playerId", LocalId, "newValue", mana));
			foreach (JObject piece in pieces.Where(p => (string)p["cId"] == LocalId && (string)p["tId"] != "base" && CardType((string)p["tId"]) != "buildings").OrderBy(p => Array.IndexOf(TileIds(), (string)p["pId"])).ToList())
			{
				if (Finished)
				{
					break;
				}
				Advance(piece, results);
			}

			return Finished ? Finish(results, true, "Default") : Reply(results);
		}

		/// <summary>A cheat is a game result or a list of them, {"type": ..., "values": {...}}, sent back as they are.</summary>
		public JObject Cheat(string cheat)
		{
			JToken results = JToken.Parse(cheat);
			return Reply(results is JArray ? (JArray)results : new JArray(results));
		}

		public JObject Finish(bool won, string reason)
		{
			return Finish(new JArray(), won, reason);
		}

		private JObject Finish(JArray results, bool won, string reason)
		{
			Finished = true;
			activePlayerId = null;
			results.Add(Result("GameEndedResult", "winningPlayerId", won ? LocalId : CPU_ID));

			JObject player = store.Player;
			int previousTrophies = (int)player["trophies"];
			int trophies = Math.Max(0, previousTrophies + (won ? 10 : -5));
			player["trophies"] = trophies;

			JObject stage = won ? FindStage(stageId) : null;
			JToken rewardConfig = stage == null ? store.Config["matchRewards"]?[won ? "win" : "lose"] : stage[(int?)player["campaign"][stageId] == (int)Progress.Completed ? "rewardsRepeat" : "rewardsFirstTime"];
			JObject rewards = store.GrantRewards(rewardConfig);
			rewards["trophies"] = new JObject { ["previous"] = previousTrophies, ["dif"] = trophies - previousTrophies, ["current"] = trophies };
			if (stage != null)
			{
				CompleteStage(stage);
			}

			JObject reply = Reply(results);
			reply["matchResults"] = new JObject
			{
				["winner"] = won,
				["reason"] = reason,
				["rewards"] = rewards,
				["players"] = new JObject
				{
					[LocalId] = new JObject
					{
						["deck"] = new JObject(deck.GroupBy(c => c).Select(g => new JProperty(g.Key, g.Count()))),
						["rank"] = player["rank"],
						["trophies"] = trophies
					},
					[CPU_ID] = new JObject { ["deck"] = new JObject(), ["rank"] = player["rank"], ["trophies"] = 0 }
				},
				["quests"] = new JArray(((JArray)player["quests"]).Select(q => int.Parse((string)q[3])))
			};
			return reply;
		}

		/// <summary>The stage of the config's campaign, or null.</summary>
		private JObject FindStage(string id)
		{
			return id == null ? null : store.Config["game"]["campaign"]["stages"].Children<JObject>().FirstOrDefault(s => (string)s["id"] == id);
		}

		/// <summary>A won stage is completed, and the stage after it in the campaign (the next group's first after a group's last), if locked, becomes available.</summary>
		private void CompleteStage(JObject stage)
		{
			JObject progress = (JObject)store.Player["campaign"];
			progress[(string)stage["id"]] = (int)Progress.Completed;

			JObject next = stage.Parent.Children<JObject>().SkipWhile(s => s != stage).Skip(1).FirstOrDefault();
			if (next != null && ((int?)progress[(string)next["id"]] ?? (int)Progress.Locked) == (int)Progress.Locked)
			{
				progress[(string)next["id"]] = (int)Progress.Available;
			}
		}

		/// <summary>The setting "playResults": results added to each unit played, "$unit", "$tile", "$player", "$enemy", "$enemyBase" filled in; a strength they set is the unit's.</summary>
		private void AddPlayResults(JArray results, JObject piece, string tileId)
		{
			if (store.PlayResults == null)
			{
				return;
			}

			string text = store.PlayResults.ToString(Newtonsoft.Json.Formatting.None)
				.Replace("$unit", (string)piece["id"]).Replace("$tile", tileId).Replace("$player", LocalId)
				.Replace("$enemyBase", "base-" + CPU_ID).Replace("$enemy", CPU_ID);
			foreach (JToken result in JArray.Parse(text))
			{
				results.Add(result);
				if ((string)result["type"] == "TileObjectStrengthChangedResult" && (string)result["values"]["tileObjectId"] == (string)piece["id"])
				{
					piece["str"] = result["values"]["strength"];
				}
			}
		}

		/// <summary>A unit moves to the tile in front of it if it is free; from the front row, or with the enemy base in front of it, it attacks the base.</summary>
		private void Advance(JObject piece, JArray results)
		{
			int index = Array.IndexOf(TileIds(), (string)piece["pId"]);
			string ahead = index < WIDTH ? null : TileId(index - WIDTH);
			JObject inFront = pieces.Find(p => (string)p["pId"] == ahead);
			if (ahead == null || inFront == EnemyBase)
			{
				AttackBase(piece, results);
			}
			else if (inFront == null)
			{
				piece["pId"] = ahead;
				results.Add(Result("TileObjectAdvancedResult", "tileObjectId", piece["id"], "targetId", ahead));
			}
		}

		/// <summary>The unit deals its strength to the enemy base and stays: attacked, both damaged, both strengths (the group the client's attack visuals wait for).</summary>
		private void AttackBase(JObject piece, JArray results)
		{
			JObject enemyBase = EnemyBase;
			int damage = Math.Min((int)piece["str"], (int)enemyBase["str"]);
			enemyBase["str"] = (int)enemyBase["str"] - damage;

			results.Add(Result("TileObjectAttackedResult", "attackerId", piece["id"], "defenderId", enemyBase["id"]));
			results.Add(Result("TileObjectDamagedResult", "tileObjectId", piece["id"], "amount", 0));
			results.Add(Result("TileObjectDamagedResult", "tileObjectId", enemyBase["id"], "amount", damage));
			results.Add(Result("TileObjectStrengthChangedResult", "tileObjectId", piece["id"], "strength", piece["str"]));
			results.Add(Result("TileObjectStrengthChangedResult", "tileObjectId", enemyBase["id"], "strength", enemyBase["str"]));
			Finished = (int)enemyBase["str"] <= 0;
		}

		private JObject EnemyBase => pieces.Find(p => (string)p["id"] == "base-" + CPU_ID);

		private JObject Reply(JArray results)
		{
			return new JObject
			{
				["options"] = Options(),
				["gameResults"] = new JObject { ["data"] = results },
				["turnEndsAt"] = Finished ? 0 : turnEndsAt
			};
		}

		private JObject Options()
		{
			playOptions = new List<JObject>();
			recycleOptions = new List<string>();
			if (activePlayerId == LocalId)
			{
				string[] freeTiles = TileIds().Where(t => !pieces.Any(p => (string)p["pId"] == t)).ToArray();
				foreach (JObject card in hand.Where(c => (int)c["mc"] <= mana))
				{
					bool spell = CardType((string)card["tId"]) == "spells";
					playOptions.Add(new JObject { ["cardId"] = card["id"], ["tiles"] = new JArray(spell ? new JObject[0] : freeTiles.Select(t => new JObject { ["tileId"] = t })) });
				}
				if (!recycled)
				{
					recycleOptions.AddRange(hand.Select(c => (string)c["id"]));
				}
			}

			return new JObject { ["playOptions"] = new JArray(playOptions), ["recycleOptions"] = new JArray(recycleOptions) };
		}

		private JObject MatchState()
		{
			JObject profile = (JObject)store.Player["profile"];
			return new JObject
			{
				["matchId"] = Id,
				["boardConfigId"] = "neutral_4x5",
				["board"] = new JObject { ["width"] = WIDTH, ["height"] = HEIGHT, ["tiles"] = new JArray(TileIds()), ["pieces"] = new JArray(pieces) },
				["players"] = new JArray(
					new JObject { ["uid"] = LocalId, ["displayName"] = profile["name"], ["rank"] = store.Player["rank"], ["maxMana"] = maxMana, ["currentMana"] = mana, ["isCpu"] = false, ["isActive"] = activePlayerId == LocalId, ["isStarting"] = true, ["cards"] = new JArray(hand) },
					new JObject { ["uid"] = CPU_ID, ["displayName"] = "CPU", ["rank"] = store.Player["rank"], ["maxMana"] = maxMana, ["currentMana"] = maxMana, ["isCpu"] = true, ["isActive"] = activePlayerId == CPU_ID, ["isStarting"] = false, ["cards"] = new JArray() })
			};
		}

		private JObject NewCard()
		{
			string templateId = deck[nextCard++ % deck.Length];
			JObject template = store.FindCardTemplate(templateId);
			JObject owned = store.FindCard(templateId);
			int level = owned == null ? 1 : (int)owned["level"];
			JObject levelData = template?["level" + level] as JObject;

			return new JObject
			{
				["id"] = "c" + (nextId++),
				["tId"] = templateId,
				["lvl"] = level,
				["mc"] = ((int?)template?["manaCost"] ?? 0) + ((int?)levelData?["manaCostModifier"] ?? 0),
				["str"] = (int?)levelData?["strength"] ?? 0
			};
		}

		private string CardType(string templateId)
		{
			foreach (JProperty group in ((JObject)store.Config["game"]["cards"]).Properties())
			{
				if (group.Value.Any(t => (string)t["cardId"] == templateId))
				{
					return group.Name;
				}
			}
			return "units";
		}

		private static string TileId(int index)
		{
			return "tile-" + index;
		}

		private static string[] TileIds()
		{
			return Enumerable.Range(0, WIDTH * HEIGHT).Select(TileId).ToArray();
		}

		private static JObject Results(params JObject[] results)
		{
			return new JObject { ["data"] = new JArray(results) };
		}

		private static JObject Result(string type, params object[] values)
		{
			JObject valueObject = new JObject();
			for (int i = 0; i < values.Length; i += 2)
			{
				valueObject[(string)values[i]] = values[i + 1] == null ? JValue.CreateNull() : JToken.FromObject(values[i + 1]);
			}
			return new JObject { ["type"] = type, ["values"] = valueObject };
		}
	}
}
