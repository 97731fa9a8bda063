/*
 * Counts down to a target DateTime and shows the time left as localized day, hour or minute text.
 * OnInitialize turns the target into a TimeSpan from the local current time and builds the three
 * keys. Update then subtracts each frame's elapsed milliseconds, rewrites the text and deactivates
 * the GameObject once the span's seconds component turns negative.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.Data;
using TMPro;
using UnityEngine;
using Pelsara.Framework.Localization.UI;

namespace Pelsara.UI.Widgets.Generic
{
    public class TimerDisplay : DataVisualizer<DateTime>
    {
        private const string TIMER_LOCALIZATION = "timer-{0}";
        private LocalizationKey dayKey;
        private LocalizationKey hourkey;
        private LocalizationKey minuteKey;

        [SerializeField]
        private TextMeshProUGUI timerText;

        [SerializeField]
        private string timerSubkey = "reset";

        private TimeSpan timeSpan;

        /// <summary>
        /// With the default subkey this gives "timer-reset", so the keys become "timer-reset-day",
        /// "timer-reset-hour" and "timer-reset-minute".
        /// </summary>
        private string TimerKey
        {
            get
            {
                return string.Format(TIMER_LOCALIZATION, timerSubkey);
            }
        }

        protected override void OnDisplay()
        {
            // Seconds is only the seconds component: −0.5 s gives 0 and −1.2 s gives −1, so a span
            // just under zero is not hidden yet.
            if (timeSpan.Seconds < 0)
            {
                gameObject.SetActive(false);
                return;
            }
        }

        private void Update()
        {
            // Rounds the frame time to whole milliseconds; 16.7 ms becomes 17.
            timeSpan -= new TimeSpan(0, 0, 0, 0, Mathf.RoundToInt(Time.deltaTime * 1000));
            timerText.text = GetRemainingTimeString(timeSpan);

            if (timeSpan.Seconds < 0)
            {
                gameObject.SetActive(false);
            }
        }

        protected override void OnInitialize(DateTime item)
        {
            timeSpan = item - DateTime.Now;
            dayKey = new LocalizationKey(TimerKey + "-day", new LocalizationParameterDelegate[0]);
            hourkey = new LocalizationKey(TimerKey + "-hour", new LocalizationParameterDelegate[0]);
            minuteKey = new LocalizationKey(TimerKey + "-minute", new LocalizationParameterDelegate[0]);
        }

        /// <summary>
        /// Each unit shows its whole count plus one. 1 day 5 hours shows 2 days, and 2 hours 30
        /// minutes shows 3 hours. Under one full minute, such as 45 seconds, returns an empty
        /// string.
        /// </summary>
        private string GetRemainingTimeString(TimeSpan remainingTime)
        {
            //We show the remaining days, counting the current day
            if (remainingTime.Days > 0)
            {
                return string.Format(dayKey.Localize(), remainingTime.Days + 1);
            }

            //We show the remaining hours, counting the current hour
            if (remainingTime.Hours > 0)
            {
                return string.Format(hourkey.Localize(), remainingTime.Hours + 1);
            }

            //We show the remaining minutes, counting the current minute
            if (remainingTime.Minutes > 0)
            {
                return string.Format(minuteKey.Localize(), remainingTime.Minutes + 1);
            }

            return string.Empty;
        }
    }
}
