namespace Pelsara.Framework.TweakPanel
{
	using System;

	/// <summary>
	/// Shows the fields and actions of a class in the tweak panel, under a category.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class TweakableClassAttribute : Attribute
	{
		/// <summary>
		/// Fixed at construction; null or empty names are stored as given.
		/// </summary>
		private readonly string categoryName;

		public TweakableClassAttribute(string categoryName)
		{
			this.categoryName = categoryName;
		}

		/// <summary>
		/// Read-only; the only way to set it is the constructor argument.
		/// </summary>
		public string CategoryName
		{
			get { return categoryName; }
		}

		/// <summary>
		/// The name of a property whose value titles the instance in the panel.
		/// </summary>
		public string TitleProperty { get; set; }
	}
}
