/*
 * When its window is shown, turns objectToShow on if any card in the collection has no stored
 * value under its CardId; -1 is read as the default, and a stored value of zero or more counts as
 * seen. The check stops at the first unseen card, and an empty collection leaves the object
 * hidden.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Data;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    public class ShowOnNewCards : MonoBehaviour, IOnWindowShow
    {
        [SerializeField]
        private GameObject objectToShow;

        private ServiceReference<ICardCollectionManager> collectionManager;

        public void OnWindowShow()
        {
            bool hasNewCards = false;
            var cards = collectionManager.Reference.GetAllCards();
            for (int i = 0; i < cards.Length; i++)
            {
                int seen = DataStorage<string>.GetData<int>(cards[i].CardId, -1);
                if (seen < 0)
                {
                    hasNewCards = true;
                    break;
                }
            }
            objectToShow.SetActive(hasNewCards);
        }
    }
}
