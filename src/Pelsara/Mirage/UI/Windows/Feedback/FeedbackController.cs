/*
 * Decides whether to ask the player for feedback by keeping FeedbackData as JSON in PlayerPrefs,
 * recording each distinct day the check runs and dropping old days. AskedForReview marks the
 * question as done, and relies on data loaded by an earlier ShouldAskFeedback call.
 */
using System;
using Pelsara.Framework.External;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Feedback
{
	public class FeedbackController
	{
		#region Constants

		private const string PLAYERPREF_DATA_KEY = "FEEDBACK_DATA_JSON";

		#endregion

		private FeedbackData data;

		public bool ShouldAskFeedback(int numberOfActiveDaysNeeded, int checkPeriodDays)
		{
			LoadData();
			if(data.feedbackHasBeenAsked)
			{
				return false;
			}
			
			if(data.askForFeedback)
			{
				return true;
			}
			
			// This flag is true when today is already recorded, so each calendar day is stored at
			// most once.
			bool addStartupDate = false;
			for(int i = 0; i < data.startupDates.Count; i++)
			{
				if(data.startupDates[i].Date == System.DateTime.Now.Date)
				{
					addStartupDate = true;
				}
			}
			if(!addStartupDate)
			{
				data.startupDates.Add(System.DateTime.Now);
			}
			
			for(int i = data.startupDates.Count - 1; i >= 0; i--)
			{
				DateTime startupDate = data.startupDates[i];
				// Days truncates, so with a period of 7 a date that is 7 days 23 hours old is
				// kept.
				if((System.DateTime.Now - startupDate).Days > checkPeriodDays)
				{
					data.startupDates.RemoveAt(i);
				}
			}
			
			// For example, needing 3 days in 7: a first startup 8 days ago and 3 recorded days
			// within the window give true.
			data.askForFeedback = (System.DateTime.Now - data.firstStartupDate).Days >= checkPeriodDays
				&& data.startupDates.Count >= numberOfActiveDaysNeeded;
			
			SaveData();
			return data.askForFeedback;
		}


		#region Loading / Saving

		private void LoadData()
		{
			string feedbackDataJson = PlayerPrefs.GetString(PLAYERPREF_DATA_KEY, string.Empty);
			data = FeedbackData.FromJson(feedbackDataJson);
		}

		private void SaveData()
		{
			PlayerPrefs.SetString(PLAYERPREF_DATA_KEY, data.ToJson());
		}

		public void AskedForReview()
		{
			data.feedbackHasBeenAsked = true;
			SaveData();
		}

		#endregion

	}
}
