/*
 * Writes the user's Rank from UserDataService into a UI Text each time its window is shown; rank
 * changes while the window stays open are not shown.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.UI.Widgets.Generic;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.UI.Widgets.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Widgets.Ranking
{
    public class SimpleRankDisplay : MonoBehaviour, IOnWindowShow
    {
        [SerializeField]
        private Text rankNumberText;

        private ServiceReference<UserDataService> userDataService;

        public void OnWindowShow()
        {
            rankNumberText.text = userDataService.Reference.UserData.Rank.ToString();
        }
    }
}
