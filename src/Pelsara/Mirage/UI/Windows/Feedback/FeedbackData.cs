/*
 * Holds the persisted feedback state; FromJson returns a fresh instance, with its first startup
 * set to now, when the string is empty or cannot be parsed, so a missing save counts as a first
 * start.
 */
using System.Collections.Generic;
using System;
using Pelsara.Framework.External;

namespace Pelsara.Mirage.UI.Windows.Feedback
{
	public class FeedbackData
	{
        public DateTime firstStartupDate;
		public bool askForFeedback;
		public bool feedbackHasBeenAsked;

        public List<DateTime> startupDates = new List<DateTime>();
		
		public FeedbackData()
		{
			firstStartupDate = System.DateTime.Now;
		}

		#region Serialization
		
		public static FeedbackData FromJson(string json)
		{
			FeedbackData data = new FeedbackData();
			bool success = string.IsNullOrEmpty(json) ? false : JsonWrapperExt.FromJson(json, ref data);
			if(!success)
			{
				data = new FeedbackData();
			}
			return data;
		}
		
		public string ToJson()
		{
			return JsonWrapperExt.ToJson(this);
		}
		
		#endregion
	}
}
