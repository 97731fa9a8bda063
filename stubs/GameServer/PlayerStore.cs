// Stand-in for the game server's storage: the game config from Data/config.json, and the state of the device user signed in last,
// kept with its match in progress in files of its own in the state folder (a user not seen yet starts from Data/player.json).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mirage.GameServer
{
	public class PlayerStore
	{
		private const string PACK_BONUS_AD = "pack-bonus-reward";
		private static readonly string[] RARITIES = { "common", "rare", "epic", "legendary" };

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
		private readonly string stateFolder;
		private string userId;

		// The resources and chests of the last rewards granted that were offered an ad upgrade ({resources, chests}): watching the ad grants them again.
		private JObject adUpgrade;
		private readonly Random random = new Random();

		public PlayerStore(string configFile, string playerFile, string stateFolder, int turnSeconds, JArray playResults)
		{
			dataFolder = Path.GetDirectoryName(configFile);
			this.stateFolder = stateFolder;
			Directory.CreateDirectory(stateFolder);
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

		/// <summary>Makes the device user's state the one answered, as its files keep it; a user not seen yet is a new player.</summary>
		public void Load(string user)
		{
			if (user == userId)
			{
				return;
			}

			userId = user;
			string playerFile = Path.Combine(stateFolder, user + ".json");
			string matchFile = Path.Combine(stateFolder, user + ".match.json");
			Player = JObject.Parse(File.Exists(playerFile) ? File.ReadAllText(playerFile) : playerText);
			Match = null;
			adUpgrade = null;
			if (File.Exists(matchFile))
			{
				Match = new Match(this, new string[0], null);
				JsonConvert.PopulateObject(File.ReadAllText(matchFile), Match, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
				if (Match.EndTimedOutTurn() != null && Match.Finished)
				{
					Match = null;
				}
			}
		}

		/// <summary>Writes the state of the user signed in last to its files: the player, and its match while one is in progress.</summary>
		public void Save()
		{
			File.WriteAllText(Path.Combine(stateFolder, userId + ".json"), Player.ToString());
			string matchFile = Path.Combine(stateFolder, userId + ".match.json");
			if (Match == null)
			{
				File.Delete(matchFile);
			}
			else
			{
				File.WriteAllText(matchFile, JsonConvert.SerializeObject(Match));
			}
		}

		public void Reset()
		{
			Player = JObject.Parse(playerText);
			Match = null;
			adUpgrade = null;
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
		public JObject ChangeResource(string resourceId, int amount, bool hasAdUpgrade = false)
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
				["hasAdUpgrade"] = hasAdUpgrade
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

		/// <summary>Grants a RewardConfigData ({chests, resources, cards}) and answers it as ReceivedRewardsData, a chest's cards drawn from the config; the resources and chests its "adUpgrades" lists are offered an ad upgrade.</summary>
		public JObject GrantRewards(JToken rewardConfig)
		{
			JObject resources = new JObject();
			JObject cards = new JObject();
			JObject chests = new JObject { ["visualIds"] = new JArray(), ["contents"] = new JArray(), ["hasAdUpgrades"] = new JArray() };
			JObject copies = new JObject();
			adUpgrade = null;

			if (rewardConfig != null && rewardConfig.Type == JTokenType.Object)
			{
				JArray upgrades = rewardConfig["adUpgrades"] as JArray ?? new JArray();
				if (rewardConfig["resources"] is JObject resourceRewards)
				{
					foreach (JProperty resource in resourceRewards.Properties())
					{
						bool upgrade = upgrades.Any(u => (string)u == resource.Name);
						resources[resource.Name] = ChangeResource(resource.Name, (int)resource.Value, upgrade);
						if (upgrade)
						{
							OfferAdUpgrade("resources", resource);
						}
					}
				}

				if (rewardConfig["chests"] is JObject chestRewards)
				{
					foreach (JProperty chest in chestRewards.Properties())
					{
						bool upgrade = upgrades.Any(u => (string)u == chest.Name);
						JObject content = new JObject();
						foreach (string cardId in DrawCards(chest.Value))
						{
							content[cardId] = ((int?)content[cardId] ?? 0) + 1;
							copies[cardId] = ((int?)copies[cardId] ?? 0) + 1;
						}
						((JArray)chests["visualIds"]).Add(chest.Name);
						((JArray)chests["contents"]).Add(content);
						((JArray)chests["hasAdUpgrades"]).Add(upgrade);
						if (upgrade)
						{
							OfferAdUpgrade("chests", chest);
						}
					}
				}

				if (rewardConfig["cards"] is JArray cardRewards)
				{
					foreach (JToken cardId in cardRewards)
					{
						copies[(string)cardId] = ((int?)copies[(string)cardId] ?? 0) + 1;
					}
				}
			}

			foreach (JProperty card in copies.Properties())
			{
				cards[card.Name] = GrantCard(card.Name, (int)card.Value);
			}

			return new JObject
			{
				["level"] = Player["profile"]["level"].DeepClone(),
				["resources"] = resources,
				["cards"] = cards,
				["chests"] = chests
			};
		}

		private void OfferAdUpgrade(string part, JProperty reward)
		{
			adUpgrade = adUpgrade ?? new JObject();
			adUpgrade[part] = adUpgrade[part] ?? new JObject();
			adUpgrade[part][reward.Name] = reward.Value.DeepClone();
		}

		/// <summary>A chest's cards ({cardsAmount, common, rare, epic, legendary}): each card's rarity drawn by the weights, the card among the config's collectible cards of that rarity.</summary>
		private string[] DrawCards(JToken chest)
		{
			JObject[] collectible = ((JObject)Config["game"]["cards"]).Properties().SelectMany(group => group.Value.Children<JObject>()).Where(template => (bool?)template["collectible"] ?? true).ToArray();
			int total = RARITIES.Sum(rarity => (int?)chest[rarity] ?? 0);
			string[] drawn = new string[(int?)chest["cardsAmount"] ?? 0];
			for (int i = 0; i < drawn.Length; i++)
			{
				int roll = random.Next(total);
				string rarity = RARITIES.FirstOrDefault(r => (roll -= (int?)chest[r] ?? 0) < 0);
				JObject[] candidates = collectible.Where(template => (string)template["cardRarity"] == rarity).ToArray();
				candidates = candidates.Length > 0 ? candidates : collectible;
				drawn[i] = (string)candidates[random.Next(candidates.Length)]["cardId"];
			}
			return drawn;
		}

		/// <summary>Grants what a watched ad earns: the pack bonus ad the chests last offered an ad upgrade, the other ads the resources, each once; else the config's adRewards of that ad (or its default).</summary>
		public JObject GrantAdReward(string adId)
		{
			string part = adId == PACK_BONUS_AD ? "chests" : "resources";
			JObject offers = adUpgrade;
			JToken offer = offers?[part];
			offers?.Remove(part);
			JObject rewards = GrantRewards(offer == null ? Config["adRewards"]?[adId] ?? Config["adRewards"]?["default"] : new JObject { [part] = offer });
			adUpgrade = offers;
			return rewards;
		}
	}
}
