/*
 * Fixed record of a target, a callback and a label. ReflectiveTweakPanel stores these per target
 * and builds a button from them when it lists that target.
 */
namespace Pelsara.Framework.TweakPanel
{
	using System;

	/// <summary>
	/// A registered tweak action
	/// </summary>
	public class TweakAction
	{
		public readonly object Target;

		public readonly Action Action;

		public readonly string Name;

		public TweakAction(object target, Action action, string name)
		{
			this.Target = target;
			this.Action = action;
			this.Name = name;
		}
	}
}
