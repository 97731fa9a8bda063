/*
 * Pooled effect built from serialized ParticleSystems. Both Activate overloads first call
 * ReleaseItem, which stops the systems and any follow coroutine and deactivates the object. They
 * then set playOnAwake and reactivate the object so playback starts on enable. Availability has no
 * flag: the item is free once no system is alive. FollowTarget keeps the effect on a target until
 * the target becomes null.
 */
namespace Pelsara.Framework.Pooling
{
	using System.Collections;

	using UnityEngine;
	
	public class PoolItemParticle : PoolItem
	{
		[SerializeField]
		private ParticleSystem[] systems;

		private GameObject followTarget;

		private IEnumerator followRoutine;

		public override void Activate(Vector3 pos, Quaternion rot)
		{
			// Releasing first makes reuse of a still-playing effect restart cleanly instead of
			// continuing.
			this.ReleaseItem();

			this.transform.position = pos;
			this.transform.rotation = rot;
			this.Play();
		}

		private void Awake()
		{
			// Starts inactive so a pooled instance stays hidden until it is activated.
			this.gameObject.SetActive(false);
		}
		
		public override void Activate()
		{
			this.ReleaseItem();
			this.Play();
		}
		private void Play()
		{
			for (int i = 0; i < this.systems.Length; ++i)
			{
				// With playOnAwake set, the SetActive below is what starts every system.
				this.systems[i].playOnAwake = true;
			}

			this.gameObject.SetActive(true);
		}

		public override bool IsAvailable()
		{
			// An empty systems array counts as available.
			for (int i = 0; i < this.systems.Length; ++i)
			{
				if (this.systems[i].IsAlive())
				{
					return false;
				}
			}

			return true;
		}
		
		public override void ReleaseItem()
		{
			if (this.followRoutine != null)
			{
				this.StopCoroutine(this.followRoutine);
				// Clearing the target also ends FollowRoutine's loop.
				this.followTarget = null;
			}

			if (this.systems != null)
			{
				for (int i = 0; i < this.systems.Length; ++i)
				{
					// Passing true also stops child particle systems.
					this.systems[i].Stop(true);
				}
			}

			this.gameObject.SetActive(false);
		}

		public bool IsLooping
		{
			get
			{
				for (int i = 0; i < this.systems.Length; ++i)
				{
					if (systems[i].loop)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Longest duration among the systems, for example 1.5 and 3 give 3. An empty array gives
		/// 0.
		/// </summary>
		public float Length
		{
			get
			{
				float max = 0;
				for (int i = 0; i < this.systems.Length; ++i)
				{
					if (this.systems[i].duration > max)
					{
						max = this.systems[i].duration;
					}
				}

				return max;
			}
		}

		public void FollowTarget(GameObject target)
		{
			this.followTarget = target;
			this.followRoutine = this.FollowRoutine();
			this.StartCoroutine(this.followRoutine);
		}

		private IEnumerator FollowRoutine()
		{
			// A destroyed Unity target also compares equal to null, which ends the loop.
			while (this.followTarget != null)
			{
				this.transform.position = this.followTarget.transform.position;
				// Waiting for the end of the frame copies the position after that frame's updates
				// have moved the target.
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
