/*
 * Drives one card-reveal slot in the reward window. ShowCard takes a card visual built elsewhere
 * and moves it into this slot's root. It picks a highlight material and particle settings from the
 * card's rarity, lights the highlight renderer that matches the card type, fills the rarity and
 * kingdom labels from localized text, and fires the play trigger. HideCard fires the out trigger.
 * Both return a fixed one-second wait routine, so callers that yield on them pause for that time
 * whatever the clip length. The highlight renderers are switched off on window setup and again at
 * the start of every ShowCard.
 */
using System.Collections;
using DG.Tweening;
using Pelsara.Framework.Animations;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Configs.Decks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
	[RequireComponent(typeof(Animator))]
	public class CardOpeningAnimatorController : MonoBehaviour, IOnWindowInitialized
	{
		private ServiceReference<ILocalizationService> localization;

		[SerializeField] private Animator animator;
		[SerializeField, AnimatorParameter(new[] { AnimatorControllerParameterType.Trigger })] private string playParameter;
		[AnimatorParameter(new[] { AnimatorControllerParameterType.Trigger })] [SerializeField] private string outParameter;
		[SerializeField, AnimatorParameter(new[] { AnimatorControllerParameterType.Bool })] private string highlightParameter;
		[SerializeField, AnimatorState] private string animateInState;
		[SerializeField] private Transform cardVisualRooTransform;
		[SerializeField] private Renderer spellCardHighlight;
		[SerializeField] private Renderer structureCardHighlight;
		[SerializeField] private Renderer unitCardHighlight;
		[SerializeField] private Renderer heroCardHighlight;
		[SerializeField] private GameObject newCardLabel;
		[SerializeField] private TMPro.TextMeshProUGUI rarityLabel; 
		[SerializeField] private TMPro.TextMeshProUGUI factionLabel; 
		[SerializeField] private Image factionImage; 
		[SerializeField] private ParticleSystem cardParticles;
		/// <summary>
		/// Looked up by rarity in ShowCard. It must hold at least one entry, because the first
		/// entry's material is the fallback when no rarity matches.
		/// </summary>
		[SerializeField] private RarityVisuals[] rarityVisuals;

		[System.Serializable]
		private struct RarityVisuals
		{
			public Rarity Rarity;
			public Material highlightMaterial;
			public Color particleColor;
			public int particleRate;
		}

		public Routine ShowCard(CardToRewardData cardRewardData)
		{
			DisableAllCardsShine();

			var cardClone = cardRewardData.CardVisuals;
			// Passing false keeps local values instead of the world position. The next three lines
			// then force an identity local transform, so a reused visual from any earlier parent
			// sits exactly at the slot's root.
			cardClone.transform.SetParent(this.cardVisualRooTransform, false);
			cardClone.transform.localScale = Vector3.one;
			cardClone.transform.localPosition = Vector3.zero;
			cardClone.transform.localRotation = Quaternion.identity;
			
			newCardLabel.SetActive(cardRewardData.IsNewCard);
			
			// The material defaults to the first entry's, and the loop does not stop at a match,
			// so if two entries share a rarity the later one wins. Particle color and rate change
			// only on a match; otherwise they keep whatever the previous card set.
			var highlightMaterial = rarityVisuals[0].highlightMaterial;
			for (int i = 0; i < rarityVisuals.Length; i++)
			{
				if (rarityVisuals[i].Rarity == cardRewardData.CardRarity)
				{
					highlightMaterial = rarityVisuals[i].highlightMaterial;
					cardParticles.startColor = rarityVisuals[i].particleColor;
					cardParticles.emissionRate = rarityVisuals[i].particleRate;
				}
			}

			// Only the four listed card types get a highlight. Any other type leaves all four
			// renderers off, as cleared at the top of this method.
			switch (cardRewardData.CardType)
			{
				case CardType.Spell:
					this.spellCardHighlight.gameObject.SetActive(true);
					this.spellCardHighlight.material = highlightMaterial;
					break;
				case CardType.Building:
					this.structureCardHighlight.gameObject.SetActive(true);
					this.structureCardHighlight.material = highlightMaterial;
					break;
				case CardType.Hero:
					this.heroCardHighlight.gameObject.SetActive(true);
					this.heroCardHighlight.material = highlightMaterial;
					break;
				case CardType.Unit:
					this.unitCardHighlight.gameObject.SetActive(true);
					this.unitCardHighlight.material = highlightMaterial;
					break;
			}

			cardClone.gameObject.SetActive(true);

			this.animator.SetTrigger(playParameter);

			UpdateInfoLabels(cardRewardData.CardRarity, cardRewardData.CardKingdom);
			
			// This fixed one-second delay is what CardRewardGUI yields on before it waits for
			// input.
			return Routine.WaitForSeconds(1f);
		}
		
		/// <summary>
		/// Builds the two info lines. Rarity keys put the enum name unchanged after "rarity-",
		/// while kingdom keys put the lower-cased enum name after "kingdomshort-"; both looked-up
		/// strings are then upper-cased. The "cardinfo_*" strings act as format patterns whose {0}
		/// receives the value. The rarity value is wrapped in a TextMeshPro color tag taken from
		/// CardTemplate.RarityColors, which must contain every rarity shown.
		/// </summary>
		void UpdateInfoLabels(Rarity rarity, Kingdom kingdom)
		{
			string rarityText = localization.Reference.GetString("rarity-" + rarity.ToString(), null).ToUpper();
			string coloredRarity = string.Format("<color={0}>{1}</color>", CardTemplate.RarityColors[rarity],rarityText);
			
			string localizedKingdom = localization.Reference.GetString("cardinfo_kingdom", null);
			string localizedRarity = localization.Reference.GetString("cardinfo_rarity", null);
			
			
			string kingdomText = localization.Reference.GetString("kingdomshort-" + kingdom.ToString().ToLower(), null).ToUpper();
			
			factionLabel.text = string.Format(localizedKingdom, kingdomText );
			rarityLabel.text = string.Format(localizedRarity, coloredRarity);
			
			//Update faction image
			factionImage.sprite = kingdom.GetVisuals().SmallIcon; 
		} 
		
		/// <summary>
		/// Fires the out trigger and returns the same fixed one-second wait. CardRewardGUI yields
		/// on it only for the last card.
		/// </summary>
		public Routine HideCard()
		{
			this.animator.SetTrigger(outParameter);
			return Routine.WaitForSeconds(1f);
		}


		private void DisableAllCardsShine()
		{
			this.spellCardHighlight.gameObject.SetActive(false);
			this.structureCardHighlight.gameObject.SetActive(false);
			this.heroCardHighlight.gameObject.SetActive(false);
			this.unitCardHighlight.gameObject.SetActive(false);
		}

		private IEnumerator WaitForUserInput(float delay = 0f)
		{
			yield return new WaitForSeconds(delay);

			bool waiting = true;
			while (waiting)
			{
				if (Input.GetMouseButton(0))
				{
					waiting = false;
				}

				yield return null;
			}
		}

		/// <summary>
		/// Turns all highlights off at window setup so none is visible before the first card.
		/// </summary>
		public void OnWindowInitialized(Window window)
		{
			DisableAllCardsShine();
		}
	}
}
