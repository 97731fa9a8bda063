/*
 * Fills a purchase button's price field from a product, picking the format by product kind. Store
 * products show the platform's localized price, or the localized shop_buy text when no IAP product
 * is attached. Shop products and card offers look up their cost resource and show its sprite as
 * the currency icon. Beside the icon they show only the localized cost, or the cost followed by
 * the resource name when the resource has no sprite. Other product kinds leave the fields
 * unchanged.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Localization.UI;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Widgets.Buttons
{
	public class BuyButton : MonoBehaviour
    {
        ServiceReference<IAudioService> audioManager = new ServiceReference<IAudioService>();
        ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService>();

        [SerializeField]
        Button button;
        [SerializeField]
        TextMeshProUGUI moneyField;
        [SerializeField]
        Image currencyIcon;

        LocalizationKey buyKey = new LocalizationKey("shop_buy");

        /// <summary>
        /// Falls back to the first Button on this object or its children when none was assigned,
        /// and caches it.
        /// </summary>
        public Button Button
        {
            get
            {
                if (button == null)
                    button = GetComponentInChildren<Button>();

                return button;
            }
        }

		public void SetProduct (IProduct Item)
		{
            if(Item is StoreProduct)
            {
                var storeProduct = Item as StoreProduct;

                if (storeProduct.IAPProduct != null)
                    moneyField.text = storeProduct.IAPProduct.metadata.localizedPriceString;
                else
                    moneyField.text = buyKey.Localize();
            }
			else if (Item is ShopProduct)
			{
				var shopProduct = Item as ShopProduct;
                var product = ServiceLocator.Instance.GetService<IResourceService>(true).GetResource(shopProduct.Resource);

                currencyIcon.sprite = product.GetSprite();
                currencyIcon.gameObject.SetActive(currencyIcon.sprite != null);
                
				string currencyValueText = localization.Reference.LocalizeNumber(shopProduct.Cost);

                // Example: a cost of 250 with no sprite and a resource named Gems shows "250
                // Gems"; with a sprite, only "250" appears beside the icon.
                if (currencyIcon.sprite == null)
                    moneyField.text = string.Format("{0} {1}", currencyValueText, product.Name);
                else
                    moneyField.text = currencyValueText;

			}
            else if (Item is CardOffer)
            {
                var cardProduct = Item as CardOffer;
                var product = ServiceLocator.Instance.GetService<IResourceService>(true).GetResource(cardProduct.Resource);

                currencyIcon.sprite = product.GetSprite();

                currencyIcon.gameObject.SetActive(currencyIcon.sprite != null);

                string currencyValueText = localization.Reference.LocalizeNumber(cardProduct.Cost);

                if (currencyIcon.sprite == null)
                    moneyField.text = string.Format("{0} {1}", currencyValueText, product.Name);
                else
                    moneyField.text = currencyValueText;
            }
		}
    }

    /// <summary>
    /// Sub-prefab wrapper that exposes the spawned BuyButton through Instance, which
    /// AlternateButton relies on.
    /// </summary>
    public class BuyButtonSubPrefab : Pelsara.Framework.SubPrefab.SubPrefab<BuyButton>
    {
    }
}
