namespace Pelsara.Framework.TweakPanel
{
	using System;

	/// <summary>
	/// Shows a field in the tweak panel.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class TweakableFieldAttribute : Attribute
	{
		private readonly TweakFlag flag;

		/// <summary>
		/// The flag is fixed here; only IsReadOnly can be set afterwards, as a named argument.
		/// </summary>
		public TweakableFieldAttribute(TweakFlag flag)
		{
			this.flag = flag;
		}

		public bool IsReadOnly { get; set; }
	}
}
