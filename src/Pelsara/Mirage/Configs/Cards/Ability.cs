/*
 * Describes one card ability at one level: its trigger type, its modifier config and a lazily
 * built localized description. The description template is looked up by a key made from the card
 * ID and level, then filled from the modifier config. Digits and text between asterisks are
 * coloured white, and the result is cached until the language changes.
 */
using System;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Multiplayer;
using Pelsara.Mirage.Utilities;
using UnityEngine;
using Primus;
using Object = System.Object;

namespace Pelsara.Mirage.Configs.Cards {
	public class Ability {

		public AbilityTriggerType TriggerType => triggerType;
		public string Description {
			get {
				// A null value means the description has not been built yet or was invalidated. An
				// empty no-ability result is cached as empty and is not rebuilt.
				if (description == null) {
					description = ParseDescription();
				}
				return description;
			}
		}
		public JSONObject ModifierConfig => modifierConfig;
		
		private AbilityTriggerType triggerType;
		private string description;
		private JSONObject modifierConfig;
		private string cardId;
		private int level;
		
		private ServiceReference<ILocalizationService> localization;
		
		public Ability(string cardId, int level, AbilityTriggerType triggerType, JSONObject modifierConfig) {
			this.cardId = cardId;
			this.level = level;
			this.triggerType = triggerType;
			this.modifierConfig = modifierConfig;
		}

		private string ParseDescription() {
            // Subscribes on every build; OnLanguageChanged drops both the subscription and the
            // cached text, so the next read rebuilds and subscribes again.
            localization.Reference.OnLanguageChangeEvent += OnLanguageChanged;
            // The key is upper-cased; for example, card "fire" at level 2 gives
            // "FIRE-TEXT-LEVEL-2".
            string descriptionTemplate = localization.Reference.GetString($"{cardId}-text-level-{level}".ToUpper());

            // This template value means the level has no ability text.
            if (descriptionTemplate == "{no-ability}") {
                return string.Empty;
            }

            descriptionTemplate = JSONStringFormatter.Format(descriptionTemplate, modifierConfig);

            var descriptionColored = RichTextUtilities.ColorDigits(descriptionTemplate, Color.white);
            descriptionColored = RichTextUtilities.ColorBetweeenCharacters(descriptionColored, Color.white, '*');
            return descriptionColored;
		}

		private void OnLanguageChanged(ILocalizationService localization) {
            localization.OnLanguageChangeEvent -= OnLanguageChanged;
			description = null;
		}
	}
}
