/*
 * Inspector property attribute holding the name of a field to check and the boolean value of that
 * field that triggers it.
 */
#region Using directives

using UnityEngine;

#endregion

namespace Pelsara.Framework.Attributes
{
	public class ConditionalAttribute : PropertyAttribute
	{
		private string dependingOnField;
		private bool whenTrue;

		/// <summary>
		/// With no depending field, the name stays null and the flag is false.
		/// </summary>
		public ConditionalAttribute()
		{
			this.dependingOnField = null;
		}

		public ConditionalAttribute(string dependingOnField, bool whenTrue)
		{
			this.dependingOnField = dependingOnField;
			this.whenTrue = whenTrue;
		}

		public string DependingOnField
		{
			get { return this.dependingOnField; }
		}

		public bool WhenTrue
		{
			get { return this.whenTrue; }
		}
	}
}
