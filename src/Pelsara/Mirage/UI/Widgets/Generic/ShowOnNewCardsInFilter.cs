/*
 * Shows objectToShow when the dropdown filter option this object belongs to has a card with no
 * stored seen value under its CardId. Display runs one frame after OnEnable through
 * Routine.WaitForNumberOfFrames and matches cards by Kingdom against the option's filter.
 */
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Data;
using Pelsara.Mirage.UI.Windows.Collection;
using Pelsara.Framework.Routines;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    public class ShowOnNewCardsInFilter : MonoBehaviour
    {

        [SerializeField]
        private TMPro.TMP_Dropdown filterDropDown;

        [SerializeField]
        private GameObject objectToShow;

        private ServiceReference<ICardCollectionManager> collectionManager;

        private void OnEnable()
        {
            Routine.WaitForNumberOfFrames(1, Display);
        }

        private void Display()
        {
            bool hasNewCards = false;
            var cards = collectionManager.Reference.GetAllCards();
            
            // The parent's position among its siblings, minus one, is used as the dropdown option
            // index. Sibling 3 maps to option 2; sibling 0 gives −1, which skips the check and
            // hides the object.
            var selectedOption = gameObject.transform.parent.GetSiblingIndex() - 1;
            if (selectedOption >= 0)
            {
                var filterOption = filterDropDown.options[selectedOption] as FilterOption;
                var cardsOfFilteredKingdom = cards.Where(c => c.Kingdom == filterOption.filter).ToArray();
                for (int i = 0; i < cardsOfFilteredKingdom.Length; i++)
                {
                    int seen = DataStorage<string>.GetData<int>(cardsOfFilteredKingdom[i].CardId, -1);
                    if (seen < 0)
                    {
                        hasNewCards = true;
                        break;
                    }
                }
            }
            objectToShow.SetActive(hasNewCards);
        }
    }
}
