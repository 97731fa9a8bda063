/*
 * On click, tells the deck creation window, fetched through the window service, to select the
 * kingdom configured on this button in the inspector.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.Windows;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Pelsara.Framework.UserInterface;

namespace Pelsara.Mirage.UI.Widgets.Buttons
{
    public class KingdomSelectButton : MonoBehaviour, IPointerClickHandler
    {
        ServiceReference<IWindowService> windowService = new ServiceReference<IWindowService>();

		[SerializeField]
        Kingdom kingdom;

        public void OnPointerClick (PointerEventData eventData)
        {
            windowService.Reference.GetWindow<DeckCreationWindow>().SetSelectedKingdom(kingdom);
        }
    }
}
