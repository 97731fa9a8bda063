using System;
using System.Collections.Generic;
using System.Globalization;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Campaign;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Socket;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using Pelsara.Mirage.Multiplayer.Socket.Messages;
using Pelsara.Mirage.Quest;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.Shop;
using Pelsara.Mirage.Timers;
using UnityEngine;
using Xunit;

namespace Mirage.Tests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test gets fresh services, and Dispose
	/// removes them again.
	/// </summary>
	public class MetaRuleTests : IDisposable
	{
		private readonly GameObject services = new GameObject("Services");
		private readonly MultiplayerService multiplayerService = new MultiplayerService();

		/// <summary>
		/// Returns each key as its own text, so texts can be compared with their keys.
		/// </summary>
		private class KeyLocalization : ILocalizationService
		{
			public event Action<ILocalizationService> OnLanguageChangeEvent;

			public string GetString(string key, params string[] parameters)
			{
				return key;
			}

			public string LocalizeNumber(int number)
			{
				return number.ToString();
			}

			public string GetLanguage()
			{
				return "english";
			}

			public CultureInfo GetCultureInfo()
			{
				return CultureInfo.InvariantCulture;
			}
		}

		// The services the meta services look up; the listeners subscribe on the (unconnected) socket client.
		public MetaRuleTests()
		{
			ServiceLocator.Instance.RegisterInstance(services.AddComponent<GamePrimusClient>());
			ServiceLocator.Instance.RegisterInstance(services.AddComponent<TimerService>());
			ServiceLocator.Instance.RegisterInstance(multiplayerService);
			ServiceLocator.Instance.RegisterInstance<ILocalizationService>(new KeyLocalization());
			// PlayerPrefs are cleared here and in Dispose, so nothing a test stores reaches the
			// next one.
			PlayerPrefs.DeleteAll();
		}

		public void Dispose()
		{
			ServiceLocator.Instance.Remove<GamePrimusClient>();
			ServiceLocator.Instance.Remove<TimerService>();
			ServiceLocator.Instance.Remove<MultiplayerService>();
			ServiceLocator.Instance.Remove<ILocalizationService>();
			// Destroy would wait for the end of a frame; DestroyImmediate removes the object now.
			UnityEngine.Object.DestroyImmediate(services);
			PlayerPrefs.DeleteAll();
		}

		[Fact]
		public void TheShopDropsBoughtConsumablesAndExpiredTimedOffersAndBadgesUnseenOffers()
		{
			RemoteShopService shop = new RemoteShopService();
			ServerStartupData startupData = new ServerStartupData
			{
				ShopConfig = new Dictionary<string, IProduct>
				{
					{ "gold-pack", new ShopProduct("gold-pack", Product(0)) },
					{ "bought-pack", new ShopProduct("bought-pack", Product(0)) },
					{ "old-offer", new ShopProduct("old-offer", Product(0)) },
					{ "new-offer", new ShopProduct("new-offer", Product(0)) }
				},
				UserProfileData = new UserProfileData("player", "uid", new int[3], 0, 0, 0, new UserProductData
				{
					consumed = new[] { "bought-pack" },
					offers = new CardOfferData[0],
					limited = new Dictionary<string, ProductConfigData> { { "old-offer", Product(-1) }, { "new-offer", Product(1) } }
				})
			};
			shop.Initialize(startupData);

			Assert.NotNull(shop.GetProduct("gold-pack"));
			Assert.Null(shop.GetProduct("bought-pack"));
			Assert.Null(shop.GetProduct("old-offer"));
			Assert.True(shop.GetProduct("new-offer").Expiration > DateTime.Now);

			Assert.True(shop.HasNewOffers());
			shop.UpdateTimedProductsSeen();
			Assert.False(shop.HasNewOffers());

			// The consumed list from this message counts as well, so gold-pack leaves the shop.
			multiplayerService.GetListener<ReceiveUserProductsListener>().Invoke(new MessageReceiveUserProducts
			{
				consumed = new[] { "gold-pack" },
				offers = new CardOfferData[0],
				limited = new Dictionary<string, ProductConfigData>()
			});
			Assert.Null(shop.GetProduct("gold-pack"));
		}

		[Fact]
		public void QuestsComeFromTheStartupDataAndAreReplacedAndProgressedByTheServersMessages()
		{
			QuestService questService = new QuestService();
			int updates = 0;
			questService.QuestDataUpdated += () => updates++;
			questService.Initialize(new ServerStartupData
			{
				QuestConfig = new Dictionary<string, QuestConfigData> { { "win", Quest("win", 3) }, { "play", Quest("play", 2) } },
				TimerConfig = new TimerConfigData(),
				UserQuests = new[] { new[] { "0", "win", "false", "5", "true" }, new[] { "0", "retired", "false", "0", "true" } }
			});

			Assert.Equal(3, questService.Quests.Count);
			Assert.Equal(3, questService.Quests[0].Progress);
			Assert.Null(questService.Quests[1]);
			Assert.True(questService.HasCompletableQuest);
			Assert.True(questService.HasNewQuest);
			questService.UpdateLocalQuestCount();
			Assert.False(questService.HasNewQuest);

			multiplayerService.GetListener<QuestCompleteListener>().Invoke(new MessageReceiveQuestComplete
			{
				quests = new[] { new[] { "0", "win", "true", "3", "false" }, new[] { "0", "play", "false", "0", "true" } }
			});
			// One message fires exactly one update, however many quests it replaces.
			Assert.Equal(1, updates);
			Assert.True(questService.Quests[0].Granted);
			Assert.Equal("play", questService.Quests[1].Title);
			Assert.False(questService.HasCompletableQuest);

			multiplayerService.GetListener<QuestGetListener>().Invoke(new MessageReceiveQuestGet { quests = new[] { 3, 2 } });
			Assert.True(questService.HasCompletableQuest);
		}

		[Fact]
		public void CompletingAStageUnlocksTheNextOnceAndSwitchesToTheRepeatReward_AGroupsLastStageCompletesTheGroupAndUnlocksTheNextGroup()
		{
			CampaignService campaign = services.AddComponent<CampaignService>();
			int completed = 0;
			campaign.OnStageCompletedEvent += () => completed++;
			campaign.Initialize(new ServerStartupData
			{
				CampaignConfig = new CampaignConfigData
				{
					groups = new[] { new CampaignGroupData { id = "north" }, new CampaignGroupData { id = "south" } },
					stages = new[] { Stage("north-1"), Stage("north-2"), Stage("south-1", "south") }
				},
				UserCampaign = new Dictionary<string, int> { { "north-1", (int)Progress.Available }, { "north-2", (int)Progress.Locked }, { "south-1", (int)Progress.Locked } }
			});
			// The group is still Locked even though its first stage is Available.
			Assert.Equal(Progress.Locked, campaign.SelectedGroup.Progress);

			CampaignStage first = campaign.SelectedStage;
			Assert.Same(first.FirstTimeReward, first.Reward);
			campaign.CompleteSelectedStage();
			// Completing the stage a second time fires no second event and unlocks nothing more.
			campaign.CompleteSelectedStage();

			Assert.Equal(1, completed);
			Assert.Equal(Progress.Completed, first.Progress);
			Assert.Equal(Progress.Available, campaign.GetStageByID("north-2").Progress);
			Assert.Same(first.RepeatReward, first.Reward);

			campaign.SelectStage("north-2");
			campaign.CompleteSelectedStage();
			Assert.Equal(Progress.Completed, campaign.GetGroupByID("north").Progress);
			Assert.Equal(Progress.Available, campaign.GetStageByID("south-1").Progress);
			campaign.SelectGroup("south");
			campaign.SelectStage("south-1");
			campaign.CompleteSelectedStage();
			Assert.Equal(Progress.Completed, campaign.GetGroupByID("south").Progress);
		}

		[Fact]
		public void ARewardCollectionHoldsThePacksResourcesAndCardsOfItsConfig()
		{
			RewardConfigData config = new RewardConfigData();
			config.chests.Add("epic-chest", new ChestConfigData { cardsAmount = 4 });
			config.resources.Add("gold", 150);
			config.cards = new[] { "knight" };

			RewardCollection rewards = new RewardCollection(config);

			Assert.Equal("epic-chest", rewards.PackRewards[0].PackId);
			Assert.Equal(4, rewards.PackRewards[0].Amount);
			Assert.Equal(150, rewards.ResourceRewards[0].Amount);
			Assert.Equal("knight", rewards.CardRewards[0].TemplateId);
			// A null config gives empty lists rather than throwing.
			Assert.Empty(new RewardCollection(null).ResourceRewards);
		}

		private static ProductConfigData Product(int expiresInDays)
		{
			return new ProductConfigData
			{
				type = TransactionType.ShopTransaction,
				rewards = new RewardConfigData(),
				at = expiresInDays == 0 ? AvailabilityType.Default : AvailabilityType.Timed,
				ttl = expiresInDays == 0 ? 0UL : (ulong)(DateTime.UtcNow.AddDays(expiresInDays) - new DateTime(1970, 1, 1)).TotalMilliseconds
			};
		}

		private static QuestConfigData Quest(string id, int amount)
		{
			return new QuestConfigData { id = id, amount = amount, type = QuestType.DAILY };
		}

		private static CampaignStageData Stage(string id, string group = "north")
		{
			return new CampaignStageData { id = id, group = group, rewardsFirstTime = new RewardConfigData(), rewardsRepeat = new RewardConfigData() };
		}
	}
}
