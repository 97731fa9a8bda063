/*
 * Shows rewarded videos through one lazily created manager and reports the outcome as a promise.
 * The promise is resolved when the video was watched, and rejected when no ad was ready or the
 * video was not finished.
 */
using System;
using AdNetwork;
using Promises;

namespace Pelsara.Mirage.Ads.RewardVideo
{
	public class RewardedVideoManager
	{
		static RewardedVideoManager instance;

		public event Action OnRewardedVideoStarted;

		public static RewardedVideoManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new RewardedVideoManager();
				}
				return instance;
			}
		}

		public bool IsAvailable(RewardedVideoAdPlacement placement)
		{
			return placement != null && RewardedVideoAd.IsReady(placement.PlacementId);
		}

		public IPromise ShowRewardedVideo(RewardedVideoAdPlacement placement)
		{
			Promise promise = new Promise();

			// A missing placement also rejects with reason NotReady, before the start event fires.
			if (!IsAvailable(placement))
			{
				promise.Reject(new Exception("Rewarded video unavailable: " + AdUnavailabilityReason.NotReady));
				return promise;
			}

			// Raised only when a video is actually shown.
			OnRewardedVideoStarted.Dispatch();

			RewardedVideoAd.Show(placement.PlacementId, watched =>
			{
				if (watched)
				{
					promise.Resolve();
				}
				else
				{
					promise.Reject(new Exception("Rewarded video unavailable: " + AdUnavailabilityReason.NotCompleted));
				}
			});

			return promise;
		}
	}
}
