/*
 * Drives a pooled pawn's visuals: a spawn animation with an effect, tweened walks, attack lunges,
 * death with a delayed return to the pool, and player-coloured materials. OnPool caches the
 * Animator that every animation call uses, so it must run before them. MovePawn and MoveAttack
 * share movementSequence. When an earlier sequence is still playing, the new move first waits for
 * it to complete, so moves run in order instead of fighting over the transform. OnDespawn clears
 * the shared sequence. Spawn, attack and death each start a pooled effect through SpawnEffect.
 */
using System;
using System.Collections;
using DG.Tweening;
using Pelsara.Framework.Animations;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;
using Animator = UnityEngine.Animator;

namespace Pelsara.Mirage.Graphics
{
    public class Pawn : MonoBehaviour, IOnPool, IOnDespawn
    {
        //For tweening so it is not slower than the move speed
        private const float rotateInSeconds = 0.05f;
        /// <summary>
        /// Units per second for walks. For example, a 2.66-unit walk takes 2 s.
        /// </summary>
        public const float moveSpeed = 1.33f;
        /// <summary>
        /// MoveAttack multiplies distance by this value, so it works as seconds per unit. A 2-unit
        /// lunge takes 1.4 s.
        /// </summary>
        private const float attackMoveSpeed = 0.7f;
        /// <summary>
        /// Stays null until OnPool runs.
        /// </summary>
        private Animator animator;
        [SerializeField]
        private Renderer[] rendererList;
        /// <summary>
        /// Assigned to every renderer by SetPlayerColor.
        /// </summary>
        [SerializeField]
        private Material localPlayerMaterial;
        [SerializeField]
        private Material remotePlayerMaterial;
        [SerializeField]
        private AudioGroup spawnAudio;
        [SerializeField]
        private AudioContext movementAudio;
        [SerializeField]
        private AudioGroup deathAudio;
        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        private string spawnAnimationTrigger = "Spawn";
        [AnimatorState]
        [SerializeField]
        private string spawnAnimationWaitState = "Spawn";
        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        [SerializeField]
        private string moveAnimationTrigger = "Move";
        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        [SerializeField]
        private string idleAnimationTrigger = "Idle";
        [Header("Attack")]
        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        [SerializeField]
        private string chargeAnimationTrigger;
        [SerializeField]
        
        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        private string attackAnimationTrigger;
        [AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        [SerializeField]
        private string deathAnimationTrigger = "Death";
        /// <summary>
        /// Length of the routine KillPawn returns. With the defaults, callers resume after 0.5 s
        /// while the despawn happens at 1 s.
        /// </summary>
        [SerializeField]
        private float deathFinishTime = .5f;
        [SerializeField]
        private float deathAnimationDuration = 1f;
        /// <summary>
        /// The attack trigger fires this long before the lunge ends, or at its start when the lunge
        /// is shorter.
        /// </summary>
        [SerializeField]
        private float attackAnimationDuration = .2f;
        private Sequence movementSequence;
        public void OnPool()
        {
            animator = GetComponent<Animator>();
        }

        public void SetRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }

        public void SpawnPawn(Vector3 position, Action onFinished)
        {
            transform.position = position;
            SpawnEffect(VisualEffectsPoolType.GenericPawnSpawn);
            animator.SetTrigger(spawnAnimationTrigger);
            // onFinished is handed to the animator's wait on spawnAnimationWaitState, so callers
            // resume once that state finishes.
            animator.WaitForStateFinish(spawnAnimationWaitState, onFinished);
        }

        public IEnumerator MovePawn(Vector3 targetPosition, bool playRunAnimation)
        {
            if ((movementSequence != null) && !movementSequence.IsPlaying())
            {
                movementSequence = null;
                movementSequence.Kill(true);
            }

            // A sequence that is still running is waited on before a new one is built, so
            // back-to-back moves play one after another.
            if (movementSequence == null)
            {
                movementSequence = DOTween.Sequence();
            }
            else
            {
                yield return movementSequence.WaitForCompletion();
                movementSequence = DOTween.Sequence();
            }

            if (playRunAnimation)
            {
                animator.SetTrigger(moveAnimationTrigger);
            }
            // The facing before the walk is restored at the end, so the pawn turns toward the
            // target, walks, and turns back.
            Vector3 storedRotation = transform.eulerAngles;
            float distance = Vector3.Distance(transform.position, targetPosition);
            // The look-at step is skipped when the pawn is already at the target, because there is
            // no direction to face.
            if (targetPosition != transform.position)
            {
                movementSequence.Append(transform.DOLookAt(targetPosition, rotateInSeconds));
            }
            // Duration scales with distance at a linear pace. For example, 4 units take 4 / 1.33 ≈
            // 3 s.
            movementSequence.Append(transform.DOMove(targetPosition, distance / moveSpeed).SetEase(Ease.Linear));
            movementSequence.Append(transform.DORotate(storedRotation, rotateInSeconds));
            // On completion the movement sound stops, and the idle trigger is set only if this
            // walk set the move trigger.
            movementSequence.OnComplete((TweenCallback)(() =>
            {
                movementAudio.Stop();
                if (playRunAnimation)
                {
                    animator.SetTrigger(idleAnimationTrigger);
                }
            }));

            yield return movementSequence.WaitForCompletion();
        }

        public IEnumerator MoveAttack(Vector3 targetPosition, float distanceToTarget, Ease moveEase = Ease.OutQuad)
        {
            if ((movementSequence != null) && !movementSequence.IsPlaying())
            {
                movementSequence = null;
                movementSequence.Kill();
            }

            // The move trigger is set before any wait for an earlier sequence, so the run
            // animation starts right away.
            animator.SetTrigger(moveAnimationTrigger);

            if (movementSequence == null)
            {
                movementSequence = DOTween.Sequence();
            }
            else
            {
                yield return movementSequence.WaitForCompletion();
                movementSequence = DOTween.Sequence();
            }

            Vector3 movement = (targetPosition - transform.position);
            Vector3 direction = movement.normalized;
            // The lunge stops distanceToTarget short of the target. For example, with the target 3
            // units away and distanceToTarget 1, the pawn moves 2 units; it does not move when
            // already within range.
            float distance = Mathf.Max(0,movement.magnitude - distanceToTarget);
            float duration = attackMoveSpeed * distance ;
            // For example, with a 2-unit lunge the duration is 1.4 s and the attack fires at 1.2
            // s; for short lunges this is clamped to the start.
            float attackAnimationStartTime = Mathf.Max(0,duration - attackAnimationDuration);
            
            // The end point is recomputed along the same direction, so the pawn stops short rather
            // than overlapping the target.
            targetPosition = transform.position + direction * distance;
            movementSequence.Append(transform.DOLookAt(targetPosition, rotateInSeconds));
            // Join runs the move alongside the look-at rotation instead of after it.
            movementSequence.Join(transform.DOMove(targetPosition, duration).SetEase(moveEase));
            movementSequence.InsertCallback(attackAnimationStartTime, () =>
            {
                SpawnEffect(VisualEffectsPoolType.GenericPawnAttack);
                animator.SetTrigger(attackAnimationTrigger);
            });
            // The return to idle is appended, so it happens only after the lunge and the look-at
            // have both finished.
            movementSequence.AppendCallback(() => { animator.SetTrigger(idleAnimationTrigger); });
            
            movementSequence.Play();
            
            yield return movementSequence.WaitForCompletion();
        }
        
        /// <summary>
        /// The despawn is scheduled on its own timer, and the returned routine only spans
        /// deathFinishTime. A caller can therefore move on before the death animation ends.
        /// </summary>
        public Routine KillPawn()
        {
            SpawnEffect(VisualEffectsPoolType.GenericPawnDeath);
            animator.SetTrigger(deathAnimationTrigger);
            deathAudio.PlayRandom();
            Routine.WaitForSeconds(deathAnimationDuration, Despawn);
            return Routine.WaitForSeconds(deathFinishTime);
        }

        public void Despawn()
        {
            // Returns the pawn to the pool, where OnDespawn clears its sequence.
            SimplePool.Despawn(gameObject);
        }
        
        public void SetPlayerColor(PlayerType playerType)
        {
            // Starts from the local material, so any type other than RemotePlayer gets the local
            // colour.
            Material material = localPlayerMaterial;
            switch (playerType)
            {
                case PlayerType.RemotePlayer:
                    material = remotePlayerMaterial;
                    break;
                case PlayerType.LocalPlayer:
                    material = localPlayerMaterial;
                    break;
                default:
                    break;
            }

            for (int i = 0; i < rendererList.Length; i++)
            {
                // Assigning Renderer.material gives each renderer its own material instance rather
                // than changing the shared asset.
                rendererList[i].material = material;
            }
        }

        public void OnDespawn()
        {
            // Dropping the sequence stops a reused pawn from waiting on a sequence left over from
            // before it was pooled.
            movementSequence = null;
        }

        protected void SpawnEffect(VisualEffectsPoolType effect)
        {
            // The effect is taken from the pool at the pawn's position with no rotation.
            PoolMember effectMember = SimplePool.SpawnType(effect, transform.position, Quaternion.identity);
            if (effectMember == null)
            {
                Debug.LogError(effect + " is NULL");
            }

            PlayAbilityEffect effectScript = effectMember.GetComponent<PlayAbilityEffect>();
            if (effectScript == null)
            {
                Debug.LogError(effect + " has no PlayAbilityEffect");
            }

            // The effect's start routine is launched on its own and is not awaited by the caller.
            Routine.Start(effectScript.TriggerStartEffectRoutine(0f, 1f));
        }
    }
}
