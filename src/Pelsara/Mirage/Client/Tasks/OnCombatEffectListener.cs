/*
 * Sets up the generic on-result listener for combat-triggered results: it uses a looping combat
 * trigger effect and reports a related effect only when the shown unit or hero has an ability
 * triggered on combat.
 */
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Promises;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
	
	public class OnCombatEffectListener : GenericOnResultEffectListener<OnCombatTriggeredResult>
	{
        protected override bool IsLooping => true;
        protected override VisualEffectsPoolType EffectType => VisualEffectsPoolType.OnCombatAbilityTrigger;

        protected override bool HasRelatedEffect()
        {
            // Unit visuals win: when they exist the hero is never checked, even if the unit has no
            // such ability.
            if(unitVisuals != null)
            {
                return unitVisuals.Item.Ability != null && unitVisuals.Item.Ability.TriggerType == Configs.AbilityTriggers.AbilityTriggerType.OnCombat;
            }
            if(heroVisuals != null)
            {
                return heroVisuals.Item.Ability != null && heroVisuals.Item.Ability.TriggerType == Configs.AbilityTriggers.AbilityTriggerType.OnCombat;
            }
            return false;
        }
	}
}
