/*
 * Shows one row of a rank reward table: a rank label, a tick once the reward is received, an
 * alternating background, and the rewards for that rank through a RewardCollectionVisualizer.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization.UI;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Buttons;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RankRewardVisualizer : Pelsara.Mirage.UI.Visualizers.DataVisualizer<KeyValuePair<int, Pelsara.Mirage.Rewards.RewardCollection>>
{
    ServiceReference<UserDataService> userDataService = new ServiceReference<UserDataService>();

    [SerializeField]
    Image background;
    [SerializeField]
    TextMeshProUGUI rankLabel;
    [SerializeField]
    Image receivedTick;
    [SerializeField]
    RewardCollectionVisualizer rewardCollection;

    [SerializeField]
    string rankTemplate = "{0}";
    LocalizationKey templateKey;

    protected override void OnCreate()
    {
        rewardCollection.Create();
    }

    protected override void OnInitialize(KeyValuePair<int, Pelsara.Mirage.Rewards.RewardCollection> item)
    {
        rewardCollection.Initialize(item.Value);
    }

    protected override void OnDisplay()
    {
        int rank = Item.Key;
        // Counts as received once the user's season rank number is at or below this rank; for
        // example, a season rank of 3 marks rank 5 as received.
        bool received = userDataService.Reference.UserData.SeasonRank <= rank;

        // The default template "{0}" is used as it is; any other value is treated as a
        // localization key whose text receives the rank.
        if(rankTemplate != "{0}")
            templateKey = new LocalizationKey(rankTemplate);

        if(rank > 0)
        {
            var localizedText = (rankTemplate == "{0}") ? "{0}" : templateKey.Localize();
            rankLabel.text = string.Format(localizedText, rank);
        }
        else
            rankLabel.text = string.Empty;

        receivedTick.gameObject.SetActive(received);
        // True for even ranks: 4 gives 2.0 == 2, while 5 gives 2.5, which is not 2.
        background.gameObject.SetActive(rank / 2.0f == rank / 2);
        rewardCollection.Display();
    }

    protected override void OnReset()
    {
        rewardCollection.Reset();
    }
}
