using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Framework.Enums
{
	/// <summary>
	/// An asset listing the items of an extendable enum.
	/// The one asset of each enum lies in the Resources folder "Enums" (see <see cref="EnumRegistry"/>).
	/// </summary>
	public class Enum<T> : ScriptableObject, IEnumerable<T>, IEnumAsset where T : EnumItem
	{
		private static Enum<T> values;

		[SerializeField] private string guid;
		[SerializeField] private List<T> items = new List<T>();

		public static Enum<T> Values
		{
			get
			{
				if (values == null)
				{
					values = EnumRegistry.FindEnum<Enum<T>>();
				}
				return values;
			}
		}

		string IEnumAsset.Guid
		{
			get { return guid; }
		}

		public int Count
		{
			get { return items.Count; }
		}

		public T this[int index]
		{
			get { return items[index]; }
		}

		public static T GetEnumItemByName(string name)
		{
			if (Values == null)
			{
				return null;
			}
			return Values.items.Find(item => item.name == name);
		}

		public T GetEnumItem(string itemGuid)
		{
			return items.Find(item => item.Guid == itemGuid);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
