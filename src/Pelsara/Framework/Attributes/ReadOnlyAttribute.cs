/*
 * Conditional attribute variant with no state of its own; its constructors forward to
 * ConditionalAttribute.
 */
namespace Pelsara.Framework.Attributes
{
	public class ReadOnlyAttribute : ConditionalAttribute
	{
		public ReadOnlyAttribute()
			: base()
		{

		}

		public ReadOnlyAttribute(string dependingOnField, bool whenTrue)
			: base(dependingOnField, whenTrue)
		{

		}
	}
}
