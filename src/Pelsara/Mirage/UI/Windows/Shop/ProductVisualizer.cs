/*
 * Shows one shop product, such as a currency bundle or a store item, and handles its purchase and
 * expiry. OnDisplay fills the title, description, rewards, optional offer art and buy button. For
 * limited products it also starts a per-frame routine that hides the entry once the server time
 * passes its expiration. A buy press asks CanAfford for the product's resource and cost. From
 * there it shows a shortfall popup, buys a StoreProduct directly, or asks for confirmation first.
 * Purchase failures go to OnPurchaseError, which picks the message to show by exception type and
 * error code.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Exceptions;
using Pelsara.Mirage.IAP;
using Pelsara.Mirage.Resources;
using Pelsara.Mirage.Timers;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Pelsara.UI.Widgets.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows.Shop
{
	public class ProductVisualizer : DataVisualizer<IProduct> {
		private ServiceReference<IWindowService> windowService = new ServiceReference<IWindowService> ();
		
		[SerializeField] private TextMeshProUGUI title;
		[SerializeField] private TextMeshProUGUI description;
		[SerializeField] private BuyButtonSubPrefab button;
		[SerializeField] private Transform offerVisualsParent;
		[SerializeField] private TimerDisplay timer;
		[SerializeField] private RewardVisualizer resourceVisualizer;
		
		private ServiceReference<TimerService> timerService = new ServiceReference<TimerService> ();
		private ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService>();

		private void Awake () {
			button.Instance.Button.onClick.AddListener (OnBuyClicked);
		}

		private Routine timerUpdateRoutine;

		private void OnBuyClicked () {
			Debug.Log ("TRY to BUY: " + Item.Title);


			string resource = string.Empty;
			int cost = 0;
			// For products that are not ShopProducts, CanAfford returns true and leaves resource
			// empty and cost 0.
			if (!CanAfford (out resource, out cost)) {
				
				string message = localization.Reference.GetString("shop_insufficient");
				string buttonMesage = localization.Reference.GetString("shop_goto_page");
				string resourceType = localization.Reference.GetString("resource-" + resource).ToLower();
				
				message = string.Format(message, resourceType);
				buttonMesage = string.Format(buttonMesage, resourceType);
				
				InfoPopupWindow.ShowButtonOrClose ("Message",
					message,
					new ButtonData (buttonMesage, null,
						() => {
							if (resource == "soft") {
								ShopWindow.Show (ShopCategory.SoftCurrency);
							} else if (resource == "hard") {
								ShopWindow.Show (ShopCategory.HardCurrency);
							} else {
								windowService.Reference.Open(WindowID.ShopWindow);
							}
						}));
			} else {
				// StoreProducts skip the confirmation popup and go straight to StatusWindow with
				// the extra flag set.
				if(Item is StoreProduct) {
					StatusWindow.Show(Item.Purchase(), true);
				} else {
					string message = localization.Reference.GetString("shop_confirmquestion");
					string resourceType = localization.Reference.GetString("resource-" + resource).ToLower();
					message = string.Format(message, resourceType, cost);

					InfoPopupWindow.ShowConfirmOrCancel ("Message", message, () => {
							var promise = Item.Purchase();
							// Only the confirmed ShopProduct path attaches OnPurchaseError. The
							// StoreProduct path above hands the promise to StatusWindow alone.
							promise.Catch(OnPurchaseError);
							StatusWindow.Show(promise);
						},
						() => { });
				}
			}
		}

		/// <summary>
		/// Runs the same steps as the confirm callback: start the purchase, send failures to
		/// OnPurchaseError and show the status.
		/// </summary>
		private void Purchase() {
			var promise = Item.Purchase();
			promise.Catch(OnPurchaseError);
			StatusWindow.Show(promise);
		}

		protected override void OnDisplay () {
			title.text = Item.Title;

			if (Item.Limited) {
				// Stops any routine left from an earlier display so only one timer update runs per
				// visualizer.
				if (timerUpdateRoutine != null) {
					timerUpdateRoutine.Stop ();
				}
				timerUpdateRoutine = Routine.Update (UpdateTimer);
				if (timer != null) {
					timer.Initialize (Item.Expiration);
				}
			}

			if (resourceVisualizer != null) {
				for (int i = 0; i < Item.Rewards.Count; i++) {
					resourceVisualizer.Initialize (Item.Rewards [i]);
					resourceVisualizer.Display ();
				}
			}

			if (offerVisualsParent != null) {
				// Offer art is optional. It loads from Resources at "OfferVisuals/" plus the
				// product id, and nothing is created when that asset is missing.
				var resource = UnityEngine.Resources.Load<GameObject> ("OfferVisuals/" + Item.ProductId);
				if (resource != null) {
					Instantiate (resource, offerVisualsParent, false);
				}
			}

			if (description != null) {
				description.text = Item.Description;
			}

			// A limited product that is already expired when shown stays visible, but its buy
			// button is disabled.
			if (Item.Limited && Item.Expiration < timerService.Reference.CurrentServerTime) {
				button.Instance.Button.interactable = false;
			}

			button.Instance.SetProduct (Item);
		}


		void UpdateTimer () {
			// Remaining time is measured against the timer service's server time, not the device
			// clock.
			var timeSpan = (Item.Expiration - timerService.Reference.CurrentServerTime).TotalSeconds;
			if (timeSpan <= 0) {
				if (timerUpdateRoutine != null) {
					timerUpdateRoutine.Stop ();
				}
				timerUpdateRoutine = null;
				// When the time runs out, the whole entry is deactivated and its routine is
				// cleared, so it stops updating.
				gameObject.SetActive (false);
			}
		}

		bool CanAfford (out string resource, out int cost) {
			resource = string.Empty;
			cost = 0;

			// Only ShopProducts have a resource cost to check here.
			if (Item is ShopProduct) {
				var test = Item as ShopProduct;
				resource = test.Resource;
				cost = test.Cost;

				IResourceService resourceService = ServiceLocator.Instance.GetService<IResourceService> ();
				int amount = resourceService.GetAmount (resource);

				return amount >= cost;
			}

			return true;
		}

		protected override void OnReset () {
			if(timerUpdateRoutine != null) {
				timerUpdateRoutine.Stop();
			}
        }

		private void OnPurchaseError(Exception exception) {
            // Every network error returns here. The listed codes end quietly, and any other code
            // shows a blocking restart message.
            if(exception is NetworkErrorException networkException) {
				switch(networkException.errorType) {
					case NetworkErrorType.MIRAGE_STORE_RECEIPT_INVALID:
					case NetworkErrorType.MIRAGE_STORE_UNSUPPORTED_PRODUCT:
					case NetworkErrorType.MIRAGE_STORE_UNSUPPORTED_STORE:
					case NetworkErrorType.MIRAGE_STORE_NO_REWARD:
					case NetworkErrorType.MIRAGE_ALREADY_PURCHASED:
					case NetworkErrorType.MIRAGE_PURCHASE_LIMIT:
						break;
					default:
						InfoPopupWindow.ShowBlockingMessage("Server Error", "Something went wrong retrieving your purchase. Please restart the app to retry");
						break;
				}
                return;
			}

			// For store failures, the listed reasons show a retry message. SignatureInvalid and
			// UserCancelled end quietly, and reasons not listed do nothing. Other exception types
			// also do nothing.
			if(exception is PurchaseFailureException purchaseFailure) {
				switch(purchaseFailure.reason) {
					case PurchaseFailureReason.PurchasingUnavailable:
					case PurchaseFailureReason.ExistingPurchasePending:
					case PurchaseFailureReason.ProductUnavailable:
					case PurchaseFailureReason.PaymentDeclined:
					case PurchaseFailureReason.Unknown:
						InfoPopupWindow.ShowMessage("Store Error", "Something went wrong with your purchase. Please try again later");
						break;
					case PurchaseFailureReason.SignatureInvalid:
					case PurchaseFailureReason.UserCancelled:
						break;
				}
			}
        }
	}
}
