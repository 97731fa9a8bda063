/*
 * Plays Lady Rime's ability as a stream of mana projectiles from the player's UI mana icon to the
 * hero's tile, followed by a heal. BoltAndHeal starts the ability loop and spaces GenericAmount
 * projectiles so the stream fits within maxManaTime. It waits for the last one to land, then ends
 * the loop, spawns the heal effect and shows the popup before calling onFinished. Each
 * FireBoltProjectile tweens its own pooled bolt. GetWorldPositionFromUI and
 * GetPositionFromScreenPoint map a UI icon into the world through the UI camera and a ray from the
 * active game camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Configs;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;

using DG.Tweening;

namespace Pelsara.Mirage.Client.Tasks
{
    public class LadyRimeAbiltiyEffectListener : GenericEffectListener
    {
        private ServiceReference<IGrid> grid;

        [SerializeField]
        private float timeBetweenMana = 0.2f;

        [SerializeField]
        private float manaFlightTime = 1f;

        [SerializeField]
        private float maxManaTime = 1.5f;

        [SerializeField]
        private float animationToEffectTime = 0.1f;

        [SerializeField]
        private float effectToPopupTime = 0.3f;

        [SerializeField]
        private float popupToFinishTime = 0.3f;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // With no mana to show nothing is played and the caller is released at once.
            if (gameResult.GenericAmount <= 0)
            {
                onFinished();
                return;
            }

            Routine.Start(BoltAndHeal(gameResult, onFinished));
        }

        private IEnumerator BoltAndHeal(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // Show ability starting animation
            var heroPawn = visualsService.Reference.GetHeroVisuals(gameResult.SourceTile.Hero).SpawnedPawn;
            heroPawn.StartAbilityLoop(2);

            yield return new WaitForSeconds(animationToEffectTime);

            // Show projectile effect that traverses its way to the target
            var startPosition = GetWorldPositionFromUI(gameResult.Player.GetPlayerType());

            var amount = gameResult.GenericAmount;
            // The stream lasts the gaps plus one flight. With defaults, 5 projectiles give 4 × 0.2
            // + 1 = 1.8 s, over the 1.5 s cap, so the gap shrinks to (1.5 − 1) / 4 = 0.125 s; 3
            // projectiles (1.4 s) keep 0.2 s.
            var totalTime = (amount - 1) * timeBetweenMana + manaFlightTime;
            var manaDelay = timeBetweenMana;

            if (totalTime > maxManaTime)
            {
                manaDelay = (maxManaTime - manaFlightTime) / (amount - 1f);
                totalTime = maxManaTime;
            }

            // Trigger state increment now that the initial animation is done (ei. show cooldown)
            gameResult.AbilityIterator++;

            var targetPosition = visualsService.Reference.GetTileVisuals(gameResult.AffectedTile).transform.position;

            for (int i = 0; i < amount; i++)
            {
                Routine.Start(FireBoltProjectile(gameResult));

                // After the last launch the wait is a full manaFlightTime, so the final projectile
                // has landed before the heal.
                if (i < amount - 1)
                {
                    yield return new WaitForSeconds(manaDelay);
                }
                else
                {
                    yield return new WaitForSeconds(manaFlightTime);
                }
            }

            // Show ability ending animation
            Routine.WaitForSeconds(0.3f, () => heroPawn.EndAbilityLoop(2));

            // The heal effect appears on the source tile, while the popup below is placed on the
            // affected tile.
            SpawnEffectAtTile(gameResult.SourceTile, VisualEffectsPoolType.HealEffectAffected, 0.1f, 0f);

            yield return new WaitForSeconds(effectToPopupTime);
            var heal = gameResult.AffectedTileDataAmount;
            ShowIconPopup(EffectIconPoolType.Heal, targetPosition, heal);

            yield return new WaitForSeconds(popupToFinishTime);
            onFinished();
        }

        private IEnumerator FireBoltProjectile(GenericAbilityEffectResult gameResult)
        {
            var playerType = gameResult.Player.GetPlayerType();

            // Spawn an effect from the UI target to the game object
            var playerPosition = GetWorldPositionFromUI(playerType);

            var targetPosition = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
            targetPosition += 1.2f * Vector3.up;

            SpawnEffectAtPosition(playerPosition, VisualEffectsPoolType.GenericManaGain, 0.1f, 0f);

            var projectilefire = DOTween.Sequence();
            // The bolt spawns 0.5 units above the icon point. Joined in one sequence, it moves to
            // 1.2 units above the source tile while shrinking from scale 2.5 to 0.5, both over
            // manaFlightTime.
            var manaGainEffect = SimplePool.SpawnType<VisualEffectsPoolType>(VisualEffectsPoolType.GenericGainManaBolt, playerPosition + Vector3.up * 0.5f, Quaternion.identity, manaFlightTime);
            manaGainEffect.transform.localScale = 2.5f * Vector3.one;
            projectilefire.Append(manaGainEffect.transform.DOMove(targetPosition, manaFlightTime));
            projectilefire.Join(manaGainEffect.transform.DOScale(0.5f, manaFlightTime));
            projectilefire.Play();

            yield return projectilefire.WaitForCompletion();
        }

        private Vector3 GetWorldPositionFromUI(PlayerType playerType)
        {
            var uiTarget = abilityService.Reference.LocalManaIcon;

            // The local icon is the default; only PlayerType.RemotePlayer switches to the remote
            // one.
            if (playerType == PlayerType.RemotePlayer)
            {
                uiTarget = abilityService.Reference.RemoteManaIcon;
            }

            var uiScreenPosition = Vector3.zero;
            uiScreenPosition = windowService.Reference.UICamera.WorldToScreenPoint(uiTarget.position);
            return GetPositionFromScreenPoint(cameraController.Reference.ActiveCamera, uiScreenPosition, -10);
        }

        private Vector3 GetPositionFromScreenPoint(UnityEngine.Camera camera, Vector3 screenPoint, float distance)
        {
            var rayDistance = 0f;
            var ray = camera.ScreenPointToRay(screenPoint);
            // Unity's Plane holds the points where dot(normal, p) + d = 0, so d = -10 with an up
            // normal is the horizontal plane at y = 10, where the camera ray is cut.
            var plane = new Plane(Vector3.up, distance);
            plane.Raycast(ray, out rayDistance);

            var zeroPosition = ray.origin + ray.direction * rayDistance;

            return zeroPosition;
        }
    }
}
