/*
 * Sets up the generic on-result listener for death-triggered results: it uses a one-shot death
 * trigger effect and reports a related effect only when the shown unit or hero has an ability
 * triggered on death.
 */
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Promises;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
	
	public class OnDeathEffectListener : GenericOnResultEffectListener<OnDeathTriggeredResult>
	{
        protected override bool IsLooping => false;
        protected override VisualEffectsPoolType EffectType => VisualEffectsPoolType.OnDeathAbilityTrigger;

        protected override bool HasRelatedEffect()
        {
            // Unit visuals win: when they exist the hero is never checked, even if the unit has no
            // such ability.
            if(unitVisuals != null)
            {
                return unitVisuals.Item.Ability != null && unitVisuals.Item.Ability.TriggerType == Configs.AbilityTriggers.AbilityTriggerType.OnDeath;
            }
            if(heroVisuals != null)
            {
                return heroVisuals.Item.Ability != null && heroVisuals.Item.Ability.TriggerType == Configs.AbilityTriggers.AbilityTriggerType.OnDeath;
            }
            return false;
        }
	}
}
