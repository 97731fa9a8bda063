// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioClip, AudioSettings): nothing is heard; a played clip counts as playing until its length has passed.
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip()
		{
			length = 1f;
		}

		public float length { get; set; }
	}

	public static class AudioSettings
	{
		public static double dspTime
		{
			// Frame time stands in here; Unity's dspTime counts samples processed by the audio
			// system.
			get { return Time.unscaledTime; }
		}
	}

	public class AudioSource : Behaviour
	{
		private bool playing;
		private bool paused;
		private float startTime;
		private float offset;

		public AudioSource()
		{
			volume = 1f;
			pitch = 1f;
			minDistance = 1f;
			maxDistance = 500f;
		}

		public AudioClip clip { get; set; }

		public float volume { get; set; }

		public float pitch { get; set; }

		public bool loop { get; set; }

		public float spatialBlend { get; set; }

		public float minDistance { get; set; }

		public float maxDistance { get; set; }

		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		private float ClipLength
		{
			get { return clip != null ? clip.length : 0f; }
		}

		private float Position
		{
			get
			{
				// Pitch is not applied here; in Unity a pitch of 2 plays the clip twice as fast.
				float position = paused ? offset : offset + (Time.unscaledTime - startTime);
				if (loop && ClipLength > 0f)
				{
					position %= ClipLength;
				}
				return position;
			}
		}

		public bool isPlaying
		{
			get { return playing && !paused && clip != null && (loop || Position < ClipLength); }
		}

		public float time
		{
			get { return playing ? Mathf.Min(Position, ClipLength) : 0f; }
			set
			{
				offset = value;
				startTime = Time.unscaledTime;
			}
		}

		public void Play()
		{
			PlayScheduled(Time.unscaledTime);
		}

		public void PlayScheduled(double time)
		{
			playing = true;
			paused = false;
			offset = Time.unscaledTime - (float)time;
			startTime = Time.unscaledTime;
		}

		public void Pause()
		{
			if (playing && !paused)
			{
				offset = Position;
				paused = true;
			}
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			offset = 0f;
		}
	}
}
