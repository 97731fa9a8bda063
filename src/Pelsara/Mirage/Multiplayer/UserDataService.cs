/*
 * Builds the local user's data from the server startup profile and keeps its level, experience and
 * base HP current from later server messages. Initialize copies the profile fields and hooks an
 * auth-change event that swaps in the platform username for non-guests. It then registers
 * callbacks on many multiplayer listeners and finally raises OnUserDataInitialized. Most callbacks
 * funnel into UpdateData; match rewards also update the trophy count and the rank derived from it.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;

namespace Pelsara.Mirage.Multiplayer {
	public class UserDataService {
		
		public event Action OnUserDataInitialized;
		
		public UserData UserData => userData;

		private UserData userData;

		private ServiceReference<MultiplayerService> multiplayerService;
		private ServiceReference<Ranking.IRankingService> rankingService;

		public void Initialize(ServerStartupData startupData) {
			userData = new UserData(startupData.UserProfileData.Uid, startupData.UserProfileData.Name);
			userData.UpdateTrophyCount(startupData.UserProfileData.Trophies);
			userData.UpdateRank(startupData.UserProfileData.Rank);
			UserData.UpdateHighestRank(startupData.UserProfileData.HighestRank);
			userData.UpdateLevel(startupData.UserProfileData.Level);
			userData.UpdateExperience(startupData.UserProfileData.Experience);
			userData.UpdateBaseHP(startupData.UserProfileData.BaseHP);

			
            KongregateAPI kongregate = KongregateAPI.GetAPI();
            // On an auth change, guests get the startup profile name and signed-in users get the
            // username reported by the API.
            Kongregate.KongregateManager.eventGameAuthChanged += delegate {
                userData.UpdateUserName(kongregate.Services.IsGuest() ? startupData.UserProfileData.Name : kongregate.Services.GetUsername());
            };

			MultiplayerService multiplayerClient = multiplayerService.Reference;
			
			// Must be called once, because each call adds all of these callbacks again.
			multiplayerClient.GetListener<MatchRewardListener>().AddCallback(OnMatchReward);
			multiplayerClient.GetListener<Shop.ReceiveShopItemListener>().AddCallback(OnRewardsGained);
			multiplayerClient.GetListener<Shop.ReceiveCardItemListener>().AddCallback(OnRewardsGained);
			multiplayerClient.GetListener<Shop.ReceiveStoreItemListener>().AddCallback(OnStoreItem);
			multiplayerClient.GetListener<QuestRewardListener>().AddCallback(OnRewardsGained);
			multiplayerClient.GetListener<ReceiveAdRewardListener>().AddCallback(OnRewardsGained);
			multiplayerClient.GetListener<ReceiveKongLoginRewardListener>().AddCallback(OnRewardsGained);
			multiplayerClient.GetListener<ReceivePlayerGameInfoListener>().AddCallback(OnPlayerGameInfoReceived);
			multiplayerClient.GetListener<CardUnlockedListener>().AddCallback(OnRewardsGained);
			multiplayerClient.GetListener<CardFusedListener>().AddCallback(OnCardFused);
			multiplayerClient.GetListener<ReceiveRewardListener>().AddCallback(OnRewardsGained);
			multiplayerClient.GetListener<ReceiveCardsListener>().AddCallback(OnRewardsGained);

			// Raised last, so handlers see a fully populated UserData.
			OnUserDataInitialized.Dispatch();
		}
		
		private void OnPlayerGameInfoReceived(string context, UserDataUpdate data) {
			// Handled the same way as a reward update.
			OnRewardsGained(data);
		}

		private void OnStoreItem(Shop.ReceiveStoreItemData storeItemData) {
			UpdateData(storeItemData.userDataUpdate.UserLevel);
		}

		private void OnCardFused(CardDataUpdate cardDataUpdate, UserDataUpdate userDataUpdate) {
			UpdateData(userDataUpdate.UserLevel);
		}

		private void OnRewardsGained(UserDataUpdate userDataUpdate) {
			UpdateData(userDataUpdate.UserLevel);
		}

		private void OnMatchReward(MatchEndData matchEndData) {
			UpdateData(matchEndData.UserDataUpdate.UserLevel);
			userData.UpdateTrophyCount(matchEndData.UserDataUpdate.NewTrophyCount);
			// Rank is recomputed from the new trophy count by the ranking service rather than read
			// from the message.
			userData.UpdateRank(rankingService.Reference.GetRankForTrophyCount(matchEndData.UserDataUpdate.NewTrophyCount));
		}
		
		private void UpdateData(Socket.MessageData.UserLevelData data) {
			// Updates without level data leave the user unchanged.
			if (data == null) {
				return;
			}
			userData.UpdateLevel(data.level);
			userData.UpdateExperience(data.experience);
			userData.UpdateBaseHP(data.baseHP);
		}
	}
}
