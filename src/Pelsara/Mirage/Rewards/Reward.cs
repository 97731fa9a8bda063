/*
 * Base of all rewards: an amount, an ad-upgrade flag and a type. A subclass that gives a VisualsId
 * gets a prefab from Resources under Rewards/, instantiated on the first GetVisuals call and
 * destroyed by ReleaseVisuals.
 */
using UnityEngine;

namespace Pelsara.Mirage.Rewards
{
	public abstract class Reward
	{
		private const string VISUALS_PATH = "Rewards/";

		private int amount;
		private bool hasAdUpgrade;
		private GameObject visuals;

		protected Reward(int amount, bool hasAdUpgrade)
		{
			this.amount = amount;
			this.hasAdUpgrade = hasAdUpgrade;
		}

		public int Amount
		{
			get { return amount; }
		}

		public bool HasAdUpgrade
		{
			get { return hasAdUpgrade; }
		}

		public abstract RewardType RewardType { get; }

		protected virtual string VisualsId
		{
			get { return null; }
		}

		public virtual GameObject GetVisuals()
		{
			// With no id, or no prefab at that path, null is returned and the load is tried again
			// on the next call.
			if (visuals == null && !string.IsNullOrEmpty(VisualsId))
			{
				GameObject prefab = UnityEngine.Resources.Load<GameObject>(VISUALS_PATH + VisualsId);
				if (prefab != null)
				{
					visuals = GameObject.Instantiate(prefab);
				}
			}

			return visuals;
		}

		public virtual void ReleaseVisuals()
		{
			if (visuals != null)
			{
				GameObject.Destroy(visuals);
				visuals = null;
			}
		}
	}
}
