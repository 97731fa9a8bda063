using UnityEngine;

namespace Pelsara.Framework.Core.ServiceLocator
{
	/// <summary>
	/// Registers its services when it awakes and removes them when it is destroyed.
	/// </summary>
	public abstract class BaseServiceReporter : MonoBehaviour
	{
		/// <summary>
		/// Registering in Awake lets other objects find the services from their Start onward.
		/// </summary>
		protected virtual void Awake()
		{
			RegisterServices(ServiceLocator.Instance);
		}

		/// <summary>
		/// Overrides must call the base methods to keep registration and removal.
		/// </summary>
		protected virtual void OnDestroy()
		{
			RemoveServices(ServiceLocator.Instance);
		}

		protected abstract void RegisterServices(ServiceLocator locator);

		protected abstract void RemoveServices(ServiceLocator locator);
	}
}
