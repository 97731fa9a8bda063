/*
 * Shows the player's rank number and a row of trophy slots that marks progress toward the next
 * rank. OnWindowShow draws it and subscribes Display to the ranking service's rank-reset event,
 * and OnWindowHide unsubscribes, so show and hide must come in pairs.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Ranking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Widgets.Ranking
{
    public class SmallRankDisplay : MonoBehaviour, IOnWindowHide, IOnWindowShow
    {
        [SerializeField]
        private GameObject trophyBar;

        [SerializeField]
        private TextMeshProUGUI rankDisplay;

        private ServiceReference<UserDataService> userData;
        private ServiceReference<IRankingService> rankingService;

        public void OnWindowShow()
        {
            Display();
            rankingService.Reference.OnRankResetEvent += Display;
        }

        public void OnWindowHide()
        {
            rankingService.Reference.OnRankResetEvent -= Display;
        }

        private void Display()
        {
            var trophyCount = userData.Reference.UserData.TrophyCount;
            // minTrophies holds the rank for the current trophy count, not a number of trophies.
            var minTrophies = rankingService.Reference.GetRankForTrophyCount(trophyCount);

            rankDisplay.text = minTrophies.ToString();

            int minTrophy = rankingService.Reference.GetMinTrophiesForRank(minTrophies);
            // The next rank is rank − 1. A result of −1 means there is none, and Display stops
            // after writing the rank text, leaving the bar as it was.
            int nextMinTrophies = rankingService.Reference.GetMinTrophiesForRank(minTrophies - 1);

            if (nextMinTrophies == -1)
            {
                return;
            }

            //Indicator
            int trophies = nextMinTrophies - minTrophy;
            // Example: a rank threshold of 20, a next-rank threshold of 25 and 23 trophies give 5
            // slots, with the first 3 filled.
            int activeTrophy = trophyCount - minTrophy;


            // Missing slots are cloned from the first child, which must exist. Extra children are
            // never destroyed, only hidden by the loop below, and each slot's first child marks it
            // as filled.
            if (trophyBar.transform.childCount < trophies)
            {
                var trophy = trophyBar.transform.GetChild(0);
                int trophyGO = trophies - trophyBar.transform.childCount;
                for (int i = 0; i < trophyGO; i++)
                {
                    var go = Instantiate(trophy);
                    go.SetParent(trophyBar.transform, false);
                    go.transform.localScale = Vector3.one;
                }
            }
            for (int i = 0; i < trophyBar.transform.childCount; i++)
            {
                trophyBar.transform.GetChild(i).gameObject.SetActive(trophies > i);
                trophyBar.transform.GetChild(i).GetChild(0).gameObject.SetActive(activeTrophy > i);
            }
        }
    }
}
