// Stand-in for the rewarded-video ad network SDK behind RewardedVideoManager (the client's code does not name the network): an ad is always loaded, "plays" for a few seconds of frame time and is reported watched.
using System;
using UnityEngine;

namespace AdNetwork
{
	public static class RewardedVideoAd
	{
		public static float Duration = 3f;

		static float remaining;
		static Action<bool> finished;

		public static bool IsShowing
		{
			get { return finished != null; }
		}

		public static bool IsReady(string placementId)
		{
			return !IsShowing;
		}

		public static void Show(string placementId, Action<bool> onFinished)
		{
			if (IsShowing)
			{
				onFinished(false);
				return;
			}

			Debug.Log("[AdNetwork] showing rewarded video for " + placementId);
			finished = onFinished;
			remaining = Duration;
			EngineLoop.OnAfterFrameEvent += Play;
		}

		static void Play()
		{
			remaining -= Time.unscaledDeltaTime;
			if (remaining > 0f)
			{
				return;
			}

			EngineLoop.OnAfterFrameEvent -= Play;
			Action<bool> callback = finished;
			finished = null;
			Debug.Log("[AdNetwork] rewarded video watched");
			callback(true);
		}
	}
}
