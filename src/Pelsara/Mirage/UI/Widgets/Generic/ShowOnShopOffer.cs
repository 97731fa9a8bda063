/*
 * Each time its window is shown, activates objectToShow only if the shop service reports new
 * offers and hides it otherwise; the state is not refreshed until the next show.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Shop;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    public class ShowOnShopOffer : MonoBehaviour, IOnWindowShow
    {
        [SerializeField]
        private GameObject objectToShow;

        private ServiceReference<IShopService> shopService;

        public void OnWindowShow()
        {
            objectToShow.SetActive(shopService.Reference.HasNewOffers());
        }
    }
}
