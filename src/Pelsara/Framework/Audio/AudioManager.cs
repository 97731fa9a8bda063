/*
 * Plays each sound on a pooled player object under this manager. It reuses the first inactive
 * player before creating another, and it stops sounds by the context they were started with.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Framework.Audio
{
	/// <summary>
	/// Plays sounds on a pool of <see cref="AudioPlayer"/>s kept as its children.
	/// </summary>
	public class AudioManager : MonoBehaviour, IAudioService
	{
		/// <summary>
		/// Grows only: players are added here and never removed.
		/// </summary>
		private readonly List<AudioPlayer> players = new List<AudioPlayer>();

		public AudioPlayer PlaySound(AudioContext context, double delay = 0, GameObject source = null)
		{
			AudioPlayer player = GetFreePlayer();
			player.Play(source, context, delay);
			return player;
		}

		public void StopPlayingSound(AudioContext context)
		{
			for (int i = 0; i < players.Count; i++)
			{
				// Compares references, so only players started with this same context instance
				// stop, and every one of them does.
				if (players[i].Context == context)
				{
					players[i].Stop();
				}
			}
		}

		private AudioPlayer GetFreePlayer()
		{
			for (int i = 0; i < players.Count; i++)
			{
				if (!players[i].IsActive)
				{
					return players[i];
				}
			}

			GameObject playerObject = new GameObject("AudioPlayer");
			playerObject.transform.SetParent(transform, false);
			playerObject.AddComponent<AudioSource>();
			AudioPlayer player = playerObject.AddComponent<AudioPlayer>();
			players.Add(player);
			return player;
		}
	}
}
