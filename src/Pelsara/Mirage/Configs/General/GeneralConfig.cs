/*
 * Static string-to-string settings table, filled once from the server startup data. Its typed
 * getters build keys from fixed names and lowercased rarity and level values. Reads before
 * Initialize see an empty table, so they log a missing key and return the default. Missing or
 * unparsable values never throw: ints fall back to a default, strings to null, and bools report
 * failure through the return value.
 */
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Multiplayer;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Mirage.Configs.General
{
    public static class GeneralConfig
    {
        static Dictionary<string, string> valuePerKey = new Dictionary<string, string>();
        static bool initialized = false;

        public static void Initialize(ServerStartupData startupData)
        {
            // A second call only warns; the first data stays in place.
            if (initialized)
            {
                Debug.LogWarning("The config was already initialized.");
                return;
            }
            valuePerKey = startupData.GeneralConfig;
            initialized = true;
        }

        public static int GetTargetExperience(Rarity rarity, int level)
        {
            // Example: Rarity.Epic at level 3 reads the key card-exp-required-epic-level-3.
            return GetIntFromConfig(string.Format("card-exp-required-{0}-level-{1}", rarity.ToString().ToLower(), level));
        }
        public static int GetLevelupCost(Rarity rarity, int level)
        {
            return GetIntFromConfig(string.Format("card-currency-required-{0}-level-{1}", rarity.ToString().ToLower(), level));
        }
        public static int GetTimerCountdown()
        {
            // The turn timer reads the fixed speedy variant key.
            return GetIntFromConfig("match-turn-timeout-speedy");
        }
        public static int GetFuseRatio(Rarity rarity)
        {
            return GetIntFromConfig(string.Format("card-fusion-ratio-{0}", rarity.ToString().ToLower()));
        }
        public static int GetUnlockCost(Rarity rarity)
        {
            return GetIntFromConfig(string.Format("wildcard-required-{0}", rarity.ToString().ToLower()));
        }
        public static int GetDeckSize()
        {
            return GetIntFromConfig("deck-size");
        }
        public static int GetMaxMana()
        {
            return GetIntFromConfig("mana-max");
        }
        public static int GetTrialsEntryCost()
        {
            return GetIntFromConfig("trials-entry-coin-cost");
        }
        public static int GetBaseHP()
        {
            return GetIntFromConfig("base-hp");
        }
        public static int GetDefaultRankedReward()
        {
            return GetIntFromConfig("ranked-play-coin-reward-amount");
        }

        /// <summary>
        /// Returns whether the value was found and parsed; result holds the parsed flag, or false
        /// otherwise.
        /// </summary>
        public static bool GetFeedbackActive(out bool result)
        {
            return GetBoolFromConfig("feedback-active", out result);
        }
        public static int GetFeedbackActiveDaysNeeded()
        {
            return GetIntFromConfig("feedback-active-days-needed");
        }
        public static int GetFeedbackCheckPeriodDays()
        {
            return GetIntFromConfig("feedback-check-period-in-days");
        }

        public static string GetStringFromConfig(string key)
        {
            string result = string.Empty;
            // A missing key yields null, not the empty string assigned above.
            if(!valuePerKey.TryGetValue(key, out result))
            {
                Debug.Log("Key " + key + " not found");
                return null;
            }
            return result;
        }
        /// <summary>
        /// def defaults to 0, so a caller that needs to tell a missing key from a real zero must
        /// pass another default.
        /// </summary>
        public static int GetIntFromConfig(string key, int def = 0)
        {
            string result = string.Empty;
            if(valuePerKey.TryGetValue(key, out result))
            {
                int num = 0;
                // A value that is present but not numeric returns def without logging, unlike a
                // missing key.
                if (int.TryParse(result, out num))
                {
                    return num;
                }
                return def;
            }
            Debug.Log("Key " + key + " not found");
            return def;
        }
        public static bool GetBoolFromConfig(string key, out bool result)
        {
            result = false;
            string str = string.Empty;
            if(valuePerKey.TryGetValue(key, out str))
            {
                // bool.TryParse accepts True or False in any letter case, with surrounding
                // whitespace allowed; anything else leaves result false and returns false.
                return bool.TryParse(str, out result);
            }
            Debug.Log("Key " + key + " not found");
            return false;
        }
    }
}
