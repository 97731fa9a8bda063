/*
 * Drives a free reward button with an 8-hour cooldown. A valid rewarded video stores the server
 * time and a claimed flag in PlayerPrefs and requests a reward from the multiplayer service, whose
 * answer is shown as a ProgressReward. While the window is shown, a routine checks every second
 * and either shows a countdown on a disabled button or re-enables the button once the cooldown
 * runs out.
 */
using UnityEngine;
using TMPro;
using Pelsara.Mirage.Ads.RewardVideo;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using UnityEngine.UI;
using Pelsara.Mirage.Timers;
using System;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.UI.Windows.RewardDisplay;

namespace Pelsara.Mirage.UI.Windows
{
	[RequireComponent(typeof(Button))]
	public class FreeRewardButton : MonoBehaviour, IOnWindowHide, IOnWindowShow, IOnWindowInitialized
	{
		#region Constants

		private const int FREE_REWARD_EVERY_X_HOURS = 8;
		private const int SECONDS_IN_HOUR = 3600;

		#endregion

		#region Editor

		[SerializeField]
		private Button button;

		[SerializeField]
		private TextMeshProUGUI timerText;

		[SerializeField]
		private TextMeshProUGUI freeRewardText;
		
		#endregion
		
		private ServiceReference<TimerService> timerService = new ServiceReference<TimerService>();
		private ServiceReference<MultiplayerService> multiplayerService = new ServiceReference<MultiplayerService>();

		/// <summary>
		/// Stored as a string of ticks; with nothing stored, the current server time is returned,
		/// so the elapsed time reads as zero.
		/// </summary>
		private long LastObtainedTime
		{
			get
			{
				string key = PlayerPrefs.GetString("LAST_OBTAINED_TIME", string.Empty);
				if(string.IsNullOrEmpty(key))
				{
					return timerService.Reference.CurrentServerTime.Ticks;
				}
				return Convert.ToInt64(Convert.ToDouble(key));
			}
			set
			{
				PlayerPrefs.SetString("LAST_OBTAINED_TIME", value.ToString());
			}
		}

		private bool gotTodayReward
		{
			get
			{
				return (PlayerPrefs.GetInt("FAKE_REWARD", 0) == 1);
			}
			set
			{
				PlayerPrefs.SetInt("FAKE_REWARD", value ? 1 : 0);
			}
		}

		private bool ready = false;
		private bool isRewardAvailable = false;
		private Routine rewardRoutine;
		
		public void OnWindowInitialized(Window window)
		{
			button.onClick.AddListener(OnClickButton);			
		}
		
		private void OnDestroy()
		{
			button.onClick.RemoveAllListeners();
		}
		
		private void OnClickButton()
		{
		}

		private void OnRewardReceived(UserDataUpdate obj)
		{
			ProgressReward progressReward = new ProgressReward(obj);
			progressReward.SetReturnToPreviousScreen(true);
			progressReward.Show();
			// The callback removes itself, so each sent request shows one reward.
			multiplayerService.Reference.GetListener<ReceiveRewardListener>().RemoveCallback(OnRewardReceived);
		}

		private void OnRewardedVideoCallback(bool valid, AdUnavailabilityReason feedback)
		{
			Debug.Log("FreeRewardButton :: OnRewardedVideoCallback :: " + valid + " -> " + feedback);
			if(valid)
			{
				// The listener is registered before the request is sent, and OnRewardReceived
				// removes it after one reward.
				multiplayerService.Reference.GetListener<ReceiveRewardListener>().AddCallback(OnRewardReceived);
				LastObtainedTime = timerService.Reference.CurrentServerTime.Ticks;
				gotTodayReward = true;
				isRewardAvailable = false;
				multiplayerService.Reference.SendGetReward("test-reward");
			}
		}

		private TimeSpan GetRemainingTime()
		{
			// For example, a reward obtained 3 hours ago leaves 28800 minus 10800 seconds, which
			// is 18000 seconds or five hours.
			long differenceTicks = timerService.Reference.CurrentServerTime.Ticks - LastObtainedTime;
			TimeSpan difference = new TimeSpan(differenceTicks);
			// At 8 hours or more, or when ready is set, no time remains.
			if(difference.TotalHours >= FREE_REWARD_EVERY_X_HOURS || ready)
			{
				return new TimeSpan (0);
			}

			double remainingSeconds = (SECONDS_IN_HOUR * FREE_REWARD_EVERY_X_HOURS) - difference.TotalSeconds;
			return TimeSpan.FromSeconds(remainingSeconds);
		}
		
		public void OnWindowShow()
		{
			// The routine runs only when this object itself is active; OnWindowHide stops it.
			if(gameObject.activeSelf)
			{
				rewardRoutine = Routine.Start(RewardCheckIEnumerator(), this);
			}
		}

		private System.Collections.IEnumerator RewardCheckIEnumerator()
		{
			while(true)
			{
				TimeSpan remainingTime = GetRemainingTime();
				if(gotTodayReward)
				{
					button.interactable = false;
					timerText.gameObject.SetActive(true);
					timerText.text = string.Format ("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
					freeRewardText.gameObject.SetActive(false);
					// Once the countdown reaches zero the flag clears, so the next tick re-enables
					// the button.
					if(remainingTime.TotalSeconds <= 0)
					{
						gotTodayReward = false;
					}
				}
				else
				{
					freeRewardText.gameObject.SetActive(true);
					button.interactable = true;
					timerText.gameObject.SetActive(false);
				}
				yield return new WaitForSeconds(1);
			}
		}

		public void OnWindowHide()
		{
			if(rewardRoutine != null)
			{
				rewardRoutine.Stop();
			}
		}
	}
}
