/*
 * Represents one window identifier as an item of the WindowIDs enum asset, and resolves it to a
 * live window through the window service. Instance lookups hand the item itself to IWindowService,
 * so the service looks up a window from this object. The static side first finds the WindowIDs
 * enum in EnumRegistry by a fixed key. It then finds each named item in that enum by its own key,
 * and caches every result once it is non-null. Values must resolve before any named item can, and
 * a failed lookup leaves its cache empty, so the next read tries again.
 */
using UnityEngine;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Enums;

namespace Pelsara.Framework.UserInterface
{
	/// <summary>
	/// Each WindowID is an item held by WindowIDs (an Enum&lt;WindowID&gt;). The same object is the
	/// key for window lookups and the value returned by the static named properties below.
	/// </summary>
	public class WindowID : EnumItem
	{
		/// <summary>
		/// Shared by both GetWindow overloads, which go through its Reference, so the window
		/// service has to be reachable whenever either overload is called.
		/// </summary>
		private ServiceReference<IWindowService> windowService = new ServiceReference<IWindowService>();

		#region Properties		
		/// The window layer this window should move to if no other layer has been specified on activation
		public virtual WindowLayer DefaultWindowLayer { get { return null; } }
		#endregion

		#region Functions
		/// <summary>
		/// Looks up a window by a window ID.
		/// </summary>
		/// <returns>The window by a window ID.</returns>
		public IWindow GetWindow()
		{
			// Passes this item itself to the service as the key for the lookup.
			return windowService.Reference.GetWindow(this);
		}

		/// <summary>
		/// Looks up a window by a window ID.
		/// </summary>
		/// <returns>The window by a window ID.</returns>
		public WindowType GetWindow<WindowType>() where WindowType : Window
		{
			// Same lookup as GetWindow(), but the service returns the window typed as WindowType,
			// which the constraint limits to Window and its subclasses.
			return windowService.Reference.GetWindow<WindowType>(this);
		}
		#endregion

		#region Static Properties

		/// <summary>
		/// Cached WindowIDs enum; stays null until the registry lookup returns an object of that
		/// type.
		/// </summary>
		private static WindowIDs values;
		/// <summary>
		/// Every named property below reads through this getter before looking up its own item, so
		/// none of them can resolve while this returns null.
		/// </summary>
		public static WindowIDs Values
		{
			get
			{
				if (values == null)
				{
					// The as cast turns a null result or an enum of another type into null, and
					// null is not kept as a cached value, so the registry is asked again on the
					// next read.
					values = Enums.EnumRegistry.GetEnum("91616b841a3ceea4891e7b8bd7b763f1") as WindowIDs;
				}
				// Once set, values is never reassigned, so a later change in the registry is not
				// seen here or by the item caches below.
				return values; 
			}
		}

		/// <summary>
		/// Cache for QuestWindow; like every item field below, it is filled by the first successful
		/// lookup and returned as is from then on.
		/// </summary>
		private static WindowID questWindow;
		public static WindowID QuestWindow
		{
			get
			{
				// Both checks matter: a filled cache skips the lookup, and a null Values makes the
				// getter return null instead of calling GetEnumItem on a null reference.
				if ((questWindow == null) && (Values != null))
				{
					// Looks the item up by its fixed key string; if the result is not a WindowID,
					// the as cast gives null and the next read tries again.
					questWindow = Values.GetEnumItem("f5906750366375245beb52d392327ef6") as WindowID;
				}
				// Example: on a read before the enum is registered, Values is null, the condition
				// is false, and null comes back with questWindow still null. A later read after
				// registration fetches the item, caches it and returns it.
				return questWindow; 
			}
		}

		private static WindowID infoPopupWindow;
		public static WindowID InfoPopupWindow
		{
			get
			{
				if ((infoPopupWindow == null) && (Values != null))
				{
					infoPopupWindow = Values.GetEnumItem("703271405e0ce6b43a27cd3d83a24519") as WindowID;
				}
				return infoPopupWindow; 
			}
		}

		private static WindowID casualDefeatWindow;
		public static WindowID CasualDefeatWindow
		{
			get
			{
				if ((casualDefeatWindow == null) && (Values != null))
				{
					casualDefeatWindow = Values.GetEnumItem("3b865a70c7664ac47b2badfc12dd409f") as WindowID;
				}
				return casualDefeatWindow; 
			}
		}

		private static WindowID campaignDefeatWindow;
		public static WindowID CampaignDefeatWindow
		{
			get
			{
				if ((campaignDefeatWindow == null) && (Values != null))
				{
					campaignDefeatWindow = Values.GetEnumItem("14d8a09000423c544adcfd5cc88d5c01") as WindowID;
				}
				return campaignDefeatWindow; 
			}
		}

		/// <summary>
		/// The victory and defeat IDs follow the same lazy pattern. Each property reads only its
		/// own key and its own field, so no two properties share a cache.
		/// </summary>
		private static WindowID rankedVictoryWindow;
		public static WindowID RankedVictoryWindow
		{
			get
			{
				if ((rankedVictoryWindow == null) && (Values != null))
				{
					rankedVictoryWindow = Values.GetEnumItem("2c9e493194b8a461691f221640ec94d0") as WindowID;
				}
				return rankedVictoryWindow; 
			}
		}

		private static WindowID trialsVictoryWindow;
		public static WindowID TrialsVictoryWindow
		{
			get
			{
				if ((trialsVictoryWindow == null) && (Values != null))
				{
					trialsVictoryWindow = Values.GetEnumItem("7cb80d313dccff543b252014b06f4d25") as WindowID;
				}
				return trialsVictoryWindow; 
			}
		}

		private static WindowID deckCreationWindow;
		public static WindowID DeckCreationWindow
		{
			get
			{
				if ((deckCreationWindow == null) && (Values != null))
				{
					deckCreationWindow = Values.GetEnumItem("00add9410fd144237a235cb7ff5f68d8") as WindowID;
				}
				return deckCreationWindow; 
			}
		}

		private static WindowID rewardPopupWindow;
		public static WindowID RewardPopupWindow
		{
			get
			{
				if ((rewardPopupWindow == null) && (Values != null))
				{
					rewardPopupWindow = Values.GetEnumItem("29bd0471fda646a47900be1acf30144a") as WindowID;
				}
				return rewardPopupWindow; 
			}
		}

		private static WindowID gameplayWindow;
		public static WindowID GameplayWindow
		{
			get
			{
				if ((gameplayWindow == null) && (Values != null))
				{
					gameplayWindow = Values.GetEnumItem("977365810d210b94aa63408d9e229230") as WindowID;
				}
				return gameplayWindow; 
			}
		}

		/// <summary>
		/// While its cache is empty, a read here makes at most two lookups: one inside Values if
		/// the enum is not cached yet, and one GetEnumItem call.
		/// </summary>
		private static WindowID battleModeStartWindow;
		public static WindowID BattleModeStartWindow
		{
			get
			{
				if ((battleModeStartWindow == null) && (Values != null))
				{
					battleModeStartWindow = Values.GetEnumItem("d8b87954c2c4b4fb8be1d2eb242db601") as WindowID;
				}
				return battleModeStartWindow; 
			}
		}

		private static WindowID collectionWindow;
		public static WindowID CollectionWindow
		{
			get
			{
				if ((collectionWindow == null) && (Values != null))
				{
					collectionWindow = Values.GetEnumItem("c905aab5d446af445a5c3f354cd1a821") as WindowID;
				}
				return collectionWindow; 
			}
		}

		private static WindowID rankedDefeatWindow;
		public static WindowID RankedDefeatWindow
		{
			get
			{
				if ((rankedDefeatWindow == null) && (Values != null))
				{
					rankedDefeatWindow = Values.GetEnumItem("6c54529654fca46789d5a95c34616c85") as WindowID;
				}
				return rankedDefeatWindow; 
			}
		}

		private static WindowID deckManagementWindow;
		public static WindowID DeckManagementWindow
		{
			get
			{
				if ((deckManagementWindow == null) && (Values != null))
				{
					deckManagementWindow = Values.GetEnumItem("e4a686771925441ef81fdb7c431a96f3") as WindowID;
				}
				return deckManagementWindow; 
			}
		}

		private static WindowID deckSelectionPopupWindow;
		public static WindowID DeckSelectionPopupWindow
		{
			get
			{
				if ((deckSelectionPopupWindow == null) && (Values != null))
				{
					deckSelectionPopupWindow = Values.GetEnumItem("502e8348e544a7843b9199a7bc2a6059") as WindowID;
				}
				return deckSelectionPopupWindow; 
			}
		}

		/// <summary>
		/// Callers should check the result for null, because this getter, like all the named ones,
		/// returns null while Values or the item is not found.
		/// </summary>
		private static WindowID mainMenuWindow;
		public static WindowID MainMenuWindow
		{
			get
			{
				if ((mainMenuWindow == null) && (Values != null))
				{
					mainMenuWindow = Values.GetEnumItem("2e8044584d65e7c449e2fd736de63fac") as WindowID;
				}
				return mainMenuWindow; 
			}
		}

		private static WindowID campaignGroupWindow;
		public static WindowID CampaignGroupWindow
		{
			get
			{
				if ((campaignGroupWindow == null) && (Values != null))
				{
					campaignGroupWindow = Values.GetEnumItem("ab9e5a6805edf46a28ae0eb6cce7fb2a") as WindowID;
				}
				return campaignGroupWindow; 
			}
		}

		private static WindowID trialsDefeatWindow;
		public static WindowID TrialsDefeatWindow
		{
			get
			{
				if ((trialsDefeatWindow == null) && (Values != null))
				{
					trialsDefeatWindow = Values.GetEnumItem("5c824ae818b7b6c4db2948833d7dc771") as WindowID;
				}
				return trialsDefeatWindow; 
			}
		}

		private static WindowID cardInfoWindow;
		public static WindowID CardInfoWindow
		{
			get
			{
				if ((cardInfoWindow == null) && (Values != null))
				{
					cardInfoWindow = Values.GetEnumItem("e975172a18d57fd4f93cc0023f515d46") as WindowID;
				}
				return cardInfoWindow; 
			}
		}

		private static WindowID deckEditWindow;
		public static WindowID DeckEditWindow
		{
			get
			{
				if ((deckEditWindow == null) && (Values != null))
				{
					deckEditWindow = Values.GetEnumItem("77d9079ae0d9a4fd7bca7568c972d706") as WindowID;
				}
				return deckEditWindow; 
			}
		}

		private static WindowID ingameMenuWindow;
		public static WindowID IngameMenuWindow
		{
			get
			{
				if ((ingameMenuWindow == null) && (Values != null))
				{
					ingameMenuWindow = Values.GetEnumItem("afe0d91b3c43a8d45a6f5f4b10df8a4c") as WindowID;
				}
				return ingameMenuWindow; 
			}
		}

		private static WindowID casualVictoryWindow;
		public static WindowID CasualVictoryWindow
		{
			get
			{
				if ((casualVictoryWindow == null) && (Values != null))
				{
					casualVictoryWindow = Values.GetEnumItem("f932b43b590a7db4dbfe373887713ec1") as WindowID;
				}
				return casualVictoryWindow; 
			}
		}

		private static WindowID campaignStageWindow;
		public static WindowID CampaignStageWindow
		{
			get
			{
				if ((campaignStageWindow == null) && (Values != null))
				{
					campaignStageWindow = Values.GetEnumItem("41c6663c25a9d73498295e4a2a29df3f") as WindowID;
				}
				return campaignStageWindow; 
			}
		}

		private static WindowID deckInfoWindow;
		public static WindowID DeckInfoWindow
		{
			get
			{
				if ((deckInfoWindow == null) && (Values != null))
				{
					deckInfoWindow = Values.GetEnumItem("4bb476ac7e2f41a4d80eb9bccd48d15b") as WindowID;
				}
				return deckInfoWindow; 
			}
		}

		/// <summary>
		/// Changing the key string here changes which item the getter asks for. An item already
		/// cached keeps being returned until the process state holding the static field is gone.
		/// </summary>
		private static WindowID shopWindow;
		public static WindowID ShopWindow
		{
			get
			{
				if ((shopWindow == null) && (Values != null))
				{
					shopWindow = Values.GetEnumItem("d42b52ccc62dac04abf9e595e5732e64") as WindowID;
				}
				return shopWindow; 
			}
		}

		private static WindowID campaignStartWindow;
		public static WindowID CampaignStartWindow
		{
			get
			{
				if ((campaignStartWindow == null) && (Values != null))
				{
					campaignStartWindow = Values.GetEnumItem("d7ad63ec0ab34174e980f92507f4afd8") as WindowID;
				}
				return campaignStartWindow; 
			}
		}

		private static WindowID matchmakingWindow;
		public static WindowID MatchmakingWindow
		{
			get
			{
				if ((matchmakingWindow == null) && (Values != null))
				{
					matchmakingWindow = Values.GetEnumItem("8b62ce9dd5a84764fadf54b0a5fb3c54") as WindowID;
				}
				return matchmakingWindow; 
			}
		}

		private static WindowID trialsStartWindow;
		public static WindowID TrialsStartWindow
		{
			get
			{
				if ((trialsStartWindow == null) && (Values != null))
				{
					trialsStartWindow = Values.GetEnumItem("32b0c3ce61c60c946b94b377054a23e6") as WindowID;
				}
				return trialsStartWindow; 
			}
		}

		private static WindowID detailedCardPopupWindow;
		public static WindowID DetailedCardPopupWindow
		{
			get
			{
				if ((detailedCardPopupWindow == null) && (Values != null))
				{
					detailedCardPopupWindow = Values.GetEnumItem("36e6e2febc420034fb786e5fc3f19798") as WindowID;
				}
				return detailedCardPopupWindow; 
			}
		}

		private static WindowID campaignVictoryWindow;
		public static WindowID CampaignVictoryWindow
		{
			get
			{
				if ((campaignVictoryWindow == null) && (Values != null))
				{
					campaignVictoryWindow = Values.GetEnumItem("244a930f5aaa19b43a1140fdfce14fd7") as WindowID;
				}
				return campaignVictoryWindow; 
			}
		}

		private static WindowID statusWindow;
		public static WindowID StatusWindow
		{
			get
			{
				if ((statusWindow == null) && (Values != null))
				{
					statusWindow = Values.GetEnumItem("88aa0a206eb3f9446bb6fc6f7e34b9ce") as WindowID;
				}
				return statusWindow; 
			}
		}

		/// <summary>
		/// Nothing here checks the item's DefaultWindowLayer or its window; this getter only
		/// resolves the identifier.
		/// </summary>
		private static WindowID tutorialWindow;
		public static WindowID TutorialWindow
		{
			get
			{
				if ((tutorialWindow == null) && (Values != null))
				{
					tutorialWindow = Values.GetEnumItem("5aa2dc69de24841518fdfe9b56a7dce3") as WindowID;
				}
				return tutorialWindow; 
			}
		}

		private static WindowID rewardReceivedWindow;
		public static WindowID RewardReceivedWindow
		{
			get
			{
				if ((rewardReceivedWindow == null) && (Values != null))
				{
					rewardReceivedWindow = Values.GetEnumItem("266a588629b772e4993bb3f757db94a5") as WindowID;
				}
				return rewardReceivedWindow; 
			}
		}

		private static WindowID rewardDisplayWindow;
		public static WindowID RewardDisplayWindow
		{
			get
			{
				if ((rewardDisplayWindow == null) && (Values != null))
				{
					rewardDisplayWindow = Values.GetEnumItem("37fc7755425375f4494a5ba4e9a33d88") as WindowID;
				}
				return rewardDisplayWindow; 
			}
		}

		private static WindowID optionsWindow;
		public static WindowID OptionsWindow
		{
			get
			{
				if ((optionsWindow == null) && (Values != null))
				{
					optionsWindow = Values.GetEnumItem("d2df2f3156a39d34bb7841ad291b97ae") as WindowID;
				}
				return optionsWindow; 
			}
		}

		private static WindowID rankRewardsPopupWindow;
		public static WindowID RankRewardsPopupWindow
		{
			get
			{
				if ((rankRewardsPopupWindow == null) && (Values != null))
				{
					rankRewardsPopupWindow = Values.GetEnumItem("a3e08b162bc7d524697460ae7ac6e3c0") as WindowID;
				}
				return rankRewardsPopupWindow; 
			}
		}

		private static WindowID creditsWindow;
		public static WindowID CreditsWindow
		{
			get
			{
				if ((creditsWindow == null) && (Values != null))
				{
					creditsWindow = Values.GetEnumItem("4cf94237f20197f4299d88d6609d405a") as WindowID;
				}
				return creditsWindow; 
			}
		}

		/// <summary>
		/// NetworkStatusWindow and NetworkStatus are separate properties with separate keys and
		/// separate caches, so they can resolve to different items.
		/// </summary>
		private static WindowID networkStatusWindow;
		public static WindowID NetworkStatusWindow
		{
			get
			{
				if ((networkStatusWindow == null) && (Values != null))
				{
					networkStatusWindow = Values.GetEnumItem("69b51727bb75c524585689a2d98f52f3") as WindowID;
				}
				return networkStatusWindow; 
			}
		}

		private static WindowID networkStatus;
		public static WindowID NetworkStatus
		{
			get
			{
				if ((networkStatus == null) && (Values != null))
				{
					// Same two-step resolution as the other getters: Values first, then this key,
					// with the cache left unset on a null result.
					networkStatus = Values.GetEnumItem("53df3a9c3234864459b9205c0e185458") as WindowID;
				}
				return networkStatus; 
			}
		}


		#endregion
	}
}
