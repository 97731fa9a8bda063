using System.Collections.Generic;
using Pelsara.Framework.Routines;
using UnityEngine;

namespace Pelsara.Pooling
{
	/// <summary>
	/// Reuses instances of prefabs instead of instantiating and destroying them.
	/// Prefabs can also be spawned by a type (an enum value) that a <see cref="BasePoolController{TData,TEnum}"/> has registered.
	/// </summary>
	public static class SimplePool
	{
		private static readonly Dictionary<GameObject, Pool> pools = new Dictionary<GameObject, Pool>();
		private static readonly Dictionary<object, GameObject> prefabsByType = new Dictionary<object, GameObject>();

		public static GameObject Spawn(GameObject prefab)
		{
			PoolMember member = GetPool(prefab).Spawn(prefab.transform.position, prefab.transform.rotation);
			return member.gameObject;
		}

		public static PoolMember SpawnType<T>(T type)
		{
			GameObject prefab = GetPrefab(type);
			return GetPool(prefab).Spawn(prefab.transform.position, prefab.transform.rotation);
		}

		public static PoolMember SpawnType<T>(T type, Vector3 position)
		{
			GameObject prefab = GetPrefab(type);
			return GetPool(prefab).Spawn(position, prefab.transform.rotation);
		}

		public static PoolMember SpawnType<T>(T type, Vector3 position, Quaternion rotation)
		{
			return GetPool(GetPrefab(type)).Spawn(position, rotation);
		}

		/// <summary>
		/// Spawns and, when <paramref name="despawnTime"/> is above zero, despawns again after that many seconds.
		/// </summary>
		public static PoolMember SpawnType<T>(T type, Vector3 position, Quaternion rotation, float despawnTime)
		{
			PoolMember member = SpawnType(type, position, rotation);
			if (despawnTime > 0f)
			{
				Routine.WaitForSeconds(member, despawnTime, member.Despawn);
			}
			return member;
		}

		public static void Despawn(PoolMember member)
		{
			Despawn(member.gameObject);
		}

		/// <summary>
		/// Returns a spawned object to its pool; an object that was not spawned from a pool is destroyed.
		/// </summary>
		public static void Despawn(GameObject instance)
		{
			PoolMember member = instance.GetComponent<PoolMember>();
			if (member == null || member.pool == null)
			{
				Object.Destroy(instance);
				return;
			}
			member.pool.Despawn(member);
		}

		internal static void AddType(object type, GameObject prefab)
		{
			prefabsByType[type] = prefab;
		}

		internal static void RemoveType(object type)
		{
			prefabsByType.Remove(type);
		}

		internal static void Preload(GameObject prefab, int amount)
		{
			GetPool(prefab).Preload(amount);
		}

		private static GameObject GetPrefab(object type)
		{
			GameObject prefab;
			if (!prefabsByType.TryGetValue(type, out prefab))
			{
				throw new KeyNotFoundException("No pool controller holds a prefab for " + type.GetType().Name + "." + type);
			}
			return prefab;
		}

		private static Pool GetPool(GameObject prefab)
		{
			Pool pool;
			if (!pools.TryGetValue(prefab, out pool))
			{
				pool = new Pool(prefab);
				pools.Add(prefab, pool);
			}
			return pool;
		}
	}
}
