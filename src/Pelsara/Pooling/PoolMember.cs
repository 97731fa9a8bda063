using UnityEngine;

namespace Pelsara.Pooling
{
	/// <summary>
	/// Marks an instance spawned by the <see cref="SimplePool"/> and knows its pool.
	/// </summary>
	public class PoolMember : MonoBehaviour
	{
		internal Pool pool;

		public void Despawn()
		{
			SimplePool.Despawn(gameObject);
		}
	}
}
