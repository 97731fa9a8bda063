/*
 * Called by the locator right after a service is registered.
 */
namespace Pelsara.Framework.Core.ServiceLocator
{
	public interface IOnServiceRegistered
	{
		void OnServiceRegistered();
	}
}
