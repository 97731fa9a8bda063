/*
 * Scene component that, once the game is initialized, takes each generic ability effect result
 * from the game result queue. It hands the result to the registry listener it names, playing the
 * trigger visual first when that listener asks for it. The queue's completion callback is passed
 * on along every path. It also exposes the scene positions of both bases and the mana icons and
 * displays, and registers itself in the service locator at game scene start.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Enums;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Client.Tasks;
using Pelsara.Mirage.Configs.Players;
using Pelsara.Mirage.UI.Windows.Gameplay;
using UnityEngine;

namespace Pelsara.Mirage.Graphics
{
    /// <summary>
    /// Shows the card abilities of the match: hands each ability result to the listener its card names in
    /// <see cref="AbilityEffectData"/>, and tells the listeners where the players' bases and mana displays are.
    /// </summary>
    public class AbilityEffectsService : MonoBehaviour, SceneManagement.IOnGameSceneStart
    {
        [SerializeField]
        private Transform localPlayerBase;

        [SerializeField]
        private Transform remotePlayerBase;

        [SerializeField]
        private RectTransform localManaIcon;

        [SerializeField]
        private RectTransform remoteManaIcon;

        [SerializeField]
        private ManaDisplayController localManaDisplayController;

        [SerializeField]
        private ManaDisplayController remoteManaDisplayController;

        private ServiceReference<IGameService> gameService;

        public RectTransform LocalManaIcon
        {
            get { return localManaIcon; }
        }

        public RectTransform RemoteManaIcon
        {
            get { return remoteManaIcon; }
        }

        public ManaDisplayController LocalManaDisplayController
        {
            get { return localManaDisplayController; }
        }

        public ManaDisplayController RemoteManaDisplayController
        {
            get { return remoteManaDisplayController; }
        }

        public void OnGameSceneStart()
        {
            ServiceLocator.Instance.RegisterInstance(this);
            // Result listening starts only when the game is initialized, not at scene start.
            gameService.Reference.OnGameInitializedEvent += OnGameInitialized;
        }

        private void OnDestroy()
        {
            ServiceLocator.Instance.Remove<AbilityEffectsService>();
            gameService.Reference.OnGameInitializedEvent -= OnGameInitialized;
            // Removes both the event handler and the result listener, so a destroyed service gets
            // no more callbacks.
            gameService.Reference.GameResultQueue.RemoveResultListener<GenericAbilityEffectResult>(OnAbilityActivated);
        }

        public Vector3 GetPlayerBasePosition(PlayerType playerType)
        {
            // Any player type other than RemotePlayer, None included, gets the local base.
            return playerType == PlayerType.RemotePlayer ? remotePlayerBase.position : localPlayerBase.position;
        }

        private void OnGameInitialized()
        {
            gameService.Reference.GameResultQueue.AddResultListener<GenericAbilityEffectResult>(OnAbilityActivated);
        }

        private void OnAbilityActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {
            // A name that is missing from the registry, or that names a non-GenericEffectListener
            // item, gives null.
            GenericEffectListener listener = Enum<AbilityEffectResultTask>.GetEnumItemByName(gameResult.AbilityEffectType) as GenericEffectListener;
            if (listener == null)
            {
                // Finishes at once, so the queue moves on to the next result.
                onFinished();
                return;
            }

            if (listener.ShowTrigger)
            {
                // With ShowTrigger set, the trigger visual plays first and the effect runs only
                // once it finishes, still receiving onFinished.
                listener.VisualizeTrigger(gameResult, () => listener.OnResultActivated(gameResult, onFinished));
                return;
            }

            listener.OnResultActivated(gameResult, onFinished);
        }
    }
}
