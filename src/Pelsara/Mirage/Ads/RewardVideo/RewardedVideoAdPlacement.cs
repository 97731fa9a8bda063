/*
 * An asset holding the placement id that is passed to the ad network.
 */
using UnityEngine;

namespace Pelsara.Mirage.Ads.RewardVideo
{
	public class RewardedVideoAdPlacement : ScriptableObject
	{
		[SerializeField]
		private string placementId = null;

		public string PlacementId
		{
			get { return placementId; }
		}
	}
}
