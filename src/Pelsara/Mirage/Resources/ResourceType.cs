/*
 * An asset naming a resource id; each read looks the resource up again in the resource service.
 */
using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;

namespace Pelsara.Mirage.Resources
{
	public class ResourceType : ScriptableObject
	{
		[SerializeField]
		private string resourceId = null;

		private ServiceReference<IResourceService> resourceService;

		public Resource Resource
		{
			get { return resourceService.Reference.GetResource(resourceId); }
		}
	}
}
