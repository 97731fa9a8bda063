using System;
using UnityEngine;

namespace Pelsara.Pooling
{
	/// <summary>
	/// The prefab a pool controller spawns for one type, and how many instances it makes in advance.
	/// </summary>
	[Serializable]
	public class BasePoolData<TEnum>
	{
		public TEnum type;
		public GameObject prefab;
		public int preloadAmount;
	}
}
