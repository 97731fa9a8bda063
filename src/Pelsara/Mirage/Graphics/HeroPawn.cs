/*
 * Drives one pooled hero model: it plays the hero's sounds, pooled effects and Animator triggers,
 * and tweens the model's movement and facing. OnPool caches the Animator that every animation
 * method uses, so it has to run before Spawn, a move, Attack or KillPawn. Moves and look-at turns
 * share the movementTween field, and starting one kills the previous tween if it is still playing.
 * Spawn, Attack and the ability animation return Routines that end when the named Animator state
 * finishes, while KillPawn waits a fixed time and then despawns. SetPlayer sets the material and
 * the forward direction that LookForward later uses.
 */
using DG.Tweening;
using Pelsara.Framework.Animations;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Camera;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Graphics
{
    public class HeroPawn : MonoBehaviour, IOnPool, IOnDespawn
    {
        /// <summary>
        /// Null until OnPool runs, and every animation method reads it.
        /// </summary>
        private Animator animator;
        /// <summary>
        /// Looked up only when the delayed camera shake in Attack fires.
        /// </summary>
        private ServiceReference<CameraEffects> cameraEffects = new ServiceReference<CameraEffects>();

        [SerializeField]
        private Renderer[] rendererList;

        [SerializeField]
        private Material localPlayerMaterial;

        [SerializeField]
        private Material remotePlayerMaterial;

        [SerializeField]
        private AudioGroup spawnAudio = null;

        [SerializeField]
        private AudioGroup moveAudio = null;

        [SerializeField]
        private AudioGroup attackAudio = null;

        [SerializeField]
        private AudioGroup deathAudio = null;

        /// <summary>
        /// Trigger fields name Animator parameters, and the wait-state fields name the states
        /// passed to WaitForStateFinish.
        /// </summary>
        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        [SerializeField]
        private string spawnAnimationTrigger = "Spawn";

        [AnimatorState]
        [SerializeField]
        private string spawnWaitState = "Spawn";

        [SerializeField]
        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        private string resetAnimationTrigger = "Reset";

        [SerializeField]
        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        private string moveAnimationTrigger = "Move";

        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        [SerializeField]
        private string idleAnimationTrigger = "Idle";

        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        [SerializeField]
        private string abilityAnimationTrigger = "Ability";

        [SerializeField]
        [AnimatorState]
        private string abilityWaitState = "Ability";

        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        [SerializeField]
        private string abilityLoopStartAnimationTrigger = "AbilityLoopStart";

        [SerializeField]
        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        private string abilityLoopEndAnimationTrigger = "AbilityLoopEnd";

        /// <summary>
        /// Time to turn toward the target before a move starts; the turn is skipped when the pawn
        /// is already at the target.
        /// </summary>
        [SerializeField]
        private float rotateInSeconds = 0.1f;

        /// <summary>
        /// Units per second, so a move takes distance / moveSpeed seconds. For example, 1.2 units
        /// at 0.6 takes 2 seconds.
        /// </summary>
        [SerializeField]
        private float moveSpeed = 0.6f;

        [SerializeField]
        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        [Header("Attack")]
        private string attackAnimationTrigger = "Attack";

        [AnimatorState]
        [SerializeField]
        private string attackWaitState = "Attack";

        /// <summary>
        /// Seconds after the attack trigger at which the camera shake starts.
        /// </summary>
        [SerializeField]
        private float impactTime = 0.366666f;

        /// <summary>
        /// Multiplies Vector3.one, so 0.4 gives a shake strength of (0.4, 0.4, 0.4).
        /// </summary>
        [SerializeField]
        private float shakeAmount = 0.4f;

        [SerializeField]
        private float shakeDuration = 0.8f;


        [SerializeField]
        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        private string deathAnimationTrigger = "Death";

        /// <summary>
        /// A fixed wait before Despawn that is not tied to any Animator state.
        /// </summary>
        [SerializeField]
        private float deathAnimationDuration = 1f;

        /// <summary>
        /// Holds the one current move or look tween, so the next one can kill it and OnDespawn can
        /// clear it.
        /// </summary>
        private Tween movementTween;
        /// <summary>
        /// Zero until SetPlayer runs, so LookForward called before that has no direction.
        /// </summary>
        private Vector3 forwardDirection;
        /// <summary>
        /// Fetched on the first ability loop call that is given particle ids.
        /// </summary>
        private AnimationTriggers animationTriggers;

        /// <summary>
        /// Applies to moves started after the change; HeroVisuals also passes this value to the
        /// strength indicator when the position updates.
        /// </summary>
        public float MoveSpeed { get => moveSpeed; set => moveSpeed = value; }
        public float ImpactTime => impactTime;

        #region Creation

        public void OnPool()
        {
            animator = GetComponent<Animator>();

        }

        #endregion

        #region Spawn

        public Routine Spawn()
        {
            if (spawnAudio != null)
                spawnAudio.PlayRandom();

            SpawnEffect(VisualEffectsPoolType.GenericHeroSpawn);

            animator.OnInitialisation(() =>
            {
                animator.SetTrigger(spawnAnimationTrigger);
            });

            // The returned Routine ends when spawnWaitState finishes, so callers can chain on it.
            return animator.WaitForStateFinish(spawnWaitState);
        }

        #endregion

        #region Move

        public void MovePawnInstant(Vector3 targetPosition)
        {
            transform.position = targetPosition;
        }

        public Routine MovePawn(Vector3 targetPosition, Ease ease= Ease.Linear)
        {
            // Wrapping the enumerator in a Routine lets callers hook OnFinishedEvent, as
            // HeroVisuals.MoveUnit does.
            return Routine.Start(MovePawnEnumerator(targetPosition, ease));
        }

        private System.Collections.IEnumerator MovePawnEnumerator(Vector3 targetPosition,Ease ease = Ease.Linear)
        {
            // Stops a playing move or look tween so that two tweens do not drive the transform at
            // once.
            KillMovement();

            if (moveAudio != null)
                moveAudio.PlayRandom();

            // The move trigger is skipped while the ability state plays so the ability animation
            // is not cut off.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName(abilityWaitState))
                animator.SetTrigger(moveAnimationTrigger);

            // The distance is measured before the tween moves the transform, and it sets the move
            // duration.
            float distance = Vector3.Distance(transform.position, targetPosition);

            Sequence movementSequence = DOTween.Sequence();
            movementTween = movementSequence;

            // The turn is skipped at zero distance, where there is no direction to look in.
            if (targetPosition != transform.position)
            {
                movementSequence.Append(transform.DOLookAt(targetPosition, rotateInSeconds));
            }

            // The move is appended after the turn, so the whole sequence takes rotateInSeconds +
            // distance / moveSpeed seconds.
            movementSequence.Append(transform.DOMove(targetPosition, distance / moveSpeed, false).SetEase(ease));

            movementSequence.OnComplete(delegate
            {
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName(abilityWaitState))
                    animator.SetTrigger(idleAnimationTrigger);
            });

            movementSequence.Play();

            // Wait for this tween to finish, this is good for sequences and group movement.
            yield return movementSequence.WaitForCompletion();

            if (moveAudio != null)
                moveAudio.Stop();
        }

        #endregion

        #region Look At

        /// <summary>
        /// direction is an offset from the current position, while LookAtTarget takes a world
        /// point.
        /// </summary>
        public void LookAt(Vector3 direction, float duration)
        {
            KillMovement();

            movementTween = transform.DOLookAt(transform.position + direction, duration);
        }

        public void LookAtTarget(Vector3 target, float duration)
        {
            KillMovement();

            movementTween = transform.DOLookAt(target, duration);
        }


        /// <summary>
        /// Faces +Z for the local player and -Z otherwise, as set by SetPlayer.
        /// </summary>
        public void LookForward(float duration=0.5f)
        {
            LookAt(forwardDirection, duration);
        }

        private void KillMovement()
        {
            // Only a playing tween is killed; a finished or paused tween is left as it is.
            if (movementTween != null && movementTween.IsPlaying())
            {
                movementTween.Kill();
            }
        }

        #endregion

        #region Attack

        public Routine Attack()
        {
            if (attackAudio != null)
                attackAudio.PlayRandom();

            SpawnEffect(VisualEffectsPoolType.GenericHeroAttack);

            animator.SetTrigger(attackAnimationTrigger);

            // The shake is scheduled on its own and does not affect the returned Routine, which
            // follows the animation state.
            Routine.WaitForSeconds(impactTime, () => cameraEffects.Reference.Shake(shakeDuration, Vector3.one * shakeAmount, 15, 40, false, true));

            // Wait for the attack animation to finish until this routine completes.
            return animator.WaitForStateFinish(attackWaitState);
        }

        #endregion

        #region Death

        public Routine KillPawn()
        {
            if (deathAudio != null)
                deathAudio.PlayRandom();

            SpawnEffect(VisualEffectsPoolType.GenericHeroDeath);

            animator.SetTrigger(deathAnimationTrigger);

            // HeroVisuals.DestroyHero waits for this Routine to end before it releases the hero
            // visual.
            return Routine.WaitForSeconds(deathAnimationDuration, () => Despawn());
        }

        public void Despawn()
        {
            // The reset trigger is set before the object goes back to the pool.
            animator.SetTrigger(resetAnimationTrigger);

            SimplePool.Despawn(gameObject);
        }

        public void SetPlayer(PlayerType playerType)
        {
            var targetMaterial = localPlayerMaterial;

            switch (playerType)
            {
                case PlayerType.RemotePlayer:
                    targetMaterial = remotePlayerMaterial;
                    break;
                case PlayerType.LocalPlayer:
                default:
                    targetMaterial = localPlayerMaterial;
                    break;
            }

            // Only LocalPlayer gets +Z; RemotePlayer and any other value get -Z, while any value
            // other than RemotePlayer takes the local material.
            forwardDirection = new Vector3(0.0f, 0.0f, playerType == PlayerType.LocalPlayer ? 1f : -1f);

            for (int i = 0; i < rendererList.Length; i++)
            {
                rendererList[i].material = targetMaterial;
            }
        }

        #endregion

        #region Despawn

        public void OnDespawn()
        {
            // Clearing the field means a reused pawn starts with no tween to kill.
            movementTween.Kill();
            movementTween = null;
        }

        #endregion

        #region Ability Triggers

        public Routine TriggerAbilityAnimation()
        {
            animator.SetTrigger(abilityAnimationTrigger);

            return animator.WaitForStateFinish(abilityWaitState);
        }

        protected void SpawnEffect(VisualEffectsPoolType effect)
        {
            // The effect is placed at the pawn's current position with no rotation, and its prefab
            // needs a PlayAbilityEffect component.
            var effectInstance = SimplePool.SpawnType(effect, transform.position, Quaternion.identity, 0);
            Routine.Start(effectInstance.GetComponent<PlayAbilityEffect>().TriggerStartEffectRoutine());
        }

        /// <summary>
        /// With no ids only the trigger is set; otherwise each id is passed to PlayParticle in
        /// order.
        /// </summary>
        public void StartAbilityLoop(params int[] id)
        {
            animator.SetTrigger(abilityLoopStartAnimationTrigger);

            if (id.Length > 0)
            {
                if (animationTriggers == null)
                    animationTriggers = GetComponent<AnimationTriggers>();

                foreach (var item in id)
                {
                    animationTriggers.PlayParticle(item);
                }
            }
        }

        /// <summary>
        /// Mirrors StartAbilityLoop, setting the end trigger and stopping each given particle id in
        /// order.
        /// </summary>
        public void EndAbilityLoop(params int[] id)
        {
            animator.SetTrigger(abilityLoopEndAnimationTrigger);

            if (id.Length > 0)
            {
                if (animationTriggers == null)
                    animationTriggers = GetComponent<AnimationTriggers>();

                foreach (var item in id)
                {
                    animationTriggers.StopParticle(item);
                }
            }
        }

        #endregion
    }
}
