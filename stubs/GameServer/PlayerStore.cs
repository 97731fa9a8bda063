// Stand-in for the game server's storage: the one player's state and the game config, held in memory from Data/*.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Mirage.GameServer
{
	public class PlayerStore
	{
		public readonly object Sync = new object();
		public readonly HashSet<string> Tokens = new HashSet<string>();

		public JObject Config { get; private set; }
		public JObject Player { get; private set; }
		public string ConfigHash { get; private set; }
		public int TurnSeconds { get; private set; }
		public JArray PlayResults { get; private set; }

		public SocketSession Session { get; set; }
		public Match Match { get; set; }

		private readonly string playerText;

		public PlayerStore(string configFile, string playerFile, int turnSeconds, JArray playResults)
		{
			string configText = File.ReadAllText(configFile);
			Config = JObject.Parse(configText);
			ConfigHash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(configText))).ToLowerInvariant();
			playerText = File.ReadAllText(playerFile);
			Player = JObject.Parse(playerText);
			TurnSeconds = turnSeconds;
			PlayResults = playResults;
		}

		public string Uid => (string)Player["profile"]["uid"];

		public static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		public void Reset()
		{
			Player = JObject.Parse(playerText);
			Match = null;
		}

		public JObject Timers()
		{
			return new JObject
			{
				["current"] = Now,
				["rankReset"] = Now + (long)TimeSpan.FromDays(7).TotalMilliseconds,
				["questReset"] = Now + (long)TimeSpan.FromHours(12).TotalMilliseconds
			};
		}

		public JObject FindCard(string cardId)
		{
			foreach (JObject card in (JArray)Player["cards"])
			{
				if ((string)card["cardId"] == cardId)
				{
					return card;
				}
			}
			return null;
		}

		public JObject FindCardTemplate(string cardId)
		{
			foreach (JProperty group in ((JObject)Config["game"]["cards"]).Properties())
			{
				foreach (JObject template in (JArray)group.Value)
				{
					if ((string)template["cardId"] == cardId)
					{
						return template;
					}
				}
			}
			return null;
		}

		/// <summary>Changes a resource by amount; null when the player can't pay.</summary>
		public JObject ChangeResource(string resourceId, int amount)
		{
			JObject resources = (JObject)Player["resources"];
			int current = (int?)resources[resourceId] ?? 0;
			if (current + amount < 0)
			{
				return null;
			}

			resources[resourceId] = current + amount;
			return new JObject
			{
				["spent"] = amount < 0 ? -amount : 0,
				["received"] = amount > 0 ? amount : 0,
				["current"] = current + amount,
				["hasAdUpgrade"] = false
			};
		}

		public JObject GrantCard(string cardId, int copies)
		{
			int received = copies;
			JObject card = FindCard(cardId);
			if (card == null)
			{
				card = new JObject { ["cardId"] = cardId, ["level"] = 1, ["exp"] = 0 };
				((JArray)Player["cards"]).Add(card);
				copies--;
			}

			card["exp"] = (int)card["exp"] + copies;
			return new JObject
			{
				["spent"] = 0,
				["received"] = received,
				["current"] = card["exp"],
				["hasAdUpgrade"] = false
			};
		}

		/// <summary>Grants a RewardConfigData ({resources, cards}) and answers it as ReceivedRewardsData.</summary>
		public JObject GrantRewards(JToken rewardConfig)
		{
			JObject resources = new JObject();
			JObject cards = new JObject();

			if (rewardConfig != null && rewardConfig.Type == JTokenType.Object)
			{
				if (rewardConfig["resources"] is JObject resourceRewards)
				{
					foreach (JProperty resource in resourceRewards.Properties())
					{
						resources[resource.Name] = ChangeResource(resource.Name, (int)resource.Value);
					}
				}

				if (rewardConfig["cards"] is JArray cardRewards)
				{
					foreach (JToken cardId in cardRewards)
					{
						cards[(string)cardId] = GrantCard((string)cardId, 1);
					}
				}
			}

			return new JObject
			{
				["level"] = Player["profile"]["level"].DeepClone(),
				["resources"] = resources,
				["cards"] = cards
			};
		}
	}
}
