/*
 * Drives one trophy slot's Animator through four trigger names chosen in the inspector. SetTrophy
 * passes its trigger to animator.OnInitialisation, choosing gainedTrigger for a filled slot and
 * resetTrigger otherwise. GainTrophy and LoseTrophy set gainTrigger or loseTrigger on the animator
 * directly.
 */
using Pelsara.Framework.Animations;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Ranking
{
    public class TrophyIndicator : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;

        [SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        private string resetTrigger;

        [SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        private string gainedTrigger;

        [SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        private string gainTrigger;

        [SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        private string loseTrigger;

        public void SetTrophy(bool gained)
        {
            animator.OnInitialisation(() =>
            {
                if (gained)
                {
                    animator.SetTrigger(gainedTrigger);
                }
                else
                {
                    animator.SetTrigger(resetTrigger);
                }
            });
        }

        /// <summary>
        /// Sets the trigger at once, without the OnInitialisation wrapper that SetTrophy uses.
        /// </summary>
        public void GainTrophy()
        {
            animator.SetTrigger(gainTrigger);
        }

        public void LoseTrophy()
        {
            animator.SetTrigger(loseTrigger);
        }
    }
}
