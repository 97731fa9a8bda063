/*
 * Holds a campaign group's id and its stages in the order they were added. It tracks the group's
 * progress as the lowest Progress value among those stages.
 */
using Pelsara.Mirage.Multiplayer.Socket.MessageData;
using System.Collections.Generic;

namespace Pelsara.Mirage.Campaign
{
    public class CampaignGroup
    {
		string id;

		Progress progress = Progress.Completed;
		List<CampaignStage> stages = new List<CampaignStage>();

		public CampaignGroup(CampaignGroupData data)
		{
			id = data.id;
		}

		public string Id { get { return id; } }
		public Progress Progress { get { return progress; } set { progress = value; } }
		public List<CampaignStage> Stages { get { return stages; } }

		public void AddStage(CampaignStage stage)
		{
			stages.Add(stage);
			// Progress starts at Completed, so a group without stages reports Completed. Each
			// added stage can only lower the value, never raise it.
			if( progress > stage.Progress)
			{
				progress = stage.Progress;
			}
		}
    }
}
