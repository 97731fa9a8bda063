namespace Pelsara.Mirage.Configs.AbilityTriggers
{
    using Board;

    public class AbilityTriggerTypeExtensions : EnumExtensions<AbilityTriggerType>
    {
    }
}
