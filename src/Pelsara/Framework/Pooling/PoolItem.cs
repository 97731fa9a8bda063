namespace Pelsara.Framework.Pooling
{
	using UnityEngine;

	/// <summary>
	/// An object kept by a pool, taken with Activate and given back with ReleaseItem.
	/// </summary>
	public abstract class PoolItem : MonoBehaviour
	{
		/// <summary>
		/// The pool the item belongs to; a released item goes back under it.
		/// </summary>
		protected Component pool;

		public abstract void Activate();

		/// <summary>
		/// Activates the item at the given position and rotation.
		/// </summary>
		public abstract void Activate(Vector3 pos, Quaternion rot);

		/// <summary>
		/// True when the pool may hand this item out.
		/// </summary>
		public abstract bool IsAvailable();

		public abstract void ReleaseItem();
	}
}
