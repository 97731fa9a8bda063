/*
 * Sends startup analytics to Kongregate when the game scene starts, then hooks multiplayer
 * listeners and game-service events so that login bonuses, card crafting and card fusion are
 * reported as economy transactions, and match start and end are reported as gameplay events. A
 * turn counter in DataStorage goes up by one for each TurnStarted result once a game is
 * initialized. The match state is held in a local variable that several closures share. It is set
 * on game initialization or match resume and read when the game terminates after a reward message.
 * Window focus changes are matched against a table of navigation actions built at the end of
 * OnGameSceneStart, and each match is reported with readable labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kongregate;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Data;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.SceneManagement;
using Pelsara.Mirage.UI;
using Pelsara.Mirage.UI.Windows;
using Pelsara.Mirage.UI.Windows.RewardDisplay;
using UnityEngine;

namespace Pelsara.Mirage.Analytics
{
  public class AnalyticsReporter : MonoBehaviour, IOnGameSceneStart
  {
    private static InstantResultHandler<TurnStarted> turnStartedHandler;

    List<NavAction> navActions = new List<NavAction>();

    /// <summary>
    /// Every instance adds itself to the static All list in its constructor, so All is the lookup
    /// table that OnNavAction uses to turn a WindowID back into a label. Any has a null window and
    /// label and acts only as a wildcard origin.
    /// </summary>
    private class NavLocation
    {
      public static List<NavLocation> All = new List<NavLocation>();
      public static NavLocation Any = new NavLocation(null, null);

      private WindowID windowId;
      public WindowID WindowId { get { return windowId; } }

      private string label;
      public string Label { get { return label; } }

      public NavLocation(WindowID windowId, string label)
      {
        this.windowId = windowId;
        this.label = label;
        AnalyticsReporter.NavLocation.All.Add(this);
      }
    }

    /// <summary>
    /// Links an origin location to a target location. SubPanel calls its delegate on every read and
    /// returns null when no delegate was given.
    /// </summary>
    private class NavAction
    {
      private NavLocation origin;
      public NavLocation Origin { get { return origin; } }

      private Func<string> subPanel;
      public string SubPanel { get { return subPanel == null ? null : subPanel(); } }

      private NavLocation target;
      public NavLocation Target { get { return target; } }

      public NavAction(NavLocation origin, NavLocation target, Func<string> subPanel = null)
      {
        this.origin = origin;
        this.target = target;
        this.subPanel = subPanel;
      }
    }

    public AnalyticsReporter()
    {

    }

    public void OnGameSceneStart()
    {
      KongAPI kongAPI = KongregateAPI.GetAPI();
      kongAPI.Analytics.GameUserUpdate(new Dictionary<string, object>{
        {"supported_awards", "coins gems"}
      });
      KongAnalyticsService analyticsService = ServiceLocator.Instance.GetService<KongAnalyticsService>();
      analyticsService.LoadingEnds("Startup");

      MultiplayerService multiplayerService = ServiceLocator.Instance.GetService<MultiplayerService>();
      IGameService gameService = ServiceLocator.Instance.GetService<IGameService>();
      GameResultQueue gameResultQueue = gameService.GameResultQueue;

      multiplayerService.GetListener<ReceiveKongLoginRewardListener>().AddCallback((UserDataUpdate userDataUpdate) =>
      {
        new ProgressReward(userDataUpdate).Show();
        analyticsService.EconomyTransaction("Kong Login Bonus", string.Empty, "Kong Offer", userDataUpdate);
      });

      // The counter is read and written back through DataStorage. Each TurnStarted result adds
      // one, so two turns after a stored value of 0 leave it at 2.
      InstantResultHandler<TurnStarted> onTurnStarted = new InstantResultHandler<TurnStarted>((TurnStarted turnStartedResult) =>
      {
        DataStorage<AnalyticsDataKey>.SetData<int>(AnalyticsDataKey.GameTurns, DataStorage<AnalyticsDataKey>.GetData<int>(AnalyticsDataKey.GameTurns) + 1);
      });

      // Shared by the closures below. A match resume overwrites it, so GameplayEnds receives the
      // state of the match that was actually playing, not only one from initialization.
      MatchState cachedMatchState = null;
      gameService.OnGameInitializedEvent += () =>
      {
        cachedMatchState = gameService.MatchState;
        analyticsService.GameplayStarts(gameService.MatchState);
        gameResultQueue.AddResultListener(onTurnStarted);
      };

      multiplayerService.GetListener<MatchResumeListener>().AddCallback((MatchStartData matchStartData) =>
      {
        cachedMatchState = matchStartData.MatchState;
      });

      multiplayerService.GetListener<MatchRewardListener>().AddCallback((MatchEndData matchEndData) =>
      {
        // Declared as null first so the lambda can refer to itself. It removes itself before
        // reporting, so each reward message produces exactly one GameplayEnds call on the next
        // termination.
        Action onGameTerminatedCallback = null;
        onGameTerminatedCallback = () =>
        {
          gameService.OnGameTerminatedEvent -= onGameTerminatedCallback;
          analyticsService.GameplayEnds(matchEndData, cachedMatchState);
        };
        gameService.OnGameTerminatedEvent += onGameTerminatedCallback;
      });

      multiplayerService.GetListener<CardUnlockedListener>().AddCallback((UserDataUpdate userDataUpdate) =>
      {
        // Stays empty if the update has no card change. If it has several, the last one visited
        // wins.
        string unlockedCardId = string.Empty;
        userDataUpdate.ForEachCardChange((string cardId, DataUpdate _) =>
        {
          unlockedCardId = cardId;
        });

        // Only the resource changes are copied into a fresh update, so the transaction carries
        // just the cost and not the card data.
        Dictionary<string, DataUpdate> resourceChanges = new Dictionary<string, DataUpdate>();
        userDataUpdate.ForEachResourceChange(delegate(string resourceId, DataUpdate dataUpdate)
        {
          resourceChanges[resourceId] = dataUpdate;
        });
        UserDataUpdate cardUnlockCost = new UserDataUpdate(null, null, resourceChanges, null, null);
        analyticsService.EconomyTransaction("Card Crafting", unlockedCardId, "Upgrade Screen", cardUnlockCost);
      });

      multiplayerService.GetListener<CardFusedListener>().AddCallback((CardDataUpdate cardDataUpdate, UserDataUpdate userDataUpdate) =>
      {
        Dictionary<string, DataUpdate> resourceChanges = new Dictionary<string, DataUpdate>();
        userDataUpdate.ForEachResourceChange(delegate(string resourceId, DataUpdate dataUpdate)
        {
          resourceChanges[resourceId] = dataUpdate;
        });
        UserDataUpdate cardVariantUnlockCost = new UserDataUpdate(null, null, resourceChanges, null, null);
        analyticsService.EconomyTransaction("Card Fusion", cardDataUpdate.CardId, "Upgrade Screen", cardVariantUnlockCost);
      });

      IWindowService windowService = ServiceLocator.Instance.GetService<IWindowService>();
      windowService.OnFocusWindowChangedEvent += OnWindowFocusChanged;
      windowService.OnShowWindowEvent += OnWindowShow;
      ShopWindow shopWindow = windowService.GetWindow<ShopWindow>();
      shopWindow.OnShopTabChangedEvent += OnShopTabChanged;


      // Clearing before re-creating keeps repeated scene starts from stacking duplicate locations.
      // It also drops Any from All, so afterwards All holds only the twelve locations created
      // here.
      NavLocation.All.Clear();
      NavLocation mainMenu = new NavLocation(WindowID.MainMenuWindow, "Main Menu");
      NavLocation matchmaking = new NavLocation(WindowID.MatchmakingWindow, "Matchmaking Window");
      NavLocation campaign = new NavLocation(WindowID.CampaignGroupWindow, "Campaign Window");
      NavLocation collection = new NavLocation(WindowID.CollectionWindow, "Collection Window");
      NavLocation upgradeCard = new NavLocation(WindowID.CardInfoWindow, "Upgrade Card Window");
      NavLocation deck = new NavLocation(WindowID.DeckManagementWindow, "Deck Window");
      NavLocation deckCreation = new NavLocation(WindowID.DeckCreationWindow, "Deck Creation Window");
      NavLocation deckEdit = new NavLocation(WindowID.DeckEditWindow, "Deck Edit Window");
      NavLocation quest = new NavLocation(WindowID.QuestWindow, "Quest Window");
      NavLocation shop = new NavLocation(WindowID.ShopWindow, "Shop Window");
      NavLocation options = new NavLocation(WindowID.OptionsWindow, "Options Window");
      NavLocation credits = new NavLocation(WindowID.CreditsWindow, "Credits Window");

      navActions.Clear();
      // Every action uses the Any origin. A focus change into any of these six windows is reported
      // from whichever registered window it came from. The other locations serve only as origin
      // labels.
      navActions.AddRange(new NavAction[]{
        new NavAction(NavLocation.Any, matchmaking),
        new NavAction(NavLocation.Any, collection),
        new NavAction(NavLocation.Any, deck),
        new NavAction(NavLocation.Any, deckCreation),
        new NavAction(NavLocation.Any, deckEdit),
        new NavAction(NavLocation.Any, quest),
      });
    }

    private void OnWindowShow(IWindow obj)
    {
    }

    private void OnWindowFocusChanged(IWindow origin, IWindow target)
    {
      // Only transitions with both an origin and a target window are reported.
      if (origin == null || target == null) return;
      OnNavAction(origin.ID, target.ID);
    }

    private void OnShopTabChanged(int newTabIndex)
    {
      OnNavAction(WindowID.ShopWindow, WindowID.ShopWindow);
    }

    private void OnGameModeSelected(GameType gameMode)
    {
      OnNavAction(WindowID.BattleModeStartWindow, WindowID.BattleModeStartWindow);
    }

    /// <summary>
    /// Find returns the first action whose target matches and whose origin matches or is Any. A
    /// wildcard origin is then resolved through All to the real window's label. If the origin
    /// window is not registered, nothing is sent. For example, moving focus from CollectionWindow
    /// to QuestWindow matches the Any-to-quest action and reports NavigationAction("Quest Window",
    /// null, "Collection Window"). The arguments go in the order target, sub-panel, origin.
    /// </summary>
    private void OnNavAction(WindowID origin, WindowID target)
    {
      NavAction navAction = navActions.Find((NavAction na) => { return na.Target.WindowId == target && (na.Origin.WindowId == origin || na.Origin == NavLocation.Any); });
      if (navAction == null) return;

      NavLocation target_location = navAction.Target;
      NavLocation origin_location = navAction.Origin;

      if (origin_location == NavLocation.Any)
      {
        origin_location = NavLocation.All.Find((NavLocation nl) => { return nl.WindowId == origin; });
      }

      if (origin_location == null) return;

      KongAnalyticsService analyticsService = ServiceLocator.Instance.GetService<KongAnalyticsService>();
      analyticsService.NavigationAction(target_location.Label, navAction.SubPanel, origin_location.Label);

    }
  }
}
