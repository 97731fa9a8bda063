namespace Pelsara.Framework.ResourceLoading
{
	/// <summary>
	/// Refers to an object in the Resources folders that can be instantiated on demand.
	/// </summary>
	public interface IResourceReference
	{
		/// <summary>
		/// Returns an instance of the referenced object, created at call time.
		/// </summary>
		UnityEngine.Object CreateInstance();
	}
}
