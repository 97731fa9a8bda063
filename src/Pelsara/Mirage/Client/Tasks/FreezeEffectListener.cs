/*
 * Plays a freeze burst on every affected tile after startDelay and calls onFinished finishTime
 * later, 0.4 seconds in total with defaults. It places effects from grid coordinates rather than
 * tile visuals, and it uses nested timed callbacks instead of a coroutine.
 */
namespace Pelsara.Mirage.Client.Tasks
{
    using System;
    using Framework.Core.ServiceLocator;
    using Board;
    using Graphics.AbilityGraphics;
    using Mirage.Pooling;  
    using Framework;
    using UI.Windows.Gameplay;
    using Client.Results;
    using UnityEngine;

    public class FreezeEffectListener : GenericEffectListener
    {
        private ServiceReference<IGrid> grid;
        
        [SerializeField] private float startDelay = 0.2f;
        [SerializeField] private float finishTime = 0.2f;

        public override bool ShowTrigger
        {
            get { return true; }
        }

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Framework.Routines.Routine.WaitForSeconds(startDelay, () =>
            {
                for (int i = 0; i < gameResult.AffectedTiles.Length; i++)
                {
                    Vector3 position = grid.Reference.CoordinatesToWorldPosition(gameResult.AffectedTiles[i].Coordinates);
                    var poolEffect = Pelsara.Pooling.SimplePool.SpawnType(VisualEffectsPoolType.FreezeEffect, position, Quaternion.identity, 2f);
                    poolEffect.GetComponent<ParticleSystem>().Play();
                }
                
                // This also runs when there are no affected tiles, so onFinished still arrives
                // after both delays.
                Framework.Routines.Routine.WaitForSeconds(finishTime, onFinished);
            });
        }
    }
}
