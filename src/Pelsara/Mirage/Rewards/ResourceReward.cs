/*
 * Reward of an amount of one resource, looked up by id through IResourceService on every access.
 * The reward type follows the resource's class, and the visuals load from Rewards/ResourceRewards/
 * plus the id.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Resources;

namespace Pelsara.Mirage.Rewards
{
	public class ResourceReward : Reward
	{
		private string resourceId;

		private ServiceReference<IResourceService> resourceService;

		public ResourceReward(string resourceId, int amount, bool hasAdUpgrade = false) : base(amount, hasAdUpgrade)
		{
			this.resourceId = resourceId;
		}

		public Resource Resource
		{
			get { return resourceService.Reference.GetResource(resourceId); }
		}

		public override RewardType RewardType
		{
			get
			{
				// Any resource that is neither Gems nor WildCard counts as Gold.
				if (Resource is Gems)
				{
					return RewardType.Gems;
				}
				if (Resource is WildCard)
				{
					return RewardType.Wildcards;
				}
				return RewardType.Gold;
			}
		}

		protected override string VisualsId
		{
			get { return "ResourceRewards/" + resourceId; }
		}
	}
}
