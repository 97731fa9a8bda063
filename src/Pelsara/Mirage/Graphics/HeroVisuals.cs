using System;
using System.Collections;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Pooling;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.UI.Windows;
using Pelsara.Pooling;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelsara.Mirage.Graphics
{
    /// <summary>
    /// A hero on the board. It spawns a pooled pawn, reacts only to results for its own hero, and
    /// keeps the strength indicator and collider at the hero's world position.
    /// </summary>
    public class HeroVisuals : DataVisualizer<Hero>, IPointerDownHandler
    {
        protected ServiceReference<IGameService> gameService = new ServiceReference<IGameService>();
        private ServiceReference<ICardCollectionManager> cardCollectionManager = new ServiceReference<ICardCollectionManager>();
        private ServiceReference<VisualsManager> visualsManager = new ServiceReference<VisualsManager>();
        private ServiceReference<IGrid> grid = new ServiceReference<IGrid>();

        private HeroPawn spawnedPawn;
        private TileObjectResultTask[] resultTasks;
        private Vector3 worldPosition;
        private Quaternion rotation;

        [SerializeField]
        private Transform colliderObject;

        [SerializeField]
        private StrengthIndicatorSubPrefab strengthIndicator;

        public HeroPawn SpawnedPawn => spawnedPawn;
        public Vector3 WorldPosition => worldPosition;
        public Quaternion Rotation => rotation;

        /// <summary>
        /// Read from the current controller on every access, so it follows the hero's controller.
        /// </summary>
        private PlayerType playerType { get { return Item.Controller.GetPlayerType(); } }
        public StrengthIndicatorSubPrefab StrengthIndicator => strengthIndicator;

        public event Action<HeroVisuals> OnWorldPositionChanged;
        public event Action OnControllerChanged;
        public event Action<Action> OnAbilityTriggerActivated;
        public event Action OnDeath;
        public event Action OnStrenghtChanged;

        #region Create

        protected override void OnCreate()
        {
            // Create the tasks on this view.
            // The ability tasks add a visual call when an ability is being triggered.
            resultTasks = GetComponentsInChildren<TileObjectResultTask>();

            // The tasks are created once per visualizer, then initialized and reset for each hero
            // it shows.
            for (int i = 0; i < resultTasks.Length; i++)
            {
                resultTasks[i].Create();
            }

            // The indicator will not display a strength below 1.
            strengthIndicator.Instance.SetMinStrengthValue(1);
        }

        #endregion

        #region Initialize

        protected override void OnInitialize(Hero target)
        {
            for (int i = 0; i < resultTasks.Length; i++)
            {
                resultTasks[i].Initialize(target);
            }

            // The pawn must exist before SetPlayer at the end of this method, and before any move
            // or spawn result arrives.
            InstantiateVisuals();

            // Add the result listeners.
            var resultQueue = gameService.Reference.GameResultQueue;

            // Instant
            resultQueue.AddResultListener<TileObjectStrengthChanged>(OnStrengthChanged, IsResultForMe);

            // Async
            resultQueue.AddResultListener<TileObjectAdvanced>(OnTileObjectAdvanced, IsResultForMe);
            resultQueue.AddResultListener<TileObjectPushed>(OnTileObjectPushed, IsResultForMe);

            //We override the behaviour of handling special effects.
            resultQueue.AddResultListener<TileObjectActivationCompleted>(OnHeroActivationCompleted, IsResultForMe);
            resultQueue.AddResultListener<TileObjectDestroyed>(OnHeroDestroyed, IsResultForMe);

            resultQueue.AddResultListener<TileObjectConverted>(OnTileObjectConverted, IsResultForMe);

            strengthIndicator.Instance.SetPlayerSide(playerType);

            spawnedPawn.SetPlayer(playerType);
        }

        #endregion

        #region Reset

        protected override void OnReset()
        {
            for (int i = 0; i < resultTasks.Length; i++)
            {
                resultTasks[i].Reset();
            }

            // The removals must match the additions in OnInitialize by handler and filter. A
            // listener left registered would keep reacting after the hero has been reset.
            var resultQueue = gameService.Reference.GameResultQueue;

            // Instant
            resultQueue.RemoveResultListener<TileObjectStrengthChanged>(OnStrengthChanged, IsResultForMe);

            // Async
            resultQueue.RemoveResultListener<TileObjectAdvanced>(OnTileObjectAdvanced, IsResultForMe);
            resultQueue.RemoveResultListener<TileObjectPushed>(OnTileObjectPushed, IsResultForMe);

            // Special Effects
            resultQueue.RemoveResultListener<TileObjectActivationCompleted>(OnHeroActivationCompleted, IsResultForMe);
            resultQueue.RemoveResultListener<TileObjectDestroyed>(OnHeroDestroyed, IsResultForMe);

            resultQueue.RemoveResultListener<TileObjectConverted>(OnTileObjectConverted, IsResultForMe);

            // Also raises OnDeath and returns the pawn to the pool.
            ReleaseSpawnedVisuals(true);
        }

        #endregion

        #region Tile Object Behaviour

        /// <summary>
        /// This could be pulled out into a special effect task class.
        /// </summary>
        /// <param name="gameResult"></param>
        private void OnStrengthChanged(TileObjectStrengthChanged gameResult)
        {
            strengthIndicator.Instance.SetStrengthValue(gameResult.Strength);
            OnStrenghtChanged?.Invoke();
        }

        // This could be pulled out into a special effect task class.
        private void OnTileObjectAdvanced(TileObjectAdvanced gameResult, Action onFinished)
        {
            MoveUnit(gameResult.Tile, onFinished);
        }

        public void OnTileObjectConverted(TileObjectConverted gameResult)
        {
            // Faces 0° for the local player and 180° for the other side. The value is only stored
            // here and the pawn transform is not rotated.
            float angle = gameResult.NewController == gameService.Reference.LocalPlayer ? 0.0f : 180.0f;
            rotation = Quaternion.Euler(0f, angle, 0f);

            if (strengthIndicator != null)
            {
                strengthIndicator.Instance.SetPlayerSide(playerType);
            }

            // The indicator and the pawn are set to the side returned by playerType.
            spawnedPawn.SetPlayer(playerType);

            DispatchOnControllerChanged();
        }

        // This could be pulled out into a special effect task class.
        private void OnTileObjectPushed(TileObjectPushed gameResult, Action onFinished)
        {
            MoveUnit(gameResult.Tile, onFinished);
        }

        // This could be pulled out into a special effect task class.
        private void OnHeroActivationCompleted(TileObjectActivationCompleted gameResult)
        {
            // Always look forward after an attack has been made.
            SpawnedPawn.LookForward();
        }

        #endregion

        #region Movement and Tile Placement

        /// <summary>
        /// For instantly placing a hero without triggering any callbacks.
        /// </summary>
        public void MoveUnitInstant(Tile target)
        {
            Vector3 targetPosition = grid.Reference.CoordinatesToWorldPosition(target.Coordinates);

            // The stored position is updated before the pawn moves, so the collider jumps ahead.
            // The indicator follows using the pawn's MoveSpeed.
            UpdateWorldPosition(targetPosition);
            
            spawnedPawn.MovePawnInstant(targetPosition);
        }

        /// <summary>
        /// Places the hero on the target tile.
        /// </summary>
        public void MoveUnit(Tile target, Action finishResult)
        {
            Vector3 targetPosition = grid.Reference.CoordinatesToWorldPosition(target.Coordinates);

            UpdateWorldPosition(targetPosition);

            var task = spawnedPawn.MovePawn(targetPosition);

            // The result is only finished when the pawn's move task ends, so the queue waits for
            // the walk.
            task.OnFinishedEvent += finishResult;
        }

        #endregion

        #region Spawn

        public void OnSpawn(Vector3 position, Quaternion rotation, Action finish)
        {
            UpdateWorldPosition(position);
            this.rotation = rotation;

            // Update the transform manually since the dispatching of the event could break the animation.
            spawnedPawn.transform.position = worldPosition;
            spawnedPawn.transform.rotation = rotation;

            // Shows the strength that the hero has at spawn time.
            strengthIndicator.Instance.SetStrengthValue(Item.Strength);

            Routine task = spawnedPawn.Spawn();
            task.OnEndedEvent += finish;
        }

        /// <summary>
        /// Called when the tile object that this visual represents goes under 1 strength.
        /// </summary>
        private void OnHeroDestroyed(TileObjectDestroyed gameResult, Action onFinished)
        {
            DestroyHero(onFinished);
        }

        /// <summary>
        /// Destroys this hero.
        /// </summary>
        /// <param name="onFinished">Called when the hero has been destroyed.</param>
        public void DestroyHero(Action onFinished = null)
        {
            // This could happen if an hero was spawned, then destroyed instantly without the spawn animation being triggered.
            if (spawnedPawn == null)
            {
                visualsManager.Reference.ReleaseHeroVisual(Item);
                onFinished?.Invoke();
                return;
            }

            // The visual is released and onFinished is called only after the kill animation ends.
            Routine task = spawnedPawn.KillPawn();
            task.OnEndedEvent += delegate
            {
                visualsManager.Reference.ReleaseHeroVisual(Item);
                onFinished?.Invoke();
            };
        }

        /// <summary>
        /// Instantly creates the hero from the provided id.
        /// </summary>
        private void InstantiateVisuals()
        {
            // The default argument also raises OnDeath before the old pawn is despawned.
            if (spawnedPawn != null)
                ReleaseSpawnedVisuals();

            var pooledPawn = Item.CardTemplate.Visuals.TileObjectPoolType;

            // If the pawn is empty, use the default.
            if (pooledPawn == TileObjectPoolType.None)
                pooledPawn = TileObjectPoolType.DefaultHero;
            // The pawn is parented to this object so that it belongs to this visual.
            spawnedPawn = SimplePool.SpawnType(pooledPawn).GetComponent<HeroPawn>();

            spawnedPawn.transform.parent = transform;
        }

        /// <summary>
        /// Releases any spawned visuals.
        /// </summary>
        /// <param name="dispatchEvent">If true the OnDeath callback will be dispatched.</param>
        public void ReleaseSpawnedVisuals(bool dispatchEvent = true)
        {
            if (dispatchEvent)
            {
                DispatchOnDeath();
            }

            if (spawnedPawn != null)
            {
                SimplePool.Despawn(spawnedPawn.gameObject);
            }

            // Cleared so that DestroyHero and InstantiateVisuals can tell that no pawn exists.
            spawnedPawn = null;
        }

        #endregion


        /// <summary>
        /// Updates the world position and dispatches the event.
        /// </summary>
        /// <param name="newPosition"></param>
        public void UpdateWorldPosition(Vector3 newPosition)
        {
            worldPosition = newPosition;

            if (colliderObject != null)
                colliderObject.position = newPosition;

            if (strengthIndicator != null)
                strengthIndicator.Instance.UpdatePosition(worldPosition, SpawnedPawn.MoveSpeed);

            DispatchOnPositionChanged();
        }

        /// <summary>
        /// Dispatch the OnDeath event.
        /// </summary>
        private void DispatchOnDeath()
        {
            if (OnDeath != null)
                OnDeath();
        }

        /// <summary>
        /// Dispatch when the world position has changed
        /// </summary>
        private void DispatchOnPositionChanged()
        {
            if (OnWorldPositionChanged != null)
                OnWorldPositionChanged(this);
        }


        public void TriggerAbilityTrigger(Action onFinished = null)
        {
            if (OnAbilityTriggerActivated != null)
            {
                // With no subscriber, onFinished is never invoked.
                OnAbilityTriggerActivated(onFinished);
            }
        }

        private void DispatchOnControllerChanged()
        {
            if (OnControllerChanged != null)
            {
                OnControllerChanged();
            }
        }

        #region Util

        private bool IsResultForMe(IHeroResult gameResult)
        {
            // Compares by reference to this visual's hero.
            return gameResult.Hero == Item;
        }

        #endregion




        public void OnPointerDown(PointerEventData eventData)
        {
            // Tapping the hero opens the big card detail popup, together with the player's
            // collection entry for its card template.
            CollectionCard collectionCard = cardCollectionManager.Reference.GetCard(Item.CardTemplate.Id);
            DetailedCardPopupWindow.Show(visualsManager.Reference.GetCardVisuals(Item, CardVisuals.Size.Big), collectionCard);
        }


        public IEnumerator Push(Vector3 targetPosition, float duration)
        {
            var tween = spawnedPawn.transform.DOMove(targetPosition, duration);

            yield return tween.WaitForCompletion();

            // Unlike MoveUnit, the stored position and indicator only update after the push tween
            // completes.
            UpdateWorldPosition(targetPosition);
        }
    }
}
