/*
 * A resource tied to the serialized type name "soft".
 */
namespace Pelsara.Mirage.Resources
{
	[ResourceTypeForSerializedType("soft")]
	public class Gold : Resource
	{
		public Gold(int amount) : base(amount)
		{
		}
	}
}
