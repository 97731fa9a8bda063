namespace Pelsara.Mirage.UI.Windows.Gameplay
{
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Framework.UserInterface;
    using Pelsara.Mirage.Graphics;
    using Pelsara.Mirage.UI.Visualizers;
    using UnityEngine;

    /// <summary>
    /// Service that ties together the local player's hand, card drag and bin
    /// </summary>
    public class PlayerCardVisualsController : MonoBehaviour, IOnWindowInitialized
    {
        [SerializeField]
        private HandVisualsController handVisualsController;

        [SerializeField]
        private CardDragPointer cardDragPointer;

        [SerializeField]
        private BinController binController;

        private ServiceReference<VisualsManager> visualsManager;

        public HandVisualsController HandVisualsController
        {
            get { return this.handVisualsController; }
        }

        public CardDragPointer CardDragPointer
        {
            get { return this.cardDragPointer; }
        }

        public BinController BinController
        {
            get { return this.binController; }
        }

        public void OnWindowInitialized(Window window)
        {
            this.handVisualsController.Controller = this;
            this.cardDragPointer.Controller = this;
            this.binController.Controller = this;

            ServiceLocator.Instance.RegisterInstance(this);
        }

        public void RemoveCard(CardVisuals visuals)
        {
            this.visualsManager.Reference.ReleaseCardVisuals(visuals);
        }

        private void OnDestroy()
        {
            ServiceLocator.Instance.Remove<PlayerCardVisualsController>();
        }
    }
}
