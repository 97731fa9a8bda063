/*
 * Inspector property attribute that carries a deprecation message, falling back to a fixed default
 * text when the parameterless constructor is used.
 */
#region Using directives

using UnityEngine;

#endregion

namespace Pelsara.Framework.Attributes
{
	public class DeprecatedAttribute : PropertyAttribute
	{
		private const string DEFAULT_MESSAGE = "This script is deprecated. Please remove it from all objects that use it and delete the script.";

		private string message;

		public DeprecatedAttribute(string message)
		{
			this.message = message;
		}

		public DeprecatedAttribute()
		{
			this.message = DEFAULT_MESSAGE;
		}

		public string Message
		{
			get { return this.message; }
		}
	}
}
