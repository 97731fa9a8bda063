/*
 * Tracks a player's progress through a sequence of trial stages, seeded once from server startup
 * data. Progress is a list of per-stage states with one index marking the current stage. Winning
 * or losing a match records the result at that index and moves the marker to the next entry.
 * CheckReset restarts the sequence when the marker has run past the last stage or three stages are
 * lost, and a restart also clears the unlocked flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;
using Pelsara.Mirage.Data;

namespace Pelsara.Mirage.Multiplayer.Trials
{
    public class TrialsService : ITrialsService
    {
        readonly DateTime trialEndTime = new DateTime(2016, 11, 17, 0, 0, 0);

        ServiceReference<MultiplayerService> multiplayerService;

        bool initialized;

        List<string> trialModifiers;

        List<TrialState> trialProgress;

        int currentTrialsIndex;

        bool unlocked;

        public List<string> TrialModifiers
        {
            get
            {
                return trialModifiers;
            }
        }

        public List<TrialState> TrialProgress
        {
            get
            {
                return trialProgress;
            }
        }

        /// <summary>
        /// Becomes negative once the local clock passes the end time.
        /// </summary>
        public TimeSpan RemainingTime
        {
            get
            {
                return trialEndTime - DateTime.Now;
            }
        }

        public int CurrentTrialsIndex
        {
            get { return currentTrialsIndex; }
        }

        public bool Unlocked
        {
            get
            { 
                return unlocked; 
            }
            set
            {
                unlocked = value;
            }
        }

        public void Initialize(ServerStartupData startupData)
        {
            // A second call only logs a warning and keeps the lists from the first call.
            if (initialized)
            {
                Debug.LogWarning("The service was already initialized.");
                return;
            }

            trialModifiers = new List<string>(startupData.TrialModifiers);
            trialProgress = new List<TrialState>(startupData.UserTrialsProgress);
            // IndexOf returns -1 when no stage in the startup data is marked current.
            currentTrialsIndex = trialProgress.IndexOf(TrialState.Current_Stage);
			unlocked = startupData.UserTrialsUnlocked;
            initialized = true;
        }

        void OnMatchWon()
        {
            trialProgress[currentTrialsIndex] = TrialState.Trial_Won;
            IncreaseCurrentIndex();
        }

        void OnMatchLost()
        {
            trialProgress[currentTrialsIndex] = TrialState.Trial_Lost;
            IncreaseCurrentIndex();
        }

        /// <summary>
        /// Past the last stage the index is left equal to Count and no entry is marked current,
        /// which CheckReset treats as finished.
        /// </summary>
        void IncreaseCurrentIndex()
        {
            currentTrialsIndex++;
            if (currentTrialsIndex < trialProgress.Count)
            {
                trialProgress[currentTrialsIndex] = TrialState.Current_Stage;
            }
        }

        public void CheckReset()
        {
            // Example: with progress Won, Lost, Lost, Lost the lost count is 3, so progress resets
            // even if later stages remain.
            if (currentTrialsIndex >= trialProgress.Count || trialProgress.Count(trialState => trialState == TrialState.Trial_Lost) >= 3)
            {
                ResetTrialProgress();
            }
        }

        /// <summary>
        /// Marks stage 0 current and every later stage Not_Started, wiping all results, so the list
        /// needs at least one entry.
        /// </summary>
        void ResetTrialProgress()
        {
            unlocked = false;
            trialProgress[0] = TrialState.Current_Stage;
            for (int i = 1; i < trialProgress.Count; i++)
            {
                trialProgress[i] = TrialState.Not_Started;
            }
            currentTrialsIndex = 0;
        }
    }
}
