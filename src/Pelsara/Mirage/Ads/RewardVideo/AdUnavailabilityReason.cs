/*
 * Why a rewarded video could not be shown, used in rejection messages.
 */
namespace Pelsara.Mirage.Ads.RewardVideo
{
	public enum AdUnavailabilityReason
	{
		None,
		NotReady,
		NotCompleted
	}
}
