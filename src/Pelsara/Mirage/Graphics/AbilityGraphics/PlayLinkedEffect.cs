/*
 * Draws link lines from one start point to several targets, spawning one pooled line object per
 * target and growing each line with DOTween. The coroutine waits for the delay, fires the start
 * trigger and the particle, and then grows the lines all at once or one after another, as
 * pathTypes selects. It holds the lines for one second and despawns them, then fires the end
 * trigger and starts the despawn wait. PlayLinkedLine animates only the end point of its single
 * line renderer.
 */
using System.Collections;
using DG.Tweening;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Graphics.AbilityGraphics
{
    public class PlayLinkedEffect : PlayAbilityEffect
    {
        public PathTypes pathTypes;
		        
		public IEnumerator TriggerStartEffectRoutine(Vector3 startPosition, Vector3[] targetPositions, float delay = 0.3f, float duration = 0.5f)
		{
			yield return new WaitForSeconds(delay);
			PlayStartTrigger();
			if (particle != null)
			{
			    particle.Play();   
			}
			switch (pathTypes)
			{
				case PathTypes.Parallel:
					yield return Parallel(startPosition, targetPositions, duration);
					break;
				case PathTypes.Sequence:
				    yield return Sequence(startPosition, targetPositions, duration);
					break;
			}
			PlayEndTrigger();
			Routine.Start(WaitForDespawn());
		}

		IEnumerator Parallel(Vector3 startPosition, Vector3[] targetPositions, float duration)
		{
		    Routine[] routines = new Routine[targetPositions.Length];
		    PoolMember[] spawnedLinks = new PoolMember[targetPositions.Length];
		    for (int i = 0; i < targetPositions.Length; i++)
		    {
		        // A zero vector counts as a missing position. Such a target gets no line, and
		        // every target is skipped when startPosition is zero, which leaves null slots in
		        // the arrays.
		        if ( targetPositions[i] == Vector3.zero || startPosition == Vector3.zero)
		        {
		            continue;
		        }
                
		        // Both ends are raised 0.2 units, so a start of (1, 0, 2) draws from (1, 0.2, 2).
		        // The spawned object must carry a PlayLinkedLine component.
		        spawnedLinks[i] = (SimplePool.SpawnType<VisualEffectsPoolType>(VisualEffectsPoolType.GenericHealLinkAffected,  startPosition + Vector3.up * .2f, Quaternion.identity));
		        routines[i]  = Routine.Start(spawnedLinks[i].GetComponent<PlayLinkedLine>().ShowLink(startPosition + Vector3.up * .2f, targetPositions[i]  + Vector3.up * .2f, duration));
		    }
		    // All lines grow together, so with duration 0.5 they finish at 0.5 s and are removed
		    // one second later.
		    yield return new WaitForRoutines((routines));
		    yield return new WaitForSeconds(1);
		    for (int i = 0; i < spawnedLinks.Length; i++)
		    {
		        // Only slots that received a line are despawned; skipped targets stay null.
		        if (spawnedLinks[i] != null)
		        {
		            SimplePool.Despawn(spawnedLinks[i]);   
		        }
		    }
		}

		/// <summary>
		/// Each line finishes growing before the next one spawns, so three targets with duration
		/// 0.5 take 1.5 s plus the one-second hold. Earlier lines stay visible until all are
		/// despawned together.
		/// </summary>
		IEnumerator Sequence(Vector3 startPosition, Vector3[] targetPositions, float duration)
		{
		    PoolMember[] spawnedLinks = new PoolMember[targetPositions.Length];
		    for (int i = 0; i < targetPositions.Length; i++)
		    {
		        if ( targetPositions[i] == Vector3.zero || startPosition == Vector3.zero)
		        {
		            continue;
		        }

		        spawnedLinks[i] = (SimplePool.SpawnType<VisualEffectsPoolType>(VisualEffectsPoolType.GenericHealLinkAffected,  startPosition + Vector3.up * .2f, Quaternion.identity));
		        yield return Routine.Start(spawnedLinks[i].GetComponent<PlayLinkedLine>().ShowLink(startPosition + Vector3.up * .2f, targetPositions[i]  + Vector3.up * .2f, duration));
		    }
		    yield return new WaitForSeconds(1);
		    for (int i = 0; i < spawnedLinks.Length; i++)
		    {
		        if (spawnedLinks[i] != null)
		        {
		            SimplePool.Despawn(spawnedLinks[i]);   
		        }
		    }
		}

		public enum PathTypes
		{
			Parallel,
			Sequence

		}
    }
    public class PlayLinkedLine : MonoBehaviour
    {
        [SerializeField] LineRenderer lineRenderer;
        [SerializeField] ParticleSystem targetParticle;

        /// <summary>
        /// The LineRenderer needs at least two positions; index 0 stays at from while index 1 is
        /// moved.
        /// </summary>
        public IEnumerator ShowLink(Vector3 from, Vector3 to, float duration)
        {
            Sequence linkGrow = DOTween.Sequence();
            // Both points start at from so the line has zero length until the tween extends it.
            lineRenderer.SetPosition(0,from);
            lineRenderer.SetPosition(1,from);
            
            float t = 0;
            // t tweens from 0 to 1 with InOutSine, and each update moves point 1 to Lerp(from, to,
            // t), so at t 0.5 it sits halfway.
            linkGrow.Append(DOTween.To(()=> t, x=> {
                t=x;
                lineRenderer.SetPosition(1, Vector3.Lerp(from, to, t)); }, 1, duration)).SetEase(Ease.InOutSine);
            linkGrow.Play();
            yield return linkGrow.WaitForCompletion();
        }
    }
}
