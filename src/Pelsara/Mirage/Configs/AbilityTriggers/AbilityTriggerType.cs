/*
 * Moments at which an ability trigger fires; None means no trigger.
 */
namespace Pelsara.Mirage.Configs.AbilityTriggers
{
    public enum AbilityTriggerType
    {
        None,
        OnPlay,
        OnCombat,
        OnDeath
    }
}
