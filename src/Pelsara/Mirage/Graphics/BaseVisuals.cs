/*
 * Drives a base's gate and destruction animations for one side of the board. On game load it finds
 * the Base model controlled by its configured player type, registers with the visuals manager and
 * initializes its child result tasks with that base. On game end it resets them. Gates open and
 * close through a bool animator parameter, and destruction plays through a trigger.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Configs.Players;
using UnityEngine;

namespace Pelsara.Mirage.Graphics
{
    /// <summary>
    /// A player's base in the environment: its gates open when it is attacked and it crumbles when destroyed.
    /// When the match is loaded it takes the base of its side and hands it to its result tasks.
    /// </summary>
    public class BaseVisuals : MonoBehaviour
    {
        private const string GATE_OPEN_PARAMETER = "Open";
        private const string DESTROY_TRIGGER = "Destroy";

        [SerializeField]
        private PlayerType playerType;

        [SerializeField]
        private Animator[] gates;

        [SerializeField]
        private Animator baseAnimator;

        private ServiceReference<IGameService> gameService;
        private ServiceReference<VisualsManager> visualsManager;

        private TileObjectResultTask[] resultTasks;

        private void Awake()
        {
            // Child result tasks are found and created once, in Awake, before any game is loaded.
            resultTasks = GetComponentsInChildren<TileObjectResultTask>();
            for (int i = 0; i < resultTasks.Length; i++)
            {
                resultTasks[i].Create();
            }

            gameService.Reference.OnGameLoadedEvent += OnGameLoaded;
            gameService.Reference.OnGameTerminatedEvent += OnGameTerminated;
        }

        private void OnDestroy()
        {
            gameService.Reference.OnGameLoadedEvent -= OnGameLoaded;
            gameService.Reference.OnGameTerminatedEvent -= OnGameTerminated;
        }

        private void OnGameLoaded()
        {
            // Finds the base whose controller is on this side; without one, the visuals and tasks
            // stay uninitialized.
            Base playerBase = Base.GetAll().Find(b => b.Controller.GetPlayerType() == playerType);
            if (playerBase == null)
            {
                return;
            }

            // Registers with the visuals manager for its side before the tasks receive the base.
            visualsManager.Reference.SetBaseVisuals(this, playerType);
            for (int i = 0; i < resultTasks.Length; i++)
            {
                resultTasks[i].Initialize(playerBase);
            }
        }

        private void OnGameTerminated()
        {
            for (int i = 0; i < resultTasks.Length; i++)
            {
                // Tasks are reset at game end; they are created only once, in Awake.
                resultTasks[i].Reset();
            }
        }

        public void ActivateAttack(int gateIndex)
        {
            // Indices are clamped, so gate 5 with three gates opens gate 2. With no gates the
            // clamp gives -1 and nothing opens.
            SetGateOpen(Mathf.Clamp(gateIndex, 0, gates.Length - 1), true);
        }

        public void DeactivateAttack()
        {
            // Closes every gate, not only the one that ActivateAttack opened.
            DeactivateAllGates();
        }

        public void ActivateAllGates()
        {
            for (int i = 0; i < gates.Length; i++)
            {
                SetGateOpen(i, true);
            }
        }

        public void DeactivateAllGates()
        {
            for (int i = 0; i < gates.Length; i++)
            {
                SetGateOpen(i, false);
            }
        }

        public void DestroyAnimation()
        {
            baseAnimator.SetTrigger(DESTROY_TRIGGER);
        }

        private void SetGateOpen(int gateIndex, bool open)
        {
            if (gateIndex >= 0 && gateIndex < gates.Length)
            {
                gates[gateIndex].SetBool(GATE_OPEN_PARAMETER, open);
            }
        }
    }
}
