/*
 * A resource tied to the serialized type name "hard".
 */
namespace Pelsara.Mirage.Resources
{
	[ResourceTypeForSerializedType("hard")]
	public class Gems : Resource
	{
		public Gems(int amount) : base(amount)
		{
		}
	}
}
