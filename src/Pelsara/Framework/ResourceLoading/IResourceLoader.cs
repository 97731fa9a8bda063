namespace Pelsara.Framework.ResourceLoading
{
	/// <summary>
	/// Holds the resource references the game can load by their load id.
	/// </summary>
	public interface IResourceLoader
	{
	}
}
