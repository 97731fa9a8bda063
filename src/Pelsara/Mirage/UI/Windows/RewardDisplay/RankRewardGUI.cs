/*
 * Animates a change in trophy count. Setup turns the old and new counts into one step per trophy,
 * adding a rank step wherever a rank boundary is crossed. ShowEnumerator plays those steps with
 * fixed delays. SetRank redraws the trophy bar and rank text; it runs at setup and from
 * GainRankAnimationEvent and LoseRankAnimationEvent. currentTrophyCount is shared: Setup seeds it
 * with the old count, and each trophy step moves it by one, so those event methods redraw for the
 * count reached so far.
 */
using System.Collections;
using System.Collections.Generic;
using Pelsara.Framework.Animations;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Multiplayer.Ranking;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.UI.Widgets.Ranking;
using Promises;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
    public class RankRewardGUI : BaseRewardGUI
    {
        private enum RankAnimationStep
        {
            GainTrophy,
            LoseTrophy,
            GainRank,
            LoseRank
        }

        [SerializeField]
        private TrophyBar trophyBar = null;
        [SerializeField]
        private TextMeshProUGUI rankText = null;
        [SerializeField]
        private Animator rankingAnimator = null;
        /// <summary>
        /// Trigger names fired on rankingAnimator by GainRank and LoseRank.
        /// </summary>
        [SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        private string gainTrigger;
        [SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        private string loseTrigger;

        private ServiceReference<IRankingService> rankingService = new ServiceReference<IRankingService>();
        private ServiceReference<IWindowService> windowService = new ServiceReference<IWindowService>();
        private ServiceReference<MultiplayerService> multiplayerService = new ServiceReference<MultiplayerService>();

        /// <summary>
        /// Built by Setup and played in order by ShowEnumerator.
        /// </summary>
        private List<RankAnimationStep> rankSequence = null;
        private int currentTrophyCount = 0;

        public override void Setup(Reward currentReward)
        {
            // currentReward must be a RankReward; any other type makes trophyReward null and the
            // next line throws.
            var trophyReward = currentReward as RankReward;
            rankSequence = new List<RankAnimationStep>();

            var gaining = trophyReward.OldTrophyCount < trophyReward.NewTrophyCount;
            var direction = gaining ? 1 : -1;
            // Equal old and new counts give zero steps, leaving the sequence empty.
            var totalTrophyCount = Mathf.Abs(trophyReward.NewTrophyCount - trophyReward.OldTrophyCount);
            currentTrophyCount = trophyReward.OldTrophyCount;

            // Example going up from 98 to 101 with a rank change between 99 and 100 gives
            // GainTrophy, GainTrophy, GainRank, GainTrophy. When losing, LoseRank comes before the
            // LoseTrophy that crosses the boundary.
            for (var i = 0; i < totalTrophyCount; i++)
            {
                var nextTrophyCount = currentTrophyCount + i * direction;
                var nextStepTrophyCount = nextTrophyCount + direction;

                var currentRank = rankingService.Reference.GetRankForTrophyCount(nextTrophyCount);
                var nextStepRank = rankingService.Reference.GetRankForTrophyCount(nextStepTrophyCount);

                if (currentRank != nextStepRank && !gaining)
                {
                    rankSequence.Add(RankAnimationStep.LoseRank);
                }

                rankSequence.Add(gaining ? RankAnimationStep.GainTrophy : RankAnimationStep.LoseTrophy);

                if (currentRank != nextStepRank && gaining)
                {
                    rankSequence.Add(RankAnimationStep.GainRank);
                }
            }

            SetRank(currentTrophyCount, true);
        }

        /// <summary>
        /// The next rank is currentRank - 1 when gaining and currentRank + 1 when losing. The valid
        /// range checked below runs from 1 to LowestRank.
        /// </summary>
        private void SetRank(int trophyAmount, bool gaining)
        {
            var currentRank = rankingService.Reference.GetRankForTrophyCount(trophyAmount);
            var nextRank = gaining ? currentRank - 1 : currentRank + 1;
            var minTrophiesForRank = rankingService.Reference.GetMinTrophiesForRank(currentRank);
            var minTrophiesForNextRank = rankingService.Reference.GetMinTrophiesForRank(nextRank);
            int totalCount;

            // At or beyond LowestRank, the next rank is clamped to it and the bar total is fixed
            // at 2. Below 1, the bar total is 0 and rankSequence is cleared, so ShowEnumerator
            // then plays no steps.
            if (nextRank >= rankingService.Reference.LowestRank)
            {
                nextRank = rankingService.Reference.LowestRank;
                totalCount = 2;
            }
            else if (nextRank >= 1)
            {
                // Example: minimums of 100 for this rank and 150 for the next give a bar total of
                // 50.
                totalCount = Mathf.Abs(minTrophiesForNextRank - minTrophiesForRank);
            }
            else
            {
                totalCount = 0;
                rankSequence.Clear();
            }

            rankText.text = gaining ? currentRank.ToString() : nextRank.ToString();

            // When gaining, the bar fills with trophies above this rank's minimum; when losing,
            // with trophies above the next rank's minimum.
            var trophiesForRank = trophyAmount - (gaining ? minTrophiesForRank : minTrophiesForNextRank);
            trophyBar.SetTrophies(trophiesForRank, totalCount);
        }

        private void GainRank()
        {
            rankingAnimator.SetTrigger(gainTrigger);
        }

        private void GainRankAnimationEvent()
        {
            SetRank(currentTrophyCount, true);
        }


        private void LoseRank()
        {
            rankingAnimator.SetTrigger(loseTrigger);
        }

        private void LoseRankAnimationEvent()
        {
            SetRank(currentTrophyCount, false);
        }

        public override IEnumerator ShowEnumerator()
        {
            // rankSequence is null only if Setup has not run.
            if (rankSequence == null)
            {
                Debug.LogError("Something went wrong while displaying the Rank");
                yield break;
            }

            yield return new WaitForSeconds(1.1f);

            for (var i = 0; i < rankSequence.Count; i++)
            {
                // Trophy steps move the bar and the shared count. Rank steps only fire the
                // animator trigger and wait, with no direct SetRank call here.
                switch (rankSequence[i])
                {
                    case RankAnimationStep.GainTrophy:
                        trophyBar.GainTrophy();
                        currentTrophyCount++;
                        yield return new WaitForSeconds(0.5f);
                        break;
                    case RankAnimationStep.LoseTrophy:
                        trophyBar.LoseTrophy();
                        currentTrophyCount--;
                        yield return new WaitForSeconds(0.6f);
                        break;
                    case RankAnimationStep.GainRank:
                        GainRank();
                        yield return new WaitForSeconds(1.2f);
                        break;
                    case RankAnimationStep.LoseRank:
                        LoseRank();
                        yield return new WaitForSeconds(1.2f);
                        break;
                }
            }

            yield return Routine.WaitForSeconds(1.0f);

            yield return WaitForUserInput();
        }

        /// <summary>
        /// Nothing to undo; the display window deactivates this object when it moves on or closes.
        /// </summary>
        public override IEnumerator HideEnumerator()
        {
            yield break;
        }
    }
}
