/*
 * Flags passed to tweakable field attributes; only Default is defined.
 */
namespace Pelsara.Framework.TweakPanel
{
	public enum TweakFlag
	{
		Default
	}
}
