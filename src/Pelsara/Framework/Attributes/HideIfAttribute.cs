/*
 * Conditional attribute variant whose constructors forward unchanged to ConditionalAttribute,
 * adding no state of its own.
 */
#region Using directives

#endregion

namespace Pelsara.Framework.Attributes
{
	public class HideIfAttribute : ConditionalAttribute
	{
		public HideIfAttribute()
			:base()
		{

		}

		public HideIfAttribute(string dependingOnField, bool whenTrue)
			:base(dependingOnField, whenTrue)
		{

		}
	}
}
