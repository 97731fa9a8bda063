using System;

namespace Pelsara.Framework.Enums
{
	/// <summary>
	/// Sets how the editor shows an enum item field.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class EnumEditorOptionsAttribute : Attribute
	{
		/// <summary>
		/// Both default to false when the attribute does not set them.
		/// </summary>
		public bool ShowFindReferencesButton { get; set; }

		public bool ShowAddButton { get; set; }
	}
}
