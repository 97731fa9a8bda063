/*
 * Component that loads and saves one platform achievement's progress in PlayerPrefs. Initialize
 * picks the achievement id for the running bundle and platform, derives the save key from it, and
 * loads saved data or starts fresh. Pausing or quitting then writes the data as JSON and reports
 * its progress to the game activities service. Initialize must run before a pause or quit, since
 * Save uses data and saveKey.
 */
using Pelsara.Framework.External;
using System;
using UnityEngine;
using UnityEngine.Analytics;

namespace Pelsara.Mirage.GameActivities
{
    public class Achievement: MonoBehaviour
    {
        [Serializable]
        private struct AchievementIDReference
        {
            public string bundleIdentifier;
            public string iOSAchievementID;
            public string AndroidAchievementID;
        }

        [SerializeField]
        private AchievementIDReference[] achievementIDReference;
        string saveKey;
        string achievementID;
        protected AchievementData data;

        public AchievementData Data
        {
            get { return data; }
        }

        public virtual void Initialize()
        {
            achievementID = GetAchievementID();
            saveKey = "Achievement_" + achievementID;

            LoadData();
        }

        void LoadData()
        {
            bool deserializeSuccess = false;
            var dataString = PlayerPrefs.GetString(saveKey,string.Empty);
            if (!string.IsNullOrEmpty(dataString))
            {
                deserializeSuccess = JsonWrapperExt.FromJson<AchievementData>(dataString, ref data);
            }

            // Fresh data also replaces a stored string that failed to parse.
            if (data == null || !deserializeSuccess)
            {
                data = new AchievementData(achievementID);
            }
        }

        string GetAchievementID()
        {
            // The first entry matching the running bundle identifier wins. Android uses its own id
            // and every other platform uses the iOS id; no match gives an empty id.
            for (int i = 0; i < achievementIDReference.Length; i++)
            {
                var achievement = achievementIDReference[i];
                if (achievement.bundleIdentifier == Application.bundleIdentifier)
                    return Application.platform == RuntimePlatform.Android ? achievement.AndroidAchievementID : achievement.iOSAchievementID;
            }

            return string.Empty;
        }

        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
                Save();
        }

        private void OnApplicationQuit()
        {
            Save();
        }

        protected virtual void Save()
        {
            var json = JsonWrapperExt.ToJson(data, true);
            PlayerPrefs.SetString(saveKey, json);

            data.ReportProgress((bool _) => { });
        }
    }
}
