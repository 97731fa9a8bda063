/*
 * Base class for listeners that turn a GenericAbilityEffectResult into on-board visuals.
 * Subclasses implement OnResultActivated: they read the result, play effects through the protected
 * helpers here, and must invoke onFinished when the presentation ends. The helpers spawn pooled
 * effect objects, such as projectiles, chains, impact and status effects, and icon popups. They
 * also turn tiles, bases and UI icons into world positions. Most helpers start a Routine
 * immediately and return it, so callers can wait on it or let it run, and several return null when
 * the tile has nothing to animate.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.AbilityTriggers;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.Graphics.AbilityGraphics;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using Promises;
using UnityEngine;
using Pelsara.Mirage.Camera;
using Pelsara.Framework.UserInterface;

namespace Pelsara.Mirage.Client.Tasks
{
    public abstract class GenericEffectListener : AbilityEffectResultTask
    {
        /// <summary>
        /// Services are reached through .Reference at each use. windowService and cameraController
        /// serve only the UI-to-world conversion in GetWorldPositionFromUI.
        /// </summary>
        protected ServiceReference<IGameService> gameService;
        protected ServiceReference<VisualsManager> visualsService;
        protected ServiceReference<IWindowService> windowService;
        protected ServiceReference<AbilityEffectsService> abilityService;
        protected ServiceReference<CameraController> cameraController;

        public abstract bool ShowTrigger { get; }

        /// <summary>
        /// Called when receiving a result to be presented visually
        /// </summary>
        public abstract void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished);

        /// <summary>
        /// Only OnCombat and OnDeath triggers animate. Every early exit calls onFinished directly;
        /// otherwise onFinished is handed to the visuals' TriggerAbilityTrigger, which then decides
        /// when completion is reported.
        /// </summary>
        public void VisualizeTrigger(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            switch (gameResult.AbilityTriggerType)
            {
                case AbilityTriggerType.OnCombat:
                case AbilityTriggerType.OnDeath:
                    break;
                default:
                    onFinished();
                    return;
            }

            // A missing source tile, or one with no object on it, has nothing to animate, so
            // finish at once.
            if (gameResult.SourceTile == null || gameResult.SourceTile.TileObject == null)
            {
                onFinished();
                return;
            }

            // Unit is checked before hero, so a tile holding both plays only the unit's trigger.
            if (gameResult.SourceTile.Unit != null)
            {
                UnitVisuals visuals = visualsService.Reference.GetUnitVisuals(gameResult.SourceTile.Unit);
                visuals.TriggerAbilityTrigger(onFinished);
                return;
            }

            if (gameResult.SourceTile.Hero != null)
            {
                HeroVisuals visuals = visualsService.Reference.GetHeroVisuals(gameResult.SourceTile.Hero);
                visuals.TriggerAbilityTrigger(onFinished);
                return;
            }

            // The tile has an object but neither Unit nor Hero is set, so there is no trigger
            // animation to play.
            onFinished();
        }

        /// <summary>
        /// Returns null when the tile has no hero, so callers must null-check before waiting on the
        /// result.
        /// </summary>
        protected Routine TriggerHeroAbilityAnimation(Tile tile)
        {
            if (tile.Hero == null)
            {
                return null;
            }

            HeroVisuals visuals = visualsService.Reference.GetHeroVisuals(tile.Hero);
            return visuals.SpawnedPawn.TriggerAbilityAnimation();
        }

        /// <summary>
        /// Returns null when the tile has no building; otherwise it returns the building object's
        /// ability animation routine.
        /// </summary>
        protected Routine TriggerBuildingAbilityAnimation(Tile tile)
        {
            if (tile.Building == null)
            {
                return null;
            }

            BuildingVisuals visuals = visualsService.Reference.GetBuildingVisuals(tile.Building);

            return visuals.BuildingObject.TriggerAbilityAnimation();
        }

        /// <summary>
        /// Starts a new Routine that turns the building's aiming part toward a world point, or
        /// returns null without a building.
        /// </summary>
        protected Routine RotateBuildingAimingPart(Tile tile, Vector3 target)
        {
            if (tile.Building == null)
            {
                return null;
            }

            BuildingVisuals visuals = visualsService.Reference.GetBuildingVisuals(tile.Building);

            return Routine.Start(visuals.BuildingObject.RotateAimPart(target));
        }

        /// <summary>
        /// Counterpart to RotateBuildingAimingPart that returns the aiming part to its rest pose,
        /// or returns null without a building.
        /// </summary>
        protected Routine ResetBuildingAimingPart(Tile tile)
        {
            if (tile.Building == null)
            {
                return null;
            }

            BuildingVisuals visuals = visualsService.Reference.GetBuildingVisuals(tile.Building);

            return Routine.Start(visuals.BuildingObject.ResetAimPart());
        }

        /// <summary>
        /// The TileObject check comes first, so a tile with a Base but no TileObject still yields
        /// Vector3.zero.
        /// </summary>
        protected Vector3 GetPlayerPositionFromTile(Tile tile)
        {
            if(tile.TileObject == null)
            {
                return Vector3.zero;
            }
            // Base tiles aim at the BaseStrengthIndicator, which must be on the base visuals,
            // lifted 0.1 units so effects sit just above it.
            if(tile.Base != null)
            {
                BaseVisuals visuals = visualsService.Reference.GetBaseVisuals(tile.Base);
                return visuals.GetComponent<BaseStrengthIndicator>().IndicatorPosition.position + (Vector3.up * 0.1f);
			}

            // Any other occupied tile maps to its controller's base position, lowered by 0.5
            // units.
            PlayerType player = tile.TileObject.Controller.GetPlayerType();
            return abilityService.Reference.GetPlayerBasePosition(player) - (Vector3.up * 0.5f);
        }

        /// <summary>
        /// Returns false if either tile is empty, so two empty tiles never count as the same
        /// player.
        /// </summary>
        protected bool IsPlayerTheSame(Tile a, Tile b)
        {
            if (a.TileObject == null || b.TileObject == null)
            {
                return false;
            }

            return a.TileObject.Controller.GetPlayerType() == b.TileObject.Controller.GetPlayerType();
        }

        /// <summary>
        /// Returns false for an empty tile whatever playerType is asked for.
        /// </summary>
        protected bool IsTileObjectFromPlayer(Tile tile, PlayerType playerType)
        {
 
            if (tile.TileObject == null)
            {
                return false;
            }

            return tile.TileObject.Controller.GetPlayerType() == playerType;
        }

        /// <summary>
        /// Uses the tile visuals' transform position, then applies the same offset, delay and
        /// duration rules as SpawnEffectAtPosition.
        /// </summary>
        protected Routine SpawnEffectAtTile(Tile tile, VisualEffectsPoolType effect, float verticalOffset = 0.1f, float delay = 0f, float duration = 1f)
        {
            Vector3 position = visualsService.Reference.GetTileVisuals(tile).transform.position;
            return SpawnEffectAtPosition(position, effect, verticalOffset, delay, duration);
        }

        /// <summary>
        /// The effect is taken from the pool at position plus verticalOffset with no rotation, and
        /// must carry a PlayAbilityEffect component. With lookAt, the target is flattened to the
        /// object's own height, so the effect only turns around the vertical axis and never tilts.
        /// </summary>
        protected Routine SpawnEffectAtPosition(Vector3 position, VisualEffectsPoolType effect, float verticalOffset = 0.1f, 
                                            float delay = 0f, float duration = 1f, bool lookAt = false, Vector3 lookAtPosition = new Vector3())
        {
            PoolMember obj = Pelsara.Pooling.SimplePool.SpawnType(effect, position + (Vector3.up * verticalOffset), Quaternion.identity);
            if (lookAt)
            {
                obj.transform.LookAt(new Vector3(lookAtPosition.x, obj.transform.position.y, lookAtPosition.z));
            }
            PlayAbilityEffect visuals = obj.GetComponent<PlayAbilityEffect>();

            Routine routine = Routine.Start(visuals.TriggerStartEffectRoutine(delay, duration));

            return routine;
        }

        /// <summary>
        /// Same as the overload above, but hands the pooled object back through obj so the caller
        /// can move it, keep it or despawn it after the routine.
        /// </summary>
        protected Routine SpawnEffectAtPosition(out PoolMember obj, Vector3 position, VisualEffectsPoolType effect, float verticalOffset = 0.1f,
                                    float delay = 0f, float duration = 1f, bool lookAt = false, Vector3 lookAtPosition = new Vector3())
        {
            obj = Pelsara.Pooling.SimplePool.SpawnType(effect, position + (Vector3.up * verticalOffset), Quaternion.identity);
            if (lookAt)
            {
                obj.transform.LookAt(new Vector3(lookAtPosition.x, obj.transform.position.y, lookAtPosition.z));
            }
            PlayAbilityEffect visuals = obj.GetComponent<PlayAbilityEffect>();

            Routine routine = Routine.Start(visuals.TriggerStartEffectRoutine(delay, duration));
            return routine;
        }

        /// <summary>
        /// OnPlay results start at the acting player's base position. Every other trigger starts at
        /// the source tile's visuals, so SourceTile must be set for those.
        /// </summary>
        protected Vector3 GetStartPosition(GenericAbilityEffectResult gameResult)
        {
            Vector3 position = Vector3.zero;
            switch (gameResult.AbilityTriggerType)
            {
                case AbilityTriggerType.OnPlay:
                    position = abilityService.Reference.GetPlayerBasePosition(gameResult.Player.GetPlayerType());
                    break;
                default:
                    position = visualsService.Reference.GetTileVisuals(gameResult.SourceTile).transform.position;
                    break;
            }

            return position;
        }

        /// <summary>
        /// Returns one position per affected tile at the same index, which lets callers pair
        /// positions[i] with AffectedTileData[i].
        /// </summary>
        protected Vector3[] GetTargetPositions(GenericAbilityEffectResult gameResult)
        {
            Vector3[] positions = new Vector3[gameResult.AffectedTiles.Length];

            for (int i = 0; i < positions.Length; i++)
            {
                // GetTileVisuals is called for every tile, base tiles included, before the base
                // override below.
                positions[i] = visualsService.Reference.GetTileVisuals(gameResult.AffectedTiles[i]).transform.position;
                if (gameResult.AffectedTiles[i].Base != null)
                {
                    positions[i] = GetPlayerPositionFromTile(gameResult.AffectedTiles[i]);
                }
            }

            return positions;
        }

        /// <summary>
        /// With useSpeed, duration becomes max(minDuration, distance / speed). With
        /// useRelativeHeight, the arc height is multiplied by the distance; for example, height 0.6
        /// over a distance of 5 gives 3. Both values use the raw positions, without the vertical
        /// offsets. Unlike SpawnEffectAtPosition, lookAt here aims straight at the offset target,
        /// tilt included. The pooled effect must carry PlayBoltEffect.
        /// </summary>
        protected Routine FireBolt(Vector3 startPosition, Vector3 targetPosition, VisualEffectsPoolType effect,
                                        float startVerticalOffset = 0.5f, float targetVerticalOffset = 0.1f,
                                        float delay = 0f, float duration = 1f, float height = 2.0f, 
                                        bool useRelativeHeight = false, bool lookAt = false, bool useSpeed = false, 
                                        float speed = 1f, float minDuration = 0.5f)
        {
            if (useSpeed)
            {
                duration = CalculateDuration(startPosition, targetPosition, speed, minDuration);
            }

            if (useRelativeHeight)
            {
                height *= Vector3.Distance(startPosition, targetPosition);
            }

            PoolMember obj = Pelsara.Pooling.SimplePool.SpawnType(effect, startPosition + (Vector3.up * startVerticalOffset), Quaternion.identity);
            if (lookAt)
            {
                obj.transform.LookAt(targetPosition + (Vector3.up * targetVerticalOffset));
            }

            PlayBoltEffect visuals = obj.GetComponent<PlayBoltEffect>();

            Routine routine = Routine.Start(visuals.TriggerStartEffectRoutine(
                                            startPosition + (Vector3.up * startVerticalOffset),
                                            targetPosition + (Vector3.up * targetVerticalOffset),
                                            delay, duration, height));

            return routine;
        }

        /// <summary>
        /// Returns one routine per target, in the same order as targetPositions.
        /// </summary>
        protected Routine[] FireBolts(Vector3 startPosition, Vector3[] targetPositions, VisualEffectsPoolType effect,
                                        float startVerticalOffset = 0.5f, float targetVerticalOffset = 0.1f,
                                        float delay = 0f, float duration = 1f, float height = 2.0f,
                                        bool useRelativeHeight = false, bool lookAt = false, bool useSpeed = false,
                                        float speed = 1f, float minDuration = 0.5f)
        {
            Routine[] routines = new Routine[targetPositions.Length];

            // With useSpeed, every bolt shares the average of the per-target durations, so all
            // bolts land together. For example, distances 2 and 6 at speed 2 with min 0.5 give 1
            // and 3, so each bolt takes 2.
            if (useSpeed)
            {
                float maxDuration = 0;
                for (int i = 0; i < targetPositions.Length; i++)
                {
                    maxDuration += CalculateDuration(startPosition, targetPositions[i], speed, minDuration);
                }
                duration = maxDuration / targetPositions.Length;
            }

            // The shared duration is already settled, so FireBolt is called without useSpeed and
            // does not compute a per-bolt value.
            for (int i = 0; i < targetPositions.Length; i++)
            {
                routines[i] = FireBolt(startPosition, targetPositions[i], effect, startVerticalOffset, 
                                        targetVerticalOffset, delay, duration, height, useRelativeHeight, lookAt);
            }

            return routines;
        }

        /// <summary>
        /// Travel time is distance divided by speed, never below minDuration. For example, distance
        /// 3 at speed 1 gives 3, and distance 0.2 gives the 0.5 floor.
        /// </summary>
        private float CalculateDuration(Vector3 startPosition, Vector3 targetPosition, float speed, float minDuration)
        {
            float distance = Vector3.Distance(startPosition, targetPosition);
            return Mathf.Max(minDuration, distance / speed);
        }

        /// <summary>
        /// Both ends get their vertical offsets before ChainScaler stretches the chain between
        /// them. The pooled object needs both ChainScaler and PlayAbilityEffect.
        /// </summary>
        protected Routine SpawnChains(Vector3 startPosition, Vector3 targetPosition, VisualEffectsPoolType effect,
                                        float startVerticalOffset = 0.2f, float targetVerticalOffset = 0.2f,
                                        float delay = 0f, float duration = 1f)
        {
            PoolMember obj = Pelsara.Pooling.SimplePool.SpawnType(effect, startPosition + (Vector3.up * startVerticalOffset), Quaternion.identity);
            obj.GetComponent<ChainScaler>().SetStartAndEndPoint(startPosition + (Vector3.up * startVerticalOffset),
                                                                targetPosition + (Vector3.up * targetVerticalOffset));
            PlayAbilityEffect visuals = obj.GetComponent<PlayAbilityEffect>();

            Routine routine = Routine.Start(visuals.TriggerStartEffectRoutine(delay, duration));

            return routine;
        }

        /// <summary>
        /// Unlike the other spawners, the status effect routine receives the tile itself along with
        /// the delay.
        /// </summary>
        protected Routine SpawnStatusEffectAtTile(Tile tile, VisualEffectsPoolType effect, 
                                                    float verticalOffset = 0.1f, float delay = 0f)
        {
            Vector3 position = visualsService.Reference.GetTileVisuals(tile).transform.position + (Vector3.up * verticalOffset);
            PoolMember obj = Pelsara.Pooling.SimplePool.SpawnType(effect, position, Quaternion.identity);
            PlayStatusEffect visuals = obj.GetComponent<PlayStatusEffect>();

            Routine routine = Routine.Start(visuals.TriggerStartEffectRoutine(tile, delay));

            return routine;
        }

        /// <summary>
        /// A zero amount shows nothing, except for Destroy, which ignores the amount.
        /// </summary>
        protected void ShowIconPopup(EffectIconPoolType iconType, Vector3 position, int amount = 0)
        {
            if (iconType != EffectIconPoolType.Destroy && amount == 0) return;
            IPromise promise = null;
            EffectIcon icon = Pelsara.Pooling.SimplePool.SpawnType(iconType, position + (Vector3.up * 0.5f), Quaternion.identity).GetComponent<EffectIcon>();
            switch (iconType)
            {
                case EffectIconPoolType.Damage:
                    // Damage is always shown as a negative number: 3 becomes -3, while -3 passes
                    // through unchanged.
                    if (amount > 0)
                    {
                        amount *= -1;
                    }
                    promise = icon.ShowValue(amount);
                    break;
                case EffectIconPoolType.Heal:
                    promise = icon.ShowValue(amount);
                    break;
                case EffectIconPoolType.Destroy:
                    promise = icon.Show();
                    break;
            }

            // The icon goes back to the pool when its show promise completes. This happens only
            // for the three icon types handled above.
            if (promise != null)
            {
                promise.Done(() => icon.Despawn());
            }
        }

        /// <summary>
        /// The effect at the source faces the target and is not returned, so only the push is
        /// waitable.
        /// </summary>
        protected Routine PushEffect(Tile sourceTile, Tile targetTile, VisualEffectsPoolType effect, float effectDuration = 1f, float pushDuration = 1f)
        {
            Vector3 sourcePosition = visualsService.Reference.GetTileVisuals(sourceTile).transform.position;
            Vector3 targetPosition = visualsService.Reference.GetTileVisuals(targetTile).transform.position;
            Vector3 lookAtPosition;
            Routine visual;

            lookAtPosition = targetPosition;
            SpawnEffectAtPosition(sourcePosition, effect, duration: effectDuration, lookAt: true, lookAtPosition: lookAtPosition);

            visual = null;

            // If the tile holds both a unit and a hero, the hero's push is checked second and its
            // routine is the one returned. With neither, the result is null.
            if (sourceTile.Unit != null)
            {
                visual = visualsService.Reference.GetUnitVisuals(sourceTile.Unit).OnTileObjectPushed(targetPosition, pushDuration);
            }
            if (sourceTile.Hero != null)
            {
                visual = Routine.Start(visualsService.Reference.GetHeroVisuals(sourceTile.Hero).Push(targetPosition, pushDuration));
            }

            return visual;
        }

        /// <summary>
        /// Uses the local player's mana icon unless playerType is RemotePlayer, then projects that
        /// icon from UI space into the game world.
        /// </summary>
        protected Vector3 GetWorldPositionFromUI(PlayerType playerType)
        {
            RectTransform source = abilityService.Reference.LocalManaIcon;

            if (playerType == PlayerType.RemotePlayer)
            {
                source = abilityService.Reference.RemoteManaIcon;
            }

            Vector3 screenSpace = Vector3.zero;

            screenSpace = windowService.Reference.UICamera.WorldToScreenPoint(source.position);

            // Unity's Plane(normal, d) holds points where dot(normal, p) + d = 0, so an up normal
            // with -10 gives the horizontal plane y = 10.
            return GetPositionFromScreenPoint(cameraController.Reference.ActiveCamera, screenSpace, -10f);
        }

        protected Vector3 GetPositionFromScreenPoint(UnityEngine.Camera camera, Vector3 screenPoint, float distance)
        {
            float distanceOut = 0f;
            Ray ray = camera.ScreenPointToRay(screenPoint);
            Plane plane = new Plane(Vector3.up, distance);
            // The Raycast result is not checked. For a ray parallel to the plane, Unity sets
            // distanceOut to 0, so the ray origin is returned.
            plane.Raycast(ray, out distanceOut);

            Vector3 worldPosition = ray.origin + (ray.direction * distanceOut);

            return worldPosition;
        }

        /// <summary>
        /// Same projection as GetPositionFromScreenPoint, but the input is a viewport point in the
        /// 0 to 1 range instead of pixels.
        /// </summary>
        protected Vector3 GetPositionFromViewportPoint(UnityEngine.Camera camera, Vector3 ViewportPoint, float distance)
        {
            float distanceOut = 0f;
            Ray ray = camera.ViewportPointToRay(ViewportPoint);
            Plane plane = new Plane(Vector3.up, distance);
            plane.Raycast(ray, out distanceOut);

            Vector3 worldPosition = ray.origin + (ray.direction * distanceOut);

            return worldPosition;
        }
    }
}
