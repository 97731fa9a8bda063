using System;
using UnityEngine;

namespace Pelsara.Framework.Enums
{
	/// <summary>
	/// One value of an <see cref="Enum{T}"/>: an asset with a name, a place in the order and a guid by which it is found.
	/// </summary>
	public class EnumItem : ScriptableObject, IComparable<EnumItem>
	{
		[SerializeField] protected int order;
		[SerializeField] private string guid;

		internal string Guid
		{
			get { return guid; }
		}

		public int CompareTo(EnumItem other)
		{
			if (other == null)
			{
				return 1;
			}
			return order.CompareTo(other.order);
		}
	}
}
