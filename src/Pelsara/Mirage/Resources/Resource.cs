/*
 * Base for a player resource. It holds an amount that only UpdateAmount changes, which raises the
 * change event, and derives its localized name and icon from its id.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using UnityEngine;

namespace Pelsara.Mirage.Resources
{
	public abstract class Resource
	{
		private const string SPRITE_PATH = "ResourceIcons/";

		public event Action<int> OnAmountChangedEvent;

		private string id;
		private int amount;

		private ServiceReference<ILocalizationService> localization;

		protected Resource(int amount)
		{
			this.amount = amount;
		}

		public string Id
		{
			get { return id; }
		}

		public int Amount
		{
			get { return amount; }
		}

		public string Name
		{
			get { return localization.Reference.GetString("resource-" + id); }
		}

		public Sprite GetSprite()
		{
			// Loads from ResourceIcons/ by id on every call; nothing is cached here.
			return UnityEngine.Resources.Load<Sprite>(SPRITE_PATH + id);
		}

		public void UpdateAmount(int newAmount)
		{
			amount = newAmount;
			OnAmountChangedEvent.Dispatch(amount);
		}
	}
}
