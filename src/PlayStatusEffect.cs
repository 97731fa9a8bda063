/*
 * Keeps a status effect on the unit or hero of a board tile until that target dies or the game
 * ends, and then despawns it. Starting the effect subscribes to the target's movement and death
 * events and to the GameEnded result. It then waits for the delay and fires the audio, optional
 * camera shake, animator trigger and particles. A movement event snaps the effect into place the
 * first time and tweens it afterwards. OnDespawn removes the subscriptions this start added, so it
 * must run once for each start.
 */
using System.Collections;
using DG.Tweening;
using Pelsara.Framework.Animations;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Camera;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using Pelsara.Pooling;
using UnityEngine;

public class PlayStatusEffect : MonoBehaviour, IOnPool, IOnDespawn
{
    [SerializeField, AnimatorParameter] string startTrigger;
    [SerializeField, AnimatorParameter] string endTrigger;
    [SerializeField] protected ParticleSystem particle;
    [SerializeField] protected Animator animator;
    [SerializeField] private AudioContext onTriggerAudio; 
    [SerializeField] private float shakeAmount;
    [SerializeField] private float shakeDuration;
    [SerializeField] private bool shakeOnSpawn;
    private Tween currentTween;
    private ServiceReference<VisualsManager> visualsManager;
    private ServiceReference<CameraEffects> cameraEffects;
    private ServiceReference<IGameService> gameService;
    private UnitVisuals unitVisuals;
    private HeroVisuals heroVisuals;
    [SerializeField] private float waitForDespawnTime = 0.1f;
    
    /// <summary>
    /// A unit on the tile takes priority over a hero. With neither, the effect only listens for
    /// game end and plays where it stands.
    /// </summary>
    public IEnumerator TriggerStartEffectRoutine(Tile tile, float delay)
    {
        if (tile.Unit != null)
        {
            unitVisuals = visualsManager.Reference.GetUnitVisuals(tile.Unit);
            unitVisuals.OnWorldPositionChanged += OnUnitPositionChanged;
            unitVisuals.OnDeath += EndEffect;
        }
        else if (tile.Hero != null)
        {
            heroVisuals = visualsManager.Reference.GetHeroVisuals(tile.Hero);
            heroVisuals.OnWorldPositionChanged += OnHeroPositionChanged;
            heroVisuals.OnDeath += EndEffect;
        }

        // The GameEnded listener ensures the effect still ends when its target never dies.
        GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
        resultQueue.AddResultListener<GameEnded>(OnGameEnded);

        // A zero or negative delay fires the start trigger on the coroutine's first step, without
        // waiting.
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        PlayStartTrigger();
    }

    private void OnGameEnded(GameEnded gameresult)
    {
        EndEffect();
    }

    /// <summary>
    /// This is reached on death, on game end or from outside. Particles stop at once, while the
    /// despawn follows after waitForDespawnTime, which is 0.1 s by default.
    /// </summary>
    public void EndEffect()
    {
        if (particle != null)
        {
            particle.Stop();   
        }
        Routine.Start(WaitForDespawn());
    }
    
    /// <summary>
    /// Audio plays first, and the camera shake runs only when shakeOnSpawn is set. A missing
    /// animator or particle is skipped.
    /// </summary>
    protected void PlayStartTrigger()
    {
        onTriggerAudio.Play();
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

    /// <summary>
    /// Falls back to the Animator on the same object when none is assigned in the inspector.
    /// </summary>
    public void OnPool()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();   
        }
    }

    /// <summary>
    /// Unsubscribes whichever target was bound and the game-end listener, then clears both
    /// references so the next start begins unbound.
    /// </summary>
    public void OnDespawn()
    {
        if (unitVisuals != null)
        {
            unitVisuals.OnWorldPositionChanged -= OnUnitPositionChanged;
            unitVisuals.OnDeath -= EndEffect;
        }
        if (heroVisuals != null)
        {
            heroVisuals.OnWorldPositionChanged -= OnHeroPositionChanged;
            heroVisuals.OnDeath -= EndEffect;
        }

        GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
        resultQueue.RemoveResultListener<GameEnded>(OnGameEnded);
        
        unitVisuals = null;
        heroVisuals = null;
        if (animator == null)
        {
            return;
        }
        
        animator.ResetTrigger(startTrigger);
        animator.ResetTrigger(endTrigger);
    }
    
    private void OnHeroPositionChanged(HeroVisuals visuals)
    {
        // A position at the world origin counts as never placed, so the effect jumps to the target
        // instead of sliding in from the origin.
        if (transform.position == Vector3.zero)
        {
            transform.position = visuals.WorldPosition;
        }
        else
        {
            TweenPosition(visuals.WorldPosition);
        }
    }

    private void OnUnitPositionChanged(UnitVisuals visuals)
    {
        if (transform.position == Vector3.zero)
        {
            transform.position = visuals.WorldPosition;
        }
        else
        {
            TweenPosition(visuals.WorldPosition);
        }
    }
    
    private void TweenPosition(Vector3 toPosition)
    {
        // Killing the previous tween stops two tweens from fighting over the position when moves
        // arrive less than 0.5 s apart.
        if (currentTween != null)
        {
            currentTween.Kill();   
        }
        Vector3 startPosition = transform.position;
        // The tween lerps over 0.5 s from the position captured at call time. Going from (2, 0, 0)
        // to (4, 0, 0), it reaches (3, 0, 0) at the eased midpoint.
        currentTween = DOTween.To((fraction => { gameObject.transform.position = Vector3.Lerp(startPosition, toPosition, fraction); }), 0, 1, .5f).SetEase(Ease.InOutSine);
    }
    
    protected IEnumerator WaitForDespawn()
    {
        yield return new WaitForSeconds(waitForDespawnTime);
        SimplePool.Despawn(gameObject);    
    }

    public void StartShakeAnimationParameter()
    {
        // Uses the same randomness 15 and vibrato 40 as the preview tool, with a uniform strength
        // on all three axes.
        cameraEffects.Reference.Shake(duration: shakeDuration, strength: Vector3.one * shakeAmount, randomness: 15, vibrato: 40, snapping: false, fadeOut: true);
    }
}
