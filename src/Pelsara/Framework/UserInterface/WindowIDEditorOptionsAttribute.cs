/*
 * Attribute for at most one use per field that carries a WindowID editor option;
 * CanShowAsReference starts as true unless set in the usage.
 */
using System;

namespace Pelsara.Framework.UserInterface
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class WindowIDEditorOptionsAttribute : System.Attribute
	{
		bool canShowAsReference = true;

		public bool CanShowAsReference
		{
			get { return canShowAsReference; }
			set { canShowAsReference = value; }
		}

		public WindowIDEditorOptionsAttribute()
		{
		}
	}
}
