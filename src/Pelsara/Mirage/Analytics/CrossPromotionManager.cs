/*
 * Registers for Kongregate panel events and sends a game-initialized analytics event at scene
 * start. When a promo-award event arrives, it parses the JSON payload and opens the install URL
 * from it.
 */
using System.Collections.Generic;
using Kongregate;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client.Data;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.SceneManagement;
using Pelsara.Mirage.UI.Windows;
using UnityEngine;

namespace Pelsara.Mirage.Analytics
{
  public class CrossPromotionManager : MonoBehaviour, IOnGameSceneStart
  {
    /// <summary>
    /// JsonUtility fills these public fields by name, so each field must match a key in the
    /// payload.
    /// </summary>
    [System.Serializable]
    private class PromoAwardData
    {
      public string promoId;
      public string item;
      public string currency;
      public int amount;
      public string installUrl;
    }

    PromoAwardData promoAwardData;

    public CrossPromotionManager()
    {
    }

    public void OnGameSceneStart()
    {
      KongregateManager.eventPanelMessage += OnKongregateEvent;
      KongAPI kongAPI = KongregateAPI.GetAPI();
      kongAPI.Analytics.AddEvent("swrve.game_initialized", new Dictionary<string, object>());
    }

    private void OnKongregateEvent(string eventName, string payload)
    {
      // All other events are ignored. Each award replaces the previously stored one.
      if (eventName != "KONG_API_EVENT_PROMO_AWARD") return;
      promoAwardData = JsonUtility.FromJson<PromoAwardData>(payload);
      Application.OpenURL(promoAwardData.installUrl);
    }
  }
}
