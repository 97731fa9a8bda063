using System.Collections;
using DG.Tweening;
using Pelsara.Framework.Animations;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.Graphics
{
	/// <summary>
	/// Pooled visuals of a building. It plays spawn, hit, ability and destroy animations with
	/// optional sounds, and turns an aim part toward a target.
	/// </summary>
	public class BuildingVisualsInstance : MonoBehaviour, IOnPool
	{
		private enum AimDirection
		{
			forward,
			leftAndRight
		}

		[SerializeField] private AudioContext spawnAudio;
		[SerializeField] private AudioContext damageAudio;
		[SerializeField] private AudioContext destroyAudio;
		[SerializeField] private Transform aimPart;
		[SerializeField] private AimDirection aimDirection;

		/// <summary>
		/// Animator component
		/// </summary>
		private Animator animator;
		private Quaternion defaultRotation;

		#region ANIMATOR
		/// <summary>
		///	Spawn animation trigger
		/// </summary>
		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)] private string spawnAnimationTrigger = "Spawn";

		/// <summary>
		///	Name of the animator's state to wait for
		/// </summary>
		[SerializeField, AnimatorState] private string spawnWaitState = "Building_Spawn";

		/// <summary>
		///	Idle animation trigger
		/// </summary>
		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)] private string idleAnimationTrigger = "Idle";
		/// <summary>
		///	Hit animation trigger
		/// </summary>
		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)] private string hitAnimationTrigger = "Hit";
		/// <summary>
		///	Ability animation trigger
		/// </summary>
		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)] private string abilityAnimationTrigger = "Ability";
		/// <summary>
		///	Name of the animator's state to wait for
		/// </summary>
		[SerializeField, AnimatorState] private string abilityWaitState = "Ability";

		/// <summary>
		///	Death animation trigger
		/// </summary>
		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)] private string destroyAnimationTrigger = "Destroy";
		/// <summary>
		///	Name of the animator's state to wait for
		/// </summary>
		[SerializeField, AnimatorState] private string destroyWaitState = "Building_Destoy";
		#endregion

		/// <summary>
		/// The animator is only cached here, so every method that animates requires OnPool to have
		/// run first.
		/// </summary>
		public void OnPool()
		{
			// Cache animator component
			this.animator = GetComponent<Animator>();
		}

		/// <summary>
		/// The effect and the spawn trigger wait until the animator has initialised, while the
		/// sound plays at once. The returned routine ends when spawnWaitState finishes.
		/// </summary>
		public Routine Spawn()
		{
			// Initialize animator
			this.animator.OnInitialisation(() =>
			{
				// Trigger spawn animation visual effect
				SpawnEffect(VisualEffectsPoolType.GenericBuildingSpawn);
				// Trigger spawn animation
				this.animator.SetTrigger(this.spawnAnimationTrigger);
			});

			if(this.spawnAudio != null)
			{
				this.spawnAudio.Play();
			}

			// Wait for animation to finish
			return this.animator.WaitForStateFinish(this.spawnWaitState);
		}
		public void AttackForDuration(float time)
		{
			AttackStart();
			// Goes back to idle after time seconds. A second call before then does not cancel the
			// earlier timer, so idle fires at the first deadline.
			Routine.WaitForSeconds(time, AttackStop);
		}
		public void AttackStart()
		{
			// Play audio
			if(this.damageAudio != null)
			{
				this.damageAudio.Play();
			}

			// Trigger hit animation
			this.animator.SetTrigger(this.hitAnimationTrigger);
		}
		public void AttackStop()
		{
			// Trigger idle animation
			this.animator.SetTrigger(this.idleAnimationTrigger);
		}

		public Routine Destroy()
		{
			// Trigger destroy animation
			this.animator.SetTrigger(this.destroyAnimationTrigger);

			// Play audio
			if(this.destroyAudio != null)
			{
				this.destroyAudio.Play();
			}

			// Wait for animation to finish
			return this.animator.WaitForStateFinish(this.destroyWaitState, Despawn);
		}

		/// <summary>
		///	Despawn building visuals instance
		/// </summary>
		private void Despawn()
		{
			SimplePool.Despawn(gameObject);
		}

		public Routine TriggerAbilityAnimation()
		{
			// Trigger ability animation
			this.animator.SetTrigger(this.abilityAnimationTrigger);
			return this.animator.WaitForStateFinish(this.abilityWaitState);
		}

		public IEnumerator RotateAimPart(Vector3 target)
		{
			if(aimPart == null)
				yield break;
			
			// The target is moved to the aim part's height, so the part only turns about the
			// vertical axis.
			target = new Vector3(target.x, aimPart.position.y, target.z);
			
			// This looks along the direction from the target to the part, so the part's forward
			// axis ends up facing away from the target.
			Quaternion lookRotation = Quaternion.LookRotation(aimPart.position - target, Vector3.up);
			Quaternion currentRotation = aimPart.rotation;
			// ResetAimPart returns to this rotation. Aiming twice without a reset overwrites it
			// with the first aimed rotation.
			defaultRotation = currentRotation;

			switch(aimDirection)
			{
				case AimDirection.forward:
					break;
				case AimDirection.leftAndRight:
					// For a part that aims sideways, it picks whichever of ±90° about Y is closer
					// to the current rotation, so the part turns the least.
					Quaternion leftRotation = Quaternion.AngleAxis(-90, Vector3.up) * lookRotation;
					Quaternion rightRotation = Quaternion.AngleAxis(90, Vector3.up) * lookRotation;
					float leftAngle = Quaternion.Angle(leftRotation, currentRotation);
					float rightAngle = Quaternion.Angle(rightRotation, currentRotation);
					if(leftAngle < rightAngle)
					{
						lookRotation = leftRotation;
					}
					else
					{
						lookRotation = rightRotation;
					}
					break;
			}
			
			float angle = Quaternion.Angle(aimPart.rotation, lookRotation);
			// No tween when the part already has the target rotation.
			if(angle == 0 || angle == 360)
				yield break;
			
			float t = 0f;
			// Slerps from the rotation captured at the start over a fixed 0.5 s.
			Tween tween = DOTween.To(() => t, x => { t = x; aimPart.rotation = Quaternion.Slerp(currentRotation, lookRotation, t); }, 1f, 0.5f).SetEase(Ease.InOutSine);
			yield return tween.WaitForCompletion();
		}

		public IEnumerator ResetAimPart()
		{
			if(aimPart == null)
				yield break;
			
			Quaternion currentRotation = aimPart.rotation;
			float angle = Quaternion.Angle(aimPart.rotation, defaultRotation);
			if(angle == 0 || angle == 360)
				yield break;
			
			float t = 0f;
			Tween tween = DOTween.To(() => t, x => { t = x; aimPart.rotation = Quaternion.Slerp(currentRotation, defaultRotation, t); }, 1f, 0.5f).SetEase(Ease.InOutSine);
			yield return tween.WaitForCompletion();
		}

		/// <summary>
		/// Spawn effect from visual effect pool
		/// </summary>
		protected void SpawnEffect(VisualEffectsPoolType effect)
		{
			PoolMember particle = SimplePool.SpawnType(effect, transform.position, Quaternion.identity);
			// The pooled effect must carry a PlayAbilityEffect component.
			Routine.Start(particle.GetComponent<PlayAbilityEffect>().TriggerStartEffectRoutine(0f, 1f));
		}
	}
}
