/*
 * Plays one configured sound on the required AudioSource, driven by an AudioContext that supplies
 * the clip, volume, pitch range, mixer group, distances and option flags. Play resets the player,
 * stores the source object and context, applies the settings and starts playback either at once or
 * on the DSP clock. Stop halts playback and resets again, so one player can be reused for many
 * sounds. While tracking is on, a coroutine keeps the player at its source object's position. The
 * option properties read the stored context, so they only work between Play and the next Reset.
 */
#region Using directives

using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using Pelsara.Framework.Core;

#endregion

namespace Pelsara.Framework.Audio
{
	[RequireComponent(typeof(AudioSource))]
	public class AudioPlayer : MonoBehaviour
	{
		private AudioSource source;
		private AudioContext context;
		private GameObject sourceObject;

		/// <summary>
		/// Set only by Pause and cleared by Resume or Reset, so IsActive still counts a paused
		/// sound as active.
		/// </summary>
		private bool isPaused;
		/// <summary>
		/// Context volume captured at Play; UpdateVolume restores it after Volume was changed.
		/// </summary>
		private float defaultVolume = 1f;
		private float localVolume = 1f;

		private void Awake()
		{
			this.source = this.GetComponent<AudioSource>();
		}

		/// <summary>
		/// Returns every setting Play may change to its default and stops the tracking coroutine;
		/// Play calls this first so nothing carries over from the previous sound.
		/// </summary>
		private void Reset()
		{
			StopAllCoroutines();
			this.transform.position = Vector3.zero;
			this.sourceObject = null;
			this.source.maxDistance = 12f;
			this.source.minDistance = 8f;
			this.source.clip = null;
			this.source.outputAudioMixerGroup = null;
			this.source.spatialBlend = 1f;
			this.source.loop = false;
			this.isPaused = false;
			this.defaultVolume = 1f;
			this.localVolume = 1f;
			this.Pitch = 1f;
			this.context = null;
		}

		public void Play(GameObject sourceObject, AudioContext context, double delay = 0)
		{
			this.Reset();

			this.sourceObject = sourceObject;
			this.context = context;

			// The context must be stored before this line, because IsLooping reads its options.
			this.source.loop = this.IsLooping;
			if (sourceObject != null) {
				if (this.IsTracking)
					StartCoroutine(this.TrackingRoutine());	
				else 
					this.transform.position = sourceObject.transform.position;
			}

			this.defaultVolume = context.Volume;
			this.Volume = context.Volume;
			// Pitch is set directly here, bypassing the clamp in Pitch; a range of 0.9 to 1.1
			// gives a new random value between those on each Play.
			this.source.pitch = Random.Range(context.PitchRangeMinMax.x, context.PitchRangeMinMax.y);
			this.source.outputAudioMixerGroup = context.MixGroup;
			this.source.spatialBlend = Is2DSound ? 0 : 1;
			this.source.maxDistance = context.MaxDistance;
			this.source.minDistance = context.MinDistance;
			this.source.clip = context.Clip;

			// With a delay of 0.5, playback is scheduled half a second after the current audio DSP
			// time.
			if (delay > 0)
				this.source.PlayScheduled(AudioSettings.dspTime + delay);
			else
				this.source.Play();
		}

		private IEnumerator LoadStreamedClip(string path) {
			WWW clipWWW = new WWW(path);
			yield return clipWWW;
			AudioClip clip = clipWWW.GetAudioClip(IsTracking, false);
			if (clip != null)
			{
				clip.name = clip.name + "_DEV";
				source.clip = clip;
				source.Play();
			}
		}

		/// <summary>
		/// Moves the player to the source object once per frame until that object is destroyed or
		/// cleared, which ends the loop.
		/// </summary>
		private IEnumerator TrackingRoutine()
		{
			while(this.sourceObject != null)
			{
				this.transform.position = this.sourceObject.transform.position;
				yield return new WaitForEndOfFrame();
			}
		}

		public void Stop()
		{
			this.source.Stop();
			this.Reset();
		}

		public void Pause()
		{
			if(this.source.isPlaying)
			{
				this.isPaused = true;
				this.source.Pause();
			}
		}

		public void Resume()
		{
			if (this.isPaused)
			{
				this.source.Play();
				this.isPaused = false;
			}		
		}

		public void UpdateVolume()
		{
			this.Volume = this.defaultVolume;
		}

		public bool IsActive
		{
			get { return this.source.isPlaying || this.isPaused; }
		}

		public bool IsPlaying
		{
			get { return this.source.isPlaying; }
		}

		public bool IsPaused
		{
			get { return this.isPaused; }
		}

		public bool IsPersistent
		{
			// Each flag test is true when its bit is set in the context options.
			get { return !((this.context.Options & AudioOption.Persistent) == 0); }
		}

		public bool IsTracking
		{
			get { return !((this.context.Options & AudioOption.Tracking) == 0); }
		}

		public bool IsLooping
		{
			get { return !((this.context.Options & AudioOption.Looping) == 0); }
		}

		public bool Is2DSound
		{
			get { return !((this.context.Options & AudioOption.Sound_2D) == 0); }
		}

		public float Time
		{
			get { return this.source.time; }
			set { this.source.time = value; }
		}

		public GameObject SourceObject
		{
			get { return this.sourceObject; }
		}

		public AudioContext Context
		{
			get { return this.context; }
		}

		public AudioSource Source
		{
			get { return this.source; }
		}

		public AudioClip Clip
		{
			get { return this.source.clip; }
		}

		public float Pitch
		{
			get { return this.source.pitch; }
			set { this.source.pitch = Mathf.Clamp(value, -3f, 3f); }
		}

		public float DefaultVolume
		{
			get { return this.defaultVolume; }
		}

		public float Volume
		{
			get { return this.localVolume; }
			set {
				// Clamped to the range 0 to 1, so 1.4 is stored as 1.
				this.localVolume = Mathf.Clamp(value, 0f, 1f);
				if (this.source != null)
				{
					this.source.volume = this.localVolume;
				}
			}
		}
	}
}
