/*
 * Subclass of HideIfAttribute that adds no behavior; both constructors pass straight through to
 * the conditional base.
 */
#region Using directives

#endregion

namespace Pelsara.Framework.Attributes
{
	public class HideAttribute : HideIfAttribute
	{
		public HideAttribute()
			: base()
		{

		}

		public HideAttribute(string dependingOnField, bool whenTrue)
			: base(dependingOnField, whenTrue)
		{

		}
	}
}
