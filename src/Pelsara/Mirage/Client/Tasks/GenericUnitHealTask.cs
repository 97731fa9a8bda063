/*
 * Plays a heal effect on the squad when its tile object's strength rises. On initialize it records
 * the current strength and subscribes to strength-change results. The filter tracks every change
 * for this object but passes only increases, and the handler hands the stored difference to the
 * squad.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Graphics;
using System;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class GenericUnitHealTask : TileObjectResultTask
    {
        ServiceReference<IGameService> gameService;
        int previousStrenght;
        int change;
        Squad squad;

        protected override void OnCreate()
        {
            base.OnCreate();
            squad = GetComponent<Squad>();
        }
        protected override void OnInitialize()
        {
            GameResultQueue gameResultQueue = gameService.Reference.GameResultQueue;
            gameResultQueue.AddResultListener<TileObjectStrengthChanged>(OnUnitHeal, IsHealResult);

            previousStrenght = tileObject.Strength;
            change = 0;
        }
        public override void OnReset()
        {
            GameResultQueue gameResultQueue = gameService.Reference.GameResultQueue;
            gameResultQueue.RemoveResultListener<TileObjectStrengthChanged>(OnUnitHeal, IsHealResult);
        }

        /// <summary>
        /// Runs for every strength result of this object and updates the tracked strength even when
        /// it returns false, so later differences stay correct. Example: previous 5, new 8 gives
        /// change 3 and true; a later 6 gives change -2 and false.
        /// </summary>
        bool IsHealResult(TileObjectStrengthChanged gameResult)
        {
            if (!IsResultForMe(gameResult))
                return false;

            bool healResult = gameResult.Strength > previousStrenght;
            change = gameResult.Strength - previousStrenght;
            previousStrenght = gameResult.Strength;
            return healResult;
        }
        private void OnUnitHeal(TileObjectStrengthChanged gameResult, Action onFinished)
        {
            squad.DoHeal(change, onFinished);
        }
    }
}
