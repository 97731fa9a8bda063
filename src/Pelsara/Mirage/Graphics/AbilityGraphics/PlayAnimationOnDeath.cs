/*
 * Plays an animator trigger a short time after the parent hero's strength drops to zero. On spawn,
 * it waits until the end of the frame, takes HeroVisuals from the parent and listens for strength
 * changes. The trigger fires after spawnAnimationDelay unless layer 0 is already in abilityState.
 * OnPool caches the Animator and OnDespawn removes the listener.
 */
namespace Pelsara.Mirage.Graphics.AbilityGraphics
{
    using Pelsara.Framework.Animations;
    using Pelsara.Framework.Routines;
    using Pelsara.Pooling;
    using UnityEngine;

    /// <summary>
    /// Plays a animation when the player's SPAWN killed themselves.
    /// </summary>
    public class PlayAnimationOnDeath : MonoBehaviour, IOnSpawn, IOnPool, IOnDespawn
    {
        private Animator animator;
        private HeroVisuals heroVisuals;

        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        [SerializeField]
        private string spawnAnimationTrigger = "Ability";

        [SerializeField, AnimatorState]
        private string abilityState = "Ability";

        [SerializeField]
        private float spawnAnimationDelay = 0.5f;

        public void OnPool()
        {
            animator = GetComponent<Animator>();
        }

        public void OnSpawn()
        {
            Routine.Start(WaitForFrame());
        }

        private System.Collections.IEnumerator WaitForFrame()
        {
            // The parent is read only after the frame ends, so the object must be parented by
            // then.
            yield return new WaitForEndOfFrame();
            heroVisuals = transform.parent.GetComponent<HeroVisuals>();
            heroVisuals.OnStrenghtChanged += OnStrengthChanged;
        }
        
        private void OnStrengthChanged()
        {
            // Each change that leaves the strength at zero schedules its own delayed trigger.
            if (heroVisuals.Item.Strength == 0)
            {
                Routine.WaitForSeconds(spawnAnimationDelay, PlayAnimation);
            }
        }

        private void PlayAnimation()
        {
            // Skipping when the animator is already in the ability state keeps the animation from
            // restarting.
            if(!animator.GetCurrentAnimatorStateInfo(0).IsName(abilityState))
            {
                animator.SetTrigger(spawnAnimationTrigger);
            }
        }

        public void OnDespawn()
        {
            // Unsubscribing keeps a pooled instance from reacting to the previous hero.
            heroVisuals.OnStrenghtChanged -= OnStrengthChanged;
        }
    }
}
