/*
 * Plays a sound context and returns its player; stops sounds by context.
 */
using UnityEngine;

namespace Pelsara.Framework.Audio
{
	public interface IAudioService
	{
		AudioPlayer PlaySound(AudioContext context, double delay = 0, GameObject source = null);

		void StopPlayingSound(AudioContext context);
	}
}
