/*
 * Plays an ability's visual and audio effect on a pooled object, then returns the object to the
 * pool. TriggerStartEffectRoutine drives the sequence: an optional delay, PlayStartTrigger, a
 * wait, PlayEndTrigger, and finally a separate routine that despawns the object through
 * SimplePool. PlayStartTrigger plays the audio, the optional camera shake, the animator start
 * trigger and the particles. OnPool fills in the animator when none was assigned. OnDespawn clears
 * both animator triggers so that a reused instance does not start with a trigger still pending.
 */
namespace Pelsara.Mirage.Client.Tasks
{
    using Pelsara.Framework.Animations;
    using Pelsara.Framework.Audio;
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Framework.Routines;
    using Pelsara.Mirage.Camera;
    using Pelsara.Pooling;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Handles animation and visual ability effects
    /// </summary>
    public class PlayAbilityEffect : MonoBehaviour, IOnPool, IOnDespawn
    {
        /// <summary>
        /// Used only when StartShakeAnimationParameter runs.
        /// </summary>
        ServiceReference<CameraEffects> cameraEffects;

        [AnimatorParameter]
        [SerializeField]
        private string startTrigger;
        [SerializeField, AnimatorParameter]
        private string endTrigger;
        [SerializeField]
        protected ParticleSystem particle;
        [SerializeField]
        protected Animator animator;

        [SerializeField]
        private AudioContext onTriggerAudio;

        [SerializeField]
        private AudioGroup onTriggerAudioGroup;

        [SerializeField]
        private float shakeAmount;

        [SerializeField]
        private float shakeDuration;

        [SerializeField]
        private bool shakeOnSpawn;

        /// <summary>
        /// Extra pause after the end trigger before the object goes back to the pool.
        /// </summary>
        [SerializeField]
        private float waitForDespawnTime = 0.1f;

        /// <summary>
        /// With the default arguments, the object despawns about 0.9 seconds after the call: a 0.3
        /// s delay, 0.5 s between the start and end triggers, then waitForDespawnTime of 0.1 s. A
        /// delay of zero or less plays the start trigger without waiting.
        /// </summary>
        public IEnumerator TriggerStartEffectRoutine(float delay = 0.3f, float duration = 0.5f)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            PlayStartTrigger();

            yield return new WaitForSeconds(duration);

            PlayEndTrigger();

            // The despawn wait runs as its own routine, so this coroutine ends right after the end
            // trigger.
            Routine.Start(WaitForDespawn());
        }

        /// <summary>
        /// Each part is optional. A missing audio source, animator or particle system is skipped,
        /// and the camera shake happens only when shakeOnSpawn is set.
        /// </summary>
        protected void PlayStartTrigger()
        {
            if (onTriggerAudio != null)
            {
                onTriggerAudio.Play();
            }

            if (onTriggerAudioGroup != null)
            {
                onTriggerAudioGroup.PlayRandom();
            }

            if (shakeOnSpawn)
            {
                StartShakeAnimationParameter();
            }

            if (animator != null)
            {
                animator.SetTrigger(startTrigger);
            }

            if (particle != null)
            {
                particle.Play();
            }
        }

        protected void PlayEndTrigger()
        {
            // An empty end trigger means the effect has no closing animation.
            if (endTrigger == string.Empty)
            {
                return;
            }

            if (animator != null)
            {
                animator.SetTrigger(endTrigger);
            }
        }

        /// <summary>
        /// Falls back to an Animator on the same GameObject when the serialized field is empty.
        /// </summary>
        public void OnPool()
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
        }

        public void OnDespawn()
        {
            if (animator == null)
            {
                return;
            }

            // Triggers are reset only on an animator that is initialized.
            if (!animator.isInitialized)
            {
                return;
            }

            if (startTrigger != string.Empty)
            {
                animator.ResetTrigger(startTrigger);
            }

            if (endTrigger != string.Empty)
            {
                animator.ResetTrigger(endTrigger);
            }
        }

        protected IEnumerator WaitForDespawn()
        {
            yield return new WaitForSeconds(waitForDespawnTime);
            SimplePool.Despawn(gameObject);
        }

        public void StartShakeAnimationParameter()
        {
            // The shake strength is the same on all three axes; for example, a shakeAmount of 0.5
            // gives (0.5, 0.5, 0.5).
            cameraEffects.Reference.Shake(shakeDuration, Vector3.one * shakeAmount, 15, 40f);
        }
    }

}
