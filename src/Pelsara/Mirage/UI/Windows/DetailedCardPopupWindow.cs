using UnityEngine;
using Pelsara.Framework.TweakPanel;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.StateMachine.Game;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.UI.Windows
{

	/// <summary>
	/// This window displays the Card which is normally on the GameBoard, but on a
	/// much larger scale and not interactable. The IOnWindowHide interface is
	/// used because when the window is hidden, we need to release the visuals.
	/// </summary>
	public class DetailedCardPopupWindow : Window, IOnWindowHide
	{
		#region Editor

		[SerializeField]
		private float cardSizeMultiplier = 1.4f;

		[SerializeField]
		private Transform cardRootObject;

		#endregion

		private CardVisuals cardVisuals;

		private CollectionCard collectionCard  = null;

		private ServiceReference<VisualsManager> visualsManager = new ServiceReference<VisualsManager>();

		/// <summary>
		/// Fields are assigned before Display because Display reads both cardVisuals and
		/// collectionCard. The card is laid out before the window opens.
		/// </summary>
		public static void Show (CardVisuals cardVisuals, CollectionCard collectionCard = null)
		{
			var serviceRef = new ServiceReference<IWindowService> ();
			DetailedCardPopupWindow window = serviceRef.Reference.GetWindow<DetailedCardPopupWindow> ();
			window.cardVisuals = cardVisuals;
			window.collectionCard = collectionCard;
			window.Display ();
			window.Open ();
		}
		
		private void Display ()
		{
			cardVisuals.SetGraphicsSize(CardVisuals.Size.Big);
			// Passing false keeps the card's local values as they are. The position and scale set
			// next are then taken relative to cardRootObject.
			cardVisuals.transform.SetParent(cardRootObject, false);
			cardVisuals.transform.localPosition = Vector3.zero;
			cardVisuals.SetInteractable (false);
			cardVisuals.transform.localScale = Vector3.one * cardSizeMultiplier;
			cardVisuals.gameObject.SetActive(true);
			cardVisuals.SetAlpha(1.0f);
            // The comparison view is only shown when a CollectionCard was passed to Show.
            if (collectionCard != null) {
                cardVisuals.ShowDifferencesBetween(collectionCard);
            }
		}

		public void OnWindowHide ()
		{
			// Hands the visuals back to VisualsManager, so this needs cardVisuals to have been set
			// by Show.
			visualsManager.Reference.ReleaseCardVisuals(cardVisuals);
		}
	}
}
