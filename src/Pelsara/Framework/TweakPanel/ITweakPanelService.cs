/*
 * Service contract for registering an object instance with the tweak panel.
 */
namespace Pelsara.Framework.TweakPanel
{
	public interface ITweakPanelService
	{
		void RegisterTweakableObject(object instance);
	}
}
