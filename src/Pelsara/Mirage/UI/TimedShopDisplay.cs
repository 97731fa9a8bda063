/*
 * Counts down to a shop offer's timestamp, shows the time left as hours:minutes:seconds, and
 * deactivates its object once the countdown has run past zero.
 */
using System;
using Pelsara.Mirage.Rewards;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI
{
    public class TimedShopDisplay : DataVisualizer<ShopOffer>
    {
        #pragma warning disable CS0618
        [SerializeField] private Text timerText;
        private TimeSpan timeSpan;

        protected override void OnDisplay()
		{
            if (timeSpan.Seconds < 0)
            {
                gameObject.SetActive(false);
                return;
            }
		}

        void Update()
        {
            // Subtracts each frame's delta in whole milliseconds, so a 0.016 s frame removes 16
            // ms.
            timeSpan -= new TimeSpan(0, 0, 0, 0, Mathf.RoundToInt(Time.deltaTime * 1000f));
            // Hours come from TotalHours, so 26 hours left shows as 26, not 02.
            timerText.text = string.Format("{0}:{1}:{2}", ((int)timeSpan.TotalHours).ToString("D2"), timeSpan.Minutes.ToString("D2"),
                                           timeSpan.Seconds.ToString("D2"));
            if (timeSpan.Seconds < 0)
                gameObject.SetActive(false);
        }

        protected override void OnInitialize(ShopOffer item)
		{
			timeSpan = item.timeStamp - DateTime.Now;
		}
    }
}
