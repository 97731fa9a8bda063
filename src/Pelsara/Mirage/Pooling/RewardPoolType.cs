/*
 * Declares no members, so only the zero value of this type exists.
 */
namespace Pelsara.Mirage.Pooling
{
	public enum RewardPoolType
	{
	}
}
