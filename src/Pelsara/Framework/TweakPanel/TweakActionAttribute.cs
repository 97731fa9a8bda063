namespace Pelsara.Framework.TweakPanel
{
	using System;

	using UnityEngine.Scripting;

	/// <summary>
	/// Marks a method that the tweak panel shows as a button calling it with no arguments. It
	/// derives from PreserveAttribute, so code stripping keeps the method.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Method, AllowMultiple = false)]
	public class TweakActionAttribute : PreserveAttribute
	{
	}
}
