/*
 * Drives a unit's board visuals and the result tasks attached below it. OnCreate gathers and
 * creates the child result tasks and caches the Squad. OnInitialize binds the unit, initializes
 * those tasks, sets up the strength indicator and listens for conversion results, and OnReset
 * undoes these steps. OnSpawn places the unit and spawns its squad, while position, conversion and
 * push updates keep the cached position, rotation and indicator in step and raise events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.Configs.Units;
using System;
using Pelsara.Mirage.Client.Results;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Configs.Cards;
using Pelsara.Mirage.UI.Windows;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Framework.Audio;

namespace Pelsara.Mirage.Graphics
{
    public class UnitVisuals : TileObjectVisuals<Unit>
    {
        public event Action<UnitVisuals> OnWorldPositionChanged;
        public event Action OnControllerChanged;

        public event Action<System.Action> OnAbilityTriggerActivated;
        public event Action OnDeath;

        [Header("Unit Spawn Settings")]
        [SerializeField] Transform colliderObject;
        [SerializeField] StrengthIndicatorSubPrefab strengthIndicator;

        public StrengthIndicatorSubPrefab StrengthIndicator { get { return strengthIndicator; } }

        ServiceReference<ICardCollectionManager> cardCollectionManager;
        protected ServiceReference<IGameService> gameService;
        ServiceReference<VisualsManager> visualsManager;
        Unit unit;
        Vector3 worldPosition;
        public Vector3 WorldPosition { get { return worldPosition; } }

        Quaternion rotation;
        public Quaternion Rotation { get { return rotation; } }

        /// <summary>
        /// Read live from the unit's current controller, so it reflects a conversion as soon as the
        /// controller changes.
        /// </summary>
        PlayerType playerType { get { return Item.Controller.GetPlayerType(); } }

        Squad squad;
        public Squad Squad { get { return squad; } }

        /// <summary>
        /// Filled once in OnCreate; each entry is created, initialized with the unit and reset in
        /// array order.
        /// </summary>
        TileObjectResultTask[] resultTasks;

        UnitType unitType;
        [HideInInspector] public UnitType UnitType { get { return unitType; } }

        [SerializeField, EnumAsIndex(typeof(UnitType))] AudioGroup[] spawnAudio;

        protected override void OnCreate()
        {
            // Includes tasks on this object and its children; inactive ones are excluded by this
            // overload.
            resultTasks = GetComponentsInChildren<TileObjectResultTask>();

            for (int i = 0; i < resultTasks.Length; i++)
            {
                resultTasks[i].Create();
            }

            squad = GetComponent<Squad>();
        }

        protected override void OnInitialize(Unit target)
        {
            unit = target;

            for (int i = 0; i < resultTasks.Length; i++)
            {
                resultTasks[i].Initialize(target);
            }

            if (strengthIndicator != null)
            {
                strengthIndicator.Instance.SetPlayerSide(playerType);
                strengthIndicator.Instance.SetMinStrengthValue(9);
            }
            GameResultQueue gameResultQueue = gameService.Reference.GameResultQueue;
            // IsUnitMe lets only this unit's conversions reach the handler; OnReset removes the
            // same pair.
            gameResultQueue.AddResultListener<TileObjectConverted>(OnTileObjectConverted, IsUnitMe);
        }
        protected override void OnReset()
        {
            for (int i = 0; i < resultTasks.Length; i++)
                resultTasks[i].Reset();

            Squad.OnReset();
            GameResultQueue gameResultQueue = gameService.Reference.GameResultQueue;
            gameResultQueue.RemoveResultListener<TileObjectConverted>(OnTileObjectConverted, IsUnitMe);
        }

        public void OnSpawn(Vector3 position, Quaternion rotation, Action onFinished)
        {
            UpdateWorldPosition(position);
            this.rotation = rotation;

            Squad.OnSpawn(this, onFinished);

            // The first unit type selects the spawn sound and the pool type SpawnNewPawn uses; its
            // int value indexes spawnAudio, whose entries may be null.
            unitType = Item.UnitTypes[0];
            AudioGroup audio = spawnAudio[(int)unitType];

            if (audio != null)
                audio.PlayRandom();
        }

        protected override void HandlePointerDown(PointerEventData eventData)
        {
            CardVisuals cardVisuals = visualsManager.Reference.GetCardVisuals(Item, CardVisuals.Size.Big);
            DetailedCardPopupWindow.Show(cardVisuals);
        }

        public void ReleaseVisuals()
        {
            // Listeners hear OnDeath before ReleaseUnitVisuals is called for the unit.
            DispatchOnDeath();
            visualsManager.Reference.ReleaseUnitVisuals(unit);
        }

        public void UpdateWorldPosition(Vector3 newPosition)
        {
            worldPosition = newPosition;

            // The collider and the indicator are optional, and each is skipped when it is not
            // assigned.
            if (colliderObject != null)
                colliderObject.position = newPosition;

            if (strengthIndicator != null)
            {
                strengthIndicator.Instance.UpdatePosition(worldPosition, 1.33f);
            }

            DispatchOnPositionChanged();
        }

        public void UpdateStrengthIndicator()
        {
            if (strengthIndicator != null)
                strengthIndicator.Instance.SetStrengthValue(squad.TotalPawns);
        }

        void DispatchOnDeath()
        {
            if (OnDeath != null)
                OnDeath();
        }
        void DispatchOnPositionChanged()
        {
            if (OnWorldPositionChanged != null)
                OnWorldPositionChanged(this);
        }
        void DispatchOnControllerChanged()
        {
            if (OnControllerChanged != null)
                OnControllerChanged();
        }

        public Pawn SpawnNewPawn(Vector3 pos = default(Vector3), Quaternion rot = default(Quaternion))
        {
            // The pool type is unitType, so OnSpawn needs to set it first; otherwise the enum's
            // default value is used. The pawn is then tinted for its controller's side.
            Pelsara.Pooling.PoolMember unitObject = Pelsara.Pooling.SimplePool.SpawnType(unitType, pos, rot);
            Pawn pawn = unitObject.GetComponent<Pawn>();
            pawn.SetPlayerColor(playerType);

            return pawn;
        }

        public void OnTileObjectConverted(TileObjectConverted gameResult)
        {
            // Yaw is 0 when the new controller is the local player and 180 otherwise.
            rotation = Quaternion.Euler(0, gameResult.NewController == gameService.Reference.LocalPlayer ? 0 : 180, 0);

            if (strengthIndicator != null)
            {
                strengthIndicator.Instance.SetPlayerSide(playerType);
            }

            // The squad is converted before OnControllerChanged is raised, so listeners see the
            // updated squad and side.
            squad.Convert();
            DispatchOnControllerChanged();
        }

        public Routine OnTileObjectPushed(Vector3 targetPosition, float duration)
        {
            // The push routine starts first and the stored position then jumps straight to the
            // target, so WorldPosition reports the destination while pawns are still moving.
            // Callers can wait on the returned routine.
            Routine routine = Routine.Start(squad.Push(targetPosition, duration));
            UpdateWorldPosition(targetPosition);
            return routine;
        }
        public void TriggerAbilityTrigger(Action onFinished = null)
        {
            // onFinished goes only to subscribers; with none subscribed it is never called.
            if (OnAbilityTriggerActivated != null)
                OnAbilityTriggerActivated(onFinished);
        }

        bool IsUnitMe(IUnitResult gameResult)
        {
            return gameResult.Unit == Item;
        }
    }
}
