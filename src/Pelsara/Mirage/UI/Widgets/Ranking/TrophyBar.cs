/*
 * Keeps a list of TrophyIndicator slots cloned from the first child and tracks how many are
 * filled. OnWindowInitialized must run first, since it registers that first child as the template.
 * SetTrophies sets every slot's state at once; GainTrophy and LoseTrophy then move activeTrophies
 * by one and animate the slot at the boundary.
 */
using System.Collections.Generic;
using Pelsara.Framework.UserInterface;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Ranking
{
    public class TrophyBar : MonoBehaviour, IOnWindowInitialized
    {

        private int trophyCount;
        private int activeTrophies;

        private List<TrophyIndicator> trophyIndicators = new List<TrophyIndicator>();

        public void OnWindowInitialized(Window window)
        {
            trophyIndicators.Add(transform.GetChild(0).GetComponent<TrophyIndicator>());
        }

        public void SetTrophies(int activeTrophies, int trophyCount)
        {
            this.activeTrophies = activeTrophies;
            this.trophyCount = trophyCount;
            // The list only grows. Asking for fewer trophies than exist leaves the extra
            // indicators in place, and each is set to empty or filled like the rest.
            if (trophyCount > trophyIndicators.Count)
            {
                int nonInstantiatedTrophies = this.trophyCount - trophyIndicators.Count;
                for (int i = 0; i < nonInstantiatedTrophies; i++)
                {
                    var newTrophy = Instantiate(trophyIndicators[0]);
                    trophyIndicators.Add(newTrophy);
                    newTrophy.transform.SetParent(transform, false);
                }
            }
            for (int i = 0; i < trophyIndicators.Count; i++)
            {
                trophyIndicators[i].SetTrophy(i < activeTrophies);
            }
        }

        public void GainTrophy()
        {
            if (activeTrophies > -1 && activeTrophies < trophyIndicators.Count)
            {
                // Animates the slot at the old count before incrementing: with 2 filled, slot 2
                // plays the gain and the count becomes 3.
                trophyIndicators[activeTrophies].GainTrophy();
            }
            activeTrophies++;
        }

        public void LoseTrophy()
        {
            // Decrements first, so with 3 filled, slot 2 plays the loss. A count out of range
            // still changes but animates nothing.
            activeTrophies--;
            if (activeTrophies > -1 && activeTrophies < trophyIndicators.Count)
            {
                trophyIndicators[activeTrophies].LoseTrophy();
            }
        }
    }
}
