/*
 * Holds card templates by id, filled once from server startup data and extendable later with
 * AddCardTemplate. Lookups log a warning but still run when called before initialization.
 */
using Pelsara.Mirage.Configs.Cards;
using System.Collections.Generic;
using UnityEngine;
using Pelsara.Mirage.Multiplayer;
using System;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client
{
	public class RemoteCardConfigManager : ICardConfigManager
	{
		private bool initialized;
		private Dictionary<string, CardTemplate> cardTemplatePerCardID = new Dictionary<string, CardTemplate>();

		public RemoteCardConfigManager()
		{

        }

		public void Initialize(ServerStartupData startupData)
		{
			// A second Initialize only logs a warning, and the dictionary keeps its first
			// contents.
			if (initialized)
			{
				Debug.LogWarning("The service was already initialized.");
				return;
			}
			for (int i = 0; i < startupData.CardTemplates.Count; i++)
			{
				// Duplicate ids overwrite, so the last template with a given id wins.
				cardTemplatePerCardID[startupData.CardTemplates[i].Id] = startupData.CardTemplates[i];
			}
			initialized = true;
		}

		private void CheckInitialization()
		{
			if (!initialized)
			{
				Debug.LogWarning("The Card Data Manager wasn't initialized, no data known!");
			}
		}

        public void AddCardTemplate(CardTemplate cardTemplate)
        {
            cardTemplatePerCardID[cardTemplate.Id] = cardTemplate;
        }

		public CardTemplate GetCardTemplate(string templateId)
		{
			// A null id, an empty id or the empty GUID's text returns null without a lookup or
			// warning.
			if (!string.IsNullOrEmpty(templateId) && templateId != Guid.Empty.ToString())
			{
				this.CheckInitialization();
				CardTemplate cardData;
				if (!this.cardTemplatePerCardID.TryGetValue(templateId, out cardData))
				{
					return null;
				}
				// Each successful lookup sets Level on the stored template itself to 1 before
				// returning it.
				cardData.Level = 1;
				return cardData;
			}
			else
			{
				return null;
			}
		}

		public List<CardTemplate> GetAllCardTemplates()
		{
			this.CheckInitialization();
			List<CardTemplate> list = new List<CardTemplate>();
			foreach (CardTemplate cardData in this.cardTemplatePerCardID.Values)
			{
				// Only collectible templates are listed, in dictionary order, in a new list.
				if (!cardData.Collectible)
				{
					continue;
				}
				list.Add(cardData);
			}
			return list;
		}
	}
}
