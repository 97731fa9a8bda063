/*
 * Reads player resources by type or by id, once they are filled from server startup data.
 */
using Pelsara.Mirage.Multiplayer;

namespace Pelsara.Mirage.Resources
{
	public interface IResourceService
	{
		void Initialize(ServerStartupData startupData);
		int GetAmount<T>() where T : Resource;
		int GetAmount(string resourceId);
		T GetResource<T>() where T : Resource;
		Resource GetResource(string resourceId);
	}
}
