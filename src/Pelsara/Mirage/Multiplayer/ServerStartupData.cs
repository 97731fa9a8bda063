/*
 * Plain container with public settable properties for a startup payload. Shared game configuration
 * comes first: config hash, maintenance window, rank tables and rewards, general settings,
 * localization, trial modifiers, card templates, campaign, quests, shop and timers. Then come the
 * player's collection, decks, resources, profile, trial unlock and progress, campaign progress,
 * active match ID and quests, plus a server version string. The class has no logic, so each
 * property stays null or false until it is set.
 */
using System.Collections.Generic;
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Resources;
using Pelsara.Mirage.Network;
using Pelsara.Mirage.Quest;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Multiplayer.Trials;

namespace Pelsara.Mirage.Multiplayer
{
	public class ServerStartupData
	{
		//CONFIGURATIONS
		public string ConfigHash { get; set; }

		public MaintenanceWindow MaintenanceWindow { get; set; }

		public Dictionary<int, int> RanksConfig { get; set; }

        public Dictionary<int, RewardCollection> RankRewards { get; set; }

		public Dictionary<string, string> GeneralConfig { get; set; }

		public Dictionary<string, LocalizationData> Localization { get; set; }

		public List<string> TrialModifiers { get; set; }

		public List<CardTemplate> CardTemplates { get; set; }

		public CampaignConfigData CampaignConfig { get; set; }

		public Dictionary<string, QuestConfigData> QuestConfig { get; set; }

		public Dictionary<string, IProduct> ShopConfig { get; set; }

		public TimerConfigData TimerConfig { get; set; }

		//USER CONFIGURATIONS

		public List<CollectionCard> UserCollection { get; set; }

		public List<DeckTemplate> UserDecks { get; set; }

		public List<Resource> UserResources { get; set; }

		public UserProfileData UserProfileData { get; set; }

		public bool UserTrialsUnlocked { get; set; }

		public List<TrialState> UserTrialsProgress { get; set; }

		public Dictionary<string, int> UserCampaign { get; set; }

		public string ActiveMatchID { get; set; }

		/// <summary>
		/// This is a jagged array, so both the outer array and each inner array can be null.
		/// </summary>
		public string[][] UserQuests { get; set; }

		public string ServerVersion { get; set; }
	}
}
