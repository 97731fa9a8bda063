namespace Pelsara.Framework.Pooling
{
	/// <summary>
	/// A component of a pool item that is reset when the item is released.
	/// </summary>
	public interface IPoolItemResettable
	{
		/// <summary>
		/// Must restore any state that the next user of the item would see.
		/// </summary>
		void ResetPoolItem();
	}
}
