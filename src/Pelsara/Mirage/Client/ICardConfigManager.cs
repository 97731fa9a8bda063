/*
 * Contract for the card templates: set up from startup data, extended one template at a time, and
 * read by template id or as a list.
 */
using System.Collections.Generic;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.Multiplayer;

namespace Pelsara.Mirage.Client
{
	public interface ICardConfigManager
	{
		void Initialize(ServerStartupData startupData);
		void AddCardTemplate(CardTemplate cardTemplate);
		CardTemplate GetCardTemplate(string templateId);
		List<CardTemplate> GetAllCardTemplates();
	}
}
