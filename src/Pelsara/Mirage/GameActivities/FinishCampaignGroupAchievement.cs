/*
 * Sets an achievement's progress to the share of completed stages across the listed campaign
 * groups. Once the campaign service is ready, it subscribes to stage completion and recalculates
 * at once, then again on every completed stage. OnDestroy unsubscribes from the resolved service.
 * Progress goes straight to SetProgress rather than through the count.
 */
namespace Pelsara.Mirage.GameActivities
{
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Mirage.Campaign;
    using System;
    using UnityEngine;

    /// <summary>
    /// Achievement that grows progress according to how many stages are complete inside a campaign group.
    /// </summary>
    public class FinishCampaignGroupAchievement : CountableAchievement
    {
        [SerializeField]
        private string[] groupIds;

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
            // The total counts only the stages of groups that were found, so an unknown group adds
            // nothing to it.
            total = 0;
            completed = 0;

            for (int i = 0; i < groupIds.Length; i++)
            {
                string id = groupIds[i];
                var group = campaignService.Reference.GetGroupByID(id);
                if (group == null)
                {
                    Debug.LogWarning("Can't found stage with id: " + id);
                    continue;
                }

                total += group.Stages.Count;

                // A completed group counts all of its stages without checking them one by one.
                if (group.Progress == Progress.Completed)
                {
                    completed += group.Stages.Count;
                }
                else
                {
                    for (int j = 0; j < group.Stages.Count; j++)
                    {
                        var stage = group.Stages[j];
                        if (stage.Progress == Progress.Completed)
                        {
                            completed++;
                        }
                    }
                }
            }

            // For example, groups of 5 and 3 stages, with the first group completed and one stage
            // done in the second, give 6 out of 8, which is 0.75.
            SetProgress((float) completed / total);
        }
    }
}
