/*
 * Shows a card pack reward. The pack's book animation appears and opens, then each card inside is
 * revealed one after another. Before the pack opens, an optional rewarded-video ad can upgrade it.
 * OnWindowInitialized must run before Setup, because Setup picks the pack animator from the ID map
 * built there, and Setup must run before ShowEnumerator. Card reveals alternate between two
 * opening animators and two cached card visuals. HideEnumerator uses currentState and
 * currentIndex, left by ShowEnumerator, to finish any card still on screen, then returns the
 * cached visuals and deactivates the animators.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Analytics;
using Pelsara.Mirage.Ads.RewardVideo;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Widgets.Buttons;
using Pelsara.Mirage.Graphics;
using Promises;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
    public class PackRewardGUI : BaseRewardGUI
    {
        /// <summary>
        /// Offered once the pack is shown, only when the reward allows an ad upgrade and a video is
        /// available. Clicking it opens the ad confirmation popup.
        /// </summary>
        [SerializeField]
        private TextButtonSubPrefab upgradeButton = null;
        [SerializeField]
        private RewardedVideoAdPlacement adPlacement = null;
        [SerializeField]
        private Sprite watchAdSprite = null;
        /// <summary>
        /// Template for card reveals. It is the first of the two entries in animationHolders and is
        /// cloned for the second.
        /// </summary>
        [SerializeField]
        private CardOpeningAnimatorController cardOpeningAnimator = null;

        private PackReward reward = null;
        /// <summary>
        /// Tells HideEnumerator whether the card on screen still needs hiding, and how long to wait
        /// before hiding it.
        /// </summary>
        private CardShowState currentState = CardShowState.Waiting;
        /// <summary>
        /// Maps each PackID found under this object to its animator. It is filled in
        /// OnWindowInitialized, and Values.First() is the fallback when a reward's pack ID is empty
        /// or unknown.
        /// </summary>
        private Dictionary<string, CardPackAnimatorController> packIDToCardAnimator = null;
        private List<CardToRewardData> cardRewards = new List<CardToRewardData>();
        /// <summary>
        /// Two reveal animators used in turn, chosen by card position modulo 2.
        /// </summary>
        private CardOpeningAnimatorController[] animationHolders = null;
        /// <summary>
        /// One card visual per animator slot, reused by later cards in the same slot and handed
        /// back to the visuals manager in HideEnumerator.
        /// </summary>
        private CardVisuals[] cachedCardVisuals = null;

        private ServiceReference<KongAnalyticsService> analyticsService = new ServiceReference<KongAnalyticsService>();
        private ServiceReference<VisualsManager> visualsManager = new ServiceReference<VisualsManager>();
        private ServiceReference<ICardConfigManager> cardConfigManager = new ServiceReference<ICardConfigManager>();
        private ServiceReference<ILocalizationService> localizationService = new ServiceReference<ILocalizationService>();

        /// <summary>
        /// Pack book animator currently in use. SetPackAnimatorController picks it, and
        /// ReplaceEnumerator swaps it after an upgrade.
        /// </summary>
        private CardPackAnimatorController cardPackAnimatorController = null;
        /// <summary>
        /// Slot used by the latest card, so HideEnumerator hides the right one.
        /// </summary>
        private int currentIndex = 0;

        public override void OnWindowInitialized(Window window)
        {
            base.OnWindowInitialized(window);

            // The second animator is built only once, so initializing the window again does not
            // clone the template again.
            if (animationHolders == null)
            {
                InstantiateCardAnimators();
            }

            packIDToCardAnimator = new Dictionary<string, CardPackAnimatorController>();
            // Inactive children are included, so hidden pack objects are still found. Each one is
            // expected to carry a CardPackAnimatorController, and Add throws if two packs share an
            // ID.
            var packs = GetComponentsInChildren<PackID>(true);
            foreach (var pack in packs)
            {
                var packAnimatorController = pack.gameObject.GetComponent<CardPackAnimatorController>();
                // Every pack book starts hidden; ShowEnumerator or ReplaceEnumerator activates the
                // chosen one.
                packAnimatorController.gameObject.SetActive(false);
                packIDToCardAnimator.Add(pack.PackId, packAnimatorController);
            }
        }

        private void InstantiateCardAnimators()
        {
            // The clone gets the template's parent and local position, rotation and scale, so both
            // slots reveal cards in the same spot.
            var newAnimator = Instantiate(cardOpeningAnimator);
            newAnimator.transform.parent = cardOpeningAnimator.transform.parent;
            newAnimator.transform.localPosition = cardOpeningAnimator.transform.localPosition;
            newAnimator.transform.localRotation = cardOpeningAnimator.transform.localRotation;
            newAnimator.transform.localScale = cardOpeningAnimator.transform.localScale;
            newAnimator.gameObject.SetActive(false);

            animationHolders = new CardOpeningAnimatorController[2];
            animationHolders[0] = cardOpeningAnimator;
            animationHolders[1] = newAnimator;

            // Both slots start empty; ShowEnumerator fills each one the first time it is used.
            cachedCardVisuals = new CardVisuals[2];
        }

        private void OnWatchAdClicked()
        {
            // No popup is shown if the window is no longer active in the hierarchy.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            InfoPopupWindow.ShowButtonOrClose(
                string.Empty,
                localizationService.Reference.GetString("pack-upgrade-message"),
                new ButtonData("watch-ad-button", watchAdSprite, OnWatchAd));
        }

        private void OnWatchAd()
        {
            // Hidden at once so the ad cannot be started twice. It stays hidden whether the ad
            // succeeds or fails.
            upgradeButton.gameObject.SetActive(false);

            Func<IPromise> rvPromiseFunc = () => RewardedVideoManager.Instance.ShowRewardedVideo(adPlacement);

            // The chain plays the ad, waits for the server's ad-reward update, then swaps in the
            // upgraded pack. A failure at any step ends in the ad-failure popup below.
            IPromise promise = rvPromiseFunc().Then(() =>
            {
                MultiplayerService multiplayerService = ServiceLocator.Instance.GetService<MultiplayerService>(true);

                // Listening starts before the ad-watched message is sent below, so the reply to
                // that message reaches an active listener.
                IPromise<PackReward> newPackRewardPromise = multiplayerService.ListenOnce<ReceiveAdRewardListener, UserDataUpdate>()
                    .Catch(exception => { Promise.Rejected(exception); })
                    .Then(userDataUpdate =>
                    {
                        // The first pack in the update is taken as the upgraded pack; if the
                        // update holds no pack, this is null.
                        var newPackReward = userDataUpdate.Rewards.OfType<PackReward>().FirstOrDefault();
                        analyticsService.Reference.EconomyTransaction("AD Reward", string.Empty, "Pack Upgrade", userDataUpdate);
                        return Promise<PackReward>.Resolved(newPackReward);
                    });

                multiplayerService.SendAdWacthed("pack-bonus-reward");

                return newPackRewardPromise;
            }).Then((newPackReward) =>
            {
                // The upgraded pack keeps the cards already won, appended after its own. Example:
                // a new pack of 3 cards plus the old 5 gives 8 cards, and the new 3 are shown
                // first.
                newPackReward.Content.AddRange(reward.Content);

                StartCoroutine(ReplaceEnumerator(newPackReward));

                return Promise.Resolved();
            }).Catch(exc =>
            {
                InfoPopupWindow.ShowConfirmOrClose(string.Empty, localizationService.Reference.GetString("ad-failure"));
                Debug.LogError(exc.Message);
            });

            // Analytics and the status window both watch the whole ad-to-upgrade promise.
            analyticsService.Reference.AdStart(promise, "Reward Video", "Shop", "Pack Upgrade");

            StatusWindow.Show(promise);
        }

        private void RewardAdReward(PackReward newPackReward)
        {
            // Add the new reward on top of the already earned ones
            newPackReward.Content.AddRange(reward.Content);

            StartCoroutine(ReplaceEnumerator(newPackReward));
        }

        /// <summary>
        /// Crossfades from the old pack book to the upgraded one. Both books get the Upgrade
        /// trigger, and the new book's children stay hidden for 0.8 s. Then the two books' children
        /// swap visibility, and after 0.2 s more the old book is hidden.
        /// </summary>
        private IEnumerator ReplaceEnumerator(PackReward newPackReward)
        {
            var oldBook = cardPackAnimatorController;
            // reward must change first because SetPackAnimatorController reads the new PackId.
            reward = newPackReward;

            SetPackAnimatorController();

            var newBook = cardPackAnimatorController;

            newBook.gameObject.SetActive(true);
            for (int i = 0, max = newBook.transform.childCount; i < max; ++i)
            {
                var child = newBook.transform.GetChild(i);
                child.gameObject.SetActive(false);
            }

            oldBook.Animator.SetTrigger("Upgrade");
            newBook.Animator.SetTrigger("Upgrade");

            yield return new WaitForSeconds(0.8f);

            for (int i = 0, max = oldBook.transform.childCount; i < max; ++i)
            {
                var child = oldBook.transform.GetChild(i);
                child.gameObject.SetActive(false);
            }

            for (int i = 0, max = newBook.transform.childCount; i < max; ++i)
            {
                var child = newBook.transform.GetChild(i);
                child.gameObject.SetActive(true);
            }

            yield return new WaitForSeconds(0.2f);

            oldBook.gameObject.SetActive(false);
            // The old book's children are re-enabled after the book itself is hidden, so it is
            // whole the next time it is shown.
            for (int i = 0, max = oldBook.transform.childCount; i < max; ++i)
            {
                var child = oldBook.transform.GetChild(i);
                child.gameObject.SetActive(true);
            }

            yield return cardPackAnimatorController.ShowEnumerator();
        }

        /// <summary>
        /// Clearing the controller first means an empty PackId falls back to the default pack
        /// instead of keeping the previous reward's pack.
        /// </summary>
        public override void Setup(Reward currentReward)
        {
            reward = (PackReward)currentReward;
            cardPackAnimatorController = null;
            SetPackAnimatorController();
        }

        /// <summary>
        /// With a null or empty PackId no lookup is made and the current controller stays. A failed
        /// lookup leaves it null. A null controller falls back to the first pack in the map, and
        /// First throws if the map is empty.
        /// </summary>
        private void SetPackAnimatorController()
        {
            string currentPackId = reward.PackId;
            if (!string.IsNullOrEmpty(currentPackId))
            {
                packIDToCardAnimator.TryGetValue(currentPackId, out cardPackAnimatorController);
            }

            if (cardPackAnimatorController == null)
            {
                Debug.LogError("Can't found a pack with ID: " + currentPackId + " using the default one");
                cardPackAnimatorController = packIDToCardAnimator.Values.First();
            }
        }

        /// <summary>
        /// Shows the closed pack and offers the upgrade. It waits for input until the book reports
        /// IsShown, opens it, then reveals each card and waits for input after each one.
        /// </summary>
        public override IEnumerator ShowEnumerator()
        {
            cardPackAnimatorController.gameObject.SetActive(true);
            yield return cardPackAnimatorController.ShowEnumerator();

            upgradeButton.gameObject.SetActive(reward.HasAdUpgrade && RewardedVideoManager.Instance.IsAvailable(adPlacement));
            // The listener is added on every show and only removed by RemoveAllListeners in
            // HideEnumerator.
            upgradeButton.Instance.Button.onClick.AddListener(OnWatchAdClicked);

            yield return WaitForUserInput();

            while (!cardPackAnimatorController.IsShown)
            {
                yield return WaitForUserInput();
            }

            upgradeButton.gameObject.SetActive(false);

            yield return cardPackAnimatorController.OpenEnumerator();

            // The skip button appears only for packs of more than 10 cards; in a debug build it
            // appears for any pack with at least one card.
            if (reward.Content.Count > (Debug.isDebugBuild ? 0 : 10))
            {
                skipButton.gameObject.SetActive(true);
            }

            for (var i = 0; i < reward.Content.Count; i++)
            {
                var cardReward = reward.Content[i];
                var template = cardConfigManager.Reference.GetCardTemplate(cardReward.TemplateId);

                // Cards alternate slots: card 0 uses slot 0, card 1 uses slot 1, and card 2 uses
                // slot 0 again. This way the previous card's HideCard plays on the other animator
                // while this card starts.
                currentIndex = i % animationHolders.Length;
                // The first card in a slot fetches new visuals. Later cards reset the cached
                // visuals and re-initialize them with their own template.
                if (cachedCardVisuals[currentIndex] == null)
                {
                    cachedCardVisuals[currentIndex] = visualsManager.Reference.GetCardVisuals(template.GetCollectionCard(1),
                        CardVisuals.Size.Big);
                }
                else
                {
                    cachedCardVisuals[currentIndex].Reset();
                    cachedCardVisuals[currentIndex].Initialize(template);
                    cachedCardVisuals[currentIndex].SetGraphicsSize(CardVisuals.Size.Big);
                    cachedCardVisuals[currentIndex].Display();
                }

                var cardGhostObject = cachedCardVisuals[currentIndex];
                // The visual is kept under this object and hidden until it is passed to ShowCard.
                cardGhostObject.transform.SetParent(transform, false);
                cardGhostObject.gameObject.SetActive(false);

                var controller = animationHolders[currentIndex];

                controller.gameObject.SetActive(true);
                controller.transform.SetAsFirstSibling();

                var showCardRoutine = controller.ShowCard(new CardToRewardData
                {
                    CardVisuals = cardGhostObject,
                    CardType = template.CardType,
                    CardRarity = template.Rarity,
                    CardKingdom = template.Kingdom,
                    IsNewCard = cardReward.NewCard,
                });

                // Showing lasts while the reveal routine runs and Waiting while input is awaited.
                // If the display is skipped mid-card, HideEnumerator reads this state.
                currentState = CardShowState.Showing;

                while (!showCardRoutine.Ended)
                {
                    yield return null;
                }

                currentState = CardShowState.Waiting;

                yield return WaitForUserInput(.2f);

                currentState = CardShowState.Hiding;
                controller.HideCard();
            }

            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Also runs after a skip has stopped ShowEnumerator part-way, so it finishes whatever card
        /// state was left.
        /// </summary>
        public override IEnumerator HideEnumerator()
        {
            upgradeButton.gameObject.SetActive(false);
            upgradeButton.Instance.Button.onClick.RemoveAllListeners();

            skipButton.gameObject.SetActive(false);

            // Waiting means the card is fully shown, so it is hidden at once. Showing gives the
            // reveal 1 s before hiding. Hiding means HideCard was already called, so nothing is
            // repeated.
            if (currentState == CardShowState.Waiting)
            {
                animationHolders[currentIndex].HideCard();
                yield return new WaitForSeconds(0.2f);
            }
            else if (currentState == CardShowState.Showing)
            {
                yield return new WaitForSeconds(1.0f);
                animationHolders[currentIndex].HideCard();
                yield return new WaitForSeconds(0.2f);
            }


            yield return cardPackAnimatorController.CloseAndHideEnumerator();

            cardPackAnimatorController.gameObject.SetActive(false);

            // The visuals go back to the visuals manager and the slots are cleared, so the next
            // ShowEnumerator fetches fresh ones.
            for (int i = 0; i < cachedCardVisuals.Length; i++)
            {
                if (cachedCardVisuals[i] != null)
                {
                    visualsManager.Reference.ReleaseCardVisuals(cachedCardVisuals[i]);
                    cachedCardVisuals[i] = null;
                }
            }

            for (int i = 0; i < animationHolders.Length; i++)
            {
                animationHolders[i].gameObject.SetActive(false);
            }
        }

        private enum CardShowState
        {
            Showing,
            Waiting,
            Hiding
        }
    }
}
