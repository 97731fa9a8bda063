/*
 * Tracks a counted achievement. The current count lives in currentValue and is stored, together
 * with the completion fraction, in the inherited data. SetValue and IncreaseValue turn the count
 * into a fraction of targetValue. SetProgress reports and saves that fraction, and Save writes the
 * count into data before the base save.
 */
namespace Pelsara.Mirage.GameActivities
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Basic acheviement with progress laws. The progress is saved on the user device. 
    /// </summary>
    public class CountableAchievement : Achievement
    {
        protected int currentValue;

        [SerializeField]
        protected int targetValue;

        public override void Initialize()
        {
            base.Initialize();

            // When only a percentage was stored, the count is rebuilt from it and truncated; for
            // example, a targetValue of 7 and 0.5 give 3.
            if (data.Count == 0 && data.percentCompleted > 0)
            {
                int value = (int) (targetValue*data.percentCompleted);
                if (value > data.Count)
                    data.Count = value;
            }

            if (data.Count > currentValue)
            {
                currentValue = data.Count;
            }
            currentValue = data.Count;
        }

        public void SetValue(int value)
        {
            currentValue = value;
            // The cast makes this a float division, so 3 out of 10 gives 0.3.
            SetProgress((float) currentValue/targetValue);
        }

        /// <summary>
        /// When called directly, for example by subclasses, this changes the fraction without
        /// changing currentValue, which Save still writes as the count.
        /// </summary>
        public void SetProgress(float progress)
        {
            data.percentCompleted = progress;
            data.ReportProgress(null);
            Save();
        }

        protected override void Save()
        {
            data.Count = currentValue;
            base.Save();
        }

        public void IncreaseValue(int value)
        {
            SetValue(currentValue + value);
        }
    }
}
