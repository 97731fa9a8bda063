/*
 * Sets an achievement's progress to the share of the listed campaign stages that are completed.
 * Once the campaign service is ready, it subscribes to stage completion and recalculates at once,
 * then again after each completed stage. OnDestroy removes the subscription if the service was
 * resolved. Progress goes straight to SetProgress, without using the count.
 */
namespace Pelsara.Mirage.GameActivities
{
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Mirage.Campaign;
    using System;
    using UnityEngine;

    /// <summary>
    /// Achievement that grows progress an check the campaign progress
    /// </summary>
    public class FinishCampaignAchievement : CountableAchievement
    {
        /// <summary>
        /// Stage IDs that are looked up in the campaign service; every listed ID counts toward the
        /// total.
        /// </summary>
        [SerializeField]
        private string[] levelIds;

        ServiceReference<CampaignService> campaignService;

        public override void Initialize()
        {
            base.Initialize();

            campaignService.WaitForInstance(OnCampaignServiceServiceReady, ServiceInstanceState.Ready);
        }

        private int completed;
        private int total;

        private void OnCampaignServiceServiceReady(CampaignService instance)
        {
            instance.OnStageCompletedEvent += OnStageCompleted;

            OnStageCompleted();
        }

        private void OnDestroy()
        {
            if (campaignService.CachedReference != null)
            {
                campaignService.CachedReference.OnStageCompletedEvent -= OnStageCompleted;
            }
        }

        private void OnStageCompleted()
        {
            // The total is the number of listed IDs, so an ID with no matching stage counts as not
            // completed.
            total = levelIds.Length;
            completed = 0;

            for (int i = 0; i < levelIds.Length; i++)
            {
                string id = levelIds[i];
                var stage = campaignService.Reference.GetStageByID(id);
                if (stage == null)
                {
                    Debug.LogWarning("Can't found stage with id: " + id);
                    continue;
                }

                if (stage.Progress == Progress.Completed)
                {
                    completed++;
                }
            }

            // For example, 3 completed out of 4 listed IDs gives 0.75.
            SetProgress((float)completed / total);
        }
    }
}
