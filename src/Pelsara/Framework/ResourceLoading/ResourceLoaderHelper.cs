/*
 * Loads the ResourceLoaderObject asset from a fixed Resources path and returns it as an
 * IResourceLoader, or null when the asset is missing.
 */
#region Using directives

using UnityEngine;

#endregion

namespace Pelsara.Framework.ResourceLoading
{
	public static class ResourceLoaderHelper
	{
		private static readonly string RESOURCE_LOADER_PATH = "LoadableObjects/ResourceReferenceObject";
		public static IResourceLoader Load()
		{
			return Resources.Load<ResourceLoaderObject>(RESOURCE_LOADER_PATH);
		}
	}
}
