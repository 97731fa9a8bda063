/*
 * Keeps one pooled visual effect attached to a unit or hero while a related effect applies, and
 * drives it through its spawn, trigger and reset animator states. Initialization spawns the effect
 * and subscribes to the visuals' position, controller and ability-trigger events, and those events
 * move, re-orient and play it. After each trigger, a looping effect replays its spawn state unless
 * a reset is pending; otherwise ResetEffect plays the end state, unsubscribes and despawns.
 * isEffectActive holds off a reset while a trigger runs, and isReset stops a second reset from
 * starting before the first has finished.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Mirage.Audio;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Animations;

namespace Pelsara.Mirage.Client.Tasks
{
    /// <summary>
    /// T must be both a GameResult and an ITileObjectResult; in this class it is used only by
    /// IsResultMatch.
    /// </summary>
    public abstract class GenericOnResultEffectListener<T> : TileObjectResultTask where T : GameResult, ITileObjectResult
    {
        /// <summary>
        /// These are animator trigger names. END_EFFECT_TRIGGER is also the state name that
        /// ResetEffect waits on before cleaning up.
        /// </summary>
        private const string SPAWN_EFFECT_TRIGGER = "Spawn";
        private const string START_EFFECT_TRIGGER = "Trigger";
        private const string END_EFFECT_TRIGGER = "Reset";

        private ServiceReference<IGameService> gameService = new ServiceReference<IGameService>();

        /// <summary>
        /// This is the pooled instance spawned by StartEffect. It is null before that and again
        /// once ResetEffect's despawn callback has run.
        /// </summary>
        private PoolMember effect;
        private Animator effectAnimator;
        private Tween currentTween;
        /// <summary>
        /// This flag is true from an ability trigger until visualDuration after the Trigger state
        /// plays, and ResetEffect returns early while it is set.
        /// </summary>
        private bool isEffectActive;
        /// <summary>
        /// This flag is true from the start of a reset until the end state finishes and cleanup
        /// runs, so repeated ResetEffect calls in that span do nothing.
        /// </summary>
        private bool isReset;
        /// <summary>
        /// OnReset sets this flag so that a looping effect resets instead of replaying when its
        /// trigger ends. StartEffect clears it.
        /// </summary>
        private bool isResetPending;

        /// <summary>
        /// Either of these may be null. When both are present, the effect subscribes to both, and
        /// the hero's controller decides the spawn angle.
        /// </summary>
        protected UnitVisuals unitVisuals;
        protected HeroVisuals heroVisuals;

        #region Editor variables
        /// <summary>
        /// These are times in seconds. startDelay runs from the trigger event to the Trigger state.
        /// After that, onFinished fires at resultDuration, and the loop-or-reset decision comes at
        /// visualDuration; the two timers are independent.
        /// </summary>
        [SerializeField] private float startDelay = 0.5f;
        [SerializeField] private float visualDuration = 0.5f;
        [SerializeField] private float resultDuration = 0.5f;
        [SerializeField] private AudioContext onSpawnAudio;
        [SerializeField] private AudioContext onTriggerAudio;
        #endregion

        #region Properties
        /// <summary>
        /// When this is true, the effect returns to its spawn state after each trigger instead of
        /// being removed.
        /// </summary>
        protected abstract bool IsLooping { get; }
        protected abstract VisualEffectsPoolType EffectType { get; }
        #endregion




        /// <summary>
        /// When this returns false, both initialization and reset do nothing for this object.
        /// </summary>
        protected abstract bool HasRelatedEffect();

        private bool HasVisuals()
        {
            return unitVisuals != null || heroVisuals != null;
        }

        #region Overrides
        /// <summary>
        /// This looks up the visuals components on the same GameObject, then spawns the effect only
        /// if one of them exists and the subclass reports a related effect.
        /// </summary>
        protected override void OnInitialize()
        {
            unitVisuals = GetComponent<UnitVisuals>();
            heroVisuals = GetComponent<HeroVisuals>();

            base.OnInitialize();

            if (!HasVisuals() || !HasRelatedEffect())
                return;

            StartEffect();
        }

        public override void OnReset()
        {
            if (!HasVisuals() || !HasRelatedEffect())
                return;

            // The pending flag is set before ResetEffect is called. If a trigger is still running,
            // ResetEffect returns early, and the trigger's end callback then resets instead of
            // looping.
            isResetPending = true;
            ResetEffect();
        }
        #endregion

        private void StartEffect()
        {
            isResetPending = false;
            // The effect faces 0° for the local player's object and is turned 180° around Y
            // otherwise. The hero check runs last, so it wins when both visuals exist.
            float angle = 0;
            if(unitVisuals != null)
                angle = unitVisuals.Item.Controller == gameService.Reference.LocalPlayer ? 0f : 180f;
            if (heroVisuals != null)
                angle = heroVisuals.Item.Controller == gameService.Reference.LocalPlayer ? 0f : 180f;

            // The effect is spawned at the origin. The position handlers treat exactly
            // Vector3.zero as not yet placed, so they snap to the first position instead of
            // tweening to it.
            effect = SimplePool.SpawnType(EffectType, Vector3.zero, Quaternion.Euler(0f, angle, 0f), 0);
            effectAnimator = effect.GetComponent<Animator>();
            effectAnimator.SetTrigger(SPAWN_EFFECT_TRIGGER);

            onSpawnAudio.Play();

            if (unitVisuals != null)
            {
                // These subscriptions are removed only in ResetEffect's completion callback.
                unitVisuals.OnWorldPositionChanged += OnUnitPositionChanged;
                unitVisuals.OnControllerChanged += OnControllerChanged;
                unitVisuals.OnAbilityTriggerActivated += TriggerEffect;
            }

            if (heroVisuals != null)
            {
                heroVisuals.OnWorldPositionChanged += OnHeroPositionChanged;
                heroVisuals.OnControllerChanged += OnControllerChanged;
                heroVisuals.OnAbilityTriggerActivated += TriggerEffect;
            }
        }

        /// <summary>
        /// This replays the spawn state on the same instance, without respawning or subscribing
        /// again.
        /// </summary>
        private void LoopEffect()
        {
            effectAnimator.SetTrigger(SPAWN_EFFECT_TRIGGER);
        }

        #region Listeners
        private void OnHeroPositionChanged(HeroVisuals visuals)
        {
            // The first position update snaps the effect into place. Later updates tween it at the
            // hero pawn's move speed.
            if (effect.transform.position == Vector3.zero)
                effect.transform.position = visuals.WorldPosition;
            else
                TweenPosition(visuals.WorldPosition, visuals.SpawnedPawn.MoveSpeed);
        }

        /// <summary>
        /// Units use a fixed speed of 1.33, so a 2-unit move takes about 1.5 seconds.
        /// </summary>
        private void OnUnitPositionChanged(UnitVisuals visuals)
        {
            if (effect.transform.position == Vector3.zero)
                effect.transform.position = visuals.WorldPosition;
            else
                TweenPosition(visuals.WorldPosition, 1.33f);
        }

        /// <summary>
        /// This plays the end state, waits 0.3 seconds, copies the current rotation from the
        /// visuals, and then plays the spawn state again.
        /// </summary>
        private void OnControllerChanged()
        {
            effectAnimator.SetTrigger(END_EFFECT_TRIGGER);
            Timer.StartTimer(0.3f, () =>
            {
                if (unitVisuals != null)
                {
                    effect.gameObject.transform.rotation = unitVisuals.Rotation;
                }

                if (heroVisuals != null)
                {
                    effect.gameObject.transform.rotation = heroVisuals.Rotation;
                }

                effectAnimator.SetTrigger(SPAWN_EFFECT_TRIGGER);
            });
        }
        #endregion

        /// <summary>
        /// Any running tween is killed first, so only one tween drives the position. Duration is
        /// distance over speed; for example, 3 units at speed 1.5 gives 2 seconds. A 0–1 fraction
        /// is eased with InOutSine and lerps between the captured start position and the target.
        /// </summary>
        private void TweenPosition(Vector3 targetPosition, float moveSpeed)
        {
            if (currentTween != null)
                currentTween.Kill();

            Vector3 startPosition = effect.gameObject.transform.position;

            float distance = Vector3.Distance(startPosition, targetPosition);
            float moveDuration = distance / moveSpeed;

            currentTween = DOTween.To((fraction) =>
            {
                this.effect.gameObject.transform.position = Vector3.Lerp(startPosition, targetPosition, fraction);
            }, 0, 1, moveDuration).SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// This delegates to the base IsResultForMe check.
        /// </summary>
        private bool IsResultMatch(T other)
        {
            return IsResultForMe(other);
        }

        /// <summary>
        /// This runs when the visuals raise their ability trigger. With the default values,
        /// onFinished and the loop-or-reset decision both come 1 second after the event (0.5 +
        /// 0.5).
        /// </summary>
        private void TriggerEffect(System.Action onFinished)
        {
            isEffectActive = true;
            Routine.WaitForSeconds(startDelay, () =>
            {
                // The effect may have been reset and cleared during the delay. In that case
                // onFinished is still called, and no animation plays.
                if (effectAnimator == null)
                {
                    if(onFinished != null)
                        onFinished();

                    return;
                }

                effectAnimator.SetTrigger(START_EFFECT_TRIGGER);
                onTriggerAudio.Play();

                Routine.WaitForSeconds(resultDuration, () =>
                {
                    if (onFinished != null)
                        onFinished();
                });

                Routine.WaitForSeconds(visualDuration, () =>
                {
                    // The flag must be cleared before ResetEffect is called, because ResetEffect
                    // returns early while it is set.
                    isEffectActive = false;
                    if (IsLooping && !isResetPending)
                    {
                        LoopEffect();
                    }
                    else
                    {
                        ResetEffect();
                    }
                });
            });
        }

        private void ResetEffect()
        {
            // This returns when no effect exists, a trigger is still running, or a reset is
            // already in progress.
            if (effect == null || isEffectActive || isReset)
                return;

            isReset = true;

            effectAnimator.SetTrigger(END_EFFECT_TRIGGER);
            // Cleanup waits until the animator finishes the reset state, so the instance keeps its
            // subscriptions until then.
            effectAnimator.WaitForStateFinish(END_EFFECT_TRIGGER, () =>
            {
                if (unitVisuals != null)
                {
                    unitVisuals.OnWorldPositionChanged -= OnUnitPositionChanged;
                    unitVisuals.OnControllerChanged -= OnControllerChanged;
                    unitVisuals.OnAbilityTriggerActivated -= TriggerEffect;
                }

                if (heroVisuals != null)
                {
                    heroVisuals.OnWorldPositionChanged -= OnHeroPositionChanged;
                    heroVisuals.OnControllerChanged -= OnControllerChanged;
                    heroVisuals.OnAbilityTriggerActivated -= TriggerEffect;
                }

                SimplePool.Despawn(effect);

                if (currentTween != null)
                    currentTween.Kill();

                // Clearing these fields lets a later StartEffect spawn a fresh instance, and makes
                // a pending trigger callback skip playback. isReset is cleared last so that
                // another reset can start.
                effect = null;
                effectAnimator = null;
                currentTween = null;
                isReset = false;
            });
        }
    }
}
