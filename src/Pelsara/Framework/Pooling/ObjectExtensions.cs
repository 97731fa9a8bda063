namespace Pelsara.Framework.Pooling
{
	public static class ObjectExtensions
	{
		/// <summary>
		/// True when the object exists and has not been destroyed.
		/// </summary>
		public static bool IsNotNull(this UnityEngine.Object obj)
		{
			// Uses Unity's overloaded comparison, so a destroyed object also counts as null.
			return obj != null;
		}
	}
}
