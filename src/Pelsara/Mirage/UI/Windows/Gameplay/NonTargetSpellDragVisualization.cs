/*
 * Drag handling for a spell played without a target. Entering the field makes the dragged card
 * fully transparent and shows an image with the small card background from the assigned visual
 * data in its place, following the card's position during drags. Leaving the field hides the image
 * and asks the drag pointer to animate the card back. Dropping hides the image and asks the game
 * service to play the stored card with no tile. The sprite is taken with Get(this) and released
 * with Unload(this) when new data is set or the drag is cancelled.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.UI.CardVisualization;
using Pelsara.Mirage.UI.Visualizers;
using Promises;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows.Gameplay
{
	/// <summary>
	/// Drag of a spell without target: over the field the card gives way to the spell's art, dropping it casts the spell
	/// </summary>
	public class NonTargetSpellDragVisualization : MonoBehaviour, ICardDragVisualization
	{
		[SerializeField] private Image spellImage;

		private ServiceReference<IGameService> gameService;

		private CardVisualsDataItem cardVisualsData;
		private Card card;

		/// <summary>
		/// Releases the sprite taken from the previous data before switching to the new data.
		/// </summary>
		public void SetCardDragVisuals(CardVisualsDataItem visuals)
		{
			UnloadSpellImage();
			cardVisualsData = visuals;
		}

		public void OnBeginDrag(Vector3 dragPosition, CardVisuals visuals)
		{
			// The cast yields null when the dragged item is not a Card, and PlayCard would then
			// pass that null on.
			card = visuals.Item as Card;
			spellImage.gameObject.SetActive(false);
		}

		public void OnDrag(Vector3 dragPosition, CardVisuals visuals)
		{
			spellImage.transform.position = visuals.transform.position;
		}

		public void OnFieldEnter(CardVisuals visuals)
		{
			// Without visual data the image keeps whatever sprite it already had.
			if (cardVisualsData != null)
			{
				spellImage.sprite = cardVisualsData.CardBackgroundSmall.Get(this);
			}

			spellImage.transform.position = visuals.transform.position;
			spellImage.gameObject.SetActive(true);
			visuals.SetAlpha(0);
		}

		public void OnFieldExit(CardDragPointer pointer, CardVisuals visuals)
		{
			spellImage.gameObject.SetActive(false);
			pointer.AnimateToTransform(visuals);
		}

		public IPromise PlayCard(CardVisuals visuals)
		{
			spellImage.gameObject.SetActive(false);
			// Passes a null tile because the spell has no target; the returned promise comes
			// straight from the game service.
			return gameService.Reference.PlayCard(card, null);
		}

		public void Cancel()
		{
			spellImage.gameObject.SetActive(false);
			UnloadSpellImage();
			card = null;
		}

		private void UnloadSpellImage()
		{
			if (cardVisualsData != null)
			{
				spellImage.sprite = null;
				cardVisualsData.CardBackgroundSmall.Unload(this);
			}
		}
	}
}
