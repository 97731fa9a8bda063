/*
 * Animates a hero attacking a base. An AttackResultGroup, built at initialization from OnAttack,
 * the hero and TileObjectType.Base, calls OnAttack, and completion is reported when the attack
 * routine ends. The routine marks the base as attacked, moves the pawn forward and despawns it,
 * shakes the camera twice half a second apart, and then clears the mark.
 */
using System.Collections;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Camera;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics;
using DG.Tweening;
using UnityEngine;

namespace Pelsara.Mirage.Client.Tasks
{
    public class HeroAttacksBaseTask : HeroResultTask
    {
        #region Services
        private ServiceReference<CameraEffects> cameraEffects = new ServiceReference<CameraEffects>();
        #endregion

        #region Editor variables
        [SerializeField] private float shakeAmount = 0.4f;
        [SerializeField] private float shakeDuration = 0.8f;
        #endregion

        private AttackResultGroup attackResult;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The group's listeners stay in place until OnReset removes them and drops the
            // reference.
            attackResult = new AttackResultGroup(OnAttack, hero, TileObjectType.Base);
        }

        public override void OnReset()
        {
            attackResult.RemoveListeners();
            attackResult = null;
        }

        #region Listeners
        private void OnAttack(AttackResultGroup result, System.Action onFinished)
        {
            // The routine is started with this component as its owner. onFinished is attached to
            // the routine's finished event, so completion waits for the whole AttackRoutine.
            Routine routineInstance = Routine.Start(AttackRoutine(result), this);
            routineInstance.OnFinishedEvent += onFinished;
        }
        #endregion

        public IEnumerator AttackRoutine(AttackResultGroup result)
        {
            //Indicate the attack
            Base attackedBase = (Base)result.attackResult.Defender;

            BaseVisuals baseVisuals = visualsManager.Reference.GetBaseVisuals(attackedBase);
            // The attack indicator index is the hero's rounded X position minus one; for example,
            // X = 3.4 rounds to 3 and gives index 2.
            baseVisuals.ActivateAttack(Mathf.RoundToInt(heroVisuals.WorldPosition.x) - 1);

            //Attack and press it with a heavy weight. Also shake the board if possible.
            bool isLocalPlayer = hero.Controller.GetPlayerType() == PlayerType.LocalPlayer;
            // Local heroes attack toward +Z and remote heroes toward −Z. The pawn moves 0.9 units
            // in that direction.
            Vector3 attackDirection = new Vector3(0, 0, isLocalPlayer ? 1 : -1);
            Vector3 attackPosition = heroVisuals.WorldPosition + attackDirection * 0.9f;

            //Movement
            yield return heroVisuals.SpawnedPawn.MovePawn(attackPosition, Ease.Linear);
            // The pawn is despawned only after its move completes, before either shake starts.
            heroVisuals.SpawnedPawn.Despawn();

            //Play camera shake (organize it so that the duration is the same as the movements).
            cameraEffects.Reference.Shake(shakeDuration, Vector3.one * shakeAmount);

            yield return new WaitForSeconds(0.5f);

            //Play camera shake (organize it so that the duration is the same as the movements).
            cameraEffects.Reference.Shake(shakeDuration, Vector3.one * shakeAmount);

            // The mark clears 1 second after the despawn. With the default 0.8-second shake, the
            // second shake ends 0.3 seconds after that.
            yield return new WaitForSeconds(0.5f);

            baseVisuals.DeactivateAttack();
        }
    }
}
