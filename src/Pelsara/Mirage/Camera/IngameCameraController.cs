/*
 * Drives the in-game camera animator from game lifecycle events. Each game initialization adds a
 * listener for the game-ended result and sets the start trigger. The GameEnded result picks the
 * win or lose trigger depending on who won. Game termination sets the reset trigger. Start
 * subscribes to the game service and OnDestroy unsubscribes, so the service has to be resolvable
 * for the whole lifetime of this component.
 */
using Pelsara.Framework.Animations;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Configs.Players;
using UnityEngine;

namespace Pelsara.Mirage.Camera
{
    public class IngameCameraController : MonoBehaviour
    {
        [SerializeField] Animator animator;
        /// <summary>
        /// Trigger parameter names are chosen in the inspector from the animator's trigger
        /// parameters.
        /// </summary>
        [SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        string loseAnimationTrigger;
        [SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        string winAnimationTrigger;
        [SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        string startAnimationTrigger;
        [SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
        string resetAnimationTrigger;

        ServiceReference<IGameService> gameService;

        public void Start()
        {
            gameService.Reference.OnGameInitializedEvent += OnGameInitialized;
            gameService.Reference.OnGameTerminatedEvent += OnGameTerminated;
            // Also runs the handler right away, so the current game gets the result listener and
            // the start trigger, not only games initialized later.
            OnGameInitialized();
        }

        public void OnDestroy()
        {
            gameService.Reference.OnGameInitializedEvent -= OnGameInitialized;
            gameService.Reference.OnGameTerminatedEvent -= OnGameTerminated;
        }

        void OnGameInitialized()
        {
            var resultQueue = gameService.Reference.GameResultQueue;
            // A listener is added on every initialization, on the result queue the game service
            // holds at that moment.
            resultQueue.AddResultListener<GameEnded>(OnGameEndedResult);

            // The start trigger is set inside the callback passed to OnInitialisation rather than
            // directly.
            animator.OnInitialisation(
                () =>
                {
                    animator.SetTrigger(startAnimationTrigger);
                }
            );
        }

        private void OnGameTerminated()
        {
            animator.SetTrigger(resetAnimationTrigger);
        }

        protected void OnGameEndedResult(GameEnded gameResult)
        {
            // Any winner whose player type is not LocalPlayer plays the lose animation.
            if (gameResult.WinningPlayer.GetPlayerType() == PlayerType.LocalPlayer)
            {
                animator.SetTrigger(winAnimationTrigger);
            }
            else
            {
                animator.SetTrigger(loseAnimationTrigger);
            }
        }
    }
}
