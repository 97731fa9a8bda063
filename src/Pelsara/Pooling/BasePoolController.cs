using UnityEngine;

namespace Pelsara.Pooling
{
	/// <summary>
	/// Registers the prefabs of its pool data with the <see cref="SimplePool"/>, so that they can be spawned by type.
	/// </summary>
	public class BasePoolController<TData, TEnum> : MonoBehaviour where TData : BasePoolData<TEnum>
	{
		[SerializeField] private TData[] pools = new TData[0];

		protected virtual void Awake()
		{
			for (int i = 0; i < pools.Length; i++)
			{
				SimplePool.AddType(pools[i].type, pools[i].prefab);
				SimplePool.Preload(pools[i].prefab, pools[i].preloadAmount);
			}
		}

		protected virtual void OnDestroy()
		{
			for (int i = 0; i < pools.Length; i++)
			{
				SimplePool.RemoveType(pools[i].type);
			}
		}
	}
}
