using System;
using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;
using UnityEngine.Audio;

namespace Pelsara.Framework.Audio
{
	/// <summary>
	/// A sound with the settings it is played with by the <see cref="IAudioService"/>.
	/// </summary>
	[Serializable]
	public class AudioContext
	{
		[SerializeField] private AudioClip clip;
		[SerializeField] private AudioMixerGroup mixGroup;
		[SerializeField] private float volume = 1f;
		/// <summary>
		/// x is the lowest pitch and y the highest. A pitch between them is picked at random on
		/// each play.
		/// </summary>
		[SerializeField] private Vector2 pitchRangeMinMax = Vector2.one;
		/// <summary>
		/// These are copied onto the AudioSource. The defaults match the ones AudioPlayer resets
		/// to.
		/// </summary>
		[SerializeField] private float minDistance = 8f;
		[SerializeField] private float maxDistance = 12f;
		[SerializeField] private AudioOption options;

		public AudioClip Clip
		{
			get { return clip; }
		}

		public AudioMixerGroup MixGroup
		{
			get { return mixGroup; }
		}

		public float Volume
		{
			get { return volume; }
		}

		public Vector2 PitchRangeMinMax
		{
			get { return pitchRangeMinMax; }
		}

		public float MinDistance
		{
			get { return minDistance; }
		}

		public float MaxDistance
		{
			get { return maxDistance; }
		}

		public AudioOption Options
		{
			get { return options; }
		}

		/// <summary>
		/// With no source object, the sound plays at the player's reset position, the origin.
		/// </summary>
		public void Play(double delay = 0)
		{
			Play(null, delay);
		}

		/// <summary>
		/// Plays the sound at the position of the source object, or following it when the context is tracking.
		/// </summary>
		public void Play(GameObject source, double delay = 0)
		{
			// Throws when no IAudioService is registered, whereas Stop does nothing in that case.
			ServiceLocator.Instance.GetService<IAudioService>(true).PlaySound(this, delay, source);
		}

		/// <summary>
		/// Stops every player holding this same context object.
		/// </summary>
		public void Stop()
		{
			IAudioService audioService = ServiceLocator.Instance.GetService<IAudioService>();
			if (audioService != null)
			{
				audioService.StopPlayingSound(this);
			}
		}
	}
}
