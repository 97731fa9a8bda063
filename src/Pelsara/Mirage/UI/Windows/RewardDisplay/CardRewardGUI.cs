/*
 * Shows a list of card rewards one at a time, alternating between two
 * CardOpeningAnimatorController slots so one card can play its exit animation while the next one
 * enters. Setup stores the reward list. ShowEnumerator builds or reuses one card visual per slot
 * and hands it to that slot's ShowCard. It then waits for the show delay and for user input, and
 * starts HideCard. HideEnumerator returns the visuals to the VisualsManager and deactivates both
 * slots, so the next ShowEnumerator builds fresh visuals.
 */
using System.Collections;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Rewards;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
	public class CardRewardGUI : BaseRewardGUI
	{
		[SerializeField] private CardOpeningAnimatorController cardHolderAnimator;

		/// <summary>
		/// Index 0 is the serialized slot and index 1 is its clone. cachedCardVisuals is sized to
		/// match, with one visual per slot.
		/// </summary>
		private CardOpeningAnimatorController[] animationHolders;
		private UI.Visualizers.CardVisuals[] cachedCardVisuals;
		private CardRewardList reward;

		private ServiceReference<VisualsManager> visualsManager;
		private ServiceReference<ICardConfigManager> cardConfigManager;

		private int currentIndex;
		private CardShowState currentState = CardShowState.Waiting;

		private enum CardShowState
		{
			Showing,
			Waiting,
			Hiding
		}

		public override void OnWindowInitialized(Window window)
		{
			base.OnWindowInitialized(window);

			// This guard makes the clone only once, even if the window is initialized again.
			if (animationHolders == null)
			{
				InstantiateCardAnimators();
			}
		}

		private void InstantiateCardAnimators()
		{
			// The clone copies the original's parent and local transform so both slots overlap on
			// screen. It starts inactive until a card uses it.
			var secondAnimator = Instantiate(this.cardHolderAnimator);
			secondAnimator.transform.parent = this.cardHolderAnimator.transform.parent;
			secondAnimator.transform.localPosition = this.cardHolderAnimator.transform.localPosition;
			secondAnimator.transform.localRotation = this.cardHolderAnimator.transform.localRotation;
			secondAnimator.transform.localScale = this.cardHolderAnimator.transform.localScale;
			secondAnimator.gameObject.SetActive(false);

			animationHolders = new CardOpeningAnimatorController[2];
			animationHolders[0] = this.cardHolderAnimator;
			animationHolders[1] = secondAnimator;

			cachedCardVisuals = new UI.Visualizers.CardVisuals[2];
		}

		public override void Setup(Reward currentReward)
		{
			// The cast throws if the window passes in any other reward type.
			this.reward = (CardRewardList) currentReward;
		}

		public override IEnumerator ShowEnumerator()
		{
			// In debug builds the skip button shows for any non-empty list; otherwise it shows
			// only for more than ten cards.
			if (this.reward.CardRewards.Count > (Debug.isDebugBuild ? 0 : 10)) skipButton.gameObject.SetActive(true);

			for (int i = 0; i < this.reward.CardRewards.Count; i++)
			{
				// Alternates slots: cards 0, 1, 2 and 3 go to slots 0, 1, 0 and 1.
				currentIndex = i % animationHolders.Length;

				var cardReward = this.reward.CardRewards[i];
				var template = cardConfigManager.Reference.GetCardTemplate(cardReward.TemplateId);

				// The first use of a slot fetches a new big visual and parks it under this window.
				// Later cards reuse that visual by resetting it and initializing it with the new
				// template. ShowCard then reparents it into the slot.
				if (cachedCardVisuals[currentIndex] == null)
				{
					cachedCardVisuals[currentIndex] = visualsManager.Reference.GetCardVisuals(
						template.GetCollectionCard(1),
						UI.Visualizers.CardVisuals.Size.Big);
					cachedCardVisuals[currentIndex].transform.SetParent(this.transform, false);
				} else
				{
					cachedCardVisuals[currentIndex].Reset();
					cachedCardVisuals[currentIndex].Initialize(template);
					cachedCardVisuals[currentIndex].SetGraphicsSize(UI.Visualizers.CardVisuals.Size.Big);
					cachedCardVisuals[currentIndex].Display();
				}
				var controller = animationHolders[currentIndex];

				controller.gameObject.SetActive(true);
				// Puts the incoming slot first among its siblings, so the outgoing slot, still
				// running its hide animation, stays after it in sibling order.
				controller.transform.SetAsFirstSibling();

				var showRoutine = controller.ShowCard(new CardToRewardData
				{
					CardVisuals = this.cachedCardVisuals[currentIndex],
					CardType = template.CardType,
					CardRarity = template.Rarity,
					CardKingdom = template.Kingdom,
					IsNewCard = cardReward.NewCard
				});
				currentState = CardShowState.Showing;
				if (!showRoutine.Ended)
				{
					yield return showRoutine;
				}

				currentState = CardShowState.Waiting;
				yield return WaitForUserInput();

				currentState = CardShowState.Hiding;
				var hideRoutine = controller.HideCard();
				// The hide is waited on only for the last card. Earlier hides keep playing while
				// the loop moves on to the other slot.
				bool isTheLastOne = i >= this.reward.CardRewards.Count - 1;
				if (!hideRoutine.Ended && isTheLastOne) yield return hideRoutine;
			}
		}

		public override IEnumerator HideEnumerator()
		{
			skipButton.gameObject.SetActive(false);
			// Starts the out animation of the current slot without waiting for it; both slots are
			// deactivated a few lines later.
			animationHolders[currentIndex].HideCard();

			for (int i = 0; i < this.cachedCardVisuals.Length; i++)
			{
				if (this.cachedCardVisuals[i] == null) continue;
				// Nulling each entry makes the next ShowEnumerator fetch a new visual instead of
				// reusing a released one.
				visualsManager.Reference.ReleaseCardVisuals(this.cachedCardVisuals[i]);
				this.cachedCardVisuals[i] = null;
			}

			for (int i = 0; i < animationHolders.Length; i++)
			{
				animationHolders[i].gameObject.SetActive(false);
			}

			yield break;
		}
	}
}
