/*
 * Shows a single reward by borrowing its visuals object. Initialize stores the reward and
 * classifies it as card, book for packs, or default. Display hides this object when there is no
 * reward; otherwise it reparents the reward's visuals under rewardVisualsParent at its origin and
 * shows the amount. Release hands the visuals back through the reward.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Mirage.Rewards;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Visualizers
{
    public class RewardVisualizer : MonoBehaviour, IDataVisualizer<Reward>
    {
        [SerializeField]
        TextMeshProUGUI amountText;
        [SerializeField]
        Transform rewardVisualsParent;

        private Reward reward;
        private GameObject visuals;
        private ServiceReference<ILocalizationService> localization;
        private RewardVisualType rewardVisualType;

        public void Display ()
        {
            // Until Initialize supplies a reward, Display hides the object.
            if(reward == null)
            {
                gameObject.SetActive(false);
                return;
            }

            DefaultDisplay();
        }

        private void DefaultDisplay ()
        {
            visuals = reward.GetVisuals();

            // If the reward supplies no visuals, the amount text and active state are left
            // unchanged.
            if (visuals == null)
                return;

            var visualsTransform = visuals.transform;
            visualsTransform.SetParent(rewardVisualsParent, false);
            visualsTransform.localPosition = Vector3.zero;

            if (amountText != null)
            {
                // The amount shows only above one: an amount of 3 gives " X 3" with the number
                // localized, and an amount of 1 hides the text.
                amountText.gameObject.SetActive(reward.Amount > 1);
                amountText.text = " X " + localization.Reference.LocalizeNumber(reward.Amount);
            }

            gameObject.SetActive(true);
        }

        public void Reset ()
        {
        }

        public void Release ()
        {
            if(reward != null)
                reward.ReleaseVisuals();
        }

        public void Create ()
        {
        }

        public void Initialize (Reward reward)
        {
            this.reward = reward;

            if (reward is CardReward)
                rewardVisualType = RewardVisualType.Card;
            else if (reward is PackReward)
                rewardVisualType = RewardVisualType.Book;
            else
                rewardVisualType = RewardVisualType.Default;
        }

        private enum RewardVisualType
        {
            Default,
            Book,
            Card
        }
    }
}
