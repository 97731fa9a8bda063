/*
 * Holds one prefab's idle instances on a stack. Spawn reuses or creates a member and then calls
 * IOnSpawn; Despawn calls IOnDespawn and pushes the member back; Create tags each new member with
 * this pool and calls IOnPool once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Pooling
{
	/// <summary>
	/// The inactive instances of one prefab.
	/// </summary>
	internal class Pool
	{
		private readonly GameObject prefab;
		private readonly Stack<PoolMember> inactive = new Stack<PoolMember>();

		public Pool(GameObject prefab)
		{
			this.prefab = prefab;
		}

		public PoolMember Spawn(Vector3 position, Quaternion rotation)
		{
			PoolMember member = null;
			// Members destroyed while idle compare equal to null in Unity, so they are popped and
			// dropped until a live one turns up or the stack is empty.
			while (member == null && inactive.Count > 0)
			{
				member = inactive.Pop();
			}

			if (member == null)
			{
				member = Create(position, rotation);
			}
			else
			{
				member.transform.position = position;
				member.transform.rotation = rotation;
			}

			// Activated first so IOnSpawn listeners run on an active object; the true argument
			// also finds inactive children.
			member.gameObject.SetActive(true);
			IOnSpawn[] listeners = member.GetComponentsInChildren<IOnSpawn>(true);
			for (int i = 0; i < listeners.Length; i++)
			{
				listeners[i].OnSpawn();
			}
			return member;
		}

		public void Despawn(PoolMember member)
		{
			// An inactive member counts as already despawned, so a second Despawn neither reruns
			// the listeners nor pushes the member twice.
			if (!member.gameObject.activeSelf)
			{
				return;
			}

			IOnDespawn[] listeners = member.GetComponentsInChildren<IOnDespawn>(true);
			for (int i = 0; i < listeners.Length; i++)
			{
				listeners[i].OnDespawn();
			}
			member.gameObject.SetActive(false);
			// Detached from its parent so that destroying the parent does not destroy the idle
			// instance.
			member.transform.SetParent(null, false);
			inactive.Push(member);
		}

		public void Preload(int amount)
		{
			// Tops up rather than adds: with 2 idle members and amount 5, three are created; with
			// 6 idle, none are.
			for (int i = inactive.Count; i < amount; i++)
			{
				PoolMember member = Create(prefab.transform.position, prefab.transform.rotation);
				member.gameObject.SetActive(false);
				inactive.Push(member);
			}
		}

		private PoolMember Create(Vector3 position, Quaternion rotation)
		{
			GameObject instance = Object.Instantiate(prefab, position, rotation);
			instance.name = prefab.name;
			PoolMember member = instance.GetComponent<PoolMember>();
			if (member == null)
			{
				member = instance.AddComponent<PoolMember>();
			}
			// Set so that SimplePool.Despawn can find this pool from the instance.
			member.pool = this;

			IOnPool[] listeners = instance.GetComponentsInChildren<IOnPool>(true);
			for (int i = 0; i < listeners.Length; i++)
			{
				listeners[i].OnPool();
			}
			return member;
		}
	}
}
