/*
 * Keys for stored option values: muted flags for music and sound effects.
 */
namespace Pelsara.Mirage.UI.Windows.Options
{
	public enum OptionsDataKey
	{
		MusicMuted,
		SoundFXMuted
	}
}
