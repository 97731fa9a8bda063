/*
 * Plays a one-shot damage effect in which the particles, the animator's Spawn trigger and the
 * audio start together. The returned promise resolves after one second, and the object despawns
 * itself after three. OnDespawn resets the rotation and the trigger.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Routines;
using Pelsara.Pooling;
using UnityEngine;
using Image = UnityEngine.UI.Image;
using Promises;

public class PlayDirectDamageEffect : MonoBehaviour, IOnDespawn
{
    const string startTrigger = "Spawn";
    [SerializeField] ParticleSystem particle;
    [SerializeField] Animator effectAnimator;
    [SerializeField] AudioContext onTriggerAudio;
    
    public IPromise TriggerStartEffect()
    {
        Promise promise = new Promise();
        particle.Play();
        effectAnimator.SetTrigger(startTrigger);
        onTriggerAudio.Play();
        Routine.WaitForSeconds(1,() =>
        {
            promise.Resolve();
        });
        // The despawn runs independently of the promise, so a caller that continues at one second
        // still sees the effect for two more seconds.
        Routine.WaitForSeconds(3, () =>
        {
            SimplePool.Despawn(gameObject);
        });
        return promise;
    }
    
    public void OnDespawn()
    {
        transform.rotation = Quaternion.identity;
        effectAnimator.ResetTrigger(startTrigger);
    }
}
