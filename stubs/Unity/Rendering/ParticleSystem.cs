// Stand-in for the Unity engine (UnityEngine.ParticleSystem): nothing is emitted; a played system counts as alive until its duration has passed (or until stopped, when looping).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private bool playing;
		private float startTime;

		public ParticleSystem()
		{
			duration = 5f;
			emissionRate = 10f;
			startColor = Color.white;
		}

		public float duration { get; set; }

		public bool loop { get; set; }

		public bool playOnAwake { get; set; }

		public Color startColor { get; set; }

		public float emissionRate { get; set; }

		public bool isPlaying
		{
			get { return playing && (loop || Time.time - startTime < duration); }
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			playing = true;
			startTime = Time.time;
			if (withChildren)
			{
				ForChildren(system => system.Play(false));
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			playing = false;
			if (withChildren)
			{
				ForChildren(system => system.Stop(false));
			}
		}

		public bool IsAlive()
		{
			return IsAlive(true);
		}

		public bool IsAlive(bool withChildren)
		{
			if (isPlaying)
			{
				return true;
			}
			bool alive = false;
			if (withChildren)
			{
				ForChildren(system => alive |= system.isPlaying);
			}
			return alive;
		}

		private void ForChildren(System.Action<ParticleSystem> action)
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (system != this)
				{
					action(system);
				}
			}
		}
	}
}
