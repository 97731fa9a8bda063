// Stand-in for the game server's storage: the one player's state and the game config, held in memory from Data/*.json.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Mirage.GameServer
{
	public class PlayerStore
	{
		public readonly object Sync = new object();

		public JObject Config { get; private set; }
		public JObject Player { get; private set; }
		public string ConfigHash { get; private set; }
		public int TurnSeconds { get; private set; }
		public JArray PlayResults { get; private set; }

		/// <summary>The server's own address (http://host:port), which the language files' urls start with.</summary>
		public string Address { get; set; }

		public SocketSession Session { get; set; }
		public Match Match { get; set; }

		private readonly string playerText;
		private readonly string dataFolder;

		public PlayerStore(string configFile, string playerFile, int turnSeconds, JArray playResults)
		{
			dataFolder = Path.GetDirectoryName(configFile);
			string configText = File.ReadAllText(configFile);
			Config = JObject.Parse(configText);
			ConfigHash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(configText))).ToLowerInvariant();
			playerText = File.ReadAllText(playerFile);
			Player = JObject.Parse(playerText);
			TurnSeconds = turnSeconds;
			PlayResults = playResults;
		}

		public string Uid => (string)Player["profile"]["uid"];

		// The server's clock, ahead of the machine's by the clockOffsetSeconds setting (a server clock the device's doesn't match).
		public static long ClockOffset { get; set; }

		public static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ClockOffset;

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

		/// <summary>The config's languages ({name: file under Data}) as the startup data's {name: {url, hash}}.</summary>
		public JObject Localization()
		{
			JObject languages = new JObject();
			foreach (JProperty language in ((JObject)Config["localization"]).Properties())
			{
				byte[] bytes = File.ReadAllBytes(Path.Combine(dataFolder, (string)language.Value));
				languages[language.Name] = new JObject
				{
					["url"] = Address + "/localization/" + language.Name + ".csv",
					["hash"] = Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant()
				};
			}
			return languages;
		}

		/// <summary>The file of a language of the config, or null.</summary>
		public string LocalizationFile(string language)
		{
			string file = (string)Config["localization"][language];
			return file == null ? null : Path.Combine(dataFolder, file);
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
