/*
 * Game result marking a blizzard ability activation. It carries no data beyond its type and the
 * IAbilityEffectResult interface.
 */
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs;

namespace Pelsara.Mirage.Client.Results
{
    [GameResultTypeForSerializedType("BlizzardAbilityActivatedResult")]
    public class BlizzardAbilityActivated : GameResult, IAbilityEffectResult
    {
        public BlizzardAbilityActivated()
        {
        }
    }
}
