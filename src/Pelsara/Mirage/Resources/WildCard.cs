/*
 * A resource tied to the serialized type name "wildcards".
 */
namespace Pelsara.Mirage.Resources
{
	[ResourceTypeForSerializedType("wildcards")]
	public class WildCard : Resource
	{
		public WildCard(int amount) : base(amount)
		{
		}
	}
}
