/*
 * Kinds of reward that Reward subclasses report through RewardType.
 */
namespace Pelsara.Mirage.Rewards
{
	public enum RewardType
	{
		Victory,
		Defeat,
		Rank,
		Cards,
		Pack,
		Gold,
		Gems,
		Wildcards
	}
}
