/*
 * Declares an asset type, created from Unity's asset menu, that derives from the framework's Enum
 * type parameterised by AbilityEffectResultTask.
 */
using Pelsara.Framework.Enums;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    [CreateAssetMenu(menuName = "ScriptableObject/Ability data", fileName = "AbilityEffectData")]
    public class AbilityEffectData : Enum<AbilityEffectResultTask>
    {
    }
}
