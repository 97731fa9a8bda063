/*
 * Bit flags combined per sound, so each value is a power of two.
 */
using System;

namespace Pelsara.Framework.Audio
{
	[Flags]
	public enum AudioOption
	{
		Persistent = 1,
		Tracking = 2,
		Looping = 4,
		Sound_2D = 8
	}
}
