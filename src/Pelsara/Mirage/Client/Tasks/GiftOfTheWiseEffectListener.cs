/*
 * Shows a mana-gain ability. It spawns the effect, shows one crystal per point of GenericAmount,
 * and fires one bolt from each crystal to the owning player's UI position. Each bolt adds pending
 * mana straight away and raises the mana value when it finishes, and a mana-gain effect plays at
 * the target boltDuration after each launch. onFinished is paced by the launch spacing and not by
 * the landings. ShowCard and its exit routines move a card visual either into the local hand or up
 * and off screen for the remote player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Pooling;
using Pelsara.Mirage.Pooling;
using UnityEngine;
using UnityEngine.UI;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Windows.Gameplay;
using DG.Tweening;
using Pelsara.Framework.Routines;

namespace Pelsara.Mirage.Client.Tasks
{
    public class GiftOfTheWiseEffectListener : GenericEffectListener
    {
        #region services
        private ServiceReference<IGrid> grid = new ServiceReference<IGrid>();
        private ServiceReference<PlayerCardVisualsController> playerCardVisuals = new ServiceReference<PlayerCardVisualsController>();
        #endregion

        #region Editor variables
        /// <summary>
        /// These times are in seconds: the pause from triggering the effect to the first bolt, the
        /// spacing between bolt launches, each bolt's flight before its impact effect, and the
        /// pause after the last spacing before finishing.
        /// </summary>
        [SerializeField] private float effectToBoltTime = 0.5f;
        [SerializeField] private float timeBetweenBolts = 0.3f;
        [SerializeField] private float boltDuration = 1f;
        [SerializeField] private float effectToFinish = 0.5f;
        #endregion

        #region Properties
        public override bool ShowTrigger { get { return true; } }
        #endregion

        #region Overrided methods
        /// <summary>
        /// This runs as a routine, so the caller resumes at once and learns of completion only
        /// through onFinished.
        /// </summary>
        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            Routine.Start(ShowEffect(gameResult, onFinished));
        }
        #endregion

        /// <summary>
        /// The crystal array's length sets the bolt count, so a GenericAmount of 3 gives three
        /// crystals and three bolts.
        /// </summary>
        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            //Spawn effect at statue
            PoolMember poolEffect = SimplePool.SpawnType(VisualEffectsPoolType.GiftOfTheWise, Vector3.zero, new Quaternion());

            //Activate crystals
            GameObject[] crystals = poolEffect.GetComponent<GiftOfTheWiseAbilityEffect>().SetCrystalsActive(gameResult.GenericAmount);

            //Trigger the effect
            Routine effectRoutine = Routine.Start(poolEffect.GetComponent<PlayAbilityEffect>().TriggerStartEffectRoutine(0f, 0.5f));
            // effectRoutine is started but not waited on; only effectToBoltTime sets when the
            // first bolt leaves.
            yield return new WaitForSeconds(effectToBoltTime);


            // The target position is the owning player's UI position converted to world space. It
            // is computed once and used for every impact.
            PlayerType playerType = gameResult.Player.GetPlayerType();

            //Fire bolts towards player
            Vector3 playerPosition = GetWorldPositionFromUI(playerType);

            for (int i = 0; i < crystals.Length; i++)
            {
                //Bolt
                ShowBolt(gameResult, crystals[i].transform.position);
                // The impact is scheduled on its own timer, so it still plays while this routine
                // moves on to the next bolts.
                Routine.WaitForSeconds(boltDuration, () =>
                {
                    //Effect at target position
                    SpawnEffectAtPosition(playerPosition, VisualEffectsPoolType.GenericManaGain, 0.1f, 0, 1f);
                });

                yield return new WaitForSeconds(timeBetweenBolts);
            }
            // With the default values and three crystals, bolts launch at 0.5, 0.8 and 1.1
            // seconds. onFinished runs at 0.5 + 3×0.3 + 0.5 = 1.9 seconds, while the last impact
            // lands at 2.1 seconds.
            yield return new WaitForSeconds(effectToFinish);

            //Finish the task
            onFinished();
        }

        /// <summary>
        /// Each bolt adds one pending mana to the owner's display straight away, and
        /// IncreaseManaValue is attached to the bolt's finish. The local display is the default and
        /// is swapped for the remote one when a remote player owns the result.
        /// </summary>
        private void ShowBolt(GenericAbilityEffectResult gameResult, Vector3 boltStartPosition)
        {
            Vector3 endPosition = GetWorldPositionFromUI(gameResult.Player.GetPlayerType());

            ManaDisplayController display = abilityService.Reference.LocalManaDisplayController;
            if (gameResult.Player.GetPlayerType() == PlayerType.RemotePlayer)
                display = abilityService.Reference.RemoteManaDisplayController;

            display.AddPendingMana();

            FireBolt(boltStartPosition, endPosition, VisualEffectsPoolType.GenericGainManaBolt, 0.5f, 0.1f, 0f, 1f).OnFinishedEvent += display.IncreaseManaValue;
        }

        /// <summary>
        /// This converts the world position to UI space with the active camera, shows the card
        /// there and grows it with an OutBack ease over 0.7 seconds. After 1.2 seconds it hands the
        /// card to the exit routine for its owner.
        /// </summary>
        private IEnumerator ShowCard(GenericAbilityEffectResult gameResult, CardVisuals visuals, Vector3 worldPosition)
        {
            Vector3 uiPosition = (Vector3)windowService.Reference.RectTransform.ConvertToUIPosition(cameraController.Reference.ActiveCamera, worldPosition);

            visuals.ShowAt(windowService.Reference.RectTransform, uiPosition, 0.05f);
            visuals.AnimateTo(0.7f, offset: uiPosition, scale: Vector3.one*0.8f, graphicsSize: CardVisuals.Size.Big, ease: Ease.OutBack);

            yield return new WaitForSeconds(1.2f); //Wait for the cast to finish

            if (gameResult.Player.GetPlayerType() == PlayerType.LocalPlayer)
            {
                yield return LocalPlayerCardExit(visuals);
            }
            else
            {
                yield return RemotePlayerCardExit(visuals);
            }
        }

        /// <summary>
        /// Local cards are added to the hand, and the routine then waits 0.3 seconds rather than
        /// the full 0.5 seconds passed to AddNewCard.
        /// </summary>
        private IEnumerator LocalPlayerCardExit(CardVisuals visuals)
        {
            playerCardVisuals.Reference.HandVisualsController.AddNewCard(visuals, 0.5f);
            yield return new WaitForSeconds(0.3f);
        }

        /// <summary>
        /// Remote cards fly 1300 UI units up while shrinking to 0.4 scale. They go back to the
        /// visuals service only after the tween completes.
        /// </summary>
        private IEnumerator RemotePlayerCardExit(CardVisuals visuals)
        {
            yield return visuals.AnimateTo(0.5f, offset: new Vector3(0f, 1300f), scale: Vector3.one * 0.4f, ease: Ease.InQuad).WaitForCompletion();
            visualsService.Reference.ReleaseCardVisuals(visuals);
        }
    }
}
