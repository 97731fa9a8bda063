/*
 * The stages at which a locator service can be awaited: registered, then ready.
 */
namespace Pelsara.Framework.Core.ServiceLocator
{
	public enum ServiceInstanceState
	{
		Registered,
		Ready
	}
}
