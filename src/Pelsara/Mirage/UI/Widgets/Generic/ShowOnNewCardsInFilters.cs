/*
 * Acts as a badge for the filter dropdown. It hides itself each time its window is shown. Then,
 * each time the collection panel raises OnPageChanged, it turns itself on if any card in any
 * dropdown filter's kingdom has no stored seen value. The handler is a plain C# event subscription
 * made in OnWindowInitialized, so it still runs while this GameObject is inactive, and that is how
 * it can reactivate itself.
 */
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Data;
using Pelsara.Mirage.UI.Windows.Collection;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    public class ShowOnNewCardsInFilters : MonoBehaviour, IOnWindowShow, IOnWindowInitialized
    {
        [SerializeField]
        private GameObject collectionPanel;

        [SerializeField]
        private DropdownSubprefab filterDropDown;

        private ServiceReference<ICardCollectionManager> collectionManager;

        public void OnWindowInitialized(Window window)
        {
            collectionPanel.GetComponent<CardCollectionPanel>().OnPageChanged += OnPageChanged;
        }

        public void OnWindowShow()
        {
            gameObject.SetActive(false);
        }

        private void OnPageChanged()
        {
            Display();
        }

        private void Display()
        {
            bool hasNewCards = false;
            var cards = collectionManager.Reference.GetAllCards();
            // Scans the options in order and stops at the first filter holding an unseen card.
            // With no options, or with only seen cards, the object ends up hidden.
            for (var option = 0; option < filterDropDown.Instance.options.Count; option++)
            {
                var filterOption = filterDropDown.Instance.options[option] as FilterOption;
                var cardsOfFilteredKingdom = cards.Where(c => c.Kingdom == filterOption.filter).ToArray();

                for (int i = 0; i < cardsOfFilteredKingdom.Length; i++)
                {
                    int seen = DataStorage<string>.GetData(cardsOfFilteredKingdom[i].CardId, -1);

                    if (seen < 0)
                    {
                        hasNewCards = true;
                        break;
                    }
                }

                if (hasNewCards)
                {
                    break;
                }
            }
            
            gameObject.SetActive(hasNewCards);
        }
    }
}
