/*
 * Plain pooled GameObject tracked by a flag: Activate marks it taken and shows it. ReleaseItem
 * marks it free, hides it and parents it back under the pool. When resetResettables is set,
 * ReleaseItem also calls ResetPoolItem on each IPoolItemResettable found in the children and on
 * the object itself.
 */
namespace Pelsara.Framework.Pooling
{
	using System.Collections.Generic;

	using UnityEngine;

	public class PoolItemGameObject : PoolItem
	{
		/// <summary>
		/// One buffer shared by all instances, so a release does not allocate a new list. It is
		/// cleared before each fill and after use, and starts with room for 100 entries.
		/// </summary>
		private static List<IPoolItemResettable> staticList = new List<IPoolItemResettable>(100);

		[SerializeField]
		private bool resetResettables;

		/// <summary>
		/// Defaults to false, so a new item is not reported free until it has been released once.
		/// </summary>
		private bool isAvailable;

		public override void Activate()
		{
			this.isAvailable = false;
			this.gameObject.SetActive(true);
		}

		public override void Activate(Vector3 pos, Quaternion rot)
		{
			this.gameObject.transform.position = pos;
			this.gameObject.transform.rotation = rot;

			this.Activate();
		}

		public override bool IsAvailable()
		{
			return this.isAvailable;
		}

		public override void ReleaseItem()
		{
			this.isAvailable = true;
			this.gameObject.SetActive(false);

			if (this.pool.IsNotNull())
			{
				// worldPositionStays is false, so the local position, rotation and scale are kept
				// under the pool.
				this.transform.SetParent(this.pool.transform, false);
			}
			
			if (this.resetResettables)
			{
				PoolItemGameObject.staticList.Clear();
				this.GetComponentsInChildren(true, PoolItemGameObject.staticList);
				for (int i = 0; i < PoolItemGameObject.staticList.Count; ++i)
				{
					PoolItemGameObject.staticList[i].ResetPoolItem();
				}

				PoolItemGameObject.staticList.Clear();
				this.GetComponents(PoolItemGameObject.staticList);
				for (int i = 0; i < PoolItemGameObject.staticList.Count; ++i)
				{
					PoolItemGameObject.staticList[i].ResetPoolItem();
				}

				PoolItemGameObject.staticList.Clear();
			}
		}
	}
}
