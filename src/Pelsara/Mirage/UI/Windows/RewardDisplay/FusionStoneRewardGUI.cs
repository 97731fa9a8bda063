/*
 * Numeric reward display that uses CountableRewardGUI's inherited behavior unchanged.
 */
namespace Pelsara.Mirage.UI.Windows.RewardDisplay
{
	public class FusionStoneRewardGUI : CountableRewardGUI
	{
	}
}
