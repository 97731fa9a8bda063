/*
 * Inspector property attribute that names collection elements and has a settable start index
 * offset, which is zero unless assigned.
 */
using UnityEngine;

namespace Pelsara.Framework.Attributes
{
	public class ElementNameAttribute : PropertyAttribute
	{
		private string name;
		private int startIndexOffset;

		public ElementNameAttribute(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get {return this.name; }
		}

		public int StartIndexOffset
		{
			get { return this.startIndexOffset; }
			set { this.startIndexOffset = value; }
		}
	}
}
